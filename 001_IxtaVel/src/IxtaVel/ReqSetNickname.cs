namespace IxtaVel
{
	/// <summary>
	/// Sets an idol nickname. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqSetNickname : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		public ReqSetNickname() : base()
		{
		}
	}
}
