// Part of the stand-in for the game's server (see Program.cs): what it keeps for each user, in
// memory only, and the plainest master data (ids and numbers, no texts) that lets each job run.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace IxtaVelServer
{
	public class Recipe
	{
		public int Id, Genre, Price, Cost;	// Genre: Restaurant.RECIPE_GENRE, 1 and up
	}

	public class Slot
	{
		public string Name;
		public byte[] Layout;
		public uint StageId;
	}

	public class User
	{
		public uint Uid;
		public byte[] LoginKey;
		public string PlusPass, SecurityCode, FCode;
		public bool Created;	// CREATE_USER_DATA done
		public string Name = "";
		public int BirthMonth, BirthDay;
		public uint OpenDate;
		public int Level = 1;
		public long Exp;
		public long Rich = 1000;
		public int Hp = State.HpMax;	// action points
		public uint HpFrom = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();	// when (unix s) they were last below the maximum, plus the intervals given back since
		public long Jewel, JewelFree;
		public int ExpansionLevel = 1;
		public byte[] Layout;			// PUT_LAYOUT_DATA
		public uint StageId;
		public readonly Dictionary<int, Slot> Slots = new Dictionary<int, Slot>();
		public int SlotsUnlocked = 1;
		public readonly Dictionary<int, int> Items = new Dictionary<int, int>();		// finite item id -> stack
		public readonly Dictionary<int, int> Furniture = new Dictionary<int, int>();	// furniture id -> stack
		public readonly Dictionary<int, int> RecipeLevels = new Dictionary<int, int>();
		public readonly Dictionary<int, int> RecipeExps = new Dictionary<int, int>();	// exp gained within the recipe's level
		public readonly List<uint> Friends = new List<uint>();
		public readonly List<uint> BlackList = new List<uint>();
		public readonly List<uint> Entries = new List<uint>();		// requests this user sent
		public readonly List<uint> Footprints = new List<uint>();		// visitors, the latest first
		public readonly Dictionary<uint, uint> FootprintTime = new Dictionary<uint, uint>();	// visitor -> when (unix s)
		public readonly Dictionary<int, int> QuestProgress = new Dictionary<int, int>();
		public readonly HashSet<int> ReadEvents = new HashSet<int>();
		public readonly List<int[]> SkinshipResults = new List<int[]>();	// END_SKINSHIP: idol, result
		public readonly HashSet<int> ReadInfos = new HashSet<int>();
		public int PushFlags;
		public int[] Reserve;			// the pending reserve of a reserve/confirm pair: code, id, num, price

		// The layout's serving tables (slot i is serving table i + 1): their recipe and the servings
		// left on them, as the client's login reads them back (food_nums).
		public readonly int[] ServedRecipe = new int[State.ServingTables];
		public readonly int[] Servings = new int[State.ServingTables];

		/// <summary>The serving tables of a layout as the client packs it (RestaurantLayoutSaveLoad):
		/// 50 slots of recipe id, servings and furniture id (ushorts), rotation, x, y.</summary>
		public void ReadServingTables(byte[] layout)
		{
			for (int i = 0; i < State.ServingTables && (i + 1) * 9 <= layout.Length; i++)
			{
				ServedRecipe[i] = BitConverter.ToUInt16(layout, i * 9);
				Servings[i] = BitConverter.ToUInt16(layout, i * 9 + 2);
			}
		}

		public int RecipeLevel(int id)
		{
			int lv;
			return RecipeLevels.TryGetValue(id, out lv) ? lv : 1;
		}

		public int RecipeExp(int id)
		{
			int exp;
			return RecipeExps.TryGetValue(id, out exp) ? exp : 0;
		}

		/// <summary>The exp a recipe needs from its level to the next.</summary>
		public static int RecipeNextExp(int level)
		{
			return State.RecipeExpStep * level;
		}

		/// <summary>Adds exp to a recipe: each time it reaches the next level's exp the recipe goes
		/// up a level, up to the cap (where the exp stops growing).</summary>
		public void GainRecipeExp(int id, int exp, int cap)
		{
			int level = RecipeLevel(id);
			exp += RecipeExp(id);
			while (level < cap && exp >= RecipeNextExp(level))
			{
				exp -= RecipeNextExp(level);
				level++;
			}
			RecipeLevels[id] = level;
			RecipeExps[id] = level < cap ? exp : 0;
		}

		/// <summary>Adds exp to the player, a level up each time it reaches the level's
		/// next_level_exp (GET_USER_DATA).</summary>
		public void GainExp(int exp)
		{
			Exp += exp;
			while (Exp >= NextLevelExp)
			{
				Exp -= NextLevelExp;
				Level++;
			}
		}

		public int NextLevelExp { get { return Level * 100; } }

		/// <summary>Gives back State.HpRecovery action points each State.HpInterval seconds of the clock
		/// since HpFrom, up to the maximum; at the maximum the clock starts again from now.</summary>
		public void RecoverHp()
		{
			var now = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			uint n = Hp < State.HpMax ? (now - HpFrom) / State.HpInterval : 0;
			Hp = Math.Min(State.HpMax, Hp + (int)n * State.HpRecovery);
			HpFrom = Hp < State.HpMax ? HpFrom + n * State.HpInterval : now;
		}
	}

	public class State
	{
		// Master data: the plainest few entries.
		public static readonly Recipe[] Recipes = {
			new Recipe { Id = 1, Genre = 1, Price = 10, Cost = 5 },
			new Recipe { Id = 2, Genre = 2, Price = 20, Cost = 10 },
			new Recipe { Id = 3, Genre = 3, Price = 30, Cost = 15 },
			new Recipe { Id = 4, Genre = 1, Price = 40, Cost = 8 },	// a second of genre 1: the recipe list's sorts order its tab
		};
		// furniture id, price in rich, width, depth, category (Restaurant.FURNITURE_CATEGORY: 1 door,
		// 2 floor, 3 wall, 4 table, 5 chair, 6 cart, 7 counter), category_param (a counter's cookware
		// bits: 1 stove, 2 oven, 4 worktop), display_type (1 billboard: data_id is a texture id, as
		// floors and walls need; 2 model: data_id is a model id), height_type (2 middle), lug (a
		// cart's servings per cell). Ids 1..7 are the kinds the client's Data/defaultLayout places;
		// 8 is a table that a new player cannot afford, drawn with table 4's model (its data_id).
		public static readonly int[][] FurnitureList = {
			new[] { 1, 100, 1, 1, 2, 0, 1, 0, 0 },
			new[] { 2, 100, 1, 1, 3, 0, 1, 0, 0 },
			new[] { 3, 200, 1, 1, 1, 0, 2, 0, 0 },
			new[] { 4, 200, 1, 1, 4, 0, 2, 2, 0 },
			new[] { 5, 100, 1, 1, 5, 0, 2, 2, 0 },
			new[] { 6, 300, 1, 1, 6, 0, 2, 2, 4 },
			new[] { 7, 300, 1, 1, 7, 7, 2, 2, 0 },
			// Idol goods (Communicate.IdolGoods): chairs that can be exchanged for items.
			new[] { 8, 100, 1, 1, 5, 0, 2, 2, 0 },
			new[] { 9, 100, 1, 1, 5, 0, 2, 2, 0 },
			new[] { 10, 5000, 1, 1, 4, 0, 2, 2, 0, 4 },
		};
		// finite item id, price in rich
		public static readonly int[][] ItemList = {
			new[] { 1, 100 },
			new[] { 2, 300 },
		};
		public static readonly int[] IdolIds = { 1, 2, 3 };
		// idol goods furniture id, pieces a new user holds
		public static readonly int[][] IdolGoodsStart = {
			new[] { 8, 3 },
			new[] { 9, 3 },
		};
		public const int SlotMax = 5;
		public const int ServingTables = 50;
		public const int HpMax = 100;
		public const int HpRecovery = 1, HpInterval = 60;	// action points back each interval (s) of the clock (GET_USER_DATA)
		public const int BonusCost = 10;	// GET_NPC_PARAMS param_cost[0], NPCK_NPC_BONUS
		public const int RecipeExpStep = 10;	// a recipe needs this much exp times its level for the next level
		public const int RecipeGainExp = 1;	// exp a cooking gives its recipe, and an eaten serving the player (GET_RECIPE_LIST gain_exp)

		readonly Dictionary<string, User> m_byKey = new Dictionary<string, User>();
		readonly List<User> m_users = new List<User>();
		readonly RandomNumberGenerator m_rng = RandomNumberGenerator.Create();
		uint m_nextUid = 100001;

		public static Recipe Recipe(int id)
		{
			foreach (var r in Recipes) if (r.Id == id) return r;
			return null;
		}

		public IList<User> Users { get { return m_users; } }

		public User CreateUser()
		{
			var u = new User {
				Uid = m_nextUid++,
				LoginKey = NewTicket(),
				SecurityCode = "0000",
				OpenDate = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			};
			u.PlusPass = "P" + u.Uid;
			u.FCode = "F" + u.Uid;
			foreach (var g in IdolGoodsStart) u.Furniture[g[0]] = g[1];
			Console.WriteLine("server: new player " + u.Uid + ", PlusPass " + u.PlusPass + ", friend code " + u.FCode);
			m_byKey[Hex(u.LoginKey)] = u;
			m_users.Add(u);
			return u;
		}

		public User ByKey(byte[] key)
		{
			User u;
			return key != null && m_byKey.TryGetValue(Hex(key), out u) ? u : null;
		}

		public User ByUid(uint uid)
		{
			foreach (var u in m_users) if (u.Uid == uid) return u;
			return null;
		}

		/// <summary>Carry-over and login find the account by plus pass and security code (leading
		/// zeros aside, as UserData.ConvertSecurityCode pads it); a code is not checked when none is sent.</summary>
		public User ByPlusPass(string plusPass, string code)
		{
			foreach (var u in m_users)
			{
				if (u.PlusPass == plusPass && (string.IsNullOrEmpty(code) || code.TrimStart('0') == u.SecurityCode.TrimStart('0'))) return u;
			}
			return null;
		}

		public byte[] NewTicket()
		{
			var b = new byte[20];
			m_rng.GetBytes(b);
			// Keep it printable: the client also handles login keys as ASCII text.
			for (int i = 0; i < b.Length; i++) b[i] = (byte)('a' + b[i] % 26);
			return b;
		}

		static string Hex(byte[] b)
		{
			return BitConverter.ToString(b);
		}
	}
}
