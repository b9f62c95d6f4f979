/*
 * Extends the base menu with two choice buttons and a player name plate; each entry calls Show
 * first, which clears the lock and sets the standard buttons before the extra children are filled
 * in.
 */
using UnityEngine;

/// <summary>
/// ユーザーメニュー：文章とボタン、2択ボタン、プレイヤーの名札を出す。
/// </summary>
public class UsrMenu : UsrMenuBase
{
	/// <summary>
	/// 2択ボタンで表示する（押されたボタンのイベントを通知）
	/// </summary>
	public virtual void ShowMultiButton(MultiButtonParam param0, MultiButtonParam param1)
	{
		// NONE hides both BtnNext and BtnReturn, leaving only the two choices.
		Show(BUTTON_TYPE.NONE);
		SetMultiButton("Btn0", param0);
		SetMultiButton("Btn1", param1);
	}

	/// <summary>
	/// プレイヤーの名札つきで表示する
	/// </summary>
	public void ShowNamePlate(BUTTON_TYPE btn_type, string player_name, int player_level)
	{
		Show(btn_type);
		Transform plate = transform.FindChild("NamePlate");
		if (plate == null) {
			return;
		}
		plate.gameObject.SetActive(true);
		Transform name = plate.FindChild("Name");
		if (name != null) {
			name.GetComponent<SpriteText>().Text = player_name;
		}
		Transform level = plate.FindChild("Level");
		if (level != null) {
			level.GetComponent<UINumber>().SetValue(player_level);
		}
	}

	private void SetMultiButton(string name, MultiButtonParam param)
	{
		// A tap on this button reaches the handler as param.ui_event.
		SetupButton(name, param.ui_event, true);
		Transform t = transform.FindChild(name);
		if (t != null) {
			UIButton btn = t.GetComponent<UIButton>();
			if (btn != null) {
				btn.Text = param.text;
			}
		}
	}
}
