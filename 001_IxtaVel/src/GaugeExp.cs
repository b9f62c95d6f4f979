/*
 * Clips a meter sprite so its filled height shows experience toward the next level, redrawn only
 * when the value read from RestaurantWork.Instance changes.
 */
using UnityEngine;

public class GaugeExp : MonoBehaviour
{
	private uint m_exp;

	private PackedSprite m_spMeter;
	private float m_baseHeight;
	private float m_baseWidth;

	// Use this for initialization
	void Start()
	{
		m_spMeter = GetComponent<PackedSprite>();
		m_baseWidth = m_spMeter.width;
		m_baseHeight = m_spMeter.height;

		// Start reads RestaurantWork.Instance without the null check that Update has, so it must
		// exist by then.
		UpdateMeter();
	}

	// Update is called once per frame
	void Update()
	{
		if (RestaurantWork.Instance == null)
		{
			return;
		}
		if (m_exp != RestaurantWork.Instance.ExperiencePoint)
		{
			UpdateMeter();
		}
	}

	private void UpdateMeter()
	{
		m_exp = RestaurantWork.Instance.ExperiencePoint;
		uint maxExp = RestaurantWork.Instance.NextExperiencePoint;

		float rate = 0;
		// A next-level value of 0 leaves rate 0 and the meter full; otherwise, e.g. 25 of 100
		// gives rate 0.75 and shows the bottom quarter.
		if (maxExp != 0)
		{
			rate = 1 - (float)m_exp / (float)maxExp;
			rate = Mathf.Clamp01(rate);
		}

		float height = m_baseHeight * 0.5f - rate * m_baseHeight;

		Rect3D clip = new Rect3D();
		clip.FromPoints(new Vector3(-m_baseWidth * 0.5f, height, 0f)
			, new Vector3(m_baseWidth * 0.5f, height, 0f)
			, new Vector3(-m_baseWidth * 0.5f, -m_baseHeight * 0.5f, 0f));
		clip.MultFast(transform.localToWorldMatrix);
		m_spMeter.ClippingRect = clip;
	}
}
