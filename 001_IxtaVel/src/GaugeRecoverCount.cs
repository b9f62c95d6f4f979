/*
 * Shows the minutes and seconds until the next automatic action-point recovery, hidden while
 * action points are at their maximum.
 */
using UnityEngine;

public class GaugeRecoverCount : MonoBehaviour {
	private uint m_prevCount = 0;
	private UINumber m_min;
	private UINumber m_sec;
	private PackedSprite m_remain;
	private bool m_visible;
	
	// Use this for initialization
	void Start () {
		m_min = transform.FindChild("Min").GetComponent<UINumber>();
		m_sec = transform.FindChild("Sec").GetComponent<UINumber>();
		m_remain = transform.FindChild("Remaining").GetComponent<PackedSprite>();
		// Starts true so the first SetVisible(false) actually turns the renderers off.
		m_visible = true;
	}
	
	// Update is called once per frame
	void Update () {
		SetVisible(UserData.GetAP() < UserData.GetMaxAP());

		if(!m_visible)
			return;

		uint count = 0;
		// The comparison comes first so the unsigned subtraction cannot wrap; once the time has
		// passed, the count shows 0.
		if(UserData.GetNextAutoRecoveryTime() > TimeUtil.GetNowTime())
		{
			count = UserData.GetNextAutoRecoveryTime() - TimeUtil.GetNowTime();
		}
		if(m_prevCount != count)
		{
			m_prevCount = count;
			// E.g. 125 s gives 2 min and 5 s.
			uint min = count/60;
			uint sec = count - 60 * min;
			m_min.SetUnsignedValue(min);
			m_sec.SetUnsignedValue(sec);
			// Puts the remaining label to the left of the minutes by the minutes' scaled width.
			m_remain.transform.localPosition = new Vector3(m_min.transform.localPosition.x - m_min.Width * m_min.transform.localScale.x,
			                                               m_min.transform.localPosition.y,
			                                               m_min.transform.localPosition.z);
		}
	}

	private void SetVisible(bool visible)
	{
		if(m_visible == visible)
			return;
		m_visible = visible;
		// Only renderers are disabled, so the object stays active and Update keeps checking.
		MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer r in renderers)
		{
			r.enabled = visible;
		}
	}
}
