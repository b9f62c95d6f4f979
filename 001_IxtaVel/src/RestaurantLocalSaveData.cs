/*
 * Holds a restaurant's local play state and moves it between memory, two byte formats and the
 * server. A fixed-layout legacy binary format is read by LegacyDeserialize, with
 * LegacyGetSaveDataSize giving each version's expected length. The current format is a keyed
 * Storage blob written by Serialize and read by Deserialize. Pending food, fever, customer and
 * idol meal counts build up in the fields until AddStoredRequest copies them into a
 * ReqNotifyRestaurantEvent and returns a snapshot. PostAddStoredRequest must later be given that
 * snapshot so it subtracts only what was sent.
 */
using System;
using System.Collections.Generic;


using System.Linq;

using UnityEngine;

using IxtaVel;


using Restaurant;

[Serializable]
public class RestaurantLocalSaveData
{
	#region 旧仕様の値(デシリアライズ互換性確保のため)
	/// <summary>
	/// These constants fix the byte layout of the old binary format and are used only by the legacy
	/// size and read code, so they must keep these values even if the current-format limits change.
	/// </summary>
	private const int LegacyRecipeLevelUpStockNumber = 20;		// レシピレベルアップカウンターのストック数
	private const int LegacyCookHistoryNumber		 = 20;		// クックヒストリーの数
	private const int LegacyChallengeQuestHistoryNumber = 20;		// チャレンジクエストヒストリーの数
	private const int LegacyIdolMax					 = 32;		// アイドルキャラクターの最大数
	private const int LegacyHeaderSize				  = 4;    // ヘッダーのサイズ
	private const int LegacyPaddingSize				 = 64;   // 余白のサイズ
														// サーバーから食器の机上限を受け取る前はこの数を使用する
	private const int LegacyMaxServingTableCells		= 50;	// 食器の机の最大段数
	#endregion

	#region 新仕様の値
	/// <summary>
	/// Serialize always writes this value, IsValid compares against it, and LegacyDeserialize
	/// promotes any legacy data it loads to it.
	/// </summary>
	private const int CurrentVersion				= 9;			// 現在のバージョン

	private const int RecipeLevelUpStockNumber	  = 20;		// レシピレベルアップカウンターのストック数
	private const int CookHistoryNumber			 = 20;		// クックヒストリーの数
	private const int ChallengeQuestHistoryNumber   = 20;		// チャレンジクエストヒストリーの数
	private const int IdolMax						= 32;		// アイドルキャラクターの最大数
	#endregion

	/// <summary>
	/// Each value is a bit position in m_butlerSpeakFlag, so Continued is bit 0 (mask 1) and
	/// NewQuest is bit 3 (mask 8).
	/// </summary>
	public enum ButlerSpeakFlag {
		Continued = 0,   // 「つづけて」メッセージ
		NewYear,		 // 新年メッセージ
		JoinRanking,	 // ランキングinメッセージ
		NewQuest,		// 次のクエスト開始メッセージ
	}

	/// <summary>
	/// While LegacyDeserialize runs, this holds the version read from the file, and
	/// LegacyGetSaveDataSize uses it to pick the layout; only at the end is it raised to
	/// CurrentVersion.
	/// </summary>
	int m_version = CurrentVersion;                              // バージョン
	public uint m_lastSaveDateTime;                 // セーブデータ最終更新の日時
	/// <summary>
	/// Becomes true when legacy data has a nonzero version, when SetDefaultData gets a work object,
	/// or from the stored "initialized" key.
	/// </summary>
	bool m_initialized = false;                   // 初期化済みか
	public int m_playerCounter;                     // 初回リクエストまでの残り時間
	public int m_bonusCounter;                      // 非リアルタイムイベント初回リクエストまでの残り時間

	public int m_idolCounter;                       // アイドル初回リクエストまでの残り時間
	public int m_idolCounterFavorite;               // 特別アイドル初回リクエストまでの残り時間
	public int m_idolCounterCrowded;                // お客さんが多い時のアイドル初回リクエストまでの残り時間
	public int[] m_idolOrder;                       // アイドルリクエスト順
	/// <summary>
	/// SetDefaultData starts this at -1.
	/// </summary>
	public int m_idolOrderIndex;                  // アイドルリクエスト順インデックス
	public uint[] m_idolLeaveTime;                    // アイドル帰宅時間

	public int m_eventComingIdol;                   // 通常アイドルイベント遭遇ID
	public int m_noticeIdol;						// 注目アイドルID
	public uint m_noticeIdolTime;					// 注目アイドルのヘルプメッセージが呼ばれた時間
	public int m_idolShopAssistant;					// いらっしゃいませ店員アイドル
	public uint m_idolShopAssistantLimit;			// いらっしゃいませ店員アイドルの採用期限日時(0で無期限)

	public int m_tutorialProgress;					// チュートリアル進捗度

	public uint m_feverCounter;						// フィーバー値
	/// <summary>
	/// Fever spent locally but not yet confirmed by the server; AddStoredRequest reports it,
	/// PostAddStoredRequest subtracts the reported part, and UpdateFeverCounter takes it off the
	/// server's value.
	/// </summary>
	public uint m_feverCounterDec;					// リクエスト送信中に消費したフィーバー値
	/// <summary>
	/// Most recent recipe first, with no duplicates and at most 20 entries when changed through
	/// UpdateCookHistory.
	/// </summary>
	public List<int> m_cook_history;				// クックヒストリー
	public int m_favoriteComingIdol;				// 通常アイドルイベント遭遇ID
	public int m_crowdedCoefficient;				// 時間帯の係数

	public List<uint> m_cq_history;					// 挑戦クエストヒストリー
	public uint	m_transforming;						// 明日のスペシャルメニュー
	/// <summary>
	/// Maps food id to a pending count; PostAddStoredRequest removes a key once its count drops to
	/// zero or below.
	/// </summary>
	public Dictionary<int, int> m_stored_foods = null;	// フードストックカウンター
	public Dictionary<int, int> m_thrown_foods = null;	// スローカウンター
	/// <summary>
	/// Four rows, one per idol stock counter, in the same order as the IDOL_TYPE table in
	/// AddStoredRequest; the column index is idol id minus one.
	/// </summary>
	public int[][] m_stored_idol_foods;				// アイドル用フードカウンタ
	public int m_customer_num;						// リクエストに含まれているキャライベント用お客さん数
	public List<IdolEatInfo> m_idol_meal;			// リクエストに含まれているアイドルリアルタイムイベント用食事情報

	/// <summary>
	/// A bitmask with one bit per ButlerSpeakFlag value.
	/// </summary>
	public int m_butlerSpeakFlag;                  // 執事が会話したフラグ
	public uint m_lastSpokeDateTime;				// 最終広告表示日時
	public FURNITURE_GENRE m_most_furniture_genre;  // もっとも配置されているデザイン
	public bool m_redecorated;						// 昨夜改装があったか

	public int[] m_recipe_level_up;					// レシピレベルアップカウンター

	/// <summary>
	/// Indexed by idol id minus one, so idol 1 is element 0.
	/// </summary>
	public bool[] m_real_time_message_speaked_today;// リアルタイムイベントの会話を本日行ったか

	/// <summary>
	/// Filled from the size field of legacy data and reset to 0 by SetDefaultData.
	/// </summary>
	private int m_dataSize;    // 保存前データの判定に使う

	// 危険ポイント名残り
	public int m_feverCounterOld;

	/// <summary>
	/// Allocating every collection here matters because Deserialize writes into the rows of
	/// m_stored_idol_foods and needs the outer array to exist already.
	/// </summary>
	public RestaurantLocalSaveData() {
		SetDefaultData(null);
	}

	/// <summary>
	/// True only after Serialize, SetDefaultData or a finished LegacyDeserialize, or when
	/// Deserialize read the current version.
	/// </summary>
	private bool IsValid {
		get{ return m_version == CurrentVersion; }
	}

	/// <summary>
	/// ヘッダーサイズ
	/// </summary>
	/// <returns></returns>
	public int LegacyGetHeaderSize() {
		return LegacyHeaderSize;
	}

	/// <summary>
	/// ヘッダーからセーブデータサイズをパースする
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	public int LegacyGetSaveDataSizeParseHeader( byte[] data )
	{
		// Too little data to hold both header fields gives 0 instead of a size.
		if ( data.Length < LegacyHeaderSize ) {
			return 0;
		}

		int index = 0;
		ushort ushortVal;
		// The first ushort is the version and is only logged; the second is the body size that is
		// returned.
		CustomBitConverter.FromBytes( data, ref index, out ushortVal );
		DebugUtil.Log("LocalSaveData ver. : " + ushortVal );
		CustomBitConverter.FromBytes( data, ref index, out ushortVal );
		DebugUtil.Log("LocalSaveData size. : " + ushortVal );
		return ushortVal;
	}

	/// <summary>
	/// セーブデータのサイズ
	/// </summary>
	/// <returns></returns>
	public int LegacyGetSaveDataSize()
	{
		// A version of 0 means nothing was loaded yet, so the current layout's size is used.
		int tmp_ver = m_version;
		if ( tmp_ver == 0 ) {
			tmp_ver = CurrentVersion;
		}

		int size = 0;

		// The order and widths here must match the reads in LegacyDeserialize field for field,
		// because that method compares its end position against this total.
		size += sizeof(ushort);                   // バージョン
		size += sizeof(ushort);                   // データサイズ
		size += sizeof(uint);                     // セーブデータ最終更新の日時
		size += sizeof(short);                    // フィーバー値
		size += sizeof(short);                    // 初回リクエストまでの残り時間
		size += sizeof(short);                    // 非リアルタイムイベント初回リクエストまでの残り時間
		size += sizeof(short);                    // アイドル初回リクエストまでの残り時間
		size += sizeof(short);                    // 特別アイドル初回リクエストまでの残り時間
		size += sizeof(short);                    // お客さんが多い時のアイドル初回リクエストまでの残り時間
		size += LegacyIdolMax * sizeof(byte);     // アイドルリクエスト順
		size += sizeof(byte);                     // アイドルリクエスト順インデックス
		size += LegacyIdolMax * sizeof(uint);     // アイドル帰宅時間

		size += sizeof(byte);     // 通常アイドルイベント遭遇ID
		size += sizeof(byte);	  // 注目アイドルID
		size += sizeof(uint);	  // 注目アイドルのヘルプメッセージが呼ばれた時間
		size += sizeof(byte);     // いらっしゃいませ店員アイドル
		size += sizeof(uint);     // いらっしゃいませ店員アイドルの採用期限日時(0で無期限)

		// Each version threshold adds the fields that came with that version, exactly as the
		// reader gates them.
		if (tmp_ver >= 3)
		{
			size += sizeof(byte); // チュートリアル進捗度
		}
		if( tmp_ver >= 4 )
		{
			size += sizeof(uint);						  // フィーバー値
			size += sizeof(uint);						  // リクエスト送信中に消費したフィーバー値
		}
		if (tmp_ver >= 5)
		{
			size += LegacyCookHistoryNumber * sizeof(int); // クックヒストリー
			size += sizeof(byte);				// 通常アイドルイベント遭遇ID
		}
		if (tmp_ver >= 6)
		{
			size += sizeof(int); // 時間帯の係数
		}
		if (tmp_ver >= 7)
		{
			size += LegacyChallengeQuestHistoryNumber * sizeof(uint); // チャレンジクエストヒストリー
		}
		if (tmp_ver >= 8)
		{
			size += sizeof(byte); // 明日のスペシャルメニュー
		}

		// 食器の机上限を受け取る前はこの数を使用する
		int max_serving = LegacyMaxServingTableCells;

		// Both food counters always take 50 slots of one id byte plus one ushort count, 150 bytes
		// each, whatever the server's table limit.
		size += max_serving * (sizeof(byte) + sizeof(ushort)); // フードストックカウンター
		size += max_serving * (sizeof(byte) + sizeof(ushort)); // スローカウンター

		for (int n = 0; n < 4; ++n) // ノーマル、特殊、豪華アイドル、アイドルショップ店員
		{
			// A version 1 file holds only one of the four idol rows, so it adds 64 bytes instead
			// of 256.
			if (tmp_ver == 1 && n != 1) continue; // バージョン1の場合はリアルタイムアイドルのみセーブしていた
			size += LegacyIdolMax * sizeof(ushort); // アイドルストックカウンター
		}
		size += sizeof(ushort);		  					// 現在のお客数
		size += sizeof(byte);			 				// 執事の会話したフラグ

		if (tmp_ver >= 5)
		{
			size += sizeof(uint);			// 最終広告表示
		}

		size += sizeof(byte);  // もっとも使われているデザイン
		size += sizeof(bool);  // 昨夜改装があったか

		size += LegacyRecipeLevelUpStockNumber * sizeof(short); // レシピレベルアップカウンター
		// The byte width of the packed bool array comes from CustomBitConverter.GetBoolArraySize.
		size += CustomBitConverter.GetBoolArraySize(LegacyIdolMax); // リアルタイムイベントの会話を本日行ったか

		// パディング
		size += LegacyPaddingSize;

		// Worked through for version 9, every field before the bool array adds up to 972 bytes, so
		// the total is 1036 plus the bool array size.
		return size;
	}

	public bool LegacyDeserialize(byte[] header, byte[] data)
	{
		// The header holds the version and size fields that the single-array overload reads from
		// offset 0, so both parts are joined first.
		byte[] serializedInfo = new byte[header.Length + data.Length];
		header.CopyTo(serializedInfo, 0);
		data.CopyTo(serializedInfo, header.Length);

		return LegacyDeserialize( serializedInfo );
	}

	public bool LegacyDeserialize(byte[] data)
	{
		int startPos = 0;

		int i;
		bool boolVal;
		byte byteVal;
		short shortVal;
		ushort ushortVal;
		// The version is read before any size check because it decides the layout.
		CustomBitConverter.FromBytes(data, ref startPos, out ushortVal);
		m_version = ushortVal;

		// 初期化されていない
		if (m_version == 0) {
			// A zero version means nothing was saved, so defaults are loaded, the object stays
			// uninitialized, and the call still reports success.
			m_initialized = false;
			SetDefaultData( null );

			return true;
		}
		else {
			m_initialized = true;
		}

		uint uintVal;
		int intVal;
		// The size is taken after m_version has been set, so the check uses the file's version and
		// not the current one.
		int dataSize = LegacyGetSaveDataSize();
		if (data.Length < dataSize)
		{
			DebugUtil.LogError("RestaurantLocalSaveData.LegacyDeserialize: Data size is minimum " + data.Length + " < " + dataSize);
			return false;
		}

		CustomBitConverter.FromBytes(data, ref startPos, out ushortVal);
		m_dataSize = ushortVal;
		CustomBitConverter.FromBytes(data, ref startPos, out uintVal);
		m_lastSaveDateTime = uintVal;
		CustomBitConverter.FromBytes(data, ref startPos, out shortVal);
		m_feverCounterOld = shortVal;
		CustomBitConverter.FromBytes(data, ref startPos, out shortVal);
		m_playerCounter = shortVal;
		CustomBitConverter.FromBytes(data, ref startPos, out shortVal);
		m_bonusCounter = shortVal;
		CustomBitConverter.FromBytes(data, ref startPos, out shortVal);
		m_idolCounter = shortVal;
		CustomBitConverter.FromBytes(data, ref startPos, out shortVal);
		m_idolCounterFavorite = shortVal;
		CustomBitConverter.FromBytes(data, ref startPos, out shortVal);
		m_idolCounterCrowded = shortVal;
		// Idol order values are stored as single bytes and widened to int here, so each stays in
		// 0–255.
		byte[] order = new byte[LegacyIdolMax];
		int bytePos = 0;
		CustomBitConverter.CopyBytes(data, ref startPos, order, ref bytePos, LegacyIdolMax);
		m_idolOrder = new int[LegacyIdolMax];
		for (i = 0; i < LegacyIdolMax; i++)
		{
			m_idolOrder[i] = order[i];
		}
		CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
		m_idolOrderIndex = byteVal;
		m_idolLeaveTime = new uint[LegacyIdolMax];
		for (i = 0; i < LegacyIdolMax; i++)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out uintVal);
			m_idolLeaveTime[i] = uintVal;
		}
		CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
		m_eventComingIdol = byteVal;
		CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
		m_noticeIdol	  = byteVal;
		CustomBitConverter.FromBytes(data, ref startPos, out uintVal);
		m_noticeIdolTime  = uintVal;
		CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
		m_idolShopAssistant = byteVal;
		CustomBitConverter.FromBytes(data, ref startPos, out uintVal);
		m_idolShopAssistantLimit = uintVal;

		// Fields added after version 2 are read only when the file is new enough; otherwise they
		// keep their earlier values.
		if (m_version >= 3)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
			m_tutorialProgress = byteVal;
		}
		if (m_version >= 4)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out uintVal);
			m_feverCounter = uintVal;
			CustomBitConverter.FromBytes(data, ref startPos, out uintVal);
			m_feverCounterDec = uintVal;
		}
		// The list is made even for versions below 5, so later code always gets a list, empty for
		// old files.
		m_cook_history = new List<int>(LegacyCookHistoryNumber);

		if (m_version >= 5)
		{
			for (i = 0; i < LegacyCookHistoryNumber; i++)
			{
				CustomBitConverter.FromBytes(data, ref startPos, out intVal);

				// A zero entry marks an empty history slot and is dropped, so the list holds only
				// the filled slots in stored order.
				if (intVal != 0)
				{
					m_cook_history.Add(intVal);
				}
			}
			CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
			m_favoriteComingIdol = byteVal;
		}

		if (m_version >= 6)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out intVal);
			m_crowdedCoefficient = intVal;
		}
		else
		{
			// Files older than version 6 get -1, the same value SetDefaultData uses.
			m_crowdedCoefficient = -1;
		}

		m_cq_history = new List<uint>(LegacyChallengeQuestHistoryNumber);
		if (m_version >= 7)
		{
			for (i = 0; i < LegacyChallengeQuestHistoryNumber; i++)
			{
				CustomBitConverter.FromBytes(data, ref startPos, out uintVal);

				if (uintVal != 0)
				{
					m_cq_history.Add(uintVal);
				}
			}
		}

		if (m_version >= 8)
		{
			CustomBitConverter.FromBytes( data, ref startPos, out byteVal );
			m_transforming = byteVal;
		}

		// 食器の机上限を受け取る前はこの数を使用する
		int max_serving = LegacyMaxServingTableCells;

		// All 50 slots are always consumed to keep the read position aligned; only pairs with a
		// nonzero id and count are kept, and a repeated id would make Dictionary.Add throw.
		m_stored_foods = new Dictionary<int, int>();
		for (i = 0; i < max_serving; i++)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
			CustomBitConverter.FromBytes(data, ref startPos, out ushortVal);

			if (byteVal > 0 && ushortVal > 0)
				m_stored_foods.Add((int)byteVal, (int)ushortVal);
		}
		m_thrown_foods = new Dictionary<int, int>();
		for (i = 0; i < max_serving; i++)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
			CustomBitConverter.FromBytes(data, ref startPos, out ushortVal);

			if (byteVal > 0 && ushortVal > 0)
				m_thrown_foods.Add((int)byteVal, (int)ushortVal);
		}

		// Every row gets 32 entries, and rows a version 1 file does not have stay at zero.
		m_stored_idol_foods = new int[][]
		{
			new int[LegacyIdolMax],
			new int[LegacyIdolMax],
			new int[LegacyIdolMax],
			new int[LegacyIdolMax]
		};

		for (int idol_loop = 0; idol_loop < (int)IdolStockCounter.Count; ++idol_loop)
		{
			// For a version 1 file only the Special row is read, matching the single row counted
			// in the size.
			if (m_version == 1 && idol_loop != (int)IdolStockCounter.Special) continue; // バージョン1の場合はリアルタイムアイドルのみロード

			for (i = 0; i < LegacyIdolMax; i++)
			{
				CustomBitConverter.FromBytes(data, ref startPos, out ushortVal);
				m_stored_idol_foods[idol_loop][i] = ushortVal;
			}
		}
		CustomBitConverter.FromBytes(data, ref startPos, out ushortVal);
		m_customer_num = ushortVal;
		CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
		m_butlerSpeakFlag = byteVal;

		if (m_version >= 5)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out uintVal);
			m_lastSpokeDateTime = uintVal;
		}

		CustomBitConverter.FromBytes(data, ref startPos, out byteVal);
		m_most_furniture_genre = (FURNITURE_GENRE)byteVal;
		CustomBitConverter.FromBytes(data, ref startPos, out boolVal);
		m_redecorated = boolVal;

		m_recipe_level_up = new int[LegacyRecipeLevelUpStockNumber];
		for (i = 0; i < LegacyRecipeLevelUpStockNumber; i++)
		{
			CustomBitConverter.FromBytes(data, ref startPos, out shortVal);
			m_recipe_level_up[i] = shortVal;
		}

		m_real_time_message_speaked_today = new bool[LegacyIdolMax];
		CustomBitConverter.FromBytes(data, ref startPos, m_real_time_message_speaked_today);

		// A mismatch with the expected size is only logged; the method still returns true.
		if (startPos + LegacyPaddingSize != dataSize)
		{
			DebugUtil.LogError("Different data size " + startPos + " + " + LegacyPaddingSize + " != " + dataSize);
		}

		// 旧式データでデシリアライズしたので新式最新版にしておく
		m_version = CurrentVersion;

		// After this point IsValid is true and the next Serialize writes the keyed format.
		return true;
	}









	/// <summary>
	/// Serialize uses this only to log when a food map has reached the limit.
	/// </summary>
	public static int MaxServingTableCells
	{
		get { return MapSystem.ServingTableManager.MaxServingTableCells; }
	}
	public bool IsInitialized
	{
		get { return m_initialized; }
	}

	/*
	 * 最大アイドルIDの取得
	 */
	private int GetMaxIdolNum()
	{
		// Worked example: IDs {1,3,2} give 2, then 4, and 2 is not ≥ 4, so the result is 4; an
		// empty list gives 0.
		int[] ids = RestaurantWork.Instance.IdolIDs;
		int max_id = 0;
		for (int i = 0; i < ids.Length; ++i)
		{
			if (ids[i] >= max_id)
				max_id = ids[i] + 1; // index+1で入っているので
		}

		return max_id;
	}

	/// <summary>
	/// データ初期化
	/// </summary>
	public void SetDefaultData(RestaurantWork work)
	{
		// Without a work object, the fixed values below describe six idols with IDs 1 to 6.
		m_version = CurrentVersion;
		m_dataSize = 0;
		m_lastSaveDateTime = TimeUtil.GetNowTime();
		m_feverCounterOld = 0;
		m_playerCounter = 4;
		m_bonusCounter = 25;
		m_idolCounter = 13;
		m_idolCounterFavorite = 7;
		m_idolCounterCrowded = 22;
		m_idolOrder = new int[]{1,2,3,4,5,6};
		// -1 is the starting index of the idol order.
		m_idolOrderIndex = -1;
		int max_idol = 6;
		// The leave-time array stays at six entries even when a work object sizes the other idol
		// arrays.
		m_idolLeaveTime = new uint[max_idol];
		m_eventComingIdol = 0;
		m_favoriteComingIdol = 0;
		m_crowdedCoefficient = -1;
		m_noticeIdol = 0;
		m_noticeIdolTime = 0;
		m_idolShopAssistant = 0;
		m_idolShopAssistantLimit = 0;
		m_tutorialProgress = 0;
		m_feverCounter = 0;
		m_feverCounterDec = 0;
		m_cook_history = new List<int>(CookHistoryNumber);
		m_cq_history = new List<uint>(ChallengeQuestHistoryNumber);
		m_transforming = 0;
		m_stored_foods = new Dictionary<int, int>();
		m_thrown_foods = new Dictionary<int, int>();
		m_stored_idol_foods = new int[][]
		{
			new int[max_idol],
			new int[max_idol],
			new int[max_idol],
			new int[max_idol]
		};
		m_customer_num = 0;
		m_idol_meal = new List<IxtaVel.IdolEatInfo>();
		m_butlerSpeakFlag = 0;
		m_idol_meal = new List<IxtaVel.IdolEatInfo>();
		m_lastSpokeDateTime = TimeUtil.GetNowTime();
		m_most_furniture_genre = FURNITURE_GENRE.GENRE_NONE;
		m_redecorated = false;
		m_recipe_level_up = new int[RecipeLevelUpStockNumber];

		m_real_time_message_speaked_today = new bool[max_idol];



		// With a work object, the intervals come from its NPC parameters and the idol arrays are
		// sized from its idol data, which replaces the six-idol values above.
		if (work != null)
		{

			m_playerCounter = work.getNPCParamData(NPC_PARAM_KIND.NPK_PLAYER_INTERVAL);
			m_bonusCounter = work.getNPCParamData(NPC_PARAM_KIND.NPK_NPC_BONUS_INTERVAL);
			m_idolCounter = work.getNPCParamData(NPC_PARAM_KIND.NPK_IDOL_INTERVAL_NORMAL);
			m_idolCounterFavorite = work.getNPCParamData(NPC_PARAM_KIND.NPK_IDOL_INTERVAL_EX_NORMAL);
			m_idolCounterCrowded = work.getNPCParamData(NPC_PARAM_KIND.NPK_IDOL_INTERVAL_EX_MANY);
			// CopyTo throws if IdolIDs has more elements than IdolNum.
			m_idolOrder = new int[work.IdolNum];
			work.IdolIDs.CopyTo(m_idolOrder, 0);
			m_stored_idol_foods = new int[][]{
				new int[work.IdolMaximumID],
				new int[work.IdolMaximumID],
				new int[work.IdolMaximumID],
				new int[work.IdolMaximumID]
			};

			// Sized by IdolMaximumID so that an index of id minus one stays in range for every ID
			// up to that maximum.
			m_real_time_message_speaked_today = new bool[work.IdolMaximumID];

			// Only this path marks the data initialized; a null work leaves m_initialized as it
			// was.
			m_initialized = true;
		}
	}

	/// <summary>
	/// 執事が会話したフラグをオン/オフする
	/// </summary>
	/// <param name="flag"></param>
	/// <param name="value"></param>
	public void SetButlerSpeakFlag(ButlerSpeakFlag flag, bool value)
	{
		// The mask keeps the shift between 0 and 31; for example JoinRanking (2) sets or clears
		// the mask 4.
		if (value)
			m_butlerSpeakFlag |= 1 << ((int)flag & (0x1F));
		else
			m_butlerSpeakFlag &= ~(1 << ((int)flag & (0x1F)));
	}
	/// <summary>
	/// 執事が会話したフラグを取得
	/// </summary>
	/// <param name="flag"></param>
	/// <returns></returns>
	public bool GetButlerSpeakFlag(ButlerSpeakFlag flag)
	{
		// This read does not mask the shift, which gives the same bit as the setter for every
		// value in ButlerSpeakFlag.
		return (m_butlerSpeakFlag & (1 << (int)flag)) != 0;
	}

	public bool DoesRealTimeMessageSpeakedToday(int idol_id)
	{
		// Idol IDs start at 1; an id of 0, or one past the array length, throws
		// IndexOutOfRangeException.
		return m_real_time_message_speaked_today[idol_id - 1];
	}
	public void SetRealTimeMessageSpeakedToday(int idol_id, bool flag = true)
	{
		m_real_time_message_speaked_today[idol_id - 1] = flag;
	}

	/// <summary>
	/// クックヒストリーを更新
	/// </summary>
	/// <param name="cooked_recipe_id">料理に使ったレシピID</param>
	public void UpdateCookHistory(int cooked_recipe_id)
	{
		// Zero is rejected because zero is also what LegacyDeserialize treats as an empty history
		// slot.
		if (cooked_recipe_id == 0)
		{
			DebugUtil.LogError("UpdateCookHistory: cooked_recipe_id -> 0");
			return;
		}

		// Moving an existing ID to the front keeps the list free of duplicates; for example
		// [5,7,9] plus 7 gives [7,5,9].
		if ( m_cook_history.Contains(cooked_recipe_id) ) {
			m_cook_history.Remove(cooked_recipe_id);
		}

		m_cook_history.Insert(0, cooked_recipe_id);

		// 上限が20個なのでそれを超えていたら過去のデータから削除する
		if ( m_cook_history.Count > 20 ) {
			// Each call adds at most one entry, so dropping the single entry at index 20 brings a
			// 21-entry list back to 20.
			m_cook_history.RemoveAt(20);
		}
	}

	/// <summary>
	/// 挑戦クエストヒストリーを更新
	/// </summary>
	/// <param name="accepted_quest_id">受注したクエストID</param>
	public void UpdateChallengeQuestHistory(uint accepted_quest_id)
	{
		// Works the same way as UpdateCookHistory: zero is rejected, a repeat moves to the front,
		// and the list is trimmed back to 20.
		if (accepted_quest_id == 0)
		{
			DebugUtil.LogError("UpdateChallengeQuestHistory: quest_id -> 0");
			return;
		}

		if( m_cq_history.Contains( accepted_quest_id ) ) {
			m_cq_history.Remove(accepted_quest_id);
		}

		m_cq_history.Insert(0, accepted_quest_id);

		// 上限が20個なのでそれを超えていたら過去のデータから削除する
		if ( m_cq_history.Count > 20 ) {
			m_cq_history.RemoveAt(20);
		}
	}

	/// <summary>
	/// A snapshot of exactly what AddStoredRequest put into the request, so PostAddStoredRequest
	/// can subtract it later.
	/// </summary>
	public class AddStoredRequestOldParam
	{
		public uint sendFeverCounterDec;
		public Dictionary<int, int> stored_foods = null;
		public Dictionary<int, int> thrown_foods = null;
		public int customer_num = 0;
		public int idol_meal_num = 0;
	}

	/// <summary>
	/// リクエスト送信用フードカウンターの読み込み
	/// </summary>
	public AddStoredRequestOldParam AddStoredRequest(ReqNotifyRestaurantEvent req)
	{
		bool res = false;

		// The fever amount passes through Mathf.Min before it is sent as an int, and the same
		// value goes into the snapshot, so the later subtraction matches what was reported.
		uint sendFeverCounterDec = (uint)Mathf.Min(m_feverCounterDec, int.MaxValue);

		// 前回リクエストしてから消費したフィーバー値を計算して入れる
		req.SetUseFeverCount((int)sendFeverCounterDec);
		// res records whether anything is worth sending; if it stays false the method returns
		// null.
		res |= m_feverCounterDec != 0;

		// Food, thrown food, idol counters and idol meals are added only when the stored-food map
		// exists.
		if (m_stored_foods != null)
		{
			res |= m_stored_foods.Count > 0;
			foreach (var kv in m_stored_foods)
			{
				int food_id = kv.Key;
				int count	= kv.Value;
				req.AddFoodData(food_id, count, false);
			}

			res |= m_thrown_foods.Count > 0;
			foreach( var kv in m_thrown_foods )
			{
				int food_id = kv.Key;
				int count   = kv.Value;

				req.AddFoodData(food_id, count, true);
			}

			// Maps each stock row to its IDOL_TYPE value, and a column i is reported as idol id i
			// + 1.
			int[] idol_counter_modes = new int[]{ (int)IDOL_TYPE.IT_NORMAL, (int)IDOL_TYPE.IT_EX_NORMAL, (int)IDOL_TYPE.IT_EX_HIGH, (int)IDOL_TYPE.IT_STAFF };
			for (int n = 0; n < (int)IdolStockCounter.Count; ++n)
			{
				int[] idol_foods = m_stored_idol_foods[n];
				int idol_num = idol_foods.Length;
				for (int i = 0; i < idol_num; ++i)
				{
					int count = idol_foods[i];
					if (count > 0)
					{
						res = true;
						// Idol counts are zeroed right after they are added, not in
						// PostAddStoredRequest, so they are not part of the snapshot.
						req.SetIdolEatCount(i + 1, count, idol_counter_modes[n]);
					}
				}
				// 送信したので削除
				Array.Clear(idol_foods, 0, idol_num);
			}

			res |= m_idol_meal.Count > 0;
			req.SetIdolEatInfo(m_idol_meal);
		}

		res |= m_customer_num > 0;
		// IncVisitor is called once for each pending customer.
		for(int i=0; i<m_customer_num; ++i)
		{
			req.IncVisitor();
		}

		if( res )
		{
			AddStoredRequestOldParam out_param = new AddStoredRequestOldParam();
			out_param.sendFeverCounterDec = sendFeverCounterDec;
			// The maps are copied, so counts added while the request is in flight stay pending: if
			// food 3 was sent with 5 and 2 more arrive, PostAddStoredRequest leaves 2.
			out_param.stored_foods = new Dictionary<int, int>(m_stored_foods);
			out_param.thrown_foods = new Dictionary<int, int>(m_thrown_foods);
			out_param.customer_num = m_customer_num;
			out_param.idol_meal_num = m_idol_meal.Count;

			return out_param;
		}

		return null;
	}

	/// <summary>
	/// 送信用フードカウンターの消去
	/// </summary>
	/// <param name="param"></param>
	public void PostAddStoredRequest(AddStoredRequestOldParam param)
	{
		// A null snapshot comes from a call with nothing to send, so there is nothing to subtract.
		if (param == null)
			return;

		// Subtraction stops at zero so the unsigned counter cannot wrap.
		if (param.sendFeverCounterDec < m_feverCounterDec)
			m_feverCounterDec -= param.sendFeverCounterDec;
		else
			m_feverCounterDec = 0;

		// Keys missing from the current map are skipped, and keys whose count falls to zero or
		// below are removed.
		foreach(var kv in param.stored_foods)
		{
			if (m_stored_foods.ContainsKey(kv.Key))
			{
				m_stored_foods[kv.Key] -= kv.Value;
				if(m_stored_foods[kv.Key] <= 0)
				{
					m_stored_foods.Remove(kv.Key);
				}
			}
		}
		foreach( var kv in param.thrown_foods )
		{
			if (m_thrown_foods.ContainsKey(kv.Key))
			{
				m_thrown_foods[kv.Key] -= kv.Value;
				if (m_thrown_foods[kv.Key] <= 0)
				{
					m_thrown_foods.Remove(kv.Key);
				}
			}
		}

		// The customer count is floored at zero.
		m_customer_num -= param.customer_num;
		if (m_customer_num < 0)
			m_customer_num = 0;
		// The number of idol meal entries that were sent is removed from the front of the list.
		if( param.idol_meal_num > 0 )
		{
			if (param.idol_meal_num >= m_idol_meal.Count)
				m_idol_meal.Clear();
			else
				m_idol_meal.RemoveRange(0, param.idol_meal_num);
		}
	}

	/// <summary>
	/// リクエストで返ってきた最新のフィーバー値をセーブデータに同期する
	/// </summary>
	/// <param name="feverCounter"></param>
	public void UpdateFeverCounter(uint feverCounter)
	{
		// Fever still waiting to be reported is taken off the server's value and the result is
		// floored at zero: server 100 with 30 pending gives 70, server 20 with 30 pending gives 0.
		m_feverCounter = feverCounter <= m_feverCounterDec ? 0 : (feverCounter - m_feverCounterDec);
	}

	/* (ファイルに保存する為)ローカルのセーブデータをシリアライズして取得する
	 * buffer	  : 変換した値の格納先
	 **/
	public bool Serialize(out byte[] buffer)
	{
		Storage storage = new Storage();
		int[][] idol_meal;
		int idx = 0;

		// Saving always stamps the current time and raises the version to CurrentVersion.
		m_lastSaveDateTime = TimeUtil.GetNowTime();
		m_version = CurrentVersion;
		// Each key string here must match the one used in Deserialize, misspellings included, or
		// that value loads empty.
		storage.SetValue<int>("ver", m_version);
		storage.SetValue<uint>("last_save_time", m_lastSaveDateTime);
		storage.SetValue<bool>("initialized", m_initialized);
		storage.SetValue<int>("cnt_player", m_playerCounter);
		storage.SetValue<int>("cnt_bonus", m_bonusCounter);
		storage.SetValue<int>("cnt_idol", m_idolCounter);
		storage.SetValue<int>("cnt_favorite_idol", m_idolCounterFavorite);
		storage.SetValue<int>("cnt_crowded", m_idolCounterCrowded);
		storage.SetArray<int>("idol_order", m_idolOrder);
		storage.SetValue<int>("idol_order_idx", m_idolOrderIndex);
		storage.SetValue<int>("idol_event_coming", m_eventComingIdol);
		storage.SetValue<int>("idol_notice", m_noticeIdol);
		storage.SetValue<uint>("idol_nodice_time", m_noticeIdolTime);
		storage.SetValue<int>("idol_shop_assistant", m_idolShopAssistant);
		storage.SetValue<uint>("idol_shop_assistant_limit", m_idolShopAssistantLimit);
		storage.SetValue<int>("tutorial_progress", m_tutorialProgress);
		storage.SetValue<uint>("cnt_fever", m_feverCounter);
		storage.SetValue<uint>("cnt_fever_dec", m_feverCounterDec);
		storage.SetArray<int>("history_cook", m_cook_history.ToArray());
		storage.SetValue<int>("idol_favorite_coming", m_favoriteComingIdol);
		storage.SetValue<int>("coefficient_crowded", m_crowdedCoefficient);
		storage.SetArray<uint>("history_cq", m_cq_history.ToArray());
		storage.SetValue<uint>("transforming", m_transforming);
		int max_serving = MaxServingTableCells;
		// Reaching the server's table limit is only logged; the whole map is still written.
		if (m_stored_foods.Count >= max_serving)
			DebugUtil.LogError("m_stored_foods.Count >= max_serving");
		storage.SetMap<int, int>("stored_foods", m_stored_foods);
		if (m_thrown_foods.Count >= max_serving)
			DebugUtil.LogError("m_thrown_foods.Count >= max_serving");
		storage.SetMap<int, int>("thrown_foods", m_thrown_foods);
		// The four idol rows are stored under the keys "stored_idol_foods0" to
		// "stored_idol_foods3".
		for (int n = 0; n < (int)IdolStockCounter.Count; ++n)
			storage.SetArray<int>("stored_idol_foods" + n, m_stored_idol_foods[n]);
		storage.SetValue<int>("customer_num", m_customer_num);
		if (m_idol_meal.Count > 0)
		{
			// Each meal becomes a two-element row of idol id and recipe id.
			idol_meal = new int[m_idol_meal.Count][];
			idx = 0;
			foreach (var info in m_idol_meal)
			{
				idol_meal[idx] = new int[2];
				idol_meal[idx][0] = info.idol_id;
				idol_meal[idx][1] = info.recipe_id;
				idx++;
			}
		}
		else
			idol_meal = new int[][] { new int[2] };
		storage.SetArray2D<int>("idol_meal", idol_meal);
		storage.SetValue<int>("butler_speak_flag", m_butlerSpeakFlag);
		storage.SetValue<uint>("last_spoke_time", m_lastSpokeDateTime);
		storage.SetValue<byte>("most_furniture_genre", (byte)m_most_furniture_genre);
		storage.SetValue<bool>("redecorated", m_redecorated);
		storage.SetArray<int>("recipe_level_up", m_recipe_level_up);
		storage.SetArray<bool>("real_time_message_speaked_today", m_real_time_message_speaked_today);
		storage.Serialize(out buffer);
		// This method returns true every time.
		return true;
	}

	/// <summary>
	/// (ファイルを読み込む為)byte配列をデシリアライズする
	/// </summary>
	public bool Deserialize(byte[] data)
	{
		Storage storage = new Storage();
		// Arrays that are missing from the data fall back to six-idol sizes, the same as
		// SetDefaultData with no work object.
		const int max_idol = 6;

		storage.Deserialize(data);
		storage.TryGetValue<int>("ver", out m_version);
		storage.TryGetValue<uint>("last_save_time", out m_lastSaveDateTime);
		storage.TryGetValue<bool>("initialized", out m_initialized);
		storage.TryGetValue<int>("cnt_player", out m_playerCounter);
		storage.TryGetValue<int>("cnt_bonus", out m_bonusCounter);
		storage.TryGetValue<int>("cnt_idol", out m_idolCounter);
		storage.TryGetValue<int>("cnt_favorite_idol", out m_idolCounterFavorite);
		storage.TryGetValue<int>("cnt_crowded", out m_idolCounterCrowded);
		storage.TryGetArray<int>("idol_order", out m_idolOrder, 32);
		// Missing arrays and maps are replaced by defaults or empty collections, so later code
		// does not meet null.
		if (m_idolOrder == null)
			m_idolOrder = new int[]{1, 2, 3, 4, 5, 6};
		storage.TryGetValue<int>("idol_order_idx", out m_idolOrderIndex);
		storage.TryGetValue<int>("idol_event_coming", out m_eventComingIdol);
		storage.TryGetValue<int>("idol_notice", out m_noticeIdol);
		storage.TryGetValue<uint>("idol_nodice_time", out m_noticeIdolTime);
		storage.TryGetValue<int>("idol_shop_assistant", out m_idolShopAssistant);
		storage.TryGetValue<uint>("idol_shop_assistant_limit", out m_idolShopAssistantLimit);
		storage.TryGetValue<int>("tutorial_progress", out m_tutorialProgress);
		storage.TryGetValue<uint>("cnt_fever", out m_feverCounter);
		storage.TryGetValue<uint>("cnt_fever_dec", out m_feverCounterDec);
		int[] new_cook_history;
		storage.TryGetArray<int>("history_cook", out new_cook_history, 0);
		if (new_cook_history == null)
			m_cook_history = new List<int>();
		else
			m_cook_history = new List<int>(new_cook_history);
		storage.TryGetValue<int>("idol_favorite_coming", out m_favoriteComingIdol);
		storage.TryGetValue<int>("coefficient_crowded", out m_crowdedCoefficient);
		uint[] new_cq_history;
		storage.TryGetArray<uint>("history_cq", out new_cq_history, 0);
		if (new_cq_history == null)
			m_cq_history = new List<uint>();
		else
			m_cq_history = new List<uint>(new_cq_history);
		storage.TryGetValue<uint>("transforming", out m_transforming);

		storage.TryGetMap<int, int>("stored_foods", out m_stored_foods);
		if (m_stored_foods == null)
			m_stored_foods = new Dictionary<int, int>();

		storage.TryGetMap<int, int>("thrown_foods", out m_thrown_foods);
		if (m_thrown_foods == null)
			m_thrown_foods = new Dictionary<int, int>();

		for (int n = 0; n < (int)IdolStockCounter.Count; ++n)
		{
			// Each row is written into the existing outer array, which the constructor's call to
			// SetDefaultData has already allocated.
			storage.TryGetArray<int>("stored_idol_foods" + n, out m_stored_idol_foods[n], 32);
			if (m_stored_idol_foods[n] == null) m_stored_idol_foods[n] = new int[max_idol];
		}
		storage.TryGetValue<int>("customer_num", out m_customer_num);

		int[][] idol_meal;
		storage.TryGetArray2D<int>("idol_meal", out idol_meal, 0);
		m_idol_meal = new List<IdolEatInfo>();
		if (idol_meal != null)
		{
			foreach (var meal in idol_meal)
				if (meal[0] > 0 && meal[1] > 0)
					m_idol_meal.Add(new IdolEatInfo(meal[0], meal[1], false));
		}
		storage.TryGetValue<int>("butler_speak_flag", out m_butlerSpeakFlag);
		storage.TryGetValue<uint>("last_spoke_time", out m_lastSpokeDateTime);
		byte furniture_genre;
		storage.TryGetValue<byte>("most_furniture_genre", out furniture_genre);
		m_most_furniture_genre = (FURNITURE_GENRE)furniture_genre;
		storage.TryGetValue<bool>("redecorated", out m_redecorated);

		storage.TryGetArray<int>("recipe_level_up", out m_recipe_level_up, 20);
		if (m_recipe_level_up == null)
			m_recipe_level_up = new int[LegacyRecipeLevelUpStockNumber];

		storage.TryGetArray<bool>("real_time_message_speaked_today", out m_real_time_message_speaked_today, 32);
		if (m_real_time_message_speaked_today == null)
			m_real_time_message_speaked_today = new bool[max_idol];

		// This method returns true every time; missing keys fall back to defaults rather than
		// causing a failure.
		return true;
	}
}
