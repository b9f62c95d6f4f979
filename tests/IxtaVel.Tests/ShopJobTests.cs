using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IxtaVel;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The shop jobs through the game's own classes: the request coroutines of GachaWork,
	/// CompositionWork and ItemWork, the requests MenuExchange sends, and the gift box filling
	/// PresentWork, against the server stand-in (stubs/Server) started in-process on 127.0.0.1 for a
	/// new player.
	/// </summary>
	[Collection("network")]
	public class ShopJobTests : IDisposable
	{
		readonly IxtaVelServer.Program m_server;

		public ShopJobTests()
		{
			m_server = LocalServer.Start();
			HttpRequestManager.ClearError();
			CommunicateManager.Initialize();

			// a new player, as UserAuth makes one, with the recipes the title loads
			uint error = 1;
			var entry = new RequestData(RequestData.TYPE.ENTRY);
			entry.SetCallback(new ReqEntry.CompCbFunc((e, res) => error = e));
			Send(entry);
			Assert.Equal(0u, error);
			AuthData auth = null;
			var create = new RequestData(RequestData.TYPE.AUTH_CREATE);
			create.SetCallback(new ReqAuth.CompCbFunc((e, res) => { error = e; auth = res; }));
			Send(create);
			Assert.Equal(0u, error);
			global::UserData.SetLoginKey(auth.login_key);
			Assert.Equal(0u, Batch(Communicate.CREATE_USER_DATA, new Dictionary<string, object> { { "name", "ab" } },
				id => CommunicateManager.SetCallback(id, new CommunicateManager.CreateUserDataCallback(e => { }))));
			LoadRecipes();
		}

		public void Dispose()
		{
			HttpRequestManager.ClearError();
			m_server.Stop();
		}

		static void Until(Func<bool> done)
		{
			var clock = Stopwatch.StartNew();
			while (!done()) {
				Assert.True(clock.Elapsed.TotalSeconds < 30, "request timed out");
				Thread.Sleep(5);
			}
		}

		static void Send(RequestData request)
		{
			Assert.True(HttpRequestManager.AddRequest(request));
			Until(() => HttpRequestManager.IsStarted(request.ID) && !HttpRequestManager.IsBusy());
		}

		/// Runs a Work class's request coroutine as the game's StartCoroutine does, a frame a step.
		static void Run(IEnumerator job)
		{
			Until(() => !job.MoveNext());
		}

		/// Sends one request as the menus do and gives the error of the batch (then cleared).
		static uint Batch(Communicate code, Dictionary<string, object> param, Action<int> setCallback)
		{
			int id = CommunicateManager.StartCreateRequest();
			if (param != null) {
				CommunicateManager.AddRequest(id, code, param);
			} else {
				CommunicateManager.AddRequest(id, code);
			}
			setCallback(id);
			Send(CommunicateManager.FinishCreateRequest(id, false));
			uint error = HttpRequestManager.IsError() ? HttpRequestManager.GetErrorCode() : 0u;
			HttpRequestManager.ClearError();
			return error;
		}

		static uint LastError()
		{
			uint error = HttpRequestManager.IsError() ? HttpRequestManager.GetErrorCode() : 0u;
			HttpRequestManager.ClearError();
			return error;
		}

		/// The recipes, furniture and system data (the cap on a recipe's count) as the title loads them.
		static void LoadRecipes()
		{
			Assert.Equal(0u, Batch(Communicate.GET_SYSTEM_DATA, null, id => CommunicateManager.SetCallback(id,
				new CommunicateManager.GetSystemDataCallback((e, res) => GameWork.SystemData = res))));
			Assert.Equal(0u, Batch(Communicate.GET_RECIPE_LIST, null, id => CommunicateManager.SetCallback(id,
				new CommunicateManager.GetRecipeListCallback((e, res) => RestaurantWork.Instance.SetRecipeList(res)))));
			Assert.Equal(0u, Batch(Communicate.GET_FURNITURE_LIST, null, id => CommunicateManager.SetCallback(id,
				new CommunicateManager.GetFurnitureListCallback((e, res) => RestaurantWork.Instance.SetFurnitureList(res)))));
		}

		static SimpleUserData User()
		{
			SimpleUserData user = null;
			Assert.Equal(0u, Batch(Communicate.GET_SIMPLE_USER_DATA, null, id => CommunicateManager.SetCallback(id,
				new CommunicateManager.GetSimpleUserDataCallback((e, res) => user = res))));
			return user;
		}

		static uint ItemNum(uint item)
		{
			Run(ItemWork.RequestLoadItemNum());
			Assert.Equal(0u, LastError());
			return ItemWork.GetItemNum(item);
		}

		static uint Buy(uint product)
		{
			ItemWork.ExchangeItemShopProductReserve(product);
			Until(() => ItemWork.Reserved && !HttpRequestManager.IsBusy());
			if (HttpRequestManager.IsError()) {
				return LastError();
			}
			ItemWork.ExchangeItemShopProductConfirm();
			Until(() => ItemWork.Comfirmed && !HttpRequestManager.IsBusy());
			return LastError();
		}

		static uint Use(uint item)
		{
			ItemWork.UseFiniteItemReserve(item);
			Until(() => ItemWork.Reserved && !HttpRequestManager.IsBusy());
			if (HttpRequestManager.IsError()) {
				return LastError();
			}
			ItemWork.UseFiniteItemConfirm();
			Until(() => ItemWork.Comfirmed && !HttpRequestManager.IsBusy());
			return LastError();
		}

		static uint PowerUp(int base_id, params int[] add)
		{
			var param = new Composition.PowerUpParam { base_id = base_id };
			add.CopyTo(param.add_ids, 0);
			Run(CompositionWork.RequestPowerup(param));
			return LastError();
		}

		static PresentInfoList Presents()
		{
			var list = new PresentInfoList();
			Assert.Equal(0u, Batch(Communicate.GET_USER_PRESENT_LIST, null, id => CommunicateManager.SetCallback(id,
				new CommunicateManager.GetUserPresentListCallback((uint e, ref PresentInfoList res) => {
					// what the gift box keeps for MenuGiftBoxView
					PresentWork.Clear();
					PresentWork.SetPresentMax(res.box_max);
					for (int i = 0; i < res.nums; i++) {
						PresentWork.SetPresentInfo(res.infos[i]);
					}
					list = res;
				}))));
			return list;
		}

		static uint ReserveAllPresents()
		{
			return Batch(Communicate.RESERVE_USER_PRESENT_ALL, null, id => CommunicateManager.SetCallback(id,
				new CommunicateManager.ReserveUserPresentAllCallback((uint e, ref ReservePresentInfo res) => { })));
		}

		[Fact]
		public void Money_short_draws_and_buys_are_refused_and_charge_nothing()
		{
			// no jewels yet: the jewel gacha is refused at the reserve and leaves no reserve text
			Run(GachaWork.RequestReserveGacha(2));
			Assert.Equal((uint)NetCore.HTTP_ERROR.SSL_ERROR_GACHA_NOT_ENOUGH_JEWEL, LastError());
			Assert.Equal(string.Empty, GachaWork.ReserveText);
			// a draw that was not reserved gives nothing
			Run(GachaWork.RequestDrawGacha(2));
			Assert.Equal((uint)NetCore.HTTP_ERROR.SSL_ERROR_GACHA_NO_RESERVE, LastError());
			Assert.Null(GachaWork.Result);
			// the opening day's stamp (100) goes on a money gacha, leaving a new player's 1000 rich
			Run(GachaWork.RequestReserveGacha(1));
			Run(GachaWork.RequestDrawGacha(1));

			// 1000 rich buys three items at 300, not a fourth
			for (int i = 0; i < 3; i++) {
				Assert.Equal(0u, Buy(2));
			}
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_SHOP_NOT_ENOUGH_RICH, Buy(2));
			Assert.Equal(3u, ItemNum(2));
			Assert.Equal(100u, User().rich_now);
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_COMP_SHORTAGE_COST, PowerUp(1, 2, 3));
			Assert.Null(CompositionWork.GetPowerUpResult());
		}

		[Fact]
		public void Items_and_furniture_not_held_cannot_be_used()
		{
			// full action points: nothing to restore; no item held: nothing to use
			Assert.Equal(0u, Buy(1));
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_USER_HP_MAX, Use(1));
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_USER_NO_STOCK, Use(2));
			Assert.Equal(1u, ItemNum(1));

			var entry = new Dictionary<ushort, ushort> { { 1, 1 } };
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_USER_NO_STOCK, Batch(Communicate.EXCHANGE_FROM_FURNITURE_RESERVE,
				new Dictionary<string, object> { { "ex_data", entry } },
				id => CommunicateManager.SetCallback(id, new CommunicateManager.ExchangeFromFurnitureReserveCallback((e, res) => { }))));
		}

		[Fact]
		public void An_empty_gift_box_has_nothing_to_receive_and_receiving_needs_a_reserve()
		{
			Presents();
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_USER_NO_RESERVE, Batch(Communicate.RECEIVE_USER_PRESENT_ALL, null,
				id => CommunicateManager.SetCallback(id, new CommunicateManager.ReceiveUserPresentAllCallback((uint e, ref ReceivePresentList res) => { }))));
			// each present taken on its own, then the box is empty
			foreach (PresentInfo p in Presents().infos) {
				Assert.Equal(0u, Batch(Communicate.RECEIVE_USER_PRESENT, new Dictionary<string, object> { { "present_id", p.present_id } },
					id => CommunicateManager.SetCallback(id, new CommunicateManager.ReceiveUserPresentCallback(e => { }))));
			}
			PresentInfoList box = Presents();
			Assert.Equal(0, box.nums);
			Assert.Null(box.infos);
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_USER_NO_STOCK, ReserveAllPresents());
		}
	}
}
