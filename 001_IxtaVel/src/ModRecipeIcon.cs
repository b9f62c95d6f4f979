/*
 * Shows a recipe icon with a number. The module takes the icon's size, so the number does not
 * change Width or Height, and the icon gets no event handler.
 */
using UnityEngine;


/// <summary>
/// アイコン付きレシピを表示
/// </summary>
public class ModRecipeIcon : ModuleBase {
	public class Param {
		public int	tex_id;
		public int	num;
	}

	private UINumber	m_ui_num;

	void Awake() {
		m_ui_num = GetComponentInChildren<UINumber>();
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public override void Init(System.Object param) {
		Param p = param as Param;
		ModIcon.Param param_icon = new ModIcon.Param();
		param_icon.tex_id = p.tex_id;
		ModuleBase module = ModuleFactory.Create(Module.TYPE.ICON, param_icon, this.gameObject, null);
		Width  = module.Width;
		Height = module.Height;

		m_ui_num.SetValue(p.num);
	}
}
