/*
 * Shows a panel listing every idol's support points with their total, and keeps the list's scroll
 * position between openings. Show fetches or creates a bookmark stored in GameWork under this
 * menu's type, then ShowFunc activates the object, prepares the tab menu, reads the point array
 * from the restaurant's map and builds one item per idol. Hide writes the clamped scroll position
 * back to the bookmark, frees the list materials and created items, then raises CLOSE.
 * LoadIdolFaceIcon and UnloadFaceIcon manage a shared list of face-icon resource handles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuIdolSupportPointDetailView : ViewBase
{
	protected const int ITEM_HEIGHT = 70;
	protected const int ITEM_SPACE = 4;
	/// <summary>
	/// These values, 286 and 96, are the same numbers written directly in SetIdolList's position
	/// formula.
	/// </summary>
	protected const int LIST_TOP = 286;
	protected const int ITEM_INTERVAL = 96;

	[SerializeField]
	protected Object m_prefabDetailItem;
	protected TabMenu m_tabMenu;
	protected UIScrollList m_list;
	protected Bookmark m_bookmark;
	protected bool m_isSetup;
	protected List<int> m_loadHandles;
	/// <summary>
	/// Indexed by cid - 1, so it needs an entry for every idol's cid.
	/// </summary>
	protected int[] m_arnIdolSupportPoint;
	/// <summary>
	/// Items are parented to the tab menu rather than added to the scroll list, so Hide destroys
	/// them on its own.
	/// </summary>
	private List<GameObject> m_detailItems = new List<GameObject>();

	[SerializeField]
	protected UINumber m_totalPoint;

	public void Show()
	{
		// On the first show no bookmark exists, so a new one starts with list_pos 0, meaning the
		// top of the list.
		m_bookmark = GameWork.Bookmark(Menu.TYPE.IDOL_SUPPORT_POINT_DETAIL) as Bookmark;
		if (m_bookmark == null)
		{
			m_bookmark = new Bookmark();
			GameWork.SetBookmark(Menu.TYPE.IDOL_SUPPORT_POINT_DETAIL, m_bookmark);
		}
		ShowFunc();
	}

	protected void ShowFunc()
	{
		gameObject.SetActive(value: true);
		if (!m_isSetup)
		{
			SetupTabMenu(TabMenuHandler);
		}
		m_tabMenu.SetTitle(Menu.CATEGORY.IDOL_SUPPORT_POINT_DETAIL);
		m_arnIdolSupportPoint = RestaurantManager.Instance.IsoMap.IdolSupportPoint;
		SetMenu();
	}

	protected void TabMenuHandler(object sender, UI_EVENT ui_event, object arg)
	{
		NotifyUIEvent(ui_event);
	}

	public void Hide()
	{
		if (gameObject.activeInHierarchy)
		{
			if (m_list != null)
			{
				// Clamped to 0..1, so an overscroll of 1.2 is saved as 1 and restores cleanly.
				float num = Mathf.Clamp01(m_list.ScrollPosition);
				m_list.ScrollListTo(num);
				m_bookmark.list_pos = num;
				GameWork.SetBookmark(Menu.TYPE.IDOL_SUPPORT_POINT_DETAIL, m_bookmark);
				for (int i = 0; i < m_list.Count; i++)
				{
					UIListItemContainer uIListItemContainer = m_list.GetItem(i) as UIListItemContainer;
					SimpleSprite component = ((Component)((Component)uIListItemContainer).transform.FindChild("Info/IdolImage")).GetComponent<SimpleSprite>();
					// Each item's IdolImage material is destroyed and its reference cleared before
					// the list itself is cleared.
					if ((Object)((Component)component).renderer.sharedMaterial != (Object)null)
					{
						Object.Destroy((Object)((Component)component).renderer.sharedMaterial);
					}
					((Component)component).renderer.sharedMaterial = null;
				}
				m_list.ClearList(destroy: true);
			}
			foreach (GameObject detailItem in m_detailItems)
			{
				Object.Destroy(detailItem);
			}
			m_detailItems.Clear();
			gameObject.SetActive(value: false);
			NotifyUIEvent(UI_EVENT.CLOSE);
		}
	}

	protected void SetupTabMenu(UIHandler handler, object arg = null)
	{
		if ((Object)m_tabMenu == (Object)null)
		{
			GameObject gameObject = ((Component)base.transform.FindChild("TabMenu")).gameObject;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			m_tabMenu = gameObject.GetComponent<TabMenu>();
			m_tabMenu.SetTitle(Menu.CATEGORY.IDOL_SUPPORT_POINT_DETAIL);
			m_list = m_tabMenu.ScrollList;
		}
		m_tabMenu.ClearTabs();
		((Component)m_tabMenu).gameObject.transform.localPosition = Vector3.zero;
		m_tabMenu.SetHandler(handler, arg);
	}

	protected void SetMenu()
	{
		SetIdolList();
		m_list.ScrollListTo(m_bookmark.list_pos);
		m_tabMenu.HideButlerMessage();
	}

	protected void SetIdolList()
	{
		if (IdolWork.IdolInfos == null)
		{
			return;
		}
		// Sums the whole array, not only the idols listed below.
		m_totalPoint.Value = m_arnIdolSupportPoint.Sum();
		foreach (Idol.IdolInfo idolInfo in IdolWork.IdolInfos)
		{
			GameObject gameObject = CreateItem(idolInfo.cid, m_arnIdolSupportPoint[idolInfo.cid - 1]);
			Vector3 position = new Vector3(0f, 0f, -0.02f);
			// Items are stacked 96 units apart from 286 down, so cid 1 sits at y 286 and cid 3 at
			// 286 - 192 = 94.
			position.y = 286 - 96 * (idolInfo.cid - 1);
			GameObjectUtil.Attatch(gameObject, ((Component)m_tabMenu).gameObject, true);
			m_detailItems.Add(gameObject);
			gameObject.gameObject.transform.localPosition = position;
		}
		m_list.RepositionItems();
	}

	protected virtual GameObject CreateItem(int nCId, int nPoint)
	{
		GameObject gameObject = Object.Instantiate(m_prefabDetailItem, new Vector3(0f, 0f, -0.05f), Quaternion.identity) as GameObject;
		UINumber component = ((Component)gameObject.transform.FindChild("Point")).GetComponent<UINumber>();
		SupportPointGauge component2 = ((Component)gameObject.transform.FindChild("Gauge")).GetComponent<SupportPointGauge>();
		PackedSprite component3 = ((Component)gameObject.transform.FindChild("Base")).GetComponent<PackedSprite>();
		((AutoSpriteBase)component3).PlayAnim(nCId - 1);
		component.Value = nPoint;
		component2.SetPoint(nPoint);
		return gameObject;
	}

	protected IEnumerator LoadIdolFaceIcon()
	{
		if (m_loadHandles != null)
		{
			DebugUtil.LogError("MenuEventSelectIdolView: not yet unload texture.");
			UnloadFaceIcon();
		}
		// Icons load one at a time, yielding each frame until the current handle is done before
		// storing it.
		m_loadHandles = new List<int>(IdolWork.IdolInfos.Count());
		foreach (Idol.IdolInfo idol in IdolWork.IdolInfos)
		{
			int handle = ResourceMgr.Load(IdolWork.GetFaceIconPath(idol.cid), true);
			while (!ResourceMgr.IsDone(handle))
			{
				yield return (object)0;
			}
			m_loadHandles.Add(handle);
		}
	}

	protected void UnloadFaceIcon()
	{
		if (m_loadHandles != null)
		{
			foreach (int hIdol in m_loadHandles)
			{
				ResourceMgr.Unload(hIdol);
			}
			// Clearing the list lets the next LoadIdolFaceIcon run without logging the error.
			m_loadHandles = null;
		}
	}

	protected class Bookmark
	{
		public float list_pos;
	}
}
