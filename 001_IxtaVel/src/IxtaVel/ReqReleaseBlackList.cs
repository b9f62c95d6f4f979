namespace IxtaVel
{
	/// <summary>
	/// Removes a user from the black list. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqReleaseBlackList : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		public ReqReleaseBlackList() : base()
		{
		}
	}
}
