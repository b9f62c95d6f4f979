/*
 * Shows the player level from RestaurantWork.Instance as an icon followed by the number, with the
 * pair centered and laid out again whenever the level changes.
 */
using UnityEngine;

public class GaugeLevel : MonoBehaviour
{
	private ushort m_level;

	private UINumber m_value;
	private PackedSprite m_spIcon;
	private Vector3 m_basePos;
	private readonly float m_numScale = 0.8f;

	// Use this for initialization
	void Start()
	{
		m_value = transform.FindChild("GaugeLevelNum").GetComponent<UINumber>();
		m_spIcon = transform.FindChild("GaugeLevelIcon").GetComponent<PackedSprite>();
		m_basePos = m_spIcon.transform.localPosition;
		m_value.transform.localScale = new Vector3(m_numScale, m_numScale, 1f);
		UpdateNum();
	}

	// Update is called once per frame
	void Update()
	{
		if (m_level != RestaurantWork.Instance.PlayerLevel)
		{
			UpdateNum();
		}
	}

	private void UpdateNum()
	{
		m_level = RestaurantWork.Instance.PlayerLevel;
		m_value.Value = m_level;

		// E.g. icon width 20 and a number width of 25 scaled to 20 give a total of 40, with the
		// icon at -20 and the number at 0.
		float iWidth = m_spIcon.width + m_value.Width * m_numScale;
		float iPosX = -0.5f * iWidth;
		m_spIcon.transform.localPosition = new Vector3(iPosX, m_basePos.y, m_basePos.z);
		iPosX += m_spIcon.width;
		m_value.transform.localPosition = new Vector3(iPosX, m_basePos.y, m_basePos.z);
	}

}
