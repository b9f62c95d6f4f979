/*
 * Runs the jewel purchase screen: Show fetches the product list from the server again and shows
 * the view, a tap on a product starts a JewelPurchase, and the Purchasing flag blocks further
 * product taps and close taps until UpdatePurchaseLimit clears it. When the view reports CLOSE,
 * the view is destroyed and CLOSE is passed upward so the manager can destroy this menu.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ジュエル購入メニュー。MenuJewelViewで商品を選ぶと購入（JewelPurchase）を始め、
/// 購入中は他の商品も閉じるボタンも受け付けない。
/// </summary>
public class MenuJewel : MenuBase
{
	private MenuJewelView m_view;
	private JewelPurchase m_purchase;

	/// <summary>
	/// 購入処理中か（JewelPurchaseが終わると戻す）
	/// </summary>
	public bool Purchasing { get; set; }

	void Awake()
	{
		m_purchase = gameObject.AddComponent<JewelPurchase>();
	}

	public override void Show(object param)
	{
		base.Show(param);
		// Cleared on every Show so that a flag left over from an earlier opening cannot lock the
		// list.
		Purchasing = false;
		StartCoroutine(LoadProductList());
		if (m_view == null) {
			m_view = Controller.CreateMenuView<MenuJewelView>(Menu.TYPE.JEWEL, ViewEventHandler, null);
		}
		if (m_view != null) {
			m_view.Show();
		}
	}

	/// <summary>
	/// 商品一覧をサーバから取り直す（届いたら一覧を作り直す）
	/// </summary>
	private IEnumerator LoadProductList()
	{
		RequestData request = new RequestData(RequestData.TYPE.JEWELSHOP_PRODUCT_LIST);
		request.SetCallback(new IxtaVel.ReqGetJewelShopProductList.CompCbFunc((uint error, IxtaVel.JewelShopProductList res) => {
			if (error == 0) {
				JewelWork.SetProductList(res);
			}
		}));
		// On success the callback stores the reply in JewelWork, and the view is rebuilt from it
		// below only when no request error is reported.
		yield return StartCoroutine(Send(request));
		if (HttpRequestManager.IsError()) {
			ShowRequestError(() => {
				if (m_view != null) {
					m_view.Hide();
				}
				return false;
			});
		} else if (m_view != null) {
			m_view.UpdateList();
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

	/// <summary>
	/// 購入完了のダイアログ（閉じたら購入制限を更新する）
	/// </summary>
	public void ShowCompleteDialog(string product_name)
	{
		Controller.ShowDialogOK(Dialog.TYPE.NORMAL, product_name, (object sender, UI_EVENT ui_event, object arg) => {
			if (ui_event == UI_EVENT.CLOSE) {
				UpdatePurchaseLimit();
			}
		}, null);
	}

	/// <summary>
	/// 購入制限の変わった商品一覧を作り直す（購入処理は終わり）
	/// </summary>
	public void UpdatePurchaseLimit()
	{
		Purchasing = false;
		if (m_view != null) {
			m_view.UpdateList();
		}
	}

	private void ViewEventHandler(object sender, UI_EVENT ui_event, object arg)
	{
		switch (ui_event) {
		case UI_EVENT.TAP_JEWEL_MENU_ITEM:
			// A tap is ignored while a purchase runs, so a second purchase cannot start in
			// parallel; the flag is set before StartPurchase, so taps that arrive during it are
			// dropped too.
			if (Purchasing) {
				return;
			}
			Purchasing = true;
			m_purchase.StartPurchase(m_view.LastSelectedID, this);
			break;

		case UI_EVENT.TAP_CLOSE:
			// Closing is refused during a purchase, and the back key reaches this same case
			// through OnPushBack.
			if (Purchasing) {
				return;
			}
			m_view.Hide();
			break;

		case UI_EVENT.CLOSE:
			// The view is destroyed and forgotten so that a later Show creates a fresh one;
			// IsDestroyable lets MenuManager destroy this menu's object when it receives CLOSE.
			Object.Destroy(m_view.gameObject);
			m_view = null;
			IsDestroyable = true;
			NotifyMenuEvent(Menu.EVENT.CLOSE);
			break;
		}
	}
}
