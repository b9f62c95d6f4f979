/*
 * Helpers for building GameObject hierarchies. Attatch reparents a child and either resets or
 * keeps its local transform, then copies the parent's layer. Both Create overloads rely on
 * Attatch, and the prefab overload falls back to the plain one. The remaining methods hide an
 * object by scaling it to zero instead of deactivating it.
 */
using UnityEngine;

/// <summary>
/// GameObject の生成・親子付け・見た目だけの表示切替.
/// </summary>
public static class GameObjectUtil
{
	/// <summary>
	/// child を parent の子にする. keepLocal が false ならローカル座標・回転・スケールを初期値に戻す.
	/// true なら付け替え前のローカル値をそのまま親の下で使う.
	/// </summary>
	public static void Attatch(this GameObject child, GameObject parent, bool keepLocal = false)
	{
		// A null child is logged and ignored. A null parent is allowed and moves the child to the
		// scene root.
		if (child == null) {
			DebugUtil.LogError("GameObjectUtil.Attatch: child is null");
			return;
		}
		Transform t = child.transform;
		// Local values are read before reparenting, because setting Transform.parent keeps the
		// world pose and so changes the local values.
		Vector3 pos = t.localPosition;
		Quaternion rot = t.localRotation;
		Vector3 scale = t.localScale;
		t.parent = (parent != null) ? parent.transform : null;
		if (keepLocal) {
			t.localPosition = pos;
			t.localRotation = rot;
			t.localScale = scale;
		} else {
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		// Only the child's own layer is set. Its descendants keep their layers.
		if (parent != null) {
			child.layer = parent.layer;
		}
	}

	/// <summary>
	/// T を持つ GameObject を新しく作り parent の子にする.
	/// </summary>
	public static T Create<T>(GameObject parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		Attatch(go, parent);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// prefab を複製して parent の子にし, その T を返す (無ければ付ける).
	/// </summary>
	public static T Create<T>(GameObject parent, Object prefab) where T : Component
	{
		if (prefab == null) {
			return Create<T>(parent);
		}
		// If the prefab is not a GameObject, for example a component, the cast yields null and the
		// error path runs.
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go == null) {
			DebugUtil.LogError("GameObjectUtil.Create: prefab is not a GameObject");
			return null;
		}
		Attatch(go, parent);
		// The search covers descendants, so the returned component may sit on a child. A missing
		// component is added to the root.
		T comp = go.GetComponentInChildren<T>();
		if (comp == null) {
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	/// <summary>
	/// 非アクティブにせずスケールで隠す/戻す.
	/// </summary>
	public static void SetFakeVisible(GameObject go, bool visible)
	{
		if (visible) {
			// This restores a scale of one, not the scale the object had before it was hidden.
			ScaleOne(go);
		} else {
			ScaleZero(go);
		}
	}

	public static void ScaleZero(GameObject go)
	{
		if (go != null) {
			go.transform.localScale = Vector3.zero;
		}
	}

	public static void ScaleOne(GameObject go)
	{
		if (go != null) {
			go.transform.localScale = Vector3.one;
		}
	}
}
