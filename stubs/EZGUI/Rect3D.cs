// Stand-in for EZ GUI's Rect3D: a rectangle given by three corners in 3D, used for clipping.
using UnityEngine;

public struct Rect3D
{
	Vector3 m_tl;
	Vector3 m_tr;
	Vector3 m_br;
	Vector3 m_bl;

	public Vector3 topLeft { get { return m_tl; } }
	public Vector3 bottomRight { get { return m_br; } }

	public void FromPoints(Vector3 tl, Vector3 tr, Vector3 bl)
	{
		m_tl = tl;
		m_tr = tr;
		m_bl = bl;
		m_br = tr + (bl - tl);
	}

	public void MultFast(Matrix4x4 matrix)
	{
		m_tl = matrix.MultiplyPoint3x4(m_tl);
		m_tr = matrix.MultiplyPoint3x4(m_tr);
		m_br = matrix.MultiplyPoint3x4(m_br);
		m_bl = matrix.MultiplyPoint3x4(m_bl);
	}

	public static Rect3D MultFast(Rect3D rect, Matrix4x4 matrix)
	{
		Rect3D r = rect;
		r.MultFast(matrix);
		return r;
	}

	public Rect GetRect()
	{
		float xMin = Mathf.Min(Mathf.Min(m_tl.x, m_tr.x), Mathf.Min(m_br.x, m_bl.x));
		float xMax = Mathf.Max(Mathf.Max(m_tl.x, m_tr.x), Mathf.Max(m_br.x, m_bl.x));
		float yMin = Mathf.Min(Mathf.Min(m_tl.y, m_tr.y), Mathf.Min(m_br.y, m_bl.y));
		float yMax = Mathf.Max(Mathf.Max(m_tl.y, m_tr.y), Mathf.Max(m_br.y, m_bl.y));
		return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
	}
}
