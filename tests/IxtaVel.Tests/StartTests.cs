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
		readonly IxtaVelServer.Program m_server;
		readonly string m_data = Path.Combine(Path.GetTempPath(), "ixtavel-start-" + Guid.NewGuid().ToString("N"));

		public StartTests()
		{
			Player.Reset();
			m_server = LocalServer.Start();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_data);
			Scenes.Register();
		}

		public void Dispose()
		{
			Player.Reset();
			m_server.Stop();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", null);
			try { Directory.Delete(m_data, true); } catch (IOException) { }
		}

		/// Runs frames until the condition holds, doing the step (a tap) every second of game time.
		static void Until(Func<bool> done, string what, Action step = null)
		{
			for (int i = 0; i < 9000 && !done(); i++)
			{
				if (step != null && i % 30 == 29) step();
				Program.Frames(1);
				Assert.True(Player.LastException == null, what + ": " + Player.LastException);
			}
			Assert.True(done(), "never " + what + " (scene " + Application.loadedLevelName + ")");
		}

		static bool Shown(string path)
		{
			return Program.Find(path) != null;
		}

		static void Tap(string path)
		{
			Assert.Null(Program.Tap(path));
		}

		[Fact]
		public void A_new_player_boots_through_the_title_into_the_restaurant()
		{
			ToRestaurant();
			Assert.Single(m_server.State.Users);
			Assert.NotNull(GameObject.Find("HUDCamera/Root/UIRoot/Header/UpperPanel").GetComponent<UpperPanel>());
		}

		[Fact]
		public void In_the_running_restaurant_a_customer_comes_eats_and_pays()
		{
			ToRestaurant();
			uint before = global::UserData.GetRich();
			bool came = false;
			// The news shown on entering is closed with its OK button.
			Until(() => (came |= GameObject.Find("Characters").GetComponentsInChildren<Restaurant.Customer>().Length > 0)
				&& global::UserData.GetRich() > before, "a customer came and paid", () => Program.Tap("BtnLargeOK"));
		}

		[Fact]
		public void The_recipe_list_s_composition_button_opens_the_power_up_and_closing_it_comes_back_to_the_list()
		{
			ToRestaurant();
			GameObject center = GameObject.Find("HUDCamera/Root/UIRoot/Center");
			RestaurantManager.Instance.Menus.ShowRecipeMenu(0, new int[0], null, Restaurant.RECIPE_GENRE.GENRE_JAPANESE);
			Until(() => center.GetComponentsInChildren<MenuRecipeViewWithSort>().Length == 1, "shown the recipe list");
			MenuRecipeViewWithSort list = center.GetComponentsInChildren<MenuRecipeViewWithSort>()[0];

			// the power-up's base list (a MenuRecipeView of its own) takes the recipe list's place
			list.NotifyUIEvent(UI_EVENT.TAP_RECIPE_COMPOSITION);
			Func<MenuRecipeView> baseList = () => Array.Find(center.GetComponentsInChildren<MenuRecipeView>(), v => !(v is MenuRecipeViewWithSort));
			Until(() => baseList() != null, "opened the power-up");
			Assert.False(list.gameObject.activeSelf);

			baseList().NotifyUIEvent(UI_EVENT.TAP_CLOSE);
			Until(() => baseList() == null && list.gameObject.activeSelf, "came back to the recipe list");
			Assert.True(RestaurantManager.Instance.Menus.IsVisible);
			list.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
			Until(() => !RestaurantManager.Instance.Menus.IsVisible, "closed the recipe list");
		}

		void ToRestaurant()
		{
			Player.LoadScene("Boot");
			Until(() => Application.loadedLevelName == "Title", "reached the title");

			Until(() => Shown("UsrMenuSelectPlusPass(Clone)/Btn0"), "asked new or continue", () => Program.Tap("GameStart"));
			Tap("UsrMenuSelectPlusPass(Clone)/Btn0");

			Until(() => Shown("UsrMenuInputProfile(Clone)/BtnNext"), "asked the profile");
			Assert.Null(Program.Type("TextFieldName", "P1"));
			Assert.Null(Program.Type("TextFieldMonth", "4"));
			Assert.Null(Program.Type("TextFieldDay", "5"));
			Tap("UsrMenuInputProfile(Clone)/BtnNext");

			Until(() => Shown("DLG_BUTTON(Clone)/BtnYes"), "asked to confirm the profile");
			Tap("DLG_BUTTON(Clone)/BtnYes");

			// The opening day's login stamp: its sheet is closed as its close button does, then the
			// bonus's dialog with its OK.
			Until(() => Shown("LOGIN_STAMP(Clone)/Panel/BtnClose"), "shown the login stamp");
			Program.Find("LOGIN_STAMP(Clone)").GetComponent<MenuLoginStampView>().OnTappedClose();
			Until(() => Shown("BtnLargeOK"), "shown the login bonus");
			Tap("BtnLargeOK");

			Until(() => Application.loadedLevelName == "Restaurant" && RestaurantManager.Instance != null, "reached the restaurant");
		}
	}
}
