namespace IxtaVel
{
	/// <summary>
	/// Numbering starts at 1, so a default or zeroed AcTblMode matches none of the named modes.
	/// </summary>
	internal enum AcTblMode : int
	{
		NEW_REG  = 1,
		LPP_ID,
		NEW_GAME,
	}

	/// <summary>
	/// NUM is 4 and counts the named response types. Items added before NUM shift it.
	/// </summary>
	public enum tblResponseType : uint
	{
		NON = 0,		///< @brief 通常の通信
		RESERVE,		///< @brief 予約処理
		CONFIRM,		///< @brief 確定処理
		DIRECT,			///< @brief 動作確認用
		NUM,
	};


	/// <summary>
	/// Codes are hexadecimal and grouped by high byte per subsystem. After 0x1009 the next code is
	/// 0x1010, so 0x100A to 0x100F are not defined here. Several operations come as a reserve and a
	/// confirm code pair, matching the RESERVE and CONFIRM response types.
	/// </summary>
	public enum Communicate : uint
	{
		// LocalQuest
		LOCAL_QUEST_LIST           = 0x0100,	///< @brief 0x0100: ローカルクエスト - クエスト一覧取得
		LOCAL_QUEST_LIST_ADD       = 0x0101,	///< @brief 0x0101: ローカルクエスト - クエストリスト追加
		LOCAL_QUEST_LIST_DEL       = 0x0102,	///< @brief 0x0102: ローカルクエスト - クエストリスト削除
		LOCAL_QUEST_COMPLETION     = 0x0103,	///< @brief 0x0103: ローカルクエスト - クエストクリア

		// Event
		EVENT_IDOL                 = 0x0200,	///< @brief 0x0200: イベント - アイドルイベント発動
		EVENT_FORCE                = 0x0201,	///< @brief 0x0201: イベント - イベント強制実行

		// Modifier
		MODIFIER_REWARD            = 0x0300,	///< @brief 0x0300: Modifier - 外部要因入力
		MODIFIER_STATUS            = 0x0301,	///< @brief 0x0301: Modifier - ステータス取得

		// Micro Storage
		MICRO_STORAGE_SAVE         = 0x0400,	///< @brief 0x0400: 定点声MicroStorage - セーブデータ保存
		MICRO_STORAGE_LOAD         = 0x0401,	///< @brief 0x0401: 定点声MicroStorage - セーブデータ読み込み

		// Script Manager
		SCRIPT_SET                 = 0x0600,	///< @brief 0x0600: Script Manager - スクリプト設定
		SCRIPT_GET                 = 0x0601,	///< @brief 0x0601: Script Manager - スクリプト取得

		// Information
		INFO_LIST                  = 0x0700,	///< @brief 0x0700: News Manager - 一覧取得
		INFO_GET                   = 0x0701,	///< @brief 0x0701: News Manager - インフォメーション取得
		INFO_READ                  = 0x0702,	///< @brief 0x0702: News Manager - 既読
		INFO_DELETE                = 0x0703,	///< @brief 0x0703: News Manager - 削除
		INFO_RECOMMEND             = 0x0704,	///< @brief 0x0704: News Manager - おすすめ情報一覧

		// System Info
		SYSTEM_INFO_RARE           =  0x0800,	///< @brief 0x0800: システム情報 - レア度
		SYSTEM_INFO_TENSION        =  0x0801,	///< @brief 0x0801: システム情報 - テンションアップ
		SYSTEM_INFO_ENTER_TEXT     =  0x0802,	///< @brief 0x0802: システム情報 - 入店演出一言表示
		SYSTEM_INFO_RATE           =  0x0804,	///< @brief 0x0804: システム情報 - レート情報

		// User Data
		GET_USER_DATA              = 0x1000,	///< @brief 0x1000: UserData - ユーザーデータ取得
		GET_SIMPLE_USER_DATA       = 0x1001,	///< @brief 0x1001: UserData - 簡易ユーザーデータ取得
		GET_FRIEND_LIST            = 0x1002,	///< @brief 0x1002: UserData - 友達リスト取得
		GET_BLACK_LIST             = 0x1003,	///< @brief 0x1003: UserData - ブラックリスト取得
		GET_FOOTPRINT_LIST         = 0x1004,	///< @brief 0x1004: ユーザーデータ- 足あとリスト取得
		GET_ACTIVE_USER_LIST       = 0x1005,	///< @brief 0x1005: ユーザーデータ- 指定時間以内のuser_idリスト取得
		GET_POSSESSION_FINITE_ITEM_LIST       = 0x1006,	///< @brief 0x1006: UserData - 所持消費アイテム取得
		GET_OTHERS_USER_DATA       = 0x1007,	///< @brief 0x1007: UserData - 他人の詳細ユーザーデータ取得
		GET_FRIEND_OF_FRIEND_LIST  = 0x1008,	///< @brief 0x1008: UserData - 友だちのともだちリスト取得
		RELEASE_FRIEND_LIST        = 0x1009,	///< @brief 0x1009: UserData - 友達解除
		/// <summary>
		/// Hexadecimal 0x1010 is 4112, not 1010 decimal. It is written as the next code after
		/// 0x1009 but is not adjacent to it.
		/// </summary>
		APPROVAL_FRIEND_PENDING    = 0x1010,	///< @brief 0x1010: UserData - 友達承認
		REJECTION_FRIEND_PENDING   = 0x1011,	///< @brief 0x1011: UserData - 友達拒否
		CANCEL_FRIEND_ENTRY        = 0x1012,	///< @brief 0x1012: UserData - 友達申請取り消し
		PETITION_FRIEND_ENTRY      = 0x1013,	///< @brief 0x1013: UserData - 友達申請
		ADD_BLACK_LIST             = 0x1014,	///< @brief 0x1014: UserData - ブラックリスト登録
		RELEASE_BLACK_LIST         = 0x1015,	///< @brief 0x1015: UserData - ブラックリスト解除
		CREATE_USER_DATA           = 0x1016,	///< @brief 0x1016: UserData - 新規レストラン作成
		CHANGE_PROFILE_DATA        = 0x1017,	///< @brief 0x1017: UserData - レストラン名、オーナー名、コメントの更新
		GET_FRIEND_ENTRY_LIST      = 0x1018,	///< @brief 0x1018: UserData - 友達申請一覧
		GET_FRIEND_PENDING_LIST    = 0x1019,	///< @brief 0x1019: UserData - 友達承認待ち一覧

		GET_RECORD_LIST            = 0x1020,	///< @brief 0x1020: UserData - アイドル集め(記録帳)の状態リストを取得
		GET_USER_PRESENT_LIST      = 0x1021,	///< @brief 0x1021: UserData - 受信箱の取得
		RECEIVE_USER_PRESENT       = 0x1022,	///< @brief 0x1022: UserData - 受信箱のプレゼント(受け取り)
		USE_FINITE_ITEM_CONFIRM    = 0x1023,	///< @brief 0x1023: UserData - 消費系アイテムの使用確認
		USE_FINITE_ITEM_RESERVE    = 0x1024,	///< @brief 0x1024: UserData - 消費系アイテムの使用予約
		GET_POSSESSION_FURNITURE_LIST = 0x1025,	///< @brief 0x1025: UserData - 一覧家具の所持数
		/// <summary>
		/// The all-receive operation uses two codes: 0x1026 reserves and 0x1027 receives. The
		/// reserve code has the lower value here, unlike 0x1023/0x1024.
		/// </summary>
		RESERVE_USER_PRESENT_ALL   = 0x1026,	///< @brief 0x1026: UserData - 受信箱のプレゼント全受け取り(予約)
		RECEIVE_USER_PRESENT_ALL   = 0x1027,	///< @brief 0x1027: UserData - 受信箱のプレゼント全受け取り
		USE_FINITE_ITEM_CONFIRM_FOR_RESET_STAGE_QUEST_TRY_COUNT    = 0x1028,	///< @brief 0x1028: UserData - ステージクエスト・トライカウント回復アイテムの使用(確定処理)
		USE_FINITE_ITEM_RESERVE_FOR_RESET_STAGE_QUEST_TRY_COUNT    = 0x1029,	///< @brief 0x1029: UserData - ステージクエスト・トライカウント回復アイテムの使用(予約処理)

		// Quest
		GET_QUEST_LIST             = 0x1100,	///< @brief 0x1100: Quest - クエストリスト取得
		GET_QUEST_PROGRESS         = 0x1101,	///< @brief 0x1101: Quest - クエスト進行取得
		CHECK_QUEST                = 0x1102,   ///< @brief 0x1102: Quest - クエスト進行取得

		// Resource Controller
		GET_TEXTURE_TBL            = 0x1200,	///< @brief 0x1200: Resource Controller - テクスチャテーブル取得
		GET_BGM_LIST               = 0x1201,	///< @brief 0x1201: Resource Controller - BGMテーブル取得

		// Master Data
		GET_NPC_PARAMS             = 0x1300,	///< @brief 0x1300: Master Data - NPCパラメータ取得
		GET_RECIPE_LIST            = 0x1301,	///< @brief 0x1301: Master Data - 料理一覧取得
		GET_FURNITURE_LIST         = 0x1302,	///< @brief 0x1302: Master Data - 家具一覧取得
		GET_LAYOUT_DATA            = 0x1303,	///< @brief 0x1303: Master Data - レストランレイアウト取得
		PUT_LAYOUT_DATA            = 0x1304,	///< @brief 0x1304: Master Data - レストランレイアウト保存
		NOTIFY_EAT_FOOD            = 0x1305,	///< @brief 0x1305: Master Data - 料理食べた通知
		GET_LAYOUT_DATA_SAVE_LOAD = 0x1306,		///< @brief 0x1306: Master Data - レストランレイアウト取得(セーブ/ロード)
		PUT_LAYOUT_DATA_SAVE_LOAD = 0x1307,		///< @brief 0x1307: Master Data - レストランレイアウト保存(セーブ/ロード)
		/// <summary>
		/// The layout save-slot unlock is split into reserve 0x1308 and confirm 0x1309.
		/// </summary>
		RESERVE_UNLOCK_LAYOUT_SAVE_SLOT     = 0x1308,	///< @brief 0x1308: Master Data - レイアウトセーブ/ロード　アンロック	予約
		CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT     = 0x1309,	///< @brief 0x1309: Master Data - レイアウトセーブ/ロード　アンロック	確定
		NOTIFY_IDOL_SUPPORT_POINT			= 0x1310,	///< @brief 0x1310: Master Data - アイドルサポートポイント通知

		// Idol Event
		GET_IDOL_EVENT_ALL         = 0x1400,	///< @brief 0x1400: アイドルイベント - 全情報を一度に取得
		GET_EVENT_LIST             = 0x1401,	///< @brief 0x1401: Idol Event - イベント一覧取得
		READ_EVENT                 = 0x1402,	///< @brief 0x1402: Idol Event - イベントを閲覧
		ADD_EVENT                  = 0x1403,	///< @brief 0x1403:     イベント登録
		GET_IDOL_EVENT             = 0x1404,	///< @brief 0x1404:     イベント取得
		START_SKINSHIP             = 0x1405,	///< @brief 0x1405: Idol Event - なでなで開始
		END_SKINSHIP               = 0x1406,	///< @brief 0x1406: Idol Event - なでなで強制終了
		GET_EVENT_LIST_V2          = 0x1407,	///< @brief 0x1407: Idol Event - 未読アイドルイベント取得

		// DownLoad Data
		GET_RECOMMEND_ITEM_LIST    = 0x1500,	///< @brief 0x1500: おすすめアイテムリストを取得
		GET_TELOP_LIST             = 0x1501,	///< @brief 0x1501: 流すテロップリストを取得
		GET_DOWNLOAD_DATA_TYPE	   = 0x1600,	///< @brief 0x1600: ダウンロードが必要なデータタイプを取得
		COMP_DOWNLOAD_DATA		   = 0x1601,	///< @brief 0x1601: ダウンロードが終了したことを伝える
		
		// SYSTEM DATA
		GET_SYSTEM_DATA				= 0x1700,	///< @brief 0x1700: システム情報取得
		
		// IdolList
		GET_IDOL_LIST				= 0x1800,	///< @brief 0x1800: アイドル一覧取得
		GET_IDOL_SUPPORT_POINT_DEFS	= 0x1801,	///< @brief 0x1801: アイドルサポートポイント一覧取得
		GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT		= 0x1802,	///< @brief 0x1802: サポートポイントのテキスト設定取得
		GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT	= 0x1803,	///< @brief 0x1803: サポートポイントのおでかけ増加設定取得
	
		// ソーシャル
		GET_RANKING_FOR_OUTING_LIST	= 0x1900,	///< @brief 0x1900: おでかけランキング
		
		// 消費アイテム
		GET_FINITE_ITEM_LIST       = 0x2000,	///< @brief 0x2000: 消費アイテム - アイテム一覧取得
		GET_ITEM_SHOP_PRODUCT_LIST = 0x2001,	///< @brief 0x2001: 消費アイテム - アイテムショップ販売一覧を取得
		/// <summary>
		/// The confirm code 0x2002 is lower than its reserve code 0x2003, so numeric order does not
		/// give call order.
		/// </summary>
		EXCHANGE_ITEM_SHOP_PRODUCT_CONFIRM = 0x2002,	///< @brief 0x2002: 消費アイテム - アイテムショップ販売の交換(確定)
		EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE = 0x2003,	///< @brief 0x2003: 消費アイテム - アイテムショップ販売の交換(予約)
		CHECK_SPECIFIED_EXPANSION_LEVEL    = 0x2004,	///< @brief 0x2004: 拡張 - 指定拡張レベルチェック
		PURCHASE_SPECIFIED_EXPANSION_LEVEL = 0x2005,	///< @brief 0x2005: 拡張 - 指定拡張レベル購入（GoBossCity拡張チェックも同時に行われます）

		// おみやげ
		EXCHANGE_FURNITURE_CONFIRM = 0x2006,	///< @brief 0x2006: 指定アイテムを家具に交換(確定)
		EXCHANGE_FURNITURE_RESERVE = 0x2007,	///< @brief 0x2007: 指定アイテムを家具に交換(予約)
		EXCHANGE_FROM_FURNITURE_RESERVE = 0x2008,	///< @brief 0x2008: 指定家具をアイテムに交換(予約)
		EXCHANGE_FROM_FURNITURE_CONFIRM = 0x2009,	///< @brief 0x2009: 指定家具をアイテムに交換(確定)
		
		// ステージクエスト
		GET_STAGE_QUEST_LIST       = 0x2100,	///< @brief 0x2100: ステージクエスト - 発生情報を取得
		GET_STAGE_DATA             = 0x2101,	///< @brief 0x2101: ステージクエスト - 会場の状態を取得
		NOTIFY_STAGE_QUEST_START   = 0x2102,	///< @brief 0x2102: ステージクエスト - 利益を反映し、ステージクエストを確定状態にする(アイドルイベント終了時)
		NOTIFY_STAGE_QUEST_END     = 0x2103,	///< @brief 0x2103: ステージクエスト - ステージクエストの結果を確定状態にする(ライブ成功・失敗時)
		RESERVE_STAGE_QUEST_START  = 0x2104,	///< @brief 0x2104: ステージクエスト - 利益を反映したライブクエストの予約

		// パスポート
		CHANGE_PP_SECURITY_CODE    = 0x2200,	///< @brief 0x2200: PASSPORT - PP引き継ぎパスワード変更
		SET_PP_REAL_BIRTHDAY       = 0x2201,	///< @brief 0x2201: PASSPORT - 年齢認証完了後の生年月日登録

		// Gacha
		DRAW_GACHA                 = 0x2300,	///< @brief 0x2300: Gacha - ガチャを引く
		GET_GACHA_LIST             = 0x2301,	///< @brief 0x2301: Gacha - ガチャ一覧取得
		GET_GACHA_LOG              = 0x2302,	///< @brief 0x2302: Gacha - ガチャログ取得
		DRAW_GACHA_RESERVE         = 0x2303,	///< @brief 0x2303: Gacha - ガチャを引く(予約)

		// 調理
		GET_COMPOSITION_INFO       = 0x2400,	///< @brief 0x2400: 調理 - 調理情報を取得
		ACT_RECIPE_POWER_UP        = 0x2401,	///< @brief 0x2401: 料理 - 料理のパワーUP

		// SapiJewelWallet
		SET_APNS_DEVICE_TOKEN       = 0x2500,	///< @brief 0x2500: iOSプッシュ通知 - 端末ユニークIDを登録
		SET_GCM_REGISTRATION_ID     = 0x2501,	///< @brief 0x2501: Androidプッシュ通知 - 端末ユニークIDを登録
		SET_PUSH_NOTIFICATION_FLAGS = 0x2502,	///< @brief 0x2502: プッシュ通知 - 各設定フラグを登録

		// BossCity(がちポケ)
		GET_THEME_COOKING_SETTING_DATA     = 0x2600,	///< @brief 0x2600: ボスガチポケ用 - テーマ調理セッティング情報を取得
		GET_THEME_COOKING_EVENT_INFO       = 0x2601,	///< @brief 0x2601: ボスガチポケ用 - 指定イベントの状態を取得
		NOTIFY_THEME_COOKING_BOSS_DEFEAT   = 0x2602,	///< @brief 0x2602: ボスガチポケ用 - ボスを撃退した通知

		// BossCity(がちポケ-イベント開始誘導用)
		NOTIFY_THEME_COOKING_BOSS_ENTER    = 0x2603,    ///< @brief 0x2603: ボスガチポケ用 誘導広告 - ボスガチポケ広告にボスが登場
	};

	/// <summary>
	/// Values start at 1. Zero matches no flag, and the values are distinct codes, not bit masks.
	/// </summary>
	internal enum ENTRY_FLAG : int
	{
		JEWEL_STOP_SELLING = 1,
		JEWEL_STOP_USING   = 2,
		LOGIN_WEBVIEW_REPEAT = 3,
		LOGIN_WEBVIEW_RETURN = 4,
		LOGIN_WEBVIEW_NO_OPEN = 5,
	}

	public struct EndSkinshipInfo
	{
		public string text;
	}

	public struct EventInfo
	{
		public int id;			///< @brief イベントID
		public string name;		///< @brief イベント名
		public string script;	///< @brief シナリオ名
		public int cid;			///< @brief キャラクターID
		public int count;		///< @brief 実行回数
		public bool isOpened;	///< @brief 공개 여부
		public bool isLimited;	///< @brief 限定公開か
	}

	public struct EventInfoList
	{
		/// <summary>
		/// The count travels beside the array and is not derived from infos.Length.
		/// </summary>
		public int nums;		///< @brief イベント数
		public EventInfo[] infos;
	}

	public struct EventUserInfo
	{
		public int friendship;	///< @brief 友好度
		public int sk_param1;
		public int sk_param2;
		public int sk_param3;
		public int sk_timer;
	}

	// ステージクエスト
	public struct StageQuest
	{
		/// <summary>
		/// Per the field notes, 0 in new_quest_id and time_limit is treated as reflected, while 0
		/// in end_quest_id is not.
		/// </summary>
		public uint new_quest_id;	///	@brief 新しく発生したステージクエストID 0は反映
		public Stage.StageQuestInfo quest_info;

		/// <summary>
		/// happen_nums is a separate count next to happen_info. Nothing in this struct ties it to
		/// the array length.
		/// </summary>
		public uint happen_nums;
		public Stage.StageQuestInfo[] happen_info;

		public uint end_quest_id;	///!< @brief 終了したステージクエストID 0は反映しない

		public uint time_limit;		///	@brief 制限間 0は反映
		public uint remain_time;	///	@brief 残り時間
	}

	//----勝利クエスト用----
	public struct SuccessQuest{
		public int qid;				/// クエストID
		public int type;			/// クエストタイプ
		public int reward_num;		/// 報酬数
		public QuestReward[] reward_list;	/// 報酬
		public int reward_type;		/// 報酬アイテムの種類
		public int reward;			/// 報酬内容
		public string name;			/// クエスト名
		public string reward_name;	/// 報酬名
	}
	//----敗北クエスト用----
	public struct FailureQuest{
		public int qid;				/// クエストID
		public int type;			/// クエストタイプ
		public string name;			/// クエスト名
	}
	//----クリアクエスト用----
	public struct OpenQuest{
		public int qid;				/// クエストID
		public int type;			/// クエストタイプ
		public int reward_num;		/// 報酬数
		public QuestReward[] reward_list;	/// 報酬
		public int reward_type;		/// 報酬アイテムの種類
		public int reward;			/// 報酬内容
		public string name;			/// クエスト名
		public string comment;		/// クエスト文言
		public string reward_name;	/// 報酬名
		public int progress_now;	/// 進行情報	進行中の数
		public int progress_end;	/// 進行情報	進行可能の条件
		public short all_num;		/// 全体数
		public short local_num;		/// 個別数
		public int limit;			/// 制限回数
		public int icon;			/// クエストに表示させるアイコンのID
		public int tab;				/// クエストが貼ってあるタブ
		public QuestRecipeData recipe_data;
	}
	//---クエストまとめ---
	public struct CheckQuestList{
		public int success_nums;		/// 成功クエスト数
		public SuccessQuest[]success;	/// クエストリスト戦勝  
		public int failure_nums;		/// 失敗クエスト数
		public FailureQuest[] failure;	/// クエストリスト敗北
		public int open_nums;			/// クリアクエスト数
		public OpenQuest[] open;		/// クエストリストクリア
		public StageQuest stage_quest;	/// ステージクエスト情報
	};

	/// <summary>
	/// NONE is 0 and NOT_ENOUGH is 7. NOT_ENOUGH marks a draw that cannot be made, not a payment
	/// method.
	/// </summary>
	public enum DRAW_GACHA_COST_TYPE : int
	{
		NONE = 0,
		FREE,				///< @brief 無料(料金を払わない)
		ITEM,				///< @brief 複合消費アイテム(料金がかからない)
		JEWEL,				///< @brief 宝石
		RICH,				///< @brief お金
		YP,					///< @brief パスポートポイント
		MEDAL,				///< @brief ガチャメダル
		NOT_ENOUGH,			///< @brief 料金不足(ガチャを引けない)
	};

	/// <summary>
	/// Values 0 to 8 have the same names and numbers as FINITE_ITEM_EFFECT_ID. At 9 they diverge:
	/// the composite RECOVERY_PUBLICITY_REPUTATION here versus REPUTATION there. Casting between
	/// the two enums is only name-preserving below 9.
	/// </summary>
	public enum FINITE_ITEM_CATEGORY : byte
	{
		NON = 0,			///< @brief 対応なし
		RECOVERY,			///< @brief 回復
		PUBLICITY,			///< @brief 宣伝
		EMPLOYEE,			///< @brief アルバイト
		CENTER,				///< @brief センター
		BATTLE,				///< @brief 戦闘
		GACHA_TICKET,		///< @brief ガチャチケット
		QUEST_RETRY,		///< @brief クエスト・リトライ
		TRANSFORMATION,		///< @brief 変身系
		RECOVERY_PUBLICITY_REPUTATION,	///< @brief 複合系 体力回復・宣伝・名声値
		STAMP,			///< @brief スタンプ系
	};


	public enum FINITE_ITEM_EFFECT_ID : byte
	{
		NON = 0,		///< @brief 対応なし
		RECOVERY,		///< @brief 回復
		PUBLICITY,		///< @brief 宣伝
		EMPLOYEE,		///< @brief アルバイト
		CENTER,			///< @brief センター
		BATTLE,			///< @brief 戦闘
		GACHA_TICKET,	///< @brief ガチャチケット
		QUEST_RETRY,	///< @brief クエスト・リトライ
		TRANSFORMATION,	///< @brief 変身
		REPUTATION,		///< @brief 名声値
	};


	/// <summary>
	/// The first four values match ITEM_SHOP_PRODUCT_TAB. HIDE, 4, exists only here.
	/// </summary>
	public enum FINITE_ITEM_TAB : byte
	{
		NON = 0,		///< @brief 対応なし
		RECOVERY,		///< @brief 回復
		PUBLICITY,		///< @brief 宣伝
		ETC,			///< @brief その他
		HIDE,			///< @brief 非表示設定
	};


	public enum FINITE_ITEM_USE : byte
	{
		UNUSABLE  = 0,	///< @brief 使用不可
		AVAILABLE = 1,	///< @brief 使用可能
	};


	/// <summary>
	/// Controls display when the held count is zero. DISP_PURCHASE, 2, also routes to purchase when
	/// buying is possible.
	/// </summary>
	public enum FINITE_ITEM_ZERO : byte
	{
		HIDE         = 0,	///< @brief 表示しない
		DISP         = 1,	///< @brief 表示する
		DISP_PURCHASE= 2,	///< @brief 表示する(購入可能な場合は購入へ遷移する)
	};

	public enum GACHA_LAYOUT_TYPE : int
	{
		JEWEL = 0,
		TEXTURE,
		NUMBER,
		YP,
		YP_TXT,
		KO,
		BASE,
	};

	/// <summary>
	/// GACHA_PACK and the following GACHA_PACK_* enums are zero-based ordinals 0, 1, 2 and so on.
	/// Reordering members changes every position that uses them.
	/// </summary>
	public enum GACHA_PACK : int
	{
		GACHA_PACK_REWARD = 0,
		GACHA_PACK_PRESENT,
		GACHA_PACK_EFFECT,
		GACHA_PACK_DIALOG,
		GACHA_PACK_GENERAL_DIALOG,
	};
	/// <summary>
	/// Field positions 0 to 5 of a reward entry: TYPE, ID, NUM, RARE, NEW_FLAG, EFFECT.
	/// </summary>
	public enum GACHA_PACK_REWARD : int
	{
		TYPE = 0,
		ID,
		NUM,
		RARE,
		NEW_FLAG,
		EFFECT,
	};
	/// <summary>
	/// Starts at 1, so 0 is not a valid reward type.
	/// </summary>
	public enum GACHA_PACK_REWARD_TYPE : int
	{
		RECIPE = 1,
		FURNITURE = 2,
	};

	public enum GACHA_PACK_EFFECT : int
	{
		GACHA_PACK_EFFECT_BASE = 0,   ///< @brief ベーステクスチャ
		GACHA_PACK_EFFECT_ADD1,       ///< @brief 流れ星
		GACHA_PACK_EFFECT_ADD2,       ///< @brief スレ
		/// <summary>
		/// LAST is 3. It is drawn above the others so input is blocked during the effect, and SE
		/// and HEROINE come after it numerically.
		/// </summary>
		GACHA_PACK_EFFECT_LAST,       ///< @brief 最後のエフェクト（操作出来ないようにするためより上に表示する)
		GACHA_PACK_EFFECT_SE,			///< @brief 演出に紐づくSE
		GACHA_PACK_EFFECT_HEROINE,       ///< @brief ヒロインのエフェクト
	};

	public enum GACHA_PACK_DIALOG : int
	{
		GACHA_PACK_DIALOG_TEX = 0,
		GACHA_PACK_DIALOG_NUM,
		GACHA_PACK_DIALOG_TITLE,
		GACHA_PACK_DIALOG_MESSAGE,
	};

	///@brief アイドルイベント種別
	public enum IDOL_EVENT_TYPE : int
	{
		/// ループするイベント
		/// 季節イベントと友好度のアニメーションを想定しています
		LOOP = 0,///	@brief ループ
       
		/// 一度きりのイベント
		/// 開店演出や友好度イベント、受け取る家具などを想定しています
		ONCE,///	@brief 一度きり
       
		/// なでなでイベント
		SKINSHIP,///	@brief なで
       
		//-----下記は内部イベント扱いのイベント
		LIMIT_QUEST,   ///@brief 指定のクエストクリアを待つイベント
		LOOP_QUEST,    ///@brief 指定のクエストクリアの有無を反映させるためのイベント　
	};

	///@brief おでかけ一覧情報
	public struct IdolEventInfo
	{
		public int id;			///< @brief イベントID
		public string name;		///< @brief イベント名
		public string script;	///< @brief シナリオ名
		public int cid;			///< @brief キャラクターID
		public int timing;		///< @brief タイミング
		public int type;		///< @brief タイプ
		public int count;		///< @brief 実行回数
	}

	public enum ITEM_SHOP_PRODUCT_TAB : byte
	{
		NON = 0,		///< @brief 対応なし
		RECOVERY,		///< @brief 回復
		PUBLICITY,		///< @brief 宣伝
		ETC,			///< @brief その他
	};

	// アイドルリスト
	public struct IdolInfo
	{
		public int cid;				// キャラクターID
		public int gid;				// グラフィックID(顔グラ)
		public string family_name;	// アイドルの苗字
		public string first_name;	// アイドルの名前
		public string nickname;		// ニックネーム
		public int status;			// ステータス webQで追加
		public int red;				// RGB赤色
		public int green;			// RGB緑色
		public int blue;			// RGB青色
		public int bonus;			// ボーナス値
		public int friendship;		// 友好度
		public int food;			// 食べた回数
		public int sk_param;		// なで用字体
		public int sk_timer;		// なで用タイマ
	}

	//	アイドルニックネーム情報
	public struct IdolNickname
	{
		public bool usable;			//	使用可能か
		public int	call_id;		//	コールID
		public int	cid;			//	アイドルID
		public string nickname;		//	ニックネーム
	}

	// ログインボーナス受け取り種別
	public enum LOGIN_BONUS_TYPE : int
	{
		BONUS_NONE = 0,		///< @brief なし
		BONUS_RECIPE,		///< @brief 料理
		BONUS_FURNITURE,	///< @brief 家具
		BONUS_RECORD,		///< @brief アイドル記録
		BONUS_RICH,			///< @brief $
		BONUS_JEWEL,		///< @brief 宝石
		BONUS_ITEM,			///< @brief 消費系アイテム
		BONUS_BGM,			///< @brief BGM
		BONUS_EVENT,		///< @brief アイドルイベント
	}

	/// <summary>
	/// This enum mixes buffer lengths, byte sizes, list limits and sentinel values. Several members
	/// share a value, for example the four 100-entry maxima. Using any of them as a number needs an
	/// (int) cast.
	/// </summary>
	public enum NET_TYPE : int
	{
		URL_LEN = 128,
		/// <summary>
		/// Because sizeof(byte) is 1, each *_SIZE equals its *_LEN times the multiplier. For
		/// example, URL_SIZE is 128.
		/// </summary>
		URL_SIZE = URL_LEN * sizeof(byte),			///< @brief バッファサイズ
		PLUS_PASS_LEN = 12,
		PLUS_PASS_SIZE = PLUS_PASS_LEN * sizeof(byte),		///< @brief バッファサイズ
		FCODE_LEN = 16,
		FCODE_SIZE = FCODE_LEN * sizeof(byte),			///< @brief バッファサイズ
		LOGIN_KEY_LEN = 20,
		LOGIN_KEY_SIZE = LOGIN_KEY_LEN * sizeof(byte),		///< @brief バッファサイズ
		RESERVE_TICKET_ID_SIZE = 20 * sizeof(byte),
		STORE_PRODUCT_ID_SIZE = 64 * sizeof(byte),

		USER_NAME_LEN = 8,
		/// <summary>
		/// Four bytes per character: 4 * 8 = 32 bytes for USER_NAME_LEN 8. SHOP_NAME, COMMENT,
		/// VOLTAGE_RANK and LAYOUT_NAME each give 4 * 16 = 64 bytes.
		/// </summary>
		USER_NAME_SIZE = 4 * USER_NAME_LEN * sizeof(byte),	///< @brief バッファサイズ
		SHOP_NAME_LEN = 16,
		SHOP_NAME_SIZE = 4 * SHOP_NAME_LEN * sizeof(byte),	///< @brief バッファサイズ
		COMMENT_LEN = 16,
		COMMENT_SIZE = 4 * COMMENT_LEN * sizeof(byte),		///< @brief バッファサイズ
		ITEM_NAME_LEN = 16,
		/// <summary>
		/// Three bytes per character here: ITEM_NAME_SIZE is 3 * 16 = 48 and ITEM_EXP_SIZE is 3 *
		/// 68 = 204.
		/// </summary>
		ITEM_NAME_SIZE = 3 * ITEM_NAME_LEN * sizeof(byte),	///< @brief 料理バッファサイズ
		ITEM_EXP_LEN = 68,
		ITEM_EXP_SIZE = 3 * ITEM_EXP_LEN * sizeof(byte),	///< @brief 料理バッファサイズ
		RESULT_MESSAGE_LEN = 256,
		/// <summary>
		/// 3 * 256 = 768 bytes.
		/// </summary>
		RESULT_MESSAGE_SIZE= 3 * RESULT_MESSAGE_LEN * sizeof(byte),	///< @brief 評価文バッファサイズ
		VOLTAGE_RANK_LEN = 16,
		VOLTAGE_RANK_SIZE = 4 * VOLTAGE_RANK_LEN * sizeof(byte),

		FOOTPRINT_LIST_MAX = 100,				///< @brief 足あとの最大数
		ACTIVE_USER_LIST_MAX = 100,				///< @brief userid_listの最大数
		FRIEND_LIST_MAX = 100,					///< @brief 友達の最大数
		BLACK_LIST_MAX = 100,					///< @brief ブラックリストの最大数
		RANKING_FOR_OUTING_LIST_SIZE = 50,		///< @brief おでかけランキングのリスト数
		FRIEND_APPROVAL_PENDING_MAX = 10,		///< @brief 承認待ち（保留）の最大数
		FRIEND_APPROVAL_CANCEL_DAYS = 7,		///< @brief 承認待ち（保留）の期限（日）
		/// <summary>
		/// 999 is the normal cap. 65535, the maximum of an unsigned 16-bit value, is the separate
		/// value meaning no cap.
		/// </summary>
		FURNITURE_STACK_MAX = 999,				///< @brief 家具のスタック数（最大所持数）
		FURNITURE_STACK_UNLIMITED = 65535,		///< @brief スタック数の無制限値
		KIWI_PAYMENTID_SIZE = 32,				///< @brief Kiwiのpayment_id桁数
		KIWI_UID_SIZE = 16,						///< @brief Kiwiのuid桁数
		APP_TRANSACTIONID_SIZE = 16,			///< @brief コンシューマ型課金のtransaction_id桁数
		/// <summary>
		/// 19 characters is the exact length of "yyyy/mm/dd hh:mm:ss", with no terminator counted.
		/// </summary>
		DATE_STRING_SIZE = 19,					///< @brief 日時データの桁数（yyyy/mm/dd hh:mm:ss）
		/// <summary>
		/// 255 is the largest byte value, used as the "no idol" marker.
		/// </summary>
		NO_IDOL_ID = 255,						///< @brief 初期プロフィールなどの「該当アイドルIDなし」のときに使う値
		REAL_BIRTHDAY_NO_SETTING = 0,			///< @brief 年齢認証を行っていないときの生年月日の値
		/// <summary>
		/// 268435455 is 0x0FFFFFFF. APP_STORE_RESTORE_ID, 268435440, is 0x0FFFFFF0, which sits 15
		/// below it.
		/// </summary>
		MONEY_BE_PURCHASED_UNLIMITED = 268435455,///< @brief 購入不可能な状態のときに各フラグで使う値
		APP_STORE_RESTORE_ID = 268435440,		///< @brief AppStoreの復元用のコード
		LAYOUT_SAVE_DATA_NUM = 10,				///< @brief レイアウトセーブ・ロード数
		LAYOUT_NAME_LEN = 16,			
		LAYOUT_NAME_SIZE = 4 * LAYOUT_NAME_LEN * sizeof(byte),		///< @brief レイアウト名長
	};

	// NPCボーナス種別
	public enum NPC_BONUS_TYPE : int
	{
		NPC_BONUS_NONE = 0,		///< @brief なし
		NPC_BONUS_REVIVE,		///< @brief 回復
		NPC_BONUS_FEVER,		///< @brief 沸き
		NPC_BONUS_ITEM,			///< @brief アイテム
		NPC_BONUS_RICH,			///< @brief お金
		NPC_BONUS_RECIPE,		///< @brief レシピ
		NPC_BONUS_TYPE_NUM
	}

	/// <summary>
	/// NPCK_NUMS is 5 and counts only SMALL through SP. It is declared before the aliases, so they
	/// do not change it.
	/// </summary>
	public enum NPC_PARAM_COST_KIND : int
	{
		NPCK_NPC_BONUS = 0,
		NPCK_IDOL_EVENT_SMALL,
		NPCK_IDOL_EVENT_MIDDLE,
		NPCK_IDOL_EVENT_LARGE,
		NPCK_IDOL_EVENT_SP,
		NPCK_NUMS,

		/// <summary>
		/// Aliases that reuse existing slots: EVENT shares 1, SKINSHIP 2, SKINSHIP_FEVER 3 and
		/// SKINSHIP_HEART 4. Writing to an alias overwrites the slot of the name it equals.
		/// </summary>
		NPCK_IDOL_EVENT = NPCK_IDOL_EVENT_SMALL,
		NPCK_IDOL_SKINSHIP = NPCK_IDOL_EVENT_MIDDLE,
		NPCK_IDOL_SKINSHIP_FEVER = NPCK_IDOL_EVENT_LARGE,
		NPCK_IDOL_SKINSHIP_HEART = NPCK_IDOL_EVENT_SP,
	};

	public enum NPC_PARAM_KIND : int
	{
		NPK_NPC_INTERVAL_NORMAL = 0,
		NPK_NPC_INTERVAL_MANY,
		NPK_NPC_INTERVAL_FEVER,
		NPK_NPC_EAT_TIME,
		NPK_IDOL_INTERVAL_NORMAL,
		NPK_IDOL_INTERVAL_MANY,
		NPK_IDOL_INTERVAL_FEVER,
		NPK_IDOL_INTERVAL_EX_NORMAL,
		NPK_IDOL_INTERVAL_EX_MANY,
		NPK_IDOL_INTERVAL_EX_FEVER,
		NPK_PLAYER_INTERVAL,
		NPK_NPC_BONUS_INTERVAL,
		NPK_IDOL_EVENT_INTERVAL,
		/// <summary>
		/// NPK_NUMS is 13, the count of interval and time keys 0 to 12.
		/// </summary>
		NPK_NUMS,
	};

	public enum NPC_PARAM_RATE_KIND : int
	{
		NPRK_FAVOR_IDLE = 0,
		NPRK_IDOL_EVENT,
		NPRK_NPC_CHOICE_VOUGE,
		NPRK_NPC_CHOICE_RANDOM,
		NPRK_IDOL_CHOICE00_LIKE,
		NPRK_IDOL_CHOICE00_RANDOM,
		NPRK_IDOL_CHOICE00_DISLIKE,
		NPRK_IDOL_CHOICE01_RANDOM,
		NPRK_IDOL_CHOICE01_DISLIKE,
		/// <summary>
		/// NPRK_NUMS_TMP00 is 9. FEVER_DISCOUNT then takes 9, so NPRK_NUMS is 10. IDOL_LOOP_EVENT
		/// is an alias of slot 1.
		/// </summary>
		NPRK_NUMS_TMP00,

		NPRK_IDOL_LOOP_EVENT = NPRK_IDOL_EVENT,
		NPRK_FEVER_DISCOUNT = NPRK_NUMS_TMP00,
		NPRK_NUMS,
	};

	/// <summary>
	/// Tmp markers split the keys into blocks, and each block starts at the previous marker. The
	/// first block is 0 to 4. The IDLE block is 5 to 10. The SATISFY border rates are 11 to 14. The
	/// idol recipe satisfaction keys are 15 to 19, and the boss ones 20 to 24. DELICIOUS and MOTION
	/// are 25 to 28, and TASTE is 29 to 32. TALK starts at 33, which gives NPSK_NUMS 36.
	/// </summary>
	public enum NPC_PARAM_SIMPLE_KIND : int
	{
		NPSK_MESSAGE_DISPLAY_TIME = 0,
		NPSK_CONFUSION_MAX,
		NPSK_CONFUSION_INIT,
		NPSK_CONFUSION_INC,
		NPSK_CONFUSION_DEC,
		NPSK_NUMS_TMP00,
		
		/// <summary>
		/// Takes the value of NPSK_NUMS_TMP00, 5. Inserting a key above a marker shifts every later
		/// key and NPSK_NUMS.
		/// </summary>
		NPSK_IDLE_FAVORITE_RECIPE = NPSK_NUMS_TMP00,
		NPSK_IDLE_LIKE_RECIPE,
		NPSK_IDLE_NORMAL_RECIPE,
		NPSK_IDLE_DISLIKE_RECIPE,
		NPSK_IDLE_ABHOR_RECIPE,
		NPSK_FAVOR_IDLE_CHOICE,
		NPSK_NUMS_TMP01,

		NPSK_SATISFY_GOOD_BORDER_RATE = NPSK_NUMS_TMP01,
		NPSK_SATISFY_NORMAL_BORDER_RATE,
		NPSK_SATISFY_BAD_BORDER_RATE,
		NPSK_SATISFY_SO_BAD_BORDER_RATE,

		NPSK_IDOL_FAVORITE_RECIPE_SATISFY,
		NPSK_IDOL_LIKE_RECIPE_SATISFY,
		NPSK_IDOL_NORMAL_RECIPE_SATISFY,
		NPSK_IDOL_DISLIKE_RECIPE_SATISFY,
		NPSK_IDOL_ABHOR_RECIPE_SATISFY,

		NPSK_IDOL_BOSS_FAVORITE_RECIPE_SATISFY,
		NPSK_IDOL_BOSS_LIKE_RECIPE_SATISFY,
		NPSK_IDOL_BOSS_NORMAL_RECIPE_SATISFY,
		NPSK_IDOL_BOSS_DISLIKE_RECIPE_SATISFY,
		NPSK_IDOL_BOSS_ABHOR_RECIPE_SATISFY,

		NPSK_DELICIOUS_CHANGE_RATE_MAX,
		NPSK_DELICIOUS_CHANGE_RATE_MIN,
		NPSK_NPC_LIKE_MOTION_RATE,
		NPSK_NPC_DISLIKE_MOTION_RATE,

		NPSK_TASTE_FAVORITE_PARAM,
		NPSK_TASTE_LIKE_PARAM,
		NPSK_TASTE_DISLIKE_PARAM,
		NPSK_TASTE_ABHOR_PARAM,
		NPSK_NUMS_TMP02,

		/// <summary>
		/// Equal to NPSK_NUMS_TMP02, 33.
		/// </summary>
		NPSK_NPC_TALK_HAPPEN_RATE	= NPSK_NUMS_TMP02,
		NPSK_NPC_TALK_LIKE_BORDER_RATE,
		NPSK_NPC_TALK_DISLIKE_BORDER_RATE,

		NPSK_NUMS,
	};

	/// <summary>
	/// NPT_NUMS is 2: each kind holds a value and a bias.
	/// </summary>
	public enum NPC_PARAM_TYPE : int
	{
		NPT_VALUE = 0,
		NPT_BIAS,

		NPT_NUMS,
	};

	public enum OTHER_WALLET_TYPE : uint
	{
		KIWI = 0,
		GOOGLE,
		APPSTORE,

		NUM,
	};

	//----クエスト報酬用----
	public struct QuestReward
	{
		public int reward_type;		/// 報酬アイテムの種類
		public int reward;			/// 報酬内容
	}

	/// <summary>
	/// A struct holding a Dictionary: copies of the struct share the same dictionary. Its default
	/// is null until it is assigned.
	/// </summary>
	public struct QuestRecipeData{
		public bool requireCook;
		public System.Collections.Generic.Dictionary<int,int> recipeProgress;
	}

	public enum RECIPE_POWER_UP_RESULT : int
	{
		/// <summary>
		/// POWER_UP_SO_GOOD, 2, is a success whose dish always calls a regular when eaten.
		/// POWER_UP_RESULT_NUMS is 3.
		/// </summary>
		POWER_UP_FAILED = 0,		///< @brief パワーアップ失敗	
		POWER_UP_SUCCESS,			///< @brief パワーアップ成功
		POWER_UP_SO_GOOD,			///< @brief パワーアップ成功 食べると必ずツウ呼び
		POWER_UP_RESULT_NUMS,
	};
	
	public enum REMITTING_ENV : int
	{
		ENV_ANDROID = 0,		///< @brief Android
		ENV_IOS6,				///< @brief iOS6
		ENV_IOS7,				///< @brief iOS7
	};

	/// <summary>
	/// Implicitly numbered from 0, so EVENT_NOTIFY is 0 and EVENT_TYPE_NUM is 5.
	/// </summary>
	public enum RESTAURANT_EVENT_TYPE : int
	{
		EVENT_NOTIFY,			///< @brief 通知
		EVENT_CREATE,			///< @brief 創業
		EVENT_BONUS,			///< @brief ボーナス
		EVENT_LOGIN,			///< @brief 毎日ログイン
		EVENT_ANOTHER_BONUS,	///< @brief 違うデバイスからのボーナス
		EVENT_TYPE_NUM
	}

	public struct ReadEventInfo
	{
		public string text;
	}

	public struct PresentInfo
	{
		public int present_id;	///< @brief プレゼントID
		public int item_type;	///< @brief アイテム種類
		public int item_id;		///< @brief アイテムID
		public int item_num;	///< @brief 数
		public int icon_id;		///< @brief アイコンID
		public string title;	///< @brief タイトル
		public string message;	///< @brief メッセ
		public string time;		///< @brief 受け取り期限
	}
	/// <summary>
	/// box_max is the inbox capacity. nums is reported separately and is not derived from infos.
	/// </summary>
	public struct PresentInfoList
	{
		public int box_max;		///< @brief 箱の最大数
		public int nums;		///< @brief 対象数
		public PresentInfo[] infos;
	}
	public struct ReceivePresentList
	{
		/// <summary>
		/// exec_num counts the presents processed in this call, and nums counts those still
		/// remaining.
		/// </summary>
		public int exec_num;	///< @brief 処理数
		public int nums;		///< @brief 残り数
		public PresentInfo[] infos;
		public string text;
	}
	public struct ReservePresentInfo
	{
		public string text;
	}
	
	//----クエスト系情報用----
	// クエストリスト情報
	public struct QuestInfo
	{
		public int qid;				///< @brief クエストID
		public int type;			///< @brief クエストタイプ
		public int status;			///< @brief クエストステータス
		public int limit;			///< @brief 制限回数
		public string name;			///< @brief クエスト名
		public string comment;		///< @brief クエスト文言
		public int reward_num;		///< @brief 報酬数
		public QuestReward[] reward_list;	///< @brief 報酬リスト
		// 不使用となったが処理を残しておく
		public int reward_type;		///< @brief 報酬アイテムの種類
		public int reward;			///< @brief 報酬内容
		public int progress_now;	///< @brief 進行情報	進行中の数
		public int progress_end;	///< @brief 進行情報	進行可能の条件
		public short all_num;		///< @brief 全体数
		public short local_num;		///< @brief 個別数
		public int icon;			///< @brief クエストに表示させるアイコンのID
		public int tab;				///< @brief クエストが貼ってあるタブ
		public QuestRecipeData recipe_data;
	}
		
	public struct QuestInfoList
	{
		public int nums;			///< @brief クエスト数
		public QuestInfo[] infos;
	}

	public struct QuestProgress
	{
		public int qid;				///< @brief クエストID
		public int progress_now;	///< @brief 進行情報	進行中の数
		public int progress_end;	///< @brief 進行情報	進行可能の条件
		public short all_num;		///< @brief 全体数
		public short local_num;		///< @brief 個別数
		public QuestRecipeData recipe_data;
	}
	public struct QuestProgressList
	{
		public int nums;			///< @brief クエスト数
		public QuestProgress[] infos;
	}
	
	public struct RecommendItem
	{
		public int item_type;	///< @brief アイテム種類
		public int item_id;		///< @brief アイテムID
	}

	public struct RecommendItemList
	{
		public int nums;		///< @brief 対象数
		public RecommendItem[] infos;
	}

	/// <summary>
	/// NUM is 2, the count of currencies. SHOP_SALE_TYPE and SHOP_ITEM_STATS also end with a NUM
	/// count.
	/// </summary>
	public enum SHOP_BUY_TYPE : byte
	{
		RICH = 0,	//< @brief $
		JEWEL,		//< @brief 宝石
		NUM,
	};

	public enum SHOP_ITEM_STATS : byte
	{
		SALE = 0,
		NO_SALE_TIME,
		NO_STOCK,
		LIMIT_COUNT,
		NUM,
	}

	public enum SHOP_SALE_TYPE : byte
	{
		RICH = 0,			//< @brief お金
		POINT,
		NUM,
	}

	/// <summary>
	/// UNKNOWN is 0, so a zeroed value means no known device. NUM is 9 and counts DMY as well.
	/// </summary>
	public enum SSL_TBL_DEVICE : int
	{
		UNKNOWN = 0,
		ANDROID,
		IPHONE,
		IPAD,
		EDITOR,
		WINDOWS,
		MACOS,
		OTHER,
		DMY,
		NUM,
	}

	public struct IdolInfoList
	{
		public int nums;
		public IdolInfo[] infos;
		/// <summary>
		/// A reference-type member: copying this struct shares the list, and it is null until
		/// assigned.
		/// </summary>
		public System.Collections.Generic.List<Idol.SupportPointDef> m_listIdolSupportPointDefs;
	}

	public struct IdolNicknameList
	{
		public int nums;
		public IdolNickname[] infos;
	}

	public enum TELOP_TYPE : int
	{
		TELOP_NONE = 0,
		TELOP_MANAGE,
		TELOP_EVENT,
		TELOP_IDOL,
		TELOP_RANKING,
		TELOP_NUM,
	}

	public enum TBL_DL_LEVEL : byte
	{
		LEVEL_NON = 0,
		LEVEL_1,
		LEVEL_2,
		LEVEL_3,
		LEVEL_4,
		LEVEL_5,
	};

	/// <summary>
	/// Values start at 1. ADD_MUL and ADD_MOD hold the multiplier and remainder parts of the daily
	/// tension-up discovery count.
	/// </summary>
	public enum TensionParams : uint
	{
		POINT_TIME = 1,	///< @brief テンションアップに使用する日時
		POINT_NUM,		///< @brief テンションアップに使用する接客客数
		ADD_MUL,		///< @brief 本日のテンションアップ発見数（倍数）
		ADD_MOD,		///< @brief 本日のテンションアップ発見数（剰余）
	};

}
