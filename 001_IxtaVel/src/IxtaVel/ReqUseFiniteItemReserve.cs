namespace IxtaVel
{
	/// <summary>
	/// Reserves the use of a finite item. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqUseFiniteItemReserve : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, UseFiniteItemReserve res);

		public ReqUseFiniteItemReserve() : base()
		{
		}
	}
}
