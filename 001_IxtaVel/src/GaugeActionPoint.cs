/*
 * Shows the current and maximum action points as numbers around a slash, and clips a meter sprite
 * to the filled fraction. Update polls RestaurantWork.Instance each frame and redoes the clip and
 * the number layout only when a value has changed.
 */
using UnityEngine;

public class GaugeActionPoint : MonoBehaviour
{
	private PackedSprite m_spMeter;
	private UINumber m_value;
	private UINumber m_maxValue;
	private PackedSprite m_spSlash;

	private Vector3 m_basePos;
	private float m_baseWidth;
	private float m_baseHeight;
	private readonly float m_numScale = 0.8f;
	private readonly float m_slashSpace = 2f;

	/// <summary>
	/// -1 makes the first Update refresh for any non-negative value.
	/// </summary>
	private int m_actionPoint = -1;
	private int m_maxActionPoint = -1;

	// Use this for initialization
	void Start()
	{
		m_spMeter = transform.FindChild("GaugeActionPoint").GetComponent<PackedSprite>();
		m_value = transform.FindChild("GaugeActionPointCurrent").GetComponent<UINumber>();
		m_maxValue = transform.FindChild("GaugeActionPointMax").GetComponent<UINumber>();
		m_spSlash = transform.FindChild("GaugeActionPointSlash").GetComponent<PackedSprite>();
		m_baseWidth = m_spMeter.width;
		m_baseHeight = m_spMeter.height;

		m_basePos = m_spSlash.transform.localPosition;

		m_value.transform.localScale = new Vector3(m_numScale, m_numScale, 1f);
		m_maxValue.transform.localScale = m_value.transform.localScale;
	}

	// Update is called once per frame
	void Update()
	{
		bool updateNumber = false;

		if (RestaurantWork.Instance == null)
		{
			return;
		}

		// 取得アクションポイントマックスの表示
		if (m_maxActionPoint != RestaurantWork.Instance.MaxActionPoint)
		{
			m_maxActionPoint = RestaurantWork.Instance.MaxActionPoint;
			m_maxValue.Value = m_maxActionPoint;
			updateNumber = true;
		}

		// 現在アクションポイントの表示、ゲージの反映
		if (m_actionPoint != RestaurantWork.Instance.ActionPoint)
		{
			m_actionPoint = RestaurantWork.Instance.ActionPoint;

			// rate is the empty fraction; with a maximum of zero or less it stays 0 and the meter
			// shows full.
			float rate = 0f;
			if (RestaurantWork.Instance.MaxActionPoint > 0)
			{
				rate = 1 - (float)RestaurantWork.Instance.ActionPoint / (float)RestaurantWork.Instance.MaxActionPoint;
				rate = Mathf.Clamp01(rate);
			}
			// Top edge of the visible part, measured from the sprite's center. E.g. 3 of 10 points
			// with base height 100 gives rate 0.7 and a top of 50 - 70 = -20, so the bottom 30
			// units show.
			float height = m_baseHeight * 0.5f - rate * m_baseHeight;

			Rect3D clip = new Rect3D();
			clip.FromPoints(new Vector3(-m_baseWidth * 0.5f, height, 0f)
				, new Vector3(m_baseWidth * 0.5f, height, 0f)
				, new Vector3(-m_baseWidth * 0.5f, -m_baseHeight * 0.5f, 0f));
			// The clip corners are built in local space and turned into world space here.
			clip.MultFast(m_spMeter.transform.localToWorldMatrix);
			m_spMeter.ClippingRect = clip;

			m_value.Value = m_actionPoint;
			updateNumber = true;
		}

		// 数字部分の再配置
		if (updateNumber)
		{
			// Centers the whole row. E.g. number widths 30 and 20 at scale 0.8 give a total of 24
			// + 2 + 16 = 42, with the current value at -21, the slash at 4 and the maximum at 5.
			float iWidth = m_value.Width * m_numScale + m_slashSpace + m_maxValue.Width * m_numScale;
			float iPosX = -0.5f * iWidth;
			
			m_value.transform.localPosition = new Vector3(iPosX, m_basePos.y, m_basePos.z);
			iPosX += m_value.Width * m_numScale + 0.5f * m_slashSpace;
			
			m_spSlash.transform.localPosition = new Vector3(iPosX, m_basePos.y, m_basePos.z);
			iPosX += 0.5f * m_slashSpace;
			
			m_maxValue.transform.localPosition = new Vector3(iPosX, m_basePos.y, m_basePos.z);
		}
	}
}
