/*
 * Fits header, footer and center UI groups to the main orthographic camera, using a 640×960 layout
 * as the reference. Start scales the three child groups, pins header and footer to the top and
 * bottom of the view, and stores the scale for other code. It then adds side frame buttons to the
 * center group to fill any width beyond 640.
 */
using UnityEngine;

public class UIAdjuster : MonoBehaviour
{
	public const float IPHONE4_WIDTH = 640.0f;
	public const float IPHONE4_HEIGHT = 960.0f;
	public const float IPHONE4_ASPECT = IPHONE4_WIDTH / IPHONE4_HEIGHT;
	/// <summary>
	/// 640/960 ≈ 0.667. Aspect never reports wider than this.
	/// </summary>
	public const float MAX_ASPECT = IPHONE4_ASPECT;
	
	/// <summary>
	/// getter only.
	/// 画面アスペクトで上限付きのアスペクトを返します。
	/// </summary>
	public static float Aspect
	{
		get
		{
			float aspect = (float)Screen.width / (float)Screen.height;
			return Mathf.Min(aspect, MAX_ASPECT);
		}
	}
	
	/// <summary>
	/// UIのフレーム描画への影響を防ぐためにUIのスケーリングと同様のスケーリングを行います。
	/// </summary>
	public static float AdjustScale
	{
		get;
		private set;
	}
	
	/// <summary>
	/// スタート
	/// </summary>
	void Start()
	{
		// 縦の長さを基準にアスペクトを調整。iPhone4に合わせる
		float adjust_scale = Camera.main.orthographicSize * 2.0f / IPHONE4_HEIGHT;		
		// The camera aspect relative to the reference. For example, 0.5625 (9:16) gives about
		// 0.84, and 0.75 gives 1.125.
		float camera_aspect = Camera.main.aspect / MAX_ASPECT;
		// Narrower screens shrink the UI, while wider ones are capped at 1 and keep full size. The
		// result is then multiplied by the height ratio; for example, an orthographic size of 480
		// gives 1.
		float aspect = Mathf.Min(1.0f, camera_aspect);
		aspect *= adjust_scale;
		
		Transform footer_child = transform.FindChild("Footer");
		Transform header_child = transform.FindChild("Header");
		Transform center_child = transform.FindChild("Center");

		if(footer_child != null)
		{
			footer_child.transform.localPosition = new Vector3(0, 0, 0);
			footer_child.localScale = new Vector3(aspect, aspect, 1.0f);
			// The footer is moved to the bottom edge of the view and the header to the top edge.
			footer_child.localPosition = new Vector3(0, -Camera.main.orthographicSize, 0);
		}

		if(header_child != null)
		{
			header_child.transform.localPosition = new Vector3(0, 0, 0);
			header_child.localScale = new Vector3(aspect, aspect, 1.0f);
			header_child.localPosition = new Vector3(0, Camera.main.orthographicSize, 0);
		}

		if(center_child != null)
		{
			// The center group is placed at z -2 and is the parent of the side frames created
			// below.
			center_child.transform.localPosition = new Vector3(0, 0, -2.0f);
			center_child.localScale = new Vector3(aspect, aspect, 1.0f);
		}
		
		// Published for other code that needs the same scale as the UI.
		AdjustScale = aspect;

		//フレームのプレハブ
		Object frame_prefab = Resources.Load("UI/VirtualFrame");

		// MAXは固定
		float center_offset = 0.5f * Mathf.Min(IPHONE4_WIDTH, Mathf.Max(IPHONE4_WIDTH, IPHONE4_WIDTH * camera_aspect));
		//右
		var right = CreateFrame(frame_prefab, center_child);
		right.name = "Right";
		// center_offset always evaluates to 320, because min(640, max(640, x)) is 640. With the
		// left-edge anchor at +320, the right frame grows outward from the edge of the 640-wide
		// area.
		right.Anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT;
		right.transform.localPosition = new Vector3(center_offset, 0, -3);
		//左
		var left = CreateFrame(frame_prefab, center_child);
		left.name = "Left";
		// The mirror image of the right frame: anchored at its right edge and placed at -320.
		left.Anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT;
		left.transform.localPosition = new Vector3(-center_offset, 0, -3);
	}
	
	/// <summary>
	/// アップデート
	/// </summary>
	void Update()
	{
	}
	
	/// <summary>
	/// 仮想フレームのプレハブからインスタンスを生成
	/// </summary>
	UIButton CreateFrame(Object prefab, Transform parent)
	{
		// スクリーンに対して相対的にサイズが最大になるように調整する
		float screen_aspect = (float)Screen.width / (float)Screen.height;
		// The screen width in reference units when the height is 960. For example, an aspect of
		// 0.75 gives 720.
		float adjusted_width = IPHONE4_HEIGHT * screen_aspect;
		
		// Half the extra width goes to each side, so 720 gives 40. A screen narrower than 640 wide
		// is clamped to 0.
		float width = (adjusted_width - IPHONE4_WIDTH) * 0.5f;
		width = Mathf.Max(0, width);
		
		// 作成
		var instance = Instantiate(prefab) as GameObject;
		// 位置合わせ
		instance.transform.parent = parent;
		instance.transform.localRotation = Quaternion.identity;
		instance.transform.localScale = Vector3.one;
		
		// スケール合わせ
		var sprite_button = instance.GetComponent<UIButton>();

		// スケールの調整はしない方針
		sprite_button.SetSize(width, IPHONE4_HEIGHT);
		return sprite_button;
	}
}
