using System;
using System.Diagnostics;
using System.Linq;
using IxtaVelHost;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// Quests, stage quests with their bosses and the theme cooking event, played from the Restaurant
	/// with the host's typed commands against the server stand-in (stubs/Server) in-process.
	/// </summary>
	[Collection("Player")]
	public class QuestStageThemeJobTests : IDisposable
	{
		readonly Play m_play = new Play();

		public void Dispose()
		{
			m_play.Dispose();
		}

		long Rich()
		{
			return m_play.Server.State.Users.Single().Rich;
		}

		/// Closes the dialogs shown (the news, a theme boss's reward) with their OK.
		static void CloseDialogs()
		{
			Play.Until(() => !Play.Shown("BtnLargeOK"), "closed the dialogs", () => Program.Tap("BtnLargeOK"));
		}

		/// The Restaurant open: the news shown on entering closed.
		void ToOpenRestaurant()
		{
			m_play.ToRestaurant();
			CloseDialogs();
		}

		/// The main menu's quest bar: the quest check runs, then the quest list opens.
		static void OpenQuests()
		{
			Play.Until(() => Play.Shown("BarQuest"), "opened the main menu", () => Program.Tap("BtnMenu"));
			Play.Tap("BarQuest");
		}

		[Fact]
		public void Serving_the_asked_recipe_clears_the_quest_with_its_result_and_reward_and_the_next_quest_appears()
		{
			m_play.ToRestaurant();
			Play.Until(() => ConditionWork.Instance.IsComp(), "served recipe 1", () => Program.Tap("BtnLargeOK"));
			CloseDialogs();
			uint before = global::UserData.GetRich();
			OpenQuests();
			Play.Until(() => Play.Shown("DLG_TITLE(Clone)/QuestResult"), "shown the quest's result");
			Play.Tap("BtnLargeOK");
			Play.Until(() => Play.Shown("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"), "shown its reward");
			Assert.Contains("\"100\"", Play.Shows("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"));
			Assert.True(global::UserData.GetRich() >= before + 100);
			Play.Tap("BtnLargeOK");
			Play.Until(() => Play.Shown("QuestPopDialogView/MenuQuestDetailsView(Clone)/BtnClose"), "shown the next quest");
			Play.Tap("QuestPopDialogView/MenuQuestDetailsView(Clone)/BtnClose");
			Play.Until(() => Play.Shown("Mover/m_prefabQuestItem(Clone)/Name"), "shown the quest list");
			Assert.Contains("\"335544323\"", Play.Shows("Mover/m_prefabQuestItem(Clone)/Name"));

			// the next quest: a guest comes in
			Play.Tap("QUESTS(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/MENU_BUTTON(Clone)/BtnClose");
			Play.Until(() => ConditionWork.Instance.IsComp(), "a guest came in");
			long rich = Rich();
			OpenQuests();
			Play.Until(() => Play.Shown("DLG_TITLE(Clone)/QuestResult"), "shown the next quest's result");
			Play.Tap("BtnLargeOK");
			Play.Until(() => Play.Shown("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"), "shown its reward");
			Assert.Contains("\"200\"", Play.Shows("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"));
			Assert.True(Rich() >= rich + 200);
		}

		/// From the quest list: the boss list's first quest (or the row given), applied for.
		static void StartFirstStageQuest(string row = "Mover/m_prefabListItem(Clone)")
		{
			Play.Until(() => Play.Shown("QUESTS(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/MENU_BUTTON(Clone)/BtnClose"), "shown the quest list",
				() => { Program.Tap("BtnLargeOK"); Program.Tap("QuestPopDialogView/MenuQuestDetailsView(Clone)/BtnClose"); });
			Play.Tap("QUESTS(Clone)/ToBossBtn");
			Play.Until(() => Play.Shown("Mover/m_prefabListItem(Clone)"), "shown the boss list");
			// the first row, a quest not yet tried, shows its New icon alone
			Assert.Equal(new[] { "NewIcon" }, new[] { "NewIcon", "ClearIcon", "TryingIcon" }.Where(i => !Play.Shows("Mover/m_prefabListItem(Clone)/" + i).EndsWith("(hidden)")));
			Play.Tap(row);
			Play.Until(() => Play.Shown("BtnApply"), "shown the quest's details");
			Play.Tap("BtnApply");
		}

		/// The theme cooking boss came, ate and was beaten: its reward is shown.
		static void ThemeBossBeaten()
		{
			Play.Until(() => Play.Shown("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"), "the theme boss came, ate and was beaten");
			Assert.Contains("\"200\"", Play.Shows("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"));
		}

		[Fact]
		public void Once_the_theme_event_is_over_a_stage_quest_s_boss_comes_and_served_clears_it_with_its_reward_and_a_quest_whose_time_ran_out_fails()
		{
			ToOpenRestaurant();
			ThemeBossBeaten();
			CloseDialogs();
			OpenQuests();
			StartFirstStageQuest();
			Play.Until(() => GameObject.Find("Characters").GetComponentsInChildren<Restaurant.Customer>().Any(c => c.CustomerInfo.IsBoss), "the boss came");
			long rich = Rich();
			Play.Until(() => Play.Shown("StageResult/Success"), "the boss ate and the quest was cleared");
			Program.Frames(2);	// its controls settled: won, it has no retry
			Assert.DoesNotContain("BtnRetry", Play.Dumped("ChallengeQuestResultDialogView(Clone)"));
			Assert.True(Rich() >= rich + 500);
			Play.Tap("ChallengeQuestResultDialogView(Clone)/Root/root/DLG_BUTTON(Clone)/BtnLargeOK");
			Play.Until(() => Play.Shown("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"), "shown its reward");
			Assert.Contains("\"500\"", Play.Shows("DLG_GET_ITEM(Clone)/root/QUANTITY(Clone)"));
			Play.Tap("BtnLargeOK");

			// the cleared quest comes last in the list: the first is the one of 3 seconds
			OpenQuests();
			StartFirstStageQuest();
			Play.Until(() => RestaurantManager.Instance.StageManager.CurrentQuestId == 2, "started the timed quest");
			// its boss can not be satisfied: the quest fails when the boss has eaten, or when its
			// time has run out and the quest check (the quest menu) hears of it
			var clock = Stopwatch.StartNew();
			Play.Until(() => clock.Elapsed.TotalSeconds > 4 || Play.Shown("StageResult/Failure"), "its time ran out");
			// (the failure may still come up meanwhile: the menu does not open under it)
			Play.Until(() => Play.Shown("BarQuest") || Play.Shown("StageResult/Failure"), "opened the main menu", () => Program.Tap("BtnMenu"));
			if (!Play.Shown("StageResult/Failure"))
			{
				Play.Tap("BarQuest");
				Play.Until(() => Play.Shown("QUESTS(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/MENU_BUTTON(Clone)/BtnClose"), "shown the quest list");
				Play.Tap("QUESTS(Clone)/AnchorTabMenu/m_prefabTabMenu(Clone)/root/MENU_BUTTON(Clone)/BtnClose");
			}
			Play.Until(() => Play.Shown("StageResult/Failure"), "shown the failure");
			RetryRefused();
			Assert.False(RestaurantManager.Instance.IsBossMode);
		}

		/// The failure's retry costs a jewel: with none the game's error shows and the quest is not retried.
		static void RetryRefused()
		{
			Play.Until(() => Play.Shown("ChallengeQuestResultDialogView(Clone)/Root/Failure/BtnRetry"), "shown the retry");
			Play.Tap("ChallengeQuestResultDialogView(Clone)/Root/Failure/BtnRetry");
			Play.Until(() => Play.Dumped("CustomDialogView").Contains("\"2068\""), "refused the retry");
			Play.Tap("BtnLargeOK");
			Play.Until(() => !RestaurantManager.Instance.IsBossMode, "the quest ended");
			Program.Frames(300);
		}

		[Fact]
		public void A_stage_quest_whose_time_ran_out_as_its_battle_started_fails_once_and_its_retry_is_refused()
		{
			ToOpenRestaurant();
			ThemeBossBeaten();
			CloseDialogs();
			OpenQuests();
			// the server's log: its end notices
			var log = new System.IO.StringWriter();
			var stdout = Console.Out;
			Console.SetOut(System.IO.TextWriter.Synchronized(log));
			try
			{
				StartFirstStageQuest("Mover/m_prefabListItem(Clone)#2");	// the quest of 3 seconds
				Play.Until(() => RestaurantManager.Instance.StageManager.CurrentQuestId == 2, "started the timed quest");
				// its time runs out before the battle's start asks the quest check, which ends it
				System.Threading.Thread.Sleep(4000);
				RetryRefused();
			}
			finally
			{
				Console.SetOut(stdout);
			}
			Assert.Null(Player.LastException);
			Assert.False(Play.Shown("CustomDialogView"));
			Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("server: communicate 0x2103"));
		}

		[Fact]
		public void The_theme_cooking_event_s_info_opens_from_the_hud_serving_gains_points_shown_there_and_its_boss_is_beaten()
		{
			ToOpenRestaurant();
			Play.Until(() => Play.Shown("THEME_COOKING_EVENT_INFO(Clone)/composer/root/ROOT/EBUTTON"), "opened the event's info",
				() => { Program.Tap("BtnLargeOK"); Program.Tap("ThemeCookingInfo/BtnInfo"); });
			Play.Tap("THEME_COOKING_EVENT_INFO(Clone)/composer/root/ROOT/EBUTTON");
			Play.Until(() => !Play.Shown("THEME_COOKING_EVENT_INFO(Clone)"), "closed the event's info");

			ThemeBossBeaten();
			uint points = global::UserData.GetThemeCookingEventPointForDisp();
			Assert.True(points > 0);
			Assert.Contains("\"" + points + "\"", Play.Shows("ThemeCookingInfo/m_eventPoint"));
		}
	}
}
