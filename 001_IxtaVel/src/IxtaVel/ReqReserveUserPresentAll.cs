namespace IxtaVel
{
	/// <summary>
	/// Reserves receiving every present at once. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqReserveUserPresentAll : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ref ReservePresentInfo res);

		public ReqReserveUserPresentAll() : base()
		{
		}
	}
}
