/*
 * Sets text on a SpriteText on the same object and shrinks the whole object evenly when the
 * rendered text is wider than a maximum width. A maximum of zero turns the shrinking off.
 */
using UnityEngine;

public class SpriteTextAdjuster : MonoBehaviour {

	[SerializeField]
	private float m_max_width = 0.0f;			// 最大の幅
	private SpriteText m_spText = null;

	public string Text {
		get {
			return m_spText.text;
		}
		set {
			if (m_spText == null)
			{
				m_spText = GetComponent<SpriteText>();
			}
			if (string.IsNullOrEmpty(value))
			{
				m_spText.Text = string.Empty;
			}
			else
			{
				m_spText.Text = value;
			}
			
			// スケールの調整を行う
			if (m_max_width != 0.0f && m_spText.TotalWidth > m_max_width)
			{
				// For example, a maximum of 200 with text 250 wide gives 0.8 for both x and y.
				// Narrower text resets the scale to 1.
				float aspect = m_max_width / m_spText.TotalWidth;	

				// 縮小が必要な場合
				transform.localScale = new Vector3(aspect, aspect, 1.0f);
			}
			else
			{
				// スケールを戻す
				transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
		}
	}
	
	/// <summary>
	/// 最大幅をセット
	/// </summary>
	public void SetMaxWidth(float max_width)
	{
		// Re-applies the current text so that the new limit takes effect at once.
		m_max_width = max_width;
		if (m_spText != null)
		{
			Text = m_spText.text;
		}
	}

	public Color Color {
		set {
			if (m_spText == null)
			{
				m_spText = GetComponent<SpriteText>();
			}
			m_spText.Color = value;
		}
	}


	/// <summary>
	/// Fetches the SpriteText and applies its initial text, so any scaling starts from the first
	/// frame.
	/// </summary>
	void Start () {
		// SpriteTextを取得してスケールを求める
		m_spText = GetComponent<SpriteText>();
		Text = m_spText.Text;
	}

	/// <summary>
	/// 文字の高さを取得する
	/// </summary>
	public float Height
	{
		get {
			return m_spText.characterSize;
		}
	}
}
