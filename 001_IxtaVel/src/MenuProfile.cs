using UnityEngine;

/// <summary>
/// プロフィールメニュー（自分／他のプレイヤー）。MenuProfileViewを出し、閉じたらCLOSEを通知する。
/// </summary>
public class MenuProfile : MenuBase
{
	public enum TYPE
	{
		MINE,
		OTHERS,
	}

	public class Params
	{
		public TYPE type;
		public uint player_id;
	}

	private MenuProfileView m_view;

	public override void Show(object param)
	{
		base.Show(param);
		Params prm = param as Params;
		if (prm == null) {
			prm = new Params();
		}
		MenuProfileModel model = (prm.type == TYPE.MINE) ? MenuProfileModel.CreateMine() : MenuProfileModel.CreateOthers(prm.player_id);

		if (m_view == null) {
			Menu.TYPE menu_type = (prm.type == TYPE.MINE) ? Menu.TYPE.MY_PROFILE : Menu.TYPE.USER_PROFILE;
			m_view = Controller.CreateMenuView<MenuProfileView>(menu_type, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.Show(model);
		}
	}

	public override void Hide()
	{
		if (m_view != null) {
			m_view.Hide();
		}
	}

	public override void OnPushBack()
	{
		if (m_view != null) {
			m_view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_CLOSE:
			m_view.Hide();
			break;

		case UI_EVENT.CLOSE:
			// ビューは閉じ終わったら破棄し、次に開くときに作り直す
			Object.Destroy(m_view.gameObject);
			m_view = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;
		}
	}
}
