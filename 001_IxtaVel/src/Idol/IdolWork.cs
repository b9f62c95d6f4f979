/*
 * Keeps the client's static copy of idol and event data loaded from the server and answers lookups
 * on it. RequestLoadIdolInfoList and RequestLoadEventInfoList are coroutines that send batched
 * requests, and their callbacks store results in the private static fields at the bottom only when
 * the error code is 0, so a failed load keeps the earlier data. Event data is also rolled up into
 * per-idol story counts, which read the idol array as it stands, so idols should be loaded before
 * events. The support-point lists drive the rank, text-change and visit-weight lookups, and forced
 * idol events are kept apart through SetForceIdolEventInfo.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Idol {
	/// <summary>
	/// One idol as converted by SetIdolInfoList; sk_timer keeps the minute value received, while
	/// sk_local_timer is the absolute time CalcLocalTime derives from it.
	/// </summary>
	public class IdolInfo
	{
		public int cid;
		public int gid;
		public string family_name;
		public string first_name;
		public string nickname;
		public Color image_color;
		public int bonus;
		public int friendship;
		public int sk_param;
		public int sk_timer;
		public uint sk_local_timer;

		/// <summary>
		/// Family name first, joined by one space; a null part becomes empty in the concatenation,
		/// so the space is still there.
		/// </summary>
		public string full_name { get { return this.family_name + " " + this.first_name; } }
	};

	/// <summary>
	/// One event entry; count is raised by IncreaseEventCount, and a count of 0 makes the entry new
	/// in CountNewEvent when it is opened or limited.
	/// </summary>
	public class EventInfo
	{
		public int id;
		public string name;
		public string script;
		public int cid;
		public int  count;
		public bool isOpened;
		public bool isLimited;
	};

	// リストに表示する為に使用するデータ
	public class StoryEventInfo
	{
		/// <summary>
		/// Per-idol totals built by UpdateStoryEventInfos; both counts cover only events that are
		/// not limited.
		/// </summary>
		public int m_nCid;
		public int m_nOpendEventNum;
		public int m_nAllEventNum;
	}

	// アイドル親密度ポイント定義
	public class SupportPointDef
	{
		public int		m_nRank;		// ランク
		public int		m_nNeedPoint;	// そのランクになるために必要なポイント
		/// <summary>
		/// Read as parts per 10000 by IsChangeIdolTextBySupportPoint, so 2500 gives a 25% chance.
		/// </summary>
		public int		m_nTextChangeProb;	// テキスト変更確率
	}
	
	// アイドル親密度ポイントによってアイドルの発言を変更するテキスト情報
	public class IdolTextSettingBySupportPoint
	{
		public int									m_nCid;		// 定義対象のアイドル
		public int									m_nRank;	// 定義対象となるランク
		public IDOL_TEXT_TYPE_BY_SUPPORT_POINT	m_eTextType;// テキスト設定対象
		public string								m_strText;	// テキスト
	}
	
	// アイドルの来店抽選確率上昇設定
	public class IdolComingBoostSettingBySupportPoint
	{
		/// <summary>
		/// Matched against GetCurrentRank; the first entry with that rank supplies m_fWeight to
		/// GetIdolComingWeightBySupportPoint and m_fBoostRate to
		/// GetIdolComingBoostRateBySupportPoint.
		/// </summary>
		public int		m_nRank;
		public float	m_fWeight;
		public float	m_fBoostRate;	// 確率上昇レート
	}
}

////////////////////////////////////////////////////////////////////

public static class IdolWork
{
	////////////////////////////////////////////////////////
	public static string GetFaceIconPath(int idol_id) { return string.Format("Textures/Managed/icon_idol_{0:D3}", idol_id); }

	/// <summary>
	/// The {0:D3} format pads to at least three digits, so 7 gives title_idol_007 while 1234 stays
	/// four digits.
	/// </summary>
	public static string GetEventTitlePath(int idol_id) { return string.Format("Textures/Managed/title_idol_{0:D3}", idol_id); }

	public static string GetStoryEventTitlePath(int nIdolId) { return string.Format( "Textures/Managed/title_idol_story_{0:D3}", nIdolId ); }

	public static string GetLimitedEventTitlePath(int nIdolId) { return string.Format( "Textures/Managed/title_idol_story_{0:D3}", nIdolId ); }

	////////////////////////////////////////////////////////
	// アイドル情報取得

	public static int[] IdolIDs { get; private set; }
	/// <summary>
	/// Returns 0 rather than throwing until SetIdolInfoList has stored a non-empty list.
	/// </summary>
	public static int IdolNum { get { return (m_idolInfos != null) ? m_idolInfos.Length : 0; } }

	public static Idol.IdolInfo[] IdolInfos { get { return m_idolInfos; } }
	/// <summary>
	/// Linear search by cid; Array.Find returns the first match or null, so an entry sharing a cid
	/// with an earlier one is never returned.
	/// </summary>
	public static Idol.IdolInfo GetIdolInfo(int idol_id)
	{
		if (IdolInfos == null)
			{ return null; }
	
		return System.Array.Find(IdolInfos, info => info.cid == idol_id );
	}
	public static bool IsValidIdolID(int idol_id)
	{
		return GetIdolInfo(idol_id) != null;
	}
	public static Idol.EventInfo[] EventInfos { get { return m_eventInfos; } }
	/// <summary>
	/// Linear scan returning the first entry with a matching id, or null when there is none or
	/// events are not loaded.
	/// </summary>
	public static Idol.EventInfo GetEventInfo(int event_id)
	{
		if (EventInfos == null)
			{ return null; }
	
		foreach (var einfo in EventInfos) {
			if (einfo.id == event_id) { return einfo; }
		}
		return null;
	}
	// 見た回数加算
	public static void IncreaseEventCount(int event_id)
	{
		var einfo = GetEventInfo(event_id);
		// Only the local copy changes; an unknown id is ignored without a log.
		if(einfo != null) einfo.count++;
	}
	// スキンシップポイント設定
	public static void SetSkinShipParams( int idol_id, int param, int time_min )
	{
		var info = GetIdolInfo( idol_id );
		if(info == null)
		{
			DebugUtil.LogError("SetSkinShipParams: Not Found Idol -> idol_id:" + idol_id );
			return;
		}
		
		info.sk_param = param;
		// Negative minutes are clamped so the local timer is never earlier than now; only
		// sk_local_timer is updated here, and sk_timer keeps its old value.
		if( time_min < 0 ) time_min = 0;
		info.sk_local_timer = CalcLocalTime( time_min );
	}
	
	private static uint CalcLocalTime( int time_min )
	{
		// Adds time_min × 60 to TimeUtil.GetNowTime(), so 5 minutes adds 300.
		return TimeUtil.GetNowTime() + ( uint )( time_min * 60 ); 
	}
	
	public static void ClearSkinshipParams( int idol_id )
	{
		var info = GetIdolInfo( idol_id );
		if(info == null)
		{
			DebugUtil.LogError("ClearSkinshipParams: Not Found Idol -> idol_id:" + idol_id );
			return;
		}
		// sk_local_timer is left as it was.
		info.sk_param = 0;
		info.sk_timer = 0;
	}
	
	public static int CountNewEvent()
	{
		if (m_eventInfos == null)
			{ return 0; }

		// An opened event with count 0 is counted, and so is a limited one that is not opened; a
		// closed, non-limited event or any event with count above 0 is not.
		IEnumerable<Idol.EventInfo> query =
			from e in m_eventInfos
			where e.count == 0 && (e.isOpened == true || e.isLimited == true)
			select e;

		return query.Count<Idol.EventInfo>();
	}
	public static Dictionary<int, Idol.StoryEventInfo> StoryEventInfos { get { return m_dicStoryEventInfos; } }

	// 辞書から指定キャラが持つストーリーイベント情報を取得
	public static Idol.StoryEventInfo GetStoryEventInfo( int nCid )
	{
		// Null when the dictionary has not been built yet or the idol has no entry.
		if( ( m_dicStoryEventInfos != null ) &&
			m_dicStoryEventInfos.ContainsKey( nCid ) &&
			( m_dicStoryEventInfos[ nCid ].m_nCid == nCid ) )
		{
			return m_dicStoryEventInfos[ nCid ];
		}

		return null;
	}

	// ストーリーイベント情報辞書更新
	private static void UpdateStoryEventInfos()
	{
		// Both arrays are needed; if either is missing the method returns and the previous
		// dictionary stays in place.
		if (m_eventInfos == null)
			{ return; }

		if (m_idolInfos == null)
			{ return; }

		// Rebuilt from scratch on each call; Dictionary.Add throws if two idols share a cid.
		m_dicStoryEventInfos = new Dictionary<int, Idol.StoryEventInfo>();

		foreach( var idolInfo in m_idolInfos )
		{
			// Example: an idol with one limited event, one opened event and one unopened event
			// gets m_nAllEventNum 2 and m_nOpendEventNum 1.
			IEnumerable<Idol.EventInfo> query =
				from ei in m_eventInfos
				where ( ei.cid == idolInfo.cid ) && ( ei.isLimited == false )
				select ei;

			IEnumerable<Idol.EventInfo> queryOpend =
				from ei in query
				where ei.isOpened == true
				select ei;

			// リストに表示する為に使用するデータ
			Idol.StoryEventInfo info = new Idol.StoryEventInfo();
			info.m_nCid = idolInfo.cid;
			info.m_nAllEventNum = query.Count<Idol.EventInfo>();
			info.m_nOpendEventNum = queryOpend.Count<Idol.EventInfo>();

			m_dicStoryEventInfos.Add( idolInfo.cid, info );
		}

	}

	// 親密度ポイント関連

	// 現在のランク進捗度を0~1の範囲で返す
	public static KeyValuePair<int, float> GetCurrentRankProgress(int nPoint)
	{
		// Walks the definitions in list order and stops at the first need point above nPoint; the
		// result lies in 0..1 only when the list ascends by m_nNeedPoint. With need points 100,
		// 300, 600 for ranks 1, 2, 3 and nPoint 150, the second entry matches, so progress is
		// (150-100)/(300-100) = 0.25 and the key is 2-1 = 1. At or past the last need point the
		// key is the list count and progress is 1.
		int nPrevRankNeedPoint = 0;
		for (int i = 0; i < m_listIdolSuportPointDefs.Count; ++i)
		{
			if (nPoint < m_listIdolSuportPointDefs[i].m_nNeedPoint)
			{
				float fProgress = (float)(nPoint - nPrevRankNeedPoint) / (float)(m_listIdolSuportPointDefs[i].m_nNeedPoint - nPrevRankNeedPoint);
				return new KeyValuePair<int, float>(m_listIdolSuportPointDefs[i].m_nRank - 1, fProgress);
			}
			nPrevRankNeedPoint = m_listIdolSuportPointDefs[ i ].m_nNeedPoint;
		}

		return new KeyValuePair< int , float >( m_listIdolSuportPointDefs.Count, 1.0f);
	}

	// 現在のランクを返す
	public static int GetCurrentRank(int nPoint)
	{
		// Zero points is rank 0 whatever the definitions say.
		if (nPoint == 0)
		{
			return 0;
		}

		// Returns the rank of the first definition whose need point is at least nPoint: with need
		// points 100 and 300 for ranks 1 and 2, a value of 100 gives 1 and 150 gives 2. Values
		// beyond every need point give the list count.
		for (int i = 0; i < m_listIdolSuportPointDefs.Count; ++i)
		{
			if (nPoint <= m_listIdolSuportPointDefs[i].m_nNeedPoint)
			{
				return m_listIdolSuportPointDefs[i].m_nRank;
			}
		}

		return m_listIdolSuportPointDefs.Count;
	}

	// 指定ランクの、親密度ポイント定義を返す
	public static Idol.SupportPointDef GetIdolSupportPointDefs( int nRank )
	{
		// First entry with that rank, or null when none has it.
		for( int i = 0 ; i < m_listIdolSuportPointDefs.Count; ++i )
		{
			if( m_listIdolSuportPointDefs[ i ].m_nRank == nRank )
			{
				return m_listIdolSuportPointDefs[i];
			}
		}

		return null;
	}

	// 指定ランクの、必要親密度を返す
	public static int GetRankNeedSupportPoint( int nRank )
	{
		// Returns 0 when the rank is not defined, which callers cannot tell apart from a real
		// requirement of 0.
		for( int i = 0 ; i < m_listIdolSuportPointDefs.Count; ++i )
		{
			if( m_listIdolSuportPointDefs[ i ].m_nRank == nRank )
			{
				return m_listIdolSuportPointDefs[ i ].m_nNeedPoint;
			}
		}

		return 0;
	}

	// 親密度ポイントによる変更テキスト情報を取得
	public static Idol.IdolTextSettingBySupportPoint[] GetIdolTextSettingsBySupportPoint( int nIdolId , int nRank , Idol.IDOL_TEXT_TYPE_BY_SUPPORT_POINT eType )
	{
		// Every setting matching idol, rank and text type; the array is empty when none match.
		IEnumerable<Idol.IdolTextSettingBySupportPoint> query =
			from setting in m_listIdolTextSettingBySupportPoint
			where ( setting.m_nCid == nIdolId )
				&& ( setting.m_nRank == nRank )
				&& ( setting.m_eTextType == eType )
			select setting;

		return query.ToArray<Idol.IdolTextSettingBySupportPoint>();
	}

	// 親密度ポイントによる、テキスト変更抽選
	public static bool IsChangeIdolTextBySupportPoint( int nCid , int nRank , Idol.IDOL_TEXT_TYPE_BY_SUPPORT_POINT eType )
	{
		Idol.SupportPointDef supportPointDef = GetIdolSupportPointDefs( nRank );

		if( supportPointDef == null )
		{
			return false;
		}

		Idol.IdolTextSettingBySupportPoint[] settings = GetIdolTextSettingsBySupportPoint( nCid , nRank , eType );
		if (settings.Count() == 0)
		{
			// 設定が入ってなかったら
			return false;
		}

		// Random.Range with int arguments excludes the maximum, so the roll is 0 to 9999; a value
		// of 2500 succeeds a quarter of the time and 10000 or more always succeeds.
		if (UnityEngine.Random.Range(0, 10000) < supportPointDef.m_nTextChangeProb)
		{
			// 対象になった
			return true;
		}

		// 対象にならなかった
		return false;
	}

	// 親密度ポイントによる、変更テキストを取得
	public static string GetIdolTextBySupportPoint( int nCid , int nRank , Idol.IDOL_TEXT_TYPE_BY_SUPPORT_POINT eType )
	{
		Idol.SupportPointDef supportPointDef = GetIdolSupportPointDefs( nRank );
		if (supportPointDef == null)
		{
			// ランクが取得出来なかったらデフォルトを返す
			return string.Empty;
		}

		Idol.IdolTextSettingBySupportPoint[] settings = GetIdolTextSettingsBySupportPoint( nCid , nRank , eType );
		// One entry is picked from all matches by RandomUtil.RandomElement; an empty string means
		// there is no replacement text.
		if ( settings.Length > 0 )
		{
			// ランダムで取得
			return RandomUtil.RandomElement< Idol.IdolTextSettingBySupportPoint >( settings ).m_strText;
		}

		return string.Empty;
	}

	// 親密度ポイントによる、出現アイドル変更重みを取得
	public static float GetIdolComingWeightBySupportPoint( int nCid )
	{
		// The idol's support points are read from the restaurant map and turned into a rank; 1.0
		// is returned when no coming-boost setting has that rank.
		int nRank = GetCurrentRank(RestaurantManager.Instance.IsoMap.IdolSupportPointByIdolId[nCid]);

		IEnumerable<Idol.IdolComingBoostSettingBySupportPoint> query =
			from setting in m_listIdolComingBoostSettingBySupportPoint
			where setting.m_nRank == nRank
			select setting;

		if( query.Count() > 0 )
		{
			return query.First().m_fWeight;
		}

		return 1.0f;
	}

	// 親密度ポイントによる、上昇レートを取得
	public static float GetIdolComingBoostRateBySupportPoint( int nCid )
	{
		if ((nCid <= 0) || (nCid > 6))
		{
			// キャラクタIDが、1~6以外の場合は抽選に影響を及ぼすと困る為、
			// 無意味な計算にしておく。
			return 1.0f;
		}

		// Same rank lookup as the weight method, returning m_fBoostRate instead.
		int nRank = GetCurrentRank(RestaurantManager.Instance.IsoMap.IdolSupportPointByIdolId[nCid]);

        IEnumerable<Idol.IdolComingBoostSettingBySupportPoint> query =
            from setting in m_listIdolComingBoostSettingBySupportPoint
            where setting.m_nRank == nRank
            select setting;

		if( query.Count() > 0 )
		{
			return query.First().m_fBoostRate;
		}

		return 1.0f;
	}

	/// <summary>
	/// Builds one batched request holding four calls, each paired with the callback that stores its
	/// result, then yields a frame at a time until the request is queued, has started and the
	/// manager is no longer busy.
	/// </summary>
	public static IEnumerator RequestLoadIdolInfoList()
	{
		// パラメータリスト
		int nIndex = CommunicateManager.StartCreateRequest();
		var param = new Dictionary<string, object>();
		param.Add( "cid" , ( uint )0 );
		CommunicateManager.AddRequest( nIndex , IxtaVel.Communicate.GET_IDOL_LIST , param );
		CommunicateManager.SetCallback( nIndex , new CommunicateManager.GetIdolListCallback( IdolListCbFunc ) );

		CommunicateManager.AddRequest( nIndex , IxtaVel.Communicate.GET_IDOL_SUPPORT_POINT_DEFS );
		CommunicateManager.SetCallback( nIndex , new CommunicateManager.GetIdolSupportPointDefsCallback( IdolSupportPointDefsCbFunc ) );

		CommunicateManager.AddRequest( nIndex , IxtaVel.Communicate.GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT );
		CommunicateManager.SetCallback(nIndex, new CommunicateManager.GetIdolTextSettingBySupportPointCallback(IdolTextSettingBySupportPointCbFunc));

		CommunicateManager.AddRequest( nIndex , IxtaVel.Communicate.GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT );
		CommunicateManager.SetCallback( nIndex , new CommunicateManager.GetIdolComingBoostSettingBySupportPointCallback( IdolCoingBoostSettingBySupportPointCbFunc ) );

		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);

		while (!HttpRequestManager.AddRequest(request))	yield return 0;
		while (!HttpRequestManager.IsStarted(request.ID)) yield return 0;
		while ( HttpRequestManager.IsBusy()) yield return 0;
		// Errors are only logged; {0:x8} writes eight lowercase hex digits, so 42 prints as
		// 0x0000002a.
		if (HttpRequestManager.IsError())
		{
			DebugUtil.LogWarning("ErrorCode: 0x" + string.Format("{0:x8}", HttpRequestManager.GetErrorCode()));
		}
	}
	
	/// <summary>
	/// Same queue, start and wait sequence as RequestLoadIdolInfoList, with a single event-list
	/// call.
	/// </summary>
	public static IEnumerator RequestLoadEventInfoList()
	{
		// パラメータリスト
		int nIndex = CommunicateManager.StartCreateRequest();
		CommunicateManager.AddRequest( nIndex , IxtaVel.Communicate.GET_EVENT_LIST_V2 );
		CommunicateManager.SetCallback( nIndex , new CommunicateManager.GetEventListV2Callback( EventListCbFunc ) );

		RequestData request = CommunicateManager.FinishCreateRequest(nIndex, false);

		while (!HttpRequestManager.AddRequest(request)) yield return 0;
		while (!HttpRequestManager.IsStarted(request.ID)) yield return 0;
		while ( HttpRequestManager.IsBusy()) yield return 0;
		if (HttpRequestManager.IsError())
		{
			DebugUtil.LogWarning("ErrorCode: 0x" + string.Format("{0:x8}", HttpRequestManager.GetErrorCode()));
		}
	}
	
	// アイドル情報 -> ゲーム内情報
	public static void SetIdolInfoList(ref IxtaVel.IdolInfoList list)
	{
		// Support-point definitions arrive both with the idol list and through
		// IdolSupportPointDefsCbFunc, and whichever is stored last is used; they are set before
		// the empty check, so they update even when there are no idols.
		m_listIdolSuportPointDefs = list.m_listIdolSupportPointDefs;
		
		// Cleared first so an empty list leaves IdolNum at 0; IdolIDs is not touched in that case
		// and keeps its earlier values.
		m_idolInfos = null;
		if (list.nums == 0) {
			return;
		}

		List<Idol.IdolInfo> info_list = new List<Idol.IdolInfo>(list.infos.Length);
		foreach (var pinfo in list.infos) {
			Idol.IdolInfo ginfo = new Idol.IdolInfo();
			ginfo.cid			= pinfo.cid;
			ginfo.gid			= pinfo.gid;
			ginfo.family_name	= pinfo.family_name;
			ginfo.first_name	= pinfo.first_name;
			ginfo.nickname		= pinfo.nickname;
			// Each channel is cast to byte and alpha is fixed at 255; Color32 converts implicitly
			// to Color, so 255 becomes 1.0.
			ginfo.image_color	= new Color32((byte)pinfo.red, (byte)pinfo.green, (byte)pinfo.blue, 255);
			ginfo.bonus			= pinfo.bonus;
            ginfo.friendship	= pinfo.friendship;
			ginfo.sk_param		= pinfo.sk_param;
			ginfo.sk_timer		= pinfo.sk_timer;
			// The received sk_timer is read as minutes from now and turned into an absolute local
			// time.
			ginfo.sk_local_timer= CalcLocalTime( pinfo.sk_timer );

			DebugUtil.Log( ginfo.full_name	 + "[param]" + ginfo.sk_param + "[timer]" + ginfo.sk_timer );	
			
			info_list.Add(ginfo);
		}
		// IdolIDs follows the order of m_idolInfos, so IdolIDs[i] is the cid of IdolInfos[i].
		m_idolInfos = info_list.ToArray();
		IdolIDs = new int[m_idolInfos.Length];
		for (int i=0; i<m_idolInfos.Length; ++i) {
			IdolIDs[i] = m_idolInfos[i].cid;
		}
	}

	// イベント情報 -> ゲーム内情報
	public static void SetEventInfoList(ref IxtaVel.EventInfoList list)
	{
		// Cleared first so an empty list leaves no events; the story dictionary is then not
		// rebuilt and keeps its old contents.
		m_eventInfos = null;
		if (list.nums == 0) {
			return;
		}

		List<Idol.EventInfo> info_list = new List<Idol.EventInfo>(list.infos.Length);
		foreach (var pinfo in list.infos) {
			Idol.EventInfo ginfo = new Idol.EventInfo();
			ginfo.id		= pinfo.id;
			ginfo.name		= pinfo.name;
			ginfo.cid		= pinfo.cid;
			ginfo.count		= pinfo.count;
			ginfo.script	= pinfo.script;
			ginfo.isOpened	= pinfo.isOpened;
			ginfo.isLimited	= pinfo.isLimited;
			info_list.Add(ginfo);
		}
		m_eventInfos = info_list.ToArray();

		// Runs after the new array is in place because the story counts are taken from it, paired
		// with the current m_idolInfos.
		UpdateStoryEventInfos();
	}

	/// <summary>
	/// Each callback stores its data only when error is 0 and otherwise leaves the earlier data
	/// untouched; the list callbacks below keep the received List reference itself.
	/// </summary>
	private static void EventListCbFunc(uint error, ref IxtaVel.EventInfoList list)
	{
		if (error == 0) { SetEventInfoList(ref list); }
	}
	
	private static void IdolListCbFunc(uint error, ref IxtaVel.IdolInfoList list)
	{
		if (error == 0) { SetIdolInfoList(ref list); }
	}

	private static void IdolSupportPointDefsCbFunc( uint error , ref List< Idol.SupportPointDef > list )
	{
		if( error == 0 )
		{
			// 親密度ポイント情報
			m_listIdolSuportPointDefs = list;
		}
	}
	
	private static void IdolTextSettingBySupportPointCbFunc(uint error, ref List<Idol.IdolTextSettingBySupportPoint> list)
	{
		if (error == 0)
		{
			// 親密度ポイントによる変更テキスト
			m_listIdolTextSettingBySupportPoint = list;
		}
	}

	private static void IdolCoingBoostSettingBySupportPointCbFunc( uint error , ref List<Idol.IdolComingBoostSettingBySupportPoint > list )
	{
		if( error == 0 )
		{
			// 親密度ポイントによる、アイドル出現確率の上昇レート
			m_listIdolComingBoostSettingBySupportPoint = list;
		}
	}

	/// <summary>
	/// Empties the dictionary in place and drops the array, so GetForceIdolEventInfos returns null
	/// afterwards.
	/// </summary>
	public static void DeleteForceIdolEventInfo()
	{
		if( m_dicForceIdolEventInfo != null )
		{
			m_dicForceIdolEventInfo.Clear();			
		}
		m_arrForceIdolEventInfo = null;
	}

	public static void SetForceIdolEventInfo( ref IxtaVel.IdolEventInfoList list )
	{
		if( m_dicForceIdolEventInfo == null )
		{
			m_dicForceIdolEventInfo = new Dictionary< int, IxtaVel.IdolEventInfo >();
		}

		// Only the first auto_nums entries enter the dictionary; they are keyed by cid, so a later
		// entry with the same cid replaces an earlier one, and entries from earlier calls stay
		// until DeleteForceIdolEventInfo.
		for( int i = 0 ; i < list.auto_nums ; ++i )
		{
			IxtaVel.IdolEventInfo info = list.auto_infos[ i ];
			if( m_dicForceIdolEventInfo.ContainsKey( info.cid ) )
			{
				m_dicForceIdolEventInfo[ info.cid ] = info;
			}
			else
			{
				m_dicForceIdolEventInfo.Add( info.cid , info );
			}
		}

		// The array is replaced with this call's list, while the dictionary accumulates across
		// calls.
		m_arrForceIdolEventInfo = list.auto_infos;
	}

	public static IxtaVel.IdolEventInfo GetForceIdolEventInfo( int cid )
	{
		IxtaVel.IdolEventInfo outInfo;
		// When cid is absent, TryGetValue leaves outInfo at the default value of
		// IxtaVel.IdolEventInfo.
		m_dicForceIdolEventInfo.TryGetValue( cid , out outInfo );
	
		return outInfo;
	}

	public static IxtaVel.IdolEventInfo[] GetForceIdolEventInfos()
	{
		return m_arrForceIdolEventInfo;
	}
	
	//-------------------------------------------------------------
	// Shared Data
	//-------------------------------------------------------------
	private static Idol.IdolInfo[]	m_idolInfos				= null;	// アイドル情報リスト
	private static Idol.EventInfo[]	m_eventInfos			= null;	// イベント情報リスト
	private static Dictionary<int, Idol.StoryEventInfo>		m_dicStoryEventInfos	= null; // ストーリーイベント情報辞書

	// 親密度ポイントで使用する情報
	private static List<Idol.SupportPointDef>					m_listIdolSuportPointDefs				= null;	// アイドルランク付ポイント情報
	private static List<Idol.IdolTextSettingBySupportPoint>		m_listIdolTextSettingBySupportPoint		= null;	// 親密度ポイントによる変更テキスト
	private static List<Idol.IdolComingBoostSettingBySupportPoint> m_listIdolComingBoostSettingBySupportPoint = null; // 親密度ポイントによる、アイドル出現確率の上昇レート

	/// <summary>
	/// Keyed by cid and built up over SetForceIdolEventInfo calls; the array below holds only the
	/// latest list.
	/// </summary>
	private static Dictionary< int , IxtaVel.IdolEventInfo >		m_dicForceIdolEventInfo	= null;	// アイドル強制イベント情報
	private static IxtaVel.IdolEventInfo[]						m_arrForceIdolEventInfo	= null;	// アイドル強制イベント情報
}
