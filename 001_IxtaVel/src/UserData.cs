/*
 * Holds the player's save data in static fields: values kept on the device, plus the server's user
 * record and a few values derived from it. Every accessor calls Prepare, so the first access
 * builds defaults through Initialize when nothing was loaded. Save writes each device value under
 * a PlayerPrefs key prefixed with "UserData.", encoding byte arrays as Base64 and collections as
 * delimited text. Load resets to defaults and then reads those keys back. Server data comes in
 * through SetDownloadUserData, SetSimpleUserData and AssignData, and theme cooking points keep an
 * actual value and a display value that move separately.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using IxtaVel;

/// <summary>
/// プレイヤーのセーブデータ (端末に保存する分とサーバから受け取った分) をまとめて持つ.
/// Save で PlayerPrefs に書き, Load で読み戻す.
/// </summary>
public static class UserData
{
	/// <summary>
	/// セキュリティコードの桁数
	/// </summary>
	public const int SECURITY_CODE_LEN = 4;

	/// <summary>
	/// アイドル親密度の貯め先
	/// </summary>
	public enum IDOL_SATISFACTION_POINT_TYPE
	{
		BEFORE_SEND = 0,	// 送信前の貯め
		SENDING,			// 送信中
		MAX,
	}

	/// <summary>
	/// 起動ボイスの再生記録 (種類ごと)
	/// </summary>
	public class WakeupVoiceCheckWithSettings
	{
		public uint checkTime;
		public Dictionary<int, byte> count = new Dictionary<int, byte>();

		public void ResetCount()
		{
			count.Clear();
		}
	}

	/// <summary>
	/// Prefix for every PlayerPrefs key written here, for example "UserData.exist".
	/// </summary>
	private const string KEY = "UserData.";
	private const uint DEFAULT_PURCHASE_LIMIT = 0;
	private const byte DEFAULT_MESSAGE_SPEED = 127;

	//---- 端末に保存する値 ----
	private static string s_plusPass;
	private static byte[] s_loginKey;
	private static string s_friendCode;
	private static string s_securityCode;
	private static bool s_editedSecurityCode;
	private static bool s_builtInPackageInstalled;
	private static bool s_creatingGameData;
	private static bool s_bgmOnOff;
	private static bool s_vibrate;
	private static byte s_messageSpeed;
	private static int s_pushNotificationFlags;
	private static int s_recipeSortType;
	private static int s_layoutSortType;
	private static int s_idolGoodsSortType;
	private static List<int> s_favoriteRecipes;
	private static int[] s_selectBGM;
	private static int s_downloadLevel;
	private static bool s_updateNotified;
	private static string s_downloadDataVersion;
	private static bool s_v2DLFirst;
	private static int s_downloadDataIndex;
	private static uint s_downloadedDataSize;
	private static byte[][] s_downloadingList;
	private static uint s_agreementVersion;
	private static uint s_loginViewUrlVersion;
	private static string s_registrationID;
	private static bool s_sentPartyTrackTokimekiChannelOpen;
	private static uint s_hpFullRecoverTime;
	private static Dictionary<int, WakeupVoiceCheckWithSettings> s_wakeupVoiceCheck;
	private static RestaurantLocalSaveData s_localSaveData;
	/// <summary>
	/// One dictionary per IDOL_SATISFACTION_POINT_TYPE, mapping an idol id to points not yet
	/// counted in the server score.
	/// </summary>
	private static Dictionary<int, int>[] s_idolSatisfactionWork;

	//---- サーバから受け取る値 ----
	private static IxtaVel.UserData s_user;
	/// <summary>
	/// Local clock time of the next AP recovery, built from the server's next_auto_recovery_sec.
	/// </summary>
	private static uint s_nextAutoRecoveryTime;
	private static uint s_purchaseLimit;
	/// <summary>
	/// Display copies of the theme cooking points; the keys of s_themeIdolPointDisp are idol ids
	/// starting at 1.
	/// </summary>
	private static uint s_themeEventPointDisp;
	private static Dictionary<int, int> s_themeIdolPointDisp;

	/// <summary>
	/// 全て初期値に戻す
	/// </summary>
	public static void Initialize()
	{
		// Resets every field, server ones included; Load calls this first, so keys missing from
		// PlayerPrefs keep these defaults.
		s_plusPass = string.Empty;
		s_loginKey = null;
		s_friendCode = string.Empty;
		s_securityCode = string.Empty;
		s_editedSecurityCode = false;
		s_builtInPackageInstalled = false;
		s_creatingGameData = false;
		s_bgmOnOff = true;
		s_vibrate = true;
		s_messageSpeed = DEFAULT_MESSAGE_SPEED;
		s_pushNotificationFlags = 0;
		s_recipeSortType = 0;
		s_layoutSortType = 0;
		s_idolGoodsSortType = 0;
		s_favoriteRecipes = new List<int>();
		s_selectBGM = new int[50];	// the player's playlist: up to 50 BGM ids, 0 ends it
		s_downloadLevel = 0;
		s_updateNotified = false;
		s_downloadDataVersion = string.Empty;
		s_v2DLFirst = true;
		s_downloadDataIndex = 0;
		s_downloadedDataSize = 0;
		s_downloadingList = new byte[0][];
		s_agreementVersion = 0;
		s_loginViewUrlVersion = 0;
		s_registrationID = string.Empty;
		s_sentPartyTrackTokimekiChannelOpen = false;
		s_hpFullRecoverTime = 0;
		s_wakeupVoiceCheck = new Dictionary<int, WakeupVoiceCheckWithSettings>();
		s_localSaveData = new RestaurantLocalSaveData();
		// Sized by MAX so that every bucket exists and Save and Load can loop by index.
		s_idolSatisfactionWork = new Dictionary<int, int>[(int)IDOL_SATISFACTION_POINT_TYPE.MAX];
		for (int i = 0; i < s_idolSatisfactionWork.Length; i++) {
			s_idolSatisfactionWork[i] = new Dictionary<int, int>();
		}

		s_user = new IxtaVel.UserData();
		s_user.user_name = string.Empty;
		s_user.shop_name = string.Empty;
		// 255 marks that there is no last idol; GetLastEventIdol turns it into 0.
		s_user.last_idol_id = 255;
		s_user.comment_a = string.Empty;
		s_user.comment_b = string.Empty;
		s_user.comment_c = string.Empty;
		s_user.comment_d = string.Empty;
		s_user.score = new Dictionary<ushort, uint>();
		s_user.tension = new Dictionary<ushort, uint>();
		s_user.m_SystemValidFlags = new SystemValidFlags();
		s_user.m_fDefaultCookSpeedRatio = 1.0f;
		s_user.m_fTransCookSpeedRatio = 1.0f;
		s_nextAutoRecoveryTime = 0;
		s_purchaseLimit = DEFAULT_PURCHASE_LIMIT;
		s_themeEventPointDisp = 0;
		s_themeIdolPointDisp = new Dictionary<int, int>();
	}

	/// <summary>
	/// A null s_user is the only sign that Initialize has not run.
	/// </summary>
	private static void Prepare()
	{
		if (s_user == null) {
			Initialize();
		}
	}

	//======================================== 保存 ========================================

	/// <summary>
	/// 端末にセーブデータがあるか
	/// </summary>
	public static bool IsExist()
	{
		// Only the "exist" key is checked, and Save writes it last.
		return PlayerPrefs.HasKey(KEY + "exist");
	}

	/// <summary>
	/// 端末に保存する
	/// </summary>
	public static void Save()
	{
		// Calls Prepare first, so a Save before any Load writes defaults instead of failing on
		// null fields.
		Prepare();
		SetString("plusPass", s_plusPass);
		// A null key is saved as an empty string, which Load turns back into null.
		SetString("loginKey", s_loginKey == null ? string.Empty : Convert.ToBase64String(s_loginKey));
		SetString("friendCode", s_friendCode);
		SetString("securityCode", s_securityCode);
		SetBool("editedSecurityCode", s_editedSecurityCode);
		SetBool("builtInPackageInstalled", s_builtInPackageInstalled);
		SetBool("creatingGameData", s_creatingGameData);
		SetBool("bgmOnOff", s_bgmOnOff);
		SetBool("vibrate", s_vibrate);
		PlayerPrefs.SetInt(KEY + "messageSpeed", s_messageSpeed);
		PlayerPrefs.SetInt(KEY + "pushNotificationFlags", s_pushNotificationFlags);
		PlayerPrefs.SetInt(KEY + "recipeSortType", s_recipeSortType);
		PlayerPrefs.SetInt(KEY + "layoutSortType", s_layoutSortType);
		PlayerPrefs.SetInt(KEY + "idolGoodsSortType", s_idolGoodsSortType);
		// Number lists are saved comma-joined, so [3, 7] becomes "3,7".
		SetString("favoriteRecipes", JoinInts(s_favoriteRecipes.ToArray()));
		SetString("selectBGM", JoinInts(s_selectBGM));
		PlayerPrefs.SetInt(KEY + "downloadLevel", s_downloadLevel);
		SetBool("updateNotified", s_updateNotified);
		SetString("downloadDataVersion", s_downloadDataVersion);
		SetBool("v2DLFirst", s_v2DLFirst);
		PlayerPrefs.SetInt(KEY + "downloadDataIndex", s_downloadDataIndex);
		SetUInt("downloadedDataSize", s_downloadedDataSize);
		// Each download entry is Base64-encoded and joined with commas. Base64 contains no commas,
		// so Load can split on them. A null entry is saved as an empty array.
		string[] list = new string[s_downloadingList.Length];
		for (int i = 0; i < list.Length; i++) {
			list[i] = Convert.ToBase64String(s_downloadingList[i] ?? new byte[0]);
		}
		SetString("downloadingList", string.Join(",", list));
		SetUInt("agreementVersion", s_agreementVersion);
		SetUInt("loginViewUrlVersion", s_loginViewUrlVersion);
		SetString("registrationID", s_registrationID);
		SetBool("sentPartyTrackTokimekiChannelOpen", s_sentPartyTrackTokimekiChannelOpen);
		SetUInt("hpFullRecoverTime", s_hpFullRecoverTime);
		// Example: type 3 checked at 1200 with the count 1=2 is saved as "3:1200:1=2;".
		StringBuilder voice = new StringBuilder();
		foreach (KeyValuePair<int, WakeupVoiceCheckWithSettings> pair in s_wakeupVoiceCheck) {
			voice.Append(pair.Key).Append(':').Append(pair.Value.checkTime);
			foreach (KeyValuePair<int, byte> c in pair.Value.count) {
				voice.Append(':').Append(c.Key).Append('=').Append(c.Value);
			}
			voice.Append(';');
		}
		SetString("wakeupVoiceCheck", voice.ToString());
		// The keys are idolSatisfactionWork0 and idolSatisfactionWork1, one per bucket.
		for (int i = 0; i < s_idolSatisfactionWork.Length; i++) {
			SetString("idolSatisfactionWork" + i, JoinMap(s_idolSatisfactionWork[i]));
		}
		// Of the server record, only uid, user name and shop name are stored on the device.
		SetUInt("uid", s_user.uid);
		SetString("userName", s_user.user_name);
		SetString("shopName", s_user.shop_name);
		byte[] local_save = null;
		// A failed serialization is logged and stored as empty so the rest of the save still goes
		// through; local data that is not initialized is also stored as empty.
		try {
			if (s_localSaveData != null && s_localSaveData.IsInitialized) {
				s_localSaveData.Serialize(out local_save);
			}
		} catch (Exception e) {
			DebugUtil.LogError("UserData.Save: local save data: " + e.Message);
			local_save = null;
		}
		SetString("localSaveData", local_save == null ? string.Empty : Convert.ToBase64String(local_save));
		SetBool("exist", true);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// 端末から読み込む. 壊れていたら false
	/// </summary>
	public static bool Load()
	{
		// Defaults come first, so when nothing was saved the result is a clean default state and
		// false is returned.
		Initialize();
		if (!IsExist()) {
			return false;
		}
		// Any parse error, such as non-numeric text or bad Base64, is logged and makes Load return
		// false. Fields read before the error keep their loaded values, and the rest keep their
		// defaults.
		try {
			s_plusPass = GetString("plusPass");
			string key = GetString("loginKey");
			s_loginKey = string.IsNullOrEmpty(key) ? null : Convert.FromBase64String(key);
			s_friendCode = GetString("friendCode");
			s_securityCode = GetString("securityCode");
			s_editedSecurityCode = GetBool("editedSecurityCode", false);
			s_builtInPackageInstalled = GetBool("builtInPackageInstalled", false);
			s_creatingGameData = GetBool("creatingGameData", false);
			s_bgmOnOff = GetBool("bgmOnOff", true);
			s_vibrate = GetBool("vibrate", true);
			s_messageSpeed = (byte)PlayerPrefs.GetInt(KEY + "messageSpeed", DEFAULT_MESSAGE_SPEED);
			s_pushNotificationFlags = PlayerPrefs.GetInt(KEY + "pushNotificationFlags", 0);
			s_recipeSortType = PlayerPrefs.GetInt(KEY + "recipeSortType", 0);
			s_layoutSortType = PlayerPrefs.GetInt(KEY + "layoutSortType", 0);
			s_idolGoodsSortType = PlayerPrefs.GetInt(KEY + "idolGoodsSortType", 0);
			s_favoriteRecipes = new List<int>(SplitInts(GetString("favoriteRecipes")));
			// The array takes the saved length instead of the size Initialize allocates.
			s_selectBGM = SplitInts(GetString("selectBGM"));
			s_downloadLevel = PlayerPrefs.GetInt(KEY + "downloadLevel", 0);
			s_updateNotified = GetBool("updateNotified", false);
			s_downloadDataVersion = GetString("downloadDataVersion");
			s_v2DLFirst = GetBool("v2DLFirst", true);
			s_downloadDataIndex = PlayerPrefs.GetInt(KEY + "downloadDataIndex", 0);
			s_downloadedDataSize = GetUInt("downloadedDataSize");
			string list = GetString("downloadingList");
			// An empty string means no entries, since splitting it would yield one empty item.
			string[] items = list.Length == 0 ? new string[0] : list.Split(',');
			s_downloadingList = new byte[items.Length][];
			for (int i = 0; i < items.Length; i++) {
				s_downloadingList[i] = Convert.FromBase64String(items[i]);
			}
			s_agreementVersion = GetUInt("agreementVersion");
			s_loginViewUrlVersion = GetUInt("loginViewUrlVersion");
			s_registrationID = GetString("registrationID");
			s_sentPartyTrackTokimekiChannelOpen = GetBool("sentPartyTrackTokimekiChannelOpen", false);
			s_hpFullRecoverTime = GetUInt("hpFullRecoverTime");
			// Empty pieces from the trailing ';' are dropped. In each entry, parts[0] is the type,
			// parts[1] is the check time, and the rest are key=count pairs.
			foreach (string entry in GetString("wakeupVoiceCheck").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
				string[] parts = entry.Split(':');
				WakeupVoiceCheckWithSettings check = new WakeupVoiceCheckWithSettings();
				check.checkTime = uint.Parse(parts[1]);
				for (int i = 2; i < parts.Length; i++) {
					string[] c = parts[i].Split('=');
					check.count[int.Parse(c[0])] = byte.Parse(c[1]);
				}
				s_wakeupVoiceCheck[int.Parse(parts[0])] = check;
			}
			for (int i = 0; i < s_idolSatisfactionWork.Length; i++) {
				s_idolSatisfactionWork[i] = SplitMap(GetString("idolSatisfactionWork" + i));
			}
			s_user.uid = GetUInt("uid");
			s_user.user_name = GetString("userName");
			s_user.shop_name = GetString("shopName");
			string local_save = GetString("localSaveData");
			// An empty string leaves the fresh RestaurantLocalSaveData from Initialize untouched.
			if (local_save.Length > 0) {
				s_localSaveData.Deserialize(Convert.FromBase64String(local_save));
			}
		} catch (Exception e) {
			DebugUtil.LogError("UserData.Load: " + e.Message);
			return false;
		}
		return true;
	}

	private static void SetString(string name, string value)
	{
		PlayerPrefs.SetString(KEY + name, value ?? string.Empty);
	}

	private static string GetString(string name)
	{
		return PlayerPrefs.GetString(KEY + name, string.Empty);
	}

	private static void SetBool(string name, bool value)
	{
		PlayerPrefs.SetInt(KEY + name, value ? 1 : 0);
	}

	private static bool GetBool(string name, bool def)
	{
		// Stored as 1 or 0; a missing key gives def.
		return PlayerPrefs.GetInt(KEY + name, def ? 1 : 0) != 0;
	}

	/// <summary>
	/// Stored as text because PlayerPrefs ints are signed; a missing or empty value reads back as
	/// 0.
	/// </summary>
	private static void SetUInt(string name, uint value)
	{
		PlayerPrefs.SetString(KEY + name, value.ToString());
	}

	private static uint GetUInt(string name)
	{
		string s = GetString(name);
		return s.Length == 0 ? 0 : uint.Parse(s);
	}

	private static string JoinInts(int[] values)
	{
		string[] s = new string[values.Length];
		for (int i = 0; i < values.Length; i++) {
			s[i] = values[i].ToString();
		}
		return string.Join(",", s);
	}

	/// <summary>
	/// Empty text gives an empty array, and "3,7" gives [3, 7].
	/// </summary>
	private static int[] SplitInts(string s)
	{
		if (s.Length == 0) {
			return new int[0];
		}
		string[] parts = s.Split(',');
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++) {
			values[i] = int.Parse(parts[i]);
		}
		return values;
	}

	/// <summary>
	/// Example: {1: 5, 2: 8} becomes "1=5,2=8", in the dictionary's enumeration order.
	/// </summary>
	private static string JoinMap(Dictionary<int, int> map)
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<int, int> pair in map) {
			if (sb.Length > 0) {
				sb.Append(',');
			}
			sb.Append(pair.Key).Append('=').Append(pair.Value);
		}
		return sb.ToString();
	}

	private static Dictionary<int, int> SplitMap(string s)
	{
		Dictionary<int, int> map = new Dictionary<int, int>();
		// Empty text gives an empty map; a repeated key keeps its last value.
		foreach (string item in s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
			string[] kv = item.Split('=');
			map[int.Parse(kv[0])] = int.Parse(kv[1]);
		}
		return map;
	}

	//======================================== 認証 ========================================

	public static string GetPlusPass() { Prepare(); return s_plusPass; }
	public static void SetPlusPass(string pass) { Prepare(); s_plusPass = pass ?? string.Empty; }

	public static void SetLoginKey(byte[] key) { Prepare(); s_loginKey = key; }

	/// <summary>
	/// ログインキー (ASCII) を文字列で返す
	/// </summary>
	public static string GetLoginKeyString()
	{
		Prepare();
		if (s_loginKey == null) {
			return string.Empty;
		}
		// Decodes the bytes as ASCII and trims trailing NUL characters.
		return Encoding.ASCII.GetString(s_loginKey).TrimEnd('\0');
	}

	public static void SetFriendCode(string code) { Prepare(); s_friendCode = code ?? string.Empty; }
	public static string GetFriendCodeForDisplay() { Prepare(); return s_friendCode; }

	public static string GetSecurityCode() { Prepare(); return s_securityCode; }
	public static void SetSecurityCode(string code) { Prepare(); s_securityCode = code ?? string.Empty; }

	/// <summary>
	/// 入力されたセキュリティコードを保存する形 (SECURITY_CODE_LEN 桁, 左を 0 で埋める) にする
	/// </summary>
	public static string ConvertSecurityCode(string code)
	{
		// The code is trimmed, only its last four characters are kept, and it is padded on the
		// left: "12345" becomes "2345", "7" becomes "0007", and null or blank becomes "0000".
		string s = (code ?? string.Empty).Trim();
		if (s.Length > SECURITY_CODE_LEN) {
			s = s.Substring(s.Length - SECURITY_CODE_LEN);
		}
		return s.PadLeft(SECURITY_CODE_LEN, '0');
	}

	public static void EditedSecurityCode() { Prepare(); s_editedSecurityCode = true; }
	public static bool IsEditedSecurityCode() { Prepare(); return s_editedSecurityCode; }

	public static void BeginCreatingGameData() { Prepare(); s_creatingGameData = true; }
	public static void ClearCreatingGameData() { Prepare(); s_creatingGameData = false; }
	public static bool IsCreatingGameData() { Prepare(); return s_creatingGameData; }

	public static void BuiltInPackageInstalled() { Prepare(); s_builtInPackageInstalled = true; }
	public static bool IsBuiltInPackageInstalled() { Prepare(); return s_builtInPackageInstalled; }

	/// <summary>
	/// Any non-zero agreement version counts as agreed.
	/// </summary>
	public static bool IsAgreeToTerm() { Prepare(); return s_agreementVersion != 0; }
	public static void SetAgreementVersion(uint version) { Prepare(); s_agreementVersion = version; }

	public static uint GetLoginViewUrlVersion() { Prepare(); return s_loginViewUrlVersion; }
	public static void SetLoginViewUrlVersion(uint version) { Prepare(); s_loginViewUrlVersion = version; }

	public static string GetRegistrationID() { Prepare(); return s_registrationID; }
	public static void SetRegistrationID(string id) { Prepare(); s_registrationID = id ?? string.Empty; }

	public static bool GetSentPartyTrackTokimekiChannelOpen() { Prepare(); return s_sentPartyTrackTokimekiChannelOpen; }
	public static void SetSentPartyTrackTokimekiChannelOpen(bool sent) { Prepare(); s_sentPartyTrackTokimekiChannelOpen = sent; }

	//======================================== オプション ========================================

	public static bool GetBGMOnOff() { Prepare(); return s_bgmOnOff; }
	public static void SetBGMOnOff(bool on) { Prepare(); s_bgmOnOff = on; }

	public static bool GetVibrate() { Prepare(); return s_vibrate; }
	public static void SetVibrate(bool on) { Prepare(); s_vibrate = on; }

	public static byte GetMessageSpeed() { Prepare(); return s_messageSpeed; }
	public static void SetMessageSpeed(byte speed) { Prepare(); s_messageSpeed = speed; }

	public static int GetPushNotificationFlags() { Prepare(); return s_pushNotificationFlags; }
	public static void SetPushNotificationFlags(int flags) { Prepare(); s_pushNotificationFlags = flags; }

	public static int GetRecipeSortType() { Prepare(); return s_recipeSortType; }
	public static void SetRecipeSortType(int type) { Prepare(); s_recipeSortType = type; }

	public static int GetLayoutSortType() { Prepare(); return s_layoutSortType; }
	public static void SetLayoutSortType(int type) { Prepare(); s_layoutSortType = type; }

	public static int GetIdolGoodsSortType() { Prepare(); return s_idolGoodsSortType; }
	public static void SetIdolGoodsSortType(int type) { Prepare(); s_idolGoodsSortType = type; }

	/// <summary>
	/// Returns the live list; a caller's changes are written by the next Save.
	/// </summary>
	public static List<int> GetFavoriteRecipes() { Prepare(); return s_favoriteRecipes; }

	/// <summary>
	/// Duplicates are ignored, so each recipe appears only once.
	/// </summary>
	public static void AddFavoriteRecipe(int recipe_id)
	{
		Prepare();
		if (!s_favoriteRecipes.Contains(recipe_id)) {
			s_favoriteRecipes.Add(recipe_id);
		}
	}

	public static void RemoveFavoriteRecipe(int recipe_id) { Prepare(); s_favoriteRecipes.Remove(recipe_id); }

	public static int[] GetSelectBGM() { Prepare(); return s_selectBGM; }
	public static void SetSelectBGM(int[] ids) { Prepare(); s_selectBGM = ids; }

	/// <summary>
	/// For an unknown type, creates and stores an empty record, so the caller can edit the returned
	/// object in place.
	/// </summary>
	public static WakeupVoiceCheckWithSettings GetWakeupVoiceCheckWithSettings(int type)
	{
		Prepare();
		WakeupVoiceCheckWithSettings check;
		if (!s_wakeupVoiceCheck.TryGetValue(type, out check)) {
			check = new WakeupVoiceCheckWithSettings();
			s_wakeupVoiceCheck[type] = check;
		}
		return check;
	}

	public static void SetWakeupVoiceCheckWithSettings(WakeupVoiceCheckWithSettings check, int type)
	{
		Prepare();
		s_wakeupVoiceCheck[type] = check;
	}

	public static RestaurantLocalSaveData GetRestaurantLocalSaveData() { Prepare(); return s_localSaveData; }

	//======================================== ダウンロード ========================================

	public static int GetDownloadLevel() { Prepare(); return s_downloadLevel; }

	/// <summary>
	/// A change of level clears the notified flag, so the update notice is due again for any level
	/// above LEVEL_NON; setting the same level keeps the flag.
	/// </summary>
	public static void SetDownloadLevel(int level)
	{
		Prepare();
		if (s_downloadLevel != level) {
			s_updateNotified = false;
		}
		s_downloadLevel = level;
	}

	/// <summary>
	/// 更新のお知らせがまだ済んでいないなら, ユーザデータを取り直して DL レベルを確かめる
	/// </summary>
	public static bool NeedToDownloadUserData() { Prepare(); return !s_updateNotified; }

	/// <summary>
	/// True only while the level is above LEVEL_NON and DoneUpdateNotification has not been called
	/// since the level last changed.
	/// </summary>
	public static bool NeedToNotifyForUpdateNotification()
	{
		Prepare();
		return s_downloadLevel > (int)TBL_DL_LEVEL.LEVEL_NON && !s_updateNotified;
	}

	public static void DoneUpdateNotification() { Prepare(); s_updateNotified = true; }

	public static string GetDownloadDataVersion() { Prepare(); return s_downloadDataVersion; }
	public static void SetDownloadDataVersion(string version) { Prepare(); s_downloadDataVersion = version ?? string.Empty; }

	public static bool GetV2DLFirst() { Prepare(); return s_v2DLFirst; }
	public static void SetV2DLFirst(bool first) { Prepare(); s_v2DLFirst = first; }

	public static int GetDownloadDataIndex() { Prepare(); return s_downloadDataIndex; }
	public static void SetDownloadDataIndex(int index) { Prepare(); s_downloadDataIndex = index; }

	public static uint GetDownloadedDataSize() { Prepare(); return s_downloadedDataSize; }
	public static void SetDownloadedDataSize(uint size) { Prepare(); s_downloadedDataSize = size; }

	public static byte[][] GetDownloadingList() { Prepare(); return s_downloadingList; }
	/// <summary>
	/// Null becomes an empty list, so Save can always iterate it.
	/// </summary>
	public static void SetDownloadingList(byte[][] list) { Prepare(); s_downloadingList = list ?? new byte[0][]; }
	public static void ClearDownloadingList() { Prepare(); s_downloadingList = new byte[0][]; }

	//======================================== サーバのユーザデータ ========================================

	/// <summary>
	/// 端末移行などでサーバから受け取ったユーザデータを丸ごと使う
	/// </summary>
	public static void SetDownloadUserData(IxtaVel.UserData ud)
	{
		Prepare();
		if (ud == null) {
			return;
		}
		// The given object itself becomes the record, and its missing collections are filled so
		// the getters can use them without null checks.
		s_user = ud;
		if (s_user.score == null) {
			s_user.score = new Dictionary<ushort, uint>();
		}
		if (s_user.tension == null) {
			s_user.tension = new Dictionary<ushort, uint>();
		}
		if (s_user.m_SystemValidFlags == null) {
			s_user.m_SystemValidFlags = new SystemValidFlags();
		}
		// The server sends seconds until the next recovery; adding them to the local clock gives
		// the absolute time CheckAutoRecovery compares against.
		s_nextAutoRecoveryTime = TimeUtil.GetNowTime() + ud.next_auto_recovery_sec;
		s_pushNotificationFlags = ud.m_nPushNotificationFlags;	// サーバーが覚えているプッシュ通知の設定
		// Goes through SetDownloadLevel so a changed level brings the update notice back, then
		// resets the theme cooking display values to the new actual values.
		SetDownloadLevel(ud.dl_level);
		SyncThemeCookingDisp();
	}

	/// <summary>
	/// 簡易ユーザデータを反映する (お金も含む)
	/// </summary>
	public static void SetSimpleUserData(SimpleUserData res)
	{
		// Sets everything except money first; the rich and jewel counts then overwrite the local
		// ones.
		UpdateUserDataWithoutAccountingForMoney(res);
		s_user.rich_now = res.rich_now;
		s_user.jewel_now = res.jewel_now;
		s_user.jewel_free_now = res.jewel_free_now;
	}

	/// <summary>
	/// 簡易ユーザデータのうちお金 (リッチ・ジュエル) 以外を反映する
	/// </summary>
	public static void UpdateUserDataWithoutAccountingForMoney(SimpleUserData res)
	{
		Prepare();
		if (res == null) {
			return;
		}
		s_user.uid = res.uid;
		s_user.level = res.level;
		s_user.exp = res.exp;
		s_user.next_level_exp = res.next_level_exp;
		s_user.hp_max = res.hp_max;
		s_user.hp_now = res.hp_now;
		s_user.real_birthday = res.real_birthday;
		s_user.money_be_purchased = res.money_be_purchased;
		s_user.wallet_type = res.wallet_type;
		s_user.friend_now = res.friend_now;
		s_user.friend_max = res.friend_max;
		s_user.expansion_level = res.expansion_level;
		s_user.fever_count = res.fever_count;
		s_user.employee_idol_id = res.employee_idol_id;
		s_user.employee_timer = res.employee_timer;
		s_user.hp_auto_recovery_point = res.hp_auto_recovery_point;
		s_user.next_auto_recovery_sec = res.next_auto_recovery_sec;
		s_user.auto_recovery_interval_sec = res.auto_recovery_interval_sec;
		s_user.last_eat_count = res.last_eat_count;
		s_user.voltage_rank = res.voltage_rank;
		s_user.voltage_point = res.voltage_point;
		s_user.favorite_recipe_id = res.favorite_recipe_id;
		s_user.total_recipe_num = res.total_recipe_num;
		s_user.chara_hair_id = res.chara_hair_id;
		s_user.chara_head_id = res.chara_head_id;
		s_user.chara_body_id = res.chara_body_id;
		s_user.trans_hair_id = res.trans_hair_id;
		s_user.trans_head_id = res.trans_head_id;
		s_user.trans_body_id = res.trans_body_id;
		s_user.trans_timer = res.trans_timer;
		s_user.dl_level = res.dl_level;
		// Score, tension and theme cooking data are replaced only when they are sent; null keeps
		// the previous values.
		if (res.score != null) {
			s_user.score = res.score;
		}
		if (res.tension != null) {
			s_user.tension = res.tension;
		}
		s_user.m_isEntryThemeCooking = res.m_isEntryThemeCooking;
		s_user.m_isBonusTimeOnThemeCooking = res.m_isBonusTimeOnThemeCooking;
		if (res.m_themeCookingUserData != null) {
			s_user.m_themeCookingUserData = res.m_themeCookingUserData;
		}
		s_nextAutoRecoveryTime = TimeUtil.GetNowTime() + res.next_auto_recovery_sec;
		SetDownloadLevel(res.dl_level);
		// Display values are reset to the actual ones here, so amounts added only through Commit
		// are dropped.
		SyncThemeCookingDisp();
	}

	/// <summary>
	/// レストランイベント通知の結果を反映する
	/// </summary>
	public static void AssignData(ResNotifyRestaurantEvent res)
	{
		Prepare();
		if (res == null) {
			return;
		}
		// Negative amounts from the server become 0 before the unsigned cast.
		s_user.rich_now = (uint)Math.Max(0, res.rich);
		s_user.fever_count = (uint)Math.Max(0, res.fever);
		s_user.level = (ushort)res.player_level;
		SetThemeCookingEventPoint(res.event_point);
		if (res.idol_points != null) {
			for (int i = 0; i < res.idol_points.Length; i++) {
				// Array index i is idol id i + 1. SetThemeCookingIdolPoint writes both the actual
				// and the display value and ignores ids outside the array.
				SetThemeCookingIdolPoint(i + 1, res.idol_points[i]);
			}
		}
	}

	public static uint GetUserID() { Prepare(); return s_user.uid; }
	public static string GetUserName() { Prepare(); return s_user.user_name; }
	public static string GetShopName() { Prepare(); return s_user.shop_name; }
	public static void SetUserName(string name) { Prepare(); s_user.user_name = name; }
	public static void SetShopName(string name) { Prepare(); s_user.shop_name = name; }
	public static int GetBirthMonth() { Prepare(); return s_user.birthday_month; }
	public static int GetBirthDay() { Prepare(); return s_user.birthday_day; }

	public static ushort GetLevel() { Prepare(); return s_user.level; }
	public static void SetLevel(ushort level) { Prepare(); s_user.level = level; }
	public static uint GetExp() { Prepare(); return s_user.exp; }
	public static void SetExp(uint exp) { Prepare(); s_user.exp = exp; }
	public static uint GetNextLevelExp() { Prepare(); return s_user.next_level_exp; }
	public static void SetNextLevelExp(uint exp) { Prepare(); s_user.next_level_exp = exp; }

	public static int GetAP() { Prepare(); return s_user.hp_now; }
	public static void SetAP(ushort ap) { Prepare(); s_user.hp_now = ap; }
	public static int GetMaxAP() { Prepare(); return s_user.hp_max; }
	public static void SetMaxAP(ushort ap) { Prepare(); s_user.hp_max = ap; }

	public static uint GetHpAutoRecoveryPoint() { Prepare(); return s_user.hp_auto_recovery_point; }
	public static uint GetAutoRecoveryIntervalSec() { Prepare(); return s_user.auto_recovery_interval_sec; }
	public static uint GetNextAutoRecoveryTime() { Prepare(); return s_nextAutoRecoveryTime; }

	public static uint GetHPFullRecoverTime() { Prepare(); return s_hpFullRecoverTime; }
	public static void SetHPFullRecoverTime(uint time) { Prepare(); s_hpFullRecoverTime = time; }

	/// <summary>
	/// 自然回復時刻を過ぎていたら, 過ぎた回数分 AP を回復する (最大値まで)
	/// </summary>
	public static void CheckAutoRecovery()
	{
		Prepare();
		uint interval = s_user.auto_recovery_interval_sec;
		uint point = s_user.hp_auto_recovery_point;
		// Zero interval or zero points means no recovery, and this also keeps the division below
		// from dividing by zero.
		if (interval == 0 || point == 0) {
			return;
		}
		uint now = TimeUtil.GetNowTime();
		if (s_user.hp_now >= s_user.hp_max) {
			// 最大値の間は止まっている: 次の回復は最大値を下回った時から 1 間隔後 (サーバーも同じに数える)
			s_nextAutoRecoveryTime = now + interval;
			return;
		}
		if (now < s_nextAutoRecoveryTime) {
			return;
		}
		// Counts every interval passed, including the one that was due. Example: next at 1000,
		// interval 300, 1 AP each, now 1650: turns = 650 / 300 + 1 = 3. AP rises by 3, capped at
		// hp_max, and the next time becomes 1900.
		uint turns = (now - s_nextAutoRecoveryTime) / interval + 1;
		uint ap = s_user.hp_now + turns * point;
		s_user.hp_now = (ushort)Math.Min(ap, (uint)s_user.hp_max);
		s_nextAutoRecoveryTime += turns * interval;
	}

	public static uint GetRich() { Prepare(); return s_user.rich_now; }
	public static void SetRich(uint rich) { Prepare(); s_user.rich_now = rich; }
	public static void AddRich(uint rich) { Prepare(); s_user.rich_now += rich; }

	/// <summary>
	/// ジュエル. kind 0: 所持数, 1: 有償分 (所持数 - 無償分), 2: 無償分
	/// </summary>
	public static uint GetJewel(int kind)
	{
		Prepare();
		switch (kind) {
		case 1:
			// Paid jewels are the total minus the free ones, never below 0; 100 total with 30 free
			// gives 70.
			return s_user.jewel_now > s_user.jewel_free_now ? s_user.jewel_now - s_user.jewel_free_now : 0;
		case 2:
			return s_user.jewel_free_now;
		default:
			return s_user.jewel_now;
		}
	}

	public static void SetJewel(uint jewel, int kind)
	{
		Prepare();
		// Kind 2 sets only the free count; any other kind sets the total.
		if (kind == 2) {
			s_user.jewel_free_now = jewel;
		} else {
			s_user.jewel_now = jewel;
		}
	}

	/// <summary>
	/// 無償分 (kind 2) を足すと所持数も増える
	/// </summary>
	public static void AddJewel(uint jewel, int kind)
	{
		Prepare();
		s_user.jewel_now += jewel;
		if (kind == 2) {
			s_user.jewel_free_now += jewel;
		}
	}

	public static OTHER_WALLET_TYPE GetWalletType() { Prepare(); return (OTHER_WALLET_TYPE)s_user.wallet_type; }
	public static uint GetPurchaseLimit() { Prepare(); return s_purchaseLimit; }

	public static ushort GetExpansionLevel() { Prepare(); return s_user.expansion_level; }
	public static uint GetFeverCount() { Prepare(); return s_user.fever_count; }

	public static int GetEmployeeIdolID() { Prepare(); return s_user.employee_idol_id; }
	/// <summary>
	/// The id is stored as a byte, so only values 0 to 255 are kept.
	/// </summary>
	public static void SetEmployeeIdolID(int id) { Prepare(); s_user.employee_idol_id = (byte)id; }
	public static uint GetEmployeeTimer() { Prepare(); return s_user.employee_timer; }

	public static byte GetLastIdolID() { Prepare(); return s_user.last_idol_id; }

	/// <summary>
	/// 最後に一緒にいたアイドル (いなければ 0)
	/// </summary>
	public static int GetLastEventIdol()
	{
		Prepare();
		// 255 is the marker from Initialize for no idol.
		return s_user.last_idol_id == 255 ? 0 : s_user.last_idol_id;
	}

	public static int GetLastEventIdolFriendship()
	{
		int idol = GetLastEventIdol();
		// Without a last idol the friendship is 0; otherwise it is that idol's tension.
		return idol == 0 ? 0 : (int)GetIdolTension(idol);
	}

	public static int GetIdolComeAsBossRate() { Prepare(); return s_user.m_nIdolComeAsBossRate; }

	public static string GetHelloComment() { Prepare(); return s_user.comment_a; }
	public static string GetEatComment() { Prepare(); return s_user.comment_b; }
	public static string GetWelcomeComment() { Prepare(); return s_user.comment_c; }
	public static string GetGoodbyeComment() { Prepare(); return s_user.comment_d; }
	public static void SetHelloComment(string comment) { Prepare(); s_user.comment_a = comment; }
	public static void SetEatComment(string comment) { Prepare(); s_user.comment_b = comment; }
	public static void SetWelcomeComment(string comment) { Prepare(); s_user.comment_c = comment; }
	public static void SetGoodbyeComment(string comment) { Prepare(); s_user.comment_d = comment; }

	/// <summary>
	/// Face maps to the head id, and every part other than Hair and Face returns the body id.
	/// </summary>
	public static ushort GetPartsID(CharacterFactory.Parts parts)
	{
		Prepare();
		switch (parts) {
		case CharacterFactory.Parts.Hair: return s_user.chara_hair_id;
		case CharacterFactory.Parts.Face: return s_user.chara_head_id;
		default: return s_user.chara_body_id;
		}
	}

	/// <summary>
	/// Uses the same mapping as GetPartsID, for the transformed look.
	/// </summary>
	public static ushort GetTransPartsID(CharacterFactory.Parts parts)
	{
		Prepare();
		switch (parts) {
		case CharacterFactory.Parts.Hair: return s_user.trans_hair_id;
		case CharacterFactory.Parts.Face: return s_user.trans_head_id;
		default: return s_user.trans_body_id;
		}
	}

	public static uint GetTransTimer() { Prepare(); return s_user.trans_timer; }
	public static float GetDefaultCookSpeedRatio() { Prepare(); return s_user.m_fDefaultCookSpeedRatio; }
	public static float GetTransCookSpeedRatio() { Prepare(); return s_user.m_fTransCookSpeedRatio; }

	public static SystemValidFlags GetSystemValidFlags() { Prepare(); return s_user.m_SystemValidFlags; }

	//======================================== アイドル ========================================

	public static uint GetIdolTension(int idol_id)
	{
		Prepare();
		uint tension;
		// An idol with no entry has 0 tension; the id is cast to ushort to form the key.
		return s_user.tension.TryGetValue((ushort)idol_id, out tension) ? tension : 0;
	}

	public static void AddIdolTension(int idol_id, uint add)
	{
		Prepare();
		// Creates the entry when it is missing.
		s_user.tension[(ushort)idol_id] = GetIdolTension(idol_id) + add;
	}

	/// <summary>
	/// 全アイドルの親密度を下げる (0 未満にはしない)
	/// </summary>
	public static void DecayIdolTension(uint decay)
	{
		Prepare();
		// The keys are copied first so the loop can write values without changing the collection
		// it enumerates. Example: a tension of 30 with a decay of 50 becomes 0.
		List<ushort> keys = new List<ushort>(s_user.tension.Keys);
		foreach (ushort key in keys) {
			uint now = s_user.tension[key];
			s_user.tension[key] = now > decay ? now - decay : 0;
		}
	}

	public static void AddIdolSatisfactionPointWork(IDOL_SATISFACTION_POINT_TYPE type, int idol_id, int point)
	{
		Prepare();
		Dictionary<int, int> work = s_idolSatisfactionWork[(int)type];
		int now;
		// A missing idol starts at 0, because TryGetValue leaves now at 0.
		work.TryGetValue(idol_id, out now);
		work[idol_id] = now + point;
	}

	public static void ClearIdolStatisfactionPointWork(IDOL_SATISFACTION_POINT_TYPE type)
	{
		Prepare();
		s_idolSatisfactionWork[(int)type].Clear();
	}

	/// <summary>
	/// 送信前の貯めを送信中へ足し込み, 送信前を空にする
	/// </summary>
	public static void MoveIdolSatisfactionPointWorkToSendingFromBeforeSend()
	{
		Prepare();
		// Loops over BEFORE_SEND while adding to SENDING, a separate dictionary, so the loop stays
		// valid; amounts for the same idol add up.
		foreach (KeyValuePair<int, int> pair in s_idolSatisfactionWork[(int)IDOL_SATISFACTION_POINT_TYPE.BEFORE_SEND]) {
			AddIdolSatisfactionPointWork(IDOL_SATISFACTION_POINT_TYPE.SENDING, pair.Key, pair.Value);
		}
		ClearIdolStatisfactionPointWork(IDOL_SATISFACTION_POINT_TYPE.BEFORE_SEND);
	}

	/// <summary>
	/// 表示用の親密度: サーバの値に, まだ送っていない貯めを足したもの
	/// </summary>
	public static int GetIdolSatisfactionPointForDisplay(int idol_id)
	{
		Prepare();
		uint score;
		// Example: a server score of 100, with 5 waiting before send and 3 being sent, gives 108.
		int point = s_user.score.TryGetValue((ushort)idol_id, out score) ? (int)score : 0;
		foreach (Dictionary<int, int> work in s_idolSatisfactionWork) {
			int add;
			if (work.TryGetValue(idol_id, out add)) {
				point += add;
			}
		}
		return point;
	}

	//======================================== テーマ調理 ========================================
	// Add は実際の値 (サーバへ送る値) に, Commit は表示用の値に足す.

	public static bool IsEntryThemeCooking() { Prepare(); return s_user.m_isEntryThemeCooking; }
	public static bool IsBonusTimeOnThemeCooking() { Prepare(); return s_user.m_isBonusTimeOnThemeCooking; }
	public static void SetIsBonusTimeOnThemeCooking(bool bonus) { Prepare(); s_user.m_isBonusTimeOnThemeCooking = bonus; }

	private static ThemeCooking.ThemeCookingUserData ThemeCookingData
	{
		// Creates the record and the idol point array when missing, so every theme cooking
		// accessor can use them directly.
		get {
			Prepare();
			if (s_user.m_themeCookingUserData == null) {
				s_user.m_themeCookingUserData = new ThemeCooking.ThemeCookingUserData();
			}
			if (s_user.m_themeCookingUserData.m_arusIdolPoints == null) {
				s_user.m_themeCookingUserData.m_arusIdolPoints = new ushort[ResNotifyRestaurantEvent.NUM_IDOL];
			}
			return s_user.m_themeCookingUserData;
		}
	}

	/// <summary>
	/// Copies the actual values into the display ones, sending array index i to idol id i + 1.
	/// </summary>
	private static void SyncThemeCookingDisp()
	{
		s_themeEventPointDisp = ThemeCookingData.m_uEventPoint;
		s_themeIdolPointDisp.Clear();
		for (int i = 0; i < ThemeCookingData.m_arusIdolPoints.Length; i++) {
			s_themeIdolPointDisp[i + 1] = ThemeCookingData.m_arusIdolPoints[i];
		}
	}

	public static uint GetThemeCookingEventPoint() { return ThemeCookingData.m_uEventPoint; }

	public static void SetThemeCookingEventPoint(uint point)
	{
		ThemeCookingData.m_uEventPoint = point;
		// Both values are overwritten, so any display-only amount added through Commit is lost.
		s_themeEventPointDisp = point;
	}

	public static void AddThemeCookingEventPoint(uint point) { ThemeCookingData.m_uEventPoint += point; }
	public static void CommitThemeCookingEventPoint(uint point) { Prepare(); s_themeEventPointDisp += point; }
	public static uint GetThemeCookingEventPointForDisp() { Prepare(); return s_themeEventPointDisp; }

	/// <summary>
	/// idol_id は 1 から
	/// </summary>
	public static ushort GetThemeCookingIdolPoint(int idol_id)
	{
		ushort[] points = ThemeCookingData.m_arusIdolPoints;
		// Ids outside 1 to the array length read as 0.
		return (idol_id >= 1 && idol_id <= points.Length) ? points[idol_id - 1] : (ushort)0;
	}

	public static void SetThemeCookingIdolPoint(int idol_id, ushort point)
	{
		ushort[] points = ThemeCookingData.m_arusIdolPoints;
		if (idol_id >= 1 && idol_id <= points.Length) {
			// Out-of-range ids change nothing.
			points[idol_id - 1] = point;
			s_themeIdolPointDisp[idol_id] = point;
		}
	}

	public static void AddThemeCookingIdolPoint(int idol_id, ushort point)
	{
		// Adds in int and caps the result at 65535, so 65500 + 100 stores 65535; the display value
		// is left for Commit to change.
		SetThemeCookingIdolPointOnly(idol_id, GetThemeCookingIdolPoint(idol_id) + point);
	}

	private static void SetThemeCookingIdolPointOnly(int idol_id, int point)
	{
		ushort[] points = ThemeCookingData.m_arusIdolPoints;
		if (idol_id >= 1 && idol_id <= points.Length) {
			points[idol_id - 1] = (ushort)Math.Min(point, ushort.MaxValue);
		}
	}

	public static void CommitThemeCookingIdolPoint(int idol_id, ushort point)
	{
		Prepare();
		int now;
		s_themeIdolPointDisp.TryGetValue(idol_id, out now);
		// A display value not yet present starts at 0; it is an int and is not capped.
		s_themeIdolPointDisp[idol_id] = now + point;
	}

	public static int GetThemeCookingIdolPointForDisp(int idol_id)
	{
		Prepare();
		int point;
		return s_themeIdolPointDisp.TryGetValue(idol_id, out point) ? point : 0;
	}
}
