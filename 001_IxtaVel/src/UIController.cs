/*
 * Runs the game's menu and dialog layer from one MonoBehaviour. Public ShowUsrMenu* calls only
 * wrap their arguments in a Message and add it to a queue. LateUpdate then shows one message at a
 * time. It loads and caches each menu prefab and menu instance by message type, and covers the
 * menu layer with a banner unless the message opts out. Dialog requests go straight to the
 * DialogManager that Awake creates. Awake must run before any request, since it also creates the
 * queue, stack and prefab cache. The class also drives the network-busy icon, creates the screen,
 * fade and icon objects on first use, and places views under header, footer or centre roots found
 * by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI(Screenを除く)を管理。Frameworkまで対応。Live2DUnityプロジェクトにも持っていく。
/// </summary>
public class UIController : MonoBehaviour {

	/**
	 * メッセージボックス
	 */
	public class Message {
		/// <summary>
		/// Each value picks the request class that ShowUsrMenu reads from obj, the prefab path and
		/// the cached menu instance. NORMAL, PLAYER_INFO and MULTI_BUTTON share one prefab and one
		/// UsrMenu instance.
		/// </summary>
		public enum TYPE{
			USRMENU_NORMAL,
			USRMENU_PLAYER_INFO,
			USRMENU_MULTI_BUTTON,
			USRMENU_INPUT_PROFILE,
			USRMENU_INPUT_PLUSPASS,
			USRMENU_SELECT_PLUSPASS,
		};
		/// <summary>
		/// Holds the request object. Its class must match type, because ShowUsrMenu casts it with
		/// as and reads its fields right away.
		/// </summary>
		public object	obj{ get;set; }
		public TYPE		type{ get;set; }
		/// <summary>
		/// The handler and arg are handed to the menu through SetHandler once the menu has been
		/// filled in.
		/// </summary>
		public UIHandler	handler{ get;set; }
		public object	arg{ get;set; }
		/// <summary>
		/// When true, LateUpdate shows the menu without turning on the MENU banner layer.
		/// </summary>
		public bool		withoutscreen{ get; set; }
	}

	// UsrMenu リクエスト内容構造体
	private class UsrMenuRequest {
		public string text{ get;set; }
		public UsrMenuBase.BUTTON_TYPE btn_type{ get;set; }	// ボタンのタイプ
	}

	// UsrMenu_PlayerInfo リクエスト内容構造体
	private class UsrMenuPlayerInfoRequest {
		public string text{ get;set; }
		public string player_name{ get;set; }	// プレイヤー名
		public int player_level{ get;set; }		// プレイヤーレベル
	}

	// UsrMenu マルチボタン リクエスト内容構造体
	private class UsrMenuMulitButtonRequest {
		/// <summary>
		/// The multi-button request is also used for USRMENU_SELECT_PLUSPASS, which reads the same
		/// two button parameters.
		/// </summary>
		public string text{ get;set; }
		public MultiButtonParam param0{ get;set; }
		public MultiButtonParam param1{ get;set; }
	}

	// UsrMenu InputProfile リクエスト内容構造体
	private class UsrMenuInputProfileRequest{
		public string text{ get; set; }
		public EditorParam param{get;set;}
	}

	// UsrMenu InputPlusPass リクエスト内容構造体
	private class UsrMenuInputPlusPassRequest{
		public string text{ get; set; }
		/// <summary>
		/// The pass field and the code field go to UsrMenuInputPlusPass.Show in this order: pass
		/// first, code second.
		/// </summary>
		public EditorParam param_pass{ get; set; }
		public EditorParam param_code{ get; set; }
	}

	/// <summary>
	/// Gives the resource path for each message type. GetPrefab can only load types listed here.
	/// Three types share the UsrMenuNormal prefab, so they share one cached UsrMenu.
	/// </summary>
	private readonly Dictionary<Message.TYPE, string> m_dictPrefabPath = new Dictionary<Message.TYPE, string>(){
		{Message.TYPE.USRMENU_NORMAL, "UI/Menu/UsrMenuNormal" },
		{Message.TYPE.USRMENU_PLAYER_INFO, "UI/Menu/UsrMenuNormal" },
		{Message.TYPE.USRMENU_MULTI_BUTTON, "UI/Menu/UsrMenuNormal" },
		{Message.TYPE.USRMENU_INPUT_PROFILE, "UI/Menu/UsrMenuInputProfile" },
		{Message.TYPE.USRMENU_INPUT_PLUSPASS, "UI/Menu/UsrMenuInputPlusPass" },
		{Message.TYPE.USRMENU_SELECT_PLUSPASS, "UI/Menu/UsrMenuSelectPlusPass" },
	};

	/// <summary>
	/// Set by MenuRoot, Header and Footer on first successful lookup by path.
	/// </summary>
	private GameObject		m_menuRoot;
	private GameObject		m_headerRoot;
	private GameObject		m_footerRoot;
	private UIScreen		m_screen;				// スクリーン(半透明バナー)
	private DialogManager	m_dlgManager;			// ダイアログマネージャ
	private UsrMenu			m_usrMenu;
	private UsrMenuInputProfile m_usrMenuInputProfile;
	private UsrMenuInputPlusPass m_usrMenuInputPlusPass;
	private UsrMenuSelectPlusPass m_usrMenuSelectPlusPass;
	private Gauge			m_gauge;			// HPゲージ
	/// <summary>
	/// The pending asset unload from UnloadUnusedAssets. While it is not done, LateUpdate keeps a
	/// finished menu as current, so no queued message is shown yet.
	/// </summary>
	private AsyncOperation	m_unloadAssets;
	private AccessIcon		m_accessIcon;		// 通信中アイコン
	/// <summary>
	/// Counts down the frames left before the busy icon hides. It is reset to AccessIconDelayFrame
	/// on every frame the icon is shown.
	/// </summary>
	private int				m_accessShowCounter;
	/// <summary>
	/// Set by ShowAccess. While true, LateUpdate treats every frame as busy.
	/// </summary>
	private bool			m_accessEnable;

	/// <summary>
	/// Cache of loaded prefabs by message type. GetPrefab fills it, so each path is loaded at most
	/// once.
	/// </summary>
	private Dictionary<Message.TYPE, UnityEngine.Object>	m_dictPrefab;

	/// <summary>
	/// FIFO of menu requests that the public ShowUsrMenu* methods append to. LateUpdate takes one
	/// per frame when nothing is visible.
	/// </summary>
	private Queue<Message>	m_msgQueue;
	/// <summary>
	/// Read by LateUpdate only when the queue is empty, so queued messages always come before
	/// stacked ones.
	/// </summary>
	private Stack<Message>	m_msgStack;

	/// <summary>
	/// The menu now on screen. LateUpdate clears it once the menu reports it is no longer visible.
	/// </summary>
	private UsrMenuBase		m_currentMenu;
	/// <summary>
	/// True from the frame a menu is shown until the frame it is cleared. It blocks taking the next
	/// message.
	/// </summary>
	private bool			m_isVisible;

	private InputManager	m_InputManager;
	private UIFade			m_fade;

	private CurrentQuestInfoView	m_curQuestView;
	private SatisfactionCounter		m_curSPCounter;

	/// <summary>
	/// Only x and y of these two offsets are used; CreateGameObject sets its own z for each layer.
	/// </summary>
	private readonly Vector3 PosDialog = new Vector3(-2f, -3f, 0f);
	private readonly Vector3 PosMenu = new Vector3(-8f, -6f, 0f);

	/// <summary>
	/// Example: the last busy frame sets the counter to 5, and the icon hides on the fifth
	/// following non-busy frame.
	/// </summary>
	private const int AccessIconDelayFrame = 5;		// AccessIconの有効オン/オフのスキップフレーム 

	/// <summary>
	/// 表示中であるか?
	/// </summary>
	public bool IsVisible {
		// Counts user menus and both dialog kinds in DialogManager, so it stays true while any of
		// them is up.
		get {return m_isVisible || m_dlgManager.IsBusy || m_dlgManager.IsSystemBusy; }
	}

	/// <summary>
	/// 画面入力マネージャ
	/// </summary>
	protected InputManager InputMgr {
		// Finds the object by name on first use and caches its component. This needs a GameObject
		// named InputManager in the scene.
		get { 
			if(m_InputManager == null){
				m_InputManager = GameObject.Find ("InputManager").GetComponent<InputManager>();
			}
			return m_InputManager;
		}
	}

	void Awake () {
		m_msgQueue =  new Queue<Message> ();
		m_msgStack = new Stack<Message> ();
		m_dictPrefab = new Dictionary<Message.TYPE, UnityEngine.Object>();
		m_dlgManager = GameObjectUtil.Create<DialogManager>(gameObject);
	}

	// Use this for initialization
	void Start () {
		// Pushes the whole UI root back to z 7 in its parent's local space.
		transform.localPosition = new Vector3 (0f, 0f, 7f);
	}

	public float AdjustScale{
		get{ return UIAdjuster.AdjustScale; }
	}

	/// <summary>
	/// 表示主処理。キューにメッセージがあったら表示
	/// </summary>
	void LateUpdate () {
		// 通信中である?
		bool is_access = HttpRequestManager.IsBusy ();
		// Each source is checked only while is_access is still false. The explicit bool cast tests
		// that the singleton exists before IsBusy is read.
		if (!is_access && ((bool)PaymentManager.Instance)) {
			is_access = PaymentManager.Instance.IsBusy ();
		}
		if (!is_access && ((bool)InAppBillingManager.Instance)) {
			is_access = InAppBillingManager.Instance.IsBusy;
		}
		// Counts the Title scene's data download as network traffic, even when no HTTP request is
		// busy.
		if (!is_access && Application.loadedLevelName == "Title" && TitleMain.IsDataDownloading) {
			is_access = true;
		}
		// 無条件で通信中にする?
		if (!is_access && m_accessEnable) {
			is_access = true;
		}
		// 通信中アイコンの表示
		if (is_access && !m_dlgManager.IsSystemBusy){
			Access.Show();
			m_accessShowCounter = AccessIconDelayFrame;
		} else if (m_accessShowCounter > 0) {
			--m_accessShowCounter;
			if (m_accessShowCounter == 0) {
				Access.Hide();
			}
		}

		// ポーズでダイアログを消去していればハードキーのバックを無視
		// メニュー表示中にハードキーのバックを押したとき
		if (HardwareButton.OnPushBack ()){
			if(!InputMgr.IsLocked () && !m_dlgManager.IsBusy && !m_dlgManager.IsSystemBusy && m_currentMenu != null){
				m_currentMenu.OnPushBack ();
			}
		}

		// UsrMenu終了
		if (m_currentMenu != null && !m_currentMenu.IsVisible ()) {
			if(m_unloadAssets == null || m_unloadAssets.isDone){
				HideMenuScreen ();
				m_isVisible = false;
				m_currentMenu = null;
			}
		}

		// 現在表示していないならキューから次のメッセージの内容を表示
		if (!m_isVisible) {
			if(m_msgQueue.Count > 0){
				// キューからメッセージを取り出し
				Message msg = m_msgQueue.Dequeue ();

				// メッセージ表示
				m_currentMenu = ShowUsrMenu (msg, false);

				if (m_currentMenu != null) {
					if(!msg.withoutscreen){
						ShowMenuScreen ();
					}
					m_isVisible = true;
				}

				return;
			}else if(m_msgStack.Count > 0){
				Message msg = m_msgStack.Pop();
				// メッセージ表示
				m_currentMenu = ShowUsrMenu(msg, true);

				if(m_currentMenu != null){
					if(!msg.withoutscreen){
						ShowMenuScreen ();
					}
					m_isVisible = true;
				}
				return;
			}
		}

	}

	/// <summary>
	/// 未使用アセットの解放.次回のLateUpdateをブロック
	/// </summary>
	public void UnloadUnusedAssets(){
		// Starts Unity's async unload of unreferenced assets and then calls HeapInfo.GC. The
		// returned operation is kept so LateUpdate can wait on it.
		m_unloadAssets = Resources.UnloadUnusedAssets ();
		HeapInfo.GC ();
	}

	/// <summary>
	/// ネットワーク通信中を無条件で表示する
	/// </summary>
	/// <param name="enable">有効/無効</param>
	public void ShowAccess(bool enable){
		// true forces the busy icon on every frame. false returns it to the real busy checks, and
		// the icon hides 5 frames later.
		m_accessEnable = enable;
	}

	#region Screen
	/// <summary>
	/// 画面をふさぐバナーを消す
	/// </summary>
	public void DisableScreen(){
		// Turns off the banner's renderer directly, without changing its layer state. The screen
		// object is created first if it does not exist yet.
		uiScreen.renderer.enabled = false;
	}
	#endregion

	/// <summary>
	/// メニューレイヤーにバナーを表示する
	/// </summary>
	private void ShowMenuScreen () {
		// Called by LateUpdate when a menu without withoutscreen is shown, and hidden again when
		// that menu closes.
		SetVisibleScreen (UIScreen.LAYER.MENU, true);
	}

	/// <summary>
	/// メニューのバナーを消す(システムレイヤーは残る）
	/// </summary>
	private void HideMenuScreen () {
		SetVisibleScreen (UIScreen.LAYER.MENU, false);
	}

	/// <summary>
	/// システムレイヤーにバナーを表示する
	/// </summary>
	public void ShowSystemScreen () {
		SetVisibleScreen (UIScreen.LAYER.SYSTEM, true);
	}

	/// <summary>
	/// システム(ダイアログ用）のバナーを消す
	/// </summary>
	public void HideSystemScreen () {
		SetVisibleScreen (UIScreen.LAYER.SYSTEM, false);
	}

	/// <summary>
	/// バナーの表示・非表示処理
	/// </summary>
	/// <param name="layer">レイヤー指定</param>
	/// <param name="visible">表示/非表示</param>
	public void SetVisibleScreen (UIScreen.LAYER layer, bool visible){
		// Forwards to the screen object, creating it on first use, so the first call of either
		// kind instantiates UI/Screen.
		if(visible){
			uiScreen.Show(layer);
		}else{
			uiScreen.Hide(layer);
		}
	}

	#region Fader
	/// <summary>
	/// フェードアウト
	/// </summary>
	/// <param name="sec">フェードに要する秒数</param>
	/// <param name="layer">フェードレイヤー</param>
	public void FadeOut(float sec, UIFade.LAYER layer){
		// The fade object is created under UIRoot on the first call of any fader method, including
		// IsFading.
		uiFade.FadeOut( sec, layer);
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	/// <param name="sec">フェードに要する秒数</param>
	/// <param name="layer">フェードレイヤー</param>
	public void FadeIn(float sec, UIFade.LAYER layer){
		uiFade.FadeIn( sec, layer);
	}

	/// <summary>
	/// フェードを描画するレイヤーを設定する。フェード中は切り替えられない
	/// </summary>
	/// <param name="layer">レイヤー</param>
	public void SetFadeLayer(UIFade.LAYER layer){
		uiFade.SetLayer (layer);
	}

	/// <summary>
	/// フェード中であるか？
	/// </summary>
	/// <returns>フェード中：true/フェード中ではない：false</returns>
	public bool IsFading(){
		return uiFade.IsFading;
	}

	/// <summary>
	/// フェードが表示されているか？
	/// </summary>
	/// <returns>表示中：true/表示していない：false</returns>
	public bool IsFadeVisible(){
		return uiFade.IsVisible;
	}
	#endregion

	/// <summary>
	/// Loads UI/Screen on first access, parents it under this object's UIRoot child and resets its
	/// local transform. It is cached afterwards.
	/// </summary>
	private UIScreen uiScreen {
		get {
			if (m_screen == null) {
				GameObject obj = Instantiate (Resources.Load ("UI/Screen")) as GameObject;
				obj.transform.parent = transform.FindChild ("UIRoot");
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;

				m_screen = obj.GetComponent<UIScreen> ();
			}
			return m_screen;
		}
	}

	/// <summary>
	/// Built the same way as uiScreen, from UI/Fade under UIRoot, and cached after the first call.
	/// </summary>
	private UIFade uiFade {
		get {
			if (m_fade == null) {
				GameObject obj = Instantiate (Resources.Load ("UI/Fade")) as GameObject;
				obj.transform.parent = transform.FindChild ("UIRoot");
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;

				m_fade = obj.GetComponent<UIFade>();
			}
			return m_fade;
		}
	}

	/// <summary>
	/// Built under UIRoot/Center at local z -3 on first access. Only LateUpdate's Show/Hide reach
	/// it.
	/// </summary>
	private AccessIcon Access {
		get {
			if (m_accessIcon == null) {
				GameObject obj = Instantiate (Resources.Load ("UI/AccessIcon")) as GameObject;
				obj.transform.parent = transform.FindChild ("UIRoot/Center");
				obj.transform.localPosition = new Vector3(0f, 0f, -3f);
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;
				
				m_accessIcon = obj.GetComponent<AccessIcon>();
			}
			return m_accessIcon;
		}
	}

	/// <summary>
	/// 通信中アイコンが表示中であるか
	/// </summary>
	public bool IsShowingAccess {
		get {
			// Reads the field and not the Access property, so this never creates the icon. It is
			// false until the icon has been shown once.
			return m_accessIcon != null && m_accessIcon.gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// Looks up the scene path each call until found. While missing, it logs an error and returns
	/// null, which the view builders check.
	/// </summary>
	public GameObject MenuRoot {
		get {
			if(m_menuRoot == null){
				m_menuRoot = GameObject.Find ("UIRoot/Center");
				if(m_menuRoot == null){
					DebugUtil.LogError("UIController: not found MenuRoot.");
				}
			}

			return m_menuRoot;
		}
	}

	/// <summary>
	/// Same lookup-and-cache rule as MenuRoot, for UIRoot/Header.
	/// </summary>
	public GameObject Header {
		get {
			if(m_headerRoot == null){
				m_headerRoot = GameObject.Find ("UIRoot/Header");
				if(m_headerRoot == null){
					DebugUtil.LogError("UIController: not found Header.");
				}
			}
			return m_headerRoot;
		}
	}

	
	/// <summary>
	/// Same lookup-and-cache rule as MenuRoot, for UIRoot/Footer.
	/// </summary>
	public GameObject Footer {
		get {
			if(m_footerRoot == null){
				m_footerRoot = GameObject.Find ("UIRoot/Footer");
				if(m_footerRoot == null){
					DebugUtil.LogError("UIController: not found Footer.");
				}
			}

			return m_footerRoot;
		}
	}

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	/// <param name="bytes">ダイアログ・バイトデータ</param>
	/// <param name="handler">ダイアログからのコールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowDialog(byte [] bytes, UIHandler handler, object arg){
		// Passes raw dialog bytes and the callback unchanged to DialogManager.
		m_dlgManager.ShowDialog (bytes, handler, arg);
	}

	/// <summary>
	/// システムダイアログ「はい/いいえ」
	/// </summary>
	/// <param name="text">文章</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	/// <param name="align">ボタン配置</param>
	public void ShowSystemDialogYesNo(string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT){
		// System dialogs go to DialogManager's system path, which IsSystemBusy reports on. While
		// it is busy, the busy icon and back-button handling stay paused.
		m_dlgManager.ShowSystemDialogYesNo(text, handler, arg, align);
	}

	/// <summary>
	/// ダイアログ「はい/いいえ」表示
	/// </summary>
	/// <returns>生成したダイアログ恒久ハンドル</returns>
	/// <param name="type">ダイアログタイプ</param>
	/// <param name="text">文章</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	/// <param name="align">ボタン配置</param>
	public Dialog.Handle ShowDialogYesNo(Dialog.TYPE type, string text, UIHandler handler, object arg = null, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT){
		// Fixes the buttons to YESNO and passes the caller's type and align to the shared private
		// ShowDialog.
		return ShowDialog(type, Dialog.BUTTON_TYPE.YESNO, align, text, handler, arg);
	}

	/// <summary>
	/// ダイアログ「OK」表示
	/// </summary>
	/// <returns>生成したダイアログ恒久ハンドル</returns>
	/// <param name="type">ダイアログタイプ</param>
	/// <param name="text">文章</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	/// <param name="align">ボタン配置</param>
	public Dialog.Handle ShowDialogOK(Dialog.TYPE type, string text, UIHandler handler = null, object arg = null, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT){
		// Both handler and arg are optional, so a notice with no callback needs only a type and
		// text.
		return ShowDialog(type, Dialog.BUTTON_TYPE.OK, align, text, handler, arg);
	}

	/// <summary>
	/// ダイアログ「ボタンなし」表示
	/// </summary>
	/// <returns>生成したダイアログ恒久ハンドル</returns>
	/// <param name="text">文章</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	/// <param name="align">ボタン配置</param>
	public Dialog.Handle ShowDialogNoButton(string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT){
		// Uses the NO_BUTTON dialog type with no buttons. The caller gets the handle to close it
		// later.
		return ShowDialog (Dialog.TYPE.NO_BUTTON, Dialog.BUTTON_TYPE.NONE, align, text, handler, arg);
	}

	/// <summary>
	/// 確認ダイアログを表示する
	/// </summary>
	/// <returns>生成したダイアログ恒久ハンドル</returns>
	/// <param name="type">ダイアログタイプ</param>
	/// <param name="text">購入する商品名</param> 
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public Dialog.Handle ShowConfirmPurchaseDialog(Dialog.TYPE type, string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT){
		// Builds the same YESNO dialog as ShowDialogYesNo. Only the text's meaning differs.
		return ShowDialog (type, Dialog.BUTTON_TYPE.YESNO, align, text, handler, arg);
	}

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	/// <param name="btn_type">ボタンの種類</param>
	/// <param name="align">ボタンの配置</param>
	/// <param name="type">ダイアログタイプ</param>
	/// <param name="text">文章</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	/// <returns>生成したダイアログ恒久ハンドル</returns>
	private Dialog.Handle ShowDialog(Dialog.TYPE dialog_type, Dialog.BUTTON_TYPE btn_type, Dialog.ALIGN align, string text, UIHandler handler, object arg){
		// Each typed dialog wrapper above funnels through here into DialogManager and returns its
		// handle.
		return m_dlgManager.ShowDialog(dialog_type, btn_type, align, text, handler, arg);
	}

	/// <summary>
	/// HTTPエラーに応じたエラーダイアログを生成表示します。
	/// </summary>
	/// <returns>生成したダイアログ恒久ハンドル</returns>
	/// <param name="error">HTTPエラー</param>
	/// <param name="is_fatal">致命的であるか</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public Dialog.Handle ShowErrorDialog(NetCore.HTTP_ERROR error, bool is_fatal, UIHandler handler, object arg = null){
		// The error enum is cast to uint to look up its message, with is_fatal passed through. The
		// result is shown as a NORMAL OK dialog.
		string text = NetworkManager.GetErrorMessage((uint)error, is_fatal, false);
		return ShowDialogOK(Dialog.TYPE.NORMAL, text, handler, arg);
	}

	/// <summary>
	/// プレイヤーレベルアップのダイアログ表示
	/// </summary>
	/// <param name="player_level">現在のプレイヤーレベル</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowDialogPlayerLevelUp(int player_level, UIHandler handler, object arg = null){
		// This and the following ShowDialog* methods pass their arguments unchanged to the
		// DialogManager method of matching name. Display and ordering are decided there.
		m_dlgManager.ShowDialogPlayerLevelUp(player_level, handler, arg);
	}

	/// <summary>
	/// アイテム獲得ダイアログを生成表示する
	/// </summary>
	/// <param name="item_id">アイテムID</param>
	/// <param name="num">所持数</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogGetItem(uint item_id, int num, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogGetItem(item_id, num, handler, arg);
	}

	/// <summary>
	/// リッチ獲得ダイアログを生成表示する
	/// </summary>
	/// <param name="rich">通貨数</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogGetRich(int rich, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogGetRich( rich, handler, arg);
	}

	/// <summary>
	/// ジュエル獲得ダイアログを生成表示する
	/// </summary>
	/// <param name="jewel">通貨数</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogGetJewel(int jewel, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogGetJewel( jewel, handler, arg);
	}

	/// <summary>
	/// 家具獲得ダイアログを生成表示する
	/// </summary>
	/// <param name="furniture_id">家具ID</param>
	/// <param name="num">獲得する数値</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogGetFurniture(int furniture_id, int num, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogGetFurniture(furniture_id, num, handler, arg);
	}

	/// <summary>
	/// レシピ獲得ダイアログを生成表示する
	/// </summary>
	/// <param name="recipe_id">レシピID</param>
	/// <param name="num">獲得数</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogGetRecipe(int recipe_id, int num, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogGetRecipe(recipe_id, num, handler, arg);
	}

	/// <summary>
	/// BGM獲得ダイアログを生成表示する
	/// </summary>
	/// <param name="bgm_id">BGM ID</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogGetBgm(int bgm_id, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogGetBgm(bgm_id, handler, arg);
	}

	/// <summary>
	/// ログインボーナスを生成する
	/// </summary>
	/// <param name="tex_id">テクスチャID</param>
	/// <param name="num">獲得した数値</param>
	/// <param name="text">付与した文章</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogLoginBonus(int tex_id, int num, string text, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogLoginBonus(tex_id, num, text, handler, arg);
	}

	/// <summary>
	/// ガチャ追加演出を表示する
	/// </summary>
	/// <param name="tex_id">テクスチャID</param>
	/// <param name="num">数値</param>
	/// <param name="title">タイトル</param>
	/// <param name="text">付随した文章</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowDialogGachaAddition(int tex_id, int num, string title, string text, UIHandler handler, object arg){
		m_dlgManager.ShowDialogGachaAddition(tex_id, num, title, text, handler, arg);
	}

	//メニュー、ダイアログ的なもの

	/// <summary>
	/// レシピレベルアップダイアログを表示する
	/// </summary>
	/// <param name="recipe_id">レシピID</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogRecipeLevelUp(int recipe_id, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogRecipeLevelUp (recipe_id, handler, arg);
	}

	/// <summary>
	/// レシピ詳細を表示する
	/// </summary>
	/// <param name="recipe_id">レシピID</param>
	/// <param name="new_flag">新規であるか</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param> 
	public void ShowDialogRecipeDetails(int recipe_id, bool new_flag, UIHandler handler, object arg){
		m_dlgManager.ShowDialogRecipeDetails (recipe_id, new_flag, handler, arg);
	}
	/// <summary>
	/// アイドル家具詳細を表示する.
	/// </summary>
	/// <param name="furniture_id">家具ID</param>
	/// <param name="new_flag">新規であるか</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param> 
	public void ShowDialogIdolGoodsDetails(int furniture_id,bool new_flag, UIHandler handler, object arg){
		m_dlgManager.ShowDialogIdolGoodsDetails (furniture_id, new_flag, handler, arg);
	}
	/// <summary>
	/// 家具詳細を表示する
	/// </summary>
	/// <param name="furniture_id">家具ID</param>
	/// <param name="rare">レアリティ</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param> 
	public void ShowDialogFurnitureDetails(int furniture_id, Restaurant.RECIPE_RARELITY rare, UIHandler handler, object arg){
		m_dlgManager.ShowDialogFurnitureDetails(furniture_id, rare, handler, arg);
	}

	/// <summary>
	/// タップカウンターダイアログを表示
	/// </summary>
	/// <param name="recipe_id">レシピID</param>
	/// <param name="stack_num">連続数</param> 
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param> 
	public void ShowDialogTouchCounter(int recipe_id, int stack_num, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogTouchCounter (recipe_id, stack_num, handler, arg);
	}

	/// <summary>
	/// マルチボタンダイアログを生成表示する
	/// </summary>
	/// <param name="param">マルチボタンの設定配列</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogMultiButton(MultiButtonParam[] param, UIHandler handler, object arg){
		m_dlgManager.ShowDialogMultiButton(param, handler, arg);
	}

	/// <summary>
	/// マルチボタンダイアログを生成表示する
	/// </summary>
	/// <param name="text">付随する文章</param>
	/// <param name="align">付随する文章のアライン</param>
	/// <param name="param">マルチボタンの設定配列</param>
	/// <param name="handler">コールバック関数</param>
	/// <param name="arg">コールバック関数の引数</param>
	public void ShowDialogMultiButton(string text, Dialog.ALIGN align, MultiButtonParam[] param, UIHandler handler, object arg){
		m_dlgManager.ShowDialogMultiButton(text, align, param, handler, arg);
	}

	/// <summary>
	/// シリアルチャットのポップのダイアログを表示する
	/// </summary>
	/// <param name="idol_id">アイドルID</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>    
	public void ShowDialogPopEvent(int idol_id, UIHandler handler, object arg){
		m_dlgManager.ShowDialogPopEvent(idol_id, handler, arg);
	}

	/// <summary>
	/// 家具解禁イベントを表示する
	/// </summary>
	/// <param name="furniture_id">家具ID</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param> 
	public void ShowDialogFurnitureOpen(int furniture_id, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogFurnitureOpen(furniture_id, handler, arg);
	}

	/// <summary>
	/// クエスト結果ダイアログを生成する
	/// </summary>
	/// <param name="quest_id">クエストID</param>
	/// <param name="success">成功/失敗</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowDialogQuestResult(int quest_id, bool success, UIHandler handler, object arg = null){
		m_dlgManager.ShowDialogQuestResult (quest_id, success, handler, arg);
	}

	/// <summary>
	/// エディットダイアログを表示
	/// </summary>
	/// <param name="text">文章</param>
	/// <param name="param">パラメーター</param> 
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>	
	public void ShowDialogEditor(string text, EditorParam param, UIHandler handler, object arg){
		m_dlgManager.ShowDialogEditor(text, param, handler, arg);
	}

	/// <summary>
	/// エディットダイアログを表示
	/// </summary>
	/// <param name="text_before">入力前の文章</param>
	/// <param name="text_after">入力後の文章</param>
	/// <param name="param">パラメーター</param> 
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>	
	public void ShowDialogEditor(string text_before, string text_after, EditorParam param, UIHandler handler, object arg){
		m_dlgManager.ShowDialogEditor(text_before, text_after, param, handler, arg);
	}

	/// <summary>
	/// 生年月日入力ダイアログ
	/// </summary>
	/// <param name="text">文章</param>
	/// <param name="default_date">デフォルト時刻</param> 
	/// <param name="align">ボタン配置</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>	
	public void ShowDialogInputBirthDate(string text, DateTime default_date, Dialog.ALIGN align, UIHandler handler, object arg){
		m_dlgManager.ShowDialogInputBirthDate(text, default_date, align, handler, arg);
	}

	/// <summary>
	/// クエストのポップダイアログを表示する
	/// </summary>
	/// <param name="quest_id">クエストID</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowQuestPopDialog(int quest_id, UIHandler handler, object arg = null){
		m_dlgManager.ShowQuestPopDialog(quest_id, handler, arg);
	}

	/// <summary>
	/// ボスのポップダイアログを表示する
	/// </summary>
	/// <param name="questId">クエストID (共通)</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowBossDetailsDialog(MenuStageQuestDetailsView.TYPE type, uint questId, UIHandler handler, object arg = null){
		// Despite its name, this forwards the caller's view type and quest id to
		// DialogManager.ShowStageQuestPopDialog.
		m_dlgManager.ShowStageQuestPopDialog(type, questId, handler, arg);
	}

	/// <summary>
	/// クエスト結果ダイアログを表示する
	/// </summary>
	/// <param name="questId">クエストID (共通)</param>
	/// <param name="success">成功/失敗</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowDialogStageQuestResult(uint questId, string tips, bool success, bool with_effect, UIHandler handler, object arg){
		// Forwards to DialogManager.ShowDialogChallengeQuestResult, including the tips text and
		// with_effect flag.
		m_dlgManager.ShowDialogChallengeQuestResult (questId, tips, success, with_effect, handler, arg);
	}
	/// <summary>
	/// クエスト挑戦条件ダイアログを表示する
	/// </summary>
	/// <param name="param">挑戦条件の設定</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowDialogQuestConditions(QuestConditionsView.Param param, UIHandler handler, object arg){
		m_dlgManager.ShowDialogQuestConditions(param, handler, arg);
	}

	/// <summary>
	/// 挑戦クエスト詳細ダイアログを表示する
	/// </summary>
	/// <param name="param_details">挑戦クエスト設定</param>
	/// <param name="param_coditions">挑戦条件設定</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowDialogChallengeQuestDetails(MenuStageQuestDetailsView.Param param_details, QuestConditionsView.Param param_coditions, UIHandler handler, object arg){
		// Combines both parameter sets into one Param whose init_state is CONDITIONS, so the
		// dialog opens in that state.
		DialogChallengeQuestDetails.Param param =new DialogChallengeQuestDetails.Param();
		param.init_state = DialogChallengeQuestDetails.STATE.CONDITIONS;
		param.details = param_details;
		param.conditions = param_coditions;
		
		m_dlgManager.ShowDialogChallengeQuestDetails(param, handler, arg);
	}

	/// <summary>
	/// 交換所ダイアログを表示する
	/// </summary>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>  
	public void ShowDialogExchange(int furniture_id, UIHandler handler, object arg){
		m_dlgManager.ShowDialogExchange (furniture_id, handler, arg);
	}

	/// <summary>
	/// ダイアログのキューをすべて削除
	/// </summary>
	public void ClearMessageQueue(){
		// Clears only DialogManager's queue. User menus already in m_msgQueue are not affected.
		m_dlgManager.ClearMessageQueue ();
	}

	/// <summary>
	/// レシピのソートメニューダイアログを表示
	/// </summary>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowRecipeSortMenuDialog(UIHandler handler, object arg){

		// Like the three sort/detail methods below, this takes only a callback and forwards to a
		// PopDialog method of DialogManager.
		m_dlgManager.ShowRecipeSortMenuPopDialog (handler, arg);
	}
	
	/// <summary>
	/// レイアウトのソートメニューダイアログを表示
	/// </summary>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowLayoutSortMenuDialog(UIHandler handler, object arg){
		
		m_dlgManager.ShowLayoutSortMenuPopDialog (handler, arg);
	}
	
	/// <summary>
	/// アイドルグッズのソートメニューダイアログを表示
	/// </summary>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowIdolGoodsSortMenuDialog(UIHandler handler, object arg){
		
		m_dlgManager.ShowIdolGoodsSortMenuPopDialog (handler, arg);
	}

	/// <summary>
	/// アイドルの応援力消費ダイアログを表示
	/// </summary>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowIdolSupportPointDetailDialog(UIHandler handler, object arg){
		
		m_dlgManager.ShowIdolSupportPointDetailPopDialog (handler, arg);
	}

	/// <summary>
	/// ユーザーメニューにプラスパス継続か、新規購入を選択するメニューを表示する
	/// </summary>
	public void ShowUsrMenuSelectNewConitue(UIHandler handler, object arg = null){
		// Builds two button parameters from text resources and their UI_EVENT values. It uses the
		// SELECT_PLUSPASS type so the separate UsrMenuSelectPlusPass prefab is shown.
		MultiButtonParam param0 = default(MultiButtonParam);
		param0.text = TextResource.GetText (2293761);
		param0.ui_event = UI_EVENT.TAP_USRMENU_PLUSPASS_NEW;
		
		MultiButtonParam param1 = default(MultiButtonParam);
		param1.text = TextResource.GetText (2293762);
		param1.ui_event = UI_EVENT.TAP_USRMENU_PLUSPASS_CONTINUE;
		
		ShowUsrMenuMultiButton(
			TextResource.GetText (2097258), 
			param0, 
			param1, 
			handler, arg, 
			Message.TYPE.USRMENU_SELECT_PLUSPASS
			);
	}

	/// <summary>
	/// ユーザーメニューにゲームを開始めるか、招待状を入力する選択肢を表示する
	/// </summary>
	public void ShowUsrMenuSelectStartKiwi(UIHandler handler, object arg){
		MultiButtonParam param0 = default(MultiButtonParam);
		param0.text = TextResource.GetText (65544);
		param0.ui_event = UI_EVENT.TAP_USRMENU_START_NOW;
		
		MultiButtonParam param1 = default(MultiButtonParam);
		param1.text = TextResource.GetText (65545);
		param1.ui_event = UI_EVENT.TAP_USRMENU_START_KIWI;
		
		string text;
		// The prompt text differs on Android, while the two buttons are the same on every
		// platform.
		if( Application.platform == RuntimePlatform.Android ){
			text = TextResource.GetText (65543);
		} else {
			text = TextResource.GetText (65542);
		}

		// No type is given, so the default USRMENU_MULTI_BUTTON shows this on the shared UsrMenu.
		ShowUsrMenuMultiButton(
			text, 
			param0, 
			param1, 
			handler, arg
			);
	}

	/// <summary>
	/// ユーザーメニューに招待状を入力するか、スキップするかの選択肢を表示する
	/// </summary>
	public void ShowUsrMenuSelectInputInviteCode(UIHandler handler, object arg = null){
		MultiButtonParam param0 = default(MultiButtonParam);
		param0.text = TextResource.GetText (65554);
		param0.ui_event = UI_EVENT.TAP_USRMENU_START_GAME;
		
		MultiButtonParam param1 = default(MultiButtonParam);
		param1.text = TextResource.GetText (65555);
		param1.ui_event = UI_EVENT.TAP_USRMENU_START_INPUT;
		
		string text = TextResource.GetText (65553);

		// Passes the same type the default would supply.
		ShowUsrMenuMultiButton(
			text, 
			param0, 
			param1, 
			handler, arg,
			UIController.Message.TYPE.USRMENU_MULTI_BUTTON
			);
	}

	/// <summary>
	/// ユーザーメニューにプロフィール入力入力を表示する
	/// </summary>
	public void ShowUsrMenuInputProfile(UIHandler handler, object arg = null){
		// Prefills the name field with a resource text and limits it to 8 characters on the
		// default keyboard.
		EditorParam param = default(EditorParam);
		param.default_text = TextResource.GetText (2097256);
		param.max_length = 8;
		param.keyboard_type = Dialog.KEYBOARD_TYPE.DEFAULT;

		ShowUsrMenuInputProfile(TextResource.GetText (65537), param, handler, arg);
	}

	/// <summary>
	/// ユーザーメニューにプラスパス入力を表示する
	/// </summary>
	public void ShowUsrMenuInputPlusPass(string default_pluspass, UIHandler handler, object arg = null){
		// The pass field starts from the caller's value and allows 12 characters. The code field
		// starts empty, uses the number keyboard and is limited to UserData.SECURITY_CODE_LEN.
		EditorParam param0 = default(EditorParam);
		param0.default_text = default_pluspass;
		param0.max_length = 12;
		param0.keyboard_type = Dialog.KEYBOARD_TYPE.DEFAULT;
		
		EditorParam param1 = default(EditorParam);
		param1.default_text = string.Empty;
		param1.max_length = UserData.SECURITY_CODE_LEN;
		param1.keyboard_type = Dialog.KEYBOARD_TYPE.NUMBER;
		
		ShowUsrMenuInputPlusPass(TextResource.GetText (65546), param0, param1, handler, arg);
	}

	/// <summary>
	/// プレイヤー名プレート更新のユーザーメニューを表示する
	/// </summary>
	public void ShowUsrMenuNamePlate(string player_name, int player_level, UIHandler handler, object arg = null){
		// Adds the resource prompt text and enqueues a PLAYER_INFO menu.
		ShowUsrMenuNamePlate(TextResource.GetText (65549), player_name, player_level, handler, arg);
	}

	#region ユーザーメニュー表示
	/// <summary>
	/// ユーザーメニュー表示
	/// </summary>
	/// <param name="text">文章</param>
	/// <param name="btn_type">ボタンタイプ</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowUsrMenu(UsrMenuBase.BUTTON_TYPE btn_type, string text, UIHandler handler, object arg){
		// Only enqueues. The menu appears on a later LateUpdate once no other menu is visible, and
		// withoutscreen stays false, so the banner is shown.
		Message msg = new Message ();

		msg.type = Message.TYPE.USRMENU_NORMAL;
		msg.handler = handler;
		msg.arg = arg;
		
		// リクエスト内容構造体
		UsrMenuRequest req = new UsrMenuRequest();
		req.text = text;
		req.btn_type = btn_type;
		msg.obj = req;
		
		// キューに内容を設定
		m_msgQueue.Enqueue (msg);
	}

	/// <summary>
	/// マルチボタンのユーザーメニューを表示する
	/// </summary>
	/// <param name="text">文章</param>
	/// <param name="param0">ボタン0の設定</param>
	/// <param name="param1">ボタン1の設定</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	/// <param name="msg_type">メッセージタイプ</param>
	public void ShowUsrMenuMultiButton(string text, MultiButtonParam param0, MultiButtonParam param1, UIHandler handler, object arg, Message.TYPE msg_type = Message.TYPE.USRMENU_MULTI_BUTTON){
		// msg_type should be MULTI_BUTTON or SELECT_PLUSPASS, the two ShowUsrMenu branches that
		// read a UsrMenuMulitButtonRequest from obj.
		Message msg = new Message ();
		msg.type = msg_type;
		msg.handler = handler;
		msg.arg = arg;

		// リクエスト内容構造体
		UsrMenuMulitButtonRequest req = new UsrMenuMulitButtonRequest();
		req.text = text;
		req.param0 = param0;
		req.param1 = param1;
		msg.obj = req;
		
		// キューに内容を設定
		m_msgQueue.Enqueue (msg);
	}

	/// <summary>
	/// プレイヤー名プレート更新を表示する
	/// </summary>
	/// <param name="text">文章</param>
	/// <param name="player_name">プレイヤー名</param>
	/// <param name="player_level">プレイヤーレベル</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public void ShowUsrMenuNamePlate(string text, string player_name, int player_level, UIHandler handler, object arg){
		Message msg = new Message ();

		// The request carries name and level. ShowUsrMenu always shows it with the NEXT button.
		msg.type = Message.TYPE.USRMENU_PLAYER_INFO;
		msg.handler = handler;
		msg.arg = arg;
		
		// リクエスト内容構造体
		UsrMenuPlayerInfoRequest req = new UsrMenuPlayerInfoRequest();
		req.text = text;
		req.player_name = player_name;
		req.player_level = player_level;
		msg.obj = req;
		
		// キューに内容を設定
		m_msgQueue.Enqueue (msg);
	}

	/// <summary>
	/// プロフィール入力入力を表示する
	/// </summary>
	public void ShowUsrMenuInputProfile(string text, EditorParam param, UIHandler handler, object arg){
		Message msg = new Message ();
		
		// Shown on the separate UsrMenuInputProfile instance with the NEXT button.
		msg.type = Message.TYPE.USRMENU_INPUT_PROFILE;
		msg.handler = handler;
		msg.arg = arg;
		
		// リクエスト内容構造体
		UsrMenuInputProfileRequest req = new UsrMenuInputProfileRequest();
		req.text = text;
		req.param = param;
		msg.obj = req;
		
		// キューに内容を設定
		m_msgQueue.Enqueue (msg);
	}


	/// <summary>
	/// ユーザーメニューにプラスパスの入力画面を表示する
	/// </summary>
	public void ShowUsrMenuInputPlusPass(string text, EditorParam param_pass, EditorParam param_code, UIHandler handler, object arg){
		Message msg = new Message ();
		
		// Shown on the separate UsrMenuInputPlusPass instance with the NEXT_RETURN button.
		msg.type = Message.TYPE.USRMENU_INPUT_PLUSPASS;
		msg.handler = handler;
		msg.arg = arg;
		
		// リクエスト内容構造体
		UsrMenuInputPlusPassRequest req = new UsrMenuInputPlusPassRequest();
		req.text = text;
		req.param_pass = param_pass;
		req.param_code = param_code;
		msg.obj = req;
		
		// キューに内容を設定
		m_msgQueue.Enqueue (msg);
	}
	#endregion

	#region ゲージ
	/// <summary>
	///  アイドルゲージを表示します
	/// </summary>
	/// <param name="idol_id">アイドルID</param>
	public void BringInIdolGauge(int idol_id){
		// Every gauge method follows this pattern: find the gauge if needed, then return silently
		// if the scene has none.
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.IdolBringIn (idol_id);
	}
	/// <summary>
	///  せきエントリ中の状態にします（隠れているゲージを再表示し、BOSS以外のゲージをエントリ中の状態にします）
	/// </summary>
	public void ToEntryState(){
		SetupGauge ();
		if (m_gauge == null) return;
		// Switches the gauge to its ENTRY state.
		m_gauge.ChangeState(Gauge.STATE.ENTRY);
	}

	/// <summary>
	/// 呼び出し元の状態に戻します
	/// </summary>
	/// <param name="idol_id">呼び出し元のアイドルID</param>
	public void ReturnToEntryState(int idol_id)
	{
		SetupGauge ();
		if (m_gauge == null) return;
		// Passes ENTRY and the caller's idol id to BackState.
		m_gauge.BackState(Gauge.STATE.ENTRY, idol_id);
	}

	/// <summary>
	/// アイドルゲージを非表示にします
	/// </summary>
	public void DismissIdolGauge(){
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.IdolDismiss ();
	}

	/// <summary>
	/// Bossゲージを表示します
	/// </summary>
	public void BringInBossGauge(){
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.BossBringIn();
	}
	
	/// <summary>
	/// Bossゲージを非表示にします
	/// </summary>
	public void DismissBossGauge(){
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.BossDismiss ();
	}

	/// <summary>
	/// ゲージの表示名をお店にします
	/// </summary>
	public void SetShopName(string shop_name){
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.SetShopName(shop_name);
	}

	/// <summary>
	/// Searches the scene for an object named Gauge. Until one is found, every gauge call repeats
	/// the search; after that the component is cached.
	/// </summary>
	private void SetupGauge(){
		if (m_gauge == null) {
			GameObject obj = GameObject.Find ("Gauge");
			if (obj != null) {
				m_gauge = obj.GetComponent<Gauge>();
			}
		}
	}


	/// <summary>
	/// フィーバー演出開始
	/// </summary>
	public void BeginFeverAnim() {
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.SetFever(true);
	}

	/// <summary>
	/// フィーバー演出終了
	/// </summary>
	public void EndFeverAnim() {
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.SetFever(false);
	}

	/// <summary>
	/// 気絶中コインの表示非表示を切り替えます
	/// </summary>
	public void SetVisibleRecoverCount(bool visible) {
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.SetVisibleRecoverCount (visible);
	}

	/// <summary>
	/// 評判ゲージを初期化する
	/// </summary>
	public void InitReputation(Restaurant.Reputation rep){
		SetupGauge ();
		if (m_gauge == null) return;
		// InitReputation passes false as the second argument and SetReputaiton passes true. That
		// flag is the only difference between the two.
		m_gauge.SetReputation (rep, false);
	}

	/// <summary>
	/// 評判ゲージを更新する
	/// </summary>
	public void SetReputaiton(Restaurant.Reputation rep){
		SetupGauge ();
		if (m_gauge == null) return;
		m_gauge.SetReputation (rep, true);
	}

	/// <summary>
	/// 進行中クエストの表示
	/// </summary>
	public void ShowCurrentQuestInfo(float progress_rate, UIHandler handler, object arg){
		// On first use, instantiates UI/CurrentQuestInfo under the AnchorCurrentQuestInfo object.
		// If the anchor is missing, it logs and returns without showing anything.
		if (m_curQuestView == null) {
			GameObject anchor = GameObject.Find ("AnchorCurrentQuestInfo");
			if (anchor == null) {
				DebugUtil.LogError ("UIController.CurrentQuestInfoView: not found AnchorCurrentQuestInfo.");
				return;
			}
			GameObject obj = Instantiate (Resources.Load ("UI/CurrentQuestInfo")) as GameObject;
			GameObjectUtil.Attatch (obj, anchor, true);
			m_curQuestView = obj.GetComponent<CurrentQuestInfoView> ();
		}
		// Each call reapplies the progress rate and replaces the handler, so the latest caller's
		// callback wins.
		m_curQuestView.Show (progress_rate);
		m_curQuestView.SetUIHandler (handler, arg);
	}

	/// <summary>
	/// 進行中クエストの非表示
	/// </summary>
	public void HideCurrentQuestInfo(){
		if (m_curQuestView == null) {
			return;
		}
		// Destroys the view and clears the field, so the next ShowCurrentQuestInfo builds a fresh
		// one.
		Destroy (m_curQuestView.gameObject);
		m_curQuestView = null;
	}

	/// <summary>
	/// 進行中クエストのゲージ設定
	/// </summary>
	public void SetProgressOfCurrentQuest(float progress_rate){
		// Needs ShowCurrentQuestInfo to have run. Otherwise it only logs an error.
		if (m_curQuestView == null) {
			DebugUtil.LogError ("UIController.SetProgressOfCurrentQuest: not displayed current quest info.");
			return;
		}
		m_curQuestView.SetProgress (progress_rate);
	}

	/// <summary>
	/// 進行中クエストの「ゴールまであと◯歩」を更新するリクエスト
	/// </summary>
	public void ReqEffectOfCurrentQuestClearStep(){
		// Same precondition as SetProgressOfCurrentQuest, which its log message also names.
		if (m_curQuestView == null) {
			DebugUtil.LogError ("UIController.SetProgressOfCurrentQuest: not displayed current quest info.");
			return;
		}
		m_curQuestView.ReqClearStepEffect();
	}

	/// <summary>
	/// 応援力カウンタ表示
	/// </summary>
	public void ShowSatisfactionCounter(int idol_id, int pt_from, int pt_to){
		if (m_curSPCounter == null) {
			// Created once under the header. Passing LAYERS_DEPTH.ROOT gives a z depth of ROOT
			// minus ROOT, which is 0. Later calls reuse it.
			m_curSPCounter = CreateViewHeader<SatisfactionCounter>(Resources.Load ("UI/RestaurantHUD/SatisfactionCounter"), 
			                                                       UIParams.LAYERS_DEPTH.ROOT, 
			                                                       null, null);
		}
		
		m_curSPCounter.Show (idol_id, pt_from, pt_to, null);
	}
	
	#endregion
	#region Private
	/// <summary>
	/// ユーザーメニュー表示
	/// </summary>
	/// <param name="msg">メッセージ</param>
	/// <param name="from_stack">Stackから表示するか</param>
	/// <returns></returns>
	private UsrMenuBase ShowUsrMenu(Message msg, bool from_stack){
		// ユーザーメニュー表示
		return ShowUsrMenu(msg);
	}

	/// <summary>
	/// ユーザーメニュー表示
	/// </summary>
	/// <param name="msg">メッセージ</param>
	/// <returns></returns>
	private UsrMenuBase ShowUsrMenu(Message msg){
		// Stays null for a type with no case here, and LateUpdate then drops the message.
		UsrMenuBase menu = null;
		// UIのプレハブ取得
		UnityEngine.Object prefab = GetPrefab (msg.type);
		// メッセージタイプで内容を書き換える
		switch (msg.type) {
			// ユーザーメニュー表示
			case Message.TYPE.USRMENU_NORMAL:
				// 一度も生成していない
				if(m_usrMenu == null){
					// ユーザーメニュー生成
					m_usrMenu = CreateMenu<UsrMenu>(prefab);
				}
				// If CreateMenu failed, m_usrMenu is still null. Nothing is shown and null is
				// returned, and the same happens in the two cases below that share it.
				if(m_usrMenu != null){
					// obj must be the UsrMenuRequest built by the public ShowUsrMenu, because the
					// cast result is used without a check.
					UsrMenuRequest req = msg.obj as UsrMenuRequest;
					m_usrMenu.Show(req.btn_type);
					m_usrMenu.Text = req.text;
				}
				menu = m_usrMenu;
				break;
	
			// マルチボタン表示
			case Message.TYPE.USRMENU_MULTI_BUTTON:
				// 一度も生成していない
				if(m_usrMenu == null){
					// ユーザーメニュー生成
					m_usrMenu = CreateMenu<UsrMenu>(prefab);
				}
				
				if(m_usrMenu != null){
					UsrMenuMulitButtonRequest req = msg.obj as UsrMenuMulitButtonRequest;
					m_usrMenu.ShowMultiButton(req.param0, req.param1);
					m_usrMenu.Text = req.text;
				}
				
				menu = m_usrMenu;
				break;
	
			// コンテンツ名前プレートの表示
			case Message.TYPE.USRMENU_PLAYER_INFO:
				// 一度も生成していない
				if(m_usrMenu == null){
					// ユーザーメニュー生成
					m_usrMenu = CreateMenu<UsrMenu>(prefab);
				}
				
				if(m_usrMenu != null){
					UsrMenuPlayerInfoRequest req = msg.obj as UsrMenuPlayerInfoRequest;
					// The name plate always gets the NEXT button. The caller cannot choose
					// another.
					m_usrMenu.ShowNamePlate(UsrMenuBase.BUTTON_TYPE.NEXT, req.player_name, req.player_level);
					m_usrMenu.Text = req.text;
				}
				
				menu = m_usrMenu;
				break;
	
			// プロフィール入力
			case Message.TYPE.USRMENU_INPUT_PROFILE:
				if(m_usrMenuInputProfile == null){
					// ユーザーメニュー生成
					m_usrMenuInputProfile = CreateMenu<UsrMenuInputProfile>(prefab);
				}
				
				if(m_usrMenuInputProfile != null){
					UsrMenuInputProfileRequest req = msg.obj as UsrMenuInputProfileRequest;
					// Passes the EditorParam built by ShowUsrMenuInputProfile, with a fixed NEXT
					// button.
					m_usrMenuInputProfile.Show(UsrMenuBase.BUTTON_TYPE.NEXT, req.param);
					m_usrMenuInputProfile.Text = req.text;
				}
				
				menu = m_usrMenuInputProfile;
				break;

			case Message.TYPE.USRMENU_INPUT_PLUSPASS:
				if(m_usrMenuInputPlusPass == null){
					// ユーザーメニュー生成
					m_usrMenuInputPlusPass = CreateMenu<UsrMenuInputPlusPass>(prefab);
				}
				
				if(m_usrMenuInputPlusPass != null){
					UsrMenuInputPlusPassRequest req = msg.obj as UsrMenuInputPlusPassRequest;
					// Both edit fields go in the order pass, then code, behind a NEXT_RETURN
					// button.
					m_usrMenuInputPlusPass.Show(UsrMenuBase.BUTTON_TYPE.NEXT_RETURN, req.param_pass, req.param_code);
					m_usrMenuInputPlusPass.Text = req.text;
				}
				
				menu = m_usrMenuInputPlusPass;
				break;
				
			// Uses its own instance and prefab but reads the same multi-button request as
			// USRMENU_MULTI_BUTTON.
			case Message.TYPE.USRMENU_SELECT_PLUSPASS:
				if(m_usrMenuSelectPlusPass == null){
					// ユーザーメニュー生成
					m_usrMenuSelectPlusPass= CreateMenu<UsrMenuSelectPlusPass>(prefab);
				}
				
				if(m_usrMenuSelectPlusPass != null){
					UsrMenuMulitButtonRequest req = msg.obj as UsrMenuMulitButtonRequest;
					m_usrMenuSelectPlusPass.ShowMultiButton(req.param0, req.param1);
					m_usrMenuSelectPlusPass.Text = req.text;
				}
				
				menu = m_usrMenuSelectPlusPass;
				break;
		}

		// The callback is attached after the content is set and only when a menu exists.
		if (menu != null) {
			menu.SetHandler(msg.handler, msg.arg);
		}
		return menu;
	}
	
	/// <summary>
	/// プレハブ取得
	/// </summary>
	/// <param name="msg_type">メッセージタイプ</param>
	/// <returns></returns>
	private UnityEngine.Object GetPrefab(Message.TYPE msg_type){
		// Returns the cached prefab if any. Otherwise it loads by path and caches the result. A
		// type missing from both dictionaries gives null.
		UnityEngine.Object obj = null;

		// 辞書に含まれている
		if (m_dictPrefab.ContainsKey (msg_type)) {
			// 辞書からプレハブを取得
			obj = m_dictPrefab[msg_type];
		} else if(m_dictPrefabPath.ContainsKey(msg_type)) {

			// 辞書にパスが格納されているならパスからプレハブを生成し、辞書に加える
			string path = m_dictPrefabPath[msg_type];
			obj = Resources.Load(path);
			m_dictPrefab.Add(msg_type, obj);

		}

		return obj;
	}

	/// <summary>
	/// 指定したプレハブからユーザーメニューを生成する
	/// </summary>
	/// <returns>ユーザーメニュー</returns>
	/// <param name="prefab">プレハブ</param>
	private Type CreateMenu<Type>(UnityEngine.Object prefab) where Type : UnityEngine.MonoBehaviour {
		// Menus use the menu layer: is_menu true and is_system false, which puts them at local
		// (-8, -6, 0).
		return CreateGameObject<Type> (prefab, true, false);
	}

	/// <summary>
	/// GameObjectを生成する
	/// </summary>
	/// <returns>The game object.</returns>
	/// <param name="prefab">Prefab.</param>
	/// <param name="is_menu">メニューであるか？（Trueでメニューのレイヤー、Falseでダイアログのレイヤ－）</param>
	/// <param name="is_system">システムレイヤー（システムダイアログ専用)</param>
	private Type CreateGameObject<Type>(UnityEngine.Object prefab, bool is_menu, bool is_system) where Type : UnityEngine.MonoBehaviour {

		// ユーザーメニューのルート
		GameObject root = GameObject.Find ("UIRoot/Center");

		// System dialogs get (-2, -3, -4), menus (-8, -6, 0) and other dialogs (-2, -3, -2). So
		// system dialogs sit closest on z, and menus are offset furthest.
		Vector3 pos = Vector3.zero;
		// システムレイヤー?
		if(is_system){
			// ダイアログなのでポジションをずらす
			pos = new Vector3(PosDialog.x, PosDialog.y, -4f);
		} else if(is_menu){
			// ポジションをずらす
			pos = new Vector3(PosMenu.x, PosMenu.y, 0f);
		}else{
			// ダイアログなのでポジションをずらす
			pos = new Vector3(PosDialog.x, PosDialog.y, -2f);
		}

		// With no UIRoot/Center, it logs and returns null before anything is instantiated.
		if (root == null) {
			DebugUtil.LogError ("Not Found menu or dialog root.");
			return null;
		}
		// 引数にはビュープレハブなどが入る
		GameObject obj = Instantiate (prefab) as GameObject;
		// 親を設定
		obj.transform.parent = root.transform;
		// ポジション、回転、スケールを設定
		obj.transform.localPosition = pos;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		
		// Created inactive. The menu's own Show is then called by ShowUsrMenu.
		obj.SetActive (false);
		
		// ユーザーメニュー
		Type menu = obj.GetComponent<Type> ();
		// Logs and returns null when the prefab lacks the component. The object stays in the
		// scene, inactive.
		if(menu == null){
			DebugUtil.LogError("UIController: " + obj.name + " not contains component.");
		}
		
		return menu;
	}

	/// <summary>
	/// 標準のメニュービューを生成する
	/// </summary>
	/// <returns>View</returns>
	/// <param name="menu_type">メニュータイプ</param>
	/// <param name="handler">コールバック</param>
	/// <param name="arg">コールバック引数</param>
	public Type CreateMenuView<Type>(Menu.TYPE menu_type, UIHandler handler = null, object arg = null) where Type : ViewBase{
		// Gets the prefab path from MenuParams. It returns null and logs when there is no path or
		// no menu root, before instantiating.
		string prefab_path = MenuParams.MenuViewPrefabPath(menu_type);
		if(prefab_path == null){
			DebugUtil.LogError("CreateMenuView: not found path -> " + menu_type);
			return null;
		}
		GameObject parent = MenuRoot;
		if(parent == null){
			DebugUtil.LogError("CreateMenuView: not Found menu root.");
			return null;
		}
		Vector3 pos = new Vector3(0f, 0f, 0f);
		// Instantiated at the world origin with no rotation, then attached under the menu root.
		GameObject obj = Instantiate(Resources.Load(prefab_path), pos, Quaternion.identity) as GameObject;
		GameObjectUtil.Attatch(obj, parent, true);
		Type view = obj.GetComponent<Type>();
		if(view != null){
			view.SetUIHandler(handler, arg);
		}else{
			DebugUtil.LogError("CreateMenuView: not found MenuView -> " + menu_type);
		}
		return view;
	}

	/// <summary>
	/// 標準のダイアログビューを生成する
	/// </summary>
	/// <returns>View</returns>
	public Type CreateDialogView<Type>() where Type : UnityEngine.MonoBehaviour{
		// Creates the view under the menu root and then sets its local z to Dialog.PREFAB_POSZ.
		Vector3 pos = new Vector3(0f, 0f, Dialog.PREFAB_POSZ);
		Type view = GameObjectUtil.Create<Type>(MenuRoot);
		view.transform.localPosition = pos;
		return view;
	}

	/// <summary>
	/// 標準のダイアログビューを生成する
	/// </summary>
	/// <returns>View</returns>
	public Type CreateDialogView<Type>(UnityEngine.Object prefab) where Type : UnityEngine.MonoBehaviour{
		// Same as the overload above, but builds from the given prefab.
		Vector3 pos = new Vector3(0f, 0f, Dialog.PREFAB_POSZ);
		Type view = GameObjectUtil.Create<Type>(MenuRoot, prefab);
		view.transform.localPosition = pos;
		return view;
	}

	/// <summary>
	/// 標準のシステムダイアログビューを生成する
	/// </summary>
	/// <returns>View</returns>
	public Type CreateSystemDialogView<Type>() where Type : UnityEngine.MonoBehaviour{
		// Like CreateDialogView, but uses Dialog.SYSTEM_PREFAB_POSZ as the local z.
		Vector3 pos = new Vector3(0f, 0f, Dialog.SYSTEM_PREFAB_POSZ);
		Type view = GameObjectUtil.Create<Type>(MenuRoot);
		view.transform.localPosition = pos;
		return view;
	}

	/// <summary>
	/// ビュー作りそのまま、ただしヘッダ位置
	/// </summary>
	public Type CreateViewHeader<Type>(UnityEngine.Object prefab, UIParams.LAYERS_DEPTH layer, UIHandler handler, object arg) where Type : ViewBase{
		GameObject header = Header;
		if(header == null){
			DebugUtil.LogError("CreateViewHeader: not Found header.");
			return null;
		}
		// Converts the enum to a depth relative to ROOT. For example, a layer two steps past ROOT
		// gives a depth of 2, and ROOT itself gives 0.
		return CreateView<Type>(prefab, header, (int)layer-(int)UIParams.LAYERS_DEPTH.ROOT, handler, arg);
	}

	/// <summary>
	/// ビュー作りそのまま、ただしフッタ位置
	/// </summary>
	public Type CreateViewFooter<Type>(UnityEngine.Object prefab, UIParams.LAYERS_DEPTH layer, UIHandler handler = null, object arg = null) where Type : ViewBase{
		GameObject footer = Footer;
		if(footer == null){
			DebugUtil.LogError("CreateViewFooter: not Found footer.");
			return null;
		}
		// Uses the same depth rule as CreateViewHeader, under the footer root.
		return CreateView<Type>(prefab, footer, (int)layer-(int)UIParams.LAYERS_DEPTH.ROOT, handler, arg);
	}

	/// <summary>
	/// ビューを作る（新しい感じ
	/// </summary>
	public Type CreateView<Type>(UnityEngine.Object prefab, GameObject root, int layer_depth, UIHandler handler, object arg) where Type : ViewBase{
		// The depth becomes the z of the instantiation position, before the object is attached
		// under root.
		Vector3 pos = new Vector3(0f, 0f, layer_depth);
		GameObject view_obj = Instantiate (prefab, pos, Quaternion.identity) as GameObject;
		GameObjectUtil.Attatch(view_obj, root, true);
		// Searches the children too, so the view component may sit below the prefab's top object.
		// It logs and returns null if none is found.
		Type view = view_obj.GetComponentInChildren<Type> ();
		if(view != null){
			view.SetUIHandler(handler, arg);
		}else{
			DebugUtil.LogError("CreateView: not found view.");
		}
		return view;
	}

	#endregion
}
