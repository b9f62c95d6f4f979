namespace IxtaVel
{
	/// <summary>
	/// Recipe power-up (composition). The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqActRecipePowerUp : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ResActRecipePowerUp res);

		public ReqActRecipePowerUp() : base()
		{
		}
	}
}
