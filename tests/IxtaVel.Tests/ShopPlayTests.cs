using System;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The jewel shop, the item shop and inventory, the exchange and the gift box, each played from
	/// the Restaurant with the host's own commands (stubs/Host) against the server stand-in, with
	/// the refusals each job meets, which leave the player where they were; then which errors the
	/// game goes on from.
	/// </summary>
	[Collection("Player")]
	public class ShopPlayTests : IDisposable
	{
		const string Jewel = "JEWEL(Clone)/m_prefabTabMenu(Clone)/m_scrollList/Mover/m_prefabItem(Clone)";
		const string Inventory = "INVENTORY(Clone)/m_anchorTabMenu/m_prefabTabMenuWithPageSwitchButton(Clone)/m_scrollList/Mover/m_prefabItem(Clone)";
		const string Store = "STORE(Clone)/m_anchorTabMenu/m_prefabTabMenu(Clone)/m_scrollList/Mover/m_prefabItem(Clone)";
		const string Goods = "IDOL_GOODS(Clone)/m_anchorTabMenu/m_prefabTabMenuWithPageSwitchButton(Clone)";
		const string Gifts = "GIFTBOX(Clone)/m_prefabTabMenu(Clone)/root";
		const string Money = "HUDCamera/Root/UIRoot/Header/Status/GameMoney";
		const string ActionPoints = "HUDCamera/Root/UIRoot/Header/Status/ActionPoint/GaugeActionPointCurrent";

		readonly Play m_play = new Play();

		public void Dispose()
		{
			m_play.Dispose();
		}

		IxtaVelServer.User User
		{
			get { return m_play.Server.State.Users.Single(); }
		}

		/// The README's start, then the news shown on entering is closed and the screen settles.
		void ToRestaurant()
		{
			m_play.ToRestaurant();
			Settle();
		}

		/// Frames until the network is quiet and nothing more comes of the last tap.
		static void Settle()
		{
			Play.Type("frames 150");
		}

		/// A dialog's Yes, then the OK of its result.
		static void Confirm()
		{
			Play.TapWhenShown("BtnYes");
			Play.TapWhenShown("BtnLargeOK");
			Settle();
		}

		/// The store's row bought: the money shown is then the server's, and fell by the price.
		void Buy(string row, long price)
		{
			long shown = Play.Number(Money);
			Play.TapWhenShown(row);
			Confirm();
			Assert.Equal(shown - price, Play.Number(Money));
			Assert.Equal(User.Rich, Play.Number(Money));
		}

		[Fact]
		public void Jewel_shop_lists_the_server_s_products_and_a_purchase_ends_unpaid_in_the_restaurant()
		{
			ToRestaurant();
			Play.Tap("BtnLayout");
			Settle();
			Play.Tap("BtnJewel");
			Play.TapWhenShown("PLUSPASS(Clone)/PlusPassWindow/BtnReturn");
			Play.Until(() => Play.Shown(Jewel + "/Base#2"), "listed the products");
			Assert.Equal(2, JewelWork.GetNum());

			Play.Tap(Jewel + "/Base");
			Play.Tap(Jewel + "/Base#2");
			Play.Until(() => Play.Shown("CustomDialogView/root/DLG_BUTTON(Clone)/BtnLargeOK"), "shown the store's refusal");
			// one purchase was tried: the second tap came while it ran
			Assert.Equal(1, InAppBillingManager.Instance.GetLog().Split('\n').Count(l => l.StartsWith("StartPurchase")));
			Play.Tap("CustomDialogView/root/DLG_BUTTON(Clone)/BtnLargeOK");
			MenuJewel menu = GameObject.Find("MenuManager").GetComponentInChildren<MenuJewel>();
			Play.Until(() => !menu.Purchasing, "ended the purchase");
			Settle();

			// its failure was reported, and no jewel came of it
			Assert.False(HttpRequestManager.IsError());
			Assert.Equal(0L, User.Jewel + User.JewelFree);
			Assert.EndsWith("\"0\"", Play.Shows("HUDCamera/Root/UIRoot/Header/Status/RealMoney"));
			Assert.Equal("Restaurant", Application.loadedLevelName);
			Assert.True(Play.Shown(Jewel + "/Base"));
		}

		[Fact]
		public void Items_bought_in_the_store_are_in_the_inventory_and_one_used_restores_action_points()
		{
			ToRestaurant();
			Play.Tap("BtnItem");
			Play.TapWhenShown("BtnSwitchToStore");
			Play.Until(() => Play.Shown(Store + "/Base#2"), "listed the store");
			Play.TapWhenShown(Store + "/Base");
			Confirm();
			Assert.EndsWith("\"" + User.Rich + "\"", Play.Shows(Money));
			Play.TapWhenShown(Store + "/Base#2");
			Confirm();
			Assert.EndsWith("\"" + User.Rich + "\"", Play.Shows(Money));

			Play.Tap("BtnSwitchToItem");
			Play.Until(() => Play.Shown(Inventory + "/Base#2"), "listed both items");
			Assert.Equal(1u, ItemWork.GetItemNum(1));
			Assert.Equal(1u, ItemWork.GetItemNum(2));

			// full action points: the first item would have no effect, and the game says so
			Play.TapWhenShown(Inventory + "/Base");
			Play.TapWhenShown("BtnLargeOK");
			Settle();
			Assert.Equal(1u, ItemWork.GetItemNum(1));
			Assert.Equal(1, User.Items[1]);

			// the player has spent half the action points; the store brings the server's count
			User.Hp = IxtaVelServer.State.HpMax / 2;
			Play.Tap("BtnSwitchToStore");
			Play.TapWhenShown("BtnSwitchToItem");
			Play.Until(() => Play.Shows(ActionPoints).EndsWith("\"50\""), "shown the spent action points");

			Play.TapWhenShown(Inventory + "/Base#2");
			Confirm();
			Assert.EndsWith("\"100\"", Play.Shows(ActionPoints));
			Assert.Equal(0u, ItemWork.GetItemNum(2));
			Assert.False(RestaurantManager.Instance.Menus.IsVisible);

			// guests have paid since, which the server has not heard of yet, and none is eating
			Play.Until(() => global::UserData.GetRich() > User.Rich
				&& Play.NoneEating(),
				"guests paid", () => Program.Tap("BtnLargeOK"));
			// 300 a piece while the money lasts; then one more is refused with the game's error
			Play.Tap("BtnItem");
			Play.TapWhenShown("BtnSwitchToStore");
			int bought = 0;
			for (; Play.Number(Money) >= 300; bought++) {
				Buy(Store + "/Base#2", 300);
			}
			Play.TapWhenShown(Store + "/Base#2");
			Play.TapWhenShown("BtnLargeOK");
			Settle();
			Assert.Equal(bought, User.Items[2]);
			Assert.EndsWith("\"" + User.Rich + "\"", Play.Shows(Money));
			Assert.True(Play.Shown(Store + "/Base"));
		}

		[Fact]
		public void Idol_goods_exchanged_leave_the_goods_and_become_items()
		{
			ToRestaurant();
			Play.Tap("BtnLayout");
			Settle();
			Play.Tap("LowerLayoutBasePanel/LowerPanelManager/LytEdit/BtnLytToExchange");

			// the first idol's tab lists her goods: two of the three pieces are given up
			Play.TapWhenShown(Goods + "/m_scrollList/Mover/m_prefabItemWithSupportParam(Clone)/m_btn");
			Play.TapWhenShown("COUNTER_SET(Clone)/BtnUp");
			long rich = User.Rich;
			string total = Play.Shows("DLG_EXCHANGE(Clone)/m_total");
			Play.Tap("DLG_BUTTON(Clone)/BtnExchange");
			Confirm();
			Assert.EndsWith("\"" + (rich - User.Rich) + "\"", total);	// the total shown is what the money went down by

			// the second idol's: none is not an exchange, one is
			Play.TapWhenShown(Goods + "/m_tabRoot/IDOL_GOODS_KIRISHIMA");
			Play.TapWhenShown(Goods + "/m_scrollList/Mover/m_prefabItemWithSupportParam(Clone)/m_btn");
			Play.TapWhenShown("COUNTER_SET(Clone)/BtnDown");
			Play.Tap("DLG_BUTTON(Clone)/BtnExchange");
			Settle();
			Assert.True(Play.Shown("ExchangeDialogView"));
			Assert.Equal(3, User.Furniture[9]);
			Play.Tap("COUNTER_SET(Clone)/BtnUp");
			Play.Tap("DLG_BUTTON(Clone)/BtnExchange");
			Confirm();

			Assert.Equal(1, User.Furniture[8]);
			Assert.Equal(2, User.Furniture[9]);
			Assert.Equal(3, User.Items[1]);
			Assert.Equal(1u, RestaurantWork.Instance.GetFurnitureData(8).num);
			Assert.Equal(2u, RestaurantWork.Instance.GetFurnitureData(9).num);
			Assert.EndsWith("\"" + User.Rich + "\"", Play.Shows(Money));	// the exchange takes no money
		}

		[Fact]
		public void Gift_box_shows_the_server_s_presents_one_is_received_then_all()
		{
			ToRestaurant();
			uint rich = global::UserData.GetRich();
			Play.Tap("BtnMenu");
			Play.TapWhenShown("BarMessage");
			Play.TapWhenShown("BtnGift");
			Play.Until(() => Play.Shown(Gifts + "/SCROLL_LIST(Clone)/Mover/m_prefabItem(Clone)/Base#2"), "listed the presents");
			Assert.EndsWith("\"2\"", Play.Shows(Gifts + "/giftbox/m_prefabInfo(Clone)/Info/ItemNum"));

			Play.TapWhenShown(Gifts + "/SCROLL_LIST(Clone)/Mover/m_prefabItem(Clone)/Base");
			Play.TapWhenShown("GIFT_DETAILS(Clone)/BtnReceive");
			Play.Until(() => Play.Shows(Gifts + "/giftbox/m_prefabInfo(Clone)/Info/ItemNum").EndsWith("\"1\""), "received one");
			Play.TapWhenShown(Gifts + "/giftbox/m_prefabInfo(Clone)");
			Play.Until(() => Play.Shows(Gifts + "/giftbox/m_prefabInfo(Clone)/Info/ItemNum").EndsWith("\"0\""), "received all");
			Settle();

			// the new player's box: two of item 1 and 500 money
			Assert.Equal(rich + 500, global::UserData.GetRich());
			Assert.EndsWith("\"" + (rich + 500) + "\"", Play.Shows(Money));
			Assert.Equal(2, User.Items[1]);

			// the empty box's receive-all does nothing
			Play.TapWhenShown(Gifts + "/giftbox/m_prefabInfo(Clone)");
			Settle();
			Assert.Equal(rich + 500, global::UserData.GetRich());
			Assert.False(Play.Shown("CustomDialogView"));
			Assert.Equal("Restaurant", Application.loadedLevelName);
		}

		[Fact]
		public void Only_the_player_s_own_limits_and_the_store_s_refusals_let_the_game_go_on()
		{
			// the network failing for a moment, and the server refusing what the player asked
			foreach (NetCore.HTTP_ERROR go_on in new[] { NetCore.HTTP_ERROR.ERROR_REQUEST_TIMEOOUT, NetCore.HTTP_ERROR.ERROR_USER_HP_MAX,
				NetCore.HTTP_ERROR.ERROR_USER_NO_STOCK, NetCore.HTTP_ERROR.ERROR_SHOP_NOT_ENOUGH_RICH,
				NetCore.HTTP_ERROR.ERROR_STORE_GOOGLE_INVALID_RECEIPT, NetCore.HTTP_ERROR.ERROR_CLIENT_PURCHASE }) {
				Assert.False(NetworkManager.IsFatalError((uint)go_on), go_on.ToString());
			}
			// what the game cannot go on from: a broken login, request or reply
			foreach (NetCore.HTTP_ERROR fatal in new[] { NetCore.HTTP_ERROR.ERROR_NO_LOGINKEY, NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM,
				NetCore.HTTP_ERROR.ERROR_USER_NO_DATA, NetCore.HTTP_ERROR.ERROR_AUTH, NetCore.HTTP_ERROR.ERROR_PARSE_FAILED,
				NetCore.HTTP_ERROR.ERROR_NULL_RESPONSE, NetCore.HTTP_ERROR.ERROR_MAINTENANCE }) {
				Assert.True(NetworkManager.IsFatalError((uint)fatal), fatal.ToString());
			}
		}
	}
}
