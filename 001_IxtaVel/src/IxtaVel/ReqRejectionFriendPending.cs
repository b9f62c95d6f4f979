namespace IxtaVel
{
	/// <summary>
	/// Rejects a pending friend application. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqRejectionFriendPending : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		public ReqRejectionFriendPending() : base()
		{
		}
	}
}
