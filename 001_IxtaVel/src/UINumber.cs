/*
 * Holds a number and its text for display and gives its width from the character count. Each
 * character is 0.6 of the character height wide. Color, anchor and the other settings are only
 * stored here.
 */
using UnityEngine;

/// <summary>
/// 数字の表示。値・色・文字の高さ・アンカーを持ち、桁数から幅を出す（数字1文字は高さの0.6倍の幅）。
/// </summary>
public class UINumber : MonoBehaviour
{
	public enum Anchor
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT
	}

	private const float CHAR_ASPECT = 0.6f;

	public Anchor m_anchor = Anchor.MIDDLE_CENTER;
	public int m_maxValue;			// 表示する最大値（桁数の目安）
	public bool m_useTextureSize = true;
	[SerializeField] private float m_charHeight = 32f;
	[SerializeField] private Color m_color = Color.white;

	/// <summary>
	/// Starts as "0", so Width is one character wide before any value is set.
	/// </summary>
	private string m_text = "0";
	/// <summary>
	/// A long, so both int and uint values fit.
	/// </summary>
	private long m_value;

	/// <summary>
	/// 表示する値
	/// </summary>
	public int Value
	{
		get { return (int)m_value; }
		set { SetValue(value); }
	}

	/// <summary>
	/// 文字の高さ
	/// </summary>
	public float CharHeight
	{
		get { return m_charHeight; }
		set { m_charHeight = value; }
	}

	/// <summary>
	/// 表示の幅（桁数×文字幅）
	/// </summary>
	public float Width
	{
		// Every character counts, including a minus sign. At height 32, 1234 is 4 × 32 × 0.6 =
		// 76.8 wide, and -5 is two characters, 38.4.
		get { return m_text.Length * m_charHeight * CHAR_ASPECT; }
	}

	public float Height
	{
		get { return m_charHeight; }
	}

	/// <summary>
	/// 表示中の文字列
	/// </summary>
	public string Text
	{
		get { return m_text; }
	}

	public void SetValue(int value)
	{
		m_value = value;
		// Text and Width follow whichever of SetValue or SetUnsignedValue ran last.
		m_text = value.ToString();
	}

	public void SetUnsignedValue(uint value)
	{
		m_value = value;
		m_text = value.ToString();
	}

	public void SetColor(Color color)
	{
		m_color = color;
	}
}
