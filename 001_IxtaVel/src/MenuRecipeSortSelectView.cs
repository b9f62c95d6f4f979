/*
 * Shows a sort-type picker for the recipe menu. Show builds a tab menu once, with a caption text
 * box, a scroll list and a scroll bar, then lays out one button for each SORT_TYPE value below
 * NUM, from top to bottom. Tapping a button stores its type in SelectedSortType and raises
 * TAP_RECIPE_SORT_TYPE. Tab menu events pass straight to NotifyUIEvent, and Hide clears the list
 * and deactivates the view with a CLOSE event.
 */
using UnityEngine;
using System;

public class MenuRecipeSortSelectView : ViewBase
{
	protected const int			ITEM_HEIGHT = 70;
	protected const int			ITEM_SPACE = 4;

	public enum SORT_TYPE
	{
		COST,
		NEW,
		GOURMET,
		RARELITY,
		RICH,
		LEVEL,
		DEFAULT,
		/// <summary>
		/// Count of sort types: SetList makes one button for each value below it, so a new type
		/// goes before NUM and needs a case in GetSortItemName.
		/// </summary>
		NUM,
	};

	[SerializeField]
	protected UnityEngine.Object	m_prefabSortItem;
	[SerializeField]
	protected UnityEngine.Object	m_prefabTabMenu;
	[SerializeField]
	protected UnityEngine.Object    m_prefabTextBox;
	[SerializeField]
	protected Vector3	m_posTextBox;
	[SerializeField]
	protected float		m_listHeight;
	[SerializeField]
	protected float		m_listPos;
	[SerializeField]
	protected float		m_barHeight;
	[SerializeField]
	protected float		m_barPos;

	protected TabMenu		m_tabMenu = null;
	protected UIScrollList	m_list = null;
	private GameObject[]	m_sortItems = null;

	/// <summary>
	/// Set by OnSelected before the event is raised, so listeners read the tapped type.
	/// </summary>
	public SORT_TYPE SelectedSortType { get; private set; }

	public void Show ()
	{
		// The handler must be set before SetList, and the buttons are rebuilt on every Show.
		SetupTabMenu(this.TabMenuHandler, null);

		SetList();

		this.m_tabMenu.HideButlerMessage();
	}
	
	protected void TabMenuHandler(object sender, UI_EVENT ui_event, object arg)
	{
		NotifyUIEvent(ui_event);
	}

	// 破棄してはならない
	public void Hide()
	{
		// 表示中でないと反応して欲しくない
		if (! gameObject.activeInHierarchy) {
			return;
		}

		if (this.m_tabMenu != null) {
			// Only the scroll list is cleared; the sort buttons are attached to the tab menu
			// itself and stay until SetList replaces them.
			this.m_tabMenu.ScrollList.ClearList(true);
		}

		// 非表示にする
		gameObject.SetActive(false);

		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	protected void SetupTabMenu(UIHandler handler, object arg)
	{
		// The tab menu, caption, list and bar are built only on the first call; later calls reuse
		// them and only clear the tabs, reset the position and replace the handler.
		if (this.m_tabMenu == null) {
			// TabMenuを作って貼り付け
			GameObject menu = Instantiate(this.m_prefabTabMenu) as GameObject;
			menu.transform.parent = this.transform;
			menu.transform.localPosition = Vector3.zero;
			menu.transform.localRotation = Quaternion.identity;
			menu.transform.localScale = Vector3.one;

			this.m_tabMenu = menu.GetComponent<TabMenu>();
			this.m_tabMenu.SetTitle (Menu.CATEGORY.NORMAL);

			// テキストボックスを作って貼り付け
			GameObject textObj = Instantiate(this.m_prefabTextBox) as GameObject;
			textObj.transform.parent = this.m_tabMenu.transform;
			textObj.transform.localPosition = this.m_posTextBox;
			textObj.transform.localRotation = Quaternion.identity;
			textObj.transform.localScale = Vector3.one;

			SpriteText text = textObj.GetComponentInChildren<SpriteText>();
			text.Text = TextResource.GetText(TextResource.MENU_SORT);

			// ListBoxもつくる
			this.m_tabMenu.SetScrollList(this.m_listHeight, this.m_listPos);

			// メーターつくる
			this.m_tabMenu.SetScrollBar(this.m_barHeight, this.m_barPos);
		}
		this.m_tabMenu.ClearTabs();
		this.m_tabMenu.gameObject.transform.localPosition = Vector3.zero;
		this.m_tabMenu.SetHandler(handler, arg);
	}

	protected void SetList()
	{
		this.m_list = this.m_tabMenu.ScrollList;
		// The list is hidden because the sort buttons are placed on the tab menu directly and not
		// in the list.
		this.m_list.gameObject.SetActive(false);

		// Buttons from an earlier Show are destroyed, so repeated calls do not stack duplicates.
		if (this.m_sortItems != null) {
			foreach (GameObject old in this.m_sortItems) {
				if (old != null) {
					Destroy(old);
				}
			}
		}
		this.m_sortItems = new GameObject[(int)SORT_TYPE.NUM];

		for (int i = 0; i < (int)SORT_TYPE.NUM; ++i) {
			Vector3 pos = new Vector3(0, 0, -0.02f);
			// Rows run downward from 35 below the list's top, 74 apart; with m_listPos 0 and
			// m_listHeight 400, row 2 sits at 200 - 140 - 8 - 35 = 17.
			pos.y = this.m_listPos + this.m_listHeight / 2f - (MenuRecipeSortSelectView.ITEM_HEIGHT * i) - (ITEM_SPACE * i) - 35;
			GameObject item = CreateItem (pos, (SORT_TYPE)i);
			GameObjectUtil.Attatch(item, this.m_tabMenu.gameObject);
			this.m_sortItems[i] = item;
		}
	}

	protected GameObject CreateItem(Vector3 pos, SORT_TYPE eType)
	{
		GameObject item = Instantiate(this.m_prefabSortItem, pos, Quaternion.identity) as GameObject;
		
		SpriteText nameSprite = item.transform.FindChild("Name").GetComponent<SpriteText>();
		nameSprite.Text = GetSortItemName(eType);
		
		UIButton sortButton = item.transform.FindChild("Base").GetComponent<UIButton>();
		sortButton.SetInputDelegate(
				(ref POINTER_INFO ptr) => {
					if (ptr.evt == sortButton.whenToInvoke) {
						// The lambda captures eType, so each button reports its own sort type.
						this.OnSelected(eType);
					}
				}
		);

		return item;
	}

	protected string GetSortItemName(SORT_TYPE eType)
	{
		switch (eType)
		{
			case SORT_TYPE.DEFAULT:
				return TextResource.GetText(TextResource.MENU_SORT_DEFAULT);
			case SORT_TYPE.COST:
				return TextResource.GetText(TextResource.MENU_SORT_COST);
			case SORT_TYPE.NEW:
				return TextResource.GetText(TextResource.MENU_SORT_NEW);
			case SORT_TYPE.GOURMET:
				return TextResource.GetText(TextResource.MENU_SORT_GOURMET);
			case SORT_TYPE.RARELITY:
				return TextResource.GetText(TextResource.MENU_SORT_RARELITY);
			case SORT_TYPE.LEVEL:
				return TextResource.GetText(TextResource.MENU_SORT_LEVEL);
			case SORT_TYPE.RICH:
				return TextResource.GetText(TextResource.MENU_SORT_RICH);
			default:
				// Reached by NUM or any value without a case; it logs an error and the button
				// shows an empty label.
				DebugUtil.LogError("Undifined Sort Type");
				return string.Empty;
		}
	}

	protected void OnSelected(SORT_TYPE eType)
	{
		this.SelectedSortType = eType;
		NotifyUIEvent(UI_EVENT.TAP_RECIPE_SORT_TYPE);

		Sound.PlaySe ("SE_SYS_TOUCH");
	}

}
