using System;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The prefabs' controls as the host holds them (stubs/Host/Controls.cs), pressed with the
	/// host's own taps from the Restaurant: the main menu's bars and their buttons, and layout
	/// edit's panels down to the save slots that the game finds by name.
	/// </summary>
	[Collection("Player")]
	public class MenuControlsTests : IDisposable
	{
		readonly Play m_play = new Play();

		public void Dispose()
		{
			m_play.Dispose();
		}

		/// The Restaurant with the news shown on entering closed.
		void ToRestaurant()
		{
			m_play.ToRestaurant();
			Play.Until(() => Play.Shown("BtnLargeOK"), "shown the news");
			Play.Tap("BtnLargeOK");
			Play.Until(() => !Play.Shown("BtnLargeOK"), "closed the news");
		}

		[Fact]
		public void A_main_menu_bar_brings_in_its_own_buttons_and_the_gift_button_opens_the_gift_box()
		{
			ToRestaurant();
			Play.Tap("BtnMenu");
			Play.Until(() => Play.Shown("BarMessage") && !Play.Shown("BtnGift"), "opened the main menu, no bar open");

			Play.Tap("BarFriend");
			Play.Until(() => Play.Shown("BarFriend/BtnRoot/BtnFriend"), "the friend bar's buttons");
			Play.Tap("BarMessage");
			Play.Until(() => Play.Shown("BarMessage/BtnRoot/BtnGift") && !Play.Shown("BtnFriend"), "the message bar's buttons in place of the friend bar's");

			Play.Tap("BtnGift");
			Play.Until(() => GameObject.Find("HUDCamera/Root/UIRoot/Center").GetComponentsInChildren<MenuGiftBoxView>().Length == 1, "opened the gift box");
		}

		[Fact]
		public void Layout_edit_s_save_start_shows_the_slots_and_a_picked_slot_offers_its_save_button()
		{
			ToRestaurant();
			Play.Tap("BtnLayout");
			Play.Until(() => Play.Shown("LowerLayoutBasePanel/LowerPanelManager/LytEdit/BtnChangeLayout"), "layout edit's buttons");
			Assert.False(Play.Shown("MainButton/BtnMenu"));

			Play.Tap("BtnChangeLayout");
			Play.Tap("BtnStartLayoutSave");
			Play.Until(() => Play.Shown("LytEditLayoutSaveLoadCenter/BtnNowLayoutSave"), "shown the save slots");
			Play.Tap("LytEditLayoutSaveLoadCenter/BtnLayout1");
			Play.Until(() => Play.Shown("LytEditLayoutSaveLoad/BtnSaveLayout"), "offered the save button");
		}
	}
}
