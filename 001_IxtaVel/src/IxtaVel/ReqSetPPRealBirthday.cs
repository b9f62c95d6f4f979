namespace IxtaVel
{
	/// <summary>
	/// Sets the player's birthday. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqSetPPRealBirthday : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error);

		public ReqSetPPRealBirthday() : base()
		{
		}
	}
}
