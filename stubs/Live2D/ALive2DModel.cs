// Stand-in for live2d.ALive2DModel of the Live2D Cubism 2 SDK: a model keeps its parameters and its
// draw data (parts) by id. A model starts with no parameters; getParamIndex adds a parameter on
// first ask, as the SDK does. Draw data come from the .moc placeholder (Live2DModelUnity.loadModel).
using System.Collections.Generic;

namespace live2d
{
	public abstract class ALive2DModel
	{
		public const float DEFAULT_CANVAS_SIZE = 1024f;

		private Dictionary<string, int> m_paramIndices = new Dictionary<string, int>();
		private List<float> m_params = new List<float>();
		private float[] m_savedParams = new float[0];
		private Dictionary<string, int> m_drawDataIndices = new Dictionary<string, int>();
		private List<float[]> m_drawDataPoints = new List<float[]>();

		public int getParamIndex(string paramId)
		{
			int index;
			if (!m_paramIndices.TryGetValue(paramId, out index)) {
				index = m_params.Count;
				m_paramIndices[paramId] = index;
				m_params.Add(0f);
			}
			return index;
		}

		public float getParamFloat(int index)
		{
			return m_params[index];
		}

		public void setParamFloat(int index, float value)
		{
			setParamFloat(index, value, 1f);
		}

		/// <summary>
		/// weight blends the new value over the current one: 0 keeps it, 1 replaces it.
		/// </summary>
		public void setParamFloat(int index, float value, float weight)
		{
			m_params[index] = m_params[index] * (1f - weight) + value * weight;
		}

		// saveParamで保存した値に戻す
		public void loadParam()
		{
			for (int i = 0; i < m_savedParams.Length && i < m_params.Count; i++) {
				m_params[i] = m_savedParams[i];
			}
		}

		public void saveParam()
		{
			m_savedParams = m_params.ToArray();
		}

		/// <summary>
		/// -1 when the model has no draw data with this id.
		/// </summary>
		public int getDrawDataIndex(string drawDataId)
		{
			int index;
			return m_drawDataIndices.TryGetValue(drawDataId, out index) ? index : -1;
		}

		/// <summary>
		/// The draw data's points as x,y pairs in canvas coordinates.
		/// </summary>
		public float[] getTransformedPoints(int drawDataIndex)
		{
			return (float[])m_drawDataPoints[drawDataIndex].Clone();
		}

		protected void addDrawData(string drawDataId, float[] points)
		{
			m_drawDataIndices[drawDataId] = m_drawDataPoints.Count;
			m_drawDataPoints.Add((float[])points.Clone());
		}

		public float getCanvasWidth()
		{
			return DEFAULT_CANVAS_SIZE;
		}

		public float getCanvasHeight()
		{
			return DEFAULT_CANVAS_SIZE;
		}

		// 描画しないので何もしない
		public void update()
		{
		}

		public void draw()
		{
		}
	}
}
