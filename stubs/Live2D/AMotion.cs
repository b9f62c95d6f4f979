// Stand-in for live2d.AMotion of the Live2D Cubism 2 SDK: a motion with fade-in and fade-out times
// (milliseconds) that writes parameters of a model for a time since its start.
namespace live2d
{
	public abstract class AMotion
	{
		private int m_fadeInMsec;
		private int m_fadeOutMsec;

		public void setFadeIn(int fadeInMsec)
		{
			m_fadeInMsec = fadeInMsec;
		}

		public void setFadeOut(int fadeOutMsec)
		{
			m_fadeOutMsec = fadeOutMsec;
		}

		public int getFadeIn()
		{
			return m_fadeInMsec;
		}

		public int getFadeOut()
		{
			return m_fadeOutMsec;
		}

		/// <summary>
		/// Length of one play in milliseconds; negative means it never ends by itself.
		/// </summary>
		public abstract float getDurationMSec();

		/// <summary>
		/// Writes the parameters for msec after the start, blended by weight (0..1).
		/// </summary>
		public abstract void updateParamExe(ALive2DModel model, float msec, float weight);
	}
}
