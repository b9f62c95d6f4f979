namespace IxtaVel
{
	/// <summary>
	/// Receives every present at once. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqReceiveUserPresentAll : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ref ReceivePresentList list);

		public ReqReceiveUserPresentAll() : base()
		{
		}
	}
}
