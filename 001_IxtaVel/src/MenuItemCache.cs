/*
 * Per-key pool of inactive list item objects. Push deactivates an item, moves it under the root
 * and stacks it; Pop returns the most recently pushed item that still exists, reactivated, or null
 * when none is left. Clear destroys every pooled item for one key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニューのリスト項目の使い回し置き場。ScrollMenuHelper2が閉じるときに項目を預け、
/// 次に同じキーのリストを作るときに取り出す。預かった項目は非表示でrootの下に置く。
/// </summary>
public class MenuItemCache
{
	public enum KEY
	{
		LAYOUT,
		IDOL_GOODS,
		RECIPE_MINE,
		RECIPE_MINE_FAVORITE_TAB,
		RECIPE_OTHERS,
		QUEST_LIST_NORMAL,
		QUEST_LIST_CHALLENGE,
		ALBUM_LIST_EVENT,
	};

	private Transform m_root;
	private Dictionary<KEY, Stack<GameObject>> m_items = new Dictionary<KEY, Stack<GameObject>>();

	public MenuItemCache(Transform root)
	{
		m_root = root;
	}

	/// <summary>
	/// 預かっている項目を一つ取り出す。無ければnull。
	/// </summary>
	public GameObject Pop(KEY key)
	{
		Stack<GameObject> items;
		if (!m_items.TryGetValue(key, out items)) {
			return null;
		}
		while (items.Count > 0) {
			GameObject go = items.Pop();
			// 破棄されていたら飛ばす
			if (go != null) {
				go.SetActive(true);
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// 項目を預ける
	/// </summary>
	public void Push(KEY key, GameObject item)
	{
		if (item == null) {
			return;
		}
		Stack<GameObject> items;
		if (!m_items.TryGetValue(key, out items)) {
			items = new Stack<GameObject>();
			m_items.Add(key, items);
		}
		item.SetActive(false);
		// Moving the item under the root takes it out of the list it came from.
		item.transform.parent = m_root;
		items.Push(item);
	}

	/// <summary>
	/// 預かっている項目を全て破棄する（中身が変わったとき）
	/// </summary>
	public void Clear(KEY key)
	{
		Stack<GameObject> items;
		if (!m_items.TryGetValue(key, out items)) {
			return;
		}
		while (items.Count > 0) {
			GameObject go = items.Pop();
			if (go != null) {
				// The emptied stack stays in the dictionary and is reused by later pushes.
				Object.Destroy(go);
			}
		}
	}
}
