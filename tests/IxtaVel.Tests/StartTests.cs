using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The start as a player makes it: the host's scene table (stubs/Host) in the Unity stand-in,
	/// against the server stand-in started in-process on 127.0.0.1, a new player pressing through
	/// the title (start, new account, profile, confirm, login stamp) into the Restaurant scene,
	/// where customers come, eat and pay.
	/// </summary>
	[Collection("Player")]
	public class StartTests : IDisposable
	{
		readonly Play m_play = new Play();

		public void Dispose()
		{
			m_play.Dispose();
		}

		[Fact]
		public void A_new_player_boots_through_the_title_into_the_restaurant()
		{
			ToRestaurant();
			Assert.Single(m_play.Server.State.Users);
			Assert.NotNull(GameObject.Find("HUDCamera/Root/UIRoot/Header/UpperPanel").GetComponent<UpperPanel>());
		}

		[Fact]
		public void In_the_running_restaurant_a_customer_comes_eats_and_pays()
		{
			ToRestaurant();
			// the server's player a serving short of the next level, half the action points spent
			var user = m_play.Server.State.Users[0];
			user.Exp = user.NextLevelExp - 1;
			user.Hp = IxtaVelServer.State.HpMax / 2;
			uint before = global::UserData.GetRich();
			bool came = false;
			// A dialog that comes up on its own is closed with its OK button.
			Play.Until(() => (came |= GameObject.Find("Characters").GetComponentsInChildren<Restaurant.Customer>().Length > 0)
				&& global::UserData.GetRich() > before && Play.Dumped("HUDCamera/Root/UIRoot/Center").Contains("131075"),
				"a customer came and paid, and the level up shown", () => Program.Tap("BtnLargeOK"));
			// the header shows the level the reply gave, and the action points given back in full
			Program.Frames(1);
			Assert.EndsWith("\"" + user.Level + "\"", Play.Shows("Header/Status/Level/GaugeLevelNum"));
			Assert.Equal(Play.Number("Header/Status/ActionPoint/GaugeActionPointMax"), Play.Number("Header/Status/ActionPoint/GaugeActionPointCurrent"));
		}

		[Fact]
		public void The_reboot_keeps_the_player()
		{
			ToRestaurant();
			string pass = global::UserData.GetPlusPass();
			Play.OpenMenu("BarOption");
			Play.TapWhenShown("BtnQuit");
			Play.TapWhenShown("BtnYes");
			Play.Until(() => Application.loadedLevelName == "Title", "rebooted to the title");
			// a new player would be asked the terms and new or continue, and never reach the restaurant
			Play.Until(() => Application.loadedLevelName == "Restaurant", "came back to the restaurant", () => Program.Tap("GameStart"));
			Assert.Equal(pass, global::UserData.GetPlusPass());
			Assert.Single(m_play.Server.State.Users);
		}

		[Fact]
		public void Quitting_keeps_the_money_the_guests_paid()
		{
			ToRestaurant();
			const string money = "HUDCamera/Root/UIRoot/Header/Status/GameMoney";
			long shown = Play.Number(money);
			Play.Until(() => Play.Number(money) > shown && Play.NoneEating(), "guests ate and paid", () => Program.Tap("BtnLargeOK"));
			shown = Play.Number(money);
			Assert.False(Program.Command("quit"));
			m_play.StartAgain();
			// the restaurant's login asked and answered, before a new guest can pay
			bool asked = false;
			Play.Until(() => Application.loadedLevelName == "Restaurant" && (asked |= Play.Shown("AccessIcon(Clone)")) && !Play.Shown("AccessIcon(Clone)"),
				"came back to the restaurant", () => Program.Tap("GameStart"));
			Assert.Equal(shown, Play.Number(money));
		}

		[Fact]
		public void The_back_key_asks_on_the_title_and_in_the_restaurant_and_closes_a_menu()
		{
			Player.LoadScene("Boot");
			Play.Until(() => Play.Shown("DLG_TEXT_BOX(Clone)"), "asked to quit", () => Play.Type("back"));
			Assert.Contains("2097212", Play.Shows("DLG_TEXT_BOX(Clone)"));
			Play.TapWhenShown("BtnNo");
			Play.Until(() => !Play.Shown("DLG_TEXT_BOX(Clone)"), "closed the question");
			Assert.True(Play.Shown("GameStart") && Application.loadedLevelName == "Title");

			ToRestaurant();
			Play.Type("back");
			Play.Until(() => Play.Shown("DLG_TEXT_BOX(Clone)"), "asked to reboot");
			Assert.Contains("2097211", Play.Shows("DLG_TEXT_BOX(Clone)"));
			Play.Type("back");
			Play.Until(() => !Play.Shown("DLG_TEXT_BOX(Clone)"), "closed the question");

			// the gacha closes at once: the same key must not ask to reboot too
			Play.Type("tap BtnGacha");
			Play.Until(() => Play.Shown("Mover/m_prefabBannerItem(Clone)#3"), "listed the gachas");
			// back answers the draw's question No, and the gacha then takes the key again
			Play.Type("tap Mover/m_prefabBannerItem(Clone)");
			Play.Until(() => Play.Shown("DialogViewLyt/composer/root/ROOT/EBUTTON"), "asked to confirm the draw");
			Play.Type("frames 30");
			Play.Type("back");
			Play.Until(() => !Play.Shown("DialogViewLyt/composer/root/ROOT/EBUTTON"), "answered the question");
			Play.Type("back");
			Play.Type("frames 30");
			Assert.False(Play.Shown("GACHA_SELECT(Clone)") || Play.Shown("DLG_TEXT_BOX(Clone)"));
			Assert.Equal("Restaurant", Application.loadedLevelName);
		}

		void ToRestaurant()
		{
			m_play.ToRestaurant();
		}
	}
}
