/*
 * Drives a side menu made of a vertical stack of category tabs, a title sprite, a scroll list, an
 * optional butler message bubble and per-tab notification marks. AddTab places each new tab prefab
 * below the last one using the running offset m_lastTabPos. It also stretches a shadow sprite over
 * the stack and stores the tab in m_tabs by category. ClearTabs destroys the tabs, resets the
 * offset and slides the menu to NOTAB_POS. Taps on tabs and on the close button become UI_EVENT
 * values, which go with the stored argument to the handler passed to SetHandler. Update keeps the
 * shadow height equal to m_tabShadowSize.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TabMenu : MonoBehaviour {
	
	public const float TAB_SPACE = 2.0f;
	
	private const float NOTAB_POS = 20f;	// メニュー折り畳み時に隠れるためのメニューのx座標

	/// <summary>
	/// Defaults applied together by SetDefaultScroll.
	/// </summary>
	private const float DEFAULT_LIST_POS = 15f;
	private const float DEFAULT_LIST_HEIGHT = 595f;
	private const float DEFAULT_BAR_POS = 20f;
	private const float DEFAULT_BAR_HEIGHT = 580f;

	private readonly Vector3 TAB_MARK_POS = new Vector3(28f, 36f, -0.01f);

	[SerializeField] private UnityEngine.Object m_prefabTab = null;
	[SerializeField] private UnityEngine.Object m_prefabButlerMsg = null;
	[SerializeField] private UIBaseWindow m_baseWindow = null;
	[SerializeField] private UIPanelManager m_tabRoot = null;
	[SerializeField] private PackedSprite m_spTitle = null;
	[SerializeField] private PackedSprite m_spTabShadow = null;
	[SerializeField] protected UIScrollList m_scrollList = null;

	[SerializeField] private UnityEngine.Object m_prefabNotificationMark = null;

	/// <summary>
	/// Stays null until the first AddTab, and every reader checks for null first.
	/// </summary>
	private Dictionary<Menu.CATEGORY, UIPanelTab> m_tabs = null;
	private GameObject m_butlerMsg = null;

	/// <summary>
	/// Distance below the tab root's origin where the next tab goes. Tabs are placed at its
	/// negative, and Awake and ClearTabs reset it to 0.
	/// </summary>
	private float m_lastTabPos;
	/// <summary>
	/// Target shadow height, set in AddTab and re-applied by Update whenever the sprite's height
	/// differs.
	/// </summary>
	private float m_tabShadowSize;

	private UIHandler m_handler;
	private System.Object m_arg;

	protected SoundPlayer Sound {
		get {
			if(m_sound == null) {
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}
			return m_sound;
		}
	}
	private SoundPlayer m_sound = null;

	public UIScrollList ScrollList {
		get {
			if(m_scrollList == null) {
				m_scrollList = this.transform.FindChild("MenuList").GetComponent<UIScrollList>();
			}
			return m_scrollList;
		}
	}

	public void SetBaseColor(Color color) {
		m_baseWindow.SetColor(color);
	}
	
	/// <summary>
	/// Reuses the bubble if one exists. Only the first call creates it, at the menu's origin, so a
	/// position set by the other overload is kept here.
	/// </summary>
	public void ShowButlerMessage(string text) {
		if(m_butlerMsg == null) {
			m_butlerMsg = Instantiate(m_prefabButlerMsg) as GameObject;
			m_butlerMsg.transform.parent = this.transform;
			m_butlerMsg.transform.localPosition = Vector3.zero;
			m_butlerMsg.transform.localRotation = Quaternion.identity;
			m_butlerMsg.transform.localScale = Vector3.one;
		}
		SpriteText textMessage = m_butlerMsg.GetComponentInChildren<SpriteText>();
		textMessage.Text = text;
	}

	public void ShowButlerMessage(string text, float fPosX, float fPosY) {
		if(m_butlerMsg == null) {
			m_butlerMsg = Instantiate(m_prefabButlerMsg) as GameObject;
			m_butlerMsg.transform.parent = this.transform;
			m_butlerMsg.transform.localPosition = Vector3.zero;
			m_butlerMsg.transform.localRotation = Quaternion.identity;
			m_butlerMsg.transform.localScale = Vector3.one;
		}
		
		Vector3 vPos = m_butlerMsg.transform.localPosition;
		vPos.x = fPosX;
		vPos.y = fPosY;
		m_butlerMsg.transform.localPosition = vPos;

		SpriteText textMessage = m_butlerMsg.GetComponentInChildren<SpriteText>();
		textMessage.Text = text;
	}
	
	/// <summary>
	/// The reference is cleared so the next ShowButlerMessage creates a new bubble.
	/// </summary>
	public void HideButlerMessage() {
		if(m_butlerMsg != null) {
			Destroy(m_butlerMsg);
			m_butlerMsg = null;
		}
	}

	public void SetScrollList(float height, float pos_y) {
		UIScrollList list = this.ScrollList;
		list.transform.localPosition = new Vector3(
			list.transform.localPosition.x, pos_y,
			list.transform.localPosition.z);
		// Only the height of the viewable area changes, and its width is kept.
		list.viewableArea = new Vector2(
			list.viewableArea.x, height
		);
	}

	public void SetScrollBar(float height, float pos_y) {
		UIScrollBar bar = this.ScrollList.slider;
		bar.width = height;
		bar.transform.localPosition = new Vector3(
			bar.transform.localPosition.x, pos_y,
			bar.transform.localPosition.z);
	}

	/// <summary>
	/// The bar is placed at NOTAB_POS, whose value equals DEFAULT_BAR_POS.
	/// </summary>
	public void SetDefaultScroll() {
		SetScrollList(DEFAULT_LIST_HEIGHT, DEFAULT_LIST_POS);
		SetScrollBar(DEFAULT_BAR_HEIGHT, NOTAB_POS);
	}

	public void SetHandler(UIHandler handler, System.Object arg = null) {
		m_handler = handler;
		m_arg = arg;
	}

	/// <summary>
	/// Moves the menu back to x = 0, undoing the NOTAB_POS shift from ClearTabs. For example, with
	/// 60-high tab images and spacing 2: the first tab sits at y 0 with shadow 60 and offset 62,
	/// and the second at -62 with shadow 122 and offset 124.
	/// </summary>
	public void AddTab(Menu.CATEGORY category, bool selected, float tab_space = TAB_SPACE) {
		this.transform.localPosition = new Vector3(0.0f, this.transform.localPosition.y, this.transform.localPosition.z);
		if(m_tabRoot == null) {
			m_tabRoot = this.transform.FindChild("MenuTabs").GetComponent<UIPanelManager>();
		}

		GameObject tabObj = Instantiate(m_prefabTab) as GameObject;
		
		tabObj.transform.parent = m_tabRoot.gameObject.transform;
		tabObj.transform.localPosition = new Vector3(0, - m_lastTabPos);
		tabObj.transform.localRotation = Quaternion.identity;
		tabObj.transform.localScale = Vector3.one;
		
		UIPanelTab tab = tabObj.GetComponent<UIPanelTab>();
		// Component.name renames the tab's GameObject after the category.
		tab.name = category.ToString();
		tab.panelShowingAtStart = selected;
		tab.panelManager = m_tabRoot;
		// Notifies only on the tab's own whenToInvoke event and only while tab.Value is false when
		// the delegate runs. Taps on a tab that is already on are ignored.
		tab.SetInputDelegate((ref POINTER_INFO ptr) => {
			if(ptr.evt == tab.whenToInvoke) {
				if(!tab.Value) {
					this.OnTappedTab(category);
				}
			}
		});

		PackedSprite tabImage = tabObj.transform.FindChild("TabImage").GetComponent<PackedSprite>();
		tabImage.PlayAnim(MenuParams.MenuCategoryLabel(category));

		//影
		if(m_spTabShadow == null) {
			m_spTabShadow = m_tabRoot.transform.FindChild("TabShadow").GetComponent<PackedSprite>();
		}
		m_spTabShadow.gameObject.SetActive(true);

		m_tabShadowSize = m_lastTabPos + tabImage.height;
		m_spTabShadow.SetSize(m_spTabShadow.width, m_tabShadowSize);

		m_lastTabPos += tabImage.height + tab_space;
		
		if(m_tabs == null) {
			m_tabs = new Dictionary<Menu.CATEGORY, UIPanelTab>();
		}
		// Dictionary.Add throws on a category that is already present, so ClearTabs must run
		// before the same tabs are added again.
		m_tabs.Add(category, tab);
	}
	
	/// <summary>
	/// m_tabShadowSize is not reset, so Update keeps the hidden shadow at its old height until the
	/// next AddTab.
	/// </summary>
	public void ClearTabs() {
		m_lastTabPos = 0f;
		this.transform.localPosition = new Vector3(NOTAB_POS, this.transform.localPosition.y, this.transform.localPosition.z);
		if(m_spTabShadow != null) {
			m_spTabShadow.gameObject.SetActive(false);
		}
		if(m_tabs == null) {
			return;
		}
		foreach(var item in m_tabs) {
			Destroy(item.Value.gameObject);
		}
		m_tabs.Clear();
	}

	public void ActivateTab(Menu.CATEGORY category) {
		if(m_tabs == null || !m_tabs.ContainsKey(category)) {
			return;
		}
		m_tabs[category].Value = true;
	}

	public void DeactivateAllTabs() {
		if(m_tabs == null) {
			return;
		}
		foreach(var item in m_tabs) {
			item.Value.Value = false;
		}
	}

	public void SetNotificationMark(Menu.CATEGORY category, bool flag) {
		if(m_tabs == null || !m_tabs.ContainsKey(category)) {
			return;
		}
		UIPanelTab tab = m_tabs[category];
		// The mark is created on first use and cached in the tab's Data, so later calls only
		// toggle its visibility.
		if(tab.Data == null) {
			tab.Data = CreateNotificationMark(tab.gameObject);
		}
		NotificationMark mark = tab.Data as NotificationMark;
		mark.SetVisible(flag);
	}

	public void SetTitle( Menu.CATEGORY category ){
		string label = MenuParams.MenuCategoryLabel(category);
		this.SetTitleByLabel(label);
	}
	
	public void SetTitleByLabel( string label ){
		if(m_spTitle == null) {
			m_spTitle = this.transform.FindChild("MenuTitle").GetComponent<PackedSprite>();
		}
		m_spTitle.PlayAnim(label);
	}

	// Use this for initialization
	void Awake () {
		m_lastTabPos = 0f;
	}
	
	// Use this for initialization
	void Start () {
		Transform tfClose = this.transform.FindChild("MenuCloseBtn");
		if(tfClose != null) {
			UIButton btnClose = tfClose.GetComponent<UIButton>();
			btnClose.SetInputDelegate((ref POINTER_INFO ptr) => {
				if(ptr.evt == btnClose.whenToInvoke) {
					this.OnTappedClose();
				}
			});
		}
	}

	// Update is called once per frame
	void Update () {
		if(m_spTabShadow != null) {
			// Mathf.Approximately tolerates float rounding, so SetSize runs only when the height
			// has actually drifted, not on every frame.
			if(!Mathf.Approximately(m_tabShadowSize, m_spTabShadow.height)) {
				m_spTabShadow.SetSize(m_spTabShadow.width, m_tabShadowSize);
			}
		}
	}
	
	private void Notify(Menu.CATEGORY category) {
		if(m_handler != null) {
			UI_EVENT ev = MenuParams.MenuCategoryUIEvent(category);
			// A category with no mapped event is logged but still sent to the handler as
			// UI_EVENT.EMPTY.
			if(ev == UI_EVENT.EMPTY) {
				DebugUtil.LogError("TabMenu: not found ui event -> " + category.ToString());
			}
			m_handler(this, ev, m_arg);
		}
	}
	
	private void OnTappedTab(Menu.CATEGORY category) {
		Sound.PlaySe("SE_SYS_TAB");
		Notify(category);
	}

	private void OnTappedClose() {
		Sound.PlaySe("SE_SYS_TOUCH");
		// The close sound plays even when no handler is set.
		if(m_handler == null) {
			return;
		}
		m_handler(this, UI_EVENT.TAP_CLOSE, m_arg);
	}

	// スクロールで使われているカメラが一つだけでは画像が全て奥にある状態だと
	// モーダルがかかった際に触れなくなるので、Open時に必要な処理を追加
	void OnEnable()
	{
		ScrollList.UpdateCamera();
	}

	private NotificationMark CreateNotificationMark(GameObject to) {
		GameObject obj = Instantiate(m_prefabNotificationMark, TAB_MARK_POS, Quaternion.identity) as GameObject;
		GameObjectUtil.Attatch(obj, to, true);
		NotificationMark mark = obj.GetComponentInChildren<NotificationMark>();
		// A new mark starts hidden, and the caller's SetVisible decides whether it shows.
		mark.SetVisible(false);
		return mark;
	}
}
