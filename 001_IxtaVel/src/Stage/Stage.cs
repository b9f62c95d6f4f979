namespace Stage
{
	/// <summary>
	/// The first two values are selectors, not genres. Real genres start at STAGE_GENRE_JAPANESE,
	/// value 2, and are ordered differently from Restaurant.RECIPE_GENRE.
	/// </summary>
	public enum STAGE_GENRE
	{
		STAGE_GENRE_NONE,		// ジャンル選択なし
		STAGE_GENRE_ALL,		// 全ジャンル

		STAGE_GENRE_JAPANESE,	// 和食
		STAGE_GENRE_EUROPEAN,	// 洋食
		STAGE_GENRE_CHINA,		// 中華
		STAGE_GENRE_OTHER,		// その他
		STAGE_GENRE_DRINK,		// ドリンク
	};


	public enum STAGE_TASTE_TYPE
	{
		STAGE_TASTE_TYPE_FAVORITE,	//	大好き
		STAGE_TASTE_TYPE_LIKE,		// 好き
		STAGE_TASTE_TYPE_DISLIKE,	//	苦手
		STAGE_TASTE_TYPE_ABHOR,		// 大嫌い

		STAGE_TASTE_TYPE_NUM
	};

	public enum STAGE_QUEST_TAB_TYPE
	{
		STAGE_QUEST_TAB_NONE,		// 未定義
		STAGE_QUEST_TAB_USUALLY,	// 通常クエスト
		STAGE_QUEST_TAB_LIMIT,		// 期間限定クエスト
	}

	public enum STAGE_QUEST_ACTION
	{
		STAGE_QUEST_ACTION_NONE,			// 未定義
		STAGE_QUEST_ACTION_ORDER,		// オーダーOK
		STAGE_QUEST_ACTION_SUCCCESS,	// クリア！
		STAGE_QUEST_ACTION_FAILED,		// 失敗
		STAGE_QUEST_ACTION_CANCEL,		// キャンセル
		STAGE_QUEST_ACTION_TIMEOUT,	// 受注可能時間オーバー
		STAGE_QUEST_ACTION_RETRY,		// キャンセルリトライ
		STAGE_QUEST_ACTION_RAPID_ORDER,// クエストすぐに続ける
		STAGE_QUEST_ACTION_FORCE_ORDER,// 強制受注
	}

	public enum STAGE_QUEST_REWARD
	{
		STAGE_QUEST_REWARD_NONE,			// 未定義

		STAGE_QUEST_REWARD_ITEM,			// アイテム
		STAGE_QUEST_REWARD_FURNITURE_OPEN,	// 家具グループ有効
		STAGE_QUEST_REWARD_FURNITURE_GET,	// バラピン家具
		STAGE_QUEST_REWARD_RICH,			// お金
		STAGE_QUEST_REWARD_JEWEL,			// ジュエル
		STAGE_QUEST_REWARD_RECORD,			// 実績・トロフィー
		STAGE_QUEST_REWARD_BGM,				// BGM
		STAGE_QUEST_REWARD_RECIPE,			//レシピ
		STAGE_QUEST_REWARD_EVENT,			// アイドルイベント
		STAGE_QUEST_REWARD_YELL,			// お客様ボイス
		STAGE_QUEST_REWARD_HANA,			// 恋人発言
	}

	/// <summary>
	/// Condition IDs start at 51, so everything between 0 and 51 is unused. The values must match
	/// stage data.
	/// </summary>
	public enum SRAGE_QUEST_CONDITION
	{
		SQ_COND_NONE,					// NONE
		SQ_COND_BOSS_SATISFY	= 51 ,	// ボス満足
		SQ_COND_BOSS_EAT_RECIPE = 52,	// 指定レシピを召し上がった時
		SQ_COND_BOSS_EAT_SUB_GENRE=53,	// 指定レシピを召し上がった時
		SQ_COND_RESTAURANT_FAME=54,		// 名声値
		SQ_COND_NPC_SATISFY		=55,	// お客様満足
		SQ_COND_SERVICE_COUNT	=56,	// 配膳した数
		SQ_COND_RECIPE_COUNT	=57,	// 指定レシピ配膳数
		SQ_COND_RECIPE_COUNT_SATISFY = 58,// 指定レシピ配膳数（お気に入りの場合のみカウント）

		/// <summary>
		/// MAX_REPEAT and REPEAT_COUNT are repeat counters rather than conditions, but they share
		/// the numbering.
		/// </summary>
		SQ_COND_MAX_REPEAT = 59,	// 条件最大リピート数（クリアできるようになるまでのリピート数）
		SQ_COND_REPEAT_COUNT = 60,	// 条件リピート数（リピートを繰り返して条件を満たしていく用）
	}

	public enum ACTION
	{
		CHANGE_STAGE,
		COMPLETE_QUEST_END,
		NOTIFY_ALL_DONE,
		SET_BOSS_RESULT,
		SET_EAT_INFO,
		SET_EAT_RESULT,
		START_RESTAURANT,
		TAKE_CUSTOMER,
	}
	public enum NPC_SEX
	{
		SEX_NONE,
		SEX_MALE,
		SEX_FEMALE,
		SEX_WOMAN_MAN,	// both bits: invalid
	}
	public enum BOSS_RESULT
	{
		WIN,
		LOSE,
		NO_FOODS,	// Customer's Food Missing
		NO_SEATS,	// Customer's seat coming empty.
	}

	/// <summary>
	/// Communication hooks. CommunicateImpl performs a request and is given the system failure
	/// callback. OnFailedUsr receives the error together with the system callback so it can pass
	/// the failure on.
	/// </summary>
	public delegate void CommunicateDelegate( CommunicateImpl impl, object arg );
	public delegate object CommunicateImpl( object obj, OnFailedSys onFailedSys );
	public delegate void OnFailedUsr( uint error, OnFailedSys onFailedSys );
	public delegate void OnFailedSys( uint error );
}
