// Stand-in for live2d.Live2DMotion of the Live2D Cubism 2 SDK: a motion read from a .mtn file, the
// SDK's text format: "$fps=N" and one "PARAM_ID=v0,v1,..." line of values a frame for each
// parameter; other lines ("#" comments, other "$" settings) are skipped.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace live2d
{
	public class Live2DMotion : AMotion
	{
		private const float DEFAULT_FPS = 30f;

		private float m_fps = DEFAULT_FPS;
		private int m_maxFrames;
		private bool m_loop;
		private List<string> m_paramIds = new List<string>();
		private List<float[]> m_values = new List<float[]>();

		public static Live2DMotion loadMotion(byte[] buf)
		{
			Live2DMotion motion = new Live2DMotion();
			string text = Encoding.UTF8.GetString(buf);
			foreach (string rawLine in text.Split('\n')) {
				string line = rawLine.Trim();
				int eq = line.IndexOf('=');
				if (line.Length == 0 || line[0] == '#' || eq <= 0) {
					continue;
				}
				string key = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1).Trim();
				if (key[0] == '$') {
					if (key == "$fps") {
						float fps;
						if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out fps) && fps > 0) {
							motion.m_fps = fps;
						}
					}
					continue;
				}
				string[] items = value.Split(',');
				float[] values = new float[items.Length];
				for (int i = 0; i < items.Length; i++) {
					float.TryParse(items[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
				}
				motion.m_paramIds.Add(key);
				motion.m_values.Add(values);
				if (values.Length > motion.m_maxFrames) {
					motion.m_maxFrames = values.Length;
				}
			}
			return motion;
		}

		public void setLoop(bool loop)
		{
			m_loop = loop;
		}

		public override float getDurationMSec()
		{
			return m_loop ? -1f : m_maxFrames * 1000f / m_fps;
		}

		/// <summary>
		/// Values between two frames are interpolated linearly; a looping motion starts over after its
		/// last frame, other motions hold it.
		/// </summary>
		public override void updateParamExe(ALive2DModel model, float msec, float weight)
		{
			if (m_maxFrames == 0) {
				return;
			}
			float frame = msec * m_fps / 1000f;
			if (m_loop) {
				frame %= m_maxFrames;
			}
			for (int i = 0; i < m_paramIds.Count; i++) {
				float[] values = m_values[i];
				int f0 = (int)frame;
				float value;
				if (f0 >= values.Length - 1) {
					value = values[values.Length - 1];
				} else {
					float t = frame - f0;
					value = values[f0] * (1f - t) + values[f0 + 1] * t;
				}
				model.setParamFloat(model.getParamIndex(m_paramIds[i]), value, weight);
			}
		}
	}
}
