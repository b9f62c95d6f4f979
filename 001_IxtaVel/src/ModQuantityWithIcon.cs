/*
 * Shows a number with an icon module created to its left at x -72, and sizes the module to span
 * both.
 */
using UnityEngine;


/// <summary>
/// アイコン付き数量表示
/// </summary>
public class ModQuantityWithIcon : ModuleBase {
	public class Param {
		public int tex_id;
		public int num;
	}

	const float ICON_POS = -72f;

	private UINumber	m_num;

	void Awake() {
		m_num = GetComponentInChildren<UINumber>();
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="param">Param.</param>
	public override void Init(System.Object param) {
		Param param_ = param as Param;

		ModIcon.Param param_icon = new ModIcon.Param();
		param_icon.tex_id = param_.tex_id;

		ModuleBase icon = ModuleFactory.Create(Module.TYPE.ICON, param_icon, this.gameObject, m_handler);
		icon.transform.localPosition = new Vector3(ICON_POS, icon.transform.localPosition.y, -0.01f);

		m_num.SetValue(param_.num);

		// Treats both positions as centers and measures from the icon's left edge to the number's
		// right edge. An icon at -72 that is 64 wide and a number at 40 that is 80 wide give 80 -
		// (-104) = 184.
		Width = m_num.transform.localPosition.x + m_num.Width * 0.5f - (icon.transform.localPosition.x - icon.Width * 0.5f);
		Height = Mathf.Max(icon.Height, m_num.Height);
	}
}
