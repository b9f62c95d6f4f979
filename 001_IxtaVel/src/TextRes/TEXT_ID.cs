namespace TextRes
{
    /// <summary>
    /// Each value packs a text-file block and an entry index: the block is the value divided by
    /// 65536 (the upper 16 bits), and the entry is the value modulo 65536 (the lower 16 bits). For
    /// example, 2097153 is block 32, entry 1. The uint base keeps every block number positive.
    /// </summary>
    public enum TEXT_ID : uint 
    {
        /// <summary>
        /// Offset 0 of each block is reserved as a *_NULL entry, and real lines start at offset 1.
        /// This entry is also the enum's default value.
        /// </summary>
        TXT_UI_COMMON_NULL = 0,
        /// <summary>
        /// Common-label entries sit in block 0 at offsets 1 upward. New common labels must stay
        /// below 65536, or they would spill into the login block.
        /// </summary>
        TXT_UI_CMN_INPUT = 1,
        TXT_UI_CMN_DATA_EMPTY = 2,
        TXT_UI_CMN_DATA_DATE = 3,
        TXT_UI_CMN_DATA_BIRTHDAY = 4,
        TXT_UI_CMN_DATA_NUM_OF_PEAPLE = 5,
        TXT_UI_CMN_DATA_LEVEL = 6,
        TXT_UI_CMN_LISTNULL = 7,
        TXT_UI_CMN_DATA_NUM_OF_ITEM = 8,
        TXT_UI_CMN_DATA_INFINITY = 9,
        TXT_UI_CMN_DATA_NUM_OF_FOODS = 10,//●×××/×××
	    TXT_UI_CMN_DATA_DATETIME	= 11,// 更新時間
	    TXT_UI_CMN_SOUND_MARK		= 12,//『』
        TXT_UI_CMN_COIN				= 13,//コイン
	    TXT_UI_CMN_YEN				= 14,//円
	    TXT_UI_CMN_RICH				= 15,//売り上げ単位
	    TXT_UI_CMN_JUWEL			= 16,//ルビー
	    TXT_UI_CMN_GOOGLEPLAY		= 17,//Google Play　※Android用
	    TXT_UI_CMN_KIWI				= 18,//KIWI! ※Android用
	    TXT_UI_CMN_FLOWER_POINT		= 19,// 花園ポイント
	    TXT_UI_CMN_DISCONTINUED		= 20,
	    TXT_UI_CMN_NO_PLUSPASS			= 21, //プラスパス（未加入）
	    TXT_UI_CMN_MYGAMECITY			= 22, //マイゲームシティ
	    TXT_UI_CMN_GAMECITYCOIN			= 23, //ゲームシティコイン ×××
		TXT_UI_CMN_LOCAL_NOTIFICATION_TITLE_ANDROID	= 24, //プッシュ通知メインタイトル
		TXT_UI_CMN_NOTIFICATION_HPRECOVER_MESSAGE_ANDROID = 25,//プッシュ通知ハートメッセージ
		TXT_UI_CMN_NOTIFICATION_HPRECOVER_MESSAGE_IPHONE = 26, //プッシュ通知Hpメッセージ
		/// <summary>
		// UI/ UI/ userIdInput.txt
		/// </summary>
	    TXT_UI_LOGIN_NULL = 65536,
        TXT_UI_INPUT_PROFILE = 65537,
        TXT_UI_INPUT_PROFILE_ITEM_NAME = 65538,
        TXT_UI_INPUT_PROFILE_ITEM_BIRTHDAY = 65539,
        TXT_UI_INPUT_INVITECODE = 65540,
        TXT_UI_INPUT_INVITECODE_ITEM_CODE = 65541,
        TXT_UI_SELECT_KIWILOGIN_ANDROID = 65542,
        TXT_UI_SELECT_KIWILOGIN_IOS = 65543,
        TXT_UI_SELECT_KIWILOGIN_BTN_NOT_LOGIN = 65544,
        TXT_UI_SELECT_KIWILOGIN_BTN_LOGIN = 65545,
        TXT_UI_INPUT_PLUSSPASS = 65546,
        TXT_UI_INPUT_PLUSPASS_ITEM_ID = 65547,
        TXT_UI_INPUT_PLUSPASS_ITEM_SECURITY = 65548,
		/// <summary>
		/// This entry is still inside block 1 at offset 13 (65549 - 65536). The numbering simply
		/// continues from the previous line.
		/// </summary>
		TXT_UI_CHECK_CONTINUOUSDATA = 65549, //UI/ userIdInput.txt
		TXT_UI_CHECK_CONTINUOUSDATA_ITEM_PLAYER = 65550, //UI/ userIdInput.txt
		TXT_UI_CHECK_CONTINUOUSDATA_ITEM_NAME = 65551, //UI/ userIdInput.txt
		TXT_UI_CHECK_CONTINUOUSDATA_ITEM_LEVEL = 65552, //UI/ userIdInput.txt
		TXT_UI_SELECT_INPUT_FRIENDCODE_MSG = 65553, //UI/ userIdInput.txt
		TXT_UI_SELECT_INPUT_FRIENDCODE_BTN_NOT_INPUT = 65554, //UI/ userIdInput.txt
		TXT_UI_SELECT_INPUT_FRIENDCODE_BTN_INPUT = 65555, //UI/ userIdInput.txt
		TXT_UI_SELECT_INPUT_FRIENDCODE_CONFIRM = 65556, //UI/ userIdInput.txt

        /// <summary>
        // UI/ UI/ resutant.txt
        /// </summary>
        TXT_UI_RESTAURANT_NULL = 131072,//UI/ UI/ resutant.txt

        TXT_UI_QUEST_SUCCESS_COMMNENT = 131073,//UI/ UI/ resutant.txt
        TXT_UI_QUEST_FAILED_COMMENT = 131074,//UI/ UI/ resutant.txt
        TXT_UI_LEVELUP = 131075,//UI/ UI/ resutant.txt
        BUTLER_NO_ITEM = 131076,
        BUTLER_SURVIVAL_NO_ITEM_AND_RICH = 131077,

        /// <summary>
        // UI/ UI/ idol.txt
        /// </summary>
        TXT_UI_IDOL_NULL = 196608,//UI/ UI/ idol.txt

        TXT_UI_IDOLEVENT = 196609,//UI/ UI/ idol.txt
        TXT_UI_SKINSHIP_EXPLAIN = 196610,//UI/ UI/ idol.txt

        /// <summary>
        // UI/ UI/ profile.txt
        /// </summary>
        TXT_UI_PROFILE_NULL = 262144,//UI/ UI/ profile.txt

        TXT_UI_PROFILE_COLUMN_PLAYER = 262145,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_NAME = 262146,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_LEVEL = 262147,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_COLUMN_SHOP = 262148,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_SHOPNAME = 262149,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_COLUMN_IDOL = 262150,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_LAST_VOTED = 262151,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_FANCLUBRANK = 262152,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_COLUMN_FRIEND = 262153,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_NUMOFFRIENDS = 262154,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_NUMOFEATING = 262155,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_EDIT_NAME = 262156,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_EDIT_SHOPNAME = 262157,//UI/ UI/ profile.txt
        TXT_UI_MYCOMMENT_SITUATION_1 = 262158,//UI/ UI/ profile.txt
        TXT_UI_MYCOMMENT_SITUATION_2 = 262159,//UI/ UI/ profile.txt
        TXT_UI_MYCOMMENT_SITUATION_3 = 262160,//UI/ UI/ profile.txt
        TXT_UI_MYCOMMENT_SITUATION_4 = 262161,//UI/ UI/ profile.txt

        TXT_UI_MYCOMMENT_DEFAULT_1 = 262162,//UI/ UI/ profile.txt
        TXT_UI_MYCOMMENT_DEFAULT_2 = 262163,//UI/ UI/ profile.txt
        TXT_UI_MYCOMMENT_DEFAULT_3 = 262164,//UI/ UI/ profile.txt
        TXT_UI_MYCOMMENT_DEFAULT_4 = 262165,//UI/ UI/ profile.txt

        TXT_UI_MYCOMMENT_EDIT = 262166,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_BIRTHDAY = 262167,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_GREETING = 262168,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_OPENINGDATE = 262169,//UI/ UI/ profile.txt
        TXT_UI_PROFILE_ITEM_SPECIALTIES = 262170,//UI/ UI/ profile.txt
        /// <summary>
        /// From here on, entries stay in block 4 even though they lack the file tag. Only the value
        /// decides the block.
        /// </summary>
        TXT_UI_PROFILE_ITEM_NUMOFMENU = 262171,
        TXT_UI_PROFILE_DATA_NUMOFMENU = 262172,
        TXT_UI_PROFILE_ITEM_DISH_LATELY_COOKED = 262173,
        TXT_UI_PROFILE_ITEM_FURNITURE_LATELY_GOT = 262174,
        TXT_UI_PROFILE_COLUMN_RANK = 262175,
        TXT_UI_PROFILE_ITEM_RANK = 262176,
        TXT_UI_PROFILE_ITEM_FAVORITE_IDOL = 262177,
        TXT_UI_PROFILE_ITEM_TOTAL_FLOWER_POINT = 262178,
        TXT_UI_PROFILE_COLUMN_TERM_FLOWER_POINT = 262179,
        TXT_UI_PROFILE_ITEM_TERM_TOTAL_FLOWER_POINT = 262180,
        TXT_UI_PROFILE_ITEM_TERM_FLOWER_POINT = 262181,
        TXT_UI_PROFILE_ITEM_TERM_FLOWER_POINT_OTHRES = 262182,
        TXT_UI_PROFILE_UNAVAILABLE_FLOWER_POINT = 262183,

		/// <summary>
		/// These two layout-name entries are profile.txt offsets 40 and 41 and are still in block
		/// 4.
		/// </summary>
		TXT_UI_PROFILE_EDIT_LAYOUTNAME = 262184, 	// 【UI/ UI/ profile.txt】レイアウト初期化ダイアログ
		TXT_UI_PROFILE_EDIT_LAYOUTNAME_WARNNING = 262185,//【UI/ UI/ profile.txt】レイアウトを初期化しました。
				
        /// <summary>
        // UI/ UI/ cook.txt
        /// </summary>
        TXT_UI_COOK_NULL = 327680,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_LOCKED_BY_QUEST = 327681,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_LOCKED_BY_LEVEL = 327682,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_LISTNULL = 327683,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_LOCKED_BY_COOKING_STOVE = 327684,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_LOCKED_BY_CHOPPING_BOARD = 327685,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_LOCKED_BY_UNKOWN_QUEST = 327686,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_LOCKED_BY_CLEARED = 327687,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_EXPLANATION = 327688,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_TYPE_DEFAULT = 327689,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_TYPE_COST = 327690,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_TYPE_NEW = 327691,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_TYPE_GOURMET = 327692,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_TYPE_RARELITY = 327693,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_TYPE_LEVEL = 327694,//UI/ UI/ cook.txt
        TXT_UI_RECIPE_SORT_TYPE_RICH = 327695,//UI/ UI/ cook.txt

        /// <summary>
        // UI/ UI/ itemStore.txt
        /// </summary>
        TXT_UI_ITEMSTORE_NULL = 393216,//UI/ UI/ itemStore.txt 
        TXT_UI_ITEMSTORE_LOCKED_BY_PERIOD = 393217,//UI/ UI/ itemStore.txt 
        TXT_UI_ITEMSTORE_LOCKED_BY_SOLDOUT = 393218,//UI/ UI/ itemStore.txt 
        TXT_UI_ITEMSTORE_LOCKED_BY_LIMIT = 393219,//UI/ UI/ itemStore.txt 
        TXT_UI_ITEMSTORE_NOTUSE = 393220,//UI/ UI/ itemStore.txt 

        /// <summary>
        // UI/ UI/ layout.txt
        /// </summary>
        TXT_UI_LAYOUT_NULL = 458752,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_LOCKED_BY_QUEST = 458753,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_LOCKED_BY_LEVEL = 458754,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_LISTNULL = 458755,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_INTERIOR_QUICKCHECK1 = 458756,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_INTERIOR_QUICKCHECK2 = 458757,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_ROMMSIZE_QUICKCHECK1 = 458758,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_ROOMSIZE_QUICKCHECK2 = 458759,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_ROOMSIZE_QUICKCHECK3 = 458760,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_LOCKED_BY_PERIOD = 458761,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_LOCKED_BY_NULLQUEST = 458762,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_FURNITURE_IN_STOCK = 458763,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_FURNITURE_SELL_FOR_RICH = 458764,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_FURNITURE_SELL_FOR_JUWEL = 458765,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_FURNITURE_NOT_ON_SALE = 458766,//UI/ UI/ layout.txt
		TXT_UI_LAYOUT_FURNITURE_IN_STOCK_B = 458767,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_WORD = 458768, //UI/ UI/ layout.txt
        TXT_UI_LAYOUT_NOW_WORD = 458769,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_CHANGE_TO_SAVE = 458770,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_CHANGE_TO_SAVE_WARNING = 458771,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_CHANGE_TO_LOAD = 458772,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_CHANGE_TO_LOAD_WARNING = 458773,//UI/ UI/ layout.txt
		TXT_UI_LAYOUT_UNABLE_UNLOCK_SLOT = 458774,  // レイアウトセーブ不可メッセージ
        TXT_UI_LAYOUT_SAVE_WARNING_BEFORE_INPUT = 458775,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_SAVE_WARNING_AFTER_INPUT = 458776,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_SAVE_OVERIDE_WARNING_BEFORE_INPUT = 458777,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_SAVE_OVERIDE_WARNING_AFTER_INPUT = 458778,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_SORT_EXPLANATION = 458779,//UI/ UI/ layout.txt        
        TXT_UI_LAYOUT_IDOL_GOODS_SORT_EXPLANATION = 458780,//UI/ UI/ layout.txt
        TXT_UI_LAYOUT_SORT_TYPE_DEFAULT = 458781,
        TXT_UI_LAYOUT_SORT_TYPE_COST = 458782,
        TXT_UI_LAYOUT_SORT_TYPE_NEW = 458783,
        TXT_UI_LAYOUT_SORT_TYPE_RARITY = 458784,
        TXT_UI_LAYOUT_SORT_TYPE_RICH = 458785,
        TXT_UI_LAYOUT_SORT_TYPE_GENRE = 458786,
        TXT_UI_LAYOUT_LOAD_RESET = 458787,										// レイアウト上書き禁止エラー

        /// <summary>
        // UI/ UI/ mainMenu.txt
        /// </summary>
        TXT_UI_MAINMENU_NULL = 524288,//UI/ UI/ mainMenu.txt

        /// <summary>
        // UI/ UI/ quest.txt
        /// </summary>
        TXT_UI_QUEST_LISTNULL = 524289,//UI/ UI/ quest.txt
        TXT_UI_QUEST_ITEM_REWARD = 524290,//UI/ UI/ quest.txt
        TXT_UI_QUEST_ITEM_REWARD_RECIPE = 524291,//UI/ UI/ quest.txt
        TXT_UI_QUEST_ITEM_REWARD_FURNITURE = 524292,//UI/ UI/ quest.txt

        /// <summary>
        // UI/ UI/ friend.txt
        /// </summary>
        TXT_UI_FRIEND_LISTNULL = 524293,//UI/ UI/ friend.txt
        TXT_UI_FRIENDRECIEVE_LISTNULL = 524294,//UI/ UI/ friend.txt
        TXT_UI_FRIENDREQUEST_LISTNULL = 524295,//UI/ UI/ friend.txt
        TXT_UI_FOOTMARK_LISTNULL = 524296,//UI/ UI/ friend.txt
        TXT_UI_BLACK_LISTNULL = 524297,//UI/ UI/ friend.txt

        /// <summary>
        /// The config labels also take block-8 offsets (10 to 13), even though they are tagged with
        /// friend.txt.
        /// </summary>
        TXT_UI_CONFIG_ITEM_VIBRATION = 524298,//UI/ UI/ friend.txt
        TXT_UI_CONFIG_ITEM_MESSAGESPEED = 524299,//UI/ UI/ friend.txt
        TXT_UI_CONFIG_ITEM_PURCHASE_TYPE = 524300,//UI/ UI/ friend.txt
        TXT_UI_BGM = 524301,//UI/ UI/ friend.txt

        TXT_UI_FRIENDCODE_BTN = 524302,//UI/ UI/ friend.txt
        TXT_UI_FRIENDCODE_REVIEW = 524303,//UI/ UI/ friend.txt
        TXT_UI_FRIENDNODE_SENTENCE = 524304,//UI/ UI/ friend.txt
        TXT_UI_FRIENDCODE_EXPLAIN = 524305,//UI/ UI/ friend.txt
        TXT_UI_EDIT_SECURITYCODE = 524306,//UI/ UI/ friend.txt

        TXT_UI_PLUSPASS_EXPLAIN = 524307,//UI/ UI/ friend.txt
        TXT_UI_PLUSPASS_BTN = 524308,//UI/ UI/ friend.txt

        /// <summary>
        // UI/ UI/ quest.txt
        /// </summary>
        TXT_UI_QUEST_ITEM_REWARD_ITEM = 524309,//UI/ UI/ quest.txt
        TXT_UI_QUEST_ITEM_REWARD_EVENT = 524310,//UI/ UI/ quest.txt

        /// <summary>
        // UI/ UI/ friend.txt
        /// </summary>
        TXT_UI_FRIENDCODE_INPUT = 524311,//UI/ UI/ friend.txt
        TXT_UI_FRIENDCODE_CONFIRM = 524312,//UI/ UI/ friend.txt

		/// <summary>
		/// This entry has no file tag. By value it is block 8, offset 25.
		/// </summary>
		TXT_UI_INPUT_REGISTCODE = 524313,

        /// <summary>
        // UI/ UI/ album.txt
        /// </summary>
        TXT_UI_ALBUM_ETC = 524314,//UI/ UI/ album.txt
        TXT_UI_ALBUM_EVENT_LISTNULL = 524315,//UI/ UI/ album.txt

        /// <summary>
        // UI/ UI/ friend.txt
        /// </summary>
        TXT_UI_SET_SECURITYCODE = 524316,//UI/ UI/ friend.txt

        /// <summary>
        // UI/ UI/ notification.txt
        /// </summary>
        TXT_UI_CONFIG_ITEM_BGMONOFF = 524317,//UI/ UI/ notification.txt
        TXT_UI_CONFIG_NOTIFICATION_NOTIFICATION = 524318,//UI/ UI/ notification.txt
        TXT_UI_CONFIG_NOTIFICATION_HPRECOVER = 524319,//UI/ UI/ notification.txt
        TXT_UI_CONFIG_NOTIFICATION_CAUTION = 524320,//UI/ UI/ notification.txt
        TXT_UI_CONFIG_NOTIFICATION_CAUTION_ANDROID = 524321,//UI/ UI/ notification.txt
        OPTION_BGM = 524322,
        OPTION_MESSAGE_SPEED = 524323,
        OPTION_NOTIFICATION_CAUTION = 524324,
        OPTION_VIBRATION = 524325,
        TXT_FRIENDCODE_INPUT_1 = 524326,
        TXT_FRIENDCODE_MESSAGE_REGISTERYES = 524327,
        TXT_FRIENDCODE_WINDOW_1 = 524328,
        TXT_FRIENDCODE_WINDOW_2 = 524329,
        TXT_FRIENDCODE_WINDOW_3 = 524330,
        TXT_FRIENDCODE_WINDOW_4 = 524331,
        TXT_MAIN_USERINFO_1 = 524332,

        /// <summary>
        // UI/ UI/ odekake.txt
        /// </summary>
        TXT_UI_ODEKAKE_NULL = 589824,//UI/ UI/ odekake.txt
        TXT_UI_ODEKAKE_INFORMATION = 589825,//UI/ UI/ odekake.txt

        /// <summary>
        // UI/ UI/ ranking.txt
        /// </summary>
		TXT_UI_RANKING_LISTNULL = 589826,//UI/ UI/ ranking.txt
		
		/// <summary>
		// UI/ UI/ gousei.txt
		/// </summary>
		TXT_UI_GOUSEI_NULL					= 655360,
		TXT_UI_GOUSEI_QUICKCHECK			= 655361,
		TXT_UI_GOUSEI_NOTENOUGH				= 655362,
		TXT_UI_GOUSEI_NOTMORE				= 655363,
		TXT_UI_GOUSEI_NOTBASE				= 655364,
		TXT_UI_GOUSEI_NOTMATERIAL			= 655365,
		TXT_UI_GOUSEI_LIMIT					= 655366, //成功したあとだすエラー
		
		/// <summary>
// UI/ UI/ gacha.txt
/// </summary>
		TXT_UI_GACHA_NULL					= 720896,
		TXT_UI_GACHA_QUICKCHECK				= 720897,
		TXT_UI_GACHA_NOTENOUGH				= 720898,
		TXT_UI_GACHA_NO_HISTORY				= 720899, // ×あなたの引き当て履歴
		TXT_UI_GACHA_HISTORY_TIME			= 720900, // 履歴取得時間
		TXT_UI_GACHA_HISTORY_NAME			= 720901, // 履歴表示名フォーマット
		TXT_UI_GACHA_HISTORY_RARITY_SSSR	= 720902, // SSSR表示文言
		TXT_UI_GACHA_HISTORY_RARITY_SSR		= 720903, // SSR表示文言
		TXT_UI_GACHA_HISTORY_RARITY_SR		= 720904, // SR表示文言
		TXT_UI_GACHA_HISTORY_RARITY_R		= 720905, // R表示文言
		TXT_UI_GACHA_HISTORY_RARITY_NORMAL	= 720906, // 表示文言
		TXT_UI_GACHA_RECIPE_MAX_NUM			= 720907, // × 最大数
		TXT_UI_GACHA_QUICKCHECK_J			= 720908, // チケットガチャ　メッセージ
		TXT_UI_GACHA_QUICKCHECK_FREE		= 720909, // 無料遊皇　メッセージ
		TXT_UI_GACHA_QUICKCHECK2			= 720910, // 確認ダイアログ
		TXT_UI_GACHA_HISTORY_NOTES			= 720911, // メモ
		
		/// <summary>
		// UI/ UI/ Boss.txt
		/// </summary>
		TXT_UI_BOSS_NULL							= 786432,
		TXT_UI_BOSS_SIGNUP							= 786433, // 受付 
		/// <summary>
		/// The trailing underscore is part of the name as written. Code must refer to it exactly as
		/// TXT_UI_BOSS_HINT_.
		/// </summary>
		TXT_UI_BOSS_HINT_							= 786434,
		TXT_UI_BOSS_HINT_ALL						= 786435, // 全店舗共通すご録					
		TXT_UI_BOSS_HINT_WA							= 786436, // 和風のアドバイス					
		TXT_UI_BOSS_HINT_YOU						= 786437, // 洋風のアドバイス					
		TXT_UI_BOSS_HINT_CHUU						= 786438, // 中華のアドバイス					
		TXT_UI_BOSS_HINT_OTHER						= 786439, // その他のアドバイス				
		TXT_UI_BOSS_HINT_DLINK						= 786440, // Lv.Xxxの掲示物の解放条件
		TXT_UI_BOSS_HINT_LEVEL1						= 786441, //【Lv.1】の掲示物の解放条件		
		TXT_UI_BOSS_HINT_LEVEL2						= 786442, //【Lv.2】の掲示物の解放条件		
		TXT_UI_BOSS_HINT_LEVEL3						= 786443, //【Lv.3】の掲示物の解放条件		
		TXT_UI_BOSS_HINT_LEVEL4						= 786444, //【Lv.4】の掲示物の解放条件		
		TXT_UI_BOSS_HINT_LEVEL5						= 786445, //【Lv.5】の掲示物の解放条件		
		TXT_UI_BOSS_QUESTFAILURE_DISREPUTE			= 786446, // クエスト失敗
		TXT_UI_BOSS_QUESTFAILURE_DISSATISFACTION	= 786447, // 売上で失敗
		TXT_UI_BOSS_QUESTSUCCSES					= 786448, // クエスト成功
		TXT_UI_BOSS_QUESTGIVEUP_MENU				= 786449, // テーマ料理放棄メニュー項目
		TXT_UI_BOSS_QUESTGIVEUP_BUTTON				= 786450, // やめる
		TXT_UI_BOSS_QUESTCANCEL_BUTTON				= 786451, // 続ける
		TXT_UI_BOSS_QUESTSTATUS1					= 786452, // フェバーゲージ状態
		TXT_UI_BOSS_QUESTSTATUS2					= 786453, // リズムでエンカウント状態
		TXT_UI_BOSS_QUESTSTATUS3					= 786454, // リズム
		TXT_UI_BOSS_QUESTSTATUS4					= 786455, // 売上
		TXT_UI_BOSS_QUESTSTATUS5					= 786456, // 料理人
		TXT_UI_BOSS_QUESTSTATUS6					= 786457, // 投げ込み食材ストック
		TXT_UI_BOSS_QUESTSTATUS7					= 786458, // ボスの名前が※の時
		TXT_UI_BOSS_QUESTSTATUS8					= 786459, // 残り時間
		TXT_UI_BOSS_QUESTTIMELIMIT					= 786460, // ボスクエストの制限時間
		TXT_UI_BOSS_QUESTBOSSERROR					= 786461, // ボスの出現台帳が０件だった時のメッセージ
		TXT_UI_BOSS_QUESTSCONTINUE_NOTENOUGH		= 786462, // ルビーが足りない時
		TXT_UI_BOSS_QUESTSCONTINUE_QUICKCHECK_JEWEL	= 786463, // ルビー   続行ダイアログ
		TXT_UI_BOSS_QUESTSCONTINUE_QUICKCHECK_TICKET= 786464, // 回数券 続行ダイアログ
		TXT_UI_BOSS_QUESTERROR						= 786465, // もう挑戦できないと店長に怒られる
		TXT_UI_BOSS_FIRE_IDOL_EMPLOYEE				= 786466, // もう挑戦できないと店長に怒られる
		TXT_UI_BOSS_QUESTSCONTINUE_NOTENOUGH_JEWEL	= 786467, // ルビーが足りない時
		TXT_UI_BOSS_QUESTSCONTINUE_NOTENOUGH_TICKET	= 786468, // 回数券が足りない時
		TXT_UI_BOSS_TRY_NUM_CAUTION					= 786469, // 残挑戦回数注意文言
		TXT_UI_BOSS_CLEAR_COUNT						= 786470, // １日にクリアできる回数
		TXT_UI_BOSS_CLEAR_COUNT_LIMITED				= 786471, // １日にクリアできる回数（回数に制限あり）
		TXT_UI_BOSS_UNKOWN_BOSS_NAME				= 786472, // 出現確率が低くて店にいないのでボスの名前が※の時のフレーズ
		TXT_UI_BOSS_RESET_TRY_COUNT_CAUTION_TEXT1	= 786473, // チャレンジ回数購入時の注意文言（クエスト挑戦回数回復繋がり）
		TXT_UI_BOSS_RESET_TRY_COUNT_CAUTION_TEXT2	= 786474, // チャレンジ回数購入時の注意文言（クエスト挑戦回数回復繋がり（雑談用））
		TXT_UI_BOSS_GIVEUP_THEME_COOKING_BOSS		= 786475, // （ボスクエストに限ったテーマ料理放棄エラー）
		
		/// <summary>
        // UI/ UI/ stamp.txt
        /// </summary>
		
		TXT_UI_STAMP_NULL							= 851968,
		TXT_UI_STAMP_MSSAGE							= 851969,
		TXT_UI_STAMP_ITEMGET						= 851970,
		
		/// <summary>
        // UI/ UI/ present.txt
        /// </summary>
		TXT_UI_PRESENT_NULL							= 917504,// 本日のプレゼントはありません
		TXT_UI_PRESENT_DISPLAY_LIMIT				= 917505,// 履歴は過去３０日分を表示しています
		TXT_UI_PRESENT_MAX_NUM_FMT					= 917506,// 受取上限：××個（所持 ××個）

		/// <summary>
        // UI/ UI/ stamp.txt
        /// </summary>
		TXT_UI_EXCHANGE_NULL						= 983040,
		TXT_UI_EXCHANGE_TOTAL						= 983041,
		TXT_UI_EXCHANGE_CAUTION						= 983042,
		TXT_UI_EXCHANGE_CONFIRM						= 983043,
		TXT_UI_EXCHANGE_STAMP_OVER					= 983044,
		TXT_UI_EXCHANGE_CONFIRM_WARNNING			= 983045, //【UI/ UI/ stamp.txt】警告ダイアログ



        /// <summary>
        // DialogText/ System.txt
        /// </summary>
        TXT_DIALOG_SYSTEM_NULL = 2097152,//DialogText/ System.txt

        /// <summary>
        /// System dialogs fill block 32 from offset 1 up to offset 120 (2097272).
        /// </summary>
        TXT_DLG_USE_ITEM = 2097153,
        TXT_DLG_COMPLETE_UPDATE = 2097154,//DialogText/ System.txt
        TXT_DLG_SELECT_NEWGAME = 2097155,//DialogText/ System.txt
        TXT_DLG_INVITECODE_COMPLETE = 2097156,//DialogText/ System.txt
        TXT_DLG_UNUSABLE_KITCHEN = 2097157,//DialogText/ System.txt
        TXT_DLG_OVER_VOLUME = 2097158,//DialogText/ System.txt
        TXT_DLG_COMPLETE_CHARGE = 2097159,//DialogText/ System.txt
        TXT_DLG_CONFIRM_STORING_STAND = 2097160,//DialogText/ System.txt
        TXT_DLG_CONFIRM_EXPANDING = 2097161,//DialogText/ System.txt
        TXT_DLG_CONFIRM_NARROWING = 2097162,//DialogText/ System.txt
        TXT_DLG_COMPLETE_NARROWING = 2097163,//DialogText/ System.txt
        TXT_DLG_COMPLETE_EATING = 2097164,//DialogText/ System.txt
        TXT_DLG_NEXT_EATABLE_TIME = 2097165,//DialogText/ System.txt
        TXT_DLG_CONFIRM_REQFRIEND = 2097166,//DialogText/ System.txt
        TXT_DLG_COMPLETE_REQFRIEND = 2097167,//DialogText/ System.txt
        TXT_DLG_CONFIRM_ANNULLING_FRIEND = 2097168,//DialogText/ System.txt
        TXT_DLG_CONFIRM_CONCENTING_REQUEST = 2097169,//DialogText/ System.txt
        TXT_DLG_CONFIRM_DISSENTING_REQUEST = 2097170,//DialogText/ System.txt
        TXT_DLG_CONFIRM_CANCELLING_REQUEST = 2097171,//DialogText/ System.txt
        TXT_DLG_CONFIRM_BLACK = 2097172,//DialogText/ System.txt
        TXT_DLG_COMPLETE_BLACK = 2097173,//DialogText/ System.txt
        TXT_DLG_CONFIRM_ANNULLING_BLACK = 2097174,//DialogText/ System.txt
        TXT_DLG_CONFIRM_ENTER_IDOLTV = 2097175,//DialogText/ System.txt
        TXT_DLG_PROMOTE_IDOLBATTLE = 2097176,//DialogText/ System.txt
        TXT_DLG_COMPLETE_ANNULLING_FRINED = 2097177,//DialogText/ System.txt
        TXT_DLG_COMPLETE__CONCENTING_REQUEST = 2097178,//DialogText/ System.txt
        TXT_DLG_COMPLETE_DISSENTING_REQUEST = 2097179,//DialogText/ System.txt
        TXT_DLG_COMPLETE_CANCELLING_REQUEST = 2097180,//DialogText/ System.txt
        TXT_DLG_COMPLETE_ANNULLING_BLACK = 2097181,//DialogText/ System.txt
        TXT_DLG_COMPLETE_GETTING_BONUS = 2097182,//DialogText/ System.txt
        TXT_DLG_GET_TOKIMEKICHANNEL_ITEM = 2097183,//DialogText/ System.txt
        TXT_DLG_UPDATE_ACHIEVEMENT_LIST = 2097184,//DialogText/ System.txt
        TXT_DLG_START_DOWNLOAD = 2097185,//DialogText/ System.txt
        TXT_DLG_WHAT_ACHIEVE = 2097186,//DialogText/ System.txt
        TXT_DLG_INCREASE_POWERMAX = 2097187,//DialogText/ System.txt
        TXT_DLG_RECOVER_POWER = 2097188,//DialogText/ System.txt
        TXT_DLG_INCREASE_FRIENDMAX = 2097189,//DialogText/ System.txt
        TXT_DLG_ABOUT_INQUIRY = 2097190,//DialogText/ System.txt
        TXT_DLG_CONFIRM_CANCELLING_LAYOUT = 2097191,//DialogText/ System.txt
        TXT_DLG_CONFIRM_DELETING_INFORMATION = 2097192,//DialogText/ System.txt
        TXT_DLG_COMPLETE_DELETING_INFORMATION = 2097193,//DialogText/ System.txt
        TXT_DLG_COMPLETE_GETTING_PRESENT = 2097194,//DialogText/ System.txt
        TXT_DLG_CONFIRM_CANCELING_SETTING_FURNITURES = 2097195,//DialogText/ System.txt
		/// <summary>
		/// The purchase-confirmation data lines 1 to 5 take consecutive offsets 44 to 48 in block
		/// 32.
		/// </summary>
		TXT_DLG_CONFIRM_BUYING_FURNITURES			= 2097196,
		TXT_DLG_CONFIRM_BUYING_FURNITURES_DATA1		= 2097197,
		TXT_DLG_CONFIRM_BUYING_FURNITURES_DATA2		= 2097198,
		TXT_DLG_CONFIRM_BUYING_FURNITURES_DATA3		= 2097199,
		TXT_DLG_CONFIRM_BUYING_FURNITURES_DATA4		= 2097200,
		TXT_DLG_CONFIRM_BUYING_FURNITURES_DATA5		= 2097201,
		TXT_DLG_CONFIRM_CANCELING_EXPANTION = 2097202,//DialogText/ System.txt
        TXT_DLG_CONFIRM_UPGRADING_EXPANTION_LEVEL = 2097203,//DialogText/ System.txt
        TXT_DLG_CONFIRM_PAPERING_ALL_WALLS = 2097204,//DialogText/ System.txt
        TXT_DLG_CONFIRM_FLOORING_ALL_GRIDS = 2097205,//DialogText/ System.txt
        TXT_DLG_CONFIRM_OPEN_REGISTER_KIWI = 2097206,//DialogText/ System.txt
        TXT_DLG_CONFIRM_JEWEL_PURCHASE_KIWI = 2097207,//DialogText/ System.txt
        TXT_DLG_CONFIRM_OPEN_KIWI_COIN_BILLING = 2097208,//DialogText/ System.txt
        TXT_DLG_COMPLETE_JEWEL_PURCHASE = 2097209,

        TXT_DLG_COMFIRM_MOVING_SHOPPINGLIST = 2097210,//DialogText/ System.txt
        TXT_DLG_BACK_TO_TITLE = 2097211,//DialogText/ System.txt
        TXT_DLG_APPLICATION_QUIT = 2097212,//DialogText/ System.txt
		TXT_DLG_CAUTION_RESERVING_IDOLEVENT = 2097213, //DialogText/ System.txt
		TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_NO_SEAT = 2097214,//DialogText/ System.txt
		TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_ALL_SEAT_INVAILD = 2097215, //DialogText/ System.txt
        TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_ALL_SEAT_INCOMPLETE = 2097216, //DialogText/ System.txt
        TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_SOME_SEAT_INVALID = 2097217, //DialogText/ System.txt
        TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_SOME_SEAT_INCOMPLETE = 2097218, //DialogText/ System.txt
        TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_NO_STOVE = 2097219, //DialogText/ System.txt
        TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_NO_DRESSER = 2097220, //DialogText/ System.txt
		TXT_DLG_CONFIRM_FIXING_LAYOUT_WITH_SOME_COOKWARE_INVALID = 2097221,//DialogText/ System.txt
		TXT_DLG_COMPLETE_GETTING_BONUS_FEVER			= 2097222,
		TXT_DLG_COMPLETE_GETTING_BONUS_RECOVER_ENERGY	= 2097223,
		TXT_DLG_COMPLETE_GETTING_BONUS_SUKA				= 2097224,
		TXT_DLG_COMPLETE_CHANGING_SECURITYCODE = 2097225,
		TXT_DLG_CANCELED								= 2097226,
		TXT_DLG_CONFIRM_STARTING_NEWGAME				= 2097227,	// 【DialogText/ System.txt】新しくタンゴを遊ぶ時の確認ダイアログ
		TXT_DLG_COMFIRM_FIXING_BIRTHDAY					= 2097228,  // 【DialogText/ System.txt】自分の誕生日入力コメント
		TXT_DLG_LOW_MEMORY_WARNING						= 2097229,  // 【DialogText/ System.txt】メモリー不足警告
		/// <summary>
		/// The Kiwi status dialogs take ten consecutive offsets (78 to 87). Code that maps status
		/// codes to these IDs depends on their order.
		/// </summary>
		TXT_DLG_KIWI_STATUS_TIMEOUT						= 2097230, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_NOSESSION					= 2097231, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_ERROR						= 2097232, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_NOJSON						= 2097233, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_MAINTENANCE					= 2097234, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_NOCONNECTION				= 2097235, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_UNAUTHORIZED				= 2097236, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_FORBIDDEN					= 2097237, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_NOTFOUND					= 2097238, // KiwiSDKの返却コードを使用
		TXT_DLG_KIWI_STATUS_UNKNOWN						= 2097239, // KiwiSDKの返却コードを使用
		TXT_DLG_SELECT_PURCHASE_TYPE					= 2097240, // 【DialogText/ System.txt】購入ボタンを押し、購入ウィンドが開く前にでる選択肢ダイアログ（ユーザー向けに表示するテキスト）
		
		TXT_DLG_INPUT_USER_BIRTHDAY						= 2097241, // 【DialogText/ System.txt】誕生日入力アラートの文言（ユーザー向けに表示するテキストです。iOSのみ使用。）
		TXT_DLG_USER_BIRTHDAY_FORMAT					= 2097242, // 【DialogText/ System.txt】ユーザーの入力した誕生日の値が不正な場合のメッセージ（ユーザー向けに表示するテキストです。iOSのみ使用。）
		TXT_DLG_CONFIRM_USER_BIRTHDAY					= 2097243, // 【DialogText/ System.txt】ユーザー入力の誕生日確認ダイアログ（ユーザー向けに表示するテキストです。iOSのみ使用。）
		TXT_DLG_AMOUNT_LIMIT_IOS						= 2097244, // 【DialogText/ System.txt】ルビー購入上限到達メッセージ（ユーザー向けに表示するテキスト）
		TXT_DLG_AMOUNT_LIMIT_ANDROID					= 2097245, //　【DialogText/ System.txt】ルビー購入上限到達メッセージ（ユーザー向けに表示するテキスト）
		TXT_DLG_CONNECT_GOOGLE_PLAY						= 2097246, // 【DialogText/ System.txt】購入ボタンを押した際の遷移ダイアログ（ユーザー向けに表示するテキスト）
		TXT_DLG_CONNECT_APP_STORE						= 2097247, // 【DialogText/ System.txt】購入ボタンを押した際の遷移ダイアログ（ユーザー向けに表示するテキスト）
		TXT_DLG_CONFIRM_JEWEL_PURCHASE_GOOGLE			= 2097248, //【Android】ルビー購入確認ダイアログ

		/// <summary>
		/// These _B variants sit at offsets 97 and 98. They are not next to the DATA1..DATA5
		/// entries above.
		/// </summary>
		TXT_DLG_CONFIRM_BUYING_FURNITURES_DATA1_B	= 2097249,	// 先頭
		TXT_DLG_CONFIRM_BUYING_FURNITURES_DATA2_B	= 2097250,	// 合計

		TXT_DLG_TRANSFORM_TIME_OUT					= 2097251,// クライアント側切断時の警告
		TXT_DLG_TRANSFORM_CONFIRM					= 2097252,// 一斉帰還

		TXT_DLG_DL_NOTIFICATION_LV2					= 2097253, // DL
		TXT_DLG_DL_NOTIFICATION_LV3					= 2097254, // DL
		TXT_DLG_DL_NOTIFICATION_LV4					= 2097255, // DL
		
		TXT_DLG_DEFAULT_NAME						= 2097256, // 初期名
		
		TXT_DLG_UPDATE_FAILED						= 2097257, // 初期化失敗
		TXT_DLG_SELECT_NEWGAME_VER132				= 2097258, // 始めから（pdlg1 645）
		TXT_DLG_BONUS_REVIVE						= 2097259, // 接客終了時に維持することで復活する（ODEKAKE_END_4）
		TXT_DLG_COMPLETE_EATING_VER150				= 2097260, // 食事か有るメッセージ
		
		TXT_DLG_CONFIRM_JEWEL_PURCHASE_GAMECITY			= 2097261, // ゲームシティルビー購入確認
		TXT_DLG_AMOUNT_LIMIT_GAMECITY					= 2097262, // ルビー購入上限到達メッセージ
		
		TXT_DLG_LAYOUT_SAVE_FINISH						= 2097263, // 店内レイアウトSAVE保存完了
		TXT_DLG_LAYOUT_LOAD_FINISH						= 2097264, // 店内レイアウトLOAD保存完了
		TXT_DLG_LAYOUT_LOAD_CONFIRM						= 2097265, // 店内レイアウトLOAD保存完了
		TXT_DLG_LAYOUT_LOAD_WARNNING					= 2097266, // 店内レイアウトLOAD保存完了
		TXT_DLG_LAYOUT_LOAD_PANEL						= 2097267, // 【DialogText/ System.txt】
		TXT_DLG_LAYOUT_SAVE_PANEL						= 2097268, // 【DialogText/ System.txt】
		TXT_DLG_LAYOUT_LOAD_PANEL_ONE					= 2097269, // 【DialogText/ System.txt】
		TXT_DLG_LAYOUT_SAVE_PANEL_ONE					= 2097270, // 【DialogText/ System.txt】

		/// <summary>
		/// The V2 save/load messages are the last System.txt entries, at offset 120 of block 32.
		/// </summary>
		TXT_DLG_LAYOUT_SAVE_FINISH_V2					= 2097271, // SAVE実行＝「レイアウト『XXXX』を更新しました。」
		TXT_DLG_LAYOUT_LOAD_FINISH_V2					= 2097272, // LOAD実行＝「レイアウト『XXXX』を読み込みました。」
		SYSTEM_JEWEL_PRODUCT_NONE = 2097273,
		SYSTEM_JEWEL_PRODUCT_E_NONE = 2097274,

        /// <summary>
        // DialogText/ oldmanTalk.txt
        /// </summary>
		TXT_DIALOG_OLDMAN_NULL = 2162688,//DialogText/ oldmanTalk.txt

		TXT_ODLG_CONFIRM_BUYING							= 2162689,//DialogText/ oldmanTalk.txt
		TXT_ODLG_SHORT_OF_RICH							= 2162690,//DialogText/ oldmanTalk.txt
        TXT_ODLG_SHORT_OF_RUBBY = 2162691,
        TXT_ODLG_SHORT_OF_ENERGY = 2162692,//DialogText/ oldmanTalk.txt
        TXT_ODLG_SHORT_OF_FOODSTAND = 2162693,//DialogText/ oldmanTalk.txt
		TXT_ODLG_CONFIRM_THROWING_FOODS					= 2162694,//DialogText/ oldmanTalk.txt
        TXT_ODLG_COMPLETE_RECOVERING = 2162695,//DialogText/ oldmanTalk.txt
		TXT_ODLG_LIMIT_NUM_OF_THE_FURNITURE				= 2162696,//DialogText/ oldmanTalk.txt
		TXT_ODLG_CONFIRM_ODEKAKE_IGNORING_IDOL			= 2162697,//DialogText/ oldmanTalk.txt
		TXT_ODLG_CONFIRM_ODEKAKE						= 2162698,//DialogText/ oldmanTalk.txt
		TXT_ODLG_CAUTUION_IN_TUTORIAL1					= 2162699,//DialogText/ oldmanTalk.txt
		TXT_ODLG_CAUTUION_IN_TUTORIAL2					= 2162700,//DialogText/ oldmanTalk.txt
		TXT_ODLG_CAUTION_IN_TUTORIAL3					= 2162701,//DialogText/ oldmanTalk.txt
 		TXT_ODLG_UPPER_LIMIT_OF_DINNERSTANDS			= 2162702,//DialogText/ oldmanTalk.txt
 		TXT_ODLG_SHORT_OF_RICH_AND_RUBBY				= 2162703,//DialogText/ oldmanTalk.txt
 		TXT_ODLG_CONFIRM_LAYOUT_IGNORING_IDOL			= 2162704,//DialogText/ oldmanTalk.txt
 		TXT_ODLG_CONFIRM_LAYOUT							= 2162705,//DialogText/ oldmanTalk.txt
 		TXT_ODLG_CONFIRM_TOKIMEKICH_IGNORING_IDOL		= 2162706,//DialogText/ oldmanTalk.txt
 		TXT_ODLG_CONFIRM_TOKIMEKICH_ODEKAKE				= 2162707,//DialogText/ oldmanTalk.txt
		TXT_ODLG_OVER_VOLUME							= 2162708,//DialogText/ oldmanTalk.txt
		TXT_ODLG_FOODSTAND_CAPACITY						= 2162709,//料理を補充したくても店長のスタンドの容量が大きすぎるときにでるメッセージ

        /// <summary>
        // DialogText/ Error.txt
        /// </summary>
        TXT_DIALOG_ERROR_NULL = 2228224,//DialogText/ Error.txt

        TXT_ERRDLG_NOT_ENOUGH_LEVEL = 2228225,//DialogText/ Error.txt
        TXT_ERRDLG_NETWORK_ERROR = 2228226,//DialogText/ Error.txt
        TXT_ERRDLG_AUTH_ERROR = 2228227,//DialogText/ Error.txt
        TXT_ERRDLG_MAINTENANCE = 2228228,//DialogText/ Error.txt
        TXT_ERRDLG_COMM_ERROR = 2228229,//DialogText/ Error.txt
        TXT_ERRDLG_NOT_AVAILABLE_WORD = 2228230,//DialogText/ Error.txt
        TXT_ERRDLG_ANNUL_INVITECODE = 2228231,//DialogText/ Error.txt
        TXT_ERRDLG_INCORRECT_PASS = 2228232,//DialogText/ Error.txt
        TXT_ERRDLG_NODATA_WITH_PASS = 2228233,//DialogText/ Error.txt
        TXT_ERRDLG_INCORRECT_SEQCODE = 2228234,//DialogText/ Error.txt
        TXT_ERRDLG_INCORRECT_WORD_LENGTH = 2228235,//DialogText/ Error.txt
        TXT_ERRDLG_NOT_ENOUGTH_DISKSIZE = 2228236,//DialogText/ Error.txt
        TXT_ERRDLG_UPPER_LIMIT_OF_BGM = 2228237,//DialogText/ Error.txt
        TXT_ERRDLG_ENTER_FRIEND_TO_BLACK = 2228238,//DialogText/ Error.txt
        TXT_ERRDLG_REQ_FRIEND_TO_BLACK = 2228239,//DialogText/ Error.txt
        TXT_ERRDLG_ENTER_REQ_FRIEND_TO_BLACK = 2228240,//DialogText/ Error.txt
        TXT_ERRDLG_KIWI_NO_LOGIN = 2228241,//DialogText/ Error.txt
        TXT_ERRDLG_KIWI_MAINTENANCE = 2228242,//DialogText/ Error.txt
        TXT_ERRDLG_KIWI_TIMEOUT = 2228243,//DialogText/ Error.txt
        TXT_ERRDLG_KIWI_ERROR = 2228244,//DialogText/ Error.txt
		TXT_ERRDLG_NOTFOUND_ANYPLAYER = 2228245,//DialogText/ Error.txt
		TXT_ERRDLG_INCORRECT_REGISTCODE = 2228246,
        TXT_ERRDLG_ITEM_NO_STOCK = 2228247,
		TXT_ERRDLG_VERSION_CHECK = 2228248,	// 【DialogText/ Error.txt】バージョンぶれ
		TXT_ERRDLG_BLANK_NAME = 2228249,	// 【DialogText/ Error.txt】プレイヤー名空白エラー
		TXT_ERRDLG_INVALID_DATE = 2228250,	// 【DialogText/ Error.txt】誕生日不正エラー
		TXT_ERRDLG_BLANK_SHOPNAME = 2228251,// 【DialogText/ Error.txt】店名空白エラー
		TXT_ERRDLG_BLANK_BALOONVOICE = 2228252,// 【DialogText/ Error.txt】吹き出し台詞空白エラー
		TXT_ERRDLG_SYSTEM_ERROR				= 2228253,	// 【DialogText/ Error.txt】予期せぬサーバーエラー
        TXT_ERRDLG_SESSION_TIMEOUT = 2228254,//DialogText/ Error.txt
		TXT_ERRDLG_POWER_IS_FULL = 2228255, //DialogText/ error.txt
		TXT_ERRDLG_RETURN_TO_TITLE = 2228256, //DialogText/ error.txt
		TXT_ERRDLG_RETURN_TO_TITLE_RETRY_CANCEL = 2228257, //DialogText/ error.txt

		TXT_ERRDLG_FIX_LAYOUT_WITH_NO_CABINET = 2228258,//DialogText/ error.txt
		TXT_ERRDLG_FIX_LAYOUT_WITH_NO_COOKWARE = 2228259,//DialogText/ error.txt
		TXT_ERRDLG_FIX_LAYOUT_WITH_ALL_COOKWARE_INVALID = 2228260,//DialogText/ error.txt
		TXT_ERRDLG_ITEM_FULL_STOCK = 2228261,//DialogText/ error.txt
		TXT_ERRDLG_SECURECODE_NOINPUT = 2228262,//DialogText/ error.txt
		TXT_ERRDLG_FIND_UNREGISTER_PURCHASE_INFO = 2228263,//DialogText/ error.txt
		TXT_ERRDLG_ITEM_NOT_HAVING = 2228264,//DialogText/ error.txt
		TXT_ERRDLG_NEED_NOT_EAT = 2228265,//DialogText/ error.txt
		TXT_ERRDLG_LAYOUTDATA_ERROR = 2228266,//DialogText/ error.txt
		TXT_ERRDLG_NOT_AVAILABLE_FURNITURE = 2228267,//DialogText/ error.txt
		
		TXT_ERRDLG_NOT_MEETING_REQUIREMENTS_FOR_SEQURITYCODE = 2228268,//←送信元からのレスポンス文言に変更（DialogText/ error.txt）
		TXT_ERRDLG_LAYOUTDATA_BROKEN = 2228269,//DialogText/ error.txt
		/// <summary>
		/// The IAB error entries take offsets 46 to 60 in one continuous run. Any lookup that
		/// assumes their order depends on this layout.
		/// </summary>
		TXT_ERRDLG_IAB_BILLING_UNAVAILABLE = 2228270,
		TXT_ERRDLG_IAB_ITEM_UNAVAILABLE = 2228271,
		TXT_ERRDLG_IAB_DEVELOPPER_ERROR = 2228272,
		TXT_ERRDLG_IAB_ERROR = 2228273,
		TXT_ERRDLG_IAB_REMOTE_EXCEPTION = 2228274,
		TXT_ERRDLG_IAB_BAD_RESPONSE = 2228275,
		TXT_ERRDLG_IAB_VERIFICATION_FAILED = 2228276,
		TXT_ERRDLG_IAB_SEND_INTENT_FAILED = 2228277,
		TXT_ERRDLG_IAB_USER_CANCELLED = 2228278,
		TXT_ERRDLG_IAB_UNKNOWN_PURCHASE_RESPONSE = 2228279,
		TXT_ERRDLG_IAB_MISSING_TOKEN = 2228280,
		TXT_ERRDLG_IAB_UNKNOWN_ERROR = 2228281,
		TXT_ERRDLG_IAB_SUBSCRIPTIONS_NOT_AVAILABLE = 2228282,
		TXT_ERRDLG_IAB_INVALID_CONSUMPTION = 2228283,
		TXT_ERRDLG_IAB_RECEIPT_IS_NULL = 2228284,
		TXT_ERRDLG_STOVE_NOT_PLACED = 2228285,	// 【DialogText/ error.txt】コンロを買っていない旨（カートに入っていなくとも処理を飛ばし次第）
		TXT_ERRDLG_DRESSER_NOT_PLACED = 2228286,// 【DialogText/ error.txt】まな板を買っていない旨（カートに入っていなくとも処理を飛ばし次第）
		/// <summary>
		/// This success entry sits among the error IDs at offset 63 of block 34.
		/// </summary>
		TXT_ERRDLG_SUCCESS							= 2228287,	// 処理成功
		TXT_ERRDLG_FIX_EXPANDING_WITH_NO_COOKWARE = 2228288,//DialogText/ error.txt
		TXT_ERRDLG_LAYOUTDATA_NULL = 2228289,//店内レイアウトのデータが存在しません。（送信元からのレスポンス文言に変更）　DialogText/ error.txt
		TXT_ERRDLG_PURCHASE_INFO_LOAD_ERROR = 2228290,	// 【DialogText/ error.txt】
		TXT_ERRDLG_GIFTBOX_RECV_MAX_OVER = 2228291,// 【DialogText/ error.txt】クエスト報酬（　送付物上限数を超えています　）
		TXT_ERRDLG_FIX_EXPANDING_WITH_NO_DOOR = 2228292,// 【DialogText/ error.txt】設置しようとしている物が設置できるかの判定で使用
		TXT_ERRDLG_FIX_LAYOUT_WITH_NO_DOOR = 2228293,// 【DialogText/ error.txt】
		TXT_ERRDLG_FIX_EXPANDING_WITH_NO_COOKWARE2 = 2228294,// 【DialogText/ error.txt】クリック先のレイアウトを変える際の判定で使用。( 【DialogText/ error.txt】)
		TXT_ERRDLG_FIX_EXPANDING_WITH_NO_CABINET = 2228295,// 【DialogText/ error.txt】クリック先のレイアウトを変える際の判定で使用。　（　【DialogText/ error.txt】）
		TXT_ERRDLG_NOT_USE_IN_STAGE = 2228296,// 【DialogText/ error.txt】設置しようとしている物が設置できるかの判定で使用
		TXT_ERRDLG_COOKER_NOT_PLACED = 2228297,	// 【DialogText/ error.txt】コンロを買っていない旨（カートに入っていなくとも処理を飛ばし次第）
		TXT_ERRDLG_STORE_PURCHASE_ERROR = 2228298,		// 【DialogText/ error.txt】ストア購入の失敗
		TXT_ERRDLG_STORE_PURCHASE_CANCEL = 2228299,		// 【DialogText/ error.txt】ストア購入のキャンセル
		TXT_ERRDLG_STORE_PURCHASE_ERROR_CANCEL = 2228300, // 【DialogText/ error.txt】購入処理失敗からのキャンセル

        /// <summary>
		// DialogText/ buttonTxt.txt
		/// </summary>
		TXT_DIALOG_BUTTON_NULL = 2293760,//DialogText/ buttonTxt.txt

        TXT_BTN_NEWDATA = 2293761,//DialogText/ buttonTxt.txt
		TXT_BTN_MOVEDATA = 2293762,
		TXT_BTN_VIEW_PROFILE = 2293763,
        TXT_BTN_REQ_FRIEND = 2293764,//DialogText/ buttonTxt.txt
        TXT_BTN_CONCENT_REQ = 2293765,//DialogText/ buttonTxt.txt
        TXT_BTN_DISENT_REQ = 2293766,//DialogText/ buttonTxt.txt
		TXT_BTN_CANCEL_REQ = 2293767,
		TXT_BTN_ANNUL_FRIEND = 2293768,
		TXT_BTN_ENTER_BLACK = 2293769,
		TXT_BTN_ANNUL_BLACK = 2293770,
		TXT_BTN_ODEKAKE = 2293771,
		TXT_BTN_CHECK_MY_FRIENDCODE = 2293772, //【DialogText/ buttonTxt.txt】フレンド申請ボタンのフレンドコードチェック画面に移行する時にでる確認ダイアログ
		TXT_BTN_REQ_WITH_FRIENDCODE = 2293773,

		/// <summary>
		// DialogText/ reward.txt
		/// </summary>
		TXT_DIALOG_REWARD_NULL					= 2359296,
		TXT_DLG_QUESTREWARD						= 2359297,
		TXT_DLG_THEME_COOKING_REWARD_EVENT_POINT= 2359298,

		
        /// <summary>
        // Text/ common/ userInfo.txt
        /// </summary>
		TXT_COMMON_COMMON_NULL = 4194304,//Text/common/ userInfo.txt

        /// <summary>
        // Text/ balloon/ oldmanTalk.txt
        /// </summary>
        TXT_BALLOON_OLDMAN_NULL = 6291456,//Text/balloon/ oldmanTalk.txt
        /// <summary>
        /// The numeric suffix in a balloon name is a label, not the offset. For example,
        /// TXT_BLN_OLDMAN_101 is offset 1 of block 96.
        /// </summary>
        TXT_BLN_OLDMAN_101 = 6291457,
        TXT_BLN_OLDMAN_102 = 6291458,
        TXT_BLN_OLDMAN_103 = 6291459,
        TXT_BLN_OLDMAN_104 = 6291460,
        TXT_BLN_OLDMAN_105 = 6291461, //【Text/balloon/ oldmanTalk.txt】クエスト失敗時ランダム台詞
		TXT_BLN_OLDMAN_106 = 6291462,
		TXT_BLN_OLDMAN_107 = 6291463,
		TXT_BLN_OLDMAN_108 = 6291464,
		TXT_BLN_OLDMAN_109 = 6291465,
		TXT_BLN_OLDMAN_110 = 6291466,
		TXT_BLN_OLDMAN_111 = 6291467,
		TXT_BLN_OLDMAN_112 = 6291468,
		TXT_BLN_OLDMAN_113 = 6291469, //【Text/balloon/ oldmanTalk.txt】ファン層の吹き出しコメント　※テキストが２行に渡らないよう、日本語３２文字、英語で７５文字まででご記入ください。

		TXT_BLN_OLDMAN_114 = 6291470,//【Text/balloon/ oldmanTalk.txt】アイドルの誕生日祝い吹き出しコメント（沙耶用）
		TXT_BLN_OLDMAN_115 = 6291471,//【Text/balloon/ oldmanTalk.txt】アイドルの誕生日祝い吹き出しコメント（深雪用）
        TXT_BLN_OLDMAN_116 = 6291472,//Text/balloon/ oldmanTalk.txt
        TXT_BLN_OLDMAN_117 = 6291473,
        TXT_BLN_OLDMAN_118 = 6291474,
        TXT_BLN_OLDMAN_119 = 6291475,//Text/balloon/ oldmanTalk.txt
        TXT_BLN_OLDMAN_120 = 6291476,
        TXT_BLN_OLDMAN_121 = 6291477,
        TXT_BLN_OLDMAN_122 = 6291478,
        TXT_BLN_OLDMAN_123 = 6291479,
        TXT_BLN_OLDMAN_124 = 6291480,
        TXT_BLN_OLDMAN_125 = 6291481,
        TXT_BLN_OLDMAN_126 = 6291482,
        TXT_BLN_OLDMAN_127 = 6291483,
        TXT_BLN_OLDMAN_128 = 6291484,
        TXT_BLN_OLDMAN_129 = 6291485,//Text/balloon/ oldmanTalk.txt

        /// <summary>
        // Text/ balloon/ otowa.txt
        /// </summary>
        TXT_BALLOON_OTOWA_NULL = 6356992,//Text/balloon/ otowa.txt

		TXT_BLN_OTOWA_01 = 6356993,
        TXT_BLN_OTOWA_02 = 6356994,//Text/balloon/ otowa.txt
        TXT_BLN_OTOWA_03 = 6356995,//Text/balloon/ otowa.txt
        TXT_BLN_OTOWA_04 = 6356996,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_05 = 6356997,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_06 = 6356998,
		TXT_BLN_OTOWA_07 = 6356999,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_08 = 6357000,
        TXT_BLN_OTOWA_09 = 6357001, //【Text/balloon/ otowa.txt】うんち（店内の桃のUoのコメント）
		TXT_BLN_OTOWA_10 = 6357002, //【Text/balloon/ otowa.txt】アイドルのデフォルトコメント
		TXT_BLN_OTOWA_11 = 6357003, //【Text/balloon/ otowa.txt】親愛度に応じたコメント
        TXT_BLN_OTOWA_12 = 6357004,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_13 = 6357005, //【Text/balloon/ otowa.txt】新アイドルの初収集の時のコメント
		TXT_BLN_OTOWA_14 = 6357006, //【Text/balloon/ otowa.txt】アイドルがコメントを喋れない状態の時のコメント
		TXT_BLN_OTOWA_15 = 6357007, //【Text/balloon/ otowa.txt】アイドル初登場時のコメント
		TXT_BLN_OTOWA_16 = 6357008, //【Text/balloon/ otowa.txt】アイドル再登場時のコメント
		TXT_BLN_OTOWA_17 = 6357009, //【Text/balloon/ otowa.txt】沙耶親愛度で２回目のコメントパターン
		TXT_BLN_OTOWA_18 = 6357010, //【Text/balloon/ otowa.txt】沙耶親愛度で３回目のコメントパターン
		TXT_BLN_OTOWA_19 = 6357011, //【Text/balloon/ otowa.txt】深雪親愛度で２回目のコメントパターン
		TXT_BLN_OTOWA_20 = 6357012, //【Text/balloon/ otowa.txt】深雪親愛度で３回目のコメントパターン	
		TXT_BLN_OTOWA_21 = 6357013, //【Text/balloon/ otowa.txt】個々のアイドルのコメントにおいてコメント終了時に選択肢が出るあいさつ
		TXT_BLN_OTOWA_22 = 6357014,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_23 = 6357015,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_24 = 6357016,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_25 = 6357017,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_26 = 6357018,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_27 = 6357019,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_28 = 6357020,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_29 = 6357021,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_30 = 6357022,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_31 = 6357023,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_32 = 6357024,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_33 = 6357025,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_34 = 6357026,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_35 = 6357027,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_36 = 6357028,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_37 = 6357029,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_38 = 6357030,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_39 = 6357031,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_40 = 6357032,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_41 = 6357033,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_42 = 6357034,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_43 = 6357035,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_44 = 6357036,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_45 = 6357037,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_46 = 6357038,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_47 = 6357039,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_48 = 6357040,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_49 = 6357041,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_50 = 6357042,//Text/balloon/ otowa.txt
		/// <summary>
		/// Suffix 101 follows suffix 50 directly, at offset 51 (6357043 - 6356992). The gap in the
		/// names is not a gap in the values.
		/// </summary>
		TXT_BLN_OTOWA_101 = 6357043,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_102 = 6357044,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_103 = 6357045,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_104 = 6357046,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_105 = 6357047,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_106 = 6357048,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_107 = 6357049,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_108 = 6357050,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_109 = 6357051,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_110 = 6357052,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_111 = 6357053,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_112 = 6357054,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_113 = 6357055,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_114 = 6357056,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_115 = 6357057,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_116 = 6357058,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_117 = 6357059,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_118 = 6357060,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_119 = 6357061,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_120 = 6357062,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_121 = 6357063,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_122 = 6357064,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_123 = 6357065,//Text/balloon/ otowa.txt
		/// <summary>
		/// Suffix 200 follows 123 at offset 74, and suffixes 200 to 202 take offsets 74 to 76.
		/// </summary>
		TXT_BLN_OTOWA_200 = 6357066,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_201 = 6357067,//Text/balloon/ otowa.txt
		TXT_BLN_OTOWA_202 = 6357068,//Text/balloon/ otowa.txt

        /// <summary>
        // Text/ balloon/ kirishima.txt
        /// </summary>
        TXT_BALLOON_KIRISHIMA_NULL = 6422528,//Text/balloon/ kirishima.txt

        TXT_BLN_KIRISHIMA_01 = 6422529,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_02 = 6422530,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_03 = 6422531,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_04 = 6422532,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_05 = 6422533,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_06 = 6422534,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_07 = 6422535,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_08 = 6422536,//Text/balloon/ kirishima.txt
        TXT_BLN_KIRISHIMA_09 = 6422537, //【Text/balloon/ kirishima.txt】うんち（店内の桃のUoのコメント）
		TXT_BLN_KIRISHIMA_10 = 6422538, //【Text/balloon/ kirishima.txt】アイドルのデフォルトコメント
		TXT_BLN_KIRISHIMA_11 = 6422539, //【Text/balloon/ kirishima.txt】親愛度に応じたコメント
        TXT_BLN_KIRISHIMA_12 = 6422540, //Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_13 = 6422541, //【Text/balloon/ kirishima.txt】新アイドルの初収集の時のコメント
		TXT_BLN_KIRISHIMA_14 = 6422542, //【Text/balloon/ kirishima.txt】アイドルがコメントを喋れない状態の時のコメント
		TXT_BLN_KIRISHIMA_15 = 6422543, //【Text/balloon/ kirishima.txt】アイドル初登場時のコメント
		TXT_BLN_KIRISHIMA_16 = 6422544, //【Text/balloon/ kirishima.txt】アイドル再登場時のコメント
		TXT_BLN_KIRISHIMA_17 = 6422545, //【Text/balloon/ kirishima.txt】生徒会に挨拶する沙耶親愛度で２回目のコメントパターン
		TXT_BLN_KIRISHIMA_18 = 6422546, //【Text/balloon/ kirishima.txt】生徒会に挨拶する沙耶親愛度で３回目のコメントパターン
		TXT_BLN_KIRISHIMA_19 = 6422547, //【Text/balloon/ kirishima.txt】生徒会に挨拶する深雪親愛度で２回目のコメントパターン
		TXT_BLN_KIRISHIMA_20 = 6422548, //【Text/balloon/ kirishima.txt】生徒会に挨拶する深雪親愛度で３回目のコメントパターン	
		TXT_BLN_KIRISHIMA_21 = 6422549, //【Text/balloon/ kirishima.txt】個々のアイドルのコメントにおいてコメント終了時に選択肢が出るあいさつ
		TXT_BLN_KIRISHIMA_22 = 6422550,
		TXT_BLN_KIRISHIMA_23 = 6422551,
		TXT_BLN_KIRISHIMA_24 = 6422552,
		TXT_BLN_KIRISHIMA_25 = 6422553,
		TXT_BLN_KIRISHIMA_26 = 6422554,
		TXT_BLN_KIRISHIMA_27 = 6422555,
		TXT_BLN_KIRISHIMA_28 = 6422556,
		TXT_BLN_KIRISHIMA_29 = 6422557,
		TXT_BLN_KIRISHIMA_30 = 6422558,
		TXT_BLN_KIRISHIMA_31 = 6422559,
		TXT_BLN_KIRISHIMA_32 = 6422560,
		TXT_BLN_KIRISHIMA_33 = 6422561,
		TXT_BLN_KIRISHIMA_34 = 6422562,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_35 = 6422563,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_36 = 6422564,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_37 = 6422565,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_38 = 6422566,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_39 = 6422567,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_40 = 6422568,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_41 = 6422569,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_42 = 6422570,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_43 = 6422571,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_44 = 6422572,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_45 = 6422573,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_46 = 6422574,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_47 = 6422575,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_48 = 6422576,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_49 = 6422577,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_50 = 6422578,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_101 = 6422579,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_102 = 6422580,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_103 = 6422581,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_104 = 6422582,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_105 = 6422583,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_106 = 6422584,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_107 = 6422585,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_108 = 6422586,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_109 = 6422587,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_110 = 6422588,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_111 = 6422589,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_112 = 6422590,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_113 = 6422591,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_114 = 6422592,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_115 = 6422593,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_116 = 6422594,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_117 = 6422595,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_118 = 6422596,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_119 = 6422597,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_120 = 6422598,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_121 = 6422599,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_122 = 6422600,//Text/balloon/ kirishima.txt
		TXT_BLN_KIRISHIMA_123 = 6422601,//Text/balloon/ kirishima.txt
		/// <summary>
		/// Suffix 200 is offset 74 here too (6422602 - 6422528), matching the other character
		/// blocks.
		/// </summary>
		TXT_BLN_KIRISHIMA_200 = 6422602, //【Text/balloon/ kirishima.txt】生徒会に挨拶するときのマル秘閲覧資料あり台詞
		TXT_BLN_KIRISHIMA_201 = 6422603, //【Text/balloon/ kirishima.txt】生徒会に挨拶するときのマル秘閲覧資料無し台詞
		TXT_BLN_KIRISHIMA_202 = 6422604, //【Text/balloon/ kirishima.txt】生徒会に挨拶するときのマル秘閲覧資料リザーブ台詞



        /// <summary>
        // Text/ balloon/ tsuji.txt
        /// </summary>
        TXT_BALLOON_TSUJI_NULL = 6488064,//Text/balloon/ tsuji.txt

        TXT_BLN_TSUJI_01 = 6488065,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_02 = 6488066,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_03 = 6488067,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_04 = 6488068,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_05 = 6488069,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_06 = 6488070,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_07 = 6488071,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_08 = 6488072,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_09 = 6488073, //【Text/balloon/ tsuji.txt】うんち（店内の桃のUoのコメント）
		TXT_BLN_TSUJI_10 = 6488074, //【Text/balloon/ tsuji.txt】アイドルのデフォルトコメント
		TXT_BLN_TSUJI_11 = 6488075, //【Text/balloon/ tsuji.txt】親愛度に応じたコメント
        TXT_BLN_TSUJI_12 = 6488076, //Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_13 = 6488077, //【Text/balloon/ tsuji.txt】新アイドルの初収集の時のコメント
		TXT_BLN_TSUJI_14 = 6488078, //【Text/balloon/ tsuji.txt】アイドルがコメントを喋れない状態の時のコメント
		TXT_BLN_TSUJI_15 = 6488079, //【Text/balloon/ tsuji.txt】アイドル初登場時のコメント
		TXT_BLN_TSUJI_16 = 6488080, //【Text/balloon/ tsuji.txt】アイドル再登場時のコメント
		TXT_BLN_TSUJI_17 = 6488081, //【Text/balloon/ tsuji.txt】生徒会に挨拶する沙耶親愛度で２回目のコメントパターン
		TXT_BLN_TSUJI_18 = 6488082, //【Text/balloon/ tsuji.txt】生徒会に挨拶する沙耶親愛度で３回目のコメントパターン
		TXT_BLN_TSUJI_19 = 6488083, //【Text/balloon/ tsuji.txt】生徒会に挨拶する深雪親愛度で２回目のコメントパターン
		TXT_BLN_TSUJI_20 = 6488084, //【Text/balloon/ tsuji.txt】生徒会に挨拶する深雪親愛度で３回目のコメントパターン		
		TXT_BLN_TSUJI_21 = 6488085, //【Text/balloon/ tsuji.txt】個々のアイドルのコメントにおいてコメント終了時に選択肢が出るあいさつ
		TXT_BLN_TSUJI_22 = 6488086,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_23 = 6488087,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_24 = 6488088,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_25 = 6488089,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_26 = 6488090,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_27 = 6488091,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_28 = 6488092,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_29 = 6488093,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_30 = 6488094,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_31 = 6488095,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_32 = 6488096,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_33 = 6488097,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_34 = 6488098,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_35 = 6488099,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_36 = 6488100,//Text/balloon/ tsuji.txt
		/// <summary>
		/// The values from here on are written as 6488100 plus a step. 6488100 is suffix 36, so
		/// suffix 37 is 6488101 and suffix 50 is 6488114.
		/// </summary>
		TXT_BLN_TSUJI_37 = 6488100 +  1,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_38 = 6488100 +  2,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_39 = 6488100 +  3,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_40 = 6488100 +  4,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_41 = 6488100 +  5,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_42 = 6488100 +  6,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_43 = 6488100 +  7,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_44 = 6488100 +  8,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_45 = 6488100 +  9,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_46 = 6488100 + 10,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_47 = 6488100 + 11,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_48 = 6488100 + 12,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_49 = 6488100 + 13,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_50 = 6488100 + 14,//Text/balloon/ tsuji.txt

		/// <summary>
		/// This value continues straight on from suffix 50 (6488114 + 1 = 6488115), which is offset
		/// 51.
		/// </summary>
		TXT_BLN_TSUJI_101 = 6488115,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_102 = 6488116,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_103 = 6488117,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_104 = 6488118,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_105 = 6488119,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_106 = 6488120,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_107 = 6488121,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_108 = 6488122,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_109 = 6488123,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_110 = 6488124,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_111 = 6488125,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_112 = 6488126,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_113 = 6488127,//Text/balloon/ tsuji.txt
        TXT_BLN_TSUJI_114 = 6488128,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_115 = 6488129,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_116 = 6488130,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_117 = 6488131,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_118 = 6488132,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_119 = 6488133,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_120 = 6488134,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_121 = 6488135,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_122 = 6488136,//Text/balloon/ tsuji.txt
		TXT_BLN_TSUJI_123 = 6488137,//Text/balloon/ tsuji.txt
		/// <summary>
		/// Suffixes 200 to 202 are offsets 74 to 76 of block 99.
		/// </summary>
		TXT_BLN_TSUJI_200 = 6488138, //【Text/balloon/ tsuji.txt】生徒会に挨拶するときのマル秘閲覧資料あり台詞
		TXT_BLN_TSUJI_201 = 6488139, //【Text/balloon/ tsuji.txt】生徒会に挨拶するときのマル秘閲覧資料なし台詞
		TXT_BLN_TSUJI_202 = 6488140, //【Text/balloon/ tsuji.txt】生徒会に挨拶するときのマル秘閲覧資料リザーブ台詞

        /// <summary>
        // Text/ balloon/ fuwa.txt
        /// </summary>
        TXT_BALLOON_FUWA_NULL = 6553600,//Text/balloon/ fuwa.txt

        TXT_BLN_FUWA_01 = 6553601,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_02 = 6553602,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_03 = 6553603,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_04 = 6553604,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_05 = 6553605,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_06 = 6553606,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_07 = 6553607,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_08 = 6553608,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_09 = 6553609, //【Text/balloon/ fuwa.txt】うんち（店内の桃のUoのコメント）
		TXT_BLN_FUWA_10 = 6553610, //【Text/balloon/ fuwa.txt】アイドルのデフォルトコメント
		TXT_BLN_FUWA_11 = 6553611, //【Text/balloon/ fuwa.txt】親愛度に応じたコメント
        TXT_BLN_FUWA_12 = 6553612,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_13 = 6553613, //【Text/balloon/ fuwa.txt】新アイドルの初収集の時のコメント
		TXT_BLN_FUWA_14 = 6553614, //【Text/balloon/ fuwa.txt】アイドルがコメントを喋れない状態の時のコメント
		TXT_BLN_FUWA_15 = 6553615, //【Text/balloon/ fuwa.txt】アイドル初登場時のコメント
		TXT_BLN_FUWA_16 = 6553616, //【Text/balloon/ fuwa.txt】アイドル再登場時のコメント
		TXT_BLN_FUWA_17 = 6553617,  //【Text/balloon/ fuwa.txt】生徒会に挨拶する沙耶親愛度で２回目のコメントパターン
		TXT_BLN_FUWA_18 = 6553618,  //【Text/balloon/ fuwa.txt】生徒会に挨拶する沙耶親愛度で３回目のコメントパターン
		TXT_BLN_FUWA_19 = 6553619,  //【Text/balloon/ fuwa.txt】生徒会に挨拶する深雪親愛度で２回目のコメントパターン
		TXT_BLN_FUWA_20 = 6553620,  //【Text/balloon/ fuwa.txt】生徒会に挨拶する深雪親愛度で３回目のコメントパターン
		TXT_BLN_FUWA_21 = 6553621,  //【Text/balloon/ fuwa.txt】個々のアイドルのコメントにおいてコメント終了時に選択肢が出るあいさつ
		TXT_BLN_FUWA_22 = 6553622,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_23 = 6553623,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_24 = 6553624,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_25 = 6553625,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_26 = 6553626,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_27 = 6553627,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_28 = 6553628,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_29 = 6553629,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_30 = 6553630,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_31 = 6553631,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_32 = 6553632,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_33 = 6553633,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_34 = 6553634,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_35 = 6553635,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_36 = 6553636,//Text/balloon/ fuwa.txt
		/// <summary>
		/// 6553636 is suffix 36, so suffix 37 is 6553637 and suffix 50 is 6553650.
		/// </summary>
		TXT_BLN_FUWA_37 = 6553636 +  1,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_38 = 6553636 +  2,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_39 = 6553636 +  3,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_40 = 6553636 +  4,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_41 = 6553636 +  5,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_42 = 6553636 +  6,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_43 = 6553636 +  7,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_44 = 6553636 +  8,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_45 = 6553636 +  9,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_46 = 6553636 + 10,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_47 = 6553636 + 11,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_48 = 6553636 + 12,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_49 = 6553636 + 13,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_50 = 6553636 + 14,//Text/balloon/ fuwa.txt

		/// <summary>
		/// This continues from suffix 50: 6553650 + 1 = 6553651, offset 51.
		/// </summary>
		TXT_BLN_FUWA_101 = 6553651,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_102 = 6553652,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_103 = 6553653,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_104 = 6553654,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_105 = 6553655,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_106 = 6553656,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_107 = 6553657,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_108 = 6553658,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_109 = 6553659,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_110 = 6553660,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_111 = 6553661,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_112 = 6553662,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_113 = 6553663,//Text/balloon/ fuwa.txt
        TXT_BLN_FUWA_114 = 6553664,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_115 = 6553665,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_116 = 6553666,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_117 = 6553667,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_118 = 6553668,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_119 = 6553669,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_120 = 6553670,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_121 = 6553671,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_122 = 6553672,//Text/balloon/ fuwa.txt
		TXT_BLN_FUWA_123 = 6553673,//Text/balloon/ fuwa.txt
		/// <summary>
		/// Suffixes 200 to 202 are offsets 74 to 76 of block 100.
		/// </summary>
		TXT_BLN_FUWA_200 = 6553674, //【Text/balloon/ fuwa.txt】生徒会に挨拶するときのマル秘閲覧資料あり台詞
		TXT_BLN_FUWA_201 = 6553675, //【Text/balloon/ fuwa.txt】生徒会に挨拶するときのマル秘閲覧資料なし台詞
		TXT_BLN_FUWA_202 = 6553676, //【Text/balloon/ fuwa.txt】生徒会に挨拶するときのマル秘閲覧資料リザーブ台詞


        /// <summary>
        // Text/ balloon/ date.txt
        /// </summary>
        TXT_BALLOON_DATE_NULL = 6619136,//Text/balloon/ date.txt

        TXT_BLN_DATE_01 = 6619137,//Text/balloon/ date.txt
        TXT_BLN_DATE_02 = 6619138,//Text/balloon/ date.txt
        TXT_BLN_DATE_03 = 6619139,//Text/balloon/ date.txt
        TXT_BLN_DATE_04 = 6619140,//Text/balloon/ date.txt
		TXT_BLN_DATE_05 = 6619141,//Text/balloon/ date.txt
		TXT_BLN_DATE_06 = 6619142,//Text/balloon/ date.txt
        TXT_BLN_DATE_07 = 6619143,//Text/balloon/ date.txt
        TXT_BLN_DATE_08 = 6619144,//Text/balloon/ date.txt
        TXT_BLN_DATE_09 = 6619145, //【Text/balloon/ date.txt】うんち（店内の桃のUoのコメント）
		TXT_BLN_DATE_10 = 6619146, //【Text/balloon/ date.txt】アイドルのデフォルトコメント
		TXT_BLN_DATE_11 = 6619147, //【Text/balloon/ date.txt】親愛度に応じたコメント
        TXT_BLN_DATE_12 = 6619148,//Text/balloon/ date.txt
		TXT_BLN_DATE_13 = 6619149, //【Text/balloon/ date.txt】新アイドルの初収集の時のコメント
		TXT_BLN_DATE_14 = 6619150, //【Text/balloon/ date.txt】アイドルがコメントを喋れない状態の時のコメント
		TXT_BLN_DATE_15 = 6619151, //【Text/balloon/ date.txt】アイドル初登場時のコメント
		TXT_BLN_DATE_16 = 6619152, //【Text/balloon/ date.txt】アイドル再登場時のコメント
		TXT_BLN_DATE_17 = 6619153, //【Text/balloon/ date.txt】生徒会に挨拶する沙耶親愛度で２回目のコメントパターン
		TXT_BLN_DATE_18 = 6619154, //【Text/balloon/ date.txt】生徒会に挨拶する沙耶親愛度で３回目のコメントパターン
		TXT_BLN_DATE_19 = 6619155, //【Text/balloon/ date.txt】生徒会に挨拶する深雪親愛度で２回目のコメントパターン	
		TXT_BLN_DATE_20 = 6619156, //【Text/balloon/ date.txt】生徒会に挨拶する深雪親愛度で３回目のコメントパターン
		TXT_BLN_DATE_21 = 6619157, //【Text/balloon/ date.txt】個々のアイドルのコメントにおいてコメント終了時に選択肢が出るあいさつ
		TXT_BLN_DATE_22 = 6619158,//Text/balloon/ date.txt
		TXT_BLN_DATE_23 = 6619159,//Text/balloon/ date.txt
		TXT_BLN_DATE_24 = 6619160,//Text/balloon/ date.txt
		TXT_BLN_DATE_25 = 6619161,//Text/balloon/ date.txt
		TXT_BLN_DATE_26 = 6619162,//Text/balloon/ date.txt
		TXT_BLN_DATE_27 = 6619163,//Text/balloon/ date.txt
		TXT_BLN_DATE_28 = 6619164,//Text/balloon/ date.txt
		TXT_BLN_DATE_29 = 6619165,//Text/balloon/ date.txt
		TXT_BLN_DATE_30 = 6619166,//Text/balloon/ date.txt
		TXT_BLN_DATE_31 = 6619167,//Text/balloon/ date.txt
		TXT_BLN_DATE_32 = 6619168,//Text/balloon/ date.txt
		TXT_BLN_DATE_33 = 6619169,//Text/balloon/ date.txt
		TXT_BLN_DATE_34 = 6619170,//Text/balloon/ date.txt
		TXT_BLN_DATE_35 = 6619171,//Text/balloon/ date.txt
		TXT_BLN_DATE_36 = 6619172,//Text/balloon/ date.txt
		/// <summary>
		/// 6619172 is suffix 36, so suffix 50 is 6619172 + 14 = 6619186.
		/// </summary>
		TXT_BLN_DATE_37 = 6619172 +  1,//Text/balloon/ date.txt
		TXT_BLN_DATE_38 = 6619172 +  2,//Text/balloon/ date.txt
		TXT_BLN_DATE_39 = 6619172 +  3,//Text/balloon/ date.txt
		TXT_BLN_DATE_40 = 6619172 +  4,//Text/balloon/ date.txt
		TXT_BLN_DATE_41 = 6619172 +  5,//Text/balloon/ date.txt
		TXT_BLN_DATE_42 = 6619172 +  6,//Text/balloon/ date.txt
		TXT_BLN_DATE_43 = 6619172 +  7,//Text/balloon/ date.txt
		TXT_BLN_DATE_44 = 6619172 +  8,//Text/balloon/ date.txt
		TXT_BLN_DATE_45 = 6619172 +  9,//Text/balloon/ date.txt
		TXT_BLN_DATE_46 = 6619172 + 10,//Text/balloon/ date.txt
		TXT_BLN_DATE_47 = 6619172 + 11,//Text/balloon/ date.txt
		TXT_BLN_DATE_48 = 6619172 + 12,//Text/balloon/ date.txt
		TXT_BLN_DATE_49 = 6619172 + 13,//Text/balloon/ date.txt
		TXT_BLN_DATE_50 = 6619172 + 14,//Text/balloon/ date.txt
		/// <summary>
		/// This continues from suffix 50 at 6619187, offset 51.
		/// </summary>
		TXT_BLN_DATE_101 = 6619187,//Text/balloon/ date.txt
        TXT_BLN_DATE_102 = 6619188,//Text/balloon/ date.txt
        TXT_BLN_DATE_103 = 6619189,//Text/balloon/ date.txt
        TXT_BLN_DATE_104 = 6619190,//Text/balloon/ date.txt
        TXT_BLN_DATE_105 = 6619191,//Text/balloon/ date.txt
        TXT_BLN_DATE_106 = 6619192,//Text/balloon/ date.txt
        TXT_BLN_DATE_107 = 6619193,//Text/balloon/ date.txt
        TXT_BLN_DATE_108 = 6619194,//Text/balloon/ date.txt
        TXT_BLN_DATE_109 = 6619195,//Text/balloon/ date.txt
        TXT_BLN_DATE_110 = 6619196,//Text/balloon/ date.txt
        TXT_BLN_DATE_111 = 6619197,//Text/balloon/ date.txt
        TXT_BLN_DATE_112 = 6619198,//Text/balloon/ date.txt
        TXT_BLN_DATE_113 = 6619199,//Text/balloon/ date.txt
        TXT_BLN_DATE_114 = 6619200,//Text/balloon/ date.txt
		TXT_BLN_DATE_115 = 6619201,//Text/balloon/ date.txt
		TXT_BLN_DATE_116 = 6619202,//Text/balloon/ date.txt
		TXT_BLN_DATE_117 = 6619203,//Text/balloon/ date.txt
		TXT_BLN_DATE_118 = 6619204,//Text/balloon/ date.txt
		TXT_BLN_DATE_119 = 6619205,//Text/balloon/ date.txt
		TXT_BLN_DATE_120 = 6619206,//Text/balloon/ date.txt
		TXT_BLN_DATE_121 = 6619207,//Text/balloon/ date.txt
		TXT_BLN_DATE_122 = 6619208,//Text/balloon/ date.txt
		TXT_BLN_DATE_123 = 6619209,//Text/balloon/ date.txt
		/// <summary>
		/// Suffixes 200 to 202 are offsets 74 to 76 of block 101.
		/// </summary>
		TXT_BLN_DATE_200 = 6619210, //【Text/balloon/ date.txt】生徒会に挨拶するときのマル秘閲覧資料あり台詞
		TXT_BLN_DATE_201 = 6619211, //【Text/balloon/ date.txt】生徒会に挨拶するときのマル秘閲覧資料無し台詞
		TXT_BLN_DATE_202 = 6619212, //【Text/balloon/ date.txt】生徒会に挨拶するときのマル秘閲覧資料リザーブ台詞

        /// <summary>
        // Text/ balloon/ kanzaki.txt
        /// </summary>
        TXT_BALLOON_KANZAKI_NULL = 6684672,//Text/balloon/ kanzaki.txt

        TXT_BLN_KANZAKI_01 = 6684673,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_02 = 6684674,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_03 = 6684675,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_04 = 6684676,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_05 = 6684677,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_06 = 6684678,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_07 = 6684679,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_08 = 6684680,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_09 = 6684681, //【Text/balloon/ kanzaki.txt】うんち（店内の桃のUoのコメント）
		TXT_BLN_KANZAKI_10 = 6684682, //【Text/balloon/ kanzaki.txt】アイドルのデフォルトコメント
		TXT_BLN_KANZAKI_11 = 6684683, //【Text/balloon/ kanzaki.txt】親愛度に応じたコメント
        TXT_BLN_KANZAKI_12 = 6684684,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_13 = 6684685, //【Text/balloon/ kanzaki.txt】新アイドルの初収集の時のコメント
		TXT_BLN_KANZAKI_14 = 6684686, //【Text/balloon/ kanzaki.txt】アイドルがコメントを喋れない状態の時のコメント
		TXT_BLN_KANZAKI_15 = 6684687, //【Text/balloon/ kanzaki.txt】アイドル初登場時のコメント
		TXT_BLN_KANZAKI_16 = 6684688, //【Text/balloon/ kanzaki.txt】アイドル再登場時のコメント
		TXT_BLN_KANZAKI_17 = 6684689, //【Text/balloon/ kanzaki.txt】生徒会に挨拶する沙耶親愛度で２回目のコメントパターン
		TXT_BLN_KANZAKI_18 = 6684690, //【Text/balloon/ kanzaki.txt】生徒会に挨拶する沙耶親愛度で３回目のコメントパターン
		TXT_BLN_KANZAKI_19 = 6684691, //【Text/balloon/ kanzaki.txt】生徒会に挨拶する深雪親愛度で２回目のコメントパターン
		TXT_BLN_KANZAKI_20 = 6684692, //【Text/balloon/ kanzaki.txt】生徒会に挨拶する深雪親愛度で３回目のコメントパターン
		TXT_BLN_KANZAKI_21 = 6684693, //【Text/balloon/ kanzaki.txt】個々のアイドルのコメントにおいてコメント終了時に選択肢が出るあいさつ
		TXT_BLN_KANZAKI_22 = 6684694,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_23 = 6684695,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_24 = 6684696,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_25 = 6684697,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_26 = 6684698,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_27 = 6684699,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_28 = 6684700,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_29 = 6684701,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_30 = 6684702,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_31 = 6684703,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_32 = 6684704,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_33 = 6684705,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_34 = 6684706,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_35 = 6684707,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_36 = 6684708,//Text/balloon/ kanzaki.txt

		/// <summary>
		/// 6684708 is suffix 36, so suffix 50 is 6684722.
		/// </summary>
		TXT_BLN_KANZAKI_37 = 6684708 +  1,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_38 = 6684708 +  2,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_39 = 6684708 +  3,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_40 = 6684708 +  4,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_41 = 6684708 +  5,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_42 = 6684708 +  6,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_43 = 6684708 +  7,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_44 = 6684708 +  8,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_45 = 6684708 +  9,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_46 = 6684708 + 10,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_47 = 6684708 + 11,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_48 = 6684708 + 12,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_49 = 6684708 + 13,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_50 = 6684708 + 14,//Text/balloon/ kanzaki.txt

		/// <summary>
		/// This continues from suffix 50 at 6684723, offset 51.
		/// </summary>
		TXT_BLN_KANZAKI_101 = 6684723,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_102 = 6684724,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_103 = 6684725,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_104 = 6684726,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_105 = 6684727,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_106 = 6684728,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_107 = 6684729,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_108 = 6684730,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_109 = 6684731,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_110 = 6684732,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_111 = 6684733,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_112 = 6684734,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_113 = 6684735,//Text/balloon/ kanzaki.txt
        TXT_BLN_KANZAKI_114 = 6684736,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_115 = 6684737,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_116 = 6684738,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_117 = 6684739,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_118 = 6684740,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_119 = 6684741,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_120 = 6684742,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_121 = 6684743,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_122 = 6684744,//Text/balloon/ kanzaki.txt
		TXT_BLN_KANZAKI_123 = 6684745,//Text/balloon/ kanzaki.txt
		/// <summary>
		/// Suffixes 200 to 202 are offsets 74 to 76 of block 102.
		/// </summary>
		TXT_BLN_KANZAKI_200 = 6684746, //【Text/balloon/ kanzaki.txt】生徒会に挨拶するときのマル秘閲覧資料あり台詞
		TXT_BLN_KANZAKI_201 = 6684747, //【Text/balloon/ kanzaki.txt】生徒会に挨拶するときのマル秘閲覧資料なし台詞
		TXT_BLN_KANZAKI_202 = 6684748, //【Text/balloon/ kanzaki.txt】生徒会に挨拶するときのマル秘閲覧資料リザーブ台詞

        /// <summary>
        // Text/ balloon/ customers.txt
        /// </summary>
        TXT_BALLOON_CUSTOMERS_NULL = 6750208,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_07 = 6750209,//Text/balloon/ customers.txt
        TXT_BLN_CUSTOMERS_08 = 6750210,//Text/balloon/ customers.txt
        TXT_BLN_CUSTOMERS_09 = 6750211,//Text/balloon/ customers.txt
        /// <summary>
        /// Here suffixes 200 to 202 take offsets 4 to 6, before suffixes 14 to 21. Suffix order and
        /// value order differ in this block.
        /// </summary>
        TXT_BLN_CUSTOMERS_200 = 6750212, //【Text/balloon/ customers.txt】生徒会に挨拶するときのマル秘閲覧資料あり台詞
		TXT_BLN_CUSTOMERS_201 = 6750213, //【Text/balloon/ customers.txt】生徒会に挨拶するときのマル秘閲覧資料なし台詞
		TXT_BLN_CUSTOMERS_202 = 6750214, //【Text/balloon/ customers.txt】生徒会に挨拶するときのマル秘閲覧資料リザーブ台詞
		/// <summary>
		/// Suffix 14 is offset 7 (6750215 - 6750208). Suffixes 10 to 13 have no entries.
		/// </summary>
		TXT_BLN_CUSTOMERS_14 = 6750215,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_15 = 6750216,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_16 = 6750217,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_17 = 6750218,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_18 = 6750219,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_19 = 6750220,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_20 = 6750221,//Text/balloon/ customers.txt
		TXT_BLN_CUSTOMERS_21 = 6750222,//Text/balloon/ customers.txt

		/// <summary>
		// Text/ balloon/ collaborate_00.txt
		/// </summary>
		TXT_BALLOON_COLLABORATE_00_NULL = 6815744,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_101 = 6815745,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_102 = 6815746,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_103 = 6815747,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_104 = 6815748,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_105 = 6815749,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_106 = 6815750,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_107 = 6815751,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_108 = 6815752,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_109 = 6815753,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_110 = 6815754,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_111 = 6815755,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_112 = 6815756,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_113 = 6815757,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_114 = 6815758,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_115 = 6815759,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_116 = 6815760,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_117 = 6815761,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_118 = 6815762,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_119 = 6815763,//Text/balloon/ collaborate_00.txt
		TXT_BLN_COLLABORATE_00_120 = 6815764,//Text/balloon/ collaborate_00.txt

		/// <summary>
		// Text/ balloon/ collaborate_01.txt
		/// </summary>
		TXT_BALLOON_COLLABORATE_01_NULL = 6881280,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_101 = 6881281,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_102 = 6881282,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_103 = 6881283,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_104 = 6881284,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_105 = 6881285,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_106 = 6881286,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_107 = 6881287,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_108 = 6881288,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_109 = 6881289,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_110 = 6881290,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_111 = 6881291,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_112 = 6881292,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_113 = 6881293,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_114 = 6881294,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_115 = 6881295,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_116 = 6881296,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_117 = 6881297,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_118 = 6881298,//Text/balloon/ collaborate_01.txt
		TXT_BLN_COLLABORATE_01_119 = 6881299,//Text/balloon/ collaborate_01.txt
		/// <summary>
		/// This is the last member and the highest value (6881300, block 105, offset 20). A new
		/// block would start at 6946816 = 106 * 65536.
		/// </summary>
		TXT_BLN_COLLABORATE_01_120 = 6881300//Text/balloon/ collaborate_01.txt
	}	

}
