/*
 * Shows the player's pending presents as a lazily built scroll list inside a tab menu, with a
 * panel for the present count, the limit and a get-all button. Show fetches or creates the list
 * bookmark, builds the tab menu once, and then rebuilds the list through SetMenu each time. A
 * ScrollMenuHelper, driven from Update, calls CreateItem for each queued present, AllocItem when
 * an item enters the list and ReleaseItem when it leaves. Each item's Data array pairs a texture
 * loader with an attacher. HideFunc saves the scroll position into the bookmark before it tears
 * the list down.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// プレゼントボックス画面ビュー.
/// </summary>
public class MenuGiftBoxView : ViewBase {
	/// <summary>メニューのサイズ.</summary>
	private const float MENU_WIDTH = 512.0f;
	/// <summary>メニューのサイズ.</summary>
	private const float MENU_HEIGHT = 870.0f;
	/// <summary>INFOパネルのサイズ.</summary>
	private const float INFO_WIDTH = 414.0f;
	/// <summary>INFOパネルのサイズ.</summary>
	private const float INFO_HEIGHT = 192.0f;
	/// <summary>アイテム説明最大行数.</summary>
	private const int MaxLineBreak = 6;

	// リスト項目用のプレハブ
	[SerializeField]
	private Object m_prefabItem;

	// タブメニュー用のプレハブ
	[SerializeField]
	private Object m_prefabTabMenu;

	// 情報表示パネル用のプレハブ
	[SerializeField]
	private Object m_prefabInfo;

	/// <summary>
	/// Set once by SetupTabMenu. SetMenu uses it without a null check, so setup must run before
	/// SetMenu.
	/// </summary>
	private TabMenuView m_tabMenu;	// タブメニュー
	private UIButton m_btn_all;		// 一括全取得ボタン
	private SpriteText m_description;	// 説明
	private SpriteText m_present_num;	// プレゼント数
	private SpriteText m_present_max;	// 所持可能数
	private UIScrollList m_list;	// リストビュー
	private ScrollMenuHelper m_helper;	// 複数リクエスト要求ヘルパー

	/// <summary>
	/// Lets the tab menu and info panel be instantiated only on the first Show; later shows reuse
	/// them.
	/// </summary>
	private bool m_isSetup;
	/// <summary>
	/// Shared with GameWork under the GIFTBOX key, so list_pos survives this view being hidden and
	/// shown again.
	/// </summary>
	private Bookmark m_bookmark;

	private class Bookmark {
		public float list_pos;
	}

	/// <summary>最後に選択されたプレゼントの id</summary>
	public int LastSelectedPresentID {
		get; private set;
	}

	//--------------------------------------------------------------------------------

	/// <summary>更新.</summary>
	private void Update() {
		// The helper only exists between SetMenu and HideFunc, so nothing is driven while the view
		// is hidden.
		if (m_helper != null) {
			m_helper.Update();
		}
	}

	/// <summary>表示.</summary>
	public void Show() {
		m_bookmark = GameWork.Bookmark(Menu.TYPE.GIFTBOX) as Bookmark;
		// On the first open there is no stored bookmark, so an empty one is created and
		// registered, starting the list at its default position.
		if (m_bookmark == null) {
			m_bookmark = new Bookmark();
			GameWork.SetBookmark(Menu.TYPE.GIFTBOX, m_bookmark);
		}
		gameObject.SetActive(true);

		if (!m_isSetup) {
			SetupTabMenu();
		}

		SetMenu();
	}

	/// <summary>非表示.</summary>
	public void Hide() {
		HideFunc();

		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	/// <summary>デフォルトのボタン（アイコンとインフォのボタン）は選択された時に呼ばれます。</summary>
	/// <param name="id">選択されたインスタンスの固有ID</param>
	private void OnSelected(int id) {
		// Stored before the event is raised, so listeners handling TAP_GIFTBOX_MENU_ITEM can read
		// the tapped id from this property.
		LastSelectedPresentID = id;
		NotifyUIEvent(UI_EVENT.TAP_GIFTBOX_MENU_ITEM);

		IxtaVel.PresentInfo info;
		if (PresentWork.GetPresentInfo(id, out info)) {
			Sound.PlaySe("SE_SYS_TOUCH");
		} else {
			DebugUtil.LogWarning("illegal present id! : "+id);
			Sound.PlaySe("SE_SYS_NG");
		}
	}

	/// <summary>非表示の内部処理.</summary>
	protected void HideFunc() {
		if (!gameObject.activeInHierarchy) {
			return;
		}

		// The helper's last position is written into the shared bookmark so the next SetMenu
		// restarts the list at the same place.
		if (m_helper != null) {
			// リスト表示位置を記録
			m_bookmark.list_pos = m_helper.LastPos();
			// ヘルパを破棄
			m_helper.Dispose();
			m_helper = null;
		}

		// リストのスクロール位置を記録
		if (m_list != null) {
			float pos = Mathf.Clamp01(m_list.ScrollPosition);
			m_list.ScrollListTo(pos);

			// リストのスクロール要素を全て破棄
			m_list.ClearList(true);
		}

		// ゲームオブジェクトを非アクティブ化。
		gameObject.SetActive(false);
	}

	/// <summary>タブメニュー設定.</summary>
	private void SetupTabMenu() {
		// プレハブからの生成.
		GameObject obj =
			Instantiate(m_prefabTabMenu, Vector3.zero, Quaternion.identity) as GameObject;

		// アタッチ.
		GameObjectUtil.Attatch(obj, gameObject);

		// MOD
		ModuleBase mod = ModuleFactory.Create(gameObject, "giftbox");
		// INFOパネルのボタン設定.
		{
			GameObject info;
			UIButton btn;
			info = Instantiate(m_prefabInfo, Vector3.zero, Quaternion.identity) as GameObject;

			// The mod module is passed to the tab menu below and sized to the info panel's
			// dimensions.
			GameObjectUtil.Attatch(info, mod.gameObject);	// mod.gameObjectに置いて、子のupdate型モジュールに対応する

			Transform top = info.transform.Find("Info");
			m_description	= top.Find("Desc").GetComponent<SpriteText>();
			m_present_num	= top.Find("ItemNum").GetComponent<SpriteText>();
			m_present_max	= top.Find("ItemMaxNum").GetComponent<SpriteText>();
			btn = info.GetComponentInChildren<UIButton>();
			btn.SetInputDelegate((ref POINTER_INFO ptr) => {
				if (ptr.evt == btn.whenToInvoke) {
					Sound.PlaySe("SE_SYS_TOUCH");
					NotifyUIEvent(UI_EVENT.TAP_GIFTBOX_MENU_GET_ALL);
				}
			});
			m_btn_all = btn;
		}

		mod.SetSize(INFO_WIDTH, INFO_HEIGHT);

		// タブメニューの表示.
		m_tabMenu = obj.GetComponent<TabMenuView>();
		m_tabMenu.Show(Menu.CATEGORY.GIFTBOX,
			null,
			(UI_EVENT ui_event) => {
				NotifyUIEvent(ui_event);
			},
			MENU_WIDTH, MENU_HEIGHT, null, ModMenuBtn.BUTTON_TYPE.CLOSE, mod);

		// The list comes from the tab menu, so m_list stays null until this setup has run.
		m_list = m_tabMenu.ScrollList;
		m_isSetup = true;
	}

	/// <summary>表示項目を設定します.</summary>
	private void SetMenu() {
		// 説明文
		if (m_description != null) {
			string str = TextResource.GetText(917505u);
			m_description.Text = string.Format(str, PresentWork.GetPresentMax());
		}

		// プレゼント件数
		if ((m_present_num != null)) {
			m_present_num.Text = ""+PresentWork.GetPresentNum();
		}
		// 最大受取数
		if ((m_present_max != null)) {
			string str = TextResource.GetText(917506u);
			m_present_max.Text = string.Format(str, PresentWork.GetPresentMax());
		}

		if (m_btn_all != null) {
			// The get-all button is enabled only when at least one present exists. With 0 presents
			// it cannot be tapped.
			m_btn_all.controlIsEnabled = (0 < PresentWork.GetPresentNum());
		}

		// A helper left from an earlier SetMenu is cancelled before the list is cleared and a
		// fresh helper is created, so two helpers never feed the same list.
		if (m_helper != null) {
			// この要求をキャンセルするときはdisposeを呼びます。キャンセルしなければ呼ぶ必要はありません。
			m_helper.Dispose();
			m_helper = null;
		}
		if (m_list != null) {
			m_list.ClearList(true);
		}
		// 1ページ最大3件。追加するときは8件ずつ
		m_helper = new ScrollMenuHelper(m_list, m_bookmark.list_pos, 3, 8);
		// The helper calls AllocItem when an item is attached to the list and ReleaseItem when it
		// is removed. CreateItem builds each queued present only when the helper reaches it.
		m_helper.SetAllocHandler(AllocItem);
		m_helper.SetReleaseHandler(ReleaseItem);
		m_helper.SetDelayCreateItem(CreateItem);

		// タブメニュータイトルを再設定.
		m_tabMenu.SetTitle(Menu.CATEGORY.GIFTBOX);
		// メニュー項目の表示を更新
		SetList();

		if (0 < PresentWork.Count()) {
			m_tabMenu.HideButlerMessage();
		} else {
			m_tabMenu.ShowButlerMessage(
				TextResource.GetText(7/*ただいまプレゼントはありません｡*/));
		}
	}

	/// <summary>リスト項目を追加します.</summary>
	private void SetList() {
		// The array is sized from Count() and filled by PresentWork. Each entry is only queued
		// here; its GameObject is built later by CreateItem with that PresentInfo as the param.
		if (0 < PresentWork.Count()) {
			IxtaVel.PresentInfo[] presents
				= new IxtaVel.PresentInfo[PresentWork.Count()];
			PresentWork.GetPresentInfoList(ref presents);
			for (int i = 0; i < presents.Length; ++i) {
				// 表示項目を追加.
				m_helper.DelayAddItem(presents[i]);
			}
			presents = null;
		}
	}

	/// <summary>
	/// リスト項目を生成(遅延処理)します．
	/// </summary>
	/// <param name="param">作成する為のデータ</param>
	/// <returns>生成したゲームオブジェクト</returns>
	private IUIListObject CreateItem(System.Object param) {
		IxtaVel.PresentInfo presentInfo = (IxtaVel.PresentInfo)param;

		// Builds three parts, time, title and message, with the default color tag and a newline
		// closing the first two lines.
		string msg = presentInfo.time + UIParams.DEFAULT_COLOR_TAG + "\n";
		msg += presentInfo.title + UIParams.DEFAULT_COLOR_TAG + "\n";
		msg += presentInfo.message;
		GameObject obj = CreateGiftItem(presentInfo.present_id, msg);

		// When the prefab instantiation gives no GameObject, null is returned to the helper.
		if (obj == null) {
			return null;
		}

		return obj.GetComponent(typeof(IUIListObject)) as IUIListObject;
	}

	/// <summary>
	/// ギフトの項目を生成します．
	/// </summary>
	/// <param name="id">インスタンスの固有Id</param>
	/// <param name="message">ギフトのメッセージ</param>
	/// <returns>生成したギフトの項目のゲームオブジェクト</returns>
	private GameObject CreateGiftItem(int id, string message) {
		// プレハブより作成
		GameObject obj
			= Instantiate(m_prefabItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;

		SimpleSprite image = obj.transform.Find("Image").GetComponent<SimpleSprite>();

		UIListItemContainer ctnr = obj.GetComponentInChildren<UIListItemContainer>();
		// Index 0 must hold the loader and index 1 the attacher, because AllocItem, ReleaseItem
		// and LoadAndAttachImage read them by position. The texture is not loaded here; loading
		// starts in AllocItem.
		ctnr.Data = new object[ 2 ] {
				new TextureLoader(ResourceMgr, GetIconTextureID(id)),
				new TextureAttacher(image) };

		// ボタン登録
		UIButton btn = obj.transform.FindChild("Base").GetComponent<UIButton>();
		// The lambda captures this item's id, so each row reports its own present to OnSelected.
		btn.SetInputDelegate((ref POINTER_INFO ptr) => {
				if(ptr.evt == btn.whenToInvoke) {
					OnSelected(id);
				}
			});

		// テキスト設定
		SpriteText text = obj.transform.FindChild("Text").GetComponent<SpriteText>();
		if (message == null) {
			text.Text = string.Empty;
		} else {
			text.Text = message.Replace("\r", string.Empty);
		}

		// Lines are counted on DisplayString, the text as rendered, not on the raw message.
		var msg = text.DisplayString;

		// 最大行数以上だったら省略.
		if (1 < msg.Length) {
			int LineCount = 0;
			for (int i = 0; i < msg.Length; i++) {
				if (msg[i] == '\n') {
					LineCount++;
					if (MaxLineBreak <= LineCount) {
						// At the sixth newline, found at index i, the text is cut from index i-1
						// to the end and "..." is appended. If the first six lines end at index
						// 40, the characters at 0 through 38 are kept.
						text.Text = msg.Remove(i - 1, msg.Length - (i - 1)) + "...";
						break;
					}
				}
			}
		}

		// "new!!"マークを削除
		GameObject new_icon = obj.transform.FindChild("NewIcon").gameObject;
		DestroyImmediate(new_icon);
		return obj;
	}

	/// <summary>スクロールメニューにテクスチャを貼付ける項目を追加したとき</summary>
	/// <param name="item"></param>
	private void AllocItem(IUIListObject item) {
		// Runs as a coroutine so the list keeps working while the texture loads.
		StartCoroutine(LoadAndAttachImage(item));
	}

	/// <summary>リストビューから描画要素がはずされるとき呼ばれるコールバック</summary>
	/// <param name="item">はずされるアイテム</param>
	private void ReleaseItem(IUIListObject item) {
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;

		// The attacher is detached first, then the texture it was showing is unloaded.
		attacher.Detach();
		loader.Unload();
	}

	/// <summary>
	/// 
	/// 大変分かりにくいのだけれどまず
	/// 描画要素を追加を指示する　NormalListviewContainer.AddItem
	/// から
	/// NormalListviewContainer.AllocItem
	/// が呼ばれる。そのタイミングで描画するよう登録しようと思ってたのだけれど、
	/// リストビューは外外している画像のサイズを調べているので、
	/// 描画の登録は最速では AllocITem から呼ぶ事になる。
	/// 描画するタイミングと命令を出すタイミングの概念が違う
	/// 
	/// テクスチャ読みこんでできてから、Transformが有効になる
	/// その後からサイズを調べるらしく
	/// width:0 height:0 とわかるまで描画出来ない
	/// 
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	private IEnumerator LoadAndAttachImage(IUIListObject item) {
		object[] dat = item.Data as object[];
		TextureLoader loader = dat[0] as TextureLoader;
		TextureAttacher attacher = dat[1] as TextureAttacher;

		loader.Load();
		// Polls once per frame until the load finishes, then attaches the texture at the default
		// icon size.
		while (!loader.IsDone) {
			yield return 0;
		}

		attacher.Attach(loader.Tex, UIParams.DefaultIconSize);
	}

	/// <summary>
	/// プレゼントのアイコンに割り当てるtexture id を取得
	/// </summary>
	/// <returns>texture id</returns>
	private int GetIconTextureID(int id) {
		IxtaVel.PresentInfo info;
		if (PresentWork.GetPresentInfo(id, out info)) {
			// Jewel presents share one fixed icon texture; every other type uses its own icon_id.
			// An id not found in PresentWork yields 0.
			if (info.item_type == (int)Present.TYPE.JEWEL) {
				return UIParams.JEWEL_ICON_TEXID;
			}
			return info.icon_id;
		}
		return 0;
	}
}
