// Part of the stand-in for the game's server (see Program.cs): the ENTRY reply with its URL table,
// and the direct binary requests (IxtaVel/ReqEntry.cs, ReqAuth.cs, ReqCertRegistryCode.cs,
// ReqChangeProfileData.cs, ReqGetOthersUserData.cs, ReqNotifyRestaurantEvent.cs, ReqPurchase*.cs, ReqGetJewelShopProductList.cs,
// ReqEndSkinship.cs), each in the byte layout its CompCallback reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IxtaVelServer
{
	public static class Router
	{
		/// <summary>The client's ReqUrlTable.URL_ID names by their number (0 is NONE): the ENTRY reply
		/// sends record (number, BaseUrl + name) for each, so every later request names itself by path.</summary>
		public static readonly string[] UrlIds = {
			null,
			"ADD_EVENT", "APPOROVAL_FRIEND_PENDING", "AUTH", "CANCEL_FRIEND_ENTRY", "CERT_REGISTRY_CODE",
			"CHANGE_OTHER_WALLET", "CHANGE_PP_SECURITY_CODE", "CHANGE_PROFILE_DATA", "CHECK_QUEST_6",
			"CHECK_SPECIFIED_EXPANSION_LEVEL", "CMP_DOWNLOAD_DATA", "COMMUNICATE", "CREATE_USER_DATA",
			"DAILYNOTE_WEB", "DELETE_NOTIFY_INFO_DATA", "DRAW_GACHA", "DRAW_GACHA_RESERVE", "END_SKINSHIP",
			"EXCHANGE_FROM_FURNITURE_CONFIRM", "EXCHANGE_FROM_FURNITURE_RESERVE", "EXCHANGE_FURNITURE_CONFIRM",
			"EXCHANGE_FURNITURE_RESERVE", "EXCHANGE_ITEM_SHOP_PRODUCT", "GET_ACTIVE_USER_LIST", "GET_BGM_LIST",
			"GET_BLACK_LIST", "GET_COMPOSITION_INFO", "GET_DL_DATA_INFO", "GET_DL_LIST", "GET_EVENT_LIST",
			"GET_FINITE_ITEM_LIST", "GET_FOOTPRINT_LIST", "GET_FRIEND_ENTRY_LIST", "GET_FRIEND_LIST",
			"GET_FRIEND_OF_FRIEND_LIST", "GET_FRIEND_PENDING_LIST", "GET_FURNITURE_LIST", "GET_GACHA_LIST",
			"GET_GACHA_LOG", "GET_IDOL_EVENT", "GET_IDOL_EVENT_ALL", "GET_IDOL_LIST", "GET_IDOL_NICKNAME",
			"GET_ITEM_SHOP_PRODUCT_LIST", "GET_JEWEL_SHOP_PRODUCT_LIST", "GET_LAYOUT", "GET_LAYOUT_SAVE_LOAD",
			"GET_NEW_RECIPE_LIST", "GET_NOTIFY_INFO_DATA", "GET_NOTIFY_INFO_LIST", "GET_NPC_PARAM",
			"GET_OTHERS_USER_DATA", "GET_POSSESSION_FINITE_ITEM_LIST", "GET_POSSESSION_FURNITURE_LIST",
			"GET_QUEST_LIST_6", "GET_QUEST_PROGRESS_6", "GET_RANKING_FOR_OUTING_LIST", "GET_RECOMMEND_ITEM",
			"GET_RECORD_LIST", "GET_SIMPLE_USER_DATA", "GET_STAGE_DATA", "GET_STAGE_QUEST_LIST", "GET_SYSTEM_DATA",
			"GET_SYSTEM_VERSION", "GET_TELOP_LIST", "GET_TEXTURE_TBL", "GET_USER_DATA", "GET_USER_PRESENT_LIST",
			"GET_WEB_IDOLTV", "GET_WEB_INVITE", "GET_WEB_LINK", "KIWI_CALLBACK", "NOTIFY_EAT_FOOD",
			"NOTIFY_RESTAURANT_EVENT", "NOTIFY_STAGE_QUEST_END", "NOTIFY_STAGE_QUEST_START", "OPEN_WEBVIEW",
			"PETITION_FRIEND_ENTRY", "PURCHASE_APP_STORE_CONFIRM", "PURCHASE_APP_STORE_RESERVE",
			"PURCHASE_GOOGLE_STORE_CONFIRM", "PURCHASE_GOOGLE_STORE_RESERVE", "PURCHASE_KIWI_STORE_CONFIRM",
			"PURCHASE_KIWI_STORE_RESERVE", "PURCHASE_SPECIFIED_EXPANSION_LEVEL", "PUT_LAYOUT",
			"PUT_LAYOUT_SAVE_LOAD", "READ_EVENT", "RECEIVE_USER_PRESENT",
		};

		// Sizes of the fixed-width strings of the AUTH reply (the client's IxtaVel/NCCONSTANTS.cs,
		// NET_TYPE in jalratra_comm_struct.cs: PLUS_PASS_LEN 12, FCODE_LEN 16, LOGIN_KEY_LEN 20).
		public const int PLUS_PASS_RECEPT_NSIZE = 12;
		public const int URL_F_CODE_SIZE = 16;
		public const int LOGIN_KEY_SIZE = 20;

		// NetCore.HTTP_ERROR values the stand-in answers with.
		public const uint OK = 0;
		public const uint ERROR_AUTH_LPP_ID = 0x2130;
		public const uint ERROR_NO_LOGINKEY = 0x1010;
		public const uint ERROR_STORE_ITUNES_ERROR = 0x208A;
		public const uint ERROR_STORE_KIWI_NO_RECEIPT_DATA = 0x208B;
		public const uint ERROR_STORE_GOOGLE_INVALID_RECEIPT = 0x208C;

		public static byte[] Answer(Program server, Request req)
		{
			string name = req.Path.TrimStart('/');
			Console.WriteLine("server: " + name);
			if (name == "entry.php") return Entry(server);
			if (name == "COMMUNICATE") return Communicate.Answer(server.State, req);
			if (name == "AUTH") return Auth(server.State, req);
			var user = server.State.ByKey(req.Bytes("loginkey"));
			if (user != null) user.RecoverHp();	// as Communicate.Answer does
			switch (name)
			{
				case "CERT_REGISTRY_CODE":
					return Communicate.CertRegistryCode(user, req);
				case "CHANGE_PROFILE_DATA":
					return Communicate.ChangeProfileData(user, req);
				case "CHANGE_PP_SECURITY_CODE":
					return Communicate.ChangeSecurityCode(user, req);
				case "GET_OTHERS_USER_DATA":
					return Communicate.OthersUserDataByCode(server.State, user, req);
				case "END_SKINSHIP":
					return Communicate.EndSkinship(user, req);
				case "GET_JEWEL_SHOP_PRODUCT_LIST":
					return user == null ? new Bin().U(ERROR_NO_LOGINKEY).ToArray() : JewelProducts();
				case "NOTIFY_EAT_FOOD":
					return user == null ? new Bin().U(ERROR_NO_LOGINKEY).ToArray() : EatFood(server.State, user, req);
				case "NOTIFY_RESTAURANT_EVENT":
					return user == null ? new Bin().U(ERROR_NO_LOGINKEY).ToArray() : RestaurantEvent(server.State, user, req);
				case "PURCHASE_GOOGLE_STORE_RESERVE":
				case "PURCHASE_APP_STORE_RESERVE":
				case "PURCHASE_KIWI_STORE_RESERVE":
					{
						if (user == null) return new Bin().U(ERROR_NO_LOGINKEY).ToArray();
						var b = new Bin().U(OK).Raw(server.State.NewTicket(), 20).Str(req.Str("sku_id") ?? "", 64);
						if (name == "PURCHASE_KIWI_STORE_RESERVE") b.Str("", 48).U(0);
						return b.ToArray();
					}
				// The stand-in store took no payment, so no receipt verifies. A confirm that carries
				// the client's own error code is its report of a purchase that failed: received.
				case "PURCHASE_GOOGLE_STORE_CONFIRM":
					if (req.UInt("error") != 0) return new Bin().U(OK).Str("", 48).ToArray();
					return new Bin().U(ERROR_STORE_GOOGLE_INVALID_RECEIPT).ToArray();
				case "PURCHASE_KIWI_STORE_CONFIRM":
					return new Bin().U(ERROR_STORE_KIWI_NO_RECEIPT_DATA).ToArray();
				case "PURCHASE_APP_STORE_CONFIRM":
					return new Bin().U(ERROR_STORE_ITUNES_ERROR).ToArray();
			}
			return null;
		}

		/// <summary>Jewel products: id and price (the store's price tier); no name or text.</summary>
		static readonly int[][] JewelProductList = {
			new[] { 1, 120 },
			new[] { 2, 480 },
		};

		/// <summary>ReqGetJewelShopProductList.cs: error, count, records (id, tex_id 0 for the
		/// default jewel icon, 48-byte name, 204-byte text, price, one byte of SHOP_ITEM_STATS 0).</summary>
		static byte[] JewelProducts()
		{
			var b = new Bin().U(OK).U((uint)JewelProductList.Length);
			foreach (var p in JewelProductList) b.I(p[0]).I(0).Str("", 48).Str("", 204).I(p[1]).Raw(new byte[1], 1);
			return b.ToArray();
		}

		// The version of the terms the game shows before ENTRY: the client keeps the one ENTRY
		// answers as agreed (UserData.SetAgreementVersion), and shows the terms again while it has none.
		public const uint TermsVersion = 1;

		/// <summary>ReqEntry.cs: error, record count, records (id, 128-byte URL), agreement_version,
		/// enable_invite, flags, openurl_version.</summary>
		static byte[] Entry(Program server)
		{
			var b = new Bin().U(OK).U((uint)UrlIds.Length - 1);
			for (int i = 1; i < UrlIds.Length; i++)
			{
				b.U((uint)i).Str(server.BaseUrl + UrlIds[i], 128);
			}
			return b.U(TermsVersion).U(0).U(0).U(0).ToArray();
		}

		/// <summary>ReqAuth.cs: error, plus_pass, fcode, login key, friend count (0), no reward id.
		/// mode 1 creates an account; 2 and 3 find it by plus pass and security code.</summary>
		static byte[] Auth(State state, Request req)
		{
			User user;
			if (req.UInt("mode") == 1)
			{
				user = state.CreateUser();
			}
			else
			{
				user = state.ByPlusPass(req.Str("lpp_id"), req.Str("pswd"));
				if (user == null) return new Bin().U(ERROR_AUTH_LPP_ID).ToArray();
			}
			return new Bin().U(OK)
				.Str(user.PlusPass, PLUS_PASS_RECEPT_NSIZE + 1)
				.Str(user.FCode, URL_F_CODE_SIZE + 1)
				.Raw(user.LoginKey, LOGIN_KEY_SIZE)
				.U(0)
				.ToArray();
		}

		/// <summary>ReqNotifyRestaurantEvent.cs: the action block is five big-endian ints (action,
		/// recipe, unit, nums, food: the serving table cooked onto), the food block 50 eaten then 50
		/// thrown-away counts by serving table. The reply is the error code, then action, cost (the
		/// client's new action point total), rich (the new money total: UserData.AssignData sets
		/// rich_now to it), fever, recipe id, its level and old level, player level and old level,
		/// bonus type and param, cook count, hp-up, friend-up, next revive, the servings left on the
		/// 50 serving tables (the login puts them on the map), the new-recipe count, recipe exp and
		/// next exp; the optional tail is left out. A cooking gives its recipe State.RecipeGainExp
		/// exp, an eaten serving the player as much.</summary>
		static byte[] RestaurantEvent(State state, User user, Request req)
		{
			var a = req.Bytes("action") ?? new byte[20];
			int action = BeInt(a, 0), recipe = BeInt(a, 4), nums = BeInt(a, 12), table = BeInt(a, 16);
			int levelOld = user.Level;
			int recipeLevel = 0, recipeLevelOld = 0;
			// 0 notify, 1 create (a cooking costs the recipe's cost once in action points, as the
			// recipe list shows it; the money stays), 2 bonus and 4
			// another bonus (a bonus guest costs State.BonusCost action points, the NPC_PARAMS bonus
			// cost), 3 login.
			if ((action == 2 || action == 4) && user.Hp >= State.BonusCost)
			{
				user.Hp -= State.BonusCost;
			}
			var cooked = action == 1 ? State.Recipe(recipe) : null;
			if (cooked != null && user.Hp < cooked.Cost) return new Bin().U(0x4001).ToArray();	// ERROR_COOK_SHORTAGE_COST
			// Eaten servings are paid for at their recipe's price, before a cooking puts another
			// recipe on their serving table; eaten and thrown away ones leave their serving table.
			var food = req.Bytes("food");
			for (int i = 0; food != null && i < State.ServingTables; i++)
			{
				int eaten = BeInt(food, i * 4), thrown = BeInt(food, (State.ServingTables + i) * 4);
				var r = State.Recipe(user.ServedRecipe[i]);
				if (eaten > 0 && r != null) user.Rich += r.Price * eaten;
				if (eaten > 0 && r != null) user.GainExp(State.RecipeGainExp * eaten);
				user.Servings[i] = Math.Max(0, user.Servings[i] - Math.Max(0, eaten) - Math.Max(0, thrown));
			}
			if (cooked != null)
			{
				user.Hp -= cooked.Cost;
				recipeLevelOld = user.RecipeLevel(recipe);
				user.GainRecipeExp(recipe, State.RecipeGainExp, Communicate.RecipeLevelCap);
				recipeLevel = user.RecipeLevel(recipe);
				if (table >= 1 && table <= State.ServingTables)
				{
					user.ServedRecipe[table - 1] = recipe;
					user.Servings[table - 1] += Math.Max(1, nums);
				}
			}
			// A level up gives the action points back to the maximum (TXT_DLG_RECOVER_POWER); at the
			// maximum the next request's RecoverHp starts their clock again.
			if (user.Level != levelOld) user.Hp = State.HpMax;
			var b = new Bin().U(OK).I(action).I(user.Hp).I((int)user.Rich).I(0).I(recipe).I(recipeLevel).I(recipeLevelOld)
				.I(user.Level).I(levelOld).I(0).I(0).I(0).I(0).I(0).I(0);
			for (int i = 0; i < State.ServingTables; i++) b.I(user.Servings[i]);
			return b.I(0).I(user.RecipeExp(recipe)).I(User.RecipeNextExp(user.RecipeLevel(recipe))).ToArray();
		}

		/// <summary>ReqNotifyEatFood: a visitor eats one serving of the recipe from the serving tables
		/// of the shop of uid; the shop's owner is paid its price and the visitor's action points
		/// come back in full. The reply is the error code, cost, revive (the visitor's action points
		/// after eating) and next revive.</summary>
		static byte[] EatFood(State state, User user, Request req)
		{
			var owner = state.ByUid(req.UInt("uid"));
			int recipe = (int)req.UInt("recipe");
			int table = owner == null ? -1 : Array.FindIndex(owner.ServedRecipe, (r) => r == recipe);
			if (owner == null || owner == user || table < 0 || owner.Servings[table] <= 0)
				return new Bin().U(0x1000).ToArray();	// ERROR_ILLEGAL_PARAM
			owner.Servings[table]--;
			owner.Rich += State.Recipe(recipe) == null ? 0 : State.Recipe(recipe).Price;
			user.Hp = State.HpMax;
			return new Bin().U(OK).I(0).I(user.Hp).I(0).ToArray();
		}

		static int BeInt(byte[] b, int at)
		{
			if (at + 4 > b.Length) return 0;
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}
	}

	/// <summary>Big-endian binary reply builder.</summary>
	public class Bin
	{
		readonly MemoryStream m_s = new MemoryStream();

		public Bin U(uint v) { return I((int)v); }

		public Bin I(int v)
		{
			m_s.WriteByte((byte)(v >> 24)); m_s.WriteByte((byte)(v >> 16));
			m_s.WriteByte((byte)(v >> 8)); m_s.WriteByte((byte)v);
			return this;
		}

		/// <summary>A NUL-padded UTF-8 field of exactly size bytes.</summary>
		public Bin Str(string s, int size)
		{
			return Raw(Encoding.UTF8.GetBytes(s), size);
		}

		public Bin Raw(byte[] b, int size)
		{
			var f = new byte[size];
			Array.Copy(b, f, Math.Min(b.Length, size));
			m_s.Write(f, 0, size);
			return this;
		}

		public byte[] ToArray() { return m_s.ToArray(); }
	}
}
