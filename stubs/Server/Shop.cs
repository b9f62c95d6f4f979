// Part of the stand-in for the game's server (see Program.cs): the shop jobs of the batched
// COMMUNICATE request. Gacha (GachaWork.cs), recipe power-up (CompositionWork.cs), finite items and
// the item shop (ItemWork.cs), furniture to item exchange (MenuExchange.cs) and the gift box
// (PresentWork.cs). Each reply is in the shape its handler in CommunicateManager*.cs reads; master
// data is a few ids and numbers, and no text is sent (the client's text fields stay empty).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxtaVelServer
{
	public static partial class Communicate
	{
		const uint RECEIVE_USER_PRESENT = 0x1022, RESERVE_USER_PRESENT_ALL = 0x1026,
			EXCHANGE_FROM_FURNITURE_RESERVE = 0x2008, EXCHANGE_FROM_FURNITURE_CONFIRM = 0x2009,
			DRAW_GACHA = 0x2300, GET_GACHA_LIST = 0x2301, GET_GACHA_LOG = 0x2302, DRAW_GACHA_RESERVE = 0x2303;

		// NetCore.HTTP_ERROR values of these jobs.
		const uint ERROR_USER_HP_MAX = 0x2031,
			ERROR_COMP_UNKNOWN_RECIPE = 0x4100, ERROR_COMP_ITEM_NOT_FOUND = 0x4101, ERROR_COMP_SHORTAGE_COST = 0x4103,
			ERROR_COMP_MAX_LEVEL = 0x4104, ERROR_COMP_INVALID_COMBINATION = 0x4105,
			ERROR_GACHA_NO_ID = 0x6000, ERROR_GACHA_NO_RESERVE = 0x6002,
			ERROR_GACHA_NOT_ENOUGH_JEWEL = 0x6005, ERROR_GACHA_NOT_ENOUGH_RICH = 0x6008;

		// DRAW_GACHA_COST_TYPE, Present.TYPE, GACHA_PACK_REWARD_TYPE, FINITE_ITEM_* values.
		const int COST_JEWEL = 3, COST_RICH = 4;
		const int PRESENT_RECIPE = 1, PRESENT_FURNITURE = 2, PRESENT_RICH = 4, PRESENT_JEWEL = 5, PRESENT_ITEM = 6;
		const int REWARD_RECIPE = 1;
		const int ITEM_RECOVERY = 1;	// FINITE_ITEM_TAB, FINITE_ITEM_CATEGORY and FINITE_ITEM_EFFECT_ID RECOVERY

		/// <summary>Gachas: id, cost type (rich or jewel), price, recipes drawn. A player who pays
		/// nothing draws several at once from the money gacha 3.</summary>
		static readonly int[][] Gachas = {
			new[] { 1, COST_RICH, 100, 1 },
			new[] { 2, COST_JEWEL, 5, 3 },
			new[] { 3, COST_RICH, 300, 3 },
		};

		/// <summary>Finite items (State.ItemList: id, price in rich) are recovery items: id, share of
		/// the action points they restore in percent (the client's effect param_b; 100 is a full
		/// restore).</summary>
		static readonly int[][] ItemRecovery = {
			new[] { 1, 50 },
			new[] { 2, 100 },
		};

		/// <summary>Each added recipe gives the base RecipePowerUpExp exp (its rarity's gain_exp; no
		/// genre or composition bonus), which raises its level as User.GainRecipeExp does, to this
		/// level; a power-up costs RecipePowerUpCost rich per added recipe (the client adds the base
		/// level's cost, 0, and each added recipe's rarity cost).</summary>
		internal const int RecipeLevelCap = 10;
		const int RecipePowerUpCost = 100;
		const int RecipePowerUpExp = 10;

		/// <summary>Furniture exchange: each piece given up becomes one of finite item ExchangeItemId.
		/// The rate table and the reserve's list name this cost a piece: none, as no money is charged
		/// (the exchange, MenuExchange, names no price and reads no total_rich).</summary>
		const int FurnitureExchangeCost = 0;
		const int ExchangeItemId = 1;

		/// <summary>Idol goods: furniture id, the idol bits of idol_element (IDOL_ATTRIBUTE: 1 << n,
		/// one idol each, so each lands on that idol's tab). They are exchanged by stamp
		/// (Restaurant.FURNITURE_EXCHANGE_TYPE.EXCHANGE_STAMP 1); other furniture cannot be (0).</summary>
		static readonly int[][] IdolGoods = {
			new[] { 8, 1 << 0 },
			new[] { 9, 1 << 1 },
		};
		const int EXCHANGE_IMPOSSIBLE = 0, EXCHANGE_STAMP = 1;

		/// <summary>SYSTEM_INFO_RATE: rarity -> [pieces a unit, cost of a piece]. No rarity is
		/// sent (SYSTEM_INFO_RARE is empty), so every piece has rarity 0.</summary>
		static object ExchangeRates()
		{
			return new Dictionary<object, object> { { 0, new object[] { 1, FurnitureExchangeCost } } };
		}

		static int ExchangeType(int furnitureId)
		{
			return IdolGoods.Any(g => g[0] == furnitureId) ? EXCHANGE_STAMP : EXCHANGE_IMPOSSIBLE;
		}

		static int IdolElement(int furnitureId)
		{
			var g = IdolGoods.FirstOrDefault(x => x[0] == furnitureId);
			return g == null ? 0 : g[1];
		}

		// SYSTEM_INFO_RATE (jalratra_comm_struct.cs); OTHER_WALLET_TYPE.GOOGLE, the wallet whose
		// store stand-in is here (InAppBillingManager).
		const uint SYSTEM_INFO_RATE = 0x0804;
		const int WALLET_GOOGLE = 1;

		/// <summary>The gachas' one tab (MenuGachaSelectView.TAB.RECIPE), also its group.</summary>
		const int GachaTab = 1;

		const int GiftBoxMax = 100;
		const int GachaLogMax = 10, GachaLogDays = 14;
		/// <summary>How many of one recipe a player holds at most (SystemData recipe_num_max, as
		/// RestaurantWork.AddRecipe caps it); a draw past it adds none.</summary>
		const int RecipeNumMax = 99;

		class Present
		{
			public int Id, Type, ItemId, Num;
		}

		class GachaDraw
		{
			public uint Time;
			public int[] Recipes;
		}

		/// <summary>What the shop jobs keep per user.</summary>
		class ShopUser
		{
			public readonly Dictionary<int, int> RecipeNums = State.Recipes.ToDictionary(r => r.Id, r => 1);	// recipes held: one of each, as GET_RECIPE_LIST tells a new user
			public readonly List<Present> Box = new List<Present> {
				// A new user's gift box: two finite items and some money.
				new Present { Id = 1, Type = PRESENT_ITEM, ItemId = 1, Num = 2 },
				new Present { Id = 2, Type = PRESENT_RICH, ItemId = 0, Num = 500 },
			};
			public readonly List<GachaDraw> Log = new List<GachaDraw>();
		}

		static readonly ConditionalWeakTable<User, ShopUser> ShopUsers = new ConditionalWeakTable<User, ShopUser>();
		static readonly Random Rng = new Random();

		static ShopUser Shop(Ctx c)
		{
			return ShopUsers.GetValue(c.User, u => new ShopUser());
		}

		// --- gacha

		static object GachaList(Ctx c)
		{
			var infos = Gachas.Select(g => (object)M("id", g[0], "tab_id", GachaTab, "use_jewel", g[1] == COST_JEWEL ? g[2] : 0,
				"use_item", 0, "have_item", 0, "item_id", 0, "tex_id", g[0], "bg_tex_id", g[0], "remain_nums", g[3], "free", 0)).ToArray();
			return M("nums", infos.Length, "infos", infos, "have_jewel", c.User.Jewel, "have_jewel_free", c.User.JewelFree,
				"disp_odds_f", 0, "yell_point", 0, "layout_num", 0, "tab_num", 1,
				"tab_infos", new object[] { M("tab_id", GachaTab, "group_id", GachaTab, "tex_id", 1) }, "tab_layout_num", 0, "disp_tab_odds_num", 0);
		}

		static int[] Gacha(int id)
		{
			return Gachas.FirstOrDefault(g => g[0] == id);
		}

		static bool CanPay(User u, int type, long price)
		{
			return type == COST_RICH ? u.Rich >= price : u.Jewel + u.JewelFree >= price;
		}

		/// <summary>Checks the price and holds the draw; DRAW_GACHA then pays and draws.</summary>
		static object GachaReserve(Ctx c)
		{
			var g = Gacha((int)c.Long("gacha_id"));
			if (g == null) return c.Fail(ERROR_GACHA_NO_ID);
			if (!CanPay(c.User, g[1], g[2])) return c.Fail(g[1] == COST_RICH ? ERROR_GACHA_NOT_ENOUGH_RICH : ERROR_GACHA_NOT_ENOUGH_JEWEL);
			c.User.Reserve = new[] { (int)DRAW_GACHA_RESERVE, g[0], g[3], g[2] };
			var dialog = ConfirmDialog();
			return M("type", g[1], "item_id", 0, "num", g[2], "gacha_id", g[0], "dialog_size", dialog.Length, "dialog", dialog, "url_size", 0);
		}

		/// <summary>The confirm dialog MenuGacha shows (DialogViewLyt): a layout chunk (id "VLYT",
		/// little-endian id and length, as Chunk.Parser reads) holding a root with the game's own
		/// OK and cancel buttons (ViewLyt TAG.ROOT 9, TAG.EBUTTON 5, KEY.TYPE 26: EBUTTON_TYPE OK 2,
		/// CANCEL 3; KEY.TAG/ATTRS/CHILDREN 10001..10003), the root's back event that of the cancel
		/// button (KEY.BACK_EVENT 31: EVENT.TAP_NO 3) and no text.</summary>
		static byte[] ConfirmDialog()
		{
			Func<int, object> button = type => new Dictionary<object, object> { { 10001, 5 }, { 10002, new Dictionary<object, object> { { 26, type } } } };
			var layout = Pack.Write(new Dictionary<object, object> {
				{ 10001, 9 }, { 10002, new Dictionary<object, object> { { 31, 3 } } }, { 10003, new[] { button(2), button(3) } },
			});
			var chunk = new byte[8 + layout.Length];
			BitConverter.GetBytes(0x54594c56u).CopyTo(chunk, 0);
			BitConverter.GetBytes(layout.Length).CopyTo(chunk, 4);
			layout.CopyTo(chunk, 8);
			return chunk;
		}

		/// <summary>The reply is the packed draw (GACHA_PACK keys): the rewards [type, id, num,
		/// rarity, new, effect] and the effect ids [base, add1, add2, last, se, heroine].</summary>
		static object GachaDrawn(Ctx c)
		{
			var r = Take(c, DRAW_GACHA_RESERVE);
			if (r == null) return c.Fail(ERROR_GACHA_NO_RESERVE);
			var g = Gacha(r[1]);
			if (!CanPay(c.User, g[1], r[3])) return c.Fail(g[1] == COST_RICH ? ERROR_GACHA_NOT_ENOUGH_RICH : ERROR_GACHA_NOT_ENOUGH_JEWEL);
			if (g[1] == COST_RICH)
			{
				c.User.Rich -= r[3];
			}
			else
			{
				// Free jewels are spent first.
				long free = Math.Min(c.User.JewelFree, r[3]);
				c.User.JewelFree -= free;
				c.User.Jewel -= r[3] - free;
			}
			var shop = Shop(c);
			var drawn = new int[r[2]];
			var rewards = new object[drawn.Length];
			for (int i = 0; i < drawn.Length; i++)
			{
				lock (Rng) drawn[i] = State.Recipes[Rng.Next(State.Recipes.Length)].Id;
				int had;
				shop.RecipeNums.TryGetValue(drawn[i], out had);
				shop.RecipeNums[drawn[i]] = Math.Min(had + 1, RecipeNumMax);
				rewards[i] = new object[] { REWARD_RECIPE, drawn[i], 1, 1, had == 0 ? 1 : 0, 0 };
			}
			shop.Log.Insert(0, new GachaDraw { Time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Recipes = drawn });
			if (shop.Log.Count > GachaLogMax) shop.Log.RemoveAt(GachaLogMax);
			var pack = new Dictionary<object, object> {
				{ 0, rewards },
				{ 2, new object[] { 1, 0, 0, 2, 1, 0 } },
			};
			return M("data", Pack.Write(pack));
		}

		/// <summary>The last draws, newest first: each log names its slice of recipe_list and
		/// reward_list.</summary>
		static object GachaLog(Ctx c)
		{
			var log = Shop(c).Log;
			var logs = new List<object>();
			var ids = new List<object>();
			var rewards = new List<object>();
			foreach (var d in log)
			{
				logs.Add(M("time", d.Time, "recipe_index", ids.Count, "recipe_num", d.Recipes.Length));
				foreach (int id in d.Recipes)
				{
					ids.Add(id);
					rewards.Add(M("type", REWARD_RECIPE, "id", id, "num", 1, "rare", 1));
				}
			}
			return M("nums", logs.Count, "logs", logs.ToArray(), "recipe_list_num", ids.Count, "recipe_list", ids.ToArray(),
				"max_days", GachaLogDays, "max_num", GachaLogMax, "reward_list_num", rewards.Count, "reward_list", rewards.ToArray(),
				"dialog_size", 0);
		}

		// --- recipe power-up

		/// <summary>GET_COMPOSITION_INFO, matching RecipePowerUp: a cost for every base level that
		/// can still go up (0 .. cap - 1, so the client offers no recipe at the cap), a cost and
		/// exp for every rarity (0..10), no bonus for any genre pair (1..6).</summary>
		static object CompositionInfo(Ctx c)
		{
			var level = Enumerable.Range(0, RecipeLevelCap).Select(lv => (object)M("level", lv, "rich_cost", 0)).ToArray();
			var rare = Enumerable.Range(0, 11).Select(r => (object)M("rarelity", r, "rich_cost", RecipePowerUpCost, "gain_exp", RecipePowerUpExp)).ToArray();
			var numbers = Enumerable.Range(1, 4).Select(n => (object)M("numbers", n, "rich_rate", 0)).ToArray();
			var genre = (from b in Enumerable.Range(1, 6) from a in Enumerable.Range(1, 6)
				select (object)M("base_genre", b, "add_genre", a, "bonus_exp", 0)).ToArray();
			return M("level_nums", level.Length, "level_info", level, "rarelity_nums", rare.Length, "rarelity_info", rare,
				"numbers_nums", numbers.Length, "numbers_info", numbers, "genre_nums", genre.Length, "genre_info", genre);
		}

		/// <summary>Each added recipe (one of the user's, not counting the base itself) is used
		/// up, costs RecipePowerUpCost rich and gives the base RecipePowerUpExp exp, up to the cap.
		/// The reply gives the new level, exp and money and what is left of each added recipe.</summary>
		static object RecipePowerUp(Ctx c)
		{
			int id = (int)c.Long("base_recipe");
			if (State.Recipe(id) == null) return c.Fail(ERROR_COMP_UNKNOWN_RECIPE);
			var adds = new[] { "add_recipe00", "add_recipe01", "add_recipe02", "add_recipe03" }
				.Select(k => (int)c.Long(k)).Where(a => a != 0).ToList();
			if (adds.Count == 0) return c.Fail(ERROR_COMP_INVALID_COMBINATION);
			if (adds.Any(a => State.Recipe(a) == null)) return c.Fail(ERROR_COMP_UNKNOWN_RECIPE);
			var nums = Shop(c).RecipeNums;
			foreach (var g in adds.GroupBy(a => a))
			{
				int have;
				nums.TryGetValue(g.Key, out have);
				if (g.Count() + (g.Key == id ? 1 : 0) > have) return c.Fail(ERROR_COMP_ITEM_NOT_FOUND);
			}
			int pre = c.User.RecipeLevel(id);
			if (pre >= RecipeLevelCap) return c.Fail(ERROR_COMP_MAX_LEVEL);
			long cost = (long)RecipePowerUpCost * adds.Count;
			if (c.User.Rich < cost) return c.Fail(ERROR_COMP_SHORTAGE_COST);
			long preRich = c.User.Rich;
			c.User.Rich -= cost;
			c.User.GainRecipeExp(id, RecipePowerUpExp * adds.Count, RecipeLevelCap);
			foreach (int a in adds) nums[a]--;
			var info = adds.Distinct().Select(a => (object)M("recipe_id", a, "nums", nums[a])).ToArray();
			return M("result", 1, "pre_rich", preRich, "now_rich", c.User.Rich, "recipe_id", id, "pre_level", pre,
				"now_level", c.User.RecipeLevel(id), "now_exp", c.User.RecipeExp(id), "next_exp", User.RecipeNextExp(c.User.RecipeLevel(id)), "add_num", info.Length, "add_info", info);
		}

		// --- finite items and the item shop

		static int Recovery(int itemId)
		{
			var r = ItemRecovery.FirstOrDefault(i => i[0] == itemId);
			return r == null ? 0 : r[1];
		}

		static object ItemList(Ctx c)
		{
			var list = State.ItemList.Select(i => (object)M("item_id", i[0], "tex_id", i[0], "tab", ITEM_RECOVERY,
				"category", ITEM_RECOVERY, "zero_disp_flag", 0, "use_flag", 1,
				"effect_data", M("param_a", 0, "param_b", Recovery(i[0]), "param_c", 0, "param_d", 0))).ToArray();
			return M("total_num", list.Length, "list", list);
		}

		static object ShopProducts(Ctx c)
		{
			var list = State.ItemList.Select(i => (object)M("id", i[0], "tex_id", i[0], "tab", ITEM_RECOVERY,
				"type", 0, "money", i[1], "stats", 0)).ToArray();
			return M("total_num", list.Length, "list", list);
		}

		/// <summary>Buying: the reserve checks the product and the money and holds it, the confirm
		/// pays and gives one item.</summary>
		static object ShopReserve(Ctx c)
		{
			int id = (int)c.Long("sku_id");
			var item = State.ItemList.FirstOrDefault(i => i[0] == id);
			if (item == null) return c.Fail(ERROR_SHOP_NO_ID);
			if (c.User.Rich < item[1]) return c.Fail(ERROR_SHOP_NOT_ENOUGH_RICH);
			c.User.Reserve = new[] { (int)EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE, id, 1, item[1] };
			return M();
		}

		static object ShopConfirm(Ctx c)
		{
			var r = Take(c, EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE);
			if (r == null) return c.Fail(ERROR_USER_NO_RESERVE);
			if (c.User.Rich < r[3]) return c.Fail(ERROR_SHOP_NOT_ENOUGH_RICH);
			c.User.Rich -= r[3];
			Add(c.User.Items, r[1], r[2]);
			return M();
		}

		/// <summary>Using: the reserve checks that the user holds the item and that it would
		/// restore something, the confirm uses it up and restores the action points (the client
		/// reads them back with GET_SIMPLE_USER_DATA).</summary>
		static object UseReserve(Ctx c)
		{
			int id = (int)c.Long("item_id");
			if (State.ItemList.All(i => i[0] != id)) return c.Fail(ERROR_SHOP_NO_ID);
			int have;
			if (!c.User.Items.TryGetValue(id, out have) || have <= 0) return c.Fail(ERROR_USER_NO_STOCK);
			if (c.User.Hp >= State.HpMax) return c.Fail(ERROR_USER_HP_MAX);
			c.User.Reserve = new[] { (int)USE_FINITE_ITEM_RESERVE, id, 1, 0 };
			return M();
		}

		static object UseConfirm(Ctx c)
		{
			var r = Take(c, USE_FINITE_ITEM_RESERVE);
			if (r == null) return c.Fail(ERROR_USER_NO_RESERVE);
			int have;
			if (!c.User.Items.TryGetValue(r[1], out have) || have <= 0) return c.Fail(ERROR_USER_NO_STOCK);
			Add(c.User.Items, r[1], -1);
			int before = c.User.Hp;
			c.User.Hp = Math.Min(State.HpMax, before + State.HpMax * Recovery(r[1]) / 100);
			return M("total_num", 1, "list", new object[] { M("id", ITEM_RECOVERY, "num", c.User.Hp - before) });
		}

		// --- furniture to item exchange

		/// <summary>ex_data maps furniture id to the pieces given up; each must be held.</summary>
		static object ExchangeFromFurnitureReserve(Ctx c)
		{
			object v;
			var ex = c.Params != null && c.Params.TryGetValue("ex_data", out v) ? v as Dictionary<object, object> : null;
			if (ex == null || ex.Count == 0) return c.Fail(ERROR_ILLEGAL_PARAM);
			var hold = new List<int> { (int)EXCHANGE_FROM_FURNITURE_RESERVE, 0, 0, 0 };
			var list = new List<object>();
			int count = 0;
			foreach (var e in ex)
			{
				int id = (int)Convert.ToInt64(e.Key), num = (int)Convert.ToInt64(e.Value);
				if (State.FurnitureList.All(f => f[0] != id) || num <= 0) return c.Fail(ERROR_SHOP_NO_ID);
				int have;
				if (!c.User.Furniture.TryGetValue(id, out have) || have < num) return c.Fail(ERROR_USER_NO_STOCK);
				count += num;
				hold.Add(id);
				hold.Add(num);
				list.Add(M("furniture_id", id, "num", num, "point", FurnitureExchangeCost, "type", 0));
			}
			hold[2] = count;
			c.User.Reserve = hold.ToArray();
			return M("total_rich", 0, "total_point", 0, "total_num", list.Count, "list", list.ToArray(),
				"layout_remove_furniture_num", 0);
		}

		static object ExchangeFromFurnitureConfirm(Ctx c)
		{
			var r = Take(c, EXCHANGE_FROM_FURNITURE_RESERVE);
			if (r == null) return c.Fail(ERROR_USER_NO_RESERVE);
			for (int i = 4; i + 1 < r.Length; i += 2)
			{
				int have;
				if (!c.User.Furniture.TryGetValue(r[i], out have) || have < r[i + 1]) return c.Fail(ERROR_USER_NO_STOCK);
			}
			for (int i = 4; i + 1 < r.Length; i += 2) Add(c.User.Furniture, r[i], -r[i + 1]);
			Add(c.User.Items, ExchangeItemId, r[2]);
			return M();
		}

		// --- gift box

		static object PresentList(Ctx c)
		{
			var box = Shop(c).Box;
			var infos = box.Select(p => (object)M("present_id", p.Id, "icon_id", p.ItemId, "item_id", p.ItemId,
				"item_type", p.Type, "item_num", p.Num)).ToArray();
			return M("nums", infos.Length, "infos", infos, "box_max", GiftBoxMax);
		}

		/// <summary>A present received leaves the box and lands with the user.</summary>
		static void Receive(Ctx c, Present p)
		{
			Shop(c).Box.Remove(p);
			switch (p.Type)
			{
				case PRESENT_RECIPE:
					{
						var nums = Shop(c).RecipeNums;
						int had;
						nums.TryGetValue(p.ItemId, out had);
						nums[p.ItemId] = had + p.Num;
					}
					break;
				case PRESENT_FURNITURE: Add(c.User.Furniture, p.ItemId, p.Num); break;
				case PRESENT_RICH: c.User.Rich += p.Num; break;
				case PRESENT_JEWEL: c.User.JewelFree += p.Num; break;
				case PRESENT_ITEM: Add(c.User.Items, p.ItemId, p.Num); break;
			}
		}

		static object ReceivePresent(Ctx c)
		{
			int id = (int)c.Long("present_id");
			var p = Shop(c).Box.FirstOrDefault(x => x.Id == id);
			if (p == null) return c.Fail(ERROR_USER_NO_STOCK);
			Receive(c, p);
			return M();
		}

		static object ReservePresentAll(Ctx c)
		{
			if (Shop(c).Box.Count == 0) return c.Fail(ERROR_USER_NO_STOCK);
			c.User.Reserve = new[] { (int)RESERVE_USER_PRESENT_ALL, 0, 0, 0 };
			return M();
		}

		static object ReceivePresentAll(Ctx c)
		{
			if (Take(c, RESERVE_USER_PRESENT_ALL) == null) return c.Fail(ERROR_USER_NO_RESERVE);
			var got = Shop(c).Box.ToList();
			foreach (var p in got) Receive(c, p);
			var infos = got.Select(p => (object)M("item_id", p.ItemId, "item_type", p.Type, "item_num", p.Num)).ToArray();
			return M("exec_num", got.Count, "nums", infos.Length, "infos", infos);
		}
	}
}
