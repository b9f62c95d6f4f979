// Stand-in for EZ GUI's SpriteRoot: the base of every EZ GUI sprite. It keeps size, colour,
// anchor, UVs, clipping and the hidden flag; nothing is drawn.
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT
	}

	public enum SPRITE_PLANE
	{
		XY
	}

	public float width;
	public float height;
	public Color color = Color.white;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public SPRITE_PLANE plane = SPRITE_PLANE.XY;
	public bool autoResize;
	public bool pixelPerfect;
	public bool persistent;
	public bool ignoreClipping;
	public Vector2 bleedCompensation;
	// Not serialized here, so that a placeholder sprite does not get a camera made for it.
	[System.NonSerialized] public Camera renderCamera;

	protected Rect m_uvs = new Rect(0f, 0f, 1f, 1f);
	protected bool m_hidden;
	protected bool m_clipped;
	protected Rect3D m_clippingRect;
	SpriteMesh m_mesh;

	public ISpriteMesh spriteMesh
	{
		get
		{
			if (m_mesh == null) {
				m_mesh = new SpriteMesh(this);
			}
			return m_mesh;
		}
	}

	/// <summary>Like EZ GUI's sprites, a sprite has a mesh filter and a mesh renderer.</summary>
	protected virtual void Awake()
	{
		if (GetComponent<MeshFilter>() == null) {
			gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<Renderer>() == null) {
			gameObject.AddComponent<MeshRenderer>();
		}
	}

	public ANCHOR_METHOD Anchor
	{
		get { return anchor; }
		set { SetAnchor(value); }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void SetAnchor(ANCHOR_METHOD a)
	{
		anchor = a;
	}

	public virtual void SetUVs(Rect uv)
	{
		m_uvs = uv;
	}

	public virtual void UpdateUVs()
	{
	}

	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
		if (renderer != null) {
			renderer.enabled = !tf;
		}
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public virtual Rect3D ClippingRect
	{
		get { return m_clippingRect; }
		set
		{
			if (ignoreClipping) {
				return;
			}
			m_clippingRect = value;
			m_clipped = true;
		}
	}

	public bool Clipped
	{
		get { return m_clipped; }
	}

	public virtual void Unclip()
	{
		m_clipped = false;
	}

	/// <summary>Top-left corner of the sprite relative to its pivot, from its anchor.</summary>
	internal Vector2 AnchorOffset()
	{
		float x = 0f;
		float y = 0f;
		switch (anchor) {
			case ANCHOR_METHOD.UPPER_CENTER: case ANCHOR_METHOD.MIDDLE_CENTER: case ANCHOR_METHOD.BOTTOM_CENTER:
				x = -width * 0.5f;
				break;
			case ANCHOR_METHOD.UPPER_RIGHT: case ANCHOR_METHOD.MIDDLE_RIGHT: case ANCHOR_METHOD.BOTTOM_RIGHT:
				x = -width;
				break;
		}
		switch (anchor) {
			case ANCHOR_METHOD.MIDDLE_LEFT: case ANCHOR_METHOD.MIDDLE_CENTER: case ANCHOR_METHOD.MIDDLE_RIGHT:
				y = height * 0.5f;
				break;
			case ANCHOR_METHOD.BOTTOM_LEFT: case ANCHOR_METHOD.BOTTOM_CENTER: case ANCHOR_METHOD.BOTTOM_RIGHT:
				y = height;
				break;
		}
		return new Vector2(x, y);
	}
}
