using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面へのタッチ（マウス）を読み、UIに当たらなかった入力として登録先へ配る。
/// ロック中（Lockの回数だけUnlockされるまで）は配らない。
/// </summary>
public class InputManager : MonoBehaviour
{
	public delegate void Listener(POINTER_INFO ptr);

	private List<Listener> m_listeners = new List<Listener>();
	private int m_lockCount;
	private bool m_pressed;
	private bool m_dragged;
	private Vector3 m_pressPos;
	private UIManager m_uiManager;

	private UIManager UIMgr
	{
		get
		{
			if (m_uiManager == null) {
				GameObject go = GameObject.Find("UIManager");
				if (go != null) {
					m_uiManager = go.GetComponent<UIManager>();
				}
			}
			return m_uiManager;
		}
	}

	public void AddListener(Listener listener)
	{
		if (!m_listeners.Contains(listener)) {
			m_listeners.Add(listener);
		}
	}

	public void RemoveListener(Listener listener)
	{
		m_listeners.Remove(listener);
	}

	public void Lock()
	{
		++m_lockCount;
	}

	public void Unlock()
	{
		if (m_lockCount > 0) {
			--m_lockCount;
		}
	}

	public bool IsLocked()
	{
		return m_lockCount > 0;
	}

	/// <summary>
	/// 直前の入力がUI（EZ GUIのコントロール）に当たったか
	/// </summary>
	public bool DidAnyPointerHitUI()
	{
		return UIMgr != null && UIMgr.DidAnyPointerHitUI();
	}

	void Update()
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.type = POINTER_INFO.POINTER_TYPE.MOUSE;
		ptr.devicePos = Input.mousePosition;

		if (Input.GetMouseButtonDown(0)) {
			m_pressed = true;
			m_dragged = false;
			m_pressPos = ptr.devicePos;
			ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		} else if (m_pressed && Input.GetMouseButtonUp(0)) {
			m_pressed = false;
			ptr.isTap = !m_dragged;
			ptr.evt = m_dragged ? POINTER_INFO.INPUT_EVENT.RELEASE : POINTER_INFO.INPUT_EVENT.TAP;
		} else if (m_pressed && Input.GetMouseButton(0)) {
			float threshold = (UIMgr != null) ? UIMgr.dragThreshold : 8f;
			if (!m_dragged && (ptr.devicePos - m_pressPos).magnitude <= threshold) {
				ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
			} else {
				m_dragged = true;
				ptr.evt = POINTER_INFO.INPUT_EVENT.DRAG;
			}
		} else {
			return;
		}
		ptr.isTap = ptr.isTap || !m_dragged;

		if (IsLocked()) {
			return;
		}
		foreach (Listener listener in m_listeners.ToArray()) {
			listener(ptr);
		}
	}
}
