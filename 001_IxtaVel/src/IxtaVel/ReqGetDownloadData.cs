namespace IxtaVel
{
	/// <summary>
	/// Download data fetch; data is the downloaded file. The call goes to the server inside a COMMUNICATE batch (CommunicateManager); this
	/// class gives RequestData the type of its completion callback.
	/// </summary>
	public class ReqGetDownloadData : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ResGetDownloadData res, ref byte[] data);

		public ReqGetDownloadData() : base()
		{
		}
	}
}
