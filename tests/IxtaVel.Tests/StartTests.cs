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

		static void Until(Func<bool> done, string what, Action step = null)
		{
			Play.Until(done, what, step);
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
			m_play.ToRestaurant();
		}
	}
}
