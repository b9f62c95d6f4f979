/*
 * A rectangular area with no visible content that takes part in clipping. Its size and anchor
 * place a local rectangle around the transform origin. The clipping overrides intersect that
 * rectangle with a clip rect given in world space. Every setter calls UpdateArea, so the corner
 * fields always follow the latest size, anchor and clip state.
 */
using UnityEngine;

/** 矩形非表示エリア */
public class ViewLytBlank : UIClippable
{
	private float m_width;					/** 矩形幅 */
	private float m_height;					/** 矩形高さ */
	private ViewLyt.ANCHOR m_anchor;		/** アンカー基準座標 */

	//---------------------------------------
	/** 幅取得. */
	public float Width
	{
		get { return m_width; }
	}

	/** 高さ取得. */
	public float Height
	{
		get { return m_height; }
	}

	/** サイズ設定. */
	public void SetSize(float width, float height)
	{
		m_width = width;
		m_height = height;
		UpdateArea();
	}

	/** アンカー指定.*/
	public void SetAnchor(ViewLyt.ANCHOR anchor)
	{
		m_anchor = anchor;
		UpdateArea();
	}

	//---------------------------------------
	/** 矩形領域、クリッピング判定の更新. */
	private void UpdateArea()
	{
		// ofs is the bottom-left corner relative to the anchor point, so an anchor value that no
		// case lists keeps zero, the same as BOTTOM_LEFT.
		Vector2 ofs			= Vector2.zero;
		
		switch(m_anchor)
		{
		case	ViewLyt.ANCHOR.UPPER_LEFT:
			ofs.x		= 0;
			ofs.y		= -1.0f * m_height;
			break;
		case	ViewLyt.ANCHOR.MIDDLE_LEFT:
			ofs.x		= 0;
			ofs.y		= -0.5f * m_height;
			break;
		case	ViewLyt.ANCHOR.BOTTOM_LEFT:
			ofs.x		= 0;
			ofs.y		= 0;
			break;
		case	ViewLyt.ANCHOR.UPPER_CENTER:
			ofs.x		= -0.5f * m_width;
			ofs.y		= -1.0f * m_height;
			break;
		// With width 100 and height 40, ofs is (-50,-20), which gives topLeft (-50,20) and
		// bottomRight (50,-20), centred on the origin.
		case	ViewLyt.ANCHOR.MIDDLE_CENTER:
			ofs.x		= -0.5f * m_width;
			ofs.y		= -0.5f * m_height;
			break;
		case	ViewLyt.ANCHOR.BOTTOM_CENTER:
			ofs.x		= -0.5f * m_width;
			ofs.y		= 0;
			break;
		case	ViewLyt.ANCHOR.UPPER_RIGHT:
			ofs.x		= -1.0f * m_width;
			ofs.y		= -1.0f * m_height;
			break;
		case	ViewLyt.ANCHOR.MIDDLE_RIGHT:
			ofs.x		= -1.0f * m_width;
			ofs.y		= -0.5f * m_height;
			break;
		case	ViewLyt.ANCHOR.BOTTOM_RIGHT:
			ofs.x		= -1.0f * m_width;
			ofs.y		= 0;
			break;
		}
		
		// Y grows upward, so the top edge is the bottom edge plus the height.
		topLeft = new Vector3(ofs.x, ofs.y + m_height);
		bottomRight = new Vector3(topLeft.x + m_width, topLeft.y - m_height);
		// The unclipped corners are saved before clipping so the full rectangle stays available.
		unclippedTL = topLeft;
		unclippedBR = bottomRight;
		
		if ( clipped )
		{
			// Each edge moves inward to the clip rect's edge only where the rectangle reaches past
			// it.
			topLeft.x = Mathf.Max(localClipRect.x, topLeft.x);
			topLeft.y = Mathf.Min(localClipRect.yMax, topLeft.y);
			bottomRight.x = Mathf.Min(localClipRect.xMax, bottomRight.x);
			bottomRight.y = Mathf.Max(localClipRect.y, bottomRight.y);
		}
	}

    // クリッピング矩形プロパティ
    public override Rect3D ClippingRect
    {
        get { return clippingRect; }
        set
        {
            clippingRect = value;
            clipped = true;
            // The clip rect is turned into local space with the transform as it is now, so that it
            // compares directly with the local corners.
            localClipRect = Rect3D.MultFast(clippingRect, this.transform.worldToLocalMatrix).GetRect();
            UpdateArea();
        }
    }

    // クリッピングを外す
    public override void Unclip()
    {
        // UpdateArea then leaves the corners equal to the unclipped rectangle.
        clipped = false;
        UpdateArea();
    }

    // リスト生成用ダミー
    public override void Delete()
    {
    }
}
