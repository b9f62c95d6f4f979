/*
 * Lists every idol from IdolWork plus a trailing "etc" row as tappable rows, and reports the
 * tapped ID through LastSelectedIdolID and a UI event. Show fetches or creates the scroll
 * bookmark. ShowFunc then loads all face icon textures before building rows, because SetIdolList
 * only fetches objects that are already loaded, by path. The tab menu and its scroll list are
 * created once and reused on later shows. Hide saves the scroll position, destroys the per-row
 * materials, clears the rows and releases the icon handles, so Show and Hide are meant to
 * alternate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * アイドル選択画面.
 */
public class MenuEventSelectIdolView : ViewBase
{
	[SerializeField]
	protected Object m_prefabIdolItem = null;
	[SerializeField]
	protected Object m_prefabTabMenu = null;
	/// <summary>
	/// Created on first setup from m_prefabTabMenu, and m_list is its scroll list, so both stay
	/// null until ShowFunc has run once.
	/// </summary>
	protected TabMenu m_tabMenu = null;
	protected UIScrollList m_list = null;
	protected Bookmark m_bookmark = null;
	protected bool m_isSetup = false;

	/// <summary>
	/// Handles from ResourceMgr.Load for each idol face icon plus the etc icon; a non-null list
	/// means the textures are still held and must be unloaded.
	/// </summary>
	protected List<int> m_loadHandles;
	protected readonly string ETC_ICON_TEXPATH = "Textures/Managed/icon_heroine";
	protected readonly Color ETC_COLOR = new Color32(169, 254, 195, 255);
	/**
	 * 直近に選択したアイドルのIDを返します。
	 */
	public int LastSelectedIdolID { get; private set; }
	/**
	 * 表示.
	 */
	public void Show()
	{
		// The bookmark lives in GameWork under Menu.TYPE.ALBUM, so the scroll position survives
		// this view being hidden and shown again.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.ALBUM) as Bookmark;
		if (m_bookmark == null) {
			m_bookmark = new Bookmark();
			GameWork.SetBookmark(Menu.TYPE.ALBUM, m_bookmark);
		}
		// Activated before StartCoroutine, since Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);
		StartCoroutine(ShowFunc());
	}

	/**
	 * 非表示.
	 */
	public void Hide()
	{
		// Returning early when already hidden avoids a second unload and a second CLOSE event.
		if (!gameObject.activeInHierarchy) {
			return;
		}
		UnloadFaceIcon();
		if (m_list != null) {
			// Clamped to 0..1, so an overscrolled position such as 1.08 is saved and restored as
			// the list end.
			float pos = Mathf.Clamp01(m_list.ScrollPosition);
			m_list.ScrollListTo(pos);
			m_bookmark.list_pos = pos;
			GameWork.SetBookmark(Menu.TYPE.ALBUM, m_bookmark);

			for (int i=0; i<m_list.Count; i++) {
				UIListItemContainer item = m_list.GetItem(i) as UIListItemContainer;
				GameObject face = item.transform.FindChild("IdolImage").gameObject;
				SimpleSprite ss = face.GetComponent<SimpleSprite>();
				// Each row owns the Material made in CreateItem; destroying it before ClearList
				// keeps those instances from outliving their rows.
				if (ss.renderer.sharedMaterial != null) {
					Material.Destroy(ss.renderer.sharedMaterial);
				}
				ss.renderer.sharedMaterial = null;
			}
			m_list.ClearList(true);
		}
		gameObject.SetActive(false);
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	protected IEnumerator ShowFunc()
	{
		// Waits until every icon has finished loading, because SetIdolList reads them with
		// GetObject and would otherwise get null textures.
		yield return StartCoroutine(LoadIdolFaceIcon());
		gameObject.SetActive(true);

		if (!m_isSetup) {
			SetupTabMenu();
		}
		m_tabMenu.SetTitle(Menu.CATEGORY.EVENT_IDOL);
		SetMenu();
	}

	protected void SetupTabMenu()
	{
		if (m_tabMenu == null) {
			GameObject go = Instantiate(m_prefabTabMenu) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			m_tabMenu = go.GetComponent<TabMenu>();
			m_list = m_tabMenu.ScrollList;
		}
		m_tabMenu.ClearTabs();
		m_tabMenu.SetHandler(
			delegate(System.Object sender, UI_EVENT ui_event, System.Object arg) {
				NotifyUIEvent(ui_event);
			},
			null
		);
		m_isSetup = true;
	}

	protected void SetMenu()
	{
		SetIdolList();
		// Restores the saved position only after the rows exist; with a fresh bookmark this is 0.
		m_list.ScrollListTo(m_bookmark.list_pos);
		if (m_list.Count == 0) {	// 空リストを表示
			TextRes.TEXT_ID text = TextRes.TEXT_ID.TXT_UI_CMN_LISTNULL;
			m_tabMenu.ShowButlerMessage(TextResource.GetText((uint)text));
		}
		else {
			m_tabMenu.HideButlerMessage();
		}
	}

	protected void SetIdolList()
	{
		// アイドル数
		if (IdolWork.IdolInfos == null) {
			return;	// error
		}
		foreach (Idol.IdolInfo i in IdolWork.IdolInfos) {
			// アイドルの顔アイコン取得
			Texture2D face_icon = ResourceMgr.GetObject(IdolWork.GetFaceIconPath(i.cid)) as Texture2D;
			GameObject item = CreateItem(i.cid, i.full_name, i.image_color, i.sk_param, face_icon);
			m_list.AddItem(item);
		}
		{
			// The etc row follows the idols with ID 0, a fixed icon, the ETC label and color, so
			// two idols give three rows.
			Texture2D face_icon = ResourceMgr.GetObject(ETC_ICON_TEXPATH) as Texture2D;
			GameObject item = CreateItem(0, TextResource.GetText(TextManager.TXT_UI_MENUEVENT_T.ETC), ETC_COLOR, 0, face_icon);
			m_list.AddItem(item);
		}
		m_list.RepositionItems();
	}

	protected virtual GameObject CreateItem(int idol_id, string idol_name, Color color, int sk_patam, Texture2D texture)
	{
		GameObject item = Instantiate(m_prefabIdolItem, new Vector3(0f, 0f, -0.05f), Quaternion.identity) as GameObject;
		// アイコン画像
		SimpleSprite ss = item.transform.FindChild("IdolImage").GetComponent<SimpleSprite>();
		// アイドル名 SpriteText
		SpriteTextAdjuster sta_name = item.transform.FindChild("IdolName").GetComponent<SpriteTextAdjuster>();
		UIBaseWindow sta_name_base = item.transform.FindChild("IdolNameBase").GetComponent<UIBaseWindow>();
		// 選択Btn
		UIButton btn = item.transform.GetComponentInChildren<UIButton>();
		// ☆
		EventHeartIcon sk_star = item.transform.FindChild("SkinShip").GetComponent<EventHeartIcon>();

		// 顔
		if (ss.renderer.sharedMaterial == null) {
			// A fresh Material per row, so setting one row's face texture does not change
			// another's; Hide destroys it.
			ss.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		}
		ss.renderer.sharedMaterial.mainTexture = texture;
		// Sprite size follows the texture; a missing texture gives a zero-sized, empty sprite
		// instead.
		if (texture != null) {
			ss.Setup(texture.width, texture.height, new Vector2(0, texture.height), new Vector2(texture.width, texture.height));
		}
		else {
			ss.Setup(0.0f, 0.0f, Vector2.zero, Vector2.zero);	// empty
		}
		// 名前
		sta_name.Text = idol_name;
		sta_name_base.SetColor(color);
		// ボタン
		btn.SetInputDelegate(
			delegate(ref POINTER_INFO ptr) {
				// Only the button's configured trigger event selects the idol; other pointer
				// events on the button are ignored.
				if (ptr.evt == btn.whenToInvoke) {
					OnSelectedIdol(idol_id);
				}
			}
		);
		// New判定
		if (IdolWork.EventInfos == null) {
			DestroyImmediate(item.transform.FindChild("NewIcon").gameObject);
		}
		else {
			// The New badge stays only when at least one event for this idol has count 0; with no
			// event data it is removed.
			IEnumerable<Idol.EventInfo> no_opens =
				IdolWork.EventInfos.Where(evnt => evnt.cid == idol_id).Where(evnt => evnt.count == 0);
			if (no_opens.Count() == 0) {
				DestroyImmediate(item.transform.FindChild("NewIcon").gameObject);
			}
		}
		// 親密度
		if (idol_id == 0) {
			DestroyImmediate(sk_star.gameObject);
		}
		else {
			sk_star.SetIdol(idol_id);
		}
		return item;
	}

	protected void OnSelectedIdol(int idol_id)
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		LastSelectedIdolID = idol_id;
		NotifyUIEvent(UI_EVENT.TAP_EVENT_MENU_IDOL);
	}

	// idol face resource

	protected IEnumerator LoadIdolFaceIcon()
	{
		// Handles left from an earlier show that was never hidden are logged and released before
		// new ones replace them.
		if (m_loadHandles != null) {
			DebugUtil.LogError("MenuEventSelectIdolView: not yet unload texture.");
			UnloadFaceIcon();
		}
		// Capacity is the idol count plus one for the etc icon.
		m_loadHandles = new List<int>(IdolWork.IdolInfos.Count() + 1);
		foreach (Idol.IdolInfo idol in IdolWork.IdolInfos) {
			string path = IdolWork.GetFaceIconPath(idol.cid);
			int handle = ResourceMgr.Load(path, true);

			// Icons load one after another, yielding a frame at a time until the current handle is
			// done.
			while (!ResourceMgr.IsDone(handle)) {
				yield return 0;
			}

			m_loadHandles.Add(handle);
		}
		{
			int handle = ResourceMgr.Load(ETC_ICON_TEXPATH, true);

			while (!ResourceMgr.IsDone(handle)) {
				yield return 0;
			}

			m_loadHandles.Add(handle);
		}
	}
	protected void UnloadFaceIcon()
	{
		if (m_loadHandles == null) {
			return;
		}
		foreach (int handle in m_loadHandles) {
			ResourceMgr.Unload(handle);
		}
		// Nulled so a second call does nothing and LoadIdolFaceIcon finds no leftovers.
		m_loadHandles = null;
	}

	protected class Bookmark
	{
		/// <summary>
		/// Scroll position saved by Hide in the range 0..1 and reapplied by SetMenu.
		/// </summary>
		public float list_pos = 0;
	}
}
