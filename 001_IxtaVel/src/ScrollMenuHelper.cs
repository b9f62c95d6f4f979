/*
 * Builds a scroll list's items a few per frame from queued parameters. Only a window of items near
 * the scroll position is kept allocated, and the alloc and release handlers are called as items
 * enter or leave it. The owner must call Update every frame and Dispose when done. The create
 * handler must be set before Update dequeues parameters, or those parameters are dropped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スクロールリストの項目を数フレームに分けて作り、見えている辺りの項目だけ画像を確保する。
/// 項目はDelayAddItemで積んだ順にCreateItemHandlerで作られ、全部作り終わると
/// 最初に渡したスクロール位置へ移ってIsReadyになる。
/// </summary>
public class ScrollMenuHelper
{
	public delegate void ItemHandler(IUIListObject item);
	public delegate IUIListObject CreateItemHandler(object param);

	private const int DEFAULT_ALLOC_NUM = 3;
	private const int DEFAULT_CREATE_NUM = 8;

	private UIScrollList m_list;
	private float m_initPos;
	private int m_allocNum;		// 同時に画像を確保する項目数
	private int m_createNum;	// 1フレームに作る項目数

	private ItemHandler m_alloc;
	private ItemHandler m_release;
	private CreateItemHandler m_create;

	private Queue<object> m_pending = new Queue<object>();
	private List<IUIListObject> m_items = new List<IUIListObject>();
	private HashSet<IUIListObject> m_allocated = new HashSet<IUIListObject>();
	private bool m_scrolled;
	private bool m_disposed;

	public ScrollMenuHelper(UIScrollList list, float pos) : this(list, pos, DEFAULT_ALLOC_NUM, DEFAULT_CREATE_NUM)
	{
	}

	public ScrollMenuHelper(UIScrollList list, float pos, int alloc_num, int create_num)
	{
		m_list = list;
		m_initPos = pos;
		// Counts below 1 are raised to 1.
		m_allocNum = Mathf.Max(1, alloc_num);
		m_createNum = Mathf.Max(1, create_num);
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
	/// 項目を作る引数を積む（次のUpdateから作られる）
	/// </summary>
	public void DelayAddItem(object param)
	{
		m_pending.Enqueue(param);
		// Adding later clears m_scrolled, so the list jumps back to the initial position once the
		// new items are built.
		m_scrolled = false;
	}

	/// <summary>
	/// 現在のスクロール位置（作り終える前は初期位置）
	/// </summary>
	public float LastPos()
	{
		if (!m_scrolled || m_list == null) {
			return m_initPos;
		}
		return m_list.ScrollPosition;
	}

	/// <summary>
	/// 毎フレーム呼ぶ：項目を作り、画像の確保/解放をする
	/// </summary>
	public void Update()
	{
		if (m_disposed || m_list == null) {
			return;
		}
		int n = 0;
		while (m_pending.Count > 0 && n < m_createNum) {
			object param = m_pending.Dequeue();
			// A null item is dropped but still counts toward this frame's limit.
			IUIListObject item = (m_create != null) ? m_create(param) : null;
			if (item != null) {
				m_list.AddItem(item);
				m_items.Add(item);
			}
			++n;
		}
		if (m_pending.Count == 0 && !m_scrolled) {
			m_list.ScrollListTo(m_initPos);
			m_scrolled = true;
		}
		UpdateAlloc();
	}

	/// <summary>
	/// スクロール位置の周りm_allocNum個を確保し、外れたものを解放する
	/// </summary>
	private void UpdateAlloc()
	{
		int count = m_items.Count;
		// ScrollPosition picks the window's first index. Example: 10 items, m_allocNum 3 and
		// position 0.6 give round(0.6 × 7) = 4, so items 4 to 6 are allocated; with fewer items
		// than m_allocNum, start is 0 and all are allocated.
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
	/// 確保中の項目を全て解放し、以後は何もしない
	/// </summary>
	public void Dispose()
	{
		// Items stay in the UIScrollList; only their allocations are released.
		foreach (IUIListObject item in m_items) {
			if (m_allocated.Contains(item) && m_release != null) {
				m_release(item);
			}
		}
		m_allocated.Clear();
		m_items.Clear();
		m_pending.Clear();
		m_disposed = true;
	}
}
