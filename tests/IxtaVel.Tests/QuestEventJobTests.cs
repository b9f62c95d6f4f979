using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using IxtaVel;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// Quests, idols' support points and events, notifications, push flags and the login stamp
	/// through the client's own classes (QuestManager/QuestWork, RestaurantWork and ConditionWork,
	/// IdolWork, NotifyInfoWork, NativeNotificationManager, CommunicateManager's handlers) against
	/// the server stand-in (stubs/Server) started in-process on 127.0.0.1.
	/// </summary>
	[Collection("network")]
	public class QuestEventJobTests : IDisposable
	{
		readonly IxtaVelServer.Program m_server;

		public QuestEventJobTests()
		{
			Player.Reset();
			m_server = LocalServer.Start();
			HttpRequestManager.ClearError();
			CommunicateManager.Initialize();

			// ENTRY, a new account and its profile, as UserAuth makes them.
			var entry = new RequestData(RequestData.TYPE.ENTRY);
			entry.SetCallback(new ReqEntry.CompCbFunc((e, res) => Assert.Equal(0u, e)));
			Send(entry);
			AuthData auth = null;
			var create = new RequestData(RequestData.TYPE.AUTH_CREATE);
			create.SetCallback(new ReqAuth.CompCbFunc((e, res) => auth = res));
			Send(create);
			global::UserData.SetPlusPass(auth.plus_pass);
			global::UserData.SetLoginKey(auth.login_key);
			Assert.Equal(0u, Batch(id => { CommunicateManager.AddRequest(id, Communicate.CREATE_USER_DATA, new Dictionary<string, object> { { "name", "ab" }, { "birthday_m", (byte)4 }, { "birthday_d", (byte)5 } }); CommunicateManager.SetCallback(id, new CommunicateManager.CreateUserDataCallback(e => { })); }));
		}

		public void Dispose()
		{
			Player.Reset();
			m_server.Stop();
		}

		static void Until(Func<bool> done)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 30, "timed out");
				Player.Frame();
				System.Threading.Thread.Sleep(5);
			}
		}

		static void Send(RequestData request)
		{
			Assert.True(HttpRequestManager.AddRequest(request));
			Until(() => HttpRequestManager.IsStarted(request.ID) && !HttpRequestManager.IsBusy());
		}

		/// One request of the batch; returns the error the whole batch got.
		static uint Batch(Action<int> addRequest)
		{
			int id = CommunicateManager.StartCreateRequest();
			addRequest(id);
			var request = CommunicateManager.FinishCreateRequest(id);
			Send(request);
			uint error = HttpRequestManager.IsError() ? HttpRequestManager.GetErrorCode() : 0u;
			HttpRequestManager.ClearError();
			return error;
		}

		/// Runs a Work class's request coroutine (it yields only frames) to its end.
		static void Run(IEnumerator routine)
		{
			Until(() => !routine.MoveNext());
		}

		uint Rich()
		{
			return (uint)m_server.State.Users.Single().Rich;
		}

		// --- quests

		static uint QuestLoad()
		{
			uint? error = null;
			QuestManager.QuestLoad(e => error = e);
			Until(() => error.HasValue);
			return error.Value;
		}

		/// LOCAL_QUEST_COMPLETION as SeqCheckQuestRequest sends it: the complete conditions.
		static void SendCompletes(Dictionary<uint, int> completes)
		{
			Assert.Equal(0u, Batch(id => { CommunicateManager.AddRequest(id, Communicate.LOCAL_QUEST_COMPLETION, completes); CommunicateManager.SetCallback(id, new CommunicateManager.LocalQuestCompletionCallback(RestaurantWork.Instance.CommunicateCbFunc)); }));
		}

		[Fact]
		public void A_completion_sent_again_is_not_paid_twice_and_a_wrong_quest_for_a_key_is_refused()
		{
			uint before = Rich();
			SendCompletes(new Dictionary<uint, int> { { 101u, 1 } });
			SendCompletes(new Dictionary<uint, int> { { 101u, 1 } });
			Assert.Equal(before + 100, Rich());

			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, Batch(id => { CommunicateManager.AddRequest(id, Communicate.LOCAL_QUEST_COMPLETION, new Dictionary<uint, int> { { 103u, 1 } }); CommunicateManager.SetCallback(id, new CommunicateManager.LocalQuestCompletionCallback((e, r) => { })); }));
			Assert.Equal(before + 100, Rich());
		}

		[Fact]
		public void The_progress_check_keeps_the_quests_loaded_and_their_status()
		{
			new GameObject("QuestManager").AddComponent<QuestManager>();
			Assert.Equal(0u, QuestLoad());
			QuestManager.QuestCheckProgress(null);
			Player.Frame();
			Until(() => !QuestWork.IsLoading);
			Assert.False(QuestWork.IsLoadError);
			Assert.True(QuestWork.Accepted(1));
			Assert.Equal(0, QuestWork.GetQuestData(1).progress_now);
			Assert.Equal(1, QuestWork.GetQuestData(1).progress_end);
		}

		// --- stage quests and the theme cooking event

		/// A stage quest's start (action ORDER 1) or end (SUCCESS 2, TIMEOUT 5) as Stage.Manager's
		/// Communicator sends it.
		static uint StageQuest(Communicate code, uint questId, int action)
		{
			var param = new Dictionary<string, object> { { "quest_id", questId }, { "action", action }, { "random_come_idol", 0u } };
			return code == Communicate.NOTIFY_STAGE_QUEST_START
				? Batch(id => { CommunicateManager.AddRequest(id, code, param); CommunicateManager.SetCallback(id, new CommunicateManager.NotifyStageQuestStartCallback((e, r) => { })); })
				: Batch(id => { CommunicateManager.AddRequest(id, code, param); CommunicateManager.SetCallback(id, new CommunicateManager.NotifyStageQuestEndCallback((e, r) => { })); });
		}

		[Fact]
		public void A_stage_quest_pays_its_first_then_its_later_reward_on_success_only_and_unknown_or_unplayed_quests_are_refused()
		{
			uint before = Rich();
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_STAGE_QUEST_NOT_FOUND, StageQuest(Communicate.NOTIFY_STAGE_QUEST_START, 9, 1));
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_STAGE_NOT_HAVING, StageQuest(Communicate.NOTIFY_STAGE_QUEST_END, 1, 2));

			Assert.Equal(0u, StageQuest(Communicate.NOTIFY_STAGE_QUEST_START, 1, 1));
			Assert.Equal(0u, StageQuest(Communicate.NOTIFY_STAGE_QUEST_END, 1, 2));
			Assert.Equal(before + 500, Rich());
			// ended once: not paid twice
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_STAGE_NOT_HAVING, StageQuest(Communicate.NOTIFY_STAGE_QUEST_END, 1, 2));
			Assert.Equal(0u, StageQuest(Communicate.NOTIFY_STAGE_QUEST_START, 1, 1));
			Assert.Equal(0u, StageQuest(Communicate.NOTIFY_STAGE_QUEST_END, 1, 2));
			Assert.Equal(before + 600, Rich());
			// a quest whose time ran out pays nothing
			Assert.Equal(0u, StageQuest(Communicate.NOTIFY_STAGE_QUEST_START, 2, 1));
			Assert.Equal(0u, StageQuest(Communicate.NOTIFY_STAGE_QUEST_END, 2, 5));
			Assert.Equal(before + 600, Rich());
		}

		[Fact]
		public void The_stage_asked_for_comes_with_its_quests_bosses_and_an_unknown_stage_is_refused()
		{
			ResGetStageData got = null;
			Func<uint, uint> stage = stageId => Batch(id => { CommunicateManager.AddRequest(id, Communicate.GET_STAGE_DATA, new Dictionary<string, object> { { "stage_id", stageId } }); CommunicateManager.SetCallback(id, new CommunicateManager.GetStageDataCallback((e, r) => got = r)); });
			Assert.Equal(0u, stage(2));
			Assert.Equal(2u, got.data.stage_id);
			Assert.Equal(new uint[] { 1, 2 }, got.data.boss_info.Select(b => b.boss_id).ToArray());
			Assert.Equal(0u, stage(0));
			Assert.Equal(1u, got.data.stage_id);
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_STAGE_NOT_FOUND, stage(7));
		}

		static uint ThemeBoss(Communicate code, uint bossId)
		{
			var param = new Dictionary<string, object> { { "boss_id", bossId } };
			return code == Communicate.NOTIFY_THEME_COOKING_BOSS_ENTER
				? Batch(id => { CommunicateManager.AddRequest(id, code, param); CommunicateManager.SetCallback(id, new CommunicateManager.NotifyThemeCookingBossEnterCallback((uint e, ref ThemeCooking.ResNotifyThemeCookingBossEnter r) => { })); })
				: Batch(id => { CommunicateManager.AddRequest(id, code, param); CommunicateManager.SetCallback(id, new CommunicateManager.NotifyThemeCookingBossDefeatCallback((uint e, ref ThemeCooking.ResNotifyThemeCookingBossDefeat r) => { })); });
		}

		[Fact]
		public void A_theme_boss_is_beaten_once_after_it_entered_and_unknown_or_unentered_bosses_are_refused()
		{
			uint before = Rich();
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, ThemeBoss(Communicate.NOTIFY_THEME_COOKING_BOSS_DEFEAT, 101));
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, ThemeBoss(Communicate.NOTIFY_THEME_COOKING_BOSS_ENTER, 7));
			Assert.Equal(0u, ThemeBoss(Communicate.NOTIFY_THEME_COOKING_BOSS_ENTER, 101));
			Assert.Equal(0u, ThemeBoss(Communicate.NOTIFY_THEME_COOKING_BOSS_DEFEAT, 101));
			Assert.Equal(before + 200, Rich());
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, ThemeBoss(Communicate.NOTIFY_THEME_COOKING_BOSS_DEFEAT, 101));
			Assert.Equal(before + 200, Rich());
		}

		// --- idols

		/// The support points as SeqNotifyIdolSupportPoint sends them: IsometricMap's
		/// IdolSupportPointByIdolId, idols 1 to 6.
		static uint NotifySupportPoints(int idol1)
		{
			var points = Enumerable.Range(1, 6).ToDictionary(i => i, i => i == 1 ? idol1 : 0);
			return Batch(id => { CommunicateManager.AddRequest(id, Communicate.NOTIFY_IDOL_SUPPORT_POINT, new Dictionary<string, object> { { "idol_support_point", points } }); CommunicateManager.SetCallback(id, new CommunicateManager.NotifyIdolSupportPointCallback(e => { })); });
		}

		static bool Opened(int eventId)
		{
			return IdolWork.GetEventInfo(eventId).isOpened;
		}

		[Fact]
		public void Support_points_notified_raise_the_idol_and_open_its_events_by_rank()
		{
			Run(IdolWork.RequestLoadIdolInfoList());
			Run(IdolWork.RequestLoadEventInfoList());
			Assert.Equal(0, IdolWork.GetIdolInfo(1).friendship);
			Assert.Equal(0, IdolWork.CountNewEvent());
			Assert.Equal(1, IdolWork.GetCurrentRank(10));
			Assert.Equal(new KeyValuePair<int, float>(1, 0.5f), IdolWork.GetCurrentRankProgress(20));

			Assert.Equal(0u, NotifySupportPoints(35));
			Run(IdolWork.RequestLoadIdolInfoList());
			Run(IdolWork.RequestLoadEventInfoList());
			Assert.Equal(35, IdolWork.GetIdolInfo(1).friendship);
			Assert.True(Opened(11) && Opened(12));
			Assert.False(Opened(13) || Opened(21));
			Assert.Equal(2, IdolWork.CountNewEvent());
			Assert.Equal(2, IdolWork.GetStoryEventInfo(1).m_nOpendEventNum);

			// the restaurant's load takes the open events not yet seen
			IdolEventInfoList all = null;
			Assert.Equal(0u, Batch(id => { CommunicateManager.AddRequest(id, Communicate.GET_IDOL_EVENT_ALL); CommunicateManager.SetCallback(id, new CommunicateManager.GetIdolEventAllCallback((uint e, ref IdolEventInfoList r) => all = r)); }));
			Assert.Equal(new[] { 11, 12 }, all.infos.Select(i => i.id).ToArray());
		}

		[Fact]
		public void Negative_support_points_are_refused_and_keep_the_points_held()
		{
			Assert.Equal(0u, NotifySupportPoints(12));
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, NotifySupportPoints(-1));
			Run(IdolWork.RequestLoadIdolInfoList());
			Assert.Equal(12, IdolWork.GetIdolInfo(1).friendship);
		}

		// --- notifications and push flags

		[Fact]
		public void A_notification_listed_is_read_fetched_and_deleted()
		{
			Send(NotifyInfoWork.CreateRequestNotifyInfoList());
			Assert.Equal(new[] { 1, 2 }, NotifyInfoWork.NotifyInfoDictionary.Keys.OrderBy(k => k).ToArray());
			Assert.Equal(2, NotifyInfoWork.CountNewNotifyInfo());
			Assert.True(NotifyInfoWork.NotifyInfoDictionary[2].important);

			uint? read = null;
			Send(NotifyInfoWork.CreateRequestReadData(new[] { 1 }, e => read = e));
			Assert.Equal(0u, read);
			Assert.Equal(1, NotifyInfoWork.CountNewNotifyInfo());

			Send(NotifyInfoWork.CreateRequestNotifyInfoData(new[] { 1 }));
			Assert.True(NotifyInfoWork.NotifyDataDictionary.ContainsKey(1));

			Send(NotifyInfoWork.CreateRequestDeleteData(new[] { 1 }));
			Assert.False(NotifyInfoWork.NotifyInfoDictionary.ContainsKey(1));
			Assert.False(NotifyInfoWork.NotifyDataDictionary.ContainsKey(1));

			Send(NotifyInfoWork.CreateRequestNotifyInfoList());
			Assert.Equal(new[] { 2 }, NotifyInfoWork.NotifyInfoDictionary.Keys.ToArray());
		}

		[Fact]
		public void A_deleted_notification_is_no_longer_given_and_only_unread_important_ones_are_queued()
		{
			Send(NotifyInfoWork.CreateRequestDeleteData(new[] { 1 }));
			HttpRequestManager.ClearError();
			Send(NotifyInfoWork.CreateRequestNotifyInfoData(new[] { 1 }));
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_INFO_DELETED_DATA, HttpRequestManager.GetErrorCode());
			HttpRequestManager.ClearError();

			NotifyInfoWork.ClearImportantInfo();
			Send(NotifyInfoWork.CreateRequestNotifyInfoListForced());
			Assert.Equal(new[] { 2 }, NotifyInfoWork.GetInfosForced().Select(i => i.id).ToArray());
		}

		[Fact]
		public void Push_flags_sent_by_the_notification_manager_come_back_with_the_user_and_unknown_bits_are_refused()
		{
			new GameObject("NativeNotificationManager").AddComponent<NativeNotificationManager>();
			uint? error = null;
			Assert.True(NativeNotificationManager.StartSendPushNotificationFlags(2, e => error = e));
			Until(() => error.HasValue);
			Assert.Equal(0u, error);
			Assert.Equal(2, m_server.State.Users.Single().PushFlags);

			IxtaVel.UserData user = null;
			Assert.Equal(0u, Batch(id => { CommunicateManager.AddRequest(id, Communicate.GET_USER_DATA); CommunicateManager.SetCallback(id, new CommunicateManager.GetUserDataCallback((e, res) => user = res)); }));
			Assert.Equal(2, user.m_nPushNotificationFlags);
			global::UserData.SetPushNotificationFlags(0);
			global::UserData.SetDownloadUserData(user);		// the flags kept on the server are the player's again
			Assert.Equal(2, global::UserData.GetPushNotificationFlags());

			error = null;
			NativeNotificationManager.StartSendPushNotificationFlags(4, e => error = e);
			Until(() => error.HasValue);
			Assert.Equal((uint)NetCore.HTTP_ERROR.ERROR_ILLEGAL_PARAM, error);
			HttpRequestManager.ClearError();
			Assert.Equal(2, m_server.State.Users.Single().PushFlags);
		}

		// --- login stamp

		static IxtaVel.SystemData LoadSystemData()
		{
			IxtaVel.SystemData data = null;
			Assert.Equal(0u, Batch(id => { CommunicateManager.AddRequest(id, Communicate.GET_SYSTEM_DATA); CommunicateManager.SetCallback(id, new CommunicateManager.GetSystemDataCallback((e, res) => data = res)); }));
			return data;
		}

		[Fact]
		public void The_first_load_of_a_day_stamps_it_and_pays_its_bonus_once()
		{
			uint before = Rich();
			var first = LoadSystemData();
			Assert.Equal(before + 100, Rich());
			Assert.Equal(1u, first.login_bonus.history_num);
			Assert.Equal(0u, first.login_bonus.history[0].start_grid);
			Assert.Equal(1u, first.login_bonus.history[0].end_grid);
			var day = first.login_bonus.sheet[0].grid.Single(g => g.grid_number == 1);
			Assert.Equal(LOGIN_BONUS_TYPE.BONUS_RICH, day.item[0].bonus_type);
			Assert.Equal(100u, day.item[0].bonus_num);

			var again = LoadSystemData();
			Assert.Equal(0u, again.login_bonus.history_num);
			Assert.Equal(before + 100, Rich());
		}

		/// A dialog module's prefab with its nine-piece window as the prefab has it (as UiTests).
		static void WindowPrefab(Module.TYPE type)
		{
			Transform win = ((GameObject)Resources.Load("UI/Module/" + type)).transform.FindChild("Window");
			UIBaseWindow window = win.GetComponent<UIBaseWindow>();
			SimpleSprite[] pieces = (SimpleSprite[])typeof(UIBaseWindow).GetField("m_sprites", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
			for (int i = 0; i < pieces.Length; i++) {
				if (pieces[i] == null) {
					pieces[i] = win.FindChild("Piece" + i).GetComponent<SimpleSprite>();
				}
			}
		}

		[Fact]
		public void The_login_stamp_menu_stamps_the_day_then_shows_its_bonus_and_closes_on_ok()
		{
			GameWork.SystemData = LoadSystemData();
			Player.Placeholder("HUDCamera");
			GameObject.Find("HUDCamera/Root").GetComponent<UIController>().transform.FindChild("UIRoot/Center");
			Player.Placeholder("SoundPlayer");
			Player.Placeholder("InputManager");
			Player.Placeholder("ResourceManager");
			var menus = new GameObject("MenuManager").AddComponent<MenuManager>();
			Player.Frame();
			WindowPrefab(Module.TYPE.DLG_TEXT_BOX);
			WindowPrefab(Module.TYPE.DLG_BASE);
			GameObject center = GameObject.Find("UIRoot/Center");

			var events = new List<Menu.EVENT>();
			menus.ShowLoginStampMenu((s, e, a) => events.Add(e));
			Player.Frames(120);
			MenuLoginStampView view = Assert.Single(center.GetComponentsInChildren<MenuLoginStampView>());
			Assert.Equal(1, (int)typeof(MenuLoginStampView).GetField("m_showEffs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view));
			Assert.Empty(center.GetComponentsInChildren<ModDialogLoginBonusInfo>());

			view.OnTappedClose();
			Player.Frames(4);
			Assert.False(view.gameObject.activeInHierarchy);
			Assert.Single(center.GetComponentsInChildren<ModDialogLoginBonusInfo>());
			Assert.DoesNotContain(Menu.EVENT.CLOSE, events);

			Input.SimulateKey(KeyCode.Escape);
			Player.Frames(6);
			Assert.Contains(Menu.EVENT.CLOSE, events);
			Assert.True(Player.LastException == null, "" + Player.LastException);
		}

		// --- event menu

		/// A finger down and up on the control, as EZ GUI's UIManager sends them.
		static void Tap(UIButton btn)
		{
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.type = POINTER_INFO.POINTER_TYPE.TOUCHPAD;
			ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
			btn.OnInput(ref ptr);
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			ptr.isTap = true;
			btn.OnInput(ref ptr);
		}

		/// The list item of a menu view (made from its prefab under the menu root).
		static UIButton ListButton(string view, int index)
		{
			GameObject go = null;
			Until(() => (go = GameObject.Find(view + "(Clone)")) != null && go.GetComponentsInChildren<TabMenu>().Length == 1 && go.GetComponentInChildren<TabMenu>().ScrollList.Count > index);
			return go.GetComponentInChildren<TabMenu>().ScrollList.GetItem(index).transform.GetComponentInChildren<UIButton>();
		}

		[Fact]
		public void The_event_menu_opened_from_the_main_menu_leads_from_an_idol_to_her_open_event_and_leaves_for_its_script()
		{
			Assert.Equal(0u, NotifySupportPoints(35));
			GameWork.SystemData = LoadSystemData();
			IxtaVelHost.Scenes.Register();
			Player.LoadScene("Restaurant");
			// the scene's objects; the restaurant's start, which needs the title's loads, is not run
			RestaurantManager.Instance.enabled = false;

			RestaurantManager.Instance.Menus.ShowEventMenu(true);
			Tap(ListButton("ALBUM", 0));			// idol 1
			Tap(ListButton("EVENTS_V2", 0));		// her event 11, open at rank 1
			Assert.True(Player.LastException == null, "" + Player.LastException);
			GameWork.ScriptParamFromAlbum album = GameWork.GetScriptParamFromAlbum();
			Assert.True(album.isFromAlbum && album.isFromMenu);
			Assert.Equal(11, album.eventId);

			// (the map, never set up without the start, fails as the restaurant is left)
			Until(() => Application.loadedLevelName == "ScriptSequence" && ScenarioCore.GetInstance() != null);
			Assert.Equal(11u, GameWork.GetScriptParamForBoot().eventId);
			Assert.Equal(1, GameWork.GetScriptParamForBoot().idolId);
			GameWork.Clear();
		}
	}
}
