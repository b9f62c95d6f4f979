/*
 * Holds the data a profile screen shows. CreateMine copies the local player's fields from UserData
 * and counts their friends. CreateOthers has only an ID, so it fills in just the name, found by
 * scanning the community lists. Both leave Records null and every field they don't set at its
 * declared default.
 */
using System.Collections.Generic;

/// <summary>
/// プロフィール画面の中身：プロフィールと実績の一覧。
/// </summary>
public class MenuProfileModel
{
	public enum PROFILE_TYPE
	{
		MINE,		// 自分
		OTHERS,		// 他のプレイヤー
	}

	/// <summary>
	/// プロフィール
	/// </summary>
	public class ProfileData
	{
		public PROFILE_TYPE type;
		public string user_name = string.Empty;
		public int level;
		public int birth_month;
		public int birth_day;
		public string hello_comment = string.Empty;
		public string shop_name = string.Empty;
		public uint open_date;					// 開店日時（秒）
		public int favorite_recipe_id;
		public int last_recipe_id;
		public int total_recipe_num;
		public int last_idol_id = 255;			// 255：なし
		public string voltage_rank = string.Empty;
		public int friend_num;
		public int last_eat_count;
	}

	/// <summary>
	/// 実績
	/// </summary>
	public class RecordData
	{
		public int id;
		public bool new_flg;
	}

	public ProfileData Profile { get; private set; }
	public List<RecordData> Records { get; private set; }

	public MenuProfileModel(ProfileData profile, List<RecordData> records)
	{
		Profile = profile;
		Records = records;
	}

	/// <summary>
	/// 自分のプロフィール（ユーザーデータから）
	/// </summary>
	public static MenuProfileModel CreateMine()
	{
		ProfileData data = new ProfileData();
		data.type = PROFILE_TYPE.MINE;
		data.user_name = UserData.GetUserName();
		data.shop_name = UserData.GetShopName();
		data.level = UserData.GetLevel();
		data.birth_month = UserData.GetBirthMonth();
		data.birth_day = UserData.GetBirthDay();
		data.hello_comment = UserData.GetHelloComment();
		data.last_idol_id = UserData.GetLastIdolID();
		Community.PlayerIndex[] friends = CommunityWork.FriendList;
		// A friend list that has not been loaded counts as zero friends.
		data.friend_num = (friends != null) ? friends.Length : 0;
		return new MenuProfileModel(data, null);
	}

	/// <summary>
	/// 他のプレイヤーのプロフィール（フレンド等の一覧にある名前から）
	/// </summary>
	public static MenuProfileModel CreateOthers(uint player_id)
	{
		ProfileData data = new ProfileData();
		data.type = PROFILE_TYPE.OTHERS;
		data.user_name = FindPlayerName(player_id);
		return new MenuProfileModel(data, null);
	}

	private static string FindPlayerName(uint player_id)
	{
		// The lists are searched in this order and the first ID match wins, so a player in both
		// the friend and ranker lists gets the name from the friend list.
		Community.PlayerIndex[][] lists = new Community.PlayerIndex[][] {
			CommunityWork.FriendList, CommunityWork.FriendPendingList, CommunityWork.FriendEntryList,
			CommunityWork.BlackList, CommunityWork.RankerList,
		};
		foreach (Community.PlayerIndex[] list in lists) {
			// Lists that are null are skipped.
			if (list == null) continue;
			foreach (Community.PlayerIndex p in list) {
				if (p.id == player_id) return p.name;
			}
		}
		// Trackers are held as PlayerInfo rather than PlayerIndex, so they are searched separately
		// after the other lists.
		Community.PlayerInfo[] trackers = CommunityWork.TrackerList;
		if (trackers != null) {
			foreach (Community.PlayerInfo p in trackers) {
				if (p.id == player_id) return p.name;
			}
		}
		// An ID found in none of the lists gives an empty name rather than null.
		return string.Empty;
	}
}
