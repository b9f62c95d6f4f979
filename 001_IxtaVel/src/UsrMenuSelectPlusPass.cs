/*
 * Shows the two choices like UsrMenu, then turns BtnReturn back on after the base call has hidden
 * it.
 */
using UnityEngine;

/// <summary>
/// ユーザーメニュー：プラスパスを新しく作るか引き継ぐかの2択（戻るボタンつき）。
/// </summary>
public class UsrMenuSelectPlusPass : UsrMenu
{
	public override void ShowMultiButton(MultiButtonParam param0, MultiButtonParam param1)
	{
		base.ShowMultiButton(param0, param1);
		SetupButton("BtnReturn", UI_EVENT.TAP_RETURN, true);
	}
}
