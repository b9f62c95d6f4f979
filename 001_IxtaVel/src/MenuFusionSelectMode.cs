/*
 * Passes straight on to base selection when shown; back ends the fusion instead.
 */
using UnityEngine;

/// <summary>
/// 合成のモード選択。選べるモードはレシピの強化だけなので、表示するとすぐ強化のベース選択へ進む。
/// </summary>
public class MenuFusionSelectMode : MenuBase
{
	public override void Show(object param)
	{
		base.Show(param);
		NotifyMenuEvent(Menu.EVENT.COMPOSITION_TO_PW_SELECTBASE);
	}

	public override void OnPushBack()
	{
		NotifyMenuEvent(Menu.EVENT.COMPOSITION_TO_CLOSE);
	}
}
