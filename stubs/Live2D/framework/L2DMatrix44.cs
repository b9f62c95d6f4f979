// Stand-in for live2d.framework.L2DMatrix44 of the Live2D Cubism 2 sample framework: a 4x4 matrix
// kept as 16 floats in column order (elements 12 and 13 are the x and y translation).
using UnityEngine;

namespace live2d.framework
{
	public class L2DMatrix44
	{
		private float[] m_tr = new float[16];

		public L2DMatrix44()
		{
			for (int i = 0; i < 16; i++) {
				m_tr[i] = (i % 5 == 0) ? 1f : 0f;
			}
		}

		public void setMatrix(float[] tr)
		{
			for (int i = 0; i < 16; i++) {
				m_tr[i] = tr[i];
			}
		}

		public Matrix4x4 getMatrix4x4()
		{
			Matrix4x4 matrix = new Matrix4x4();
			for (int i = 0; i < 16; i++) {
				matrix[i] = m_tr[i];
			}
			return matrix;
		}
	}
}
