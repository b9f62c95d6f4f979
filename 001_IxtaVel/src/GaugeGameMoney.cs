/*
 * Shows the value from UserData.GetRich and repositions it on every change; when the value rises
 * it also pulses the number's scale and attaches an effect.
 */
using UnityEngine;

public class GaugeGameMoney : MonoBehaviour
{
	private const float m_upCount = 2f;
	[SerializeField]
	private Object m_prefabEffect;

	private float m_cur_time = 0.0f;

	[SerializeField]
	private float m_max_time = 1f;
	[SerializeField]
	private float m_max_scale = 2f;
	private float m_init_x = 127f;

	private UINumber m_number;

	/// <summary>
	/// Not set in Start, so a nonzero amount counts as a rise from 0 on the first Update.
	/// </summary>
	private uint m_prevRich;

	private bool m_isPlay = false;

	// Use this for initialization
	void Start () 
	{
		m_number = GetComponent<UINumber>();
		SetNumber(UserData.GetRich());
	}
	
	// Update is called once per frame
	void Update () 
	{
		uint rich = UserData.GetRich();
		if(m_prevRich != rich)
		{
			SetNumber(rich);
			if(rich > m_prevRich)
			{
				Play();
				PutEffect();
			}
			m_prevRich = UserData.GetRich();
		}
		if(m_isPlay)
		{
			UpdateScale();
		}
	}

	private void Play()
	{
		m_isPlay = true;
		m_cur_time = 0.0f;
	}

	private void UpdateScale()
	{
		m_cur_time += Time.deltaTime;
		// Clamps to the end so the last frame computes rate 1, giving a scale of exactly 1.
		if(m_cur_time > m_max_time)
		{
			m_cur_time = m_max_time;
			m_isPlay = false;
		}
		float scale = CalcScale();
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	private float CalcScale()
	{
		if(m_max_time == 0)
			return 1f;
		float rate = m_cur_time / m_max_time;
		// Peaks at rate 0.5: with m_max_scale 2 that gives 1 + 1 * 0.25 = 1.25.
		float ret = 1f + (m_max_scale - 1f) * (1f - rate) * rate;
		return ret;
	}

	private void PutEffect()
	{
		if(m_prefabEffect != null)
		{
			GameObject eff = Instantiate(m_prefabEffect) as GameObject;
			GameObjectUtil.Attatch(eff, m_number.gameObject);
		}
	}

	private void SetNumber(uint val)
	{
		m_number.SetUnsignedValue(val);
		// Moves the number left by half its width, e.g. a width of 40 puts it at x 107.
		m_number.gameObject.transform.localPosition = new Vector3(m_init_x - 0.5f * m_number.Width, m_number.gameObject.transform.localPosition.y, m_number.gameObject.transform.localPosition.z);
	}
	
}
