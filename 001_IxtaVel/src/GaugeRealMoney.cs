using UnityEngine;

public class GaugeRealMoney : MonoBehaviour
{
	private UINumber m_number;

	private uint m_prevJewel;
	
	// Use this for initialization
	void Start ()
	{
		m_number = GetComponent<UINumber>();
		m_prevJewel = UserData.GetJewel(0);
		m_number.SetUnsignedValue(UserData.GetJewel(0));
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Updates the display only when GetJewel(0) changes.
		if(m_prevJewel != UserData.GetJewel(0))
		{
			m_prevJewel = UserData.GetJewel(0);
			m_number.SetUnsignedValue(UserData.GetJewel(0));
		}
	}
}
