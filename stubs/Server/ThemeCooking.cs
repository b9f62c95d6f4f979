// Part of the stand-in for the game's server (see Program.cs): the theme cooking event (0x2600 its
// settings, 0x2601 its info layout, 0x2602 a boss defeated, 0x2603 a boss entered), each reply in
// the shape its reader in CommunicateManager.ThemeCookingAndFriendList.cs reads. A new user is
// entered in it until its boss is beaten (GET_USER_DATA is_entry_theme_cooking; while entered, the
// client hides the stage quests). Master data is ids and numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxtaVelServer
{
	public static partial class Communicate
	{
		const uint GET_THEME_COOKING_SETTING_DATA = 0x2600, GET_THEME_COOKING_EVENT_INFO = 0x2601,
			NOTIFY_THEME_COOKING_BOSS_DEFEAT = 0x2602, NOTIFY_THEME_COOKING_BOSS_ENTER = 0x2603;

		// The theme is recipe genre 1; its one boss (id 101) comes to 1 guest in 5 and pays 200 rich
		// (THEME_COOKING_REWARD_TYPE RICH 4) when beaten.
		const int ThemeGenre = 1, ThemeBoss = 101, ThemeBossAppearRate = 2000, ThemeBossRich = 200, ThemeRewardRich = 4;
		const int ThemeMaxEventPoint = 999999;

		/// <summary>The theme bosses each user has seen enter and not yet beaten; whether one was.</summary>
		class ThemeProgress
		{
			public readonly HashSet<int> Entered = new HashSet<int>();
			public bool Beaten;
		}

		static readonly ConditionalWeakTable<User, ThemeProgress> s_theme = new ConditionalWeakTable<User, ThemeProgress>();

		static bool ThemeCookingEntered(User u)
		{
			return !s_theme.GetOrCreateValue(u).Beaten;
		}

		static object ThemeCookingSettings(Ctx c)
		{
			var boss = BossData(ThemeBoss);
			boss["taste_data"] = BossTastes();
			boss["appear_rate"] = ThemeBossAppearRate;
			return M("genre", ThemeGenre, "sub_genre_infos", new object[0], "specific_recipe_infos", new object[0],
				"boss_infos", new object[] { boss }, "idol_point_settings", new Dictionary<object, object>(),
				"max_event_point", ThemeMaxEventPoint);
		}

		/// <summary>The info view's layout in its plainest working form: a layout chunk (as
		/// ConfirmDialog makes one) holding a root with the game's own close button (ViewLyt TAG.ROOT
		/// 9, TAG.EBUTTON 5, KEY.TYPE 26: EBUTTON_TYPE CLOSE 1) and no text.</summary>
		static object ThemeCookingEventInfo(Ctx c)
		{
			var layout = Pack.Write(new Dictionary<object, object> {
				{ 10001, 9 }, { 10002, new Dictionary<object, object>() }, { 10003, new[] {
					new Dictionary<object, object> { { 10001, 5 }, { 10002, new Dictionary<object, object> { { 26, 1 } } } } } },
			});
			var chunk = new byte[8 + layout.Length];
			BitConverter.GetBytes(0x54594c56u).CopyTo(chunk, 0);
			BitConverter.GetBytes(layout.Length).CopyTo(chunk, 4);
			layout.CopyTo(chunk, 8);
			return M("event_info_chunk", chunk, "is_bonus_time", false);
		}

		static object ThemeCookingBossEnter(Ctx c)
		{
			int id = (int)c.Long("boss_id");
			if (id != ThemeBoss) return c.Fail(ERROR_ILLEGAL_PARAM);
			s_theme.GetOrCreateValue(c.User).Entered.Add(id);
			return M("is_bonus_time", false);
		}

		/// <summary>A boss that entered is beaten once: its reward is paid and named, and the user's
		/// event ends.</summary>
		static object ThemeCookingBossDefeat(Ctx c)
		{
			int id = (int)c.Long("boss_id");
			var p = s_theme.GetOrCreateValue(c.User);
			if (!p.Entered.Remove(id)) return c.Fail(ERROR_ILLEGAL_PARAM);
			p.Beaten = true;
			c.User.Rich += ThemeBossRich;
			return M("boss_id", id, "is_bonus_time", false,
				"reward_datas", new object[] { M("reward_type", ThemeRewardRich, "id", 0, "num", ThemeBossRich) });
		}
	}
}
