/*
 * Second step of recipe power-up: picks material recipes for the base chosen before, both carried
 * in a shared PowerUpParam. Starting copies the view's choices into that param, validates it and
 * sends the request; m_requesting blocks further start taps, back and close while it runs. A
 * stored result moves the owner on with COMPOSITION_TO_PW_RESULT, and closing returns to base
 * selection.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 合成（強化）の素材の選択。合成を始めると強化を頼み、結果が来たら結果へ進む。
/// 閉じるとベースの選択へ戻る。
/// </summary>
public class MenuFusionSelectAdd : MenuBase
{
	private MenuFusionSelectAddView m_view;
	private Composition.PowerUpParam m_param;
	private bool m_requesting;

	public override void Show(object param)
	{
		base.Show(param);
		m_param = param as Composition.PowerUpParam;
		if (m_param == null) {
			// A missing param is replaced so the view can be shown with an empty base and no
			// materials.
			m_param = new Composition.PowerUpParam();
		}
		if (m_view == null) {
			m_view = Controller.CreateMenuView<MenuFusionSelectAddView>(Menu.TYPE.COMPOSITION_PW_SELECTADD, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.Show(m_param.base_id, m_param.add_ids);
		}
	}

	public override void OnPushBack()
	{
		if (m_view != null && !m_requesting) {
			m_view.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}
	}

	void OnDestroy()
	{
		// The view is destroyed explicitly along with the menu, since this menu has no CLOSE
		// handling for it.
		if (m_view != null) {
			Object.Destroy(m_view.gameObject);
			m_view = null;
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_COMPOSITION_START:
			if (m_requesting) {
				return;
			}
			// Copied into the existing add_ids array from index 0, so the array keeps its length
			// and has to hold all selected IDs.
			m_view.AddRecipeIDs.CopyTo(m_param.add_ids, 0);
			if (!CompositionWork.IsValidPowerUpParam(m_param)) {
				return;
			}
			StartCoroutine(RequestPowerUp());
			break;

		case UI_EVENT.TAP_CLOSE:
			if (!m_requesting) {
				NotifyMenuEvent(Menu.EVENT.COMPOSITION_TO_PW_SELECTBASE);
			}
			break;
		}
	}

	/// <summary>
	/// 強化を頼み、結果へ進む（結果をゲームワークへ反映するのは結果のメニュー）
	/// </summary>
	private IEnumerator RequestPowerUp()
	{
		m_requesting = true;
		yield return StartCoroutine(CompositionWork.RequestPowerup(m_param));
		m_requesting = false;
		if (HttpRequestManager.IsError()) {
			uint error = HttpRequestManager.GetErrorCode();
			HttpRequestManager.ClearError();
			bool fatal = NetworkManager.IsFatalError(error);
			Controller.ShowErrorDialog((NetCore.HTTP_ERROR)error, fatal, (object sender, UI_EVENT ui_event, object arg) => {
				if (ui_event == UI_EVENT.CLOSE && fatal) {
					RestaurantManager.Instance.Reboot();
				}
			}, null);
			yield break;
		}
		// Without a stored result the coroutine ends without moving on.
		if (CompositionWork.GetPowerUpResult() == null) {
			yield break;
		}
		NotifyMenuEvent(Menu.EVENT.COMPOSITION_TO_PW_RESULT);
	}
}
