/*
 * Base for menus that a manager or parent menu creates, shows and later destroys. A menu reports
 * to its owner only through the handler given to SetMenuHandler, which NotifyMenuEvent calls with
 * this menu, the event and the stored argument; if no handler is set, events are dropped. Closing
 * is signalled by setting IsDestroyable and then notifying CLOSE, so the owner sees the flag when
 * the event arrives. Send is a coroutine helper that queues a request and waits for the HTTP
 * manager to go idle, and ShowRequestError turns the pending error into a dialog that either
 * reboots or closes the menu.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// メニューの基底。MenuManager（または親メニュー）が作り、Showで開く。
/// 閉じるときはIsDestroyableを立ててからEVENT.CLOSEを通知する。
/// </summary>
public abstract class MenuBase : MonoBehaviour
{
	private Menu.Handler m_menuHandler;
	private object m_menuArg;
	private UIController m_ctrl;
	private SoundPlayer m_sound;

	/// <summary>
	/// 破棄してよいか（閉じ終わった）
	/// </summary>
	public bool IsDestroyable { get; protected set; }

	/// <summary>
	/// UIコントローラ（"HUDCamera/Root"にあるもの）
	/// </summary>
	protected UIController Controller
	{
		get
		{
			// The lookup by scene path runs only while the cache is empty, so the path has to
			// resolve on first use.
			if (m_ctrl == null) {
				GameObject root = GameObject.Find("HUDCamera/Root");
				m_ctrl = root.GetComponent<UIController>();
			}
			return m_ctrl;
		}
	}

	/// <summary>
	/// サウンドプレイヤー
	/// </summary>
	protected SoundPlayer Sound
	{
		get
		{
			if (m_sound == null) {
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}
			return m_sound;
		}
	}

	/// <summary>
	/// メニューイベントの通知先を設定する。argは通知のたびに渡す
	/// </summary>
	public void SetMenuHandler(Menu.Handler handler, object arg)
	{
		m_menuHandler = handler;
		m_menuArg = arg;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public virtual void Show(object param)
	{
		// Cleared on every show so an owner reusing this menu does not treat it as finished while
		// it is open.
		IsDestroyable = false;
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public virtual void Hide()
	{
	}

	/// <summary>
	/// 外部から戻る操作（ハードキーのバック）
	/// </summary>
	public virtual void OnPushBack()
	{
	}

	/// <summary>
	/// スタックから戻ってきたときの再表示。resultは上に開いていたメニューが閉じたときの引数
	/// </summary>
	public virtual void Resume(object param, object result)
	{
		// The result is ignored here; a subclass that needs the closed menu's result overrides
		// Resume.
		Show(param);
	}

	/// <summary>
	/// メニューイベントを通知する
	/// </summary>
	protected void NotifyMenuEvent(Menu.EVENT menu_event)
	{
		// Uses the argument stored by SetMenuHandler, which is null for menus made by
		// CreateChildMenu.
		NotifyMenuEvent(menu_event, m_menuArg);
	}

	/// <summary>
	/// メニューイベントを引数つきで通知する
	/// </summary>
	protected void NotifyMenuEvent(Menu.EVENT menu_event, object arg)
	{
		if (m_menuHandler == null) {
			return;
		}
		m_menuHandler(this, menu_event, arg);
	}

	/// <summary>
	/// 子メニューを自分の下に作る（表示は呼び出し側でShowする）
	/// </summary>
	protected Type CreateChildMenu<Type>(Menu.Handler handler) where Type : MenuBase
	{
		GameObject go = new GameObject(typeof(Type).Name);
		GameObjectUtil.Attatch(go, gameObject, false);
		Type menu = go.AddComponent<Type>();
		// The handler is set with a null argument, so the child passes null unless it gives an
		// argument explicitly; the caller still has to call Show.
		menu.SetMenuHandler(handler, null);
		return menu;
	}

	/// <summary>
	/// リクエストを送って終わるまで待つ
	/// </summary>
	protected static IEnumerator Send(RequestData request)
	{
		// Three waits in order: retry AddRequest each frame until the queue accepts it, then wait
		// until this request's ID has started, then until the manager is idle. Errors are not
		// checked here; callers read HttpRequestManager.IsError afterwards.
		while (HttpRequestManager.AddRequest(request) == false) { yield return 0; }
		while (HttpRequestManager.IsStarted(request.ID) == false) { yield return 0; }
		while (HttpRequestManager.IsBusy()) { yield return 0; }
	}

	/// <summary>
	/// 通信エラーのダイアログ。閉じたとき、致命的なら再起動、そうでなくcloseMenu()が真ならメニューを閉じる
	/// </summary>
	protected void ShowRequestError(System.Func<bool> closeMenu)
	{
		// The error is read and cleared before the dialog opens, so later requests do not see it.
		uint error = HttpRequestManager.GetErrorCode();
		HttpRequestManager.ClearError();
		bool fatal = NetworkManager.IsFatalError(error);
		Controller.ShowErrorDialog((NetCore.HTTP_ERROR)error, fatal, (object sender, UI_EVENT ui_event, object arg) => {
			if (ui_event != UI_EVENT.CLOSE) {
				return;
			}
			// Fatal errors reboot whatever closeMenu would say; otherwise closeMenu decides, e.g.
			// a callback returning true only while no view exists closes a menu that has nothing
			// on screen.
			if (fatal) {
				RestaurantManager.Instance.Reboot();
			} else if (closeMenu()) {
				IsDestroyable = true;
				NotifyMenuEvent(Menu.EVENT.CLOSE);
			}
		}, null);
	}

	/// <summary>
	/// 子メニューを破棄する
	/// </summary>
	protected void DestroyChildMenu(MenuBase menu)
	{
		// Null is accepted so callers can pass a child that was never created.
		if (menu == null) {
			return;
		}
		Object.Destroy(menu.gameObject);
	}
}
