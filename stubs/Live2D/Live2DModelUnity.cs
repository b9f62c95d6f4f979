// Stand-in for live2d.Live2DModelUnity of the Live2D Cubism 2 SDK for Unity: the model made from a
// .moc file. It keeps matrix, layer, render mode and textures and draws nothing.
using System.Globalization;
using System.Text;
using UnityEngine;

namespace live2d
{
	public class Live2DModelUnity : ALive2DModel
	{
		private Matrix4x4 m_matrix = Matrix4x4.identity;
		private int m_renderMode;
		private int m_layer;
		private Texture2D[] m_textures = new Texture2D[0];

		/// <summary>
		/// The .moc here is a plain-text placeholder: one "DRAW_DATA_ID=x0,y0,x1,y1,..." line a part (points
		/// in canvas coordinates); other lines are skipped, so an empty file gives a model without parts.
		/// </summary>
		public static Live2DModelUnity loadModel(byte[] buf)
		{
			if (buf == null) {
				return null;
			}
			Live2DModelUnity model = new Live2DModelUnity();
			foreach (string line in Encoding.UTF8.GetString(buf).Split('\n')) {
				int eq = line.IndexOf('=');
				if (eq <= 0) {
					continue;
				}
				string[] items = line.Substring(eq + 1).Split(',');
				float[] points = new float[items.Length];
				for (int i = 0; i < items.Length; i++) {
					points[i] = float.Parse(items[i].Trim(), CultureInfo.InvariantCulture);
				}
				model.addDrawData(line.Substring(0, eq).Trim(), points);
			}
			return model;
		}

		public void setMatrix(Matrix4x4 matrix)
		{
			m_matrix = matrix;
		}

		public void setRenderMode(int renderMode)
		{
			m_renderMode = renderMode;
		}

		public void setLayer(int layer)
		{
			m_layer = layer;
		}

		public void setTexture(int no, Texture2D texture)
		{
			if (no >= m_textures.Length) {
				System.Array.Resize(ref m_textures, no + 1);
			}
			m_textures[no] = texture;
		}
	}
}
