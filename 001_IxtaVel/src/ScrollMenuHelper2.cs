/*
 * Fills a UIScrollList a few items per frame from queued requests. It reuses item objects parked
 * in the MenuItemCache, and instantiates the prefab only when none is parked. Callers set the
 * handlers, queue requests with DelayAddItem and call Update every frame. Each Update builds up to
 * CREATE_NUM items, passes each one to the create handler to fill, and repositions and scrolls to
 * the starting position once the queue is empty. Update also keeps a window of m_allocNum items
 * near the scroll position marked as allocated through the alloc and release handlers. Dispose
 * releases that window and parks or destroys every item.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ScrollMenuHelperのプレハブ版：項目はプレハブから作るか、MenuItemCacheに預けてあったものを
/// 使い回し、CreateItemHandlerで中身を設定する。Disposeで項目をMenuItemCacheに預け直す。
/// </summary>
public class ScrollMenuHelper2
{
	public delegate void ItemHandler(IUIListObject item);
	public delegate IUIListObject CreateItemHandler(object param, IUIListObject item);

	private const int CREATE_NUM = 8;	// 1フレームに作る項目数

	/// <summary>
	/// One queued DelayAddItem call; Update passes only param on to the create handler.
	/// </summary>
	private class Request
	{
		public object param;
		public float width;
		public float height;
	}

	private Object m_prefab;
	/// <summary>
	/// Cache key under which item objects are popped in NewItem and pushed back in Release.
	/// </summary>
	private MenuItemCache.KEY m_key;
	private UIScrollList m_list;
	/// <summary>
	/// Scroll position applied once after the queue empties; LastPos reports it until then.
	/// </summary>
	private float m_initPos;
	private int m_allocNum;		// 同時に画像を確保する項目数
	private float m_itemWidth;
	private float m_itemHeight;

	private ItemHandler m_alloc;
	private ItemHandler m_release;
	private CreateItemHandler m_create;

	/// <summary>
	/// Requests not yet built, drained in order, at most CREATE_NUM per Update.
	/// </summary>
	private Queue<Request> m_pending = new Queue<Request>();
	/// <summary>
	/// Items added to the list, in list order; UpdateAlloc indexes this list to find the allocated
	/// window.
	/// </summary>
	private List<IUIListObject> m_items = new List<IUIListObject>();
	/// <summary>
	/// Items the alloc handler has been called for and the release handler not yet, so neither
	/// handler runs twice in a row for the same item.
	/// </summary>
	private HashSet<IUIListObject> m_allocated = new HashSet<IUIListObject>();
	/// <summary>
	/// Set once the first reposition and scroll have run; DelayAddItem clears it, so the list
	/// scrolls back to m_initPos after new items are built.
	/// </summary>
	private bool m_scrolled;
	private bool m_disposed;

	public ScrollMenuHelper2(Object prefab, MenuItemCache.KEY key, UIScrollList list, float pos, int alloc_num, float item_w, float item_h)
	{
		m_prefab = prefab;
		m_key = key;
		m_list = list;
		m_initPos = pos;
		// The allocated window always holds at least one item, even for zero or negative
		// alloc_num.
		m_allocNum = Mathf.Max(1, alloc_num);
		m_itemWidth = item_w;
		m_itemHeight = item_h;
	}

	/// <summary>
	/// Looks the manager up by object name on every access. It is null when there is no MenuManager
	/// object or component, and Release then destroys items instead of parking them.
	/// </summary>
	private static MenuItemCache Cache
	{
		get
		{
			GameObject go = GameObject.Find("MenuManager");
			if (go == null) {
				return null;
			}
			MenuManager mgr = go.GetComponent<MenuManager>();
			return mgr != null ? mgr.ItemChache : null;
		}
	}

	/// <summary>
	/// 全項目を作り終えて初期位置に移ったか
	/// </summary>
	public bool IsReady
	{
		get { return m_scrolled && m_pending.Count == 0; }
	}

	public void SetAllocHandler(ItemHandler handler)
	{
		m_alloc = handler;
	}

	public void SetReleaseHandler(ItemHandler handler)
	{
		m_release = handler;
	}

	public void SetDelayCreateItem(CreateItemHandler handler)
	{
		m_create = handler;
	}

	/// <summary>
	/// 項目を作る引数と項目の大きさを積む（次のUpdateから作られる）
	/// </summary>
	public void DelayAddItem(object param, float width, float height)
	{
		Request req = new Request();
		req.param = param;
		req.width = width;
		req.height = height;
		m_pending.Enqueue(req);
		m_scrolled = false;
	}

	/// <summary>
	/// Until the first scroll has run, the list is not yet at its intended position, so the
	/// starting position is reported instead.
	/// </summary>
	public float LastPos()
	{
		if (!m_scrolled || m_list == null) {
			return m_initPos;
		}
		return m_list.ScrollPosition;
	}

	public void RepositionItems()
	{
		if (m_list != null) {
			m_list.RepositionItems();
		}
	}

	public void Update()
	{
		if (m_disposed || m_list == null) {
			return;
		}
		int n = 0;
		// Counts every request taken, including ones that produce no item, so one frame never
		// handles more than CREATE_NUM requests; 20 queued requests take three frames (8, 8, 4).
		while (m_pending.Count > 0 && n < CREATE_NUM) {
			Request req = m_pending.Dequeue();
			IUIListObject item = NewItem();
			// Without a create handler the bare cached or prefab item is added unfilled; when
			// NewItem returns null the request is dropped.
			if (item != null && m_create != null) {
				IUIListObject filled = m_create(req.param, item);
				if (filled == null) {
					// 使わなかった項目は預け直す
					Release(item);
					item = null;
				} else {
					item = filled;
				}
			}
			if (item != null) {
				m_list.AddItem(item);
				m_items.Add(item);
			}
			++n;
		}
		// True only on the frame the queue first becomes empty, so layout and scrolling happen
		// once, after all queued items exist.
		if (m_pending.Count == 0 && !m_scrolled) {
			m_list.RepositionItems();
			m_list.ScrollListTo(m_initPos);
			m_scrolled = true;
		}
		// Runs every frame, including frames where items are still being built.
		UpdateAlloc();
	}

	/// <summary>
	/// 預けてある項目を取り出すか、プレハブから作る
	/// </summary>
	private IUIListObject NewItem()
	{
		MenuItemCache cache = Cache;
		// A parked object for m_key is preferred; the prefab is instantiated only when there is no
		// cache or it holds nothing for the key.
		GameObject go = (cache != null) ? cache.Pop(m_key) : null;
		if (go == null) {
			if (m_prefab == null) {
				return null;
			}
			go = Object.Instantiate(m_prefab) as GameObject;
			if (go == null) {
				return null;
			}
		}
		// The first MonoBehaviour that implements IUIListObject is used; a UIListItemContainer is
		// added only when the object has none.
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
			IUIListObject obj = mb as IUIListObject;
			if (obj != null) {
				return obj;
			}
		}
		return go.AddComponent<UIListItemContainer>();
	}

	private void Release(IUIListObject item)
	{
		MenuItemCache cache = Cache;
		if (cache != null) {
			cache.Push(m_key, item.gameObject);
		} else {
			Object.Destroy(item.gameObject);
		}
	}

	private void UpdateAlloc()
	{
		// Example: with 20 items, m_allocNum 5 and a scroll position of 0.4, start is round(0.4 ×
		// 15) = 6, so items 6 to 10 are allocated and every other allocated item is released. The
		// clamp keeps start between 0 and count − 1.
		int count = m_items.Count;
		int start = Mathf.Clamp(Mathf.RoundToInt(m_list.ScrollPosition * Mathf.Max(0, count - m_allocNum)), 0, Mathf.Max(0, count - 1));
		for (int i = 0; i < count; ++i) {
			IUIListObject item = m_items[i];
			bool inside = i >= start && i < start + m_allocNum;
			if (inside && !m_allocated.Contains(item)) {
				m_allocated.Add(item);
				if (m_alloc != null) {
					m_alloc(item);
				}
			} else if (!inside && m_allocated.Contains(item)) {
				m_allocated.Remove(item);
				if (m_release != null) {
					m_release(item);
				}
			}
		}
	}

	/// <summary>
	/// 確保中の項目を解放し、項目をリストから外してMenuItemCacheに預ける
	/// </summary>
	public void Dispose()
	{
		// The release handler runs for allocated items before the list is cleared and the objects
		// are parked.
		foreach (IUIListObject item in m_items) {
			if (m_allocated.Contains(item) && m_release != null) {
				m_release(item);
			}
		}
		m_allocated.Clear();
		if (m_list != null) {
			m_list.ClearList(false);
		}
		// Null or destroyed items are skipped; the rest are parked under m_key, or destroyed when
		// there is no cache.
		foreach (IUIListObject item in m_items) {
			if (item != null && item.gameObject != null) {
				Release(item);
			}
		}
		m_items.Clear();
		m_pending.Clear();
		// From here on Update returns at once.
		m_disposed = true;
	}
}
