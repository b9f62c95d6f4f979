// Stand-in for EZ GUI's SpriteMesh: keeps the four corners of a sprite of the given size and
// anchor; nothing is drawn.
using UnityEngine;

public class SpriteMesh : ISpriteMesh
{
	SpriteRoot m_sprite;
	Vector3[] m_vertices = new Vector3[4];

	public SpriteMesh(SpriteRoot sprite)
	{
		m_sprite = sprite;
	}

	/// <summary>Corners 0..3: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] vertices
	{
		get
		{
			Vector2 off = m_sprite.AnchorOffset();
			float w = m_sprite.width;
			float h = m_sprite.height;
			m_vertices[0] = new Vector3(off.x, off.y - h, 0f);
			m_vertices[1] = new Vector3(off.x, off.y, 0f);
			m_vertices[2] = new Vector3(off.x + w, off.y, 0f);
			m_vertices[3] = new Vector3(off.x + w, off.y - h, 0f);
			return m_vertices;
		}
	}

	public Material material
	{
		get { return m_sprite.renderer != null ? m_sprite.renderer.sharedMaterial : null; }
	}
}
