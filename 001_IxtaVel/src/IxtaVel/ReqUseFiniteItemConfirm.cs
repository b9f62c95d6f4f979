namespace IxtaVel
{
	/// <summary>
	/// Confirms the use of a finite item. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqUseFiniteItemConfirm : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, UseFiniteItemConfirm res);

		public ReqUseFiniteItemConfirm() : base()
		{
		}
	}
}
