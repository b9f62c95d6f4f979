namespace IxtaVel
{
	/// <summary>
	/// Reserves a stage quest start (retry). The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqReserveStageQuestStart : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ResReserveStageQuestStart res);

		public ReqReserveStageQuestStart() : base()
		{
		}
	}
}
