/*
 * Holds a handler, its argument and a lock flag shared by every menu. SetupButton finds child
 * buttons by name and wires them to Notify, which passes this menu, the event and the stored
 * argument to the handler. Show clears the lock and sets up BtnNext and BtnReturn again each time.
 * Text and the buttons do nothing when the named child is missing.
 */
using UnityEngine;

/// <summary>
/// ユーザーメニュー（タイトルの案内ウィンドウ）の基底。文章と「次へ」「戻る」ボタンを持ち、
/// 押されたボタンのイベントをハンドラへ通知する。ロック中は通知しない。
/// </summary>
public class UsrMenuBase : MonoBehaviour
{
	/// <summary>
	/// ボタンの種類
	/// </summary>
	public enum BUTTON_TYPE
	{
		NONE,
		NEXT,			// 次へ
		NEXT_RETURN,	// 次へ・戻る
	}

	private UIHandler m_handler;
	private object m_arg;
	private bool m_locked;
	private bool m_visible;
	private SoundPlayer m_sound;

	protected SoundPlayer Sound
	{
		get
		{
			if (m_sound == null) {
				// Resolved on first access and cached for later calls.
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}
			return m_sound;
		}
	}

	/// <summary>
	/// 文章
	/// </summary>
	public string Text
	{
		get
		{
			SpriteText text = SpText;
			return text != null ? text.Text : string.Empty;
		}
		set
		{
			SpriteText text = SpText;
			if (text != null) {
				text.Text = value;
			}
		}
	}

	private SpriteText SpText
	{
		get
		{
			Transform t = transform.FindChild("Text");
			return t != null ? t.GetComponent<SpriteText>() : null;
		}
	}

	public void SetHandler(UIHandler handler, object arg)
	{
		m_handler = handler;
		m_arg = arg;
	}

	/// <summary>
	/// ボタンの種類を指定して表示する
	/// </summary>
	public void Show(BUTTON_TYPE btn_type)
	{
		// Showing again clears any lock left by Lock, so the buttons respond on the new screen.
		m_locked = false;
		m_visible = true;
		gameObject.SetActive(true);

		// NEXT and NEXT_RETURN both show BtnNext; only NEXT_RETURN shows BtnReturn.
		SetupButton("BtnNext", UI_EVENT.TAP_NEXT, btn_type != BUTTON_TYPE.NONE);
		SetupButton("BtnReturn", UI_EVENT.TAP_RETURN, btn_type == BUTTON_TYPE.NEXT_RETURN);
	}

	public void Hide()
	{
		m_visible = false;
		gameObject.SetActive(false);
	}

	public bool IsVisible()
	{
		return m_visible;
	}

	/// <summary>
	/// ボタンを効かなくする（次の画面に移るまで）
	/// </summary>
	public void Lock()
	{
		m_locked = true;
	}

	public void Unlock()
	{
		m_locked = false;
	}

	/// <summary>
	/// ハードキーのバック：戻るボタンがあれば押したことにする
	/// </summary>
	public void OnPushBack()
	{
		Transform t = transform.FindChild("BtnReturn");
		// activeSelf follows the last SetupButton for BtnReturn, so the back key acts only while
		// that button is shown; it still goes through Notify and is dropped while locked.
		if (t != null && t.gameObject.activeSelf) {
			Notify(UI_EVENT.TAP_RETURN);
		}
	}

	/// <summary>
	/// 子のボタンを表示/非表示にし、押されたらイベントを通知するようにする
	/// </summary>
	protected void SetupButton(string name, UI_EVENT ui_event, bool visible)
	{
		Transform t = transform.FindChild(name);
		if (t == null) {
			return;
		}
		t.gameObject.SetActive(visible);
		UIButton btn = t.GetComponent<UIButton>();
		if (btn == null) {
			return;
		}
		btn.SetInputDelegate((ref POINTER_INFO ptr) => {
			// Only the pointer event matching the button's whenToInvoke notifies; other pointer
			// events are ignored.
			if (ptr.evt == btn.whenToInvoke) {
				Notify(ui_event);
			}
		});
	}

	/// <summary>
	/// イベントを通知する（ロック中は通知しない）
	/// </summary>
	protected void Notify(UI_EVENT ui_event)
	{
		if (m_locked || m_handler == null) {
			return;
		}
		m_handler(this, ui_event, m_arg);
	}
}
