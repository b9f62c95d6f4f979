// Stand-in for the Unity engine (UnityEngine): Rect.
namespace UnityEngine
{
	public struct Rect
	{
		float m_x, m_y, m_w, m_h;

		public Rect(float left, float top, float width, float height) { m_x = left; m_y = top; m_w = width; m_h = height; }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_w; } set { m_w = value; } }
		public float height { get { return m_h; } set { m_h = value; } }
		public float xMin { get { return m_x; } set { float xmax = xMax; m_x = value; m_w = xmax - m_x; } }
		public float yMin { get { return m_y; } set { float ymax = yMax; m_y = value; m_h = ymax - m_y; } }
		public float xMax { get { return m_w + m_x; } set { m_w = value - m_x; } }
		public float yMax { get { return m_h + m_y; } set { m_h = value - m_y; } }

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}
}
