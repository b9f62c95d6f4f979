/*
 * Bridges the game to an Android ad plugin. Static methods pass a plugin function name, its
 * arguments, this object's name and a callback method name to AndroidPlugin.CallFunction, and the
 * plugin's reply arrives as a string on the matching public instance method. Two bit sets on the
 * single instance track requests: BusyFlgs holds a bit while a request waits, so a second call of
 * the same kind returns at once, and ValidFlgs keeps the last status reported. Awake must have
 * stored the instance before any request. Without it, the flag helpers and UnreadCount return
 * false or zero.
 */
using System;
using UnityEngine;

public class ApplilinkNetwork : MonoBehaviour
{
	/// <summary>
	/// Values 0 to 11 index s_locations directly, and the members after OTHER take the next
	/// numbers, 12 to 16, past the end of that table.
	/// </summary>
	public enum AdLocation : uint {
		TOP       = 0,
		MYPAGE    = 1,
		SHOP      = 2,
		RESULT    = 3,
		EMPTY     = 4,
		STARTUP   = 5,
		PERMANENT = 6,
		PAUSE     = 7,
		MYPAGE_BTN= 8,
		START_BTN = 9,
		BACK_BTN  = 10,
		OTHER     = 11,
		// Named by the game's files but not in this version's list: sent as "ADL_TOP".
		AL_LINK, CENTER, MYSHOP_POPUP, REC_LOCATION_5, Story,
	}
	/// <summary>
	/// Location names sent to the plugin, in the same order as AdLocation 0 to 11;
	/// getAdLocationString depends on that order.
	/// </summary>
	private static string[] s_locations = {
		"ADL_TOP", "ADL_MYPAGE", "ADL_SHOP", "ADL_RESULT", "ADL_EMPTY", "ADL_STARTUP",
		"ADL_PERMANENT", "ADL_PAUSE", "ADL_MYPAGE_BTN", "ADL_START_BTN",
		"ADL_BACK_BTN", "ADL_OTHER"
	};
	private static string getAdLocationString( AdLocation loc ) {
		// Out-of-range values fall back to the first entry: CENTER is 13, and 12 <= 13, so it
		// yields index 0. The uint casts keep the compare unsigned.
		if ( (uint)s_locations.Length <= (uint)loc ) { return s_locations[ 0 ]; }
		return s_locations[ (uint)loc ];
	}

	/// <summary>
	/// Sent to the plugin as its int value; APPLILINK and INSTALL_OPEN follow on as 5 and 6.
	/// </summary>
	public enum AdModel : int {
		LIST           = 0,
		PERMANENT      = 1,
		AREA_RECTANGLE = 2,
		AREA_SQUARE    = 3,
		INTERSTITIAL   = 4,
		// Named by the game's files but not in this version's list.
		APPLILINK, INSTALL_OPEN,
	}
	/// <summary>
	/// Each value is a bit index into BusyFlgs and ValidFlgs, so flag 12 is the bit 1 &lt;&lt; 12.
	/// AD_STATUS and CompletedLogin take 13 and 14, and RECOMMEND shares bit 4 with
	/// RECOMMEND_APPLIST_STATUS, so testing either one reads the same bit.
	/// </summary>
	public enum Flags : uint {
		INITIALIZE               = 0,
		REWARD_AD_STATUS         = 1,
		ALL_INSTALLFLG           = 2,
		OPEN_REWARD_LIST         = 3,
		RECOMMEND_APPLIST_STATUS = 4,
		RECOMMEND_AD_STATUS      = 5,
		OPEN_RECOMMEND_LIST      = 6,
		OPEN_RECOMMEND_AD_SCREEN = 7,
		OPEN_RECOMMEND_AD_AREA   = 8,
		POST_ANALYSIS_DATA       = 9,
		OPEN_INTERSTITIAL        = 10,
		UNREADCOUNT              = 11,
		INTERSTITIAL_STATUS      = 12,
		// Named by the game's files; no callback of this version sets them.
		AD_STATUS, CompletedLogin,
		// The offer wall (the recommend app list) is there: its status callback sets it.
		RECOMMEND = RECOMMEND_APPLIST_STATUS,
	}
	/// <summary>
	/// One bit per Flags value, set while that request waits for its callback.
	/// </summary>
	private uint BusyFlgs { get; set; }
	private static void	ClearBusy() {
		if ( s_instance ) { s_instance.BusyFlgs = 0; }
	}
	/*
		true : busy flg exists.
	*/
	public static bool IsBusy() {
		// Any set bit means some request is pending; with no instance this is false.
		return ( s_instance && 0 != s_instance.BusyFlgs );
	}
	/*
		true : busy flg exists.
	*/
	public static bool IsBusy( Flags flg ) {
		// For example, Flags.OPEN_INTERSTITIAL (10) tests the mask 1 << 10 = 1024.
		return ( s_instance && 0 != ( s_instance.BusyFlgs & ( 1 << (int)flg ) ) );
	}
	private static void	SetBusy( Flags flg, bool enable ) {
		// Sets or clears only the one bit and leaves other pending requests untouched; with no
		// instance it does nothing.
		if ( s_instance ) {
			if ( enable) {
				s_instance.BusyFlgs |= 1u << (int)flg;
			} else {
				s_instance.BusyFlgs &= ~( 1u << (int)flg );
			}
		}
	}
	
	/// <summary>
	/// Holds the last result each status callback reported, one bit per Flags value. It is public
	/// and settable, so code outside this class can change it as well.
	/// </summary>
	public uint ValidFlgs { get; set; }
	private static void	ClearValid() {
		if ( s_instance ) { s_instance.ValidFlgs = 0; }
	}
	public static bool IsValid( Flags flg ) {
		// True only after the matching callback has reported success; before any callback, or with
		// no instance, it is false.
		return ( s_instance && 0 != ( s_instance.ValidFlgs & ( 1 << (int)flg ) ) );
	}
	private static void	SetValid( Flags flg, bool enable ) {
		if ( s_instance ) {
			if ( enable) {
				s_instance.ValidFlgs |= 1u << (int)flg;
			} else {
				s_instance.ValidFlgs &= ~( 1u << (int)flg );
			}
		}
	}
	
	private static bool IsSandbox{
		// Always false, so every plugin call that passes it sends false as its last argument.
		get{ return false; }
	}
	
	/// <summary>
	/// Reads and writes go to the instance field, so the count is 0 until Awake has run; in this
	/// class only GetUnreadCountCallback sets it.
	/// </summary>
	public static int UnreadCount {
		get {
			if ( s_instance ) { return s_instance.m_unreadCount; }
			return 0;
		}
		private set {
			if ( s_instance ) { s_instance.m_unreadCount = value; }
		}
	}
	
	private const string	REWARD_APPID		= "7";
	public const string		RECOMMEND_CATEGORYID = "jp.garvetra.tokimekirestaurant";
	/// <summary>
	/// Set by Awake. The static API reads state and the game object name through it, so a later
	/// Awake points it at the newer object.
	/// </summary>
	private static ApplilinkNetwork s_instance;
	private int m_unreadCount;
	
	void Awake()
	{
		s_instance = this;
	}
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	void OnApplicationPause( bool bPause )
	{
		// An APPEAR reply leaves an open call's busy bit set. Clearing all five open bits here is
		// the only way shown that resets them after an APPEAR, so the next open call is not
		// refused.
		if ( bPause ) {
			SetBusy( Flags.OPEN_REWARD_LIST, false );
			SetBusy( Flags.OPEN_RECOMMEND_LIST, false );
			SetBusy( Flags.OPEN_RECOMMEND_AD_SCREEN, false );
			SetBusy( Flags.OPEN_RECOMMEND_AD_AREA, false );
			SetBusy( Flags.OPEN_INTERSTITIAL, false );
		}
	}
	
	public static void Initialize()
	{
		// A second call while the first is still pending returns without calling the plugin.
		if ( IsBusy( Flags.INITIALIZE ) ) { return; }
		SetBusy( Flags.INITIALIZE, true );
		// The plugin receives the app id, this object's name and the callback method's name so the
		// reply reaches InitializeCallback; s_instance must already be set.
		AndroidPlugin.CallFunction(
			 "ApplilinkNetwork_Initialize",
			 REWARD_APPID,
			 s_instance.gameObject.name,
			 "InitializeCallback",
			 IsSandbox
		);
	}
	
	public void InitializeCallback( string result )
	{
		// Any reply other than exactly SUCCESS, including null, marks initialization as invalid.
		// Busy is cleared either way, so Initialize can be called again.
		if ( "SUCCESS" != result ) {
			SetValid( Flags.INITIALIZE, false );
		} else {
	        SetValid( Flags.INITIALIZE, true );
		}
		SetBusy( Flags.INITIALIZE, false );
	}
	
	public static void SetUserId( string user_id )
	{
		// No busy bit and no callback: the call is sent and nothing tracks its outcome.
		AndroidPlugin.CallFunction(
			"ApplilinkNetwork_SetUserId",
			user_id
		);
	}
	
	public static void GetRewardAdStatus()
	{
	    if ( IsBusy( Flags.REWARD_AD_STATUS ) ) { return; }
        SetBusy( Flags.REWARD_AD_STATUS, true );
        AndroidPlugin.CallFunction(
			"RewardNetwork_GetAdStatus",
			s_instance.gameObject.name,
            "GetRewardAdStatusCallback",
            IsSandbox
        );
	}
	public void GetRewardAdStatusCallback( string result )
	{
        // Only ENABLE counts as available; any other reply clears the bit.
        if ( "ENABLE" == result ) {
	        SetValid( Flags.REWARD_AD_STATUS, true );
        } else {
	        SetValid( Flags.REWARD_AD_STATUS, false );
        }
        SetBusy( Flags.REWARD_AD_STATUS, false );
	}

	public static void GetAllInstallFlg()
	{
	    if ( IsBusy( Flags.ALL_INSTALLFLG ) ) { return; }
        SetBusy( Flags.ALL_INSTALLFLG, true );
        AndroidPlugin.CallFunction(
			"RewardNetwork_GetAllInstallFlg",
			s_instance.gameObject.name,
            "GetAllInstallFlgCallback",
            IsSandbox
        );
	}
	public void GetAllInstallFlgCallback( string result )
	{
		// The sense is inverted: the bit is true when everything is already installed and false
		// when something installable remains. Any other reply leaves the previous value as it was.
		if ( "INSTALLABLE_EXIST" == result ) {
	        SetValid( Flags.ALL_INSTALLFLG, false );
		} else if ( "ALLREADY_INSTALLED" == result ) {
	        SetValid( Flags.ALL_INSTALLFLG, true );
		}
        SetBusy( Flags.ALL_INSTALLFLG, false );
	}
	
	public static void OpenRewardList( AdLocation adLocation )
	{
	    if ( IsBusy( Flags.OPEN_REWARD_LIST ) ) { return; }
        SetBusy( Flags.OPEN_REWARD_LIST, true );
        AndroidPlugin.CallFunction(
			"RewardNetwork_OpenAdScreen",
			getAdLocationString( adLocation ),
			s_instance.gameObject.name,
            "OpenRewardListCallback",
            IsSandbox
        );
	}
	public void OpenRewardListCallback( string result )
	{
		// APPEAR keeps the busy bit set while the list is shown, so further OpenRewardList calls
		// return early until OnApplicationPause clears it. Any other reply frees the bit at once.
		if ( "APPEAR" != result ) {
	        SetBusy( Flags.OPEN_REWARD_LIST, false );
		}
	}
	
	public static int GetInitializeFlg()
	{
		int ret = 0;
		// A synchronous call: the value comes straight back from the plugin, with no busy bit and
		// no callback.
		ret = AndroidPlugin.CallFunction<int>(
				"RewardNetwork_GetInitializeFlg"
		);
		return ret;
	}
	
	public static void GetRecommendAppListStatus()
	{
	    if ( IsBusy( Flags.RECOMMEND_APPLIST_STATUS ) ) { return; }
        SetBusy( Flags.RECOMMEND_APPLIST_STATUS, true );
        AndroidPlugin.CallFunction(
			"RecommendNetwork_GetAppListStatus",
			s_instance.gameObject.name,
            "GetRecommendAppListStatusCallback",
            IsSandbox
        );
	}
	public void GetRecommendAppListStatusCallback( string result )
	{
        // ENABLE sets the bit; DISABLE and any other reply both clear it. The same bit is read as
        // Flags.RECOMMEND.
        if ( "ENABLE" == result ) {
	        SetValid( Flags.RECOMMEND_APPLIST_STATUS, true );
        } else if ( "DISABLE" == result ) {
	        SetValid( Flags.RECOMMEND_APPLIST_STATUS, false );
		} else {
	        SetValid( Flags.RECOMMEND_APPLIST_STATUS, false );
		}
        SetBusy( Flags.RECOMMEND_APPLIST_STATUS, false );
	}
	
	public static void GetRecommendAdStatus( AdModel adModel )
	{
	    if ( IsBusy( Flags.RECOMMEND_AD_STATUS ) ) { return; }
        SetBusy( Flags.RECOMMEND_AD_STATUS, true );
        AndroidPlugin.CallFunction(
			"RecommendNetwork_GetAdStatus",
			(int)adModel,
			s_instance.gameObject.name,
            "GetRecommendAdStatusCallback",
            IsSandbox
        );
	}
	public void GetRecommendAdStatusCallback( string result )
	{
        // Same rule as the app list status: only ENABLE sets the bit.
        if ( "ENABLE" == result ) {
	        SetValid( Flags.RECOMMEND_AD_STATUS, true );
        } else if ( "DISABLE" == result ) {
	        SetValid( Flags.RECOMMEND_AD_STATUS, false );
		} else {
	        SetValid( Flags.RECOMMEND_AD_STATUS, false );
		}
        SetBusy( Flags.RECOMMEND_AD_STATUS, false );
	}
	
	public static void GetUnreadCount( AdModel adModel, AdLocation adLocation )
	{
		if ( IsBusy( Flags.UNREADCOUNT ) ) { return; }
        SetBusy( Flags.UNREADCOUNT, true );
        // The model is sent as its int value and the location as its ADL_ name.
        AndroidPlugin.CallFunction(
			"RecommendNetwork_GetUnreadCount",
			(int)adModel,
			getAdLocationString( adLocation ),
			s_instance.gameObject.name,
            "GetUnreadCountCallback",
            IsSandbox
        );
	}
	public void GetUnreadCountCallback( string result )
	{
		// A FAILED reply, or text that int.Parse rejects, keeps the previous count; a reply of "3"
		// stores 3. Busy is cleared in every case.
		if ( "FAILED" != result ) {
			// 変換できないと例外になるので、try で囲む.
			try {
			    int ret = int.Parse( result );
				UnreadCount = ret;
			} catch ( Exception ) {
			}
		}
        SetBusy( Flags.UNREADCOUNT, false );
	}
	
	public static void OpenRecommendList( AdLocation adLocation )
	{
	    if ( IsBusy( Flags.OPEN_RECOMMEND_LIST ) ) { return; }
        SetBusy( Flags.OPEN_RECOMMEND_LIST, true );
        AndroidPlugin.CallFunction(
			"RecommendNetwork_OpenAppList",
			getAdLocationString( adLocation ),
			s_instance.gameObject.name,
            "OpenRecommendListCallback",
            IsSandbox
        );
	}
	public void OpenRecommendListCallback( string result )
	{
		if ( "APPEAR" != result ) {
	        SetBusy( Flags.OPEN_RECOMMEND_LIST, false );
		}
	}
	
	public static void OpenRecommendAdScreen( AdModel adModel, AdLocation adLocation )
	{
	    if ( IsBusy( Flags.OPEN_RECOMMEND_AD_SCREEN ) ) { return; }
        SetBusy( Flags.OPEN_RECOMMEND_AD_SCREEN, true );
        AndroidPlugin.CallFunction(
			"RecommendNetwork_OpenAdScreen",
			(int)adModel,
			getAdLocationString( adLocation ),
			s_instance.gameObject.name,
            "OpenRecommendAdScreenCallback",
            IsSandbox
        );
	}
	public void OpenRecommendAdScreenCallback( string result )
	{
		// As with the other screens, APPEAR leaves the bit set until a pause clears it.
		if ( "APPEAR" != result ) {
	        SetBusy( Flags.OPEN_RECOMMEND_AD_SCREEN, false );
		}
	}
	
	/// <summary>
	/// Sent as its int value; DEFAULT is an alias of MIDDLE, so both send 0.
	/// </summary>
	public enum AdVerticalAlign : int {
		MIDDLE = 0,
		TOP    = 1,
		BOTTOM = 2,
		DEFAULT = MIDDLE,	// named by the game's files
	}
	
	public static void OpenRecommendAdArea(
		Rect           rect,
		AdModel        adModel,
		AdLocation     adLocation,
		AdVerticalAlign advalign
	) {
        // Unlike the other open calls there is no busy guard, so every call reaches the plugin.
        // The rect values are cast to int, which drops fractions, so an x of 10.7 is sent as 10.
        AndroidPlugin.CallFunction(
			"RecommendNetwork_OpenAdArea",
			(int)rect.x,
			(int)rect.y,
			(int)rect.width,
			(int)rect.height,
			(int)adModel,
			getAdLocationString( adLocation ),
			(int)advalign,
			s_instance.gameObject.name,
            "OpenRecommendAdAreaCallback",
            IsSandbox
        );
	}
	/// <summary>
	/// The reply is received and ignored; no flag tracks the ad area.
	/// </summary>
	public void OpenRecommendAdAreaCallback( string result )
	{
	}
	
	public static void CloseRecommendAdArea()
	{
        AndroidPlugin.CallFunction(
			"RecommendNetwork_CloseAdArea"
        );
	}

	public static void SetRecommendAreaVisible( bool visible )
	{
        AndroidPlugin.CallFunction(
			"RecommendNetwork_SetAreaVisible",
			visible
        );
	}

	public static void OpenInterstitial( AdLocation adLocation )
	{
	    if ( IsBusy( Flags.OPEN_INTERSTITIAL ) ) { return; }
        SetBusy( Flags.OPEN_INTERSTITIAL, true );
        AndroidPlugin.CallFunction(
			"RecommendNetwork_OpenInterstitial",
			getAdLocationString( adLocation ),
			s_instance.gameObject.name,
            "OpenInterstitialCallback",
            IsSandbox
        );
	}
	public void OpenInterstitialCallback( string result )
	{
		if ( "APPEAR" != result ) {
	        SetBusy( Flags.OPEN_INTERSTITIAL, false );
		}
	}

	public static void GetInterstitialStatus()
	{
	    if ( IsBusy( Flags.INTERSTITIAL_STATUS ) ) { return; }
        SetBusy( Flags.INTERSTITIAL_STATUS, true );
        AndroidPlugin.CallFunction(
			"RecommendNetwork_GetInterstitialStatus",
			s_instance.gameObject.name,
            "GetInterstitialStatusCallback",
            IsSandbox
        );
	}
	public void GetInterstitialStatusCallback( string result )
	{
        // Only ENABLE marks interstitials as available; anything else clears the bit.
        if ( "ENABLE" == result ) {
	        SetValid( Flags.INTERSTITIAL_STATUS, true );
        } else if ( "DISABLE" == result ) {
	        SetValid( Flags.INTERSTITIAL_STATUS, false );
		} else {
	        SetValid( Flags.INTERSTITIAL_STATUS, false );
		}
        SetBusy( Flags.INTERSTITIAL_STATUS, false );
	}

	public static void PostAnalysisData( string resultId )
	{
		// There is no busy check: each call sets the bit and reaches the plugin, and the first
		// callback to arrive clears it even if other posts are still pending.
		SetBusy( Flags.POST_ANALYSIS_DATA, true );
		AndroidPlugin.CallFunction(
			"AnalysisNetwork_PostAnalysisData",
			resultId,
			s_instance.gameObject.name,
			"PostAnalysisDataCallback",
			IsSandbox
		);
	}
	public void PostAnalysisDataCallback( string result )
	{
		SetBusy( Flags.POST_ANALYSIS_DATA, false );
	}
	
	public static void ReleaseDelegate()
	{
	}
}
