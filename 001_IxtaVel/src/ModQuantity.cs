/*
 * Shows a mark followed by a number, centered as a pair around x 0, and sizes the module to fit
 * both.
 */
using UnityEngine;


/// <summary>
/// モジュール：個数表示
/// </summary>
public class ModQuantity : ModuleBase {
	public class Param {
		public int num;
	}

	private PackedSprite	m_mark;
	private UINumber		m_num;

	void Awake() {
		m_mark = GetComponentInChildren<PackedSprite>();
		m_num = GetComponentInChildren<UINumber>();
	}

	public override void Init(System.Object param) {
		Param param_ = param as Param;
		m_num.Value = param_.num;

		// 記号と数値の横幅を足して半分にする
		float width = m_mark.width + m_num.Width;
		// With a mark 20 wide and a number 60 wide, the width is 80, the mark goes to x -40 and
		// the number to x -20.
		float pos_x = -width * 0.5f;

		m_mark.transform.localPosition = new Vector3(pos_x, m_mark.transform.localPosition.y, m_mark.transform.localPosition.z);
		pos_x += m_mark.width;
		m_num.transform.localPosition = new Vector3(pos_x, m_num.transform.localPosition.y, m_num.transform.localPosition.z);

		Width  = width;
		Height = Mathf.Max(m_num.Height, m_mark.height);
	}
}
