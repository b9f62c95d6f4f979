// Stand-in for EZ GUI's UIListItemContainer: a list item made of several child controls. A pointer
// on the row lands on the row's control (its button, on the row or under it).
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	object m_data;
	bool m_enabled = true;
	bool m_hidden;
	List<GameObject> m_children = new List<GameObject>();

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

	public void AddChild(GameObject go)
	{
		if (go == null || m_children.Contains(go)) {
			return;
		}
		m_children.Add(go);
	}

	/// <summary>Takes up the controls found under the container.</summary>
	public void ScanChildren()
	{
		foreach (Transform t in transform) {
			AddChild(t.gameObject);
		}
	}

	public void FindOuterEdges()
	{
	}

	public void Hide(bool tf)
	{
		m_hidden = tf;
	}

	public bool IsHidden()
	{
		return m_hidden;
	}

	public void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_enabled || m_hidden) {
			return;
		}
		foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>()) {
			IUIObject control = mb as IUIObject;
			if (control != null && !(control is UIListItemContainer)) {
				control.OnInput(ref ptr);
				return;
			}
		}
	}
}
