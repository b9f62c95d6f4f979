/*
 * Shows a fraction as numerator, slash and denominator laid out left to right, aligned left,
 * centered or right around x 0. Init stores the alignment and passes max_num to both numbers'
 * m_maxValue. It then calls SetNum, which sets the numbers and lays them out again.
 */
using UnityEngine;


/// <summary>
/// モジュール：分母分子表示
/// </summary>
public class ModSkewedFraction : ModuleBase {
	public enum Align {
		Left,
		Center,
		Right
	}

	public class Param {
		public int			max_num;
		public uint			numerator;
		public uint			denominator;
		public Align		align;
	}

	private const float SLASH_SPACE = -4f; // スラッシュの両サイドにスペース分を調整

	private UINumber		m_num;
	private UINumber		m_denom;
	private PackedSprite	m_slash;

	private Align			m_align;

	private void Awake() {
		m_num = transform.FindChild("Num").GetComponent<UINumber>();
		m_denom = transform.FindChild("Denom").GetComponent<UINumber>();
		m_slash = transform.FindChild("Slash").GetComponent<PackedSprite>();
	}

	public override void Init(System.Object param) {
		Param param_ = param as Param;
		Init(param_.max_num, param_.align);
		SetNum(param_.numerator, param_.denominator);
	}

	private void Init(int max_num, Align align) {
		m_align = align;
		m_num.m_maxValue = max_num;
		m_denom.m_maxValue = max_num;
	}

	public void SetNum(uint numerator, uint denominator) {
		m_num.SetUnsignedValue(numerator);
		m_denom.SetUnsignedValue(denominator);

		UpdatePos();
	}

	private void UpdatePos() {
		// SLASH_SPACE is negative, so the slash overlaps each number by 4: numbers 30 wide and a
		// slash 20 wide give a width of 72.
		float width = m_num.Width + m_denom.Width + m_slash.width + SLASH_SPACE * 2f;
		float pos_x = 0f;
		switch (m_align) {
		case Align.Left:
			pos_x = 0f;
			break;
		case Align.Center:
			pos_x = -width * 0.5f;
			break;
		case Align.Right:
			pos_x = -width;
			break;
		default:
			// An unknown value is logged and laid out as Left.
			DebugUtil.Log("ModSkewedFraction: unsupported align -> " + m_align);
			break;
		}

		m_num.transform.localPosition = new Vector3(pos_x, m_num.transform.localPosition.y, 0f);
		// The numbers are placed by their left x and the slash by its center. Centered, the
		// example above puts the numerator at -36, the slash at 0 and the denominator at 6.
		pos_x += m_num.Width + SLASH_SPACE + m_slash.width * 0.5f;
		m_slash.transform.localPosition = new Vector3(pos_x, m_slash.transform.localPosition.y, 0f);
		pos_x += m_slash.width * 0.5f + SLASH_SPACE;
		m_denom.transform.localPosition = new Vector3(pos_x, m_denom.transform.localPosition.y, 0f);

		Width = width;
		Height = Mathf.Max(m_slash.height, m_num.Height);
	}
}
