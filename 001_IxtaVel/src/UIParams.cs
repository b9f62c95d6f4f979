/*
 * Constants shared across the UI: view depths, the default icon size, texture ids and a path for
 * the currency and BGM icons, the SpriteText color reset tag, and a test for touch events.
 */
using UnityEngine;

/// <summary>
/// UI共通の定数。
/// </summary>
public static class UIParams
{
	/// <summary>
	/// ビューを置く奥行き。CreateView系はROOTからの差をZ位置にする（小さいほど手前）。
	/// </summary>
	public enum LAYERS_DEPTH
	{
		CENTER = -1,
		ROOT = 0,
	};

	/// <summary>アイコン画像の標準の大きさ</summary>
	public static readonly Vector2 DefaultIconSize = new Vector2(128f, 128f);

	/// <summary>リッチ（ゲーム内通貨）のアイコンのテクスチャID</summary>
	public const int RICH_ICON_TEXID = 1;
	/// <summary>ジュエルのアイコンのテクスチャID</summary>
	public const int JEWEL_ICON_TEXID = 2;
	/// <summary>BGMのアイコンのテクスチャID</summary>
	public const int BGM_ICON_TEXID = 3;
	/// <summary>ジュエルのアイコンのテクスチャのパス（CRCがリソースキー）</summary>
	public const string JEWEL_ICON_TEXPATH = "Texture/Icon/jewel";

	/// <summary>SpriteTextの色を既定に戻すカラータグ</summary>
	public const string DEFAULT_COLOR_TAG = "[#FFFFFFFF]";

	/// <summary>
	/// タッチで起きたイベントか（TOUCH_EVENTから後ろ）
	/// </summary>
	public static bool IsTouchEvent(UI_EVENT ui_event)
	{
		// Relies on every touch event being declared at or after TOUCH_EVENT in UI_EVENT, and
		// every other event before it.
		return ui_event >= UI_EVENT.TOUCH_EVENT;
	}
}
