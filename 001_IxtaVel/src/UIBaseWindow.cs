/*
 * Builds a resizable window from the PackedSprite on this object, used as the stretched center,
 * and eight child SimpleSprites for the corners and edges. Start reads the packed sprite's UV
 * rectangle and creates any missing children. UpdateMesh then sizes and places the pieces and cuts
 * that UV rectangle into a 3×3 grid. Corner pieces are always one third of the texture size; edges
 * and center take the rest of the window size.
 */
using UnityEngine;

/// <summary>
/// 9構成の基本的なウィンドウ
/// </summary>
[ExecuteInEditMode]
public class UIBaseWindow : MonoBehaviour {

	/// <summary>
	/// The order is the top row 0–2, the left and right middle pieces 3–4, then the bottom row 5–7.
	/// Empty slots are filled in Start.
	/// </summary>
	[SerializeField]
	private SimpleSprite[] m_sprites = new SimpleSprite[8];		// 解放時になにやら物が多い

	[SerializeField]
	private float m_width;
	
	[SerializeField]
	private float m_height;

	[SerializeField]
	private float m_texWidth;
	
	[SerializeField]
	private float m_texHeight;

	private PackedSprite m_sprite;
	/// <summary>
	/// The packed sprite's static frame UVs, read in Start. UpdateMesh slices whatever is stored
	/// here, so Start has to run first.
	/// </summary>
	private Rect m_rect_uv; // とりあえず必要っぽい
	private bool m_dirty;
	
	public Color color
	{
		get { return m_sprite.color; }
	}

	/// <summary>
	/// 色をセット
	/// </summary>
	public void SetColor(Color color)
	{
		// SimpleSpriteにはlimitの設定が無いみたいだから直接適用
		for(var i=0; i < m_sprites.Length; i++)
			m_sprites[i].SetColor(color);
		
		// The children are colored first, then the center sprite.
		if(m_sprite == null)
			m_sprite = GetComponent<PackedSprite>();
		m_sprite.SetColor(color);
	}
	
	/// <summary>
	/// 表示のオンオフ
	/// </summary>
	public void SetVisible(bool visible)
	{
		// メッシュがあるので外からイジル
		if(m_sprite == null)
			m_sprite = GetComponent<PackedSprite>();
		// The child renderers are switched together with the center one, so the whole window hides
		// or shows as one.
		m_sprite.renderer.enabled = visible;

		for(var i=0; i < m_sprites.Length; i++)
			m_sprites[i].renderer.enabled = visible;
	}
	
	/// <summary>
	/// 横幅の取得
	/// </summary>
	public float width
	{
		get { return m_width; }		
	}

	/// <summary>
	/// 高さを取得
	/// </summary>
	public float height
	{
		get { return m_height; }
	}
	
	/// <summary>
	/// サイズをセット
	/// </summary>
	public void SetSize(float w, float h)
	{
		// Rebuilds at once; there is no deferred update.
		m_width = w;
		m_height = h;
		UpdateMesh();
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	void Start()
	{
		if(m_sprite == null)
			m_sprite = GetComponent<PackedSprite>();
		// The UV rectangle is read before the children are created and before the first rebuild.
		m_rect_uv = m_sprite.staticFrameInfo.uvs;
		for(var i=0; i < m_sprites.Length; i++)
			if(m_sprites[i] == null)
				m_sprites[i] = CreateSprite();
		
		UpdateMesh();
	}
	

	void Update()
	{
	}

	/// <summary>
	/// メッシュの更新
	/// </summary>
	void UpdateMesh()
	{
		if(m_sprite == null)
			m_sprite = GetComponent<PackedSprite>();

		float half_width = 0.5f * m_width;
		float half_height = 0.5f * m_height;

		// One third of the texture is the fixed corner size. For example, a 96×96 texture gives
		// 32×32 corners.
		float w = m_texWidth / 3.0f;
		float h = m_texHeight / 3.0f;	
		
		float half_w = w * 0.5f;
		float half_h = h * 0.5f;

		// Positions are the centers of the pieces. At 200×100 with 32-unit corners, the top-left
		// corner sits at (-84,34) and the top edge is 136 wide.
		SetQuadSize(m_sprites[ 0], new Vector2(-half_width + half_w, +half_height - half_h), w, h);
		SetQuadSize(m_sprites[ 1], new Vector2(0, +half_height - half_h), m_width - w * 2, h);
		SetQuadSize(m_sprites[ 2], new Vector2(+half_width - half_w, +half_height - half_h), w, h);

		SetQuadSize(m_sprites[ 3], new Vector2(-half_width + half_w, 0),  w, m_height - h * 2);
		SetQuadSize(m_sprites[ 4], new Vector2(+half_width - half_w, 0), w, m_height - h * 2);

		SetQuadSize(m_sprites[ 5], new Vector2(-half_width + half_w, -half_height + half_h), w, h);
		SetQuadSize(m_sprites[ 6], new Vector2(0, -half_height + half_h), m_width - w * 2, h);
		SetQuadSize(m_sprites[ 7], new Vector2(+half_width - half_w, -half_height + half_h), w, h);
		
		// One UV cell per grid slot, with rows i counted from the top. The v offset uses 2 - i
		// because v grows upward.
		float uv_w = m_rect_uv.width / 3.0f;
		float uv_h = m_rect_uv.height / 3.0f;

		for (int i = 0; i < 3; ++i)	{
			for (int j = 0; j < 3; ++j) {
				// Grid slot 4 is the center, handled by the packed sprite itself. Later slots move
				// down by one to fit the eight-entry array, so 5–8 map to 3–7.
				int index = j + i * 3;
				if (index == 4) continue;
				if (index > 4) index -= 1;
				SetQuadUVs(m_sprites[index], new Rect(m_rect_uv.x + uv_w * j, m_rect_uv.y + uv_h * (2 - i), uv_w, uv_h));
			}
		}

		// The center cell goes to the packed sprite, which is sized to the window minus both
		// corners. At 200×100 with 32-unit corners that is 136×36.
		m_sprite.SetUVs(new Rect(m_rect_uv.x + uv_w, m_rect_uv.y + uv_h, uv_w, uv_h));
		m_sprite.SetSize(m_width - w * 2, m_height - h * 2);
	}

	/// <summary>
	/// 個々のスプライトのサイズを変更
	/// </summary>
	void SetQuadSize(SimpleSprite sprite, Vector2 center, float w, float h)
	{
		sprite.gameObject.transform.localPosition = center;		// これあわせとかないとな
		sprite.SetSize(w, h);
	}
	
	/// <summary>
	/// 個々のスプライトのUVを変更
	/// </summary>
	void SetQuadUVs(SimpleSprite sprite, Rect rect)
	{
		// アニメ無しならcreateしてないので無視する
		if (m_sprite.textureAnimations.Length == 0)
		{
			// Without texture animations on the packed sprite, the children keep their UVs and
			// material unchanged.
			return;
		}
			
		sprite.SetUVs(rect);
		// Each child uses the packed sprite's mesh material, so all pieces draw from one texture.
		sprite.renderer.sharedMaterial = m_sprite.spriteMesh.material;
	}
	
	/// <summary>
	/// 子オブジェクトとしてSimpleSpriteを生成
	/// </summary>
	SimpleSprite CreateSprite()
	{
		// The child takes this object's layer and has a neutral local transform, so it renders and
		// moves with the window.
		var obj = new GameObject("child_sprite");
		obj.transform.parent = transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.layer = gameObject.layer;
		var sprite = obj.AddComponent<SimpleSprite>();

		//毎回変化を同期するとコストが高そうだから一旦別オブジェクトに同じパラメータを書いてコピー
		sprite.plane = m_sprite.plane;
		sprite.autoResize = m_sprite.autoResize;
		sprite.pixelPerfect = m_sprite.pixelPerfect;
		sprite.persistent = m_sprite.persistent;
		sprite.ignoreClipping = m_sprite.ignoreClipping;
		sprite.bleedCompensation = m_sprite.bleedCompensation;
		sprite.renderer.sharedMaterial = renderer.sharedMaterial;
		sprite.color = m_sprite.color;
		sprite.SetAnchor(m_sprite.anchor);
		
		// レシーブシャドウ
		sprite.renderer.receiveShadows = false;
		sprite.renderer.castShadows = false;

		return sprite;
	}
}
