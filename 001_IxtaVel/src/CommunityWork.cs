/*
 * Keeps one static, shared cache of the player's community lists, each keyed by player id:
 * friends, incoming friend requests, pending requests, the block list (called "my list" in some
 * summaries), recent visitors, recently active players and outing rankers. Each RequestLoad
 * coroutine builds a CommunicateManager request and steps WaitLoad until the HTTP layer is idle.
 * The registered callback then passes a successful response to a Set method, which replaces the
 * matching dictionary. Local Add and Remove calls edit the dictionaries without contacting the
 * server. The lookup and status methods only read the dictionaries, while UpdatePlayerListStatus
 * rewrites the friend and black flags on the cached visitor and active entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxtaVel;
using UnityEngine;

/// <summary>
/// コミュニティ情報クラス
/// </summary>
public class CommunityWork
{
	#region 定数

	/// <summary>
	/// Applied only when old visitor entries are merged back in SetTrackerList. A fresh server
	/// response longer than this is kept whole.
	/// </summary>
	public const int MAX_TRACKER_NUM = 100;
    /// <summary>
    /// Seconds of Time.realtimeSinceStartup that must pass before a non-forced
    /// RequestLoadFriendList contacts the server again.
    /// </summary>
    private const float UPDATE_TIME_SPAN = 60f;
	#endregion

	#region プロパティ

    /// <summary>
    /// Zero means the friend list has never been loaded or the time was cleared, and either case
    /// makes the next RequestLoadFriendList send a request.
    /// </summary>
    private static float m_lastUpdateTimeOfFriendList;
    /// <summary>
    /// Every dictionary stays null until its first server load or first local edit, and all readers
    /// treat null the same as empty.
    /// </summary>
    private static Dictionary<uint, Community.PlayerIndex> m_friendList = null;
    private static Dictionary<uint, Community.PlayerIndex> m_friendEntry = null;
    private static Dictionary<uint, Community.PlayerIndex> m_friendPending = null;
    private static Dictionary<uint, Community.PlayerIndex> m_blackList = null;
    /// <summary>
    /// The visitor and active lists hold PlayerInfo objects that UpdatePlayerListStatus edits in
    /// place, so callers holding one of these objects see the new flags.
    /// </summary>
    private static Dictionary<uint, Community.PlayerInfo> m_trackerList = null;
    private static Dictionary<uint, Community.PlayerInfo> m_activePlayerList = null;
    private static Dictionary<uint, Community.PlayerIndex> m_rankerList = null;
    /// <summary>
    /// Holds the ids from ate_uid_list in the friend list response and is rebuilt on every
    /// successful friend list load.
    /// </summary>
    private static HashSet<uint> m_eatenList = null;

    /// <summary>
    /// Each access builds a new array in dictionary enumeration order. It returns null, not an
    /// empty array, when the list is unloaded or empty, so callers must check for null.
    /// </summary>
    public static Community.PlayerIndex[] FriendList { get { return DictionaryToArray(m_friendList); } }
    public static Community.PlayerIndex[] FriendEntryList { get { return DictionaryToArray(m_friendEntry); } }
    public static Community.PlayerIndex[] FriendPendingList { get { return DictionaryToArray(m_friendPending); } }
    public static Community.PlayerIndex[] BlackList { get { return DictionaryToArray(m_blackList); } }
    public static Community.PlayerInfo[] TrackerList { get { return DictionaryToArray(m_trackerList); } }
    public static Community.PlayerInfo[] ActivePlayerList { get { return DictionaryToArray(m_activePlayerList); } }
    public static Community.PlayerIndex[] RankerList { get { return DictionaryToArray(m_rankerList); } }
	#endregion


	#region 関数

	#region public function

    /// <summary>
    /// Dictionaryを配列に変換 F#のSeq.toArrayと同じ
    /// </summary>
    private static T[] DictionaryToArray<T>(Dictionary<uint, T> dictionary)
    {
        // Null and empty are deliberately collapsed into the same null result.
        if (dictionary == null || dictionary.Count == 0)
        {
            return null;
        }
        return dictionary.Values.ToArray<T>();
    }

    /// <summary>
    /// フレンドとして追加 サーバーへの通知はしない
    /// </summary>
    public static void AddFriendList(uint player_id, string player_name)
    {
        // Created lazily so a local add works before any server load has happened.
        if (m_friendList == null)
        {
            m_friendList = new Dictionary<uint, Community.PlayerIndex>();
        }
        uint key = player_id;
        Community.PlayerIndex value = new Community.PlayerIndex();
        value.id = player_id;
        value.name = player_name;
        // Re-adding an id replaces the stored entry, so the name is updated. The hair, head and
        // body ids stay at their defaults because only id and name are set.
        SafeAddPlayerIndex(key, value, m_friendList);
    }

    /// <summary>
    /// フレンドとして削除 サーバーへの通知はしない
    /// </summary>
    public static void RemoveFriendList(uint player_id)
    {
        // Removing from a never-loaded list leaves an empty dictionary behind. Removing an absent
        // id does nothing.
        if (m_friendList == null)
        {
            m_friendList = new Dictionary<uint, Community.PlayerIndex>();
        }
        m_friendList.Remove(player_id);
    }


    /// <summary>
    /// マイリストとして追加 サーバーへの通知はしない
    /// </summary>
    public static void AddBlackList(uint player_id, string player_name)
    {
        if (m_blackList == null)
        {
            m_blackList = new Dictionary<uint, Community.PlayerIndex>();
        }
        uint key = player_id;
        Community.PlayerIndex value = new Community.PlayerIndex();
        value.id = player_id;
        value.name = player_name;
        // Same replace-on-duplicate rule as AddFriendList. The player is not removed from the
        // friend list, and because getPlayerStatus checks friends first, such a player still
        // reports FRIEND.
        SafeAddPlayerIndex(key, value, m_blackList);
    }

    /// <summary>
    /// マイリストとして削除 サーバーへの通知はしない
    /// </summary>
    public static void RemoveBlackList(uint player_id)
    {
        if (m_blackList == null)
        {
            m_blackList = new Dictionary<uint, Community.PlayerIndex>();
        }
        m_blackList.Remove(player_id);
    }


    /// <summary>
    /// フレンド申請者リストに追加 サーバーへの通知はしない
    /// </summary>
    public static void AddFriendEntryList(uint player_id, string player_name)
    {
        if (m_friendEntry == null)
        {
            m_friendEntry = new Dictionary<uint, Community.PlayerIndex>();
        }
        uint key = player_id;
        Community.PlayerIndex value = new Community.PlayerIndex();
        value.id = player_id;
        value.name = player_name;
        // Only the id and name are filled in, which matches what SetFriendEntryList stores.
        SafeAddPlayerIndex(key, value, m_friendEntry);
    }

    /// <summary>
    /// フレンド申請者リストから削除 サーバーへの通知はしない
    /// </summary>
    public static void RemoveFriendEntryList(uint player_id)
    {
        if (m_friendEntry == null)
        {
            m_friendEntry = new Dictionary<uint, Community.PlayerIndex>();
        }
        m_friendEntry.Remove(player_id);
    }


    /// <summary>
    /// フレンド承認待ちリストから削除 サーバーへの通知はしない
    /// </summary>
    public static void RemoveFriendPendingList(uint player_id)
    {
        if (m_friendPending == null)
        {
            m_friendPending = new Dictionary<uint,Community.PlayerIndex>();
        }
        // Entries only reach this list through SetFriendPendingList, and this call removes one
        // locally.
        m_friendPending.Remove(player_id);
    }


    /// <summary>
    /// 登録されている足跡とアクティブプレイヤーのステータスを判定しなおす
    /// </summary>
    public static void UpdatePlayerListStatus()
    {
        // A visitor or active list that has never been loaded is skipped, the same as an empty
        // one.
        if (m_trackerList != null)
        foreach (Community.PlayerInfo pPlayer in m_trackerList.Values)
        {
            // The status comes from getPlayerStatus, and both flags are derived from it. A player
            // in both the friend and block lists therefore gets friend = true and black = false,
            // not both true.
            pPlayer.status = getPlayerStatus(pPlayer.id);
            pPlayer.friend = pPlayer.status == Community.PLAYER_STATUS.FRIEND;
            pPlayer.black = pPlayer.status == Community.PLAYER_STATUS.BLACK;
        }

        if (m_activePlayerList != null)
        foreach (Community.PlayerInfo pPlayer in m_activePlayerList.Values)
        {
            pPlayer.status = getPlayerStatus(pPlayer.id);
            pPlayer.friend = pPlayer.status == Community.PLAYER_STATUS.FRIEND;
            pPlayer.black = pPlayer.status == Community.PLAYER_STATUS.BLACK;
        }
    }
	#endregion

	#region private function
    

    /// <summary>
    /// A null dictionary is a silent no-op, which is why every caller creates its dictionary first.
    /// An existing key is overwritten (last write wins), unlike the Set methods, which keep the
    /// first duplicate from a response.
    /// </summary>
    private static void SafeAddPlayerIndex(uint player_id, Community.PlayerIndex index, Dictionary<uint, Community.PlayerIndex> dict_indices)
    {
        if (dict_indices == null)
        {
            return;
        }

        if (dict_indices.ContainsKey(player_id))
        {
            dict_indices[player_id] = index;
        }
        else
        {
            dict_indices.Add(player_id, index);
        }
    }
    #endregion


    /// <summary>
    /// Returns 0 before the pending list is first loaded. Otherwise the count equals the
    /// dictionary's Count.
    /// </summary>
    public static int FriendPendingNum()
    {
        if(m_friendPending == null)
        {
            return 0;
        }
        return m_friendPending.Count<KeyValuePair<uint, Community.PlayerIndex>>();
    }

    /// <summary>
    /// アクティブプレイヤーのプレイヤー情報取得
    /// </summary>
    private static Community.PlayerInfo getPlayerInfo(Dictionary<uint, Community.PlayerInfo> infos, uint player_id)
    {
        // Returns the cached instance itself, so changes made by a caller alter the cache. A miss
        // returns a new default PlayerInfo instead of null, and getPlayerInfo(uint) treats that as
        // a miss through its id > 0 test.
        if (infos != null && infos.ContainsKey(player_id))
        {
            return infos[player_id];
        }
        return new Community.PlayerInfo();
    }

    /// <summary>
    /// プレイヤー一覧のプレイヤー情報取得
    /// </summary>
    private static Community.PlayerInfo getPlayerInfo(Dictionary<uint, Community.PlayerIndex> indices, uint player_id)
    {
        // Builds a new PlayerInfo from the index entry, copying the id, name and appearance ids.
        // The friend and black flags are computed from the current lists. Time and comment fields
        // are not filled, because PlayerIndex does not carry them.
        Community.PlayerIndex playerIndex = null;
        if (indices != null && indices.ContainsKey(player_id))
        {
            playerIndex = indices[player_id];
        }
        if (playerIndex != null)
        {
            Community.PlayerInfo info = new Community.PlayerInfo();
            info.id = playerIndex.id;
            info.name = playerIndex.name;
            info.friend = isFriend(player_id);
            info.black = isBlack(player_id);
            info.hair_id = playerIndex.hair_id;
            info.head_id = playerIndex.head_id;
            info.body_id = playerIndex.body_id;
            return info;
        }
        return new Community.PlayerInfo();
    }

    /// <summary>
    /// プレイヤー情報取得 フレンド
    /// </summary>
    public static Community.PlayerInfo getFriendInfo(uint player_id)
    {
        return getPlayerInfo(m_friendList, player_id);
    }

    /// <summary>
    /// プレイヤー情報取得 フレンド申請者
    /// </summary>
    public static Community.PlayerInfo getFriendEntryInfo(uint player_id)
    {
        return getPlayerInfo(m_friendEntry, player_id);
    }

    /// <summary>
    /// プレイヤー情報取得 フレンド承認待ち
    /// </summary>
    public static Community.PlayerInfo getFriendPendingInfo(uint player_id)
    {
        return getPlayerInfo(m_friendPending, player_id);
    }

    /// <summary>
    /// プレイヤー情報取得 マイリスト
    /// </summary>
    public static Community.PlayerInfo getBlackInfo(uint player_id)
    {
        return getPlayerInfo(m_blackList, player_id);
    }

    /// <summary>
    /// プレイヤー情報取得 最近来た人
    /// </summary>
    public static Community.PlayerInfo getTrackerInfo(uint player_id)
    {
        return getPlayerInfo(m_trackerList, player_id);
    }

    /// <summary>
    /// プレイヤー情報取得 最近遊んだ人
    /// </summary>
    public static Community.PlayerInfo getActivePlayerInfo(uint player_id)
    {
        return getPlayerInfo(m_activePlayerList, player_id);
    }

    /// <summary>
    /// プレイヤー情報取得 ranker
    /// </summary>
    public static Community.PlayerInfo getRankerInfo(uint player_id)
    {
        return getPlayerInfo(m_rankerList, player_id);
    }

    /// <summary>
    /// プレイヤー情報取得
    /// </summary>
    public static Community.PlayerInfo getPlayerInfo(uint player_id)
    {
        /// otherとフレンドの重なりに対応するためotherを最優先
        Community.PlayerInfo player;
        // The other player held by RestaurantWork is checked before every list, so that object
        // wins when the same id is also cached here.
        Community.PlayerInfo other = RestaurantWork.Instance.OtherPlayerInfo;
        if ((other != null) && (other.id == player_id))
        {
            return other;
        }

        // Search order is visitors, active players, friends, friend requests, pending, block list,
        // then rankers. The visitor and active lists come first because they keep time and
        // comments, whereas the index lists produce copies without them.
        player = getTrackerInfo(player_id);
        if (player.id > 0)
            return player;
        player = getActivePlayerInfo(player_id);
        if (player.id > 0)
            return player;
        player = getFriendInfo(player_id);
        if (player.id > 0)
            return player;
        player = getFriendEntryInfo(player_id);
        if (player.id > 0)
            return player;
        player = getFriendPendingInfo(player_id);
        if (player.id > 0)
            return player;
        player = getBlackInfo(player_id);
        if (player.id > 0)
            return player;
        player = getRankerInfo(player_id);
        if (player.id > 0)
            return player;

        // The friend-of-friend list is searched last, by a linear scan over the array.
        Community.PlayerInfo[] list = RestaurantWork.Instance.FriendOfFriendList;
        if (list != null)
        {
            foreach (Community.PlayerInfo info in list)
            {
                if (info.id == player_id)
                {
                    return info;
                }
            }
        }
        // Reached only on a complete miss, and returns the default PlayerInfo produced by the
        // ranker lookup.
        return player;
    }


    /// <summary>
    /// Checks run in priority order FRIEND, BLACK, FRIEND_PENDING, FRIEND_ENTRY, NONE. An id in
    /// both the pending and request lists yields FRIEND_PENDING, and unloaded lists count as not
    /// containing the id.
    /// </summary>
    public static Community.PLAYER_STATUS getPlayerStatus(uint player_id)
    {
        if (isFriend(player_id))
        {
            return Community.PLAYER_STATUS.FRIEND;
        }
        else if (isBlack(player_id))
        {
            return Community.PLAYER_STATUS.BLACK;
        }
        else if (m_friendPending != null && m_friendPending.ContainsKey(player_id))
        {
            return Community.PLAYER_STATUS.FRIEND_PENDING;
        }
        else if (m_friendEntry != null && m_friendEntry.ContainsKey(player_id))
        {
            return Community.PLAYER_STATUS.FRIEND_ENTRY;
        }
        return Community.PLAYER_STATUS.NONE;
    }

    /// <summary>
    /// フレンド判定
    /// </summary>
    public static bool isFriend(uint player_id)
    {
        if (m_friendList != null && m_friendList.ContainsKey(player_id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ブラック判定
    /// </summary>
    public static bool isBlack(uint player_id)
    {
        if (m_blackList != null && m_blackList.ContainsKey(player_id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 蘇生情報
    /// </summary>
    public static bool RecoveredForMeal(uint player_id)
    {
        // Returns false until a friend list load has filled the set.
        if (m_eatenList == null)
        {
            return false;
        }
        return m_eatenList.Contains(player_id);
    }


    /// <summary>
    /// フレンドリストの最終更新時刻をクリアする
    /// </summary>    
    public static void ClearLastUpdateTimeOfFriendList()
    {
        // Setting zero makes the next RequestLoadFriendList skip the UPDATE_TIME_SPAN check.
        m_lastUpdateTimeOfFriendList = 0;
    }

    /// <summary>
    /// 各リストの最終更新時刻をクリアする
    /// </summary>
    public static void ClearAllLastUpdateTime()
    {
        // The friend list is currently the only list with a timestamp, so this clears just that
        // one.
        ClearLastUpdateTimeOfFriendList();
    }

    /// <summary>
    /// 情報リクエスト フレンドリスト
    /// </summary>
    public static IEnumerator RequestLoadFriendList(bool force = false)
    {
        /// 前回の送信から一定時間過ぎているか、初回の場合通信を行う
        if (force || m_lastUpdateTimeOfFriendList == 0f || Time.realtimeSinceStartup - m_lastUpdateTimeOfFriendList > UPDATE_TIME_SPAN)
        {
            // The four CommunicateManager calls share one index and must run in this order: start,
            // add the API, set the callback, then finish to get the RequestData.
            int nIndex = CommunicateManager.StartCreateRequest();
            CommunicateManager.AddRequest(nIndex, Communicate.GET_FRIEND_LIST);
            CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetFriendListCallback(FriendListCbFunc));
            RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);

            // Stepping WaitLoad inside this coroutine makes the caller yield once per frame until
            // the HTTP layer is idle.
            IEnumerator enumerator = WaitLoad(request);
            while (enumerator.MoveNext())
            {
                yield return 0;
            }

            // Recorded after the wait whatever error code the callback received. Example: if this
            // was set at 100 s, a call at 150 s (50 is not > 60) sends nothing, and a call at 161
            // s sends a request.
            m_lastUpdateTimeOfFriendList = Time.realtimeSinceStartup;
        }
    }

	/// <summary>
	/// 情報リクエスト マイリスト
	/// </summary>
	public static IEnumerator RequestLoadBlackList()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.GET_BLACK_LIST);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetBlackListCallback(BlackListCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		
		IEnumerator enumerator = WaitLoad(request);
		while (enumerator.MoveNext())
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 情報リクエスト 足跡一覧
	/// </summary>
	public static IEnumerator RequestLoadTrackerList()
    {
        // check_time is the newest cached footprint time, or 0 when no visitors are cached.
        uint last_time = 0;
        if (m_trackerList != null && m_trackerList.Count > 0)
        {
            // Sorting in descending order and taking element 0 gives the largest time. For
            // example, cached times 5, 9 and 7 give 9.
            IEnumerable<Community.PlayerInfo> infos = m_trackerList.Values.OrderByDescending(p => p.time); // F#のList.Sort相当
            last_time = infos.ElementAt(0).time;
        }

		int nIndex = CommunicateManager.StartCreateRequest();
        Dictionary<string, object> dicParam = new Dictionary<string, object>();
        dicParam.Add("check_time", last_time);
		CommunicateManager.AddRequest(nIndex, Communicate.GET_FOOTPRINT_LIST, dicParam);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetFootprintListCallback(TrackersListCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		
		IEnumerator enumerator = WaitLoad(request);
		while (enumerator.MoveNext())
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 情報リクエスト エールを送れる相手一覧
	/// </summary>
	public static IEnumerator RequestLoadActivePlayerList()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.GET_ACTIVE_USER_LIST);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetActiveUserListCallback(ActivePlayerListCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		
		IEnumerator enumerator = WaitLoad(request);
		while (enumerator.MoveNext())
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 情報リクエスト フレンド申請者一覧
	/// </summary>
	public static IEnumerator RequestLoadFriendEntryList()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.GET_FRIEND_ENTRY_LIST);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetFriendEntryListCallback(FriendEntryListCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		
		IEnumerator enumerator = WaitLoad(request);
		while (enumerator.MoveNext())
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 情報リクエスト フレンド承認待ち一覧
	/// </summary>
	public static IEnumerator RequestLoadFriendPendingList()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest(nIndex, Communicate.GET_FRIEND_PENDING_LIST);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetFriendPendingListCallback(FriendPendingListCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		
		IEnumerator enumerator = WaitLoad(request);
		while (enumerator.MoveNext())
		{
			yield return 0;
		}
	}

	/// <summary>
	/// 情報リクエスト お出かけランキング
	/// </summary>
	public static IEnumerator RequestLoadRankerList()
	{
		int nIndex = CommunicateManager.StartCreateRequest();
        CommunicateManager.AddRequest(nIndex, Communicate.GET_RANKING_FOR_OUTING_LIST);
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetRankingForOutingListCallback(RankerListCbFunc));
		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);
		
		IEnumerator enumerator = WaitLoad(request);
		while (enumerator.MoveNext())
		{
			yield return 0;
		}
	}
	
	/// <summary>
	/// 通信完了を待つ
	/// </summary>
	private static IEnumerator WaitLoad(RequestData request)
	{
		// Retries every frame until HttpRequestManager accepts the request, then waits for this
		// request's ID to start. The last loop waits until the manager as a whole is not busy, so
		// it can also wait on unrelated requests.
		while (!HttpRequestManager.AddRequest(request))
		{
			yield return 0;
		}
		while (!HttpRequestManager.IsStarted(request.ID))
		{
			yield return 0;
		}
		while (HttpRequestManager.IsBusy())
		{
			yield return 0;
		}
	}


	/// <summary>
	/// フレンド一覧　コールバック関数
	/// </summary>
	private static void FriendListCbFunc(uint error, FriendList list)
	{
		// On a nonzero error the cached list is left unchanged and only the error is logged.
		if (error == 0)
		{
			SetFriendList(list);
		}
		else
		{
			// The error code is printed as 8 hex digits. For example, 255 appears as 0x000000ff.
			DebugUtil.LogError("FriendListCbFunc Error: " + string.Format("0x{0:x8}", error));
		}
	}

	/// <summary>
	/// マイリスト コールバック関数
	/// </summary>
	private static void BlackListCbFunc(uint error, BlackList list)
	{
	    if (error == 0)
	    {
			SetBlackList(list);
		}
		else
		{
			DebugUtil.LogError("BlackListCbFunc Error: " + string.Format("0x{0:x8}", error));
		}
	}

	/// <summary>
	/// 足跡一覧 コールバック関数
	/// </summary>
	private static void TrackersListCbFunc(uint error, FootprintList list)
	{
		if (error == 0)
		{
			SetTrackerList(list);
		}
		else
		{
			DebugUtil.LogError("TrackersListCbFunc Error: " + string.Format("0x{0:x8}", error));
		}
	}

	/// <summary>
	/// プレイヤーリスト コールバック関数
	/// </summary>
	private static void ActivePlayerListCbFunc(uint error, ActiveUserList list)
	{
		if (error == 0)
		{
			SetActivePlayerList(list);
		}
		else
		{
			DebugUtil.LogError("ActivePlayerListCbFunc Error: " + string.Format("0x{0:x8}", error));
		}
	}

	/// <summary>
	/// フレンド申請者一覧 コールバック関数
	/// </summary>
	private static void FriendEntryListCbFunc(uint error, FriendEntryList list)
	{
		if (error == 0)
		{
			SetFriendEntryList(list);
		}
		else
		{
			DebugUtil.LogError("FriendEntryListCbFunc Error: " + string.Format("0x{0:x8}", error));
		}
	}

	/// <summary>
	/// フレンド承認待ち一覧 コールバック関数
	/// </summary>
	private static void FriendPendingListCbFunc(uint error, FriendPendingList list)
	{
		if (error == 0)
		{
			SetFriendPendingList(list);
		}
		else
		{
			DebugUtil.LogError("FriendPendingListCbFunc Error: " + string.Format("0x{0:x8}", error));
		}
	}
	
	/// <summary>
	/// お出かけランカー一覧 コールバック関数
	/// </summary>
	private static void RankerListCbFunc(uint error, RankingForOutingList list)
	{
		if (error == 0)
		{
			SetRankerList(list);
		}
		else
		{
			DebugUtil.LogError("RankerListCbFunc Error: " + string.Format("0x{0:x8}", error));
		}
	}

	/// <summary>
	/// フレンド一覧 格納
	/// </summary>
	private static void SetFriendList(FriendList list)
	{
		// The eaten set is reset before the total_num check, so an empty friend list response also
		// clears it.
		m_eatenList = new HashSet<uint>();
		// Emptiness is decided by total_num, and list.list is not read in this branch.
		if (list.total_num == 0)
		{
			m_friendList = new Dictionary<uint, Community.PlayerIndex>();
			return;
		}
		// The capacity is taken from list.list.Length, while duplicate uids are dropped below,
		// keeping the first occurrence.
		m_friendList = new Dictionary<uint, Community.PlayerIndex>(list.list.Length);
		foreach (FriendData data in list.list)
		{
			Community.PlayerIndex index = new Community.PlayerIndex();
			index.id = data.uid;
			index.name = data.user_name;
			index.hair_id = data.hair_id;
			index.head_id = data.head_id;
			index.body_id = data.body_id;
			if (!m_friendList.ContainsKey(index.id))
			{
				m_friendList.Add(index.id, index);
			}
		}
		if (list.ate_uid_list != null)
		{
			foreach (uint uid in list.ate_uid_list)
			{
				// HashSet.Add already ignores duplicates, so this check only avoids a second
				// lookup inside Add.
				if (!m_eatenList.Contains(uid))
				{
					m_eatenList.Add(uid);
				}
			}
		}
	}
	
	/// <summary>
	/// マイリスト 格納
	/// </summary>
	private static void SetBlackList(BlackList list)
	{
	    if (list.total_num == 0)
		{
			m_blackList = new Dictionary<uint, Community.PlayerIndex>();
			return;
		}
		m_blackList = new Dictionary<uint, Community.PlayerIndex>(list.list.Length);
		foreach (BlackData data in list.list)
		{
			Community.PlayerIndex index = new Community.PlayerIndex();
			index.id = data.uid;
			index.name = data.user_name;
			// Block list entries carry no appearance data, so the appearance ids are zeroed.
			index.hair_id = 0;
			index.head_id = 0;
			index.body_id = 0;
			if (!m_blackList.ContainsKey(index.id))
			{
				m_blackList.Add(index.id, index);
			}
		}
	}
	
	/// <summary>
	/// 足跡一覧 格納
	/// </summary>
	private static void SetTrackerList(FootprintList list)
	{
	    // The previous dictionary is kept so its entries can be merged after the new one is built.
	    Dictionary<uint, Community.PlayerInfo> old_trackerList = m_trackerList;
        
        // Unlike the other Set methods, an empty response keeps the cached visitor list unchanged
        // and only creates an empty one if none existed.
        if (list.total_num == 0)
		{
		    if (m_trackerList == null)
		    {
		        m_trackerList = new Dictionary<uint, Community.PlayerInfo>();
		    }
			return;
		}
		m_trackerList = new Dictionary<uint, Community.PlayerInfo>();
		foreach (FootprintData data in list.list)
		{
			Community.PlayerInfo info = new Community.PlayerInfo();
			info.id = data.uid;
			info.name = data.user_name;
			info.time = data.footprint_time;
			info.entryWords = data.hello_comment;
			info.eatWords = data.eat_comment;
			info.black = false; //リストロード直後のため判定が出来ない
			info.friend = false; //リストロード直後のため判定が出来ない
			info.hair_id = data.hair_id;
			info.head_id = data.head_id;
			info.body_id = data.body_id;
			if (!m_trackerList.ContainsKey(info.id))
			{
				m_trackerList.Add(info.id, info);
			}
        }

        // On the first load there is nothing to merge.
        if (old_trackerList == null)
        {
            return;
        }

        // 足跡一覧の人数が足りない場合、古いリストで補充する
        foreach (KeyValuePair<uint, Community.PlayerInfo> pair in old_trackerList)
        {
            // Topping up stops at MAX_TRACKER_NUM. Example: with 30 new entries and 90 old ones,
            // 20 of which overlap, old entries not already present are added in enumeration order
            // until the count reaches 100. New data for an overlapping id takes precedence.
            if (m_trackerList.Count >= MAX_TRACKER_NUM)
            {
                break;
            }

            if (!m_trackerList.ContainsKey(pair.Key))
            {
                m_trackerList.Add(pair.Key, pair.Value);
            }
        }
	}

	/// <summary>
	/// プレイヤー情報 格納
	/// </summary>
	private static void SetActivePlayerList(ActiveUserList list)
	{
		if (list.total_num == 0)
		{
			m_activePlayerList = new Dictionary<uint, Community.PlayerInfo>();
			return;
		}
		m_activePlayerList = new Dictionary<uint, Community.PlayerInfo>(list.list.Length);
		foreach (ActiveUserData data in list.list)
		{
            // The current user's own id is skipped and logged, so the active list never contains
            // the local player.
            if (UserData.GetUserID() == data.uid)
            {
                DebugUtil.LogError("Heroin exists in ActiveUserList");
                continue;
            }

			Community.PlayerInfo info = new Community.PlayerInfo();
			info.id = data.uid;
			info.name = data.user_name;
			info.time = data.time;
			info.entryWords = data.hello_comment;
			info.eatWords = data.eat_comment;
			info.black = false; //リストロード直後のため判定が出来ない
			info.friend = false; //リストロード直後のため判定が出来ない
			info.hair_id = data.hair_id;
			info.head_id = data.head_id;
			info.body_id = data.body_id;
			// Duplicate uids keep their first occurrence, the same as the other Set methods.
			if (!m_activePlayerList.ContainsKey(info.id))
			{
				m_activePlayerList.Add(info.id, info);
			}
		}
	}
	
	/// <summary>
	/// フレンド申請者情報 格納
	/// </summary>
	private static void SetFriendEntryList(FriendEntryList list)
	{
		if (list.total_num == 0)
		{
			m_friendEntry = new Dictionary<uint, Community.PlayerIndex>();
			return;
		}
		// Like the block, pending and ranker lists, friend requests store only id and name, and
		// the appearance ids are zeroed.
		m_friendEntry = new Dictionary<uint, Community.PlayerIndex>(list.list.Length);
		foreach (FriendEntryData data in list.list)
		{
			Community.PlayerIndex index = new Community.PlayerIndex();
			index.id = data.uid;
			index.name = data.user_name;
			index.hair_id = 0;
			index.head_id = 0;
			index.body_id = 0;
			if (!m_friendEntry.ContainsKey(index.id))
			{
				m_friendEntry.Add(index.id, index);
			}
		}
	}

	/// <summary>
	/// フレンド承認待ち情報 格納
	/// </summary>
	private static void SetFriendPendingList(FriendPendingList list)
	{
		if (list.total_num == 0)
		{
			m_friendPending = new Dictionary<uint, Community.PlayerIndex>();
			return;
		}
		// Replacing the whole dictionary discards any local removals made since the last load.
		m_friendPending = new Dictionary<uint, Community.PlayerIndex>(list.list.Length);
		foreach (FriendPendingData data in list.list)
		{
			Community.PlayerIndex index = new Community.PlayerIndex();
			index.id = data.uid;
			index.name = data.user_name;
			index.hair_id = 0;
			index.head_id = 0;
			index.body_id = 0;
			if (!m_friendPending.ContainsKey(index.id))
			{
				m_friendPending.Add(index.id, index);
			}
		}
	}
	
	/// <summary>
	/// プレイヤー情報 格納
	/// </summary>
	private static void SetRankerList(RankingForOutingList list)
	{
		if (list.total_num == 0)
		{
			m_rankerList = new Dictionary<uint, Community.PlayerIndex>();
			return;
		}
		// Rankers are stored as PlayerIndex, so getPlayerInfo(uint) fills their friend and black
		// flags at lookup time.
		m_rankerList = new Dictionary<uint, Community.PlayerIndex>(list.list.Length);
		foreach (RankingForOutingData data in list.list)
		{
			Community.PlayerIndex index = new Community.PlayerIndex();
			index.id = data.uid;
			index.name = data.user_name;
			index.hair_id = 0;
			index.head_id = 0;
			index.body_id = 0;
			if (!m_rankerList.ContainsKey(index.id))
			{
				m_rankerList.Add(index.id, index);
			}
		}
	}
	
	
	#endregion
}
