// Stand-in for EZ GUI's UIPanelBase: a panel of controls brought in and dismissed through
// transitions. A transition ends on the panel's next frame (at once when the panel is not
// active), then the panel's delegates are called, the temporary ones once.
using UnityEngine;

public abstract class UIPanelBase : MonoBehaviour
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	public EZTransitionList transitions = new EZTransitionList(new EZTransition[] {
		new EZTransition("Bring In Forward"),
		new EZTransition("Bring In Back"),
		new EZTransition("Dismiss Forward"),
		new EZTransition("Dismiss Back"),
	});

	public bool deactivateAllOnDismiss;

	protected TransitionCompleteDelegate tempTransCompleteDel;
	protected TransitionCompleteDelegate transCompleteDel;
	EZTransition m_pending;
	bool m_pendingDismiss;

	public bool IsTransitioning
	{
		get { return m_pending != null; }
	}

	public bool active
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		return transitions.list[(int)mode];
	}

	public virtual void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool dismiss = mode == UIPanelManager.SHOW_MODE.DismissForward || mode == UIPanelManager.SHOW_MODE.DismissBack;
		if (!dismiss) {
			gameObject.SetActive(true);
			// A panel that is deactivated whole on dismiss comes in with all its parts active
			// again (LowerPanel hides its undo/redo buttons once at Start, and the buttons it
			// does not use after each bring-in).
			if (deactivateAllOnDismiss) {
				foreach (Transform t in GetComponentsInChildren<Transform>(true)) {
					t.gameObject.SetActive(true);
				}
			}
		}
		m_pending = GetTransition(mode);
		m_pendingDismiss = dismiss;
		if (!gameObject.activeInHierarchy) {
			EndTransition();
		}
	}

	public void BringIn()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void BringInImmediate()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		EndTransition();
	}

	public void Dismiss()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	public void DismissImmediate()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		EndTransition();
	}

	public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		tempTransCompleteDel += del;
	}

	public void ClearTempTransitionDelegate()
	{
		tempTransCompleteDel = null;
	}

	protected virtual void Update()
	{
		if (m_pending != null) {
			EndTransition();
		}
	}

	void EndTransition()
	{
		EZTransition t = m_pending;
		if (t == null) {
			return;
		}
		m_pending = null;
		if (m_pendingDismiss && deactivateAllOnDismiss) {
			gameObject.SetActive(false);
		}
		if (transCompleteDel != null) {
			transCompleteDel(this, t);
		}
		TransitionCompleteDelegate temp = tempTransCompleteDel;
		tempTransCompleteDel = null;
		if (temp != null) {
			temp(this, t);
		}
	}
}
