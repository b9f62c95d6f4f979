namespace IxtaVel
{
	/// <summary>
	/// Result of a download data fetch; the file itself is passed beside it.
	/// </summary>
	public class ResGetDownloadData
	{

		public ResGetDownloadData()
		{
		}
	}
}
