using UnityEngine;

/// <summary>
/// スクロールリストで切り抜かれる表示物の基底。切り抜き矩形（ワールド）とローカルの矩形、
/// 切り抜き前後の左上・右下の角を持つ。派生クラスが切り抜きを反映する。
/// </summary>
public abstract class UIClippable : MonoBehaviour
{
	protected Vector3 topLeft;			// 左上（切り抜き後）
	protected Vector3 bottomRight;		// 右下（切り抜き後）
	protected Vector3 unclippedTL;		// 左上（切り抜き前）
	protected Vector3 unclippedBR;		// 右下（切り抜き前）
	protected Rect3D clippingRect;		// 切り抜き矩形（ワールド）
	protected Rect localClipRect;		// 切り抜き矩形（ローカル）
	protected bool clipped;				// 切り抜き中か
	protected bool m_started;			// Start済みか

	public virtual void Start()
	{
		m_started = true;
	}

	/// <summary>
	/// 切り抜き矩形（ワールド座標）
	/// </summary>
	public virtual Rect3D ClippingRect
	{
		get { return clippingRect; }
		set
		{
			clippingRect = value;
			clipped = true;
		}
	}

	/// <summary>
	/// 切り抜きを外す
	/// </summary>
	public virtual void Unclip()
	{
		clipped = false;
	}

	/// <summary>
	/// リストから外されるときの後始末
	/// </summary>
	public virtual void Delete()
	{
	}
}
