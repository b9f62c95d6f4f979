/*
 * Shows the BGM list, first fetching it again from the server when RestaurantWork flags that it
 * changed; on close it saves the chosen tracks as the playlist and reports CLOSE. Closing takes
 * two steps: TAP_CLOSE saves and hides the view, and the view's later CLOSE event destroys it and
 * notifies the owner.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// BGMメニュー。MenuBgmViewで曲の一覧を見せ、閉じるときに選んだ曲を保存してCLOSEを通知する。
/// </summary>
public class MenuBgm : MenuBase
{
	private MenuBgmView m_view;

	public override void Show(object param)
	{
		base.Show(param);
		StartCoroutine(ShowList());
	}

	/// <summary>
	/// 報酬で曲が増えていれば一覧を取り直してから見せる
	/// </summary>
	private IEnumerator ShowList()
	{
		if (RestaurantWork.Instance.BGMListUpdateFlag) {
			int index = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(index, IxtaVel.Communicate.GET_BGM_LIST);
			CommunicateManager.SetCallback(index, new CommunicateManager.GetBGMListCallback((uint error, IxtaVel.ResGetBGMList list) => {
				// On error the old list in RestaurantWork stays; the error itself is handled after
				// Send.
				if (error == 0) {
					RestaurantWork.Instance.SetBGMList(list);
				}
			}));
			yield return StartCoroutine(Send(CommunicateManager.FinishCreateRequest(index, false)));
			if (HttpRequestManager.IsError()) {
				// The menu closes after the dialog only if no view exists yet, that is, when the
				// failure happened on first open.
				ShowRequestError(() => m_view == null);
				yield break;
			}
		}
		if (m_view == null) {
			// Created once and reused by later Show calls while it lives.
			m_view = Controller.CreateMenuView<MenuBgmView>(Menu.TYPE.BGM, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.gameObject.SetActive(true);
			m_view.Show();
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
			// 選んだ曲を次のBGMの再生リストにする
			UserData.SetSelectBGM(m_view.SelectedBGMs());
			UserData.Save();
			m_view.Hide();
			break;

		case UI_EVENT.CLOSE:
			// Clearing m_view lets the next Show create a fresh view.
			Object.Destroy(m_view.gameObject);
			m_view = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;
		}
	}
}
