/*
 * Shows text inside a frame whose width follows the text. The first SpriteText child is found
 * lazily and receives Text, and Width adds m_margin on each side of the text's measured width.
 */
using UnityEngine;

/// <summary>
/// 枠付きの文字（吹き出し）。枠の幅は文字の幅に左右の余白を足したもの。
/// </summary>
public class UIFramedText : MonoBehaviour
{
	[SerializeField] private float m_margin = 16f;	// 左右それぞれの余白

	private SpriteText m_spText;
	private string m_text = string.Empty;

	private SpriteText SpText
	{
		get
		{
			if (m_spText == null) {
				m_spText = GetComponentInChildren<SpriteText>();
			}
			return m_spText;
		}
	}

	public string Text
	{
		get { return m_text; }
		set
		{
			// Null is stored as empty, and Width then reports 0.
			m_text = value ?? string.Empty;
			if (SpText != null) {
				SpText.Text = m_text;
			}
		}
	}

	/// <summary>
	/// 枠の幅（文字が空なら0）
	/// </summary>
	public float Width
	{
		get
		{
			if (string.IsNullOrEmpty(m_text)) {
				return 0f;
			}
			float text_width = (SpText != null) ? SpText.TotalWidth : 0f;
			// Example: text 100 wide with the default margin of 16 gives 100 + 32 = 132; with no
			// SpriteText child only the two margins are counted.
			return text_width + m_margin * 2f;
		}
	}
}
