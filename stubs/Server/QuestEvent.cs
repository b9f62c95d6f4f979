// Part of the stand-in for the game's server (see Program.cs): quests and their local conditions,
// idols' support points, events and skinship, notifications, push flags and the login stamp, each reply in
// the shape its reader in the client reads (CommunicateManager*.cs, RestaurantWork, NotifyInfoWork).
// Master data is ids and numbers; text fields are empty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace IxtaVelServer
{
	public static partial class Communicate
	{
		const uint LOCAL_QUEST_LIST = 0x0100, LOCAL_QUEST_LIST_ADD = 0x0101, LOCAL_QUEST_LIST_DEL = 0x0102,
			LOCAL_QUEST_COMPLETION = 0x0103, INFO_READ = 0x0702, INFO_DELETE = 0x0703, CHECK_QUEST = 0x1102,
			NOTIFY_IDOL_SUPPORT_POINT = 0x1310, GET_IDOL_EVENT_ALL = 0x1400, GET_TELOP_LIST = 0x1501,
			START_SKINSHIP = 0x1405;
		const uint ERROR_INFO_NOT_FOUND = 0x5000, ERROR_INFO_DELETED_DATA = 0x5002;

		/// <summary>A quest: one local condition (ConditionWork's cid, first and second value), its
		/// reward in rich (Quest.RewardType.Rich), and the quest it opens when cleared.</summary>
		class QuestDef
		{
			public int Id, Key, Cid, Param1, Param2, Rich, Next;
		}

		// Quest 1: serve recipe 1 (ConditionWork EAT_RESULT, rating at least 1); it opens quest 3:
		// a guest comes in (CUSTOMER_ACTION, ACTION_TYPE.ENTER + 1).
		static readonly QuestDef[] Quests = {
			new QuestDef { Id = 1, Key = 101, Cid = 268, Param1 = 1, Param2 = 1, Rich = 100, Next = 3 },
			new QuestDef { Id = 3, Key = 103, Cid = 267, Param1 = 1, Param2 = 0, Rich = 200, Next = 0 },
		};
		const int QuestFirst = 1;
		const int RewardRich = 6;		// Quest.RewardType.Rich
		const int QuestStarted = 0, QuestComplete = 1;	// Quest.Status

		// Support point ranks (1..3): the points each needs. Each idol has one event a rank, id
		// cid * 10 + rank, open once the idol's points reach the rank.
		static readonly int[] RankPoints = { 10, 30, 60 };
		// Support params of the furniture (id -> points for idols 1..6) as GET_FURNITURE_LIST sends
		// them: the layout's tables and chairs support idol 1. Others give none.
		static readonly Dictionary<int, int[]> FurnitureSupport = new Dictionary<int, int[]> {
			{ 4, new[] { 6, 0, 0, 0, 0, 0 } }, { 5, new[] { 2, 0, 0, 0, 0, 0 } },
		};
		// The scripts the client ships under Resources/Scenario/Bin: every story event plays
		// EventScript; a skinship (IDOL_EVENT_TYPE.SKINSHIP, id cid * 10) plays SkinshipScript.
		const string EventScript = "event_01", SkinshipScript = "skinship_01";
		const int EventOnce = 1, EventSkinship = 2;
		const int SkinshipBest = 3;	// ScenarioController.SkinshipResultParam.lastMode: 0..3
		// Notifications: id, important.
		static readonly int[][] Infos = { new[] { 1, 0 }, new[] { 2, 1 } };
		const int InfoStamp = 1500000000;
		// Login stamp: one sheet of 7 days; day n gives n * 100 rich (LOGIN_BONUS_TYPE.BONUS_RICH).
		// The sheet and its slots have texture id 0, the view's default frame.
		const int StampDays = 7, StampRich = 100, BonusRich = 4;
		const int PushFlagBits = 3;		// PUSH_NOTIFICATION_TYPE NOTIFICATION, HP_RECOVER

		/// <summary>What these jobs keep per user.</summary>
		class Progress
		{
			public readonly Dictionary<int, int> Quests = new Dictionary<int, int> { { QuestFirst, QuestStarted } };
			public readonly List<int> Cleared = new List<int>(), Opened = new List<int>();	// for the next CHECK_QUEST
			public readonly Dictionary<int, int> SupportPoints = new Dictionary<int, int>();
			public readonly HashSet<int> DeletedInfos = new HashSet<int>();
			public int StampDay;
			public DateTime LastLogin;
			public readonly HashSet<int> SkinshipStarted = new HashSet<int>();	// idols
		}

		static readonly ConditionalWeakTable<User, Progress> s_progress = new ConditionalWeakTable<User, Progress>();

		static Progress P(Ctx c)
		{
			return s_progress.GetOrCreateValue(c.User);
		}

		static object Section(Ctx c, uint code, object value)
		{
			if (c.Sections == null) c.Sections = new Dictionary<object, object>();
			c.Sections[code] = value;
			return value;
		}

		static long[] Longs(object v)
		{
			var a = v as object[];
			return a == null ? new long[0] : a.Select(x => Convert.ToInt64(x)).ToArray();
		}

		// --- quests

		static object[] Reward(QuestDef q)
		{
			return new object[] { M("type", RewardRich, "reward", q.Rich) };
		}

		static Dictionary<object, object> QuestEntry(QuestDef q, int status)
		{
			int done = status == QuestComplete ? 1 : 0;
			return M("qid", q.Id, "type", 0, "limit", 0, "status", status, "reward", Reward(q),
				"progress_now", done, "progress_end", 1, "texture_id", q.Id, "tab", 1,
				"all_num", done * 100, "local_num", done * 100, "require_recipe", false,
				"name", new byte[0], "comment", new byte[0], "reward_name", new byte[0]);
		}

		static object QuestList(Ctx c)
		{
			return P(c).Quests.OrderBy(kv => kv.Key).Select(kv => (object)QuestEntry(Quests.First(q => q.Id == kv.Key), kv.Value)).ToArray();
		}

		static object QuestProgressList(Ctx c)
		{
			return P(c).Quests.Where(kv => kv.Value == QuestStarted).OrderBy(kv => kv.Key)
				.Select(kv => (object)M("qid", kv.Key, "progress_now", 0, "progress_end", 1, "all_num", 0, "local_num", 0)).ToArray();
		}

		/// <summary>Reports the quests cleared and opened since the last check, once.</summary>
		static object CheckQuest(Ctx c)
		{
			var p = P(c);
			var success = p.Cleared.Select(id => Quests.First(q => q.Id == id))
				.Select(q => (object)M("qid", q.Id, "type", 0, "reward", Reward(q), "reward_name", new byte[0])).ToArray();
			var open = p.Opened.Select(id => (object)QuestEntry(Quests.First(q => q.Id == id), QuestStarted)).ToArray();
			p.Cleared.Clear();
			p.Opened.Clear();
			return M("success_list", success, "failure_list", new object[0], "open_list", open, "stage_quest", StageQuestCheck(c));
		}

		/// <summary>A condition as RestaurantWork.ConditionListAdd reads it: key, quest id, number of
		/// parameters, the parameters (cid, param1..3, reached), complete.</summary>
		static object Condition(QuestDef q)
		{
			return new object[] { (uint)q.Key, q.Id, 1u,
				new object[] { new object[] { (uint)q.Cid, (uint)q.Param1, (uint)q.Param2, 0u, false } }, false };
		}

		static IEnumerable<QuestDef> Started(Ctx c)
		{
			var p = P(c);
			return Quests.Where(q => p.Quests.ContainsKey(q.Id) && p.Quests[q.Id] == QuestStarted);
		}

		/// <summary>LOCAL_QUEST_LIST (the keys the client holds): the conditions of started quests it
		/// lacks, and its keys of quests no longer started.</summary>
		static object LocalQuestList(Ctx c)
		{
			var held = Longs(c.Raw);
			var started = Started(c).ToList();
			Section(c, LOCAL_QUEST_LIST_ADD, started.Where(q => !held.Contains(q.Key)).Select(Condition).ToArray());
			Section(c, LOCAL_QUEST_LIST_DEL, held.Where(k => !started.Any(q => q.Key == k)).Select(k => (object)(uint)k).ToArray());
			return M();
		}

		/// <summary>LOCAL_QUEST_COMPLETION (key -> quest id of each complete condition): clears each
		/// started quest once, pays its reward and opens the next; the client drops the keys and
		/// takes the new quests' conditions.</summary>
		static object LocalQuestCompletion(Ctx c)
		{
			if (c.Params == null) return c.Fail(ERROR_ILLEGAL_PARAM);
			var p = P(c);
			var opened = new List<QuestDef>();
			foreach (var kv in c.Params)
			{
				long key = Convert.ToInt64(kv.Key);
				var q = Started(c).FirstOrDefault(x => x.Key == key);
				if (q == null) continue;	// already cleared: not paid twice
				if (Convert.ToInt64(kv.Value) != q.Id) return c.Fail(ERROR_ILLEGAL_PARAM);
				p.Quests[q.Id] = QuestComplete;
				p.Cleared.Add(q.Id);
				c.User.Rich += q.Rich;
				var next = Quests.FirstOrDefault(x => x.Id == q.Next);
				if (next != null && !p.Quests.ContainsKey(next.Id))
				{
					p.Quests[next.Id] = QuestStarted;
					p.Opened.Add(next.Id);
					opened.Add(next);
				}
			}
			Section(c, LOCAL_QUEST_LIST_ADD, opened.Select(Condition).ToArray());
			Section(c, LOCAL_QUEST_LIST_DEL, c.Params.Keys.Select(k => (object)(uint)Convert.ToInt64(k)).ToArray());
			return M();
		}

		// --- idols: support points and events

		static int Points(Ctx c, int cid)
		{
			int v;
			return P(c).SupportPoints.TryGetValue(cid, out v) ? v : 0;
		}

		/// <summary>The ranks reached: how many rank thresholds the points meet.</summary>
		static int Rank(int points)
		{
			return RankPoints.Count(need => points >= need);
		}

		static object IdolList(Ctx c)
		{
			return State.IdolIds.Select(id => (object)M("cid", id, "gid", 1, "status", 0, "red", 255, "green", 255, "blue", 255,
				"bonus", 0, "friendship", Points(c, id), "food", 0, "sk_param", 0, "sk_timer", 0,
				"family_name", new byte[0], "first_name", new byte[0], "nickname", new byte[0])).ToArray();
		}

		static object SupportPointDefs()
		{
			return Enumerable.Range(1, RankPoints.Length).Select(r => (object)M("rank", r, "need_point", RankPoints[r - 1], "text_change_prob", 2500)).ToArray();
		}

		static object ComingBoost()
		{
			return Enumerable.Range(0, RankPoints.Length + 1).Select(r => (object)M("rank", r, "weight", 1.0 + r * 0.5, "boost_rate", 1.0 + r * 0.5)).ToArray();
		}

		/// <summary>NOTIFY_IDOL_SUPPORT_POINT: the idols' points as the client's map counts them
		/// (idol id -> points); ids the server does not know are left out.</summary>
		static object NotifySupportPoint(Ctx c)
		{
			object v;
			var points = c.Params != null && c.Params.TryGetValue("idol_support_point", out v) ? v as Dictionary<object, object> : null;
			if (points == null) return c.Fail(ERROR_ILLEGAL_PARAM);
			var known = points.Where(kv => State.IdolIds.Contains((int)Convert.ToInt64(kv.Key))).ToList();
			if (known.Any(kv => Convert.ToInt64(kv.Value) < 0)) return c.Fail(ERROR_ILLEGAL_PARAM);
			foreach (var kv in known) P(c).SupportPoints[(int)Convert.ToInt64(kv.Key)] = (int)Convert.ToInt64(kv.Value);
			return M();
		}

		static IEnumerable<int[]> Events(Ctx c)	// id, cid, open
		{
			return from cid in State.IdolIds from r in Enumerable.Range(1, RankPoints.Length)
				select new[] { cid * 10 + r, cid, Rank(Points(c, cid)) >= r ? 1 : 0 };
		}

		static object EventListV2(Ctx c)
		{
			return Events(c).Select(e => (object)M("id", e[0], "cid", e[1], "count", c.User.ReadEvents.Contains(e[0]) ? 1 : 0,
				"isOpend", e[2] == 1, "isLimited", false, "name", new byte[0], "script", Encoding.UTF8.GetBytes(EventScript))).ToArray();
		}

		/// <summary>One event an idol: her first open event not yet seen, as an event that happens
		/// once (IDOL_EVENT_TYPE.ONCE); with none, a skinship.</summary>
		static object IdolEventAll(Ctx c)
		{
			var infos = State.IdolIds.Select(cid => Events(c).FirstOrDefault(e => e[1] == cid && e[2] == 1 && !c.User.ReadEvents.Contains(e[0])))
				.Select((e, i) => e != null
					? M("id", e[0], "cid", e[1], "timing", 0, "type", EventOnce, "count", 0, "name", new byte[0], "script", Encoding.UTF8.GetBytes(EventScript))
					: M("id", State.IdolIds[i] * 10, "cid", State.IdolIds[i], "timing", 0, "type", EventSkinship, "count", 0, "name", new byte[0], "script", Encoding.UTF8.GetBytes(SkinshipScript)))
				.Cast<object>().ToArray();
			return M("infos", infos, "auto_infos", new object[0], "add_list", new object[0]);
		}

		static object FurnitureSupportParams(int furnitureId)
		{
			int[] points;
			return (FurnitureSupport.TryGetValue(furnitureId, out points) ? points : new int[6]).Cast<object>().ToArray();
		}

		/// <summary>START_SKINSHIP: an idol's skinship begins; END_SKINSHIP takes its result.</summary>
		static object StartSkinship(Ctx c)
		{
			int cid = (int)c.Long("cid");
			if (!State.IdolIds.Contains(cid)) return c.Fail(ERROR_ILLEGAL_PARAM);
			P(c).SkinshipStarted.Add(cid);
			return M();
		}

		/// <summary>END_SKINSHIP (ReqEndSkinship.cs): error, then a 256-byte message (empty). The
		/// result of a started skinship is kept, once; any other is refused.</summary>
		public static byte[] EndSkinship(User user, Request req)
		{
			if (user == null) return new Bin().U(Router.ERROR_NO_LOGINKEY).ToArray();
			int cid = (int)req.UInt("cid");
			uint result = req.UInt("sk_result");
			var p = s_progress.GetOrCreateValue(user);
			if (result > SkinshipBest || !p.SkinshipStarted.Remove(cid)) return new Bin().U(ERROR_ILLEGAL_PARAM).ToArray();
			user.SkinshipResults.Add(new[] { cid, (int)result });
			return new Bin().U(Router.OK).Str("", 256).ToArray();
		}

		static object ReadEvent(Ctx c)
		{
			int id = (int)c.Long("evid");
			if (!Events(c).Any(e => e[0] == id && e[2] == 1)) return c.Fail(ERROR_INFO_NOT_FOUND);
			c.User.ReadEvents.Add(id);
			return M();
		}

		// --- notifications

		static IEnumerable<int[]> Notices(Ctx c)
		{
			return Infos.Where(i => !P(c).DeletedInfos.Contains(i[0]));
		}

		/// <summary>INFO_LIST rows in NotifyInfo.ResultIndex order; only the important ones when asked.</summary>
		static object InfoList(Ctx c)
		{
			bool important = c.Long("important") != 0;
			return Notices(c).Where(i => !important || i[1] == 1).Select(i => (object)new object[] {
				i[0], new byte[0], InfoStamp, false, !c.User.ReadInfos.Contains(i[0]), i[1] == 1, false, 0, 0, 0, true }).ToArray();
		}

		/// <summary>The ids asked for, each of a notice still held, or none is answered.</summary>
		static int[] InfoIds(Ctx c)
		{
			object v;
			var ids = Longs(c.Params != null && c.Params.TryGetValue("id", out v) ? v : null).Select(x => (int)x).ToArray();
			return ids.Length > 0 && ids.All(id => Notices(c).Any(i => i[0] == id)) ? ids : null;
		}

		static object InfoGet(Ctx c)
		{
			var ids = InfoIds(c);
			if (ids == null) return c.Fail(ERROR_INFO_DELETED_DATA);
			var d = new Dictionary<object, object>();
			foreach (var id in ids) d[id] = NoticeBody(id);
			return d;
		}

		/// <summary>A notice's body as MenuNotificationDetailsView composes it (ViewLyt.Factory): a
		/// layout chunk (id "VLYT", little-endian id and length, as Chunk.Parser reads) of a root
		/// (TAG.ROOT 9) holding the notice's number (TAG.NUMBER 6, KEY.NUMBER 14) and the game's
		/// close button (TAG.EBUTTON 5, KEY.TYPE 26: EBUTTON_TYPE.CLOSE 1); KEY.TAG/ATTRS/CHILDREN
		/// are 10001..10003. No text: the notices' texts are not here.</summary>
		static byte[] NoticeBody(int id)
		{
			Func<int, int, int, object> element = (tag, key, value) => new Dictionary<object, object> { { 10001, tag }, { 10002, new Dictionary<object, object> { { key, value } } } };
			var layout = Pack.Write(new Dictionary<object, object> {
				{ 10001, 9 }, { 10002, new Dictionary<object, object>() }, { 10003, new[] { element(6, 14, id), element(5, 26, 1) } },
			});
			var chunk = new byte[8 + layout.Length];
			BitConverter.GetBytes(0x54594c56u).CopyTo(chunk, 0);
			BitConverter.GetBytes(layout.Length).CopyTo(chunk, 4);
			layout.CopyTo(chunk, 8);
			return chunk;
		}

		// IdolTV: the server has one broadcast the player has not watched (its page is not here,
		// so nothing reports it watched).
		const int IdolTvNew = 1;
		const int TelopUpdateSeconds = 60;

		/// <summary>GET_TELOP_LIST: no telops; the news marks: the unread notices and the IdolTV one,
		/// asked again after update_time seconds.</summary>
		static object TelopList(Ctx c)
		{
			return M("infos", new object[0], "loop_time", TelopUpdateSeconds, "update_time", TelopUpdateSeconds,
				"message_num", Notices(c).Count(), "new_message_num", Notices(c).Count(i => !c.User.ReadInfos.Contains(i[0])),
				"new_idoltv", IdolTvNew);
		}

		static object InfoRead(Ctx c)
		{
			var ids = InfoIds(c);
			if (ids == null) return c.Fail(ERROR_INFO_DELETED_DATA);
			foreach (var id in ids) c.User.ReadInfos.Add(id);
			return M();
		}

		static object InfoDelete(Ctx c)
		{
			var ids = InfoIds(c);
			if (ids == null) return c.Fail(ERROR_INFO_DELETED_DATA);
			foreach (var id in ids) P(c).DeletedInfos.Add(id);
			return M();
		}

		static object PushFlags(Ctx c)
		{
			long flags = c.Long("push_notification_flags");
			if (flags < 0 || (flags & ~PushFlagBits) != 0) return c.Fail(ERROR_ILLEGAL_PARAM);
			c.User.PushFlags = (int)flags;
			return M();
		}

		// --- login stamp

		/// <summary>GET_SYSTEM_DATA with login_bonus: the first load of a UTC day (the opening day
		/// too) stamps the next day of the sheet (after the last, a new sheet) and pays its
		/// rich; other loads show none.</summary>
		static object SystemDataWithLoginBonus(Ctx c)
		{
			var d = (Dictionary<object, object>)SystemData();
			var p = P(c);
			var today = DateTime.UtcNow.Date;
			var history = new object[0];
			if (p.LastLogin != today)
			{
				p.LastLogin = today;
				p.StampDay = p.StampDay % StampDays + 1;
				c.User.Rich += StampRich * p.StampDay;
				history = new object[] { M("history_id", 1, "sheet_id", 1, "start_grid", p.StampDay - 1, "end_grid", p.StampDay,
					"next_history", 0, "visible", 1) };
			}
			var grid = Enumerable.Range(1, StampDays).Select(g => (object)M("grid_number", g, "grid_tex_id", 0, "item_num", 1,
				"item", new object[] { M("bonus_type", BonusRich, "bonus_id", 0, "bonus_num", StampRich * g, "icon_id", g, "bonus_name", new byte[0]) })).ToArray();
			d["login_bonus"] = M("history_num", history.Length, "sheet_num", 1, "history", history,
				"sheet", new object[] { M("sheet_id", 1, "grid_num", StampDays, "sheet_tex_id", 0, "grid_info_num", StampDays, "grid", grid) });
			return d;
		}
	}
}
