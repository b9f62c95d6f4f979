namespace IxtaVel
{
	/// <summary>
	/// Removes a friend. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqReleaseFriendList : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		public ReqReleaseFriendList() : base()
		{
		}
	}
}
