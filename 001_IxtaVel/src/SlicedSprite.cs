/*
 * Draws a rectangle of any width and height from one texture split into nine parts, so the four
 * borders keep their texel size while the middle stretches or, once tiled, repeats. The setters
 * store anchor, size, borders, color or texture size and mark the sprite dirty. UpdateMesh
 * rebuilds the vertex and UV arrays of a shared nine-quad mesh, clips them when a clipping
 * rectangle is set, and stores the drawn rectangle corners. In edit mode Update rebuilds a dirty
 * mesh each frame; in play mode a rebuild only happens when a caller passes update_immidiately,
 * sets a material or clipping, or calls Unclip.
 */
using UnityEngine;

/// <summary>
/// 9個構成のスライスイメージを表示する
/// </summary>
[RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter)), ExecuteInEditMode]
public class SlicedSprite : UIClippable
{
	/// <summary>
	/// 中心点指定タイプ
	/// </summary>
	public enum Anchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}
	
	/// <summary>
	/// Which point of the width×height rectangle sits at the local origin. UpdateMesh turns it into
	/// the offset of the rectangle's lower-left corner.
	/// </summary>
	[SerializeField]
	Anchor m_anchor = Anchor.BottomLeft;	//アンカー
		
	/// <summary>
	/// Border sizes are used twice: as local lengths for the vertices and as texel counts for the
	/// UVs. A border therefore shows one texel per local unit.
	/// </summary>
	[SerializeField]
	float m_border_left;		//左ボーダーの幅
	
	[SerializeField]
	float m_border_top;			//上ボーダーの幅
	
	[SerializeField]
	float m_border_right;		//右ボーダーの幅
	
	[SerializeField]
	float m_border_bottom;		//下ボーダーの幅
	
	/// <summary>
	/// Drawn size in local units. Width minus the left and right borders, and height minus top and
	/// bottom, give the size of the stretched middle.
	/// </summary>
	[SerializeField]
	float m_width;				//描画人領域としての横幅
	
	[SerializeField]
	float m_height;				//描画領域としての縦幅
	
	/// <summary>
	/// Filled from the material's main texture by SetMaterial. If either dimension is zero, all
	/// nine quads collapse to zero size.
	/// </summary>
	[SerializeField]
	float m_tex_w;				//テクスチャの横幅
	
	[SerializeField]
	float m_tex_h;				//テクスチャの縦幅
	
	/// <summary>
	/// Only Tile sets this, and nothing in this class clears it again.
	/// </summary>
	bool m_tiled = false;		//タイルにするか
	
	/// <summary>
	/// 幅の取得
	/// </summary>
	public float Width
	{
		get { return m_width; }
	}

	/// <summary>
	/// 高さの取得
	/// </summary>
	public float Height
	{
		get { return m_height;	}
	}	
	
	/// <summary>
	/// マテリアルのセット
	/// </summary>
	public void SetMaterial(Material material)
	{
		// Builds the mesh first if needed, then stores the texture size in texels and rebuilds at
		// once, because the UVs depend on that size.
		if(!m_started)
			Start();

		renderer.sharedMaterial = material;
		m_tex_w = material.mainTexture.width;
		m_tex_h = material.mainTexture.height;
		UpdateMesh();
	}
	
	/// <summary>
	/// アンカーのセット
	/// </summary>
	public void SetAnchor(Anchor anchor, bool update_immidiately = false)
	{
		// Only marks the mesh dirty unless the caller asks for an immediate rebuild.
		m_anchor = anchor;
		m_dirty = true;
		if (update_immidiately) {
			UpdateMesh();
		}
	}
	
	/// <summary>
	/// 描画領域としてのサイズのセット
	/// </summary>
	public void SetSize(float width, float height, bool update_immidiately = false)
	{
		// The size is stored before Start runs, so the first build in Start already uses it.
		m_width = width;
		m_height = height;
		
		if(!m_started)
			Start();
		
		m_dirty = true;
		if (update_immidiately) {
			UpdateMesh();
		}
	}
	
	/// <summary>
	/// 境界のセット
	/// </summary>
	public void SetBorder(float left, float top, float right, float bottom, bool update_immidiately = false)
	{	
		m_border_left = left;
		m_border_top = top;
		m_border_right = right;
		m_border_bottom = bottom;
		
		if(!m_started)
			Start();
		
		m_dirty = true;
		if (update_immidiately) {
			UpdateMesh();
		}
	}
	
	/// <summary>
	/// 色のセット
	/// </summary>
	public void SetColor(Color color, bool update_immidiately = false)
	{
		if(!m_started)
			Start();

		// Colors are written straight into the mesh, because UpdateMesh only rewrites vertices and
		// UVs and leaves the colors alone.
		var colors = m_filter.sharedMesh.colors;
		if(colors != null)
		{
			for(var i=0; i < colors.Length; i++)
				colors[i] = color;
			m_filter.sharedMesh.colors = colors;
		}
		
		m_dirty = true;
		if (update_immidiately) {
			UpdateMesh();
		}
	}
	
	/// <summary>
	/// タイルにする
	/// </summary>
	public void Tile(bool update_immidiately = false)
	{
		// Switches the UVs of the middle and edge strips from stretched to repeated from the next
		// rebuild on.
		m_tiled = true;
		m_dirty = true;
		if (update_immidiately) {
			UpdateMesh();
		}
	}
		
	/// <summary>
	/// 初期化
	/// </summary>
	public new void Awake()
	{
	}
	
	/// <summary>
	/// 最初のフレーム更新の前に呼ばれます。
	/// </summary>
	public override void Start()
	{
		// Builds the mesh as soon as the base start-up has run.
		base.Start();
		UpdateMesh();
	}
	
	/// <summary>
	///  毎フレームの処理
	/// </summary>
	public void Update()
	{
		// Rebuilding on the dirty flag happens only outside play mode, so inspector edits show up
		// in the editor.
		if(Application.isPlaying)
			return;
		
		if(m_dirty == true)
			UpdateMesh();
	}

	/// <summary>
	/// メッシュの更新
	/// </summary>
	void UpdateMesh()
	{
		// The flag is cleared first, so a setter that runs during the rebuild marks the mesh dirty
		// again.
		m_dirty = false;
		if(!m_started)
			Start();

		Vector3[] pos = null;
		Vector2[] uv = null;
		
		// メッシュの取得
		if(m_filter == null)
		{
			m_filter = GetComponent<MeshFilter>();
			if(m_filter == null)
				m_filter = gameObject.AddComponent<MeshFilter>();
		}
		// A mesh of nine quads is created on first use and kept as the shared mesh. Delete
		// destroys it again.
		if(m_filter.sharedMesh == null)
			m_filter.sharedMesh = GraphicsUtility.CreateQuadrangles(9);
		
		pos = m_filter.sharedMesh.vertices;
		uv = m_filter.sharedMesh.uv;
		
		// 計算用のアンカー値
		Vector2 anchor_pos = Vector2.zero;
		// Each case gives the lower-left corner relative to the origin. For example, MiddleCenter
		// at 100×40 gives (-50,-20), so the rectangle spans x -50..50 and y -20..20.
		switch (m_anchor) {
		case Anchor.UpperLeft:
			anchor_pos.x = 0;
			anchor_pos.y = -m_height;
			break;
		case Anchor.MiddleLeft:
			anchor_pos.x = 0;
			anchor_pos.y = -0.5f * m_height;
			break;
		case Anchor.BottomLeft:
			anchor_pos.x = 0;
			anchor_pos.y = 0;
			break;
		case Anchor.UpperCenter:
			anchor_pos.x = -0.5f * m_width;
			anchor_pos.y = -m_height;
			break;
		case Anchor.MiddleCenter:
			anchor_pos.x = -0.5f * m_width;
			anchor_pos.y = -0.5f * m_height;
			break;
		case Anchor.BottomCenter:
			anchor_pos.x = -0.5f * m_width;
			anchor_pos.y = 0;
			break;
		case Anchor.UpperRight:
			anchor_pos.x = -m_width;
			anchor_pos.y = -m_height;
			break;
		case Anchor.MiddleRight:
			anchor_pos.x = -m_width;
			anchor_pos.y = -0.5f * m_height;
			break;
		case Anchor.BottomRight:
			anchor_pos.x = -m_width;
			anchor_pos.y = 0;
			break;
		default:
			break;
		}

		//中心位置
		var offset = anchor_pos;

		// Size of the stretched middle. For example, width 100 with left and right borders of 10
		// leaves 80.
		float center_w = m_width - m_border_left - m_border_right;
		// The quads are laid out in three rows from the lowest y up. Indices 0–2 use the bottom
		// border height, 3–5 the middle height, and 6–8 the top border height starting at height
		// minus top. Within each row they start at the left edge, after the left border, and at
		// width minus the right border.
		float center_h =  m_height - m_border_top - m_border_bottom;

		//テクスチャの縦幅か横幅がゼロの場合はゼロ埋めする
		if(m_tex_w == 0 || m_tex_h == 0)
		{
			// All nine quads get zero position and size, so nothing is drawn until a texture size
			// is known.
			for(var i=0; i < 9; i++)
				GraphicsUtility.SetQuadranglePos(pos, i, Vector2.zero, Vector2.zero);
		}
		else
		{
			// 頂点座標を求める
			// 左上
			GraphicsUtility.SetQuadranglePos(pos,
			                                 0, new Vector2(offset.x, offset.y), new Vector2(m_border_left, m_border_bottom));
			// 上
			GraphicsUtility.SetQuadranglePos(pos,
			                                 1, new Vector2(offset.x + m_border_left, offset.y), new Vector2(center_w, m_border_bottom));
			// 右上
			GraphicsUtility.SetQuadranglePos(pos,
			                                 2, new Vector2(offset.x + m_width - m_border_right, offset.y), new Vector2(m_border_right, m_border_bottom));
			
			// 左
			GraphicsUtility.SetQuadranglePos(pos,
			                                 3, new Vector2(offset.x, offset.y + m_border_bottom), new Vector2(m_border_left, center_h));
			// 中央
			GraphicsUtility.SetQuadranglePos(pos,
			                                 4, new Vector2(offset.x + m_border_left, offset.y + m_border_bottom), new Vector2(center_w, center_h));
			// 右
			GraphicsUtility.SetQuadranglePos(pos,
			                                 5, new Vector2(offset.x + m_width - m_border_right, offset.y + m_border_bottom), new Vector2(m_border_right, center_h));
			// 左下
			GraphicsUtility.SetQuadranglePos(pos,
			                                 6, new Vector2(offset.x, offset.y + m_height - m_border_top), new Vector2(m_border_left, m_border_top));
			// 下
			GraphicsUtility.SetQuadranglePos(pos,
			                                 7, new Vector2(offset.x + m_border_left, offset.y + m_height - m_border_top), new Vector2(center_w, m_border_top));
			// 右下
			GraphicsUtility.SetQuadranglePos(pos,
			                                 8, new Vector2(offset.x + m_width - m_border_right, offset.y + m_height - m_border_top), new Vector2(m_border_right, m_border_top));
			
			
			// UV座標を求める
			float inv_w = m_tex_w != 0.0f ? 1.0f / m_tex_w : 0;
			float inv_h = m_tex_h != 0.0f ? 1.0f / m_tex_h : 0;
			
			// Texels left for the middle in the texture itself. In the stretched case the middle
			// maps exactly these texels, whatever the drawn size.
			float center_uv_w = m_tex_w - m_border_left - m_border_right;
			float center_uv_h = m_tex_h - m_border_top - m_border_bottom;

			// Tiled mode scales the UVs by drawn size over texture size, so the middle strips read
			// past 1 and repeat according to the texture's wrap settings.
			if(m_tiled)
			{
				// For example, width 128 on a 64-texel texture gives a u-span of 2.
				var uv_w = m_width / m_tex_w;
				var uv_h = m_height / m_tex_h;
				
				// Continuing the example with borders of 16: 2 minus 32/64 leaves 1.5. The middle
				// then runs from u 0.25 to 1.75, and the right border from 1.75 to 2.0.
				var center_uv2_w = uv_w - (m_border_left + m_border_right) * inv_w;
				var center_uv2_h = uv_h - (m_border_top + m_border_bottom) * inv_h;
				
				// uv_01
				GraphicsUtility.SetQuadrangleUV(uv, 0, new Vector2(0, 0), new Vector2(m_border_left * inv_w, m_border_bottom * inv_h));
				// uv_11
				GraphicsUtility.SetQuadrangleUV(uv, 1, new Vector2(m_border_left * inv_w,0), new Vector2(center_uv2_w, m_border_bottom * inv_h));
				// uv_21
				GraphicsUtility.SetQuadrangleUV(uv, 2, new Vector2(m_border_left * inv_w + center_uv2_w, 0), new Vector2(m_border_right * inv_w, m_border_bottom * inv_h));
				
				// uv_01
				GraphicsUtility.SetQuadrangleUV(uv, 3, new Vector2(0, m_border_bottom * inv_h), new Vector2(m_border_left * inv_w, center_uv2_h));
				// uv_11
				GraphicsUtility.SetQuadrangleUV(uv, 4, new Vector2(m_border_left * inv_w,m_border_bottom * inv_h), new Vector2(center_uv2_w, center_uv2_h));
				// uv_21
				GraphicsUtility.SetQuadrangleUV(uv, 5, new Vector2(m_border_left * inv_w + center_uv2_w, m_border_bottom * inv_h), new Vector2(m_border_right * inv_w, center_uv2_h));
				
				// uv_02
				GraphicsUtility.SetQuadrangleUV(uv, 6, new Vector2(0, center_uv2_h + m_border_bottom * inv_h), new Vector2(m_border_left * inv_w, m_border_top * inv_h));
				// uv_12
				GraphicsUtility.SetQuadrangleUV(uv, 7, new Vector2(m_border_left * inv_w, center_uv2_h + m_border_bottom * inv_h), new Vector2(center_uv2_w, m_border_top * inv_h));
				// uv_21
				GraphicsUtility.SetQuadrangleUV(uv, 8, new Vector2(m_border_left * inv_w + center_uv2_w, center_uv2_h + m_border_bottom * inv_h), new Vector2(m_border_right * inv_w, m_border_top * inv_h));
			}
			else
			{
				// uv_01
				GraphicsUtility.SetQuadrangleUV(uv, 0, new Vector2(0, 0), new Vector2(m_border_left * inv_w, m_border_bottom * inv_h));
				// uv_11
				GraphicsUtility.SetQuadrangleUV(uv, 1, new Vector2(m_border_left * inv_w,0), new Vector2(center_uv_w * inv_w, m_border_bottom * inv_h));
				// uv_21
				GraphicsUtility.SetQuadrangleUV(uv, 2, new Vector2((m_tex_w - m_border_right) * inv_w,0), new Vector2(m_border_right * inv_w, m_border_bottom * inv_h));
				
				// uv_01
				GraphicsUtility.SetQuadrangleUV(uv, 3, new Vector2(0, m_border_bottom * inv_h), new Vector2(m_border_left * inv_w, center_uv_h * inv_h));
				// uv_11
				GraphicsUtility.SetQuadrangleUV(uv, 4, new Vector2(m_border_left * inv_w,m_border_bottom * inv_h), new Vector2(center_uv_w * inv_w, center_uv_h * inv_h));
				// uv_21
				GraphicsUtility.SetQuadrangleUV(uv, 5, new Vector2((m_tex_w - m_border_right) * inv_w,m_border_bottom * inv_h), new Vector2(m_border_right * inv_w, center_uv_h * inv_h));
				
				// uv_01
				GraphicsUtility.SetQuadrangleUV(uv, 6, new Vector2(0, (m_tex_h - m_border_top) * inv_h), new Vector2(m_border_left * inv_w, m_border_top * inv_h));
				// uv_11
				GraphicsUtility.SetQuadrangleUV(uv, 7, new Vector2(m_border_left * inv_w, (m_tex_h - m_border_top) * inv_h), new Vector2(center_uv_w * inv_w, m_border_top * inv_h));
				// uv_21
				GraphicsUtility.SetQuadrangleUV(uv, 8, new Vector2((m_tex_w - m_border_right) * inv_w, (m_tex_h - m_border_top) * inv_h), new Vector2(m_border_right * inv_w, m_border_top * inv_h));
			}
		}

		// Clipping runs after all positions and UVs are set, and uses the clip rectangle in local
		// space. Each quad's UVs are adjusted together with its vertices.
		if(clipped)
			for(var i=0 ; i < 9; i++)
				GraphicsUtility.ClipQuadrangle(i, pos, uv, localClipRect);
			
		// 頂点座標とUV座標を反映してメッシュに適用
		m_filter.sharedMesh.vertices = pos;
		m_filter.sharedMesh.uv = uv;
		// Bounds are recomputed from the new vertices so that culling follows the resized mesh.
		m_filter.sharedMesh.RecalculateBounds();
		m_filter.sharedMesh.Optimize();

		// 表示位置, 画像の縦横情報から矩形を求める
		topLeft = new Vector3(offset.x, offset.y + m_height);
		// The rectangle has y pointing up, so the top-left corner is at offset.y plus height. The
		// unclipped copies keep the full rectangle.
		bottomRight = new Vector3(topLeft.x + m_width, topLeft.y - m_height,  0);
		unclippedTL = topLeft;
		unclippedBR = bottomRight;

		// The stored corners are narrowed to the overlap with the clip rectangle.
		if(clipped)
		{
			topLeft.x = Mathf.Max(localClipRect.x,topLeft.x);
			topLeft.y = Mathf.Min(localClipRect.yMax,topLeft.y);
			bottomRight.x = Mathf.Min(localClipRect.xMax,bottomRight.x);
			bottomRight.y = Mathf.Max(localClipRect.y,bottomRight.y);
		}
	}

	/// <summary>
	/// Setting a rectangle turns clipping on, converts the rectangle from world space into this
	/// object's local space, and rebuilds at once.
	/// </summary>
	public override Rect3D ClippingRect {
		set {
			clippingRect = value;
			clipped = true;
			localClipRect = Rect3D.MultFast(clippingRect, transform.worldToLocalMatrix).GetRect();
			UpdateMesh();
		}
		get {
			return clippingRect;
		}
	}

	/// <summary>
	/// Turns clipping off and rebuilds the full, unclipped mesh.
	/// </summary>
	public override void Unclip() {
		clipped = false;
		UpdateMesh();
	}
	
	/// <summary>
	/// 削除
	/// </summary>
	public override void Delete()
	{
		// The mesh is destroyed only in play mode. In the editor the shared mesh is left in place.
		if(Application.isPlaying)
		{
			// メッシュの破棄
			Destroy(m_filter.sharedMesh);
			m_filter.sharedMesh = null;
		}
	}		

	/// <summary>
	/// Found or added lazily in UpdateMesh, so setters that reach UpdateMesh never see it unset.
	/// </summary>
	MeshFilter m_filter;	//半透明メッシュ用のフィルター

	/// <summary>
	/// Set by the setters and cleared at the start of UpdateMesh.
	/// </summary>
	bool m_dirty = false; //更新したか
	/// <summary>
	/// Releases the mesh when the component goes away.
	/// </summary>
	private void OnDestroy() {
		Delete();
	}
}
