namespace IxtaVel
{
	/// <summary>
	/// Adds a user to the black list. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqAddBlackList : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		public ReqAddBlackList() : base()
		{
		}
	}
}
