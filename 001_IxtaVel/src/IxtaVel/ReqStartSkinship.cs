namespace IxtaVel
{
	/// <summary>
	/// Starts skinship. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqStartSkinship : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		public ReqStartSkinship() : base()
		{
		}
	}
}
