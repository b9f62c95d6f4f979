// Part of the stand-in for the game's server (see Program.cs): the stages and the stage (challenge)
// quests with their bosses (GET_STAGE_QUEST_LIST, GET_STAGE_DATA, NOTIFY_STAGE_QUEST_START/END,
// RESERVE_STAGE_QUEST_START and the stage_quest part of CHECK_QUEST), each reply in the shape its
// reader in the client reads (CommunicateManager.CheckQuestAndRecipe.cs, .StageQuest.cs,
// .StageQuestEndAndSystemData.cs). Master data is ids and numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxtaVelServer
{
	public static partial class Communicate
	{
		// NetCore.HTTP_ERROR: an unknown stage or quest, and the end of a quest not being played.
		const uint ERROR_STAGE_NOT_FOUND = 0x7000, ERROR_STAGE_QUEST_NOT_FOUND = 0x7001, ERROR_STAGE_NOT_HAVING = 0x7007;
		// NetCore.HTTP_ERROR: too few jewels.
		const uint ERROR_SHOP_NOT_ENOUGH_JEWEL = 0x2068;

		// Stage.STAGE_QUEST_ACTION and STAGE_QUEST_REWARD values, SRAGE_QUEST_CONDITION ids.
		const int ActionSuccess = 2, ActionRetry = 6, RewardStageRich = 4, CondBossSatisfy = 51;
		// The jewels a retry costs (SystemData retry_jewel_cost).
		const int RetryJewelCost = 1;

		/// <summary>A stage quest: its stage, its one clear condition (a goal: validate_flg bit 0) with
		/// its parameters (the third unused: 0), the boss it calls (0 for none), the seconds it may be
		/// played, and the rich paid on the first clear and on each later one.</summary>
		class StageQuestDef
		{
			public int Id, Stage, Cond, Param0, Param1, Boss, TimeLimit, FirstRich, SecondRich;
		}

		// Quest 1: the boss 1 comes and must rate its meal at least Good (FoodRating 3). Quest 2: the
		// boss 2 must rate its meal above Excellent (6), which none does, within 3 seconds.
		static readonly StageQuestDef[] StageQuests = {
			new StageQuestDef { Id = 1, Stage = 2, Cond = CondBossSatisfy, Param0 = 1, Param1 = 3, Boss = 1, TimeLimit = 600, FirstRich = 500, SecondRich = 100 },
			new StageQuestDef { Id = 2, Stage = 2, Cond = CondBossSatisfy, Param0 = 2, Param1 = 6, Boss = 2, TimeLimit = 3, FirstRich = 300, SecondRich = 50 },
		};
		static readonly int[] Stages = { 1, 2 };

		/// <summary>What the stage quests keep per user: orders and clears of each quest, the quest
		/// being played and when it started.</summary>
		class StageProgress
		{
			public readonly Dictionary<int, int> Orders = new Dictionary<int, int>(), Clears = new Dictionary<int, int>();
			public int Playing;
			public DateTime Started;
		}

		static readonly ConditionalWeakTable<User, StageProgress> s_stage = new ConditionalWeakTable<User, StageProgress>();

		static StageProgress SP(Ctx c)
		{
			return s_stage.GetOrCreateValue(c.User);
		}

		static int Count(Dictionary<int, int> d, int id)
		{
			int n;
			return d.TryGetValue(id, out n) ? n : 0;
		}

		static object[] StageRewards(int rich)
		{
			return new object[] { M("reward", RewardStageRich, "id", 0, "num", rich) };
		}

		static object StageQuestList(Ctx c)
		{
			var p = SP(c);
			var data = StageQuests.Select(q => (object)M("quest_id", q.Id, "genre", 0, "level", 1,
				"order_cnt", Count(p.Orders, q.Id), "clear_cnt", Count(p.Clears, q.Id), "exec_flg", p.Playing == q.Id ? 1 : 0,
				"order_flg", 0, "stage_id", q.Stage, "clear_flg", Count(p.Clears, q.Id) > 0 ? 1 : 0, "retry_wait", 0,
				"tab_type", 1, "icon_id", q.Id, "time_limit", q.TimeLimit,
				"first_reward_num", 1, "first_reward_data", StageRewards(q.FirstRich),
				"second_reward_num", 1, "second_reward_data", StageRewards(q.SecondRich),
				"today_clear_count", 0, "clear_limit_per_day", 0, "today_clear_idols", 0)).ToArray();
			return M("nums", data.Length, "data", data);
		}

		/// <summary>GET_STAGE_DATA: the stage asked for (0: the user's own), or none.</summary>
		static object GetStageData(Ctx c)
		{
			int id = (int)c.Long("stage_id");
			if (id == 0) id = c.User.StageId == 0 ? Stages[0] : (int)c.User.StageId;
			if (!Stages.Contains(id)) return c.Fail(ERROR_STAGE_NOT_FOUND);
			return StageData(id);
		}

		/// <summary>A stage: the one stage's data (StageData) under its id, with the bosses its
		/// quests call.</summary>
		static Dictionary<object, object> StageData(int id)
		{
			var d = (Dictionary<object, object>)StageData();
			var bosses = StageQuests.Where(q => q.Stage == id && q.Boss != 0).Select(q => (object)M("boss_id", q.Boss, "appear_cnt", 1)).ToArray();
			d["stage_id"] = id;
			d["boss_info_num"] = bosses.Length;
			d["boss_info"] = bosses;
			return d;
		}

		/// <summary>A boss as the client's readers take it: every genre rates x1, its meal is rated
		/// against no reference (satisfy_low/hight 0), it eats once, bored by nothing; a male look of
		/// the resource table. Its tastes (four: the base score last) come apart in boss_taste_data.</summary>
		static Dictionary<object, object> BossData(int id)
		{
			return M("boss_id", id,
				"genre_rate", M("japanese", 10000, "european", 10000, "china", 10000, "other", 10000, "drink", 10000, "material", 10000),
				"satisfy_max", 100, "satisfy_low", 0, "satisfy_hight", 0, "eat_count", 1, "idol_id", 0,
				"hair_id", 11, "face_id", 12, "body_id", 13, "sex", 1, "message_id", 0, "boredom_rate", 0);
		}

		static object[] BossTastes()
		{
			return Enumerable.Range(0, 4).Select(i => (object)M("taste_param", i == 3 ? 10000 : 0, "recipe_id", 0,
				"element_flgs", new object[] { 0u, 0u, 0u, 0u })).ToArray();
		}

		static StageQuestDef StageQuest(Ctx c)
		{
			int id = (int)c.Long("quest_id");
			return StageQuests.FirstOrDefault(q => q.Id == id);
		}

		/// <summary>NOTIFY_STAGE_QUEST_START: the quest named starts (in place of one being played);
		/// the reply is its stage, its boss and its condition.</summary>
		static object StageQuestStart(Ctx c)
		{
			var q = StageQuest(c);
			if (q == null) return c.Fail(ERROR_STAGE_QUEST_NOT_FOUND);
			var p = SP(c);
			p.Playing = q.Id;
			p.Started = DateTime.UtcNow;
			p.Orders[q.Id] = Count(p.Orders, q.Id) + 1;
			var bosses = q.Boss == 0 ? new object[0] : new object[] { BossData(q.Boss) };
			return M("stage", StageData(q.Stage), "boss_nums", bosses.Length, "boss_data", bosses,
				"boss_taste_data", bosses.Select(b => (object)BossTastes()).ToArray(),
				"cond_nums", 1, "cond_data", new object[] {
					M("condition", q.Cond, "param00", q.Param0, "param01", q.Param1, "param02", 0, "validate_flg", 1) });
		}

		/// <summary>NOTIFY_STAGE_QUEST_END: only the quest being played ends; a success pays its
		/// rewards (the first clear's, then the later ones'), any other end none.</summary>
		static object StageQuestEnd(Ctx c)
		{
			var q = StageQuest(c);
			if (q == null) return c.Fail(ERROR_STAGE_QUEST_NOT_FOUND);
			var p = SP(c);
			if (p.Playing != q.Id) return c.Fail(ERROR_STAGE_NOT_HAVING);
			p.Playing = 0;
			var rewards = new object[0];
			if (c.Long("action") == ActionSuccess)
			{
				int rich = Count(p.Clears, q.Id) == 0 ? q.FirstRich : q.SecondRich;
				p.Clears[q.Id] = Count(p.Clears, q.Id) + 1;
				c.User.Rich += rich;
				rewards = StageRewards(rich);
			}
			return M("stage", StageData(q.Stage), "reward_nums", rewards.Length, "reward_data", rewards,
				"retry_data", M("jewel", 0, "item_nums", 0, "item_datas", new object[0], "retry_wait", 0), "use_item_box", false);
		}

		/// <summary>RESERVE_STAGE_QUEST_START: a retry of the quest named is paid with RetryJewelCost
		/// jewels (the free ones first, as a gacha's), or refused with too few; the reply holds the
		/// jewels before and after. The master has no retry tickets, so one named by item id is not held.</summary>
		static object StageQuestReserve(Ctx c)
		{
			if (StageQuest(c) == null) return c.Fail(ERROR_STAGE_QUEST_NOT_FOUND);
			if (c.Long("itemId") != 0) return c.Fail(ERROR_USER_NO_STOCK);
			long init = c.User.Jewel + c.User.JewelFree;
			if (c.Long("action") == ActionRetry)
			{
				if (init < RetryJewelCost) return c.Fail(ERROR_SHOP_NOT_ENOUGH_JEWEL);
				long free = Math.Min(c.User.JewelFree, RetryJewelCost);
				c.User.JewelFree -= free;
				c.User.Jewel -= RetryJewelCost - free;
			}
			return M("item_init", 0, "item_result", 0, "jewel_init", init, "jewel_result", c.User.Jewel + c.User.JewelFree, "item_id", 0);
		}

		/// <summary>The stage_quest part of CHECK_QUEST: [new quests, the quest whose time ran out (0
		/// for none), the time limit and the seconds left of the quest being played].</summary>
		static object[] StageQuestCheck(Ctx c)
		{
			var p = SP(c);
			var q = StageQuests.FirstOrDefault(x => x.Id == p.Playing);
			if (q == null) return new object[] { new object[0], 0, 0, 0 };
			int left = Math.Max(0, q.TimeLimit - (int)(DateTime.UtcNow - p.Started).TotalSeconds);
			return new object[] { new object[0], left == 0 ? q.Id : 0, q.TimeLimit, left };
		}
	}
}
