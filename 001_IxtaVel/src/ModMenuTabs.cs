/*
 * Builds a vertical column of tab buttons, one per menu category, inside a UIPanelManager, with a
 * shadow sprite stretched behind them. Init or AddTab creates each tab from a prefab and stacks it
 * below the previous one. Each tab is kept in a dictionary by category, so ActivateTab,
 * DeactivateAllTabs and SetNotificationMark can find it. Tapping an unselected tab plays a sound
 * and sends the UI event mapped from its category to the module's handler. ClearTabs destroys the
 * tabs and resets the stacking so tabs can be built again.
 */
using UnityEngine;


/// <summary>
/// モジュール：メニュー タブ
/// </summary>
public class ModMenuTabs : ModuleBase {
	public const float TAB_SPACE = 2f;

	public class Param {
		public Menu.CATEGORY	initial_tab;
		public Menu.CATEGORY[]	tabs;
		public float			space = TAB_SPACE;
	}

	[SerializeField]	private Object			m_prefabTab;
	[SerializeField]	private Object			m_prefabNotificationMark;

	readonly Vector3		TAB_MARK_POS = new Vector3(28f, 36f, -0.01f);

	private UIPanelManager							m_root;
	private PackedSprite							m_shadow;

	/// <summary>
	/// Offset from the top of the column to the top edge of the newest tab; it stays 0 until a
	/// second tab is added.
	/// </summary>
	private float									m_lastTabPos;
	private float									m_tabShadowSize;
	private System.Collections.Generic.Dictionary<Menu.CATEGORY, UIPanelTab>
													m_tabs;


	//=========================================================================
	//	シーケンス
	//=========================================================================
	void Awake() {
		m_root = GetComponentInChildren<UIPanelManager>();
		m_shadow = transform.FindChild("Root/Shadow").GetComponent<PackedSprite>();
		m_shadow.gameObject.active = false;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public override void Init(System.Object param) {
		Param parameter = param as Param;
		if (parameter.tabs == null) return;

		foreach (Menu.CATEGORY tab in parameter.tabs)
			AddTab(tab, tab == parameter.initial_tab, parameter.space);
	}

	/// <summary>
	/// タブ追加
	/// </summary>
	public void AddTab(Menu.CATEGORY category, bool selected, float tab_space = TAB_SPACE) {
		GameObject obj = Instantiate(m_prefabTab) as GameObject;

		PackedSprite image = obj.transform.FindChild("TabImage").GetComponent<PackedSprite>();
		// The first tab sits at offset 0, and each later one moves down by this tab's height plus
		// the gap. With heights of 40 and a gap of 2, tabs get offsets 0, 42 and 84, with centers
		// at y -20, -62 and -104.
		if (m_tabs != null && m_tabs.Count > 0)
			m_lastTabPos += image.height + tab_space;

		obj.transform.parent = m_root.gameObject.transform;
		obj.transform.localPosition = new Vector3(28.0f, -image.height * 0.5f - m_lastTabPos);
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;

		UIPanelTab tab = obj.GetComponent<UIPanelTab>();
		tab.name = category.ToString();
		tab.panelShowingAtStart = selected;
		tab.panelManager = m_root;
		tab.SetInputDelegate( (ref POINTER_INFO ptr) => {
			// Only a tab that is not already selected reports a tap, so tapping the current tab
			// sends no event.
			if (ptr.evt == tab.whenToInvoke && !tab.Value)
				OnTappedTab(category);
		});

		image.PlayAnim(MenuParams.MenuCategoryLabel(category));

		m_shadow.gameObject.SetActive(true);
		// The shadow spans from the top of the column to the bottom of the newest tab, 124 for the
		// three tabs above. Update reapplies this size whenever the sprite's height drifts from
		// it.
		m_tabShadowSize = m_lastTabPos + image.height;
		m_shadow.SetSize(m_shadow.width, m_tabShadowSize);

		if (m_tabs == null)
			m_tabs = new System.Collections.Generic.Dictionary<Menu.CATEGORY, UIPanelTab>();

		// Each category holds at most one tab; Dictionary.Add throws for a category already
		// present.
		m_tabs.Add(category, tab);
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void ClearTabs() {
		// Resets the stacking so the next AddTab starts at the top again; the shadow stays hidden
		// until a tab is added.
		m_lastTabPos = 0f;

		if (m_shadow != null) {
			m_shadow.gameObject.SetActive(false);
		}

		if (m_tabs == null)
			return;

		foreach (var tab in m_tabs) {
			Destroy(tab.Value.gameObject);
		}

		m_tabs.Clear();
	}

	/// <summary>
	/// 指定カテゴリのタブ有効化
	/// </summary>
	public void ActivateTab(Menu.CATEGORY category) {
		if (m_tabs == null || !m_tabs.ContainsKey(category))
			return;
		m_tabs[category].Value = true;
	}

	/// <summary>
	/// 全タブ無効化
	/// </summary>
	public void DeactivateAllTabs() {
		if (m_tabs == null)
			return;

		foreach(var tab in m_tabs) {
			tab.Value.Value = false;
		}
	}

	/// <summary>
	/// 新着フレーム表示のオン/オフ
	/// </summary>
	public void SetNotificationMark(Menu.CATEGORY category, bool flag) {
		if (m_tabs == null || !m_tabs.ContainsKey(category))
			return;

		UIPanelTab tab = m_tabs[category];
		// The mark is created on first use and kept in the tab's Data, so later calls only toggle
		// its visibility.
		if (tab.Data == null)
			tab.Data = CreateNotificationMark(tab.gameObject);

		NotificationMark mark = tab.Data as NotificationMark;
		mark.SetVisible(flag);
	}

	/// <summary>
	/// 新着チェックマーク生成
	/// </summary>
	private NotificationMark CreateNotificationMark(GameObject to) {
		GameObject instance = Instantiate(m_prefabNotificationMark, TAB_MARK_POS, Quaternion.identity) as GameObject;
		GameObjectUtil.Attatch(instance, to, true);

		NotificationMark mark = instance.GetComponentInChildren<NotificationMark>();
		mark.SetVisible(false);

		return mark;
	}

	void Update() {
		if (m_shadow != null && !Mathf.Approximately(m_tabShadowSize, m_shadow.height)) {
			m_shadow.SetSize(m_shadow.width, m_tabShadowSize);
		}
	}

	//=========================================================================
	//	通知
	//=========================================================================
	private void Notify(Menu.CATEGORY category) {
		if (m_handler != null) {
			UI_EVENT evt = MenuParams.MenuCategoryUIEvent(category);
			// A category with no mapped event is logged, yet UI_EVENT.NONE is still sent.
			if (evt == UI_EVENT.NONE) {
				DebugUtil.LogError("ModMenuTabs: not found ui event -> " + category.ToString());
			}
			NotifyUIEvent(evt);
		}
	}

	private void OnTappedTab(Menu.CATEGORY category) {
		Sound.PlaySe("SE_SYS_TAB", 0f);
		Notify(category);
	}
}
