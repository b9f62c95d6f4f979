// Part of the stand-in for the game's server (see Program.cs): the player's own settings: the
// profile (CHANGE_PROFILE_DATA, batched or direct), the BGM list (GET_BGM_LIST) and the direct
// CERT_REGISTRY_CODE request (IxtaVel/ReqCertRegistryCode.cs), which gives a known registration
// code's BGM track once, and the direct CHANGE_PP_SECURITY_CODE request (ReqChangePPSecurityCode.cs).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxtaVelServer
{
	public static partial class Communicate
	{
		/// <summary>What the profile change sets beside the name (IxtaVel/ReqChangeProfileData.cs
		/// sends the same field names): the shop name and the four comments.</summary>
		class Profile
		{
			public readonly Dictionary<string, string> Fields = new Dictionary<string, string> {
				{ "shop_name", "" }, { "comment_a", "" }, { "comment_b", "" }, { "comment_c", "" }, { "comment_d", "" },
			};
		}

		static readonly ConditionalWeakTable<User, Profile> Profiles = new ConditionalWeakTable<User, Profile>();

		// Longest field in UTF-16 chars, as ReqChangeProfileData checks them: the name 32, the rest 64.
		const int NameMax = 32, FieldMax = 64;

		/// <summary>Each field sent is changed; one empty or too long changes nothing.</summary>
		static object ChangeProfile(Ctx c)
		{
			var profile = Profiles.GetOrCreateValue(c.User);
			var name = c.Str("user_name");
			if (name != null && (name.Length == 0 || name.Length > NameMax)) return c.Fail(ERROR_ILLEGAL_PARAM);
			var sent = profile.Fields.Keys.Where(k => c.Str(k) != null).ToList();
			if (sent.Any(k => c.Str(k).Length == 0 || c.Str(k).Length > FieldMax)) return c.Fail(ERROR_ILLEGAL_PARAM);
			if (name == null && sent.Count == 0) return c.Fail(ERROR_ILLEGAL_PARAM);
			if (name != null) c.User.Name = name;
			foreach (var k in sent) profile.Fields[k] = c.Str(k);
			return M();
		}

		/// <summary>The direct CHANGE_PROFILE_DATA (IxtaVel/ReqChangeProfileData.cs): its form fields by
		/// ChangeProfile's rules; the reply is the error code alone.</summary>
		public static byte[] ChangeProfileData(User user, Request req)
		{
			if (user == null) return new Bin().U(ERROR_NO_LOGINKEY).ToArray();
			var c = new Ctx { User = user, Params = req.Fields.ToDictionary(f => (object)f.Key, f => (object)f.Value) };
			ChangeProfile(c);
			return new Bin().U(c.Error).ToArray();
		}

		/// <summary>The profile fields of GET_USER_DATA.</summary>
		static void AddProfile(User u, Dictionary<object, object> d)
		{
			foreach (var kv in Profiles.GetOrCreateValue(u).Fields) d[kv.Key] = kv.Value;
		}

		/// <summary>BGM id -> the sound label the client plays it by (as the client's own
		/// "BGM_01" fallback), one group, no idol.</summary>
		static object BgmList(Ctx c)
		{
			return new[] { 1, 2, 3 }.Concat(Codes.GetOrCreateValue(c.User)).Select(id => (object)M("id", id, "label", "BGM_0" + id, "group_id", 1, "idol_id", 0)).ToArray();
		}

		// NetCore.HTTP_ERROR: registration codes used or unknown; friend and black list refusals (Friend).
		const uint ERROR_CERTIFICATE_REGISTERED_CODE = 0x3110, ERROR_CERTIFICATE_WRONG_CODE = 0x3115,
			ERROR_FRIEND_BLACK_USER = 0x2304, ERROR_FRIEND_ENTRY_USER = 0x2305,
			ERROR_BLACK_ONESELF = 0x2310, ERROR_BLACK_NO_PEER = 0x2311, ERROR_BLACK_REGISTERED_USER = 0x2313;

		/// <summary>The registration codes (the menu's three fields joined) and the BGM track each
		/// gives; the BGM ids a player has taken by code.</summary>
		static readonly Dictionary<string, int> RegistrationCodes = new Dictionary<string, int> { { "111122223333", 4 } };
		static readonly ConditionalWeakTable<User, List<int>> Codes = new ConditionalWeakTable<User, List<int>>();
		// NC_CERT_REGISTRY_CODE_NOTIFY_MESSAGE_VLEN * 2: the room of the reply's message.
		const int CodeMessageSize = 256;

		/// <summary>CERT_REGISTRY_CODE: a known code gives its track once; the message is the
		/// track's label. A code given before is refused as used, any other as unknown.</summary>
		public static byte[] CertRegistryCode(User user, Request req)
		{
			if (user == null) return new Bin().U(ERROR_NO_LOGINKEY).ToArray();
			var code = req.Str("code") ?? "";
			int bgm;
			if (!RegistrationCodes.TryGetValue(code, out bgm)) return new Bin().U(ERROR_CERTIFICATE_WRONG_CODE).ToArray();
			var taken = Codes.GetOrCreateValue(user);
			if (taken.Contains(bgm)) return new Bin().U(ERROR_CERTIFICATE_REGISTERED_CODE).ToArray();
			taken.Add(bgm);
			return new Bin().U(0).Str("BGM_0" + bgm, CodeMessageSize).ToArray();
		}

		// NetCore.HTTP_ERROR.ERROR_AUTH_UNUSABLE_PSWD: a security code other than four digits, or
		// all zeros as every account starts with (an empty input padded by ConvertSecurityCode).
		const uint ERROR_AUTH_UNUSABLE_PSWD = 0x2142;

		/// <summary>CHANGE_PP_SECURITY_CODE: the account's new security code (pswd, four digits as
		/// UserData.ConvertSecurityCode makes it), from then on the one carry-over asks for.</summary>
		public static byte[] ChangeSecurityCode(User user, Request req)
		{
			if (user == null) return new Bin().U(ERROR_NO_LOGINKEY).ToArray();
			var code = req.Str("pswd") ?? "";
			if (code.Length != 4 || !code.All(char.IsDigit) || code == "0000") return new Bin().U(ERROR_AUTH_UNUSABLE_PSWD).ToArray();
			user.SecurityCode = code;
			return new Bin().U(0).ToArray();
		}
	}
}
