// Stand-in for EZ GUI's UIScrollList: a scrolling list of items. It keeps its items in order
// under its "Mover" child, lays them out one after the other with itemSpacing, and keeps the
// scroll position (0..1); nothing is drawn or clipped.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
	public enum ORIENTATION
	{
		HORIZONTAL,
		VERTICAL
	}

	public enum ALIGNMENT
	{
		LEFT_TOP,
		CENTER,
		RIGHT_BOTTOM
	}

	public delegate void ScrollingDelegate();

	public ORIENTATION orientation = ORIENTATION.VERTICAL;
	public ALIGNMENT alignment = ALIGNMENT.CENTER;
	public Vector2 viewableArea;
	public float itemSpacing;
	public UIScrollBar slider;

	List<IUIListObject> m_items = new List<IUIListObject>();
	float m_scrollPos;
	float m_contentExtents;
	object m_data;
	bool m_enabled = true;
	GameObject m_mover;
	ScrollingDelegate m_scrollingDel;

	public object Data
	{
		get { return m_data; }
		set { m_data = value; }
	}

	public bool controlIsEnabled
	{
		get { return m_enabled; }
		set { m_enabled = value; }
	}

	public int Count
	{
		get { return m_items.Count; }
	}

	/// <summary>Length of the laid-out items along the list.</summary>
	public float ContentExtents
	{
		get { return m_contentExtents; }
	}

	public float ScrollPosition
	{
		get { return m_scrollPos; }
		set { ScrollListTo(value); }
	}

	GameObject Mover
	{
		get
		{
			if (m_mover == null) {
				Transform t = transform.FindChild("Mover");
				if (t != null) {
					m_mover = t.gameObject;
				} else {
					m_mover = new GameObject("Mover");
					m_mover.transform.parent = transform;
					m_mover.transform.localPosition = Vector3.zero;
					m_mover.transform.localRotation = Quaternion.identity;
					m_mover.transform.localScale = Vector3.one;
				}
			}
			return m_mover;
		}
	}

	public void SetScrollingDelegate(ScrollingDelegate del)
	{
		m_scrollingDel = del;
	}

	public void ScrollListTo(float pos)
	{
		m_scrollPos = Mathf.Clamp01(pos);
		if (m_scrollingDel != null) {
			m_scrollingDel();
		}
	}

	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= m_items.Count) {
			return null;
		}
		return m_items[index];
	}

	public void AddItem(GameObject itemGO)
	{
		if (itemGO == null) {
			return;
		}
		IUIListObject item = null;
		foreach (MonoBehaviour mb in itemGO.GetComponents<MonoBehaviour>()) {
			item = mb as IUIListObject;
			if (item != null) {
				break;
			}
		}
		if (item == null) {
			// A blank placeholder item: it becomes a container, as a list item prefab is.
			item = itemGO.AddComponent<UIListItemContainer>();
		}
		AddItem(item);
	}

	public void AddItem(IUIListObject item)
	{
		if (item == null) {
			return;
		}
		Transform t = item.transform;
		t.parent = Mover.transform;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		m_items.Add(item);
		PositionItems();
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in m_items) {
			if (item == null || item.gameObject == null) {
				continue;
			}
			if (destroy) {
				Destroy(item.gameObject);
			} else {
				item.transform.parent = null;
			}
		}
		m_items.Clear();
		m_contentExtents = 0f;
		m_scrollPos = 0f;
	}

	/// <summary>Lays the items out one after the other, itemSpacing apart.</summary>
	public void PositionItems()
	{
		float pos = 0f;
		for (int i = 0; i < m_items.Count; ++i) {
			Transform t = m_items[i].transform;
			if (orientation == ORIENTATION.VERTICAL) {
				t.localPosition = new Vector3(t.localPosition.x, -pos, t.localPosition.z);
			} else {
				t.localPosition = new Vector3(pos, t.localPosition.y, t.localPosition.z);
			}
			pos += itemSpacing;
		}
		m_contentExtents = m_items.Count > 0 ? pos - itemSpacing : 0f;
	}

	public void RepositionItems()
	{
		PositionItems();
	}

	public void UpdateCamera()
	{
	}

	public void OnInput(ref POINTER_INFO ptr)
	{
	}
}
