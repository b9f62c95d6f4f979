// Part of the stand-in for the game's server (see Program.cs): the batched COMMUNICATE request
// (IxtaVel/Req_Communicate.cs). Fields: loginkey (20 bytes) and data, a MessagePack map of
// request code -> params. Reply: big-endian int32 error, int32 length, MessagePack map of
// code -> reply, each reply in the string-keyed shape its handler in CommunicateManager*.cs reads.
// An error that a step answers (no user data, no layout, not enough money...) is the error of the
// whole batch, as the client reads it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxtaVelServer
{
	public class Ctx
	{
		public State State;
		public User User;
		public Dictionary<object, object> Params;	// string keys
		public uint Error;
		public object Raw;	// the params as sent (a list for some codes)
		public Dictionary<object, object> Sections;	// further sections of the reply, keyed by their code

		public long Long(string key)
		{
			object v;
			if (Params == null || !Params.TryGetValue(key, out v) || v == null) return 0;
			if (v is bool) return (bool)v ? 1 : 0;
			return Convert.ToInt64(v);
		}

		public string Str(string key)
		{
			object v;
			if (Params == null || !Params.TryGetValue(key, out v)) return null;
			return v is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])v) : v as string;
		}

		/// <summary>The client's packer sends a byte[] as an array of small integers.</summary>
		public byte[] Bytes(string key)
		{
			object v;
			if (Params == null || !Params.TryGetValue(key, out v)) return null;
			if (v is byte[]) return (byte[])v;
			var a = v as object[];
			return a == null ? null : a.Select(x => (byte)Convert.ToInt64(x)).ToArray();
		}

		public object Fail(uint error)
		{
			Error = error;
			return new Dictionary<object, object>();
		}
	}

	public static partial class Communicate
	{
		// Request codes (IxtaVel.Communicate, jalratra_comm_struct.cs).
		const uint INFO_LIST = 0x0700, INFO_GET = 0x0701;
		const uint GET_USER_DATA = 0x1000, GET_SIMPLE_USER_DATA = 0x1001, GET_FRIEND_LIST = 0x1002,
			GET_BLACK_LIST = 0x1003, GET_FOOTPRINT_LIST = 0x1004, GET_ACTIVE_USER_LIST = 0x1005,
			GET_POSSESSION_FINITE_ITEM_LIST = 0x1006, GET_OTHERS_USER_DATA = 0x1007, GET_FRIEND_OF_FRIEND_LIST = 0x1008,
			RELEASE_FRIEND_LIST = 0x1009, APPROVAL_FRIEND_PENDING = 0x1010, REJECTION_FRIEND_PENDING = 0x1011,
			CANCEL_FRIEND_ENTRY = 0x1012, PETITION_FRIEND_ENTRY = 0x1013, ADD_BLACK_LIST = 0x1014,
			RELEASE_BLACK_LIST = 0x1015, CREATE_USER_DATA = 0x1016, CHANGE_PROFILE_DATA = 0x1017,
			GET_FRIEND_ENTRY_LIST = 0x1018, GET_FRIEND_PENDING_LIST = 0x1019,
			USE_FINITE_ITEM_CONFIRM = 0x1023, USE_FINITE_ITEM_RESERVE = 0x1024, GET_POSSESSION_FURNITURE_LIST = 0x1025,
			GET_QUEST_LIST = 0x1100, GET_QUEST_PROGRESS = 0x1101, GET_TEXTURE_TBL = 0x1200, GET_BGM_LIST = 0x1201,
			GET_NPC_PARAMS = 0x1300, GET_RECIPE_LIST = 0x1301, GET_FURNITURE_LIST = 0x1302, GET_LAYOUT_DATA = 0x1303,
			PUT_LAYOUT_DATA = 0x1304, GET_LAYOUT_DATA_SAVE_LOAD = 0x1306, PUT_LAYOUT_DATA_SAVE_LOAD = 0x1307,
			RESERVE_UNLOCK_LAYOUT_SAVE_SLOT = 0x1308, CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT = 0x1309,
			GET_EVENT_LIST = 0x1401, READ_EVENT = 0x1402, GET_EVENT_LIST_V2 = 0x1407,
			GET_RECOMMEND_ITEM_LIST = 0x1500, GET_DOWNLOAD_DATA_TYPE = 0x1600,
			GET_IDOL_LIST = 0x1800, GET_IDOL_SUPPORT_POINT_DEFS = 0x1801, GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT = 0x1802,
			GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT = 0x1803, GET_RANKING_FOR_OUTING_LIST = 0x1900,
			GET_FINITE_ITEM_LIST = 0x2000, GET_ITEM_SHOP_PRODUCT_LIST = 0x2001,
			EXCHANGE_ITEM_SHOP_PRODUCT_CONFIRM = 0x2002, EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE = 0x2003,
			CHECK_SPECIFIED_EXPANSION_LEVEL = 0x2004, PURCHASE_SPECIFIED_EXPANSION_LEVEL = 0x2005,
			EXCHANGE_FURNITURE_CONFIRM = 0x2006, EXCHANGE_FURNITURE_RESERVE = 0x2007,
			GET_STAGE_QUEST_LIST = 0x2100, GET_STAGE_DATA = 0x2101, GET_SYSTEM_DATA = 0x1700, ACT_RECIPE_POWER_UP = 0x2401,
			NOTIFY_STAGE_QUEST_START = 0x2102, NOTIFY_STAGE_QUEST_END = 0x2103, RESERVE_STAGE_QUEST_START = 0x2104,
			GET_COMPOSITION_INFO = 0x2400, GET_USER_PRESENT_LIST = 0x1021, RECEIVE_USER_PRESENT_ALL = 0x1027,
			SET_PUSH_NOTIFICATION_FLAGS = 0x2502;

		// Codes whose handler reads a list (object[]) rather than a map; all others get a map.
		static readonly HashSet<uint> ListReplies = new HashSet<uint> {
			INFO_LIST, GET_QUEST_LIST, GET_QUEST_PROGRESS, GET_BGM_LIST, GET_FURNITURE_LIST, GET_EVENT_LIST,
			GET_EVENT_LIST_V2, GET_RECOMMEND_ITEM_LIST, GET_IDOL_LIST, GET_IDOL_SUPPORT_POINT_DEFS,
			GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT, GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT,
		};

		// NetCore.HTTP_ERROR values.
		const uint ERROR_ILLEGAL_PARAM = 0x1000, ERROR_NO_LOGINKEY = 0x1010, ERROR_USER_NO_DATA = 0x2020,
			ERROR_USER_NO_STOCK = 0x2050, ERROR_USER_NO_RESERVE = 0x2051, ERROR_SHOP_NO_ID = 0x2066,
			ERROR_SHOP_NOT_ENOUGH_RICH = 0x2067, ERROR_SHOP_EX_LEVEL_OVER = 0x2071,
			ERROR_FRIEND_ONESELF = 0x2300, ERROR_FRIEND_NO_PEER = 0x2301, ERROR_FRIEND_REGISTERED_USER = 0x2303,
			ERROR_LAYOUT_NOT_FOUND = 0x4020;

		static readonly Dictionary<uint, Func<Ctx, object>> Handlers = new Dictionary<uint, Func<Ctx, object>> {
			{ CREATE_USER_DATA, CreateUserData },
			{ CHANGE_PROFILE_DATA, ChangeProfile },
			{ GET_USER_DATA, c => c.User.Created ? UserMap(c.User, true) : c.Fail(ERROR_USER_NO_DATA) },
			{ GET_SIMPLE_USER_DATA, c => UserMap(c.User, false) },
			{ GET_OTHERS_USER_DATA, OthersUserData },
			{ GET_SYSTEM_DATA, SystemDataWithLoginBonus },
			{ GET_RECIPE_LIST, RecipeList },
			{ GET_FURNITURE_LIST, c => FurnitureList() },
			{ GET_TEXTURE_TBL, c => M("texture_list", Names(Textures), "model_list", Names(Models), "effect_list", Names(Effects), "se_list", Names(Sounds), "motion_list", Names(null)) },
			{ GET_IDOL_LIST, IdolList },
			{ GET_IDOL_SUPPORT_POINT_DEFS, c => SupportPointDefs() },
			{ GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT, c => ComingBoost() },
			{ NOTIFY_IDOL_SUPPORT_POINT, NotifySupportPoint },
			{ GET_EVENT_LIST_V2, EventListV2 },
			{ GET_IDOL_EVENT_ALL, IdolEventAll },
			{ READ_EVENT, ReadEvent },
			{ START_SKINSHIP, StartSkinship },
			{ GET_QUEST_LIST, QuestList },
			{ GET_QUEST_PROGRESS, QuestProgressList },
			{ CHECK_QUEST, CheckQuest },
			{ LOCAL_QUEST_LIST, LocalQuestList },
			{ LOCAL_QUEST_COMPLETION, LocalQuestCompletion },
			{ INFO_LIST, InfoList },
			{ INFO_GET, InfoGet },
			{ INFO_READ, InfoRead },
			{ INFO_DELETE, InfoDelete },
			{ GET_TELOP_LIST, TelopList },
			{ GET_DOWNLOAD_DATA_TYPE, c => Pack.Write(new Dictionary<object, object>()) },	// nothing to download
			{ GET_LAYOUT_DATA, GetLayout },
			{ PUT_LAYOUT_DATA, PutLayout },
			{ GET_LAYOUT_DATA_SAVE_LOAD, GetSlots },
			{ PUT_LAYOUT_DATA_SAVE_LOAD, PutSlot },
			{ RESERVE_UNLOCK_LAYOUT_SAVE_SLOT, c => M("status", c.User.SlotsUnlocked < State.SlotMax ? 0 : 2) },
			{ CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT, UnlockSlot },
			{ GET_FRIEND_LIST, c => M("max_num", 30, "total_num", c.User.Friends.Count, "list", Users(c, c.User.Friends)) },
			{ GET_BLACK_LIST, c => M("max_num", 30, "total_num", c.User.BlackList.Count, "list", Users(c, c.User.BlackList)) },
			{ GET_FRIEND_ENTRY_LIST, c => M("total_num", c.User.Entries.Count, "list", Users(c, c.User.Entries)) },
			{ GET_FRIEND_PENDING_LIST, c => Pending(c) },
			{ GET_FOOTPRINT_LIST, Footprints },
			{ GET_ACTIVE_USER_LIST, c => Others(c) },
			{ GET_FRIEND_OF_FRIEND_LIST, c => Others(c) },
			{ GET_RANKING_FOR_OUTING_LIST, c => Others(c) },
			{ PETITION_FRIEND_ENTRY, c => Friend(c, 0) },
			{ APPROVAL_FRIEND_PENDING, c => Friend(c, 1) },
			{ REJECTION_FRIEND_PENDING, c => Friend(c, 2) },
			{ CANCEL_FRIEND_ENTRY, c => Friend(c, 3) },
			{ RELEASE_FRIEND_LIST, c => Friend(c, 4) },
			{ ADD_BLACK_LIST, c => Friend(c, 5) },
			{ RELEASE_BLACK_LIST, c => Friend(c, 6) },
			{ GET_FINITE_ITEM_LIST, ItemList },
			{ GET_POSSESSION_FINITE_ITEM_LIST, c => Stacks(c.User.Items, false) },
			{ GET_ITEM_SHOP_PRODUCT_LIST, ShopProducts },
			{ EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE, ShopReserve },
			{ EXCHANGE_ITEM_SHOP_PRODUCT_CONFIRM, ShopConfirm },
			{ USE_FINITE_ITEM_RESERVE, UseReserve },
			{ USE_FINITE_ITEM_CONFIRM, UseConfirm },
			{ EXCHANGE_FROM_FURNITURE_RESERVE, ExchangeFromFurnitureReserve },
			{ EXCHANGE_FROM_FURNITURE_CONFIRM, ExchangeFromFurnitureConfirm },
			{ GET_POSSESSION_FURNITURE_LIST, c => Stacks(c.User.Furniture, true) },
			{ EXCHANGE_FURNITURE_RESERVE, FurnitureReserve },
			{ EXCHANGE_FURNITURE_CONFIRM, FurnitureConfirm },
			{ CHECK_SPECIFIED_EXPANSION_LEVEL, c => Expansion(c, false) },
			{ PURCHASE_SPECIFIED_EXPANSION_LEVEL, c => Expansion(c, true) },
			{ GET_STAGE_QUEST_LIST, StageQuestList },
			{ GET_STAGE_DATA, GetStageData },
			{ GET_NPC_PARAMS, c => NpcParams() },
			{ ACT_RECIPE_POWER_UP, RecipePowerUp },
			{ GET_COMPOSITION_INFO, CompositionInfo },
			{ RESERVE_STAGE_QUEST_START, StageQuestReserve },
			{ NOTIFY_STAGE_QUEST_START, StageQuestStart },
			{ NOTIFY_STAGE_QUEST_END, StageQuestEnd },
			{ GET_THEME_COOKING_SETTING_DATA, ThemeCookingSettings },
			{ GET_THEME_COOKING_EVENT_INFO, ThemeCookingEventInfo },
			{ NOTIFY_THEME_COOKING_BOSS_DEFEAT, ThemeCookingBossDefeat },
			{ NOTIFY_THEME_COOKING_BOSS_ENTER, ThemeCookingBossEnter },
			{ GET_USER_PRESENT_LIST, PresentList },
			{ RECEIVE_USER_PRESENT, ReceivePresent },
			{ RESERVE_USER_PRESENT_ALL, ReservePresentAll },
			{ RECEIVE_USER_PRESENT_ALL, ReceivePresentAll },
			{ GET_GACHA_LIST, GachaList },
			{ DRAW_GACHA_RESERVE, GachaReserve },
			{ DRAW_GACHA, GachaDrawn },
			{ GET_GACHA_LOG, GachaLog },
			{ SET_PUSH_NOTIFICATION_FLAGS, PushFlags },
			{ GET_BGM_LIST, BgmList },
			{ SYSTEM_INFO_RATE, c => ExchangeRates() },
		};

		// Expansion level n (1..3, a new player at 1) -> price in rich and the floor's grid side, at
		// index n - 1 (also sent as GET_SYSTEM_DATA shop_level_data; Data/defaultLayout is 8 x 8).
		static readonly int[] ExpansionPrice = { 0, 500, 1000 };
		static readonly int[] ExpansionArea = { 8, 10, 12 };

		public static byte[] Answer(State state, Request req)
		{
			var user = state.ByKey(req.Bytes("loginkey"));
			if (user == null) return new Bin().U(ERROR_NO_LOGINKEY).ToArray();
			user.RecoverHp();	// the action points come back by the clock before a request reads or spends them
			var data = req.Bytes("data");
			var batch = data == null ? null : Pack.Read(data) as Dictionary<object, object>;
			if (batch == null) return new Bin().U(ERROR_ILLEGAL_PARAM).ToArray();

			var replies = new Dictionary<object, object>();
			foreach (var kv in batch)
			{
				uint code = (uint)Convert.ToInt64(kv.Key);
				var ctx = new Ctx { State = state, User = user, Params = kv.Value as Dictionary<object, object>, Raw = kv.Value };
				Func<Ctx, object> handler;
				object reply = Handlers.TryGetValue(code, out handler) ? handler(ctx)
					: ListReplies.Contains(code) ? (object)new object[0] : new Dictionary<object, object>();
				Console.WriteLine("server: communicate 0x" + code.ToString("x4") + (Handlers.ContainsKey(code) ? "" : " unhandled") + (ctx.Error != 0 ? " error 0x" + ctx.Error.ToString("x4") : ""));
				if (ctx.Error != 0) return new Bin().U(ctx.Error).ToArray();
				replies[code] = reply;
				if (ctx.Sections != null) foreach (var s in ctx.Sections) replies[s.Key] = s.Value;
			}
			var body = Pack.Write(replies);
			var b = new Bin().U(0).I(body.Length);
			var head = b.ToArray();
			var all = new byte[head.Length + body.Length];
			Array.Copy(head, all, head.Length);
			Array.Copy(body, 0, all, head.Length, body.Length);
			return all;
		}

		/// <summary>A string-keyed map from key, value pairs.</summary>
		static Dictionary<object, object> M(params object[] kv)
		{
			var d = new Dictionary<object, object>();
			for (int i = 0; i + 1 < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
			return d;
		}

		static object CreateUserData(Ctx c)
		{
			var name = c.Str("name");
			if (name != null)
			{
				if (name.Length == 0) return c.Fail(0x1020);	// ERROR_NG_WORD: the client's INVALID_REQUEST
				c.User.Name = name;
			}
			if (c.Params != null && c.Params.ContainsKey("birthday_m"))
			{
				c.User.BirthMonth = (int)c.Long("birthday_m");
				c.User.BirthDay = (int)c.Long("birthday_d");
			}
			c.User.Created = true;
			return M();
		}

		static Dictionary<object, object> UserMap(User u, bool full)
		{
			var d = M(
				"uid", u.Uid, "level", u.Level, "exp", u.Exp, "next_level_exp", u.NextLevelExp,
				"hp_max", State.HpMax, "hp_now", u.Hp, "rich_now", u.Rich, "jewel_now", u.Jewel, "jewel_free_now", u.JewelFree,
				"real_birthday", 0, "money_be_purchased", 0, "wallet_type", WALLET_GOOGLE,
				"friend_now", u.Friends.Count, "friend_max", 30, "expansion_level", u.ExpansionLevel,
				"fever_count", 0, "employee_idol_id", 0, "employee_timer", 0,
				"hp_auto_recovery_point", State.HpRecovery, "auto_recovery_interval_sec", State.HpInterval,
				"next_auto_recovery_sec", u.HpFrom + State.HpInterval - (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
				"last_eat_count", 0, "favorite_recipe_id", 0, "total_recipe_num", State.Recipes.Length,
				"chara_hair_id", 0, "chara_head_id", 0, "chara_body_id", 0,
				"trans_timer", 0, "trans_hair_id", 0, "trans_head_id", 0, "trans_body_id", 0, "dl_level", 0,
				"is_entry_theme_cooking", ThemeCookingEntered(u), "is_bonus_time_on_theme_cooking", false,
				"default_cook_speed_ratio", 1, "trans_cook_speed_ratio", 1, "idol_come_as_boss_rate", 0);
			if (full)
			{
				d["user_name"] = u.Name;
				AddProfile(u, d);
				d["birthday_month"] = u.BirthMonth;
				d["birthday_day"] = u.BirthDay;
				d["open_date"] = u.OpenDate;
				d["title"] = 0;
				d["last_recipe_id"] = 0;
				d["last_furniture_id"] = 0;
				d["last_idol_id"] = 0;
				d["push_notification_flags"] = u.PushFlags;
				d["system_valid_flags"] = M("layout_save_load_flag", 1, "quest_web_link_flag", 0);
			}
			return d;
		}

		static object OthersUserData(Ctx c)
		{
			var o = c.State.ByUid((uint)c.Long("uid"));
			if (o == null) return c.Fail(ERROR_FRIEND_NO_PEER);
			return M("uid", o.Uid, "user_name", o.Name, "shop_name", "", "open_date", o.OpenDate, "level", o.Level,
				"friend_now", o.Friends.Count, "friend_max", 30, "last_eat_count", 0, "favorite_recipe_id", 0,
				"last_idol_id", 0, "last_recipe_id", 0, "hair_id", 0, "head_id", 0, "body_id", 0);
		}

		static object SystemData()
		{
			return M(
				"ex_level_limit", ExpansionPrice.Length,
				"shop_level_data", M("num", ExpansionPrice.Length, "price", ExpansionPrice.Cast<object>().ToArray(), "area", ExpansionArea.Cast<object>().ToArray()),
				"recipe_num_max", RecipeNumMax,
				"retry_ticket_cost", 1, "rapid_order_ticket_cost", 1, "retry_jewel_cost", RetryJewelCost, "rapid_order_jewel_cost", 1,
				"master_tap_interval", 1, "door_movable_flag", 0, "enable_invite", 0, "update_date_interval", 60,
				"remitting_permission_flag", 0,
				"idol_meal_normal_point", 1, "idol_meal_like_point", 2, "idol_meal_favorite_point", 3, "idol_meal_recommend_point", 1);
		}

		static object RecipeList(Ctx c)
		{
			var info = State.Recipes.Select(r => (object)M(
				"id", r.Id, "genre", r.Genre, "sub_genre", 0, "level", c.User.RecipeLevel(r.Id),
				"cookware", 1, "cookaction", 1, "price", r.Price, "cost", r.Cost, "revive", 60, "unit", 1,
				"eat_rate", 100, "limit_level", 1, "limit_quest", 0, "limit_rich", 0, "like_flg", 0, "dislike_flg", 0,
				"new_flg", 0, "tex_id", 10 + r.Id, "ui_tex_id", r.Id, "get_date", 0, "gain_exp", State.RecipeGainExp,
				"now_exp", c.User.RecipeExp(r.Id), "next_exp", User.RecipeNextExp(c.User.RecipeLevel(r.Id)),
				"favorite_flg", 0, "abhor_flg", 0, "rarelity", 1, "composition_bonus", 0, "icon_tex_id", r.Id, "nums", Shop(c).RecipeNums[r.Id],
				"delicious", 100, "level_type", 0, "level_cap", RecipeLevelCap, "element_flgs", new object[] { 0u, 0u, 0u, 0u },
				"sp_made_flg", 0)).ToArray();
			// Level rates are in hundredths of a percent (10000 = x1), one entry per level 0..10 of
			// level type 0 (RestaurantWork.GetRecipeLevelInfo indexes them by level); one rarity
			// entry per RECIPE_RARELITY value (0..10), as RestaurantWork indexes them by rarity.
			var level = Enumerable.Range(0, 11).Select(lv => (object)M("level_type", 0, "level", lv,
				"rich_rate", 10000, "cost_rate", 10000, "delicious_rate", 10000)).ToArray();
			var rare = Enumerable.Range(0, 11).Select(r => (object)M("rarelity", r, "rare_value", 0, "rare_param", 0,
				"texture_id", 1)).ToArray();
			return M("info", info, "level", level, "rare", rare);
		}

		// The client leaves a list null when it comes empty, so each resource table has entries:
		// id -> resource name under Textures/Models/Effects/Sound "Managed/" (GameWork.SetTextureTbl
		// takes their CRC, and the client finds the built-in ones in its LocalResourceList). The
		// furniture, recipes and guests of the master data name built-in ones: floor and wall
		// textures 1 and 2, food textures 11.., furniture models 3..7 (FurnitureList data_id), guest
		// models 11.. (StageData npc_data), the gacha's effects 1 and 2 and its sound table 1 (its
		// draw's effect ids); others are ids only.
		const int ResourceIds = 10;
		static readonly Dictionary<int, string> Textures = new Dictionary<int, string> {
			{ 1, "shop_floor_000" }, { 2, "shop_wall_000" }, { 11, "food_001" }, { 12, "food_002" }, { 13, "food_003" }, { 14, "food_004" },
		};
		static readonly Dictionary<int, string> Models = new Dictionary<int, string> {
			{ 3, "shop_door_000_x1y2z1" }, { 4, "shop_table_001_x1y1z1" }, { 5, "shop_chair_000_x1y1z1" },
			{ 6, "shop_s_table_000_x1y2z1" }, { 7, "shop_kitchen_000_x1y2z1" },
			{ 11, "npc_000_hair_000" }, { 12, "npc_000_face_000" }, { 13, "npc_000_body_000" },
			{ 14, "npc_001_hair_000" }, { 15, "npc_001_face_000" }, { 16, "npc_001_body_000" },
		};

		static readonly Dictionary<int, string> Effects = new Dictionary<int, string> {
			{ 1, "gacha_ensyutsu_base_01" }, { 2, "gacha_effect_normal_01" },
		};
		static readonly Dictionary<int, string> Sounds = new Dictionary<int, string> {
			{ 1, "se_tbl_gacha_normal" },
		};

		static object[] Names(Dictionary<int, string> builtIn)
		{
			var names = Enumerable.Range(1, ResourceIds).ToDictionary(i => i, i => i.ToString());
			if (builtIn != null) foreach (var kv in builtIn) names[kv.Key] = kv.Value;
			return names.Select(kv => (object)M("id", kv.Key, "name", kv.Value)).ToArray();
		}

		// The default floor and wall (ids 1 and 2), which a floor extension lays on its new row, are
		// of infinite stock: a layout never bills them.
		static object FurnitureList()
		{
			return State.FurnitureList.Select(f => (object)M(
				"id", f[0], "genre", 1, "sub_genre", 0, "genre_param", 0, "category", f[4], "sub_category", 0,
				"category_param", f[5], "business", 1, "rich", f[1], "m_point", 0, "width", f[2], "depth", f[3], "height", 1,
				"rotate", 1, "overlap", 0, "lug", f[8], "height_type", f[7], "display_type", f[6], "shadow", 0x63, "data_id", f.Length > 9 ? f[9] : f[0],
				"limit_level", 1, "limit_quest", 0, "ui_tex_id", f[0], "infinity", f[0] == 1 || f[0] == 2 ? 1 : 0, "new_flg", 0,
				"exchange_type", ExchangeType(f[0]), "idol_element", IdolElement(f[0]),
				"support_params", FurnitureSupportParams(f[0]))).ToArray();
		}

		/// <summary>The one stage. Rates are in 1/10000 (FoodRater, CharacterFactory): every genre
		/// rates x1, half the guests are male. npc_data gives one male and one female look (model
		/// ids of the resource table). taste_data has the four entries FoodRater reads in order
		/// (favorite, like, dislike, then the base score).</summary>
		static object StageData()
		{
			return M("stage_id", 1, "genre", 0, "level", 1, "icon_id", 0, "wall_id", 0, "flame_id", 0,
				"genre_rate", M("japanese", 10000, "european", 10000, "china", 10000, "other", 10000, "drink", 10000, "material", 10000),
				"satisfy_max", 100, "satisfy_low", 30, "satisfy_hight", 70, "power_rate", 1, "power_start", 0, "power_num", 0,
				"npc_num", 1, "npc_rate", 10000, "boss_info_num", 0, "boss_info", new object[0],
				"npc_male_rate", 5000, "npc_data_num", 2, "npc_data", new object[] {
					M("sex", 1, "hair_id", 11, "face_id", 12, "body_id", 13),
					M("sex", 2, "hair_id", 14, "face_id", 15, "body_id", 16),
				},
				"taste_data", Enumerable.Range(0, 4).Select(i => (object)M("taste_param", 10000, "recipe_id", 0,
					"element_flgs", new object[] { 0u, 0u, 0u, 0u })).ToArray());
		}

		/// <summary>GET_NPC_PARAMS: each list exactly as long as the client's NPCParams arrays
		/// (13 value/bias pairs, 10 rates, 5 costs, 36 simple values), or the client skips it.
		/// Intervals count guests, times are seconds, rates and coefficients are in 1/10000.</summary>
		static object NpcParams()
		{
			// NPC_PARAM_KIND: guest intervals (normal, many, fever), eat time, idol intervals (six),
			// player, bonus and idol-event intervals: value and random extra.
			var bias = new[] { 5, 3, 2, 10, 6, 15, 10, 30, 20, 15, 10, 10, 30 }
				.Select(v => (object)M("value", v, "bias", Math.Max(1, v / 2))).ToArray();
			// NPC_PARAM_RATE_KIND: idle favor, idol event, vogue/random choice, idol choices, fever discount.
			var rate = Enumerable.Range(0, 10).Select(i => (object)M("value", 5000)).ToArray();
			// NPC_PARAM_COST_KIND: bonus and idol-event costs, in action points.
			var cost = Enumerable.Range(0, 5).Select(i => (object)M("value", State.BonusCost)).ToArray();
			// NPC_PARAM_SIMPLE_KIND, in order: message time 3 s; confusion max 10, init 0, inc 1,
			// dec 1; idle weights (5) and favor choice; satisfy borders (4); idol and boss recipe
			// satisfaction (5 + 5); delicious change max/min; like/dislike motion rates; taste
			// params (4); talk happen rate, like and dislike borders.
			var simple = new[] {
				3, 10, 0, 1, 1,
				5, 4, 3, 2, 1, 1,
				7500, 5000, 2500, 1000,
				15000, 12500, 10000, 7500, 5000,
				15000, 12500, 10000, 7500, 5000,
				11000, 9000, 10000, 10000,
				10000, 10000, 10000, 10000,
				1000, 7500, 2500,
			}.Select(v => (object)M("value", v)).ToArray();
			return M("param_bias", bias, "param_rate", rate, "param_cost", cost, "param_simple", simple);
		}

		// --- layout and its save slots

		static object GetLayout(Ctx c)
		{
			long uid = c.Long("uid");
			var owner = uid == 0 || uid == c.User.Uid ? c.User : c.State.ByUid((uint)uid);
			if (owner == null || owner.Layout == null) return c.Fail(ERROR_LAYOUT_NOT_FOUND);
			if (owner != c.User)
			{
				// a visit leaves the visitor's footprint in the visited shop
				owner.Footprints.Remove(c.User.Uid);
				owner.Footprints.Insert(0, c.User.Uid);
				owner.FootprintTime[c.User.Uid] = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			}
			return M("size", owner.Layout.Length, "layout", owner.Layout, "stage_id", owner.StageId);
		}

		static object PutLayout(Ctx c)
		{
			var layout = c.Bytes("layout");
			if (layout == null) return c.Fail(ERROR_ILLEGAL_PARAM);
			int size = c.Params.ContainsKey("size") ? (int)c.Long("size") : layout.Length;
			// The first layout a new player stores is the default one the title registers: the
			// player is given its pieces.
			if (c.User.Layout == null) foreach (int id in LayoutPieces(layout)) Add(c.User.Furniture, id, 1);
			c.User.Layout = layout.Take(Math.Min(size, layout.Length)).ToArray();
			c.User.ReadServingTables(c.User.Layout);
			return M();
		}

		/// <summary>Each piece of a layout as the client packs it (RestaurantLayoutSaveLoad), once per
		/// piece: 50 serving tables of 9 bytes (furniture id at 4), grid sides x and y, the count and
		/// 5-byte entries of the furniture (id first), then a floor or wall id per cell of the
		/// (x + 1) by (y + 1) grid (0 where none).</summary>
		static IEnumerable<int> LayoutPieces(byte[] layout)
		{
			const int tables = State.ServingTables * 9;
			if (layout.Length < tables + 4) yield break;	// not a layout the client packs
			for (int i = 0; i < tables; i += 9)
			{
				int id = BitConverter.ToUInt16(layout, i + 4);
				if (id != 0) yield return id;
			}
			int x = layout[tables], y = layout[tables + 1], n = BitConverter.ToUInt16(layout, tables + 2);
			int p = tables + 4;
			for (int i = 0; i < n && p + 5 <= layout.Length; i++, p += 5) yield return BitConverter.ToUInt16(layout, p);
			for (int i = 0; i < (x + 1) * (y + 1) && p + 2 <= layout.Length; i++, p += 2)
			{
				int id = BitConverter.ToUInt16(layout, p);
				if (id != 0) yield return id;
			}
		}

		static object GetSlots(Ctx c)
		{
			long uid = c.Long("uid");
			var owner = uid == 0 || uid == c.User.Uid ? c.User : c.State.ByUid((uint)uid);
			if (owner == null) return c.Fail(ERROR_FRIEND_NO_PEER);
			var list = new object[State.SlotMax];
			for (int i = 0; i < list.Length; i++)
			{
				Slot s;
				list[i] = owner.Slots.TryGetValue(i, out s)
					? M("is_layout_data", 1, "layout_name", s.Name, "size", s.Layout.Length, "layout", s.Layout, "stage_id", s.StageId)
					: M("is_layout_data", 0);
			}
			return M("layout_user_use_num", owner.SlotsUnlocked, "layout_data_list", list);
		}

		static object PutSlot(Ctx c)
		{
			int id = (int)c.Long("layout_id");
			var layout = c.Bytes("layout");
			// LayoutEdit numbers the slots from 1; GetSlots lists slot n at index n - 1.
			if (layout == null || id < 1 || id > c.User.SlotsUnlocked) return c.Fail(ERROR_ILLEGAL_PARAM);
			c.User.Slots[id - 1] = new Slot { Name = c.Str("layout_name") ?? "", Layout = layout, StageId = c.User.StageId };
			return M();
		}

		static object UnlockSlot(Ctx c)
		{
			if (c.User.SlotsUnlocked >= State.SlotMax) return M("status", 2);
			c.User.SlotsUnlocked++;
			return M("status", 0);
		}

		// --- friends

		// The client's list handlers take at most 100 entries.
		static object[] Users(Ctx c, IEnumerable<uint> uids)
		{
			return uids.Select(id => c.State.ByUid(id)).Where(u => u != null).Take(100).Select(u => (object)M(
				"uid", u.Uid, "user_name", u.Name, "hair_id", 0, "head_id", 0, "body_id", 0, "ate_num", 0,
				"footprint_time", 0, "time", 0)).ToArray();
		}

		/// <summary>The visitors since check_time (all when 0), with the time of their visit.</summary>
		static object Footprints(Ctx c)
		{
			long since = c.Long("check_time");
			var uids = c.User.Footprints.Where(id => c.User.FootprintTime[id] > since).ToList();
			var list = Users(c, uids);
			foreach (Dictionary<object, object> m in list) m["footprint_time"] = m["time"] = c.User.FootprintTime[(uint)m["uid"]];
			return M("total_num", list.Length, "list", list);
		}

		static object Pending(Ctx c)
		{
			var uids = c.State.Users.Where(u => u.Entries.Contains(c.User.Uid)).Select(u => u.Uid).Take(100).ToList();
			return M("total_num", uids.Count, "list", Users(c, uids));
		}

		static object Others(Ctx c)
		{
			var uids = c.State.Users.Where(u => u != c.User && u.Created).Select(u => u.Uid).Take(100).ToList();
			return M("total_num", uids.Count, "list", Users(c, uids));
		}

		/// <summary>op: 0 petition, 1 approve, 2 reject, 3 cancel, 4 release, 5 block, 6 unblock.</summary>
		static object Friend(Ctx c, int op)
		{
			var me = c.User;
			uint uid = (uint)c.Long("peer_uid");
			if (uid == me.Uid) return c.Fail(op >= 5 ? ERROR_BLACK_ONESELF : ERROR_FRIEND_ONESELF);
			var peer = c.State.ByUid(uid);
			if (peer == null) return c.Fail(op >= 5 ? ERROR_BLACK_NO_PEER : ERROR_FRIEND_NO_PEER);
			switch (op)
			{
				case 0:
					if (me.Friends.Contains(uid)) return c.Fail(ERROR_FRIEND_REGISTERED_USER);
					if (me.BlackList.Contains(uid) || peer.BlackList.Contains(me.Uid)) return c.Fail(ERROR_FRIEND_BLACK_USER);
					if (me.Entries.Contains(uid)) return c.Fail(ERROR_FRIEND_ENTRY_USER);
					me.Entries.Add(uid);
					break;
				case 1:
					if (!peer.Entries.Remove(me.Uid)) return c.Fail(ERROR_FRIEND_NO_PEER);
					if (!me.Friends.Contains(uid)) me.Friends.Add(uid);
					if (!peer.Friends.Contains(me.Uid)) peer.Friends.Add(me.Uid);
					break;
				case 2: peer.Entries.Remove(me.Uid); break;
				case 3: me.Entries.Remove(uid); break;
				case 4: me.Friends.Remove(uid); peer.Friends.Remove(me.Uid); break;
				case 5:
					if (me.BlackList.Contains(uid)) return c.Fail(ERROR_BLACK_REGISTERED_USER);
					me.Friends.Remove(uid); peer.Friends.Remove(me.Uid);
					me.Entries.Remove(uid); peer.Entries.Remove(me.Uid);
					me.BlackList.Add(uid);
					break;
				case 6: me.BlackList.Remove(uid); break;
			}
			return M();
		}

		// --- items, furniture, expansion: reserve checks and holds, confirm pays and gives

		static object Stacks(Dictionary<int, int> stacks, bool furniture)
		{
			// Furniture: each piece of the master data is listed as for sale (buy_flag), owned or not.
			var rows = furniture
				? State.FurnitureList.Select(f => f[0]).Union(stacks.Keys).Select(id => new KeyValuePair<int, int>(id, stacks.ContainsKey(id) ? stacks[id] : 0))
				: stacks.Where(kv => kv.Value > 0);
			var list = rows.Select(kv => (object)(furniture
				? M("item_id", kv.Key, "stack", kv.Value, "buy_flag", 1, "get_time", 0)
				: M("item_id", kv.Key, "stack", kv.Value))).ToArray();
			return M("total_num", list.Length, "list", list);
		}

		static object FurnitureReserve(Ctx c)
		{
			object v;
			var ex = c.Params != null && c.Params.TryGetValue("ex_data", out v) ? v as object[] : null;
			if (ex == null || ex.Length == 0) return c.Fail(ERROR_ILLEGAL_PARAM);
			long total = 0;
			var list = new List<object>();
			var hold = new List<int> { (int)EXCHANGE_FURNITURE_RESERVE, 0, 0, 0 };
			foreach (Dictionary<object, object> e in ex.OfType<Dictionary<object, object>>())
			{
				int id = (int)Convert.ToInt64(e["id"]), num = (int)Convert.ToInt64(e["num"]);
				var f = State.FurnitureList.FirstOrDefault(x => x[0] == id);
				if (f == null || num <= 0) return c.Fail(ERROR_SHOP_NO_ID);
				total += (long)f[1] * num;
				hold.Add(id);
				hold.Add(num);
				list.Add(M("furniture_id", id, "num", num, "price", f[1], "type", 0));
			}
			if (c.User.Rich < total) return c.Fail(ERROR_SHOP_NOT_ENOUGH_RICH);
			hold[3] = (int)total;
			c.User.Reserve = hold.ToArray();
			return M("total_rich", total, "total_jewel", 0, "total_num", list.Count, "list", list.ToArray());
		}

		static object FurnitureConfirm(Ctx c)
		{
			var r = Take(c, EXCHANGE_FURNITURE_RESERVE);
			if (r == null) return c.Fail(ERROR_USER_NO_RESERVE);
			if (c.User.Rich < r[3]) return c.Fail(ERROR_SHOP_NOT_ENOUGH_RICH);
			c.User.Rich -= r[3];
			for (int i = 4; i + 1 < r.Length; i += 2) Add(c.User.Furniture, r[i], r[i + 1]);
			return M();
		}

		static object Expansion(Ctx c, bool buy)
		{
			int level = (int)c.Long("ex_level");
			if (level <= c.User.ExpansionLevel || level > ExpansionPrice.Length) return c.Fail(ERROR_SHOP_EX_LEVEL_OVER);
			// Every level passed is paid, as the client's floor bill adds them up.
			int price = 0;
			for (int l = c.User.ExpansionLevel + 1; l <= level; l++) price += ExpansionPrice[l - 1];
			if (c.User.Rich < price) return c.Fail(ERROR_SHOP_NOT_ENOUGH_RICH);
			if (buy)
			{
				c.User.Rich -= price;
				c.User.ExpansionLevel = level;
			}
			return M();
		}

		static int[] Take(Ctx c, uint reserveCode)
		{
			var r = c.User.Reserve;
			if (r == null || r[0] != (int)reserveCode) return null;
			c.User.Reserve = null;
			return r;
		}

		static void Add(Dictionary<int, int> stacks, int id, int n)
		{
			int have;
			stacks.TryGetValue(id, out have);
			stacks[id] = have + n;
			if (stacks[id] <= 0) stacks.Remove(id);
		}
	}
}
