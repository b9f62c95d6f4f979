/// <summary>
/// ダイアログの種類・ボタン・配置の定義。表示はDialogManagerが行う。
/// </summary>
public class Dialog
{
	/// <summary>ダイアログの種類（タイトルと文章枠の大きさが決まる）</summary>
	public enum TYPE
	{
		/// <summary>
		/// It is the first member, so a TYPE field that was never set reads as NONE.
		/// </summary>
		NONE,
		NORMAL,
		LARGE,
		NO_BUTTON,
		BUTLER_INFO,
		BUTLER_WARN,
	};

	/// <summary>文章の配置</summary>
	public enum ALIGN
	{
		/// <summary>
		/// A never-set ALIGN reads as DEFAULT, the first member.
		/// </summary>
		DEFAULT,
		LEFT,
		CENTER,
		RIGHT,
	};

	/// <summary>ボタンの種類</summary>
	public enum BUTTON_TYPE
	{
		/// <summary>
		/// A never-set BUTTON_TYPE reads as NONE.
		/// </summary>
		NONE,
		OK,
		YESNO,
	};

	/// <summary>入力欄のキーボード</summary>
	public enum KEYBOARD_TYPE
	{
		/// <summary>
		/// A default EditorParam carries this value.
		/// </summary>
		DEFAULT,
		/// <summary>
		/// EditorParam.SetTo turns only this value into the number pad.
		/// </summary>
		NUMBER,
	};

	/// <summary>ダイアログのZ位置（メニューの手前）</summary>
	public const float PREFAB_POSZ = -2f;
	/// <summary>システムダイアログのZ位置（ダイアログの手前）</summary>
	public const float SYSTEM_PREFAB_POSZ = -4f;

	/// <summary>
	/// 表示を頼んだダイアログの恒久ハンドル。hashは積んだメッセージのハッシュ値。
	/// </summary>
	public class Handle
	{
		public int hash;
	}
}
