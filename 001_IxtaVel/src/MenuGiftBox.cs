/*
 * Gift box built on PresentWork as the local store of presents: the list request clears and
 * refills it, a single receive applies and removes one entry, and receive-all applies the returned
 * items. Two views can be open at once, the list and the details of its last selected present;
 * each is destroyed on its own CLOSE, and only the list's CLOSE ends the menu. Every server step
 * checks the error after Send and uses the base error dialog, which closes the menu only when the
 * list was never created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ギフトボックスメニュー。贈り物の一覧を取ってMenuGiftBoxViewで見せ、選んだものを詳細
/// （MenuGiftDetailsView）で見せる。詳細から受け取るとその贈り物を、一覧の一括受け取りでは
/// 全部を受け取り、一覧を見せ直す。
/// </summary>
public class MenuGiftBox : MenuBase
{
	private MenuGiftBoxView m_list;
	private MenuGiftDetailsView m_details;

	public override void Show(object param)
	{
		base.Show(param);
		StartCoroutine(ShowList());
	}

	public override void Hide()
	{
		if (m_details != null) {
			m_details.Hide();
		}
		if (m_list != null) {
			m_list.Hide();
		}
	}

	public override void OnPushBack()
	{
		// Back closes the details first, and the list only when no details are open.
		if (m_details != null) {
			m_details.Hide();
		} else if (m_list != null) {
			m_list.Hide();
		}
	}

	/// <summary>
	/// 一覧を取り直して見せる
	/// </summary>
	private IEnumerator ShowList()
	{
		int index = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(index, IxtaVel.Communicate.GET_USER_PRESENT_LIST);
		CommunicateManager.SetCallback(index, new CommunicateManager.GetUserPresentListCallback(PresentListCallback));
		yield return StartCoroutine(Send(CommunicateManager.FinishCreateRequest(index, false)));
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => m_list == null);
			yield break;
		}
		if (m_list == null) {
			m_list = Controller.CreateMenuView<MenuGiftBoxView>(Menu.TYPE.GIFTBOX, ListEventHandler, null);
		}
		if (m_list != null) {
			m_list.Show();
		}
	}

	/// <summary>
	/// Only updates PresentWork; on error the old contents stay.
	/// </summary>
	private static void PresentListCallback(uint error, ref IxtaVel.PresentInfoList list)
	{
		if (error != 0) {
			return;
		}
		// Cleared before filling so entries the server no longer lists do not remain; box_max is
		// stored even when infos is null.
		PresentWork.Clear();
		PresentWork.SetPresentMax(list.box_max);
		if (list.infos != null) {
			for (int i = 0; i < list.infos.Length; i++) {
				PresentWork.SetPresentInfo(list.infos[i]);
			}
		}
	}

	/// <summary>
	/// 贈り物を1つ受け取って一覧を見せ直す
	/// </summary>
	private IEnumerator Receive(int present_id)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("present_id", present_id);
		int index = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(index, IxtaVel.Communicate.RECEIVE_USER_PRESENT, param);
		CommunicateManager.SetCallback(index, new CommunicateManager.ReceiveUserPresentCallback((uint error) => {
			IxtaVel.PresentInfo info;
			// The entry is applied and removed only if the server succeeded and the ID is still
			// known locally; an unknown ID changes nothing.
			if (error == 0 && PresentWork.GetPresentInfo(present_id, out info)) {
				PresentWork.ReceivePresent(info.item_type, info.item_id, info.item_num);
				PresentWork.RemovePresentInfo(present_id);
			}
		}));
		yield return StartCoroutine(Send(CommunicateManager.FinishCreateRequest(index, false)));
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => m_list == null);
			yield break;
		}
		// The details close and the list is shown again from the updated PresentWork, without a
		// new list request.
		if (m_details != null) {
			m_details.Hide();
		}
		if (m_list != null) {
			m_list.Show();
		}
	}

	/// <summary>
	/// 全部を予約して受け取り、一覧を取り直す
	/// </summary>
	private IEnumerator ReceiveAll()
	{
		// Two requests in order, reserve all and then receive all; the second is sent only when
		// the first had no error.
		int index = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(index, IxtaVel.Communicate.RESERVE_USER_PRESENT_ALL);
		// The reserve has no callback; success is judged from the error state alone.
		yield return StartCoroutine(Send(CommunicateManager.FinishCreateRequest(index, false)));
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => m_list == null);
			yield break;
		}
		index = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(index, IxtaVel.Communicate.RECEIVE_USER_PRESENT_ALL);
		CommunicateManager.SetCallback(index, new CommunicateManager.ReceiveUserPresentAllCallback((uint error, ref IxtaVel.ReceivePresentList list) => {
			if (error == 0) {
				PresentWork.ReceivePresents(list.infos);
			}
		}));
		yield return StartCoroutine(Send(CommunicateManager.FinishCreateRequest(index, false)));
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => m_list == null);
			yield break;
		}
		// The list is fetched again so PresentWork matches the server after the bulk receive.
		yield return StartCoroutine(ShowList());
	}

	private void ListEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_GIFTBOX_MENU_ITEM:
			IxtaVel.PresentInfo info;
			PresentWork.GetPresentInfo(m_list.LastSelectedPresentID, out info);
			// The details view is created once and reused for later selections until its CLOSE.
			if (m_details == null) {
				m_details = Controller.CreateMenuView<MenuGiftDetailsView>(Menu.TYPE.GIFT_DETAILS, DetailsEventHandler, null);
			}
			m_details.Show(m_list.LastSelectedPresentID, info.message);
			break;

		case UI_EVENT.TAP_GIFTBOX_MENU_GET_ALL:
			StartCoroutine(ReceiveAll());
			break;

		case UI_EVENT.TAP_CLOSE:
			m_list.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_list.gameObject);
			m_list = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;
		}
	}

	private void DetailsEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_GIFTBOX_MENU_RECEIVE:
			// Uses the list's last selection, the same ID the details were opened for.
			StartCoroutine(Receive(m_list.LastSelectedPresentID));
			break;

		case UI_EVENT.TAP_CLOSE:
			m_details.Hide();
			break;

		case UI_EVENT.CLOSE:
			Object.Destroy(m_details.gameObject);
			// Only the details view goes away; the list and the menu stay.
			m_details = null;
			break;
		}
	}
}
