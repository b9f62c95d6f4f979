/*
 * Plays the menus end to end through Play and Program. Each test taps objects by path once they
 * are shown, types into fields, and waits with Play.Until on the dumped UI text, the loaded scene
 * or a busy flag. It then checks what the game saved in UserData or which URLs it opened.
 * Play.Reset stands for quitting and starting again, and StartOnNewDevice for continuing on
 * another device. A #n suffix in a path names the n-th object of that name, so waiting for #2
 * waits until two exist.
 */
using System;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The main menu's own jobs played from the Restaurant with the host's commands (Play), against
	/// the server stand-in: notifications, options, BGM, web pages, the offer wall and the quit dialog, the profile and
	/// PlusPass, the registration code that a web page asks for, and the menus' own refusals.
	/// </summary>
	[Collection("Player")]
	public class MenuJobTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own Play, which
		/// Dispose releases.
		/// </summary>
		readonly Play m_play = new Play();

		public void Dispose()
		{
			m_play.Dispose();
		}

		/// The dialog's text (an error shows its code) and its OK.
		static void DialogSays(string text)
		{
			// Waits until the dialog's dump holds the text in quotes, taps OK until the dialog is
			// gone, then runs 30 more frames before the next step.
			Play.Until(() => Play.Dumped("CustomDialogView").Contains("\"" + text + "\""), "the dialog " + text);
			Play.Until(() => !Play.Shown("CustomDialogView"), "closed the dialog", () => Program.Tap("BtnLargeOK"));
			Program.Frames(30);
		}

		[Fact]
		public void A_notice_opened_shows_its_body_and_is_read()
		{
			m_play.ToRestaurant();
			Play.OpenMenu("BarMessage");
			// The notification button's mark is not hidden, so an unread notice exists before the
			// list is opened.
			Assert.DoesNotContain("(hidden)", Play.Dumped("BtnNotification/m_prefabNotificationMark(Clone)"));
			Play.TapWhenShown("BtnNotification");
			// Waiting for a second item means at least two notices are listed before the first is
			// opened.
			Play.Until(() => Play.Shown("m_prefabItem(Clone)#2"), "listed the notices");
			Assert.Contains("NewIcon", Play.Dumped("m_prefabItem(Clone)"));

			Play.TapWhenShown("m_prefabItem(Clone)");
			Play.Until(() => Play.Shown("ROOT/EBUTTON"), "opened the notice");
			Assert.Contains("NUMBER \"1\"", Play.Dumped("NOTIFICATION_DETAILS(Clone)"));
			Play.TapWhenShown("ROOT/EBUTTON");
			Play.Until(() => !Play.Shown("NOTIFICATION_DETAILS(Clone)"), "closed the notice");
			Play.TapWhenShown("MenuCloseBtn");

			// listed again: the one read has lost its New mark
			Play.OpenMenu("BarMessage");
			Play.TapWhenShown("BtnNotification");
			Play.Until(() => Play.Shown("m_prefabItem(Clone)#2"), "listed the notices again");
			// Only the first item is checked: once read, its dump no longer holds NewIcon.
			Assert.DoesNotContain("NewIcon", Play.Dumped("m_prefabItem(Clone)"));
		}

		[Fact]
		public void A_menu_s_own_refusal_shows_the_game_s_error_and_the_menu_stays()
		{
			m_play.ToRestaurant();
			// the jewel gacha with no jewels
			Play.Until(() => Play.Shown("Mover/m_prefabBannerItem(Clone)#2"), "listed the gachas", () => {
				Program.Tap("BtnLargeOK");
				Program.Tap("BtnGacha");
			});
			Play.TapWhenShown("Mover/m_prefabBannerItem(Clone)#2");
			// The refusal arrives as a dialog showing the game's error code, and the gacha menu is
			// still there to close afterwards.
			DialogSays("6005");
			Program.Frames(60);
			Play.TapWhenShown("GACHA_SELECT(Clone)/BtnClose");

			// a notice deleted, and deleted again before the list comes back
			Play.OpenMenu("BarMessage");
			Play.TapWhenShown("BtnNotification");
			Play.Until(() => Play.Shown("m_prefabItem(Clone)#2"), "listed the notices");
			Play.TapWhenShown("m_prefabItem(Clone)");
			Play.Until(() => Play.Shown("BLANK/EBUTTON"), "opened the notice with its delete button");
			// Two taps in a row: the second delete is sent before the list comes back, and its
			// refusal is the only dialog expected, while the first still removes a notice.
			Play.Tap("BLANK/EBUTTON");
			Play.Tap("BLANK/EBUTTON");
			DialogSays("5002");
			// Exactly one item must be left: the first item shows and the second no longer does.
			Play.Until(() => Play.Shown("m_prefabItem(Clone)") && !Play.Shown("m_prefabItem(Clone)#2"), "the list has shrunk to one");
			Play.TapWhenShown("MenuCloseBtn");

			// an empty security code, which the server can't use
			Play.OpenMenu("BarPlusPass");
			Play.TapWhenShown("PlusPassWindow/TextButton");
			// Next is tapped with the security code field left empty.
			Play.TapWhenShown("PlusPassEditor/BtnNext");
			DialogSays("2142");
			Program.Frames(60);
			// After the error the editor stays open, its security code field still shown.
			Assert.True(Play.Shown("PlusPassEditor/TextFieldSecurityCode"));
		}

		[Fact]
		public void Options_set_in_the_menu_read_back_after_a_restart()
		{
			m_play.ToRestaurant();
			Play.OpenMenu("BarOption");
			Play.TapWhenShown("BtnSettings");
			Play.Until(() => Play.Shown("m_prefabPushNotification(Clone)/BtnOn#2"), "opened the options");
			// Vibration is turned off, message speed set to 2, BGM turned off and both push
			// notification switches turned on, then the menu is closed.
			Play.TapWhenShown("m_prefabVibration(Clone)/BtnOff");
			Play.TapWhenShown("BtnSpeed2");
			Play.TapWhenShown("m_prefabBGMOnOff(Clone)/BtnOff");
			Play.TapWhenShown("m_prefabPushNotification(Clone)/BtnOn");
			Play.TapWhenShown("m_prefabPushNotification(Clone)/BtnOn#2");
			Play.TapWhenShown("MenuCloseBtn");
			Play.Until(() => !Play.Shown("OPTION(Clone)"), "closed the options");

			// the player quits; the next start reads the saved options
			Play.Reset();
			// UserData.Load reads the saved options back; message speed 2 reads back as 255.
			Assert.True(global::UserData.Load());
			Assert.False(global::UserData.GetVibrate());
			Assert.Equal(255, global::UserData.GetMessageSpeed());
			Assert.False(global::UserData.GetBGMOnOff());
		}

		[Fact]
		public void The_BGM_picked_is_the_playlist_that_plays_and_the_last_track_cannot_be_unpicked()
		{
			m_play.ToRestaurant();
			Play.OpenMenu("BarOption");
			Play.TapWhenShown("BtnBgm");
			// A third toggle only exists once all three tracks are listed.
			Play.Until(() => Play.Shown("BtnToggle#3"), "listed the three tracks");
			// Four taps on the first two toggles, with the final tap refused because that track is
			// the last one picked; UserData must then hold the selection {1, 0}.
			Play.TapWhenShown("BtnToggle");
			Play.TapWhenShown("BtnToggle#2");
			Play.TapWhenShown("BtnToggle#2");
			Play.TapWhenShown("BtnToggle");		// the last one picked stays
			Play.TapWhenShown("MenuCloseBtn");
			Play.Until(() => !Play.Shown("BGM(Clone)"), "closed the BGM menu");
			Assert.Equal(new[] { 1, 0 }, global::UserData.GetSelectBGM());

			// the restaurant loaded again (back from the IdolTV) plays the picked track
			Play.TapWhenShown("MAIN(Clone)/MainPanel/BarManager/BtnClose");
			Play.Until(() => !RestaurantManager.Instance.Menus.IsVisible, "closed the main menu");
			// TV2 leaves for the IdolTV scene, and the wait after the return ends only once track
			// 1 is the current entry in the SoundPlayer's queue.
			Play.TapWhenShown("TV2");
			Play.Until(() => Application.loadedLevelName == "IdolTV", "went to the IdolTV");
			Play.Until(() => Application.loadedLevelName == "Restaurant" && RestaurantManager.Instance != null, "came back from the IdolTV");
			SoundPlayer sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			Play.Until(() => sound.GetCurrentIdFromBgmQueue() == 1, "played the picked track");
		}

		[Fact]
		public void Web_pages_open_the_game_s_urls_and_the_game_goes_on_the_quit_asks_first_and_the_offer_wall_opens()
		{
			// ShownUrls is static, so it is cleared before the game starts; the terms page must be
			// among the URLs shown on the way in.
			WebViewKiwi.ShownUrls.Clear();
			m_play.ToRestaurant();
			Assert.Contains(WebViewKiwi.ShownUrls, u => u.Contains("/terms/"));
			Play.OpenMenu("BarHelp");
			Play.TapWhenShown("BtnManual");
			// The manual opens as a web page whose query carries the login key.
			Play.Until(() => WebViewKiwi.ShownUrls.Any(u => u.Contains("/GET_WEB_LINK?loginkey=")), "opened the manual");
			Program.Frames(10);
			Play.TapWhenShown("BtnInquiry");
			// The inquiry page asks first, and Yes goes on.
			Play.Until(() => Play.Shown("BtnYes"), "asked before the inquiry page");
			Play.TapWhenShown("BtnYes");

			// the quit asks first, and No stays
			Play.TapWhenShown("BarOption");
			Program.Frames(10);
			Play.TapWhenShown("BtnQuit");
			// Quitting asks first with its own dialog; No keeps the game running, and the quit
			// button is still shown in the option bar.
			Play.Until(() => Play.Dumped("CustomDialogView").Contains("\"2097211\""), "asked before quitting");
			Play.TapWhenShown("BtnNo");
			Program.Frames(30);
			Assert.True(Play.Shown("MAIN(Clone)/MainPanel/BarManager/BarOption/BtnRoot/BtnQuit"));
			Play.TapWhenShown("MAIN(Clone)/MainPanel/BarManager/BtnClose");
			Play.Until(() => !RestaurantManager.Instance.Menus.IsVisible, "closed the main menu");

			Play.TapWhenShown("TV2");
			Play.Until(() => WebViewKiwi.ShownUrls.Any(u => u.Contains("/GET_WEB_IDOLTV?loginkey=")), "opened the IdolTV page");
			Play.Until(() => Application.loadedLevelName == "Restaurant" && RestaurantManager.Instance != null, "came back from the IdolTV");

			// the recommend bar opens the ad network's offer wall; its menu closes once the wall is closed
			Play.OpenMenu("BarRecommend");
			// Opening the recommend bar makes the offer wall busy at once; the wait then lasts
			// until the wall is closed and its menu is gone.
			Assert.True(ApplilinkNetwork.IsBusy(ApplilinkNetwork.Flags.OPEN_RECOMMEND_LIST), "the offer wall is open");
			Play.Until(() => !ApplilinkNetwork.IsBusy() && !Play.Shown("MenuManager/MenuRecommend"), "closed the offer wall and its menu");

			// the terms agreed are kept for the next start
			Play.Reset();
			Assert.True(global::UserData.Load());
			Assert.True(global::UserData.IsAgreeToTerm());
		}

		[Fact]
		public void The_profile_changed_reads_back_and_the_new_security_code_continues_the_player_elsewhere()
		{
			m_play.ToRestaurant();
			Play.OpenMenu("BarProfile");
			Play.Until(() => Play.Shown("m_prefabLineEdit(Clone)/Button#2"), "opened the profile");
			// Three edits in turn: the first field to P2, the second to S2, then the first to an
			// empty string. The profile read on the other device must still show P2, so the empty
			// name does not replace it.
			foreach (var edit in new[] { new[] { "m_prefabLineEdit(Clone)/Button", "P2" }, new[] { "m_prefabLineEdit(Clone)/Button#2", "S2" }, new[] { "m_prefabLineEdit(Clone)/Button", "" } })
			{
				Play.TapWhenShown(edit[0]);
				Play.Until(() => Play.Shown("EDITOR(Clone)"), "opened the editor");
				Play.Type("type EDITOR(Clone) " + edit[1]);
				Play.TapWhenShown("BtnYes");
				// Each change waits until the editor closes and no HTTP request is pending before
				// the next edit starts.
				Play.Until(() => !Play.Shown("EDITOR(Clone)") && !HttpRequestManager.IsBusy(), "sent the change");
				Program.Frames(10);
			}
			Play.TapWhenShown("PROF_WORDS");
			Play.Until(() => Play.Shown("m_prefabWordsItem(Clone)/Button"), "showed the comments");
			Play.TapWhenShown("m_prefabWordsItem(Clone)/Button");
			Play.Until(() => Play.Shown("EDITOR(Clone)"), "opened the comment's editor");
			Play.Type("type EDITOR(Clone) C2");
			Play.TapWhenShown("BtnYes");
			Play.Until(() => Play.Dumped("m_prefabWordsItem(Clone)/Text").Contains("\"C2\""), "showed the new comment");
			Play.TapWhenShown("MenuCloseBtn");

			Play.OpenMenu("BarPlusPass");
			Play.Until(() => Play.Shown("PlusPassWindow/TextButton"), "opened the PlusPass");
			Play.TapWhenShown("PlusPassWindow/TextButton");
			Program.Frames(10);
			Play.Type("type TextFieldSecurityCode 1234");
			Play.TapWhenShown("PlusPassEditor/BtnNext");
			// The wait ends only once UserData holds the new code and the window is back; the
			// PlusPass is then kept for the other device.
			Play.Until(() => global::UserData.GetSecurityCode() == "1234" && Play.Shown("PlusPassWindow/TextButton"), "changed the security code");
			string pass = global::UserData.GetPlusPass();

			// another device: the old code is refused, the new one continues the player
			m_play.StartOnNewDevice();
			Program.Frames(900);
			Play.TapWhenShown("GameStart");
			Play.TapWhenShown("UsrMenuSelectPlusPass(Clone)/Btn1");
			// The wrong code 0000 goes first; the offer to start anew is declined, and the loop
			// asks again, this time with 1234.
			foreach (string code in new[] { "0000", "1234" })
			{
				Play.Until(() => Play.Shown("TextFieldSecurityCode"), "asked the PlusPass");
				Play.Type("type TextFieldPlusPass " + pass);
				Play.Type("type TextFieldSecurityCode " + code);
				Play.TapWhenShown("UsrMenuInputPlusPass(Clone)/BtnNext");
				if (code == "0000")
				{
					Play.Until(() => Play.Dumped("CustomDialogView").Contains("\"2097227\""), "offered to start anew with the PlusPass");
					Play.TapWhenShown("BtnNo");
					Play.Until(() => !Play.Shown("CustomDialogView"), "closed the dialog");
					Program.Frames(10);
				}
			}
			Play.Until(() => Play.Shown("UsrMenuNormal(Clone)/BtnNext"), "found the player");
			Play.TapWhenShown("UsrMenuNormal(Clone)/BtnNext");
			Play.Until(() => Application.loadedLevelName == "Restaurant" && RestaurantManager.Instance != null, "continued into the restaurant");
			Play.OpenMenu("BarProfile");
			Play.Until(() => Play.Shown("m_prefabLineEdit(Clone)/Button#2"), "opened the profile");
			// The profile and comment changed earlier must read back on the other device.
			string profile = Play.Dumped("MY_PROFILE(Clone)");
			Assert.Contains("\"P2\"", profile);
			Assert.Contains("\"S2\"", profile);
			Play.TapWhenShown("PROF_WORDS");
			Play.Until(() => Play.Dumped("m_prefabWordsItem(Clone)/Text").Contains("\"C2\""), "read back the comment");
		}

		[Fact]
		public void A_page_s_ENTER_INVITECODE_opens_the_registration_code_menu_whose_code_gives_once()
		{
			m_play.ToRestaurant();
			Play.OpenMenu("BarHelp");
			// Typed before the tap, this page command makes the manual's page ask for
			// ENTER_INVITECODE, which opens the registration code menu.
			Play.Type("page ENTER_INVITECODE");
			Play.TapWhenShown("BtnManual");
			Play.Until(() => Play.Shown("MenuRegistrationCode(Clone)/Input/TextField2"), "opened the registration code menu");
			// Three tries, each expecting its own dialog text: code 1111 first gives BGM_04, the
			// same code again gives a different text, and 9999 yet another.
			foreach (string[] code in new[] { new[] { "1111", "BGM_04" }, new[] { "1111", "3110" }, new[] { "9999", "3115" } })
			{
				Play.Type("type MenuRegistrationCode(Clone)/Input/TextField0 " + code[0]);
				Play.Type("type MenuRegistrationCode(Clone)/Input/TextField1 2222");
				Play.Type("type MenuRegistrationCode(Clone)/Input/TextField2 3333");
				Play.TapWhenShown("MenuRegistrationCode(Clone)/Input/BtnNext");
				DialogSays(code[1]);
			}
			Play.TapWhenShown("MenuRegistrationCode(Clone)/Input/BtnReturn");
			// Return closes the registration code menu.
			Assert.False(Play.Shown("Center/MenuRegistrationCode(Clone)"));

			// the BGM menu lists the track the code gave, without a restart, and it can be picked
			Play.TapWhenShown("BarOption");
			Play.TapWhenShown("BtnBgm");
			// A fourth toggle is listed without a restart, and picking it adds 4 to the saved
			// selection.
			Play.TapWhenShown("BtnToggle#4");
			Play.TapWhenShown("MenuCloseBtn");
			Play.Until(() => !Play.Shown("BGM(Clone)"), "closed the BGM menu");
			Assert.Contains(4, global::UserData.GetSelectBGM());
		}
	}
}
