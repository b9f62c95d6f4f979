/*
 * Puts a texture onto either a SimpleSprite or a SlicedSprite through one Material that this
 * object creates and owns. Init wraps the sprite in a private adapter and builds the material from
 * the given shader or a default one found by name. Attach sets the material's main texture, hands
 * the material to the adapter, and optionally tiles it. Detach clears the renderer's material and
 * destroys the owned one; a later Attach builds a new material from the stored shader.
 */
using UnityEngine;

//--------------------------------------------------
// ========================================
// Usage:
//
// TextureAttacher attacher = new TextureAttacher(SimpleSprite from);
// or
// TextureAttacher attacher = new TextureAttacher(SlicedSprite from);
//
// new TextureAttacher(UnityEngine.Object) も可能だが、中では結局上記二択（SlicedSpriteでなければSimpleSprite と判断して動く）処理となる
//
// attacher.Attach(Texture2D tex, bool tiled);
// attacher.Detach();
//
public class TextureAttacher
{
	private SpriteAdapter m_sprite = null;
	private Shader m_shader = null;
	private Material m_mtrl = null;

	public TextureAttacher(Object sprite) {
		Init(sprite, null);
	}

	public TextureAttacher(Object sprite, Shader shader) {
		Init(sprite, shader);
	}

	void Init(Object sprite, Shader shader) {
		// Anything that is not a SlicedSprite is cast with "as", so an object of another type
		// leaves the simple adapter holding null, and its material methods then return early.
		if(sprite is SlicedSprite)
			m_sprite = new SlicedSpriteAdapter(sprite as SlicedSprite);
		else
			m_sprite = new SimpleSpriteAdapter(sprite as SimpleSprite);
		CreateMaterial(shader);
	}

	void CreateMaterial( Shader shader)
	{
		if ( shader == null)
		{
			// The chosen shader is kept in m_shader so Attach can rebuild the material after
			// Detach has destroyed it.
			m_shader = Shader.Find("Sprite/Vertex Colored, Fast");
		}
		else
		{
			m_shader = shader;
		}
		m_mtrl = new Material(m_shader);
	}

    public void Attach(Texture2D tex, Vector2 tex_size, bool tiled = false) {
        // The size is set before the material so SimpleSpriteAdapter.SetMaterial reads the new
        // width and height when it calls Setup.
        m_sprite.SetSize(tex_size.x, tex_size.y);
		Attach(tex, tiled);
    }

	public void Attach(Texture2D tex, bool tiled = false) {
		if ( m_sprite == null) {
			DebugUtil.LogError("TextureAttacher.Attach: sprite -> null");
			return;
		}
		// After Detach the material is null, and it is recreated here from the stored shader.
		if ( m_mtrl == null ) {
			CreateMaterial( m_shader);
		}

        // The texture must be on the material before SetMaterial, because both adapters read
        // material.mainTexture to decide between setup and collapsing the sprite.
        m_mtrl.mainTexture = tex;
		m_sprite.SetMaterial(m_mtrl);

		if ( tiled ) {
			m_sprite.Tile();
		}
	}

	public void SetSize(float width, float height) {
		if ( m_sprite != null)
			m_sprite.SetSize(width, height);
	}

	public void Detach() {
		if ( m_sprite == null)
			return;
		m_sprite.UnsetMaterial();
		if (m_mtrl != null)
		{
			// The material was created with new, so it is destroyed here after UnsetMaterial has
			// already removed it from the renderer.
			Object.Destroy(m_mtrl);
			m_mtrl = null;
		}
	}


	// 内部定義 ========================================
	private class SimpleSpriteAdapter: SpriteAdapter
	{
		private SimpleSprite m_sprite;
		public SimpleSpriteAdapter(SimpleSprite sprite)
		{
			m_sprite = sprite;
		}
		public void SetSize(float w, float h) {
			m_sprite.SetSize(w, h);
		}

		// マテリアル差し替え
		public void SetMaterial(Material material)
		{
			if(m_sprite == null)
				return;
			Renderer renderer = m_sprite.gameObject.GetComponent<Renderer>();
		
			//テクスチャを差し込んでTextureからUVを取る。
			renderer.sharedMaterial = material;
			Texture texture= material.mainTexture;

			if(material.mainTexture != null)
			{
				// Setup receives the sprite's current size, the point (0, texture height - 1) and
				// the texture's full width and height, so the UVs are taken from the whole
				// texture.
				m_sprite.Setup(m_sprite.width, m_sprite.height, new Vector2(0, texture.height-1), new Vector2(texture.width, texture.height));
				m_sprite.UpdateUVs();
			}
			else
			{
				// Without a texture, the sprite is set up with zero size and zero coordinates.
				m_sprite.Setup(0, 0, Vector2.zero, Vector2.zero);
			}
		}

		public Material UnsetMaterial()
		{
			if ( m_sprite == null)
				return null;
			
			Renderer renderer = m_sprite.gameObject.GetComponent<Renderer>();
		
			// The sprite is collapsed to zero size, and the previous shared material is returned;
			// Detach does not use it.
			m_sprite.SetSize(0, 0);
			Material m = renderer.sharedMaterial;
			renderer.sharedMaterial = null;
			return m;
		}

		public void Tile() {
			Texture texture = m_sprite.gameObject.GetComponent<Renderer>().sharedMaterial.mainTexture;

			float x1 = 0f;
			float y1 = 1f;
			float x2 = 1f;
			float y2 = 1f;
			
			if(texture != null)
			{
				// The UVs repeat the texture by the size ratio; for example, a 256x128 sprite with
				// a 64x64 texture gives Rect(0, 2, 4, 2), and with no texture the rect stays (0,
				// 1, 1, 1).
				y1 = m_sprite.height / texture.height;
				x2 = m_sprite.width  / texture.width;
			}	
			y2 = y1;
			
			
			Rect r = new Rect(x1, y1, x2, y2);
			
			m_sprite.SetUVs(r);
		}
	}

	private class SlicedSpriteAdapter: SpriteAdapter
	{
		private SlicedSprite m_sprite;

		public SlicedSpriteAdapter(SlicedSprite sprite)
		{
			m_sprite = sprite;
		}

		public void SetSize(float w, float h) {
			m_sprite.SetSize(w, h, false);
		}

		// マテリアル差し替え
		public void SetMaterial(Material material)
		{
			if(m_sprite == null)
				return;
			
			Texture texture= material.mainTexture;

			if(texture == null) 
			{
				// Without a texture, the sliced sprite is collapsed, and its material is left
				// unchanged.
				m_sprite.SetSize(0, 0, false);
				return;
			}
			
			m_sprite.SetMaterial( material);
		}
		
		public Material UnsetMaterial() {
			if ( m_sprite == null)
				return null;
			
			m_sprite.SetSize(0, 0, false);
			Material m = m_sprite.gameObject.GetComponent<Renderer>().sharedMaterial;
			m_sprite.gameObject.GetComponent<Renderer>().sharedMaterial = null;
			return m;
		}

		public void Tile() {
			m_sprite.Tile(false);
		}
	}

	/// <summary>
	/// Both sprite kinds expose these four operations, so TextureAttacher never branches on the
	/// sprite type after Init.
	/// </summary>
	private interface SpriteAdapter
	{
		void SetSize(float w, float h);
		void SetMaterial(Material material);
		Material UnsetMaterial();
		void Tile();
	}
}
