/*
 * Keeps the restaurant's game state in a lazily created singleton: recipe and furniture tables,
 * NPC parameters, system tables, idol event data, notice counters and per-idol action weights,
 * plus properties that pass through to UserData. LoadData is a coroutine that packs up to eleven
 * server requests into one HTTP request. Each successful callback adds one to
 * m_countOfLoadedFromServer, and a failed batch is retried or rebooted through error dialogs. The
 * callbacks feed the Set* methods, which build the dictionaries that the Get* and Calc* methods
 * read later, so most lookups return default objects or 0 until loading has filled them. Recipe
 * price, cost and deliciousness scale a base value by per-level rates in units of 1/10000, while
 * action selection keeps weights that ChooseActionInfo refreshes and OnUseActionInfo zeroes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Restaurant;
using IxtaVel;
using IxtaVel.Parse;
using Quest;

/// <summary>
/// Serializable so that Unity can store the fields marked [SerializeField]: the local save data and
/// the three popularity and entrance flags.
/// </summary>
[System.Serializable]
public class RestaurantWork
{
    const int CountOfLoadFromServerBase = 8;

    /// <summary>
    /// Time after which LoadData fetches the telop list again. TelopCbFunc sets it to the reply
    /// time plus update_time seconds; the default DateTime is earlier than any real clock, so the
    /// first comparison passes.
    /// </summary>
    private DateTime m_dtTelopNextUpdateTime = new DateTime();

    //NPC 計算用
    private NPCParams m_NPCParams = null;

    // セーブデータ
    [SerializeField]
    private RestaurantLocalSaveData m_localSaveData = null;

    /// <summary>
    /// Goes through GetRecipeInfo, so an unknown id gives the CRC of a default RecipeInfo's
    /// ui_tex_id and raises no error; GetFurnitureIconCrc below works the same way for furniture.
    /// </summary>
    public uint GetRecipeIconCrc(int recipe_id)
    {
        RecipeInfo info = GetRecipeInfo(recipe_id);
        uint crc = GameWork.GetTextureNameCrc(info.ui_tex_id);
        return crc;
    }

    public uint GetFurnitureIconCrc(int furniture_id)
    {
        FurnitureInfo info = GetFurnitureInfo(furniture_id);
        uint crc = GameWork.GetTextureNameCrc(info.ui_tex_id);
        return crc;
    }

    /// <summary>
    /// AP lives in UserData. The setter casts to ushort, so only 0 to 65535 can be stored, and an
    /// int outside that range wraps in the cast, e.g. 70000 becomes 4464.
    /// </summary>
    public int ActionPoint
    {
        set { UserData.SetAP((ushort)value); }
        get { return UserData.GetAP(); }
    }

    public int MaxActionPoint
    {
        set { UserData.SetMaxAP((ushort)value); }
        get { return UserData.GetMaxAP(); }
    }

    public ushort PlayerLevel
    {
        get { return UserData.GetLevel(); }
        set { UserData.SetLevel(value); }
    }

    public uint ExperiencePoint
    {
        get { return UserData.GetExp(); }
        set { UserData.SetExp(value); }
    }

    public uint NextExperiencePoint
    {
        get { return UserData.GetNextLevelExp(); }
        set { UserData.SetNextLevelExp(value); }
    }

    public ushort RestaurantLevel
    {
        set { }
        get { return 0; }
    }
    public IxtaVel.ResGetTelopList TelopList
    {
        get; private set;
    }

    /// <summary>
    /// Reads record_num from the loaded telop list, or 0 when none has been loaded; whatever value
    /// is assigned, the setter writes 0.
    /// </summary>
    public int NewRecordNum
    {
        get
        {
            if (TelopList != null)
            {
                return TelopList.record_num;
            }
            return 0;
        }
        set
        {
            if (TelopList != null)
            {
                TelopList.record_num = 0;// set only for clear
            }
        }
    }
    /// <summary>
    /// Idol id of the shop assistant from the save data, 0 when there is no save data. A nonzero
    /// value rescales recipe cost in CalcRecipeCost and makes IsPopular true.
    /// </summary>
    public int IdolShopAssistant
    {
        get
        {
            if (LocalSaveData != null)
            {
                return LocalSaveData.m_idolShopAssistant;
            }
            return 0;
        }
    }
    /// <summary>
    /// True while the save data's m_transforming counter is positive. GetSimpleUserDataCbFunc sets
    /// it to 1 when the server reports a running transform timer.
    /// </summary>
    public bool IsTransforming
    {
        get
        {
            if (LocalSaveData != null)
            {
                return LocalSaveData.m_transforming > 0;
            }
            return false;
        }
    }
    // セーブデータ
    public RestaurantLocalSaveData LocalSaveData
    {
        get{ return m_localSaveData; }
        private set{ m_localSaveData = value; }
    }

    public int[] IdolIDs
    {
        get { return IdolWork.IdolIDs; }
    }

    public int IdolNum
    {
        get { return IdolWork.IdolNum; }
    }

    public int IdolMaximumID
    {
        get;
        private set;
    }

    /// <summary>
    /// A stored byte of 255 is reported as 0; any other byte is returned unchanged as the id.
    /// </summary>
    public int FavoriteIdolID
    {
        get
        {
            byte last_id = UserData.GetLastIdolID();
            if (last_id == 255)
            {
                return 0;
            }
            return last_id;
        }
    }

    /// <summary>
    /// Recipe ids from the recommend list. SetRecommendItem fills them when IsMyShop is true;
    /// LoadData sets them to empty arrays when another shop is loaded.
    /// </summary>
    public int[] PopularRecipes
    {
        get;
        private set;
    }

    public int[] PopularFurnitures
    {
        get;
        private set;
    }

    public Community.PlayerInfo[] FriendOfFriendList
    {
        get;
        private set;
    }

    public Community.PlayerInfo OtherPlayerInfo
    {
        get;
        private set;
    }
    public ShopUserData OthersUserData
    {
        get;
        set;
    }

    public Restaurant.BGMInfo[] BGMInfos
    {
        get;
        set;
    }

    //ロビーBGMを切り替えたか
    public bool BGMListUpdateFlag
    {
        get { return m_bgmListUpdateFlag; }
        set { m_bgmListUpdateFlag = value; }
    }
    private T[] DictionaryToArray<T>(Dictionary<uint, T> dictionary)
    {
        if (dictionary == null || dictionary.Count == 0)
        {
            return null;
        }
        T[] array = new T[dictionary.Count];
        dictionary.Values.CopyTo(array, 0);
        return array;
    }

	/// <summary>
	/// Stored in the save data, so LocalSaveData must be loaded first. Every assignment also runs
	/// the shop-reputation condition check with the Reputation derived from the new value.
	/// </summary>
	public int CrowdedCoefficient
	{
		set { LocalSaveData.m_crowdedCoefficient = value; ConditionWork.Instance.ConditionCheck(CWTYPE.SHOP_REPUTE, (uint)Reputation); }
		get { return LocalSaveData.m_crowdedCoefficient; }
	}

    /// <summary>
    /// Percentage bands for Reputation: a crowding percentage below the value at index i maps to
    /// (Reputation)i, and 90 or more maps to Excellent.
    /// </summary>
    static readonly int[] reputationLevelThresholds = new int[] { 10, 30, 70, 90 };
    public Reputation Reputation
    {
        get 
        {
            // getNPCParamSimple returns 0 when the NPC parameters are not loaded yet. That case,
            // and a loaded value of 0, fall back to a fixed divisor so the division below cannot
            // divide by zero.
            int confusionMax = getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_CONFUSION_MAX);
            if (confusionMax == 0)
            {
                DebugUtil.LogError("cc_max = 0, set default value!");
                confusionMax = 800;
            }
            // Crowding as a percentage of the maximum. For example, a coefficient of 400 against a
            // maximum of 800 gives 50, which is not below 10 or 30 but is below 70, so the result
            // is (Reputation)2.
            var diff = CrowdedCoefficient * 100 / confusionMax;
            for (int i = 0; i < reputationLevelThresholds.Length; i++)
            {
                if (diff < reputationLevelThresholds[i])
                {
                    return (Reputation)i;
                }
            }
            return Reputation.Excellent;
        }
    }

    public bool IsFever
    {
        get
        {
            // Fever never counts while a load is in progress, before save data exists, or while
            // the current RestaurantManager shows a shop other than the player's own.
            if (IsLoading || LocalSaveData == null ||
                (RestaurantManager.Instance != null && !RestaurantManager.Instance.IsMyShop) )
            {
                return false;
            }
            else
            {
                return LocalSaveData.m_feverCounter > 0;
            }
        }
    }
	public bool IsPopular
    {
        // A saved shop assistant makes the shop popular whatever the stored flag holds; the setter
        // only changes the stored flag.
        get { return m_isPopular || IdolShopAssistant > 0; }
        set { m_isPopular = value; }
    }

    public bool IsPopularFurniture
    {
        get { return m_isPopularFurniture; }
        set { m_isPopularFurniture = value; }
    }

	public bool IsStayingEntrance
	{
		get { return m_isStayingEntrance; }
		set { m_isStayingEntrance = value; }
	}

    /// <summary>
    /// Set to true at the end of a LoadData run that completes; LoadData never sets it back to
    /// false.
    /// </summary>
    public bool Loaded
    {
        get;set;
    }

    public UInt32 StayingIdolBit
    {
        get;
        set;
    }

    public bool IsServingFavoriteIdolLikedFood
    {
        get;
        set;
    }

    // ----- ----- ----- ----- ----- -----

    [SerializeField]
    private bool m_isPopular;

    [SerializeField]
    private bool m_isPopularFurniture;

    [SerializeField]
    private bool m_isStayingEntrance;

    // シングルトンインスタンス
    RestaurantWork()
    {
        // Only the first instance registers itself as the singleton. Instance calls this
        // constructor when s_Instance is null, and any later construction leaves the existing
        // instance in place.
        if (s_Instance != null)
        {
            return;
        }
        s_Instance = this;
    }

    private bool m_initialized = false;
    // メインから呼ばれる一度だけの初期化処理
    public bool Initialize()
    {
        // Returns true on every call after the first. The first call loads the save data from
        // UserData, computes IdolMaximumID and returns false.
        if (m_initialized) return true;

        // セーブデータを取得
        LocalSaveData = UserData.GetRestaurantLocalSaveData();

        // Without idol info the error is logged and IdolMaximumID keeps its current value, 0 on a
        // new instance. Otherwise it becomes the largest id in IdolIDs, e.g. ids {3, 12, 7} give
        // 12.
        if (IdolWork.IdolInfos==null) {
            // error
            DebugUtil.LogError("Idol data is nothing!");
        } else {
            IdolMaximumID = 0;
            foreach (int id in IdolIDs) {
                if (id > IdolMaximumID) {
                    IdolMaximumID = id;
                }
            }
        }

        m_initialized = true;
        return false;
    }

    // サーバから取得したデータの数
    int m_countOfLoadedFromServer;
    /// <summary>
    /// Number of load slots counted so far in the current LoadData attempt; load callbacks add to
    /// it only when their error code is 0.
    /// </summary>
    public int CountOfLoadedFromServer
    {
        get { return m_countOfLoadedFromServer; }
    }

    // サーバから取得する必要のあるデータの数
    int m_countOfLoadFromServer;
    /// <summary>
    /// Total number of slots LoadData expects; IsLoading compares the two counters.
    /// </summary>
    public int CountOfLoadFromServer
    {
        get { return m_countOfLoadFromServer; }
    }

    // サーバからのロードが完了しているか
    public bool IsLoading
    {
        // True until every expected slot has been counted. Before LoadData first runs both
        // counters are 0, so this reads false.
        get { return m_countOfLoadedFromServer < m_countOfLoadFromServer; }
    }

    /// <summary>
    /// レストランワーク作成完了
    /// </summary>
    public bool IsValid
    {
        // True once Initialize has loaded the save data; the NPC and user-data callbacks read
        // LocalSaveData without a null check.
        get { return LocalSaveData != null; }
    }
    /// <summary>
    /// レストランのデータをサーバから読み込む
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadData()
    {
        // Clears the abort flag left by an earlier run; only CheckRequestError sets it, when the
        // load has to end in a reboot.
        m_errorLoadData = false;
        // 各種データを読み込む
        m_countOfLoadedFromServer = 0;

        // Eleven slots, one for each kind of data below. A slot is counted at once when its data
        // is already held or is not needed for another shop; otherwise its callback counts it on
        // success.
        m_countOfLoadFromServer = 11;

        // These Applilink calls run alongside the server batch; the coroutine waits for
        // ApplilinkNetwork to become idle before it finishes, also in the offline branch.
        ApplilinkNetwork.GetUnreadCount(ApplilinkNetwork.AdModel.APPLILINK, ApplilinkNetwork.AdLocation.MYSHOP_POPUP);
        ApplilinkNetwork.GetRecommendAppListStatus();

        // In offline mode no request is sent, and the done counter is set straight to the total,
        // so IsLoading turns false at once.
        if (!RestaurantManager.Instance.IsNotConnect)
        {
            do
            {
                // Each attempt counts again from zero because the branches below re-add their
                // skipped slots. Callbacks that succeeded in a failed attempt send their requests
                // again in the new batch.
                m_countOfLoadedFromServer = 0;
                m_requestRetry = false;

                // リクエストの作成開始
                int reqIndex = CommunicateManager.StartCreateRequest();

                // Simple user data is requested only for the player's own shop; when another shop
                // is loaded the slot is counted at once.
                if (RestaurantManager.Instance.IsMyShop)
                {// 自分の店舗にいる場合
                    DebugUtil.Log(IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
                    CommunicateManager.SetCallback(reqIndex, GetSimpleUserDataCbFunc);
                }
                else
                {
                    m_countOfLoadedFromServer++;
                }
                // The texture table, NPC parameters and the recipe and furniture tables are
                // fetched only while they are not yet held, so later LoadData runs skip them and
                // count their slots directly.
                if (GameWork.IsSetTextureTable())
                {
                    m_countOfLoadedFromServer++;
                }
                else
                {
                    DebugUtil.Log(IxtaVel.Communicate.GET_TEXTURE_TBL);
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_TEXTURE_TBL);
                    CommunicateManager.SetCallback(reqIndex, TextureTableCbFunc);
                }
                if (m_NPCParams != null)
                {
                    m_countOfLoadedFromServer++;
                }
                else
                {
                    DebugUtil.Log(IxtaVel.Communicate.GET_NPC_PARAMS);
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_NPC_PARAMS);
                    CommunicateManager.SetCallback(reqIndex, NpcParamCbFunc);
                }
                if (m_dictRecipe != null)
                {
                    m_countOfLoadedFromServer++;
                }
                else
                {
                    DebugUtil.Log(IxtaVel.Communicate.GET_RECIPE_LIST);
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_RECIPE_LIST);
                    CommunicateManager.SetCallback(reqIndex, RecipeCbFunc);
                }
                if (m_dictFurniture != null)
                {
                    m_countOfLoadedFromServer++;
                }
                else
                {
                    DebugUtil.Log(IxtaVel.Communicate.GET_FURNITURE_LIST);
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_FURNITURE_LIST);
                    CommunicateManager.SetCallback(reqIndex, FurnitureCbFunc);
                }
                if (RestaurantManager.Instance.IsMyShop)
                {// 自分の店舗にいる場合
                    DebugUtil.Log(IxtaVel.Communicate.LOCAL_QUEST_LIST);
                    // The condition keys currently tracked are sent with the quest list request,
                    // and a null key list goes out as an empty array. CommunicateCbFunc handles
                    // the reply by adding and removing conditions.
                    List<uint> keyList = ConditionWork.Instance.GetCheckKeyList();
                    m_requestRetry = false;
                    uint[] checkKeyList = new uint[0];
                    if (keyList != null)
                    {
                        checkKeyList = keyList.ToArray();
                    }
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.LOCAL_QUEST_LIST, checkKeyList);
                    CommunicateManager.SetCallback(reqIndex, new CommunicateManager.LocalQuestListCallback(CommunicateCbFunc));
                }
                else
                {
                    m_countOfLoadedFromServer++;
                }
                if (RestaurantManager.Instance.IsMyShop)
                {// 自分の店舗にいる場合
                    DebugUtil.Log(IxtaVel.Communicate.GET_IDOL_EVENT_ALL);
                    // The idol event dictionary and IdolWork's forced idol event data are cleared
                    // before the request, so IdolEventCbFunc rebuilds them from this reply alone.
                    m_dictIdolEventInfo = new Dictionary<int, IdolEventInfo>();
                    IdolWork.DeleteForceIdolEventInfo();
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_IDOL_EVENT_ALL);
                    CommunicateManager.SetCallback(reqIndex, IdolEventCbFunc);
                }
                else
                {
                    m_countOfLoadedFromServer++;
                }
                if (RestaurantManager.Instance.IsMyShop)
                {// 自分の店舗にいる場合
                    DebugUtil.Log(IxtaVel.Communicate.GET_RECOMMEND_ITEM_LIST);
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_RECOMMEND_ITEM_LIST);
                    CommunicateManager.SetCallback(reqIndex, RecommendItemCbFunc);
                }
                else
                {
                    // Another shop has no recommend list, so empty arrays replace any earlier
                    // values and callers never see the previous shop's lists.
                    PopularRecipes = new int[0];
                    PopularFurnitures = new int[0];
                    m_countOfLoadedFromServer++;
                }
                if (RestaurantManager.Instance.IsMyShop)
                {// 自分の店舗にいる場合
                    DebugUtil.Log(IxtaVel.Communicate.GET_BGM_LIST);
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_BGM_LIST);
                    CommunicateManager.SetCallback(reqIndex, BGMCbFunc);
                }
                else
                {
                    m_countOfLoadedFromServer++;
                }
                if (RestaurantManager.Instance.IsMyShop)
                {// 自分の店舗にいる場合
                    // The telop list is fetched again only when none is held or its update time
                    // has passed; otherwise the slot is counted without a request.
                    if (TelopList == null || DateTime.Now > m_dtTelopNextUpdateTime)
                    {
                        DebugUtil.Log(IxtaVel.Communicate.GET_TELOP_LIST);
                        CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_TELOP_LIST);
                        CommunicateManager.SetCallback(reqIndex, TelopCbFunc);
                    }
                    else
                    {
                        m_countOfLoadedFromServer++;
                    }
                }
                else
                {
                    m_countOfLoadedFromServer++;
                }

                //	キャンペーン
                if (RestaurantManager.Instance.IsMyShop)
                {
                    // テーマクッキングのキャンペーンリザルト取得
                    DebugUtil.Log(IxtaVel.Communicate.GET_THEME_COOKING_SETTING_DATA);
                    // The theme cooking setting data is requested only for the player's own shop,
                    // and its callback passes it to ThemeCookingManager.
                    CommunicateManager.AddRequest(reqIndex, IxtaVel.Communicate.GET_THEME_COOKING_SETTING_DATA);
                    CommunicateManager.SetCallback(reqIndex, GetThemeCookingSettingDataCb);
                }
                else
                {
                    m_countOfLoadedFromServer++;
                }

                // 送信
                var request = CommunicateManager.FinishCreateRequest(reqIndex, false);
                request.Reboot = true;

                // Polls once per frame until the request manager accepts the request, then until
                // it has started, then until no request is busy. The error check that follows
                // therefore runs after the batch has ended.
                while (!HttpRequestManager.AddRequest(request))
                {// 通信リクエストを登録する
                    yield return 0;
                }
                while (!HttpRequestManager.IsStarted(request.ID))
                {// 通信を開始するのを待つ
                    yield return 0;
                }

                // 通信しているデータがなくなるまで待つ
                while (HttpRequestManager.IsBusy())
                {
                    yield return 0;
                }

                // エラー キャンセルチェック
                {
                    // Either marks the load as failed after starting a reboot, or opens an error
                    // dialog and sets m_showingDialog; when there is no error it does nothing.
                    CheckRequestError(request.Type);
                }

                // エラー
                while (m_showingDialog)
                {
                    // Waits for the player to answer the error dialog. The retry handler clears
                    // m_showingDialog and sets m_requestRetry, which repeats the whole batch.
                    yield return 0;
                }
                // Set only for error code 1, after a reboot has been requested; the coroutine ends
                // here without running PassedTime or setting Loaded.
                if (m_errorLoadData)
                {
                    yield break;
                }

                // Waits one frame before the do-while builds the batch again.
                if (m_requestRetry) yield return 0;

            } while (m_requestRetry);
        }
        else
        {
            // 通信しない分だけ加算しておく
            m_countOfLoadedFromServer = m_countOfLoadFromServer;
        }

        // Waits for the Applilink requests started at the top, including in offline mode.
        while (ApplilinkNetwork.IsBusy())
        {
            yield return 0;
        }

        // 経過時間
        PassedTime();

        Loaded = true;
    }

    /// <summary>
    /// Like every load callback here, it stores data and counts its slot only when error is 0. A
    /// nonzero error stores nothing and leaves the slot uncounted.
    /// </summary>
    private void RecipeCbFunc(uint error, IxtaVel.RecipeInfoList list)
    {
        if (error == 0)
        {// 成功した
            SetRecipeList(list);
            ++m_countOfLoadedFromServer;
        }
    }

    private void FurnitureCbFunc(uint error, IxtaVel.FurnitureInfoList list)
    {
        if (error == 0)
        {// 成功した
            SetFurnitureList(list);
            ++m_countOfLoadedFromServer;
        }
    }

    /// <summary>
    /// Stores each received event by cid through SetIdolEventInfo. It then passes the whole list to
    /// IdolWork and its added free-action messages to GameWork, and only after that counts the
    /// slot.
    /// </summary>
    public void IdolEventCbFunc(uint error, ref IdolEventInfoList list)
    {
        if (error == 0)
        {
            // リストの登録
            for (int i = 0; i < list.nums; i++) 
            {
                DebugUtil.Log("idolevent cid:" + list.infos[i].cid);
                SetIdolEventInfo(list.infos[i]);
            }
            IdolWork.SetForceIdolEventInfo(ref list);
            GameWork.SetAdditionalFreeActionMessages(list.addList);
            ++m_countOfLoadedFromServer;
        }
    }
    private void RecommendItemCbFunc(uint error, ref IxtaVel.RecommendItemList list)
    {
        if (error == 0)
        {// 成功した
            SetRecommendItem(list);
            ++m_countOfLoadedFromServer;
        }
    }

    private void BGMCbFunc(uint error, IxtaVel.ResGetBGMList list)
    {
        if (error == 0)
        {// 成功した
            SetBGMList(list);
            ++m_countOfLoadedFromServer;
        }
    }
    /// <summary>
    /// The next refresh time comes from update_time in seconds, e.g. 300 gives now plus five
    /// minutes; until then LoadData keeps the current TelopList and skips the request.
    /// </summary>
    private void TelopCbFunc(uint error, IxtaVel.ResGetTelopList list)
    {
        if (error == 0)
        {// 成功した
            DateTime now = DateTime.Now;
            m_dtTelopNextUpdateTime = now.AddSeconds(list.update_time);
            SetTelopList(list);
            ++m_countOfLoadedFromServer;
        }
    }
    //	テーマクッキングのキャンペーン情報を取得
    private void GetThemeCookingSettingDataCb(uint error, ref ThemeCooking.ThemeCookingSettingData settingData)
    {
        if (error == 0)
        {// 成功した
            ThemeCooking.ThemeCookingManager.Instance.SetThemeCookingSettingData(ref settingData);
            ++m_countOfLoadedFromServer;
        }
    }

    /// <summary>
    /// Unboxes a parsed value as uint from a boxed uint or int; any other type, null included,
    /// gives 0. A negative int wraps in the unchecked cast, e.g. -1 becomes 4294967295.
    /// </summary>
    public uint ObjectValueUIntCast(System.Object obj)
    {
        uint value = 0;
        if (obj is UInt32)
        {
            value = (uint)obj;
        }
        else if (obj is Int32)
        {
            value = (uint)(int)obj;
        }
        return value;
    }
    /// <summary>
    /// Counterpart that gives int: a boxed uint above int.MaxValue wraps negative, e.g. 4294967295
    /// becomes -1, and other types give 0.
    /// </summary>
    public int ObjectValueIntCast(System.Object obj)
    {
        int value = 0;
        if (obj is System.Int32)
        {
            value = (int)obj;
        }
        else if (obj is uint)
        {
            value = (int)(uint)obj;
        }
        return value;
    }
    /// <summary>
    /// Only a boxed Boolean is read; any other type, including numbers and null, gives false.
    /// </summary>
    public bool ObjectValueBoolCast(System.Object obj)
    {
        bool value = false;
        if (obj is Boolean)
        {
            value = (bool)obj;
        }
        return value;
    }
    /// <summary>
    /// Builds a Condition.DataList from nested object arrays read by position. Each condition is
    /// [key, quest_id, num, parameters, completed] and each parameter is [cid, param1, param2,
    /// param3, progress]. Entries that are not object arrays stay default, and fields past the
    /// known positions are ignored. The finished list goes to ConditionWork.InitializeData.
    /// </summary>
    public void ConditionListAdd(System.Object obj)
    {
        if (obj is System.Object[])
        {
            System.Object[] data = (System.Object[])obj;
            Condition.DataList dataList = new Condition.DataList();
            dataList.num = (uint)data.Length;
            dataList.list = new Condition.Data[dataList.num];
            for (int i = 0; i < data.Length; i++)
            {
                Condition.Data condData = new Condition.Data();
                if (data[i] is System.Object[])
                {
                    System.Object[] condFields = (System.Object[])data[i];
                    for (int j = 0; j < condFields.Length; j++)
                    {
                        switch (j)
                        {
                        case 0:
                            condData.key = ObjectValueUIntCast(condFields[j]);
                            break;

                        case 1:
                            condData.quest_id = ObjectValueIntCast(condFields[j]);
                            break;

                        case 2:
                            condData.num = ObjectValueUIntCast(condFields[j]);
                            break;

                        case 3:
                            // The parameter array is sized from field 2, which the positional loop
                            // has already read. A slot whose entry is not an object array stays at
                            // its default.
                            condData.parameter = new Condition.Parameter[condData.num];
                            if (condFields[j] is System.Object[])
                            {
                                System.Object[] paramList = (System.Object[])condFields[j];
                                for (int k = 0; k < paramList.Length; k++)
                                {
                                    if (paramList[k] is System.Object[])
                                    {
                                        Condition.Parameter param = new Condition.Parameter();
                                        System.Object[] paramFields = (System.Object[])paramList[k];
                                        for (int l = 0; l < paramFields.Length; l++)
                                        {
                                            switch (l)
                                            {
                                            case 0:
                                                param.cid = ObjectValueUIntCast(paramFields[l]);
                                                break;
                                            case 1:
                                                param.param1 = ObjectValueUIntCast(paramFields[l]);
                                                break;
                                            case 2:
                                                param.param2 = ObjectValueUIntCast(paramFields[l]);
                                                break;
                                            case 3:
                                                param.param3 = ObjectValueUIntCast(paramFields[l]);
                                                break;
                                            case 4:
                                                param.progress = ObjectValueBoolCast(paramFields[l]);
                                                break;
                                            default:
                                                break;
                                            }
                                        }
                                        condData.parameter[k] = param; 
                                    }
                                }
                            }
                            break;

                        case 4:
                            condData.completed = ObjectValueBoolCast(condFields[j]);
                            break;

                        default:
                            break;
                        }
                    }
                }
                dataList.list[i] = condData;
            }
            ConditionWork.Instance.InitializeData(dataList);
        }
    }
    /// <summary>
    /// Removes each condition whose key arrives as a boxed uint; elements of any other type, boxed
    /// int included, are skipped without notice.
    /// </summary>
    public void ConditionListDel(System.Object obj)
    {
        if (obj is System.Object[])
        {
            System.Object[] data = (System.Object[])obj;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] is System.UInt32)
                {
                    ConditionWork.Instance.RemoveCondition((uint)data[i]);
                }
            }
        }
    }
    /// <summary>
    /// Applies additions before deletions from the quest list reply. A parsing exception is logged
    /// and dropped, and the slot is still counted whenever error is 0, so a malformed table does
    /// not keep IsLoading true.
    /// </summary>
    public void CommunicateCbFunc(uint error, IxtaVel.ResCommunicateData res)
    {
        if (error == 0)
        {
            if (res.tbl != null)
            {
                try
                {
                    System.Object outData;
                    if (res.tbl.TryGetValue((uint)JALRATRAParse.TYPE_NAME.ConditionListAdd, out outData))
                    {
                        ConditionListAdd(outData);
                    }
                    if (res.tbl.TryGetValue((uint)JALRATRAParse.TYPE_NAME.ConditionListDel, out outData))
                    {
                        ConditionListDel(outData);
                    }
                }
                catch (System.Exception e)
                {
                    DebugUtil.LogError(e);
                }
            }

            ++m_countOfLoadedFromServer;
        }
    }

    /// <summary>
    /// Caches the texture table in GameWork, which GameWork.IsSetTextureTable then reports. Later
    /// LoadData runs see it and do not fetch it again.
    /// </summary>
    public void TextureTableCbFunc(uint error, IxtaVel.ResGetTextureTbl res)
    {
        if (error == 0)
        {
            GameWork.SetTextureTable(res);
            ++m_countOfLoadedFromServer;
        }
    }

    /// <summary>
    /// The parameters are stored before SetDefaultData(this) runs, so reads of the NPC parameters
    /// through this instance during the defaults already see them. LocalSaveData must have been
    /// loaded by Initialize, since it is read without a null check.
    /// </summary>
    public void NpcParamCbFunc(uint error, IxtaVel.NPCParams param)
    {
        if (error == 0)
        {// 成功した
            m_NPCParams = param;

            // セーブデータが初期化されていなかったら
            if (!LocalSaveData.IsInitialized)
            {
                DebugUtil.Log("initializing savedata by npc params.");
                LocalSaveData.SetDefaultData(this);
            }

            // 番号ごとのお客さんの好き嫌い率を取得
            FoodRater.InitializeStaticParameters(param);
            ++m_countOfLoadedFromServer;
        }
    }

    /// <summary>
    /// Copies the reply into UserData, then sets m_transforming to 1 when the transform timer is
    /// still running. This callback never clears the flag.
    /// </summary>
    private void GetSimpleUserDataCbFunc(uint error, IxtaVel.SimpleUserData res)
    {
        if (error == 0)
        {
            UserData.UpdateUserDataWithoutAccountingForMoney(res);

            // 変脈タイマー残り時間を参照して変身フラグを修正する
            if (UserData.GetTransTimer() > 0)
            {
                LocalSaveData.m_transforming = 1;
            }

            ++m_countOfLoadedFromServer;
        }
    }

    /// <summary>
    /// レストランイベントの結果を反映する
    /// </summary>
    /// <param name="res"></param>
    public void AssignData(IxtaVel.ResNotifyRestaurantEvent res)
    {
        // The action point total is replaced with the reply's cost field.
        ActionPoint = res.cost;

        // プレイヤーレベルが上がった場合は取得レシピを追加
        if (res.player_level != res.player_level_old && res.get_recipes != null)
        {
            // Recipes are added only when the player level changed and a list came with the reply;
            // AddRecipe adds one of each and marks first-time recipes as new.
            foreach (int recipe_id in res.get_recipes)
            {
                AddRecipe(recipe_id, 1);
            }
        }

        // The level changes only for a real recipe id whose level differs. Experience is updated
        // in every case, and UpdateRecipeExp leaves an unknown id unchanged.
        if (res.recipe_id > 0 && res.recipe_level != res.recipe_level_old)
        {
            UpdateRecipeLevel(res.recipe_id, res.recipe_level);
        }
        UpdateRecipeExp(res.recipe_id, res.now_recipes_exp, res.next_recipes_exp);
    }

    void PassedTime()
    {
        DateTime dateTime = DateTime.Now;

        // 正月
        if (dateTime.Month != 1 || dateTime.Day > 3)
        {
            // Outside 1 to 3 January the New Year butler flag is cleared; within that range this
            // method leaves it as it is.
            LocalSaveData.SetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.NewYear, false);
        }

        // ランキングチェック
        Community.PlayerInfo rankerPlayer = CommunityWork.getRankerInfo(UserData.GetUserID());
        // The JoinRanking flag is set only when the ranker info returned for the player's id has
        // that same id; the flag is never cleared here.
        if(rankerPlayer != null && rankerPlayer.id == UserData.GetUserID()){
            LocalSaveData.SetButlerSpeakFlag(RestaurantLocalSaveData.ButlerSpeakFlag.JoinRanking, true);
        }
    }

    /// <summary>
    /// 取得済みのレシピを取得する
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, RecipeInfo> GetRecipeDictionary()
    {
        return m_dictRecipe;
    }

    // destroy
    public static void Destroy()
    {
        // Drops the singleton reference; the next access to Instance builds a new RestaurantWork
        // whose tables are all empty.
        if (s_Instance != null)
        {
            s_Instance = null;
        }
    }

    /// <summary>
    /// Shared between LoadData and the dialog handlers. m_errorLoadData ends the coroutine,
    /// m_showingDialog holds it while an error dialog is open, and m_requestRetry repeats the
    /// request batch.
    /// </summary>
    private bool m_errorLoadData = false;
    private bool m_showingDialog = false;
    private bool m_requestRetry = false;

    // 通信エラー
    private void CheckRequestError(RequestData.TYPE reqType)
    {
        // The error is read and cleared before it is handled, so the next batch does not see the
        // same error again.
        if (HttpRequestManager.IsError())
        {
            uint errorCode = HttpRequestManager.GetErrorCode();
            HttpRequestManager.ClearError();
            // Error code 1 opens no dialog: the load is marked failed and a reboot starts at once.
            if (errorCode == 1u)
            {
                m_errorLoadData = true;
                RestaurantManager.Instance.Reboot();
            }
            else
            {
                // Logs the request type with the code as four-digit lowercase hex, e.g. 26 becomes
                // 001a.
                DebugUtil.LogWarning(reqType + ":" + errorCode.ToString("x04"));
                m_showingDialog = true;
                // The dialog is shown through the UIController on the object found at this scene
                // path, so that object must exist when an error occurs.
                UIController uiController = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
                bool bFatalError = NetworkManager.IsFatalError(errorCode);
                string msg = NetworkManager.GetErrorMessage(errorCode, bFatalError);
                // A non-fatal error offers a retry of the whole batch; a fatal one answers OK with
                // a reboot.
                if (!bFatalError)
                {
                    uiController.ShowDialogOK(Dialog.TYPE.NORMAL, msg, DialogHandlerRetry); // ret_dlg
                }
                else
                {
                    uiController.ShowDialogOK(Dialog.TYPE.NORMAL, msg, DialogHandlerReboot); // ret_dlg
                }
            }
        }
    }

    /// <summary>
    /// Reacts only to TAP_OK. It sets the retry flag before clearing m_showingDialog, so when
    /// LoadData leaves its wait it sees the retry request.
    /// </summary>
    private void DialogHandlerRetry(System.Object sender, UI_EVENT ui_event, System.Object arg)
    {
        // ダイアログ
        switch (ui_event)
        {
        case UI_EVENT.TAP_OK:
            // リクエストを再試行する
            m_requestRetry = true;
            m_showingDialog = false;
            break;
        }
    }
    
    /// <summary>
    /// Starts a reboot and leaves m_showingDialog set, so LoadData keeps waiting in its dialog loop
    /// and does not send the batch again.
    /// </summary>
    private void DialogHandlerReboot(System.Object sender, UI_EVENT ui_event, System.Object arg)
    {
        // ダイアログ
        switch (ui_event)
        {
        case UI_EVENT.TAP_OK:
            RestaurantManager.Instance.Reboot();
            break;
        }
    }

	// レシピの基本データ
	public void SetRecipeList(IxtaVel.RecipeInfoList list)
	{
		// The dictionary is replaced as a whole; when the list repeats an id the first entry is
		// kept and later ones are ignored.
		m_dictRecipe = new Dictionary<int, RecipeInfo>(list.nums);
		for(int i=0; i<list.nums; ++i){
            if (!m_dictRecipe.ContainsKey(list.infos[i].id))
            {
                m_dictRecipe.Add(list.infos[i].id, list.infos[i]);
            }
        }

        // Groups the level rows by level_type into temporary lists before they become arrays.
        Dictionary<uint, List<RecipeLevelInfo>> tmpDic = new Dictionary<uint, List<RecipeLevelInfo>>();
        foreach (var level in list.level_info)
        {
            if (!tmpDic.ContainsKey(level.level_type))
            {
                List<RecipeLevelInfo> infoList = new List<RecipeLevelInfo>();
                tmpDic.Add(level.level_type, infoList);
            }
            tmpDic[level.level_type].Add(level);
        }

        m_recipeLevelInfo = new Dictionary<uint, RecipeLevelInfo[]>(tmpDic.Count);
        foreach (var pair in tmpDic)
        {
            var l = pair.Value;
            // Sorted by ascending level because GetRecipeLevelInfo uses the level as the array
            // index. With levels 0, 1 and 2 the entry for level 2 sits at index 2; a gap in the
            // levels would shift later entries.
            l.Sort((a, b) => a.level - b.level);
            m_recipeLevelInfo.Add(pair.Key, pair.Value.ToArray());
        }

        // The rarity array gets one slot per value up to the largest RECIPE_RARELITY value, so it
        // can be indexed directly by rarity; if that value is 4 the array has 5 slots.
        int maxRarelity = 0;
        var rarelityValues = System.Enum.GetValues(typeof(RECIPE_RARELITY));
        for (int i = 0; i < rarelityValues.Length; ++i)
        {
            maxRarelity = Mathf.Max(maxRarelity, (int)rarelityValues.GetValue(i));
        }
        recipeRarityInfo = new RecipeRarelityInfo[maxRarelity + 1];

        // A count mismatch is only logged; every element actually in rarelity_info is still placed
        // at the index of its rarity.
        if (list.rarelity_info.Length != list.rarelity_nums)
        {
            DebugUtil.LogError("invalid length");
        }
        foreach (var info in list.rarelity_info)
        {
            recipeRarityInfo[(int)info.rarelity] = info;
        }
	}

	// レシピの基本データを送っているかどうか
	public bool IsSetRecipeList()
	{
		// True as soon as a recipe list has been set, even an empty one; this matches LoadData's
		// test for skipping the recipe request.
		if(null != m_dictRecipe){
			return true;
		}
		return false;
	}

    /// <summary>
    /// レシピ追加
    /// </summary>
    /// <param name="recipe_id"></param>
    /// <param name="num"></param>
    public void AddRecipe(int recipe_id, int num = 1)
    {
        // An unknown id comes back from GetRecipeInfo as a default RecipeInfo with id 0 and is
        // rejected with a log message.
        RecipeInfo info = GetRecipeInfo(recipe_id);
        if (info == null || info.id == 0)
        {
            DebugUtil.LogError("RestaurantWork.AddRecipe: not found recipe. id -> " + recipe_id);
            return;
        }
        AddRecipe(info, num);
    }

    private void AddRecipe(RecipeInfo info, int num)
    {
        // On first acquisition the recipe is marked as known and new, and the acquisition time is
        // stored.
        if (!info.known)
        {
            info.new_flg = true;
            info.known = true;
            uint now = TimeUtil.GetNowTime();
            // The uint clock is stored in an int field; a time above int.MaxValue is clamped to
            // int.MaxValue.
            if (now > int.MaxValue)
            {
                info.get_date = int.MaxValue;
            }
            else
            {
                info.get_date = (int)now;
            }
        }

        // The known and new flags set above remain even if the method returns here without
        // changing the count.
        if (GameWork.SystemData == null)
        {
            DebugUtil.LogError("RestaurantWork.AddRecipe: not loaded SystemData.");
            return;
        }
        // Count capped at the system maximum, e.g. 98 held plus 5 with a maximum of 99 gives 99.
        info.nums = Mathf.Min(info.nums + num, (int)GameWork.SystemData.recipe_num_max);
    }

    /// <summary>
    /// プレイヤーレベルアップで解放される家具を取得する
    /// </summary>
    /// <param name="old_level"></param>
    /// <param name="new_level"></param>
    /// <returns></returns>
    public int[] GetFurnitureByPlayerLevelUp(int old_level, int new_level)
    {
        // Collects furniture ids whose limit_level lies in the range from old_level (exclusive) to
        // new_level (inclusive). For example, 4 to 6 picks limits 5 and 6, sorted by ascending id.
        // m_dictFurniture must already be loaded.
        List<int> list = new List<int>();
        foreach (FurnitureInfo info in m_dictFurniture.Values)
        {
            if (info.limit_level > old_level && info.limit_level <= new_level)
            {
                list.Add(info.id);
            }
        }
        list.Sort();
        return list.ToArray();
    }

    public void IncreaseRecipeCookCount(int recipe_id)
    {
        // Only clears new_flg. For an unknown id the change lands on a throwaway default
        // RecipeInfo.
        RecipeInfo info = GetRecipeInfo(recipe_id);
        info.new_flg = false;
    }

    /// <summary>
    /// 料理データをIsometricMapに渡す
    /// </summary>
    /// <param name="map"></param>
    public void SetFoodDataToMap(IsometricMap map)
    {
        // Passes each recipe's tex_id to the map, keyed by recipe id; the recipe dictionary must
        // be loaded.
        foreach (var data in m_dictRecipe)
        {
            RecipeInfo info = data.Value;
            map.AddFoodData(data.Key, info.tex_id);
        }
    }

	// レシピの基本データ
    public RecipeInfo GetRecipeInfo(int recipe_id)
    {
		// A missing dictionary or id gives a new default RecipeInfo on each call, so changes made
		// to it are not kept anywhere.
		if(null == m_dictRecipe){
			DebugUtil.LogError("recipe dictionary -> null");
			return new RecipeInfo();
		}
		if(!m_dictRecipe.ContainsKey(recipe_id)){
			return new RecipeInfo();
		}
		return m_dictRecipe[recipe_id];
    }

    RecipeLevelInfo GetRecipeLevelInfo(uint level_type, int level)
    {
        // Bad input, or level info that is not loaded, gives a newly built RecipeLevelInfo and an
        // error log.
        if (m_recipeLevelInfo == null || !m_recipeLevelInfo.ContainsKey(level_type) || level < 0)
        {
            DebugUtil.LogError("RestaurantWork.GetRecipeLevelInfo: invalid parameters. level_type:" + level_type + " level:" + level);
            return new RecipeLevelInfo();
        }
        var levelInfos = m_recipeLevelInfo[level_type];
        // Levels past the table use the last entry, e.g. a table of 5 entries and level 7 give the
        // entry at index 4.
        if (level >= levelInfos.Length)
        {
            DebugUtil.LogError("RestaurantWork.GetRecipeLevelInfo: not found level info. level_type:" + level_type + " level:" + level);
            return levelInfos[levelInfos.Length - 1];
        }
        return levelInfos[level];
    }

    float GetRecipeLevelCoeff(RecipeInfo info)
    {
        // The rate is in units of 1/10000, e.g. delicious_rate 12000 gives a coefficient of 1.2.
        RecipeLevelInfo levelInfo = GetRecipeLevelInfo(info.level_type, info.level);
        return levelInfo.delicious_rate / 10000f;
    }

    /// <summary>
    /// レシピのおいしさ（実際）
    /// </summary>
    public float GetRecipeDeliciousness(RecipeInfo info)
    {
        // Keeps the fraction, e.g. delicious 50 at a rate of 12000 gives 60.0;
        // CalcRecipeDeliciousnessByLevel below rounds through CalcRateAppliedValue instead.
        return ((float)info.delicious) * GetRecipeLevelCoeff(info);
    }

    public int CalcRecipeDeliciousnessByLevel(RecipeInfo info, int level)
    {
        RecipeLevelInfo levelInfo = GetRecipeLevelInfo(info.level_type, level);
        return CalcRateAppliedValue(info.delicious, levelInfo.delicious_rate);
    }

    public RecipeRarelityInfo GetRecipeRarityInfo(RecipeInfo info)
    {
        // The recipe's rarity indexes the array built in SetRecipeList, so SetRecipeList must have
        // run first.
        return recipeRarityInfo[(int)info.rarelity];
    }

    /// <summary>
    /// Scales val by rate/10000. A rate of 0 gives 0, exactly 10000 leaves val unchanged, above
    /// 10000 rounds up, and below 10000 rounds down but never below 1. For example, 150 at 12500
    /// gives 187.5, which becomes 188.
    /// </summary>
    public int CalcRateAppliedValue(int val, int rate)
    {
        int calced = val;
        if (rate == 0)
        {
            calced = 0;
        }
        else if (rate > 10000)
        {
            calced = Mathf.CeilToInt((float)(val * rate) / 10000f);
        }
        else if (rate < 10000)
        {
            // 150 at 5000 gives 75. Since the result is raised to at least 1, 1 at 3000 gives 1,
            // and even val 0 at 5000 gives 1.
            calced = Mathf.FloorToInt((float)(val * rate) / 10000f);

            // 1未満の値でも1にする
            if (calced == 0)
            {
                calced = 1;
            }
        }
        return calced;
    }

    /// <summary>
    /// レシピの価値（実際）
    /// </summary>
    public int CalcRecipePrice(RecipeInfo info)
    {
        // The price uses the recipe's current level; CalcRecipePriceByLevel takes any level, and
        // both apply the level's rich_rate.
        return CalcRecipePrice(info.price, info.level_type, info.level);
    }

    public int CalcRecipePriceByLevel(RecipeInfo info, int level)
    {
        return CalcRecipePrice(info.price, info.level_type, level);
    }

    int CalcRecipePrice(int price, uint level_type, int level)
    {
        RecipeLevelInfo levelInfo = GetRecipeLevelInfo(level_type, level);
        return CalcRateAppliedValue(price, levelInfo.rich_rate);
    }

    /// <summary>
    /// レシピの原価（実際）
    /// </summary>
    public int CalcRecipeCost(RecipeInfo info)
    {
        // Includes the current fever state and shop assistant. CalcRecipeCostByLevel below applies
        // only the level rate, which gives the base cost at any level.
        return CalcRecipeCost(info.cost, info.level_type, info.level, IsFever, IdolShopAssistant);
    }

    public int CalcRecipeCostByLevel(RecipeInfo info, int level)
    {
        return CalcRecipeCost(info.cost, info.level_type, level, false, 0);
    }

    int CalcRecipeCost(int cost, uint level_type, int level, bool fever, int idol_shop_assistant)
    {
        RecipeLevelInfo levelInfo = GetRecipeLevelInfo(level_type, level);
        cost = CalcRateAppliedValue(cost, levelInfo.cost_rate);

        if (fever)
        {
            // The fever rate is applied only when it is nonzero, since getNPCParamRate returns 0
            // without parameters and a rate of 0 would make the cost 0.
            int rate = getNPCParamRate(IxtaVel.NPC_PARAM_RATE_KIND.NPRK_NUMS_TMP00);
            if (rate != 0)
            {
                cost = CalcRateAppliedValue(cost, rate);
            }
        }
        if (idol_shop_assistant != 0)
        {
            Idol.IdolInfo info = IdolWork.GetIdolInfo(idol_shop_assistant);
            if (info != null)
            {
                // The idol bonus is turned into a 1/10000 rate, e.g. bonus 80 gives 8000, which
                // takes a cost of 100 down to 80.
                int rate = info.bonus * 100;
                cost = CalcRateAppliedValue(cost, rate);
            }
        }
        return cost;
    }

    //	レシピの経験値更新
    public void UpdateRecipeExp(int recipe_id, int now_exp, int next_exp)
    {
        // Stores the experience values from the server; an unknown recipe id returns without a
        // change or a log.
        if(null == m_dictRecipe){
            DebugUtil.LogError("RestaurantWork.UpdateRecipeExp: recipe dictionary -> null");
            return;
        }
        if(!m_dictRecipe.ContainsKey(recipe_id)){
            return;
        }
        m_dictRecipe[recipe_id].now_exp = now_exp;
        m_dictRecipe[recipe_id].next_exp = next_exp;
    }

    //　レシピのレベル更新
    public bool UpdateRecipeLevel(int recipe_id, int recipe_level)
    {
        if(null == m_dictRecipe){
            DebugUtil.LogError("RestaurantWork.UpdateRecipeLevel:recipe dictionary -> null");
            return false;
        }
        if(!m_dictRecipe.ContainsKey(recipe_id)){
            return false;
        }
        // Only raises the level; an equal or lower level leaves the recipe and the level-up list
        // unchanged.
        if (m_dictRecipe[recipe_id].level < recipe_level)
        {
            m_dictRecipe[recipe_id].level = recipe_level;

            // レベルアップリストに追加
            int maxCounts = m_localSaveData.m_recipe_level_up.Length;
            int num = -1;
            for (int i = 0; i < maxCounts; i++)
            {
                int checkId = m_localSaveData.m_recipe_level_up[i];
                if (checkId == recipe_id)
                {
                    num = i;
                    break;
                }

                if (checkId == 0 && num == -1)
                {
                    num = i;
                }
            }

            // When every slot holds another id, the level still rises but the recipe is not
            // recorded.
            if (num != -1)
            {
                m_localSaveData.m_recipe_level_up[num] = recipe_id;
            }
        }
        // Returns true whenever the recipe exists, whether or not its level was raised.
        return true;
    }

    /// <summary>
    /// Master recipe rows by recipe id, set by SetRecipeList; a null value makes LoadData request
    /// the list.
    /// </summary>
    private Dictionary<int, RecipeInfo> m_dictRecipe = null; // レシピ
    /// <summary>
    /// Master furniture rows by id, set by SetFurnitureList; a null value makes LoadData request
    /// the list.
    /// </summary>
    private Dictionary<int, FurnitureInfo> m_dictFurniture = null; // 家具
    /// <summary>
    /// The player's held furniture by id, set by SetFurnitureData and changed by AddFurniture.
    /// </summary>
    private Dictionary<int, FurnitureData> m_dictFurnitureData = null; // セーブデータ
    /// <summary>
    /// Level rows per level_type, indexed by level after the sort in SetRecipeList.
    /// </summary>
    private Dictionary<uint, RecipeLevelInfo[]> m_recipeLevelInfo = null;
    private RecipeRarelityInfo[] recipeRarityInfo = null;

    #region system info
    private Dictionary<int, Dictionary<int, int>> m_rarityTable = null;// システム情報 レア度情報 [レア度係数タイプ][ID]係数
    private Dictionary<int, List<uint[]>> m_idolEntryTable = null;// アイドルの入店合図 [キャラクターのＩＤ][ランダム（確率,枝番,テキストＩＤ,word_idolid）]
    /// <summary>
    /// These four values come from keys 1 to 4 of SYSTEM_INFO_TENSION. SetSystemInfo does not reset
    /// them, so a reply without a key keeps the earlier value, 0 on a new instance.
    /// </summary>
    private uint m_idolTensionDecayTime = 0;// アイドルの親密度上昇間隔
    private uint m_idolTensionDecayVal = 0;// アイドルの親密度上昇量
    private uint m_idolTensionAddMul = 0;// アイドルの親密度を増減させる間隔
    private uint m_idolTensionAddMod = 0;// アイドルの親密度を増減させる間隔
	private Dictionary<int,uint[]> m_rarityExchangeTable = null;// [レア度][交換レート(枚),交換コスト(コイン)]
    #endregion

    /// <summary>
    /// Seconds counted toward the next decay step; DecayIdolTension adds frame time to it and
    /// ResetIdolTensionIntervalTimer sets it back to 0.
    /// </summary>
    private float m_idolTensionDecayIntervalTimer = 0.0f;
    /// <summary>
    /// アイドルの親密度減衰開始
    /// </summary>
    public void ResetIdolTensionIntervalTimer()
    {
        m_idolTensionDecayIntervalTimer = 0.0f;
    }
    /// <summary>
    /// アイドルの親密度マイナス
    /// </summary>
    public void DecayIdolTension()
    {
        // Adds frame time and decays once the interval is passed, carrying the rest over. With an
        // interval of 60, after 60.5 seconds one decay happens and 0.5 remains. Even after a long
        // frame it decays at most once per call.
        m_idolTensionDecayIntervalTimer += Time.deltaTime;
        if (m_idolTensionDecayIntervalTimer > (float)m_idolTensionDecayTime)
        {
            m_idolTensionDecayIntervalTimer -= (float)m_idolTensionDecayTime;
            UserData.DecayIdolTension(m_idolTensionDecayVal);
        }
    }

    public void AddIdolTension(int idolId, int point)
    {
        // Scales the points by mul/mod in unsigned integer math, e.g. 10 points with mul 3 and mod
        // 2 add 15. With a divisor of 0, which includes system info not loaded yet, nothing is
        // added.
        if (m_idolTensionAddMod > 0)
        {
            DebugUtil.Log("point:" + point + ", mul:" + m_idolTensionAddMul + ", mod:" + m_idolTensionAddMod);
            uint add = (uint)((uint)point * m_idolTensionAddMul) / m_idolTensionAddMod;
            UserData.AddIdolTension(idolId, add);
        }
    }

    /// <summary>
    /// Copies the held furniture into a new array in dictionary order; null when the data is not
    /// loaded.
    /// </summary>
    public FurnitureData[] GetFurnitureDataList()
    {
        if (m_dictFurnitureData == null)
        {
            return null;
        }
        List<FurnitureData> list = new List<FurnitureData>(m_dictFurnitureData.Count);
        foreach (var kv in m_dictFurnitureData)
        {
            list.Add(kv.Value);
        }
        return list.ToArray();
    }

    public FurnitureInfo[] GetFurnitureInfoList()
    {
        if (m_dictFurniture == null)
        {
            return null;
        }
        List<FurnitureInfo> list = new List<FurnitureInfo>(m_dictFurniture.Count);
        foreach (var kv in m_dictFurniture)
        {
            list.Add(kv.Value);
        }
        return list.ToArray();
    }

    /// <summary>
    /// 家具の基本データ
    /// </summary>
    /// <param name="list"></param>
    public void SetFurnitureList(IxtaVel.FurnitureInfoList list)
    {
        // Replaces the whole dictionary; when an id repeats, the last entry wins, unlike
        // SetRecipeList.
        m_dictFurniture = new Dictionary<int, FurnitureInfo>(list.nums);
        for (int i = 0; i < list.nums; i++)
        {
            if (m_dictFurniture.ContainsKey(list.infos[i].id))
            {
                m_dictFurniture[list.infos[i].id] = list.infos[i];
            }
            else
            {
                m_dictFurniture.Add(list.infos[i].id, list.infos[i]);
            }
        }
    }

    /// <summary>
    /// Installs an empty table. IsSetFurnitureList still reports false, but LoadData sees a
    /// non-null table and does not request the furniture list.
    /// </summary>
    public void SetTestFurnitureList()
    {
        m_dictFurniture = new Dictionary<int, FurnitureInfo>();
    }

    /// <summary>
    /// 家具のデータを保持しているかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsSetFurnitureList()
    {
        // Needs at least one entry, which is stricter than the null test LoadData uses.
        if ((m_dictFurniture != null) && (m_dictFurniture.Count > 0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 家具のデータを取得する
    /// </summary>
    /// <param name="furniture_id"></param>
    /// <returns></returns>
    public FurnitureInfo GetFurnitureInfo(int furniture_id)
    {
        // A missing table or id gives a new default FurnitureInfo, so changes made to it are not
        // kept.
        if (null == m_dictFurniture)
        {
            DebugUtil.LogError("furniture dictionary -> null");
            return new FurnitureInfo();
        }

        if (!m_dictFurniture.ContainsKey(furniture_id))
        {
            return new FurnitureInfo();
        }
        return m_dictFurniture[furniture_id];
    }

    public FurnitureData GetFurnitureData(int furniture_id)
    {
        if (null == m_dictFurnitureData)
        {
            DebugUtil.LogError("furniture data dictionary -> null");
            return new FurnitureData();
        }
        if (!m_dictFurnitureData.ContainsKey(furniture_id))
        {
            return new FurnitureData();
        }
        return m_dictFurnitureData[furniture_id];
    }

    /// <summary>
    /// 家具のデータ（持ち物）
    /// </summary>
    /// <param name="list"></param>
    public void SetFurnitureData(IxtaVel.PossessionFurnitureList list)
    {
        // Replaces the held furniture. A nonzero buy_flag marks an item as available, and a
        // repeated item id is logged and overwritten by the later entry.
        m_dictFurnitureData = new Dictionary<int, FurnitureData>((int)list.total_num);
        for (int i = 0; i < list.total_num; i++)
        {
            FurnitureData data = new FurnitureData();
            data.available = list.list[i].buy_flag == 0 ? false : true;
            data.num = list.list[i].stack;
            if (m_dictFurnitureData.ContainsKey((int)list.list[i].item_id))
            {
                DebugUtil.LogError("Already contains FurnitureId: " + list.list[i].item_id);
                m_dictFurnitureData[(int)list.list[i].item_id] = data;
            }
            else
            {
                m_dictFurnitureData.Add((int)list.list[i].item_id, data);
            }

            // Copies the acquisition time onto the master row, so m_dictFurniture must be loaded
            // first; it is read without a null check.
            if (m_dictFurniture.ContainsKey((int)list.list[i].item_id))
            {
                m_dictFurniture[(int)list.list[i].item_id].get_time = list.list[i].m_uGetTime;
            }
            DebugUtil.Log("id:" + list.list[i].item_id + " num:" + list.list[i].stack + " sale:" + list.list[i].buy_flag);
        }
    }

    /// <summary>
    /// 家具追加（クエスト報酬用）
    /// </summary>
    /// <param name="furniture_id"></param>
    public void AddFurniture(int furniture_id, uint num = 1)
    {
        // Does nothing until SetFurnitureData has built the table; an existing entry gains num,
        // and a new one is created.
        if (null == m_dictFurnitureData)
        {
            return;
        }
        if (m_dictFurnitureData.ContainsKey(furniture_id))
        {
            FurnitureData data = GetFurnitureData(furniture_id);
            data.num += num;
            // 形式上
            m_dictFurnitureData[furniture_id] = data;
        }
        else
        {
            // Furniture that is new to the table starts as not available, whatever reward the call
            // made.
            FurnitureData data = new FurnitureData();
            data.available = false;
            data.num = num;
            m_dictFurnitureData.Add(furniture_id, data);

        }
    }

	/// <summary>
	/// システム情報
	/// </summary>
	/// <param name="res"></param>
	public void SetSystemInfo(IxtaVel.ResCommunicateData res)
	{
		// All three tables are replaced before parsing, so even a reply without a table leaves the
		// getters with empty tables that return 0 or null.
		m_rarityTable = new Dictionary<int, Dictionary<int, int>>();
        m_idolEntryTable = new Dictionary<int, List<uint[]>>();
		m_rarityExchangeTable = new Dictionary<int,uint[]>();

		if(null == res.tbl){
			return;
		}

		System.Object retObj = null;
		if(res.tbl.TryGetValue((uint)IxtaVel.Parse.JALRATRAParse.TYPE_NAME.SYSTEM_INFO_RARE,out retObj)) {
			// レア度情報
			var dic = retObj as System.Collections.Generic.Dictionary<System.Object,System.Object>;
			if(dic!=null) {
				// レア度情報は設定が必要
				foreach(KeyValuePair<System.Object,System.Object> pairRare in dic)
				{
					// Rarity values are stored as [type][id]; a repeated pair overwrites the
					// earlier value.
					int type = ObjectUtil.ToInt(pairRare.Key);
					if(!m_rarityTable.ContainsKey(type)) {
						m_rarityTable[type] = new Dictionary<int, int>();
					}
					 
					// アイテムに対するレア度情報
					var dicData = pairRare.Value as System.Collections.Generic.Dictionary<System.Object,System.Object>;
					foreach(KeyValuePair<System.Object,System.Object> pairData in dicData) {
						int id   = ObjectUtil.ToInt(pairData.Key);
						int rare = ObjectUtil.ToInt(pairData.Value);
						m_rarityTable[type][id] = rare;
					}
				}
			}
			else {
				DebugUtil.LogWarning("RestaurantWork.SetSystemInfo SYSTEM_INFO_RARE: data is null.");
			}
		}
		else
		{
			DebugUtil.LogWarning("RestaurantWork.SetSystemInfo: SYSTEM_INFO_RARE not found in response data.");
		}

		if(res.tbl.TryGetValue((uint)IxtaVel.Parse.JALRATRAParse.TYPE_NAME.SYSTEM_INFO_TENSION,out retObj) ) {
			// アイドルの親密度情報
			var dicTension = retObj as System.Collections.Generic.Dictionary<System.Object,System.Object>;
			if(dicTension!=null) 
			{
				foreach(KeyValuePair<System.Object,System.Object> pairTen in dicTension)
				{
					uint id = ObjectUtil.ToUInt(pairTen.Key);
					uint val = ObjectUtil.ToUInt(pairTen.Value);
					// Keys 1 to 4 set decay time, decay amount, add multiplier and add divisor;
					// any other key is ignored.
					switch(id) {
					case 1: m_idolTensionDecayTime = val; break;
					case 2: m_idolTensionDecayVal = val; break;
					case 3: m_idolTensionAddMul = val; break;
					case 4: m_idolTensionAddMod = val; break;
					}
				}
			}
			else
			{
				DebugUtil.LogWarning("RestaurantWork.SetSystemInfo SYSTEM_INFO_TENSION: data is null.");
			}
		}
		else
		{
			DebugUtil.LogWarning("RestaurantWork.SetSystemInfo: SYSTEM_INFO_TENSION not found in response data.");
		}

		if(res.tbl.TryGetValue((uint)IxtaVel.Parse.JALRATRAParse.TYPE_NAME.SYSTEM_INFO_RATE,out retObj) ) {
			// レア度交換情報
			var dicRate = retObj as System.Collections.Generic.Dictionary<System.Object,System.Object>;
			if(dicRate!=null) 
			{
				// パラメータ
				foreach(KeyValuePair<System.Object,System.Object> pairRate in dicRate)
				{
					// Each rarity maps to a pair [rate, cost] taken from the first two elements of
					// its array, which GetExchangeRate and GetExchangeCost read.
					object[] valArr = pairRate.Value as object[];

					int   type = ObjectUtil.ToInt(pairRate.Key);
					m_rarityExchangeTable[type] = new uint[2];
					m_rarityExchangeTable[type][0] = ObjectUtil.ToUInt(valArr[0]);
					m_rarityExchangeTable[type][1] = ObjectUtil.ToUInt(valArr[1]);
				}
			}
			else
			{
				DebugUtil.LogWarning("RestaurantWork.SetSystemInfo SYSTEM_INFO_RATE: data is null.");
			}
		}
		else
		{
			DebugUtil.LogWarning("RestaurantWork.SetSystemInfo: SYSTEM_INFO_RATE not found in response data.");
		}

		if(res.tbl.TryGetValue((uint)IxtaVel.Parse.JALRATRAParse.TYPE_NAME.SYSTEM_INFO_ENTER_TEXT,out retObj)) {
			// アイドル入店合図
			var dicEntry = retObj as System.Collections.Generic.Dictionary<System.Object,System.Object>;
			if(dicEntry!=null) {
                foreach (KeyValuePair<System.Object, System.Object> pairIdol in dicEntry)
                {
                    var idol = ObjectUtil.ToInt(pairIdol.Key);
                    // Each idol's entry list is rebuilt from scratch, and each row keeps exactly
                    // four values taken from the first four elements.
                    m_idolEntryTable[idol] = new List<uint[]>();// アイドル分のリストを初期化

                    var val = pairIdol.Value as object[];// アイドルに対応するリストを分解
                    foreach (System.Object data in val)
                    {// アイドルのリスト内容
                        var retArr = data as object[];
                        var entry = new uint[4];
                        entry[0] = ObjectUtil.ToUInt(retArr[0]);

                        entry[1] = ObjectUtil.ToUInt(retArr[1]);

                        entry[2] = ObjectUtil.ToUInt(retArr[2]);

                        entry[3] = ObjectUtil.ToUInt(retArr[3]);

                        m_idolEntryTable[idol].Add(entry);
                    }
                }
			}
			else
			{
				DebugUtil.LogWarning("RestaurantWork.SetSystemInfo SYSTEM_INFO_ENTER_TEXT: data is null.");
			}
		}
		else
		{
			DebugUtil.LogWarning("RestaurantWork.SetSystemInfo: SYSTEM_INFO_ENTER_TEXT not found in response data.");
		}
	}

	/// <summary>
	/// レア度情報を取得する
	/// </summary>
	/// <param name="type"></param>
	/// <param name="id"></param>
	/// <returns></returns>
	public int GetRarity(int type, int id)
	{
		// Gives 0 when the table, the type or the id is missing; only a missing table is logged as
		// an error.
		if(null == m_rarityTable){
			DebugUtil.LogError("RestaurantWork.GetRarity: rarity table not set.");
			return 0;
		}
		if(!m_rarityTable.ContainsKey(type)){
			DebugUtil.LogWarning("RestaurantWork.GetRarity: not found type -> " + type);
			return 0;
		}
		if(!m_rarityTable[type].ContainsKey(id ) ) {
			DebugUtil.LogWarning("RestaurantWork.GetRarity: not found id -> " + id);
			return 0;
		}
		return m_rarityTable[type][id];
	}

    /// <summary>
    /// 入店情報を取得する
    /// </summary>
    /// <param name="cid"></param>
    /// <returns></returns>
    public List<uint[]> GetIdolEnterInfo(int cid) {
        // Returns the stored list itself, so changes made by the caller alter the table; a missing
        // table or idol gives null.
        if(null == m_idolEntryTable){
            DebugUtil.LogError("RestaurantWork.GetIdolEnterInfo: enter table not set.");
            return null;
        }
        if(!m_idolEntryTable.ContainsKey(cid)){
            DebugUtil.LogWarning("RestaurantWork.GetIdolEnterInfo: not found cid -> " + cid);
            return null;
        }

        return m_idolEntryTable[cid];
    }

    /// <summary>
    /// レア度の交換情報
    /// </summary>
    /// <param name="rare"></param>
    public uint GetExchangeRate(int rare)
    {
        // The rate is element 0 of the pair stored for the rarity, and GetExchangeCost returns
        // element 1; both give 0 when the rarity is not found.
        if(null == m_rarityExchangeTable){
            DebugUtil.LogError("RestaurantWork.GetExchangeRate: rarity table not set.");
            return 0;
        }
        if(!m_rarityExchangeTable.ContainsKey(rare)){
            DebugUtil.LogWarning("RestaurantWork.GetExchangeRate: not found rare -> " + rare);
            return 0;
        }

        return m_rarityExchangeTable[rare][0];
    }

    public uint GetExchangeCost(int rare)
    {
        if(null == m_rarityExchangeTable){
            DebugUtil.LogError("RestaurantWork.GetExchangeCost: rarity table not set.");
            return 0;
        }
        if(!m_rarityExchangeTable.ContainsKey(rare)){
            DebugUtil.LogWarning("RestaurantWork.GetExchangeCost: not found rare -> " + rare);
            return 0;
        }

        return m_rarityExchangeTable[rare][1];
    }
    
    /// <summary>
    /// 調理器具を持っているか
    /// </summary>
    /// <param name="cookware"></param>
    /// <returns></returns>
    public bool CheckHaveCookware(RECIPE_COOKWARE cookware)
    {
        if (m_dictFurnitureData == null || m_dictFurniture == null)
        {
            return false;
        }
        // The cookware value selects one bit, e.g. cookware 3 gives bit value 4.
        int bit = 1 << (((int)cookware) - 1);
        foreach (var data in m_dictFurnitureData)
        {
            // 家具を持っていない
            if (data.Value.num <= 0)
            {
                continue;
            }
            FurnitureInfo fi;
            if (!m_dictFurniture.TryGetValue(data.Key, out fi))
            {
                continue;
            }
            // Only held counter furniture whose category_param has the cookware's bit set counts;
            // one match is enough.
            if (fi.category != FURNITURE_CATEGORY.CATEGORY_COUNTER)
            {
                continue;
            }
            if ((fi.category_param & bit) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 家具データをIsometricMapぬい渡す
    /// </summary>
    /// <param name="map"></param>
    public void SetFurnitureInfoToMap(IsometricMap map)
    {
        // Passes every furniture row to the map; m_dictFurniture must be loaded.
        foreach (var data in m_dictFurniture)
        {
            FurnitureInfo info = data.Value;
            map.AddFurnitureInfo(info);
        }      
    }
 
    /// <summary>
    /// npc確率パラメータ
    /// </summary>
    /// <param name="param"></param>
    public void SetNPCParams(IxtaVel.NPCParams param)
    {
        // Same update as NpcParamCbFunc, but it neither initializes save data nor counts a load
        // slot.
        m_NPCParams = param;
        FoodRater.InitializeStaticParameters(param);
    }

    /// <summary>
    /// NPC計算パラメータ
    /// </summary>
    public int getNPCParamData(IxtaVel.NPC_PARAM_KIND kind, out int bias)
    {
        if (m_NPCParams == null)
        {
            bias = 0;
            return 0;
        }
        // The parameter table is indexed as [kind, sub], where sub selects the data value or its
        // bias; without parameters both come back as 0.
        int num = m_NPCParams.data[(int)kind, (int)IxtaVel.NPC_PARAM_KIND_SUB.NPKS_DATA];
        bias = m_NPCParams.data[(int)kind, (int)IxtaVel.NPC_PARAM_KIND_SUB.NPKS_BIAS];
        return num;
    }

    public int getNPCParamData(IxtaVel.NPC_PARAM_KIND kind)
    {
        if (m_NPCParams == null)
        {
            return 0;
        }
        int num = m_NPCParams.data[(int)kind, (int)IxtaVel.NPC_PARAM_KIND_SUB.NPKS_DATA];
        return num;
    }

    /// <summary>
    /// NPC計算パラメータ 確率
    /// </summary>
    public int getNPCParamRate(IxtaVel.NPC_PARAM_RATE_KIND kind)
    {
        if (m_NPCParams == null)
        {
            return 0;
        }
        // The per-kind arrays are read without bounds checks; every getter returns 0 when no
        // parameters are loaded.
        int num = m_NPCParams.rate[(int)kind];
        return num;
    }

    /// <summary>
    /// NPC計算パラメータ コスト
    /// </summary>
    public int getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND kind)
    {
        if (m_NPCParams == null)
        {
            return 0;
        }
        int num = m_NPCParams.cost[(int)kind];
        return num;
    }

    /// <summary>
    /// NPC計算パラメータ 単純値
    /// </summary>
    public int getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND kind)
    {
        if (m_NPCParams == null)
        {
            return 0;
        }
        int num = m_NPCParams.param[(int)kind];
        return num;
    }

    /// <summary>
    /// フレンドの友達の情報
    /// </summary>
    /// <param name="list"></param>
    public void SetFriendOfFriend(IxtaVel.FriendOfFriendList list)
    {
        // No entries give an empty array rather than null, which ClearOtherShopData uses to mean
        // no data.
        if (list.total_num == 0)
        {
            FriendOfFriendList = new Community.PlayerInfo[0];
            return;
        }
        var info_list = new List<Community.PlayerInfo>();

        var friend_list = CommunityWork.FriendList;
        var black_list = CommunityWork.BlackList;

        var friend_count = 0;
        if (friend_list != null)
        {
            friend_count = friend_list.Length;
        }
        var black_count = 0;
        if (black_list != null)
        {
            black_count = black_list.Length;
        }

        for (int i = 0; i < list.total_num; i++)
        {
            IxtaVel.FriendOfFriendData         data = list.list[i];
            Community.PlayerInfo        info = new Community.PlayerInfo();
            info.id = data.uid;
            info.name = data.user_name;
            // Friend and block flags are found by linear search of CommunityWork's lists; a null
            // list counts as empty.
            for (int f = 0; f < friend_count; f++)
            {
                if (friend_list[f].id == data.uid)
                {
                    info.friend = true;
                    break;
                }
            }
            for (int b = 0; b < black_count; b++)
            {
                if (black_list[b].id == data.uid)
                {
                    info.black = true;
                    break;
                }
            }
            info.hair_id = data.hair_id;
            info.head_id = data.head_id;
            info.body_id = data.body_id;
            info_list.Add(info);
        }

        FriendOfFriendList = info_list.ToArray();
    }

    public void SetOtherPlayerInfo(IxtaVel.OthersUserData data)
    {
        // Builds a new PlayerInfo each call and sets its friend and block flags the same way as
        // SetFriendOfFriend.
        OtherPlayerInfo = new Community.PlayerInfo();
        OtherPlayerInfo.id = data.uid;
        OtherPlayerInfo.name = data.user_name;

        var friend_list = CommunityWork.FriendList;
        var black_list = CommunityWork.BlackList;

        var friend_count = 0;
        if (friend_list != null)
        {
            friend_count = friend_list.Length;
        }
        var black_count = 0;
        if (black_list != null)
        {
            black_count = black_list.Length;
        }

        for (int f = 0; f < friend_count; f++)
        {
            if (CommunityWork.FriendList[f].id == data.uid)
            {
                OtherPlayerInfo.friend = true;
                break;
            }
        }
        for (int b = 0; b < black_count; b++)
        {
            if (CommunityWork.BlackList[b].id == data.uid)
            {
                OtherPlayerInfo.black = true;
                break;
            }
        }
        OtherPlayerInfo.hair_id = data.hair_id;
        OtherPlayerInfo.head_id = data.head_id;
        OtherPlayerInfo.body_id = data.body_id;
    }

    public void ClearOtherShopData()
    {
        // Clears what was set for a visited shop; afterwards the properties read null until
        // another shop is loaded.
        FriendOfFriendList = null;
        OthersUserData = null;
        OtherPlayerInfo = null;
    }

    #region IDOL_EVENT

    private Dictionary<int, IdolEventInfo> m_dictIdolEventInfo;

    /// <summary>
    /// Stores by cid and overwrites any earlier event for that idol; the dictionary is created on
    /// first use.
    /// </summary>
    public void SetIdolEventInfo(IdolEventInfo info)
    {
        if (null == m_dictIdolEventInfo)
        {
            m_dictIdolEventInfo = new Dictionary<int, IdolEventInfo>();
        }
        m_dictIdolEventInfo[info.cid] = info;
    }

    /// <summary>
    /// A missing entry gives a new default IdolEventInfo, never null.
    /// </summary>
    public IdolEventInfo GetIdolEventInfo(int idol_id)
    {
        if (null == m_dictIdolEventInfo)
        {
            return new IdolEventInfo();
        }
        if (!m_dictIdolEventInfo.ContainsKey(idol_id))
        {
            return new IdolEventInfo();
        }
        return m_dictIdolEventInfo[idol_id];
    }

    public void DeleteIdolEventInfo(int idol_id)
    {
        if (m_dictIdolEventInfo == null)
        {
            return;
        }
        // Replaces the entry with a default instance instead of removing it, so the key stays and
        // GetIdolEventInfo returns a default object.
        if (m_dictIdolEventInfo.ContainsKey(idol_id))
        {
            m_dictIdolEventInfo[idol_id] = new IdolEventInfo();
        }
    }
    #endregion

    public void SetRecommendItem(IxtaVel.RecommendItemList list)
    {
        // An empty list leaves the previous arrays in place, which stay null if they were never
        // set. Item types other than furniture and recipe are ignored.
        if (list.nums > 0)
        {
            var foodList = new List<int>();
            var furnitureList = new List<int>();

            foreach (IxtaVel.RecommendItem item in list.infos)
            {
                switch (item.item_type)
                {
                case (int)IxtaVel.RECOMMEND_RECOMMEND_ITEM_TYPE.FORNITURE: // 家具
                    DebugUtil.Log("RecommendFurniture " + item.item_id);
                    furnitureList.Add(item.item_id);
                    break;
                case (int)IxtaVel.RECOMMEND_RECOMMEND_ITEM_TYPE.RECIPE: // レシピ
                    DebugUtil.Log("RecommendRecipe " + item.item_id);
                    foodList.Add(item.item_id);
                    break;
                }
            }

            PopularRecipes = foodList.ToArray();
            PopularFurnitures = furnitureList.ToArray();
        }
    }

    /// <summary>
    /// BGMリストのセット
    /// </summary>
    /// <param name="list"></param>
    public void SetBGMList(IxtaVel.ResGetBGMList list)
    {
        // The array is sized from nums, so an empty list still leaves BGMInfos as an empty array
        // rather than null.
        BGMInfos = new Restaurant.BGMInfo[list.nums];

        if (list.nums == 0)
        {
            return;
        }

        // idで昇順に
        for (int i = 0; i < list.infos.Length; ++i)
        {
            Restaurant.BGMInfo info = new Restaurant.BGMInfo();
            info.id = list.infos[i].id;
            info.label = list.infos[i].label;
            info.group_id = list.infos[i].group_id;
            info.idol_id = list.infos[i].idol_id;

            BGMInfos[i] = info;
        }
        
        // The sort lets GetBGMName and StartBGM binary-search by id. BinarySearch with an int key
        // goes through BGMInfo's own comparison, so that comparison has to accept both BGMInfo and
        // int.
        Array.Sort(BGMInfos);
        // Clears BGMListUpdateFlag whenever a list is set.
        BGMListUpdateFlag = false;
    }

    /// <summary>
    /// BGM独自IDから名前を返します
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetBGMName(int id)
    {
        if (BGMInfos != null)
        {
            // An id that is not in the list, or a list that was never loaded, gives an empty
            // string.
            int index = Array.BinarySearch(BGMInfos, id);
            if (index >= 0)
            {
                return TextResource.GetBgmName(BGMInfos[index].id);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 取得したお知らせをセットします
    /// </summary>
    /// <param name="list"></param>
    public void SetTelopList(IxtaVel.ResGetTelopList list)
    {
        TelopList = list;
    }

    /// <summary>
    /// アクションデータコントロールデータ（排他）
    /// </summary>
    public object LockActionCtrlData
    {
        // Creates the lock object on first use; every access to the action data below locks on it.
        get
        {
            if (m_lockActionCtrlData == null)
            {
                m_lockActionCtrlData = new object();
            }
            return m_lockActionCtrlData;
        }
    }

    /// <summary>
    /// アクションデータコントロールデータ
    /// </summary>
    public ActionCtrlData ActionCtrlData
    {
        get
        {
            lock (LockActionCtrlData)
            {
                // The data is built on the first read, from system data, under the lock.
                if (m_actionCtrlData == null)
                {
                    InitActionCtrlData();
                }
            }
            return m_actionCtrlData;
        }
    }

    /// <summary>
    /// アクションデータコントロールデータ初期化
    /// </summary>
    public void InitActionCtrlData()
    {
        // Replaces the action data. The action list from system data is used when present;
        // otherwise an empty ActionCtrlData is created.
        if (GameWork.SystemData.action_data != null)
        {
            m_actionCtrlData = new ActionCtrlData(GameWork.SystemData.action_data);
        }
        else
        {
            m_actionCtrlData = new ActionCtrlData();
        }
    }

    /// <summary>
    /// アクションデータコントロールデータ更新
    /// </summary>
    public void UpdateActionCtrlData(ActionCtrlData action_data)
    {
        // Rebuilds from system data, then appends the given lists, so entries appended by an
        // earlier update are dropped.
        lock (LockActionCtrlData)
        {
            InitActionCtrlData();
            if (action_data != null)
            {
                m_actionCtrlData.dataList.AddRange(action_data.dataList);
                m_actionCtrlData.infoList.AddRange(action_data.infoList);
            }
        }
    }

    /// <summary>
    /// Orders actions for ChooseActionInfo by the weight remembered for the idol, falling back to
    /// the action's own weight when none is stored.
    /// </summary>
    private class ActionInfoPriorityComparer : IComparer<ActionInfo>
    {
        private Dictionary<int, uint> weights;

        public ActionInfoPriorityComparer(Dictionary<int, uint> weights)
        {
            this.weights = weights;
        }

        public int Compare(ActionInfo x, ActionInfo y)
        {
            uint xweight;
            if (weights == null || !weights.TryGetValue(x.id, out xweight))
            {
                xweight = x.weight;
            }

            uint yweight;
            if (weights == null || !weights.TryGetValue(y.id, out yweight))
            {
                yweight = y.weight;
            }

            // 重みが0のものは最低順位。
            if (xweight == 0 && yweight > 0)
            {
                return 1;
            }
            else if (xweight > 0 && yweight == 0)
            {
                return -1;
            }

            // Among actions that both have weight, or both lack it, a lower priority value comes
            // first, e.g. priority 1 sorts before priority 3 and a zero-weight action sorts after
            // both.
            if (x.priority > y.priority)
            {
                return 1;
            }
            else if (x.priority < y.priority)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Sorts by descending id. GetActionInfo and OnUseActionInfo use the same comparer to sort and
    /// to search, so the order stays consistent.
    /// </summary>
    private class ActionInfoIdComparer : IComparer<ActionInfo>
    {
        public ActionInfoIdComparer()
        {
        }

        public int Compare(ActionInfo x, ActionInfo y)
        {
            if (x.id > y.id)
            {
                return -1;
            }
            else if (x.id < y.id)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// アクションを選択する
    /// </summary>
    /// <param name="actInfos"></param>
    /// <returns>選択されたアクションのID。アクションが選択できなかった場合は0が返される。</returns>
    public int ChooseActionInfo(int idolId, List<ActionInfo> actInfos)
    {
        // 重みの記憶領域を確保する。
        if (m_actInfoWeights == null)
        {
            // The per-idol weight tables are created on first use and kept across calls.
            m_actInfoWeights = new Dictionary<int, Dictionary<int, uint>>();
        }

        if (!m_actInfoWeights.ContainsKey(idolId))
        {
            m_actInfoWeights[idolId] = new Dictionary<int, uint>();
        }

        // The sort uses weights stored by earlier calls, before this call's refresh below, so an
        // action that was just used sorts last.
        actInfos.Sort(new ActionInfoPriorityComparer(m_actInfoWeights[idolId]));

        // The list must have at least one entry, since the first one is read; its priority decides
        // which actions can be chosen.
        int priority = actInfos[0].priority;
        List<ActionInfo> choosableActInfos = new List<ActionInfo>();
        List<int> choosableWeights = new List<int>();
        
        foreach (ActionInfo act in actInfos)
        {
            // 重みを初期化する。
            if (!m_actInfoWeights[idolId].ContainsKey(act.id) ||
                ((act.ctrl_flg & (uint)ActionCtrlFlag.ALWAYS_REFRESH) != 0 ||
                 m_actInfoWeights[idolId][act.id] != 0))
            {
                // The stored weight is reset to the action's weight when it is unseen, flagged
                // ALWAYS_REFRESH, or still nonzero. A weight zeroed by OnUseActionInfo therefore
                // stays 0 unless the action is flagged ALWAYS_REFRESH.
                m_actInfoWeights[idolId][act.id] = act.weight;
            }

            uint weight = m_actInfoWeights[idolId][act.id];

            // Only actions with the top priority and a nonzero stored weight take part in the
            // draw.
            if (priority == act.priority && weight != 0)
            {
                choosableActInfos.Add(act);
                // The draw uses the action's own weight, not the stored one; the stored weight
                // only decides whether the action takes part.
                choosableWeights.Add((int)act.weight);
            }
        }

        if (choosableActInfos.Count > 0)
        {
            // Returns the drawn action's id, or 0 when nothing could be chosen or RandomWeights
            // returns a negative index.
            int result = RandomUtil.RandomWeights(choosableWeights.ToArray());

            if (result >= 0)
            {
                return choosableActInfos[result].id;
            }
        }
        return 0;
    }

    /// <summary>
    /// アクション情報を取得する
    /// </summary>
    /// <param name="actInfo"></param>
    public ActionInfo GetActionInfo(int actInfoId)
    {
        // Sorts the shared list by descending id on each call before searching; gives null when
        // the id is missing. m_actionCtrlData must already exist, since the lazy ActionCtrlData
        // property is not used here.
        lock (LockActionCtrlData)
        {
            ActionInfoIdComparer comp = new ActionInfoIdComparer();
            m_actionCtrlData.infoList.Sort(comp);

            ActionInfo info = new ActionInfo();
            info.id = actInfoId;
            int index = m_actionCtrlData.infoList.BinarySearch(info, comp);
            if (index >= 0)
            {
                return m_actionCtrlData.infoList[index];
            }
        }

        return null;
    }

    /// <summary>
    /// 選択したアクションを使用したことを知らせる。
    /// </summary>
    /// <param name="idolId"></param>
    /// <param name="actInfo"></param>
    public void OnUseActionInfo(int idolId, int actInfoId)
    {
        // Zeroes the idol's stored weight for this action so that ChooseActionInfo skips it next
        // time, unless the action is flagged ALWAYS_REFRESH. ChooseActionInfo must have run for
        // this idol first so that its weight table exists.
        lock (LockActionCtrlData)
        {
            ActionInfoIdComparer comp = new ActionInfoIdComparer();
            m_actionCtrlData.infoList.Sort(comp);

            ActionInfo key = new ActionInfo();
            key.id = actInfoId;
            int index = m_actionCtrlData.infoList.BinarySearch(key, comp);
            if (index >= 0 && m_actionCtrlData.infoList[index].id == actInfoId)
            {
                if ((m_actionCtrlData.infoList[index].ctrl_flg & (uint)ActionCtrlFlag.ALWAYS_REFRESH) == 0)
                {
                    var actInfo = m_actionCtrlData.infoList[index];
                    var id = actInfo.id;
                    m_actInfoWeights[idolId][id] = 0;
                }
            }
        }
    }

    // アクションデータを保持する。
    private object m_lockActionCtrlData = null;
    /// <summary>
    /// The action data is built lazily through the ActionCtrlData property and guarded by
    /// m_lockActionCtrlData.
    /// </summary>
    private ActionCtrlData m_actionCtrlData = null;

    // 各アイドルの各アクションの重みを記録する。
    private Dictionary<int, Dictionary<int, uint>> m_actInfoWeights = null;

    // シングルトンパターン
    static RestaurantWork s_Instance;
    /// <summary>
    /// Creates the instance on first access; the setter can replace it or set it to null.
    /// </summary>
    public static RestaurantWork Instance
    {
        get
        {
            if (s_Instance == null)
            {
                new RestaurantWork();
            }
            return s_Instance;
        }
        set
        {
            s_Instance = value;
        }
    }

	/// <summary>
	/// Backs BGMListUpdateFlag; SetBGMList sets it back to false.
	/// </summary>
	private bool m_bgmListUpdateFlag= false;// BGM切り替えたか？

    public class ShopUserData
    {
        public string shop_name;
        public string welcome_comment;
        public string farewell_comment;
    }
    public void StartBGM()
    {
        // The player's chosen BGM ids are queued in order; the SoundPlayer component is found once
        // and kept.
        int[] bgms = UserData.GetSelectBGM();
        int inPlaylistBGMNum = 0;

        if (m_sound == null)
        {
            m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
        }

        m_sound.ClearBgmQueue();

        if (BGMInfos != null)
        {
            // Reads at most 50 slots and stops at the first 0 or the first id that is not in
            // BGMInfos.
            for (int i = 0; i < 50; i++)
            {
                if (bgms == null || bgms[i] == 0)
                {
                    break;
                }

                int index = Array.BinarySearch(BGMInfos, bgms[i]);
                if (index >= 0)
                {
                    var bgm_label = BGMInfos[index].label;
                    var bgm_id = BGMInfos[index].id;
                    m_sound.AddBgmQueue(bgm_id, bgm_label);
                    inPlaylistBGMNum++;
                }
                else
                {
                    break;
                }
            }
        }

        // When nothing was queued, a fixed track with id 0 is queued so that playback always has a
        // track.
        if (inPlaylistBGMNum == 0)
        {
            m_sound.AddBgmQueue(0, "BGM_01");
        }

        m_sound.PlayBgmQueue(true);
    }

    RecipeElement[] m_recommendElements;
    SoundPlayer m_sound;

    /// <summary>
    /// The setter builds a new RecipeElement from each given entry; null clears the list.
    /// </summary>
    public RecipeElement[] RecommendElements
    {
        get { return m_recommendElements; }
        set
        {
            if (value == null)
            {
                m_recommendElements = null;
            }
            else
            {
                m_recommendElements = new RecipeElement[value.Length];
                for (int i = 0; i < m_recommendElements.Length; i++)
                {
                    m_recommendElements[i] = new RecipeElement(value[i]);
                }
            }
        }
    }

    /// <summary>
    /// レシピがおすすめ具材を含有するかどうか
    /// </summary>
    /// <param name="recipe_id"></param>
    /// <returns></returns>
    public bool ContainRecommendElement(int recipe_id)
    {
        // An unknown recipe id is checked as a default RecipeInfo.
        var recipeInfo = GetRecipeInfo(recipe_id);
        return recipeInfo.ContainRecommendElement(m_recommendElements);
    }

    /// <summary>
    /// 締め作業時にアイドルの親密度貯めを送信情報に移動する
    /// </summary>
    public void MoveIdolSatisfactionPointToSending()
    {
        // Moves the points collected as BEFORE_SEND into the SENDING slot for the closing-time
        // send.
        DebugUtil.Log("MoveIdolSatisfactionPointToSending");
        UserData.MoveIdolSatisfactionPointWorkToSendingFromBeforeSend();
    }

    public void ClearIdolSatisfactionPoint()
    {
        // Clears every point type from 0 up to MAX; ClearIdolSatisfactionPointForSending clears
        // only SENDING.
        for (int i = 0; i < (int)UserData.IDOL_SATISFACTION_POINT_TYPE.MAX; i++)
        {
            UserData.ClearIdolStatisfactionPointWork((UserData.IDOL_SATISFACTION_POINT_TYPE)i);
        }
    }

    public void ClearIdolSatisfactionPointForSending()
    {
        DebugUtil.Log("ClearIdolSatisfactionPointForSending");
        UserData.ClearIdolStatisfactionPointWork(UserData.IDOL_SATISFACTION_POINT_TYPE.SENDING);
    }

    /// <summary>
    /// アイドルの親密度貯め
    /// </summary>
    /// <param name="idolId"></param>
    /// <param name="point"></param>
    public void AddIdolSatisfactionPoint(int idolId, int point)
    {
        // Points are added to BEFORE_SEND and stay there until MoveIdolSatisfactionPointToSending
        // moves them.
        UserData.AddIdolSatisfactionPointWork(UserData.IDOL_SATISFACTION_POINT_TYPE.BEFORE_SEND, idolId, point);
    }

    /// <summary>
    /// アイドルの親密度ゲット
    /// </summary>
    /// <param name="idolId"></param>
    /// <returns></returns>
    public int GetIdolSatisfactionPoint(int idolId)
    {
        return UserData.GetIdolSatisfactionPointForDisplay(idolId);
    }

    /// <summary>
    /// メインメニューに新着情報があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInMainMenu()
    {
        // Combines album, profile, friends, messages and quests; the free gacha and TV checks are
        // not part of it.
        return HasNewInAlbum() || HasNewInMyProfile() || HasNewInFriends() || HasNewInMessages() ||
            HasNewInQuest();
    }

    /// <summary>
    /// アイドルのアルバムに新着情報があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInAlbum()
    {
        // Like the other telop-based checks below, it gives false while no telop list is loaded.
        if (TelopList == null)
        {
            return false;
        }
        return TelopList.new_event_num > 0;
    }

    /// <summary>
    /// クエストに新着情報があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInQuest()
    {
        return HasNewInNormalQuest() || HasNewInChallengeQuest();
    }

    /// <summary>
    /// 通常クエストに新着情報があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInNormalQuest()
    {
        // Counts quests whose new_flag is set; any match makes the result true.
        System.Predicate<QuestData> pred = (dat) =>
        {
            return dat.new_flag;
        };

        IEnumerable<QuestData> questList = QuestWork.GetQuestList(pred);
        return questList.Count() > 0;
    }

    /// <summary>
    /// チャレンジクエストに新着情報があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInChallengeQuest()
    {
        Stage.Manager mgr = Stage.Manager.Instance;
        System.Predicate<Stage.StageQuestInfo> pred = (info) =>
        {
            // 0: 未クリア / 1: クリア済み
            return info.order_cnt == 0;
        };
        // Any challenge quest with order_cnt 0 counts as new.
        IEnumerable<Stage.StageQuestInfo> questList = mgr.GetQuestList(pred);
        return questList.Count() > 0;
    }

    /// <summary>
    /// 自分のプロフィールに新着情報があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInMyProfile()
    {
        return HasNewInAchievements();
    }

    /// <summary>
    /// アチーヴメントに新着があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInAchievements()
    {
        if (TelopList == null)
        {
            return false;
        }
        return TelopList.new_record_num > 0;
    }

    /// <summary>
    /// フレンド申請に新着があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInFriends()
    {
        if (TelopList == null)
        {
            return false;
        }
        return TelopList.new_friend_num > 0;
    }

    /// <summary>
    /// メッセージに新着情報があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInMessages()
    {
        return HasNewInGifts() || HasNewInNotifications();
    }

    /// <summary>
    /// お知らせに新着があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInNotifications()
    {
        if (TelopList == null)
        {
            return false;
        }
        return TelopList.new_message_num > 0;
    }

    /// <summary>
    /// プレゼントに新着があるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInGifts()
    {
        if (TelopList == null)
        {
            return false;
        }
        return TelopList.new_item_num > 0;
    }

    /// <summary>
    /// 無料ガチャがあるかどうか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInGacha()
    {
        if (TelopList == null)
        {
            return false;
        }
        return TelopList.free_gacha_remain > 0;
    }

    /// <summary>
    /// アイドルの休憩時間(TV)に新着があるか
    /// </summary>
    /// <returns></returns>
    public bool HasNewInTV()
    {
        if(TelopList == null)
        {
            return false;
        }

        return TelopList.new_idoltv > 0;
    }

    public void SetNewFriendEntryNum(int num)
    {
        // Like the counter setters below, it does nothing until a telop list has been loaded.
        if (TelopList == null)
        {
            return;
        }
        TelopList.new_friend_num = num;
    }

    public void SetNewEventNum(int num)
    {
        if (TelopList == null)
        {
            return;
        }
        TelopList.new_event_num = num;
    }

    public void AddNewEventNum(int num)
    {
        if (TelopList == null)
        {
            return;
        }
        // Adds to the current count; a negative num lowers it.
        TelopList.new_event_num += num;
    }

    public void SetNewGiftsNum(int num)
    {
        if (TelopList == null)
        {
            return;
        }
        TelopList.new_item_num = num;
    }

    public void SetNewAchievementNum(int num)
    {
        if (TelopList == null)
        {
            return;
        }
        TelopList.new_record_num = num;
    }

    public void SetNewNotificationNum(int num)
    {
        if (TelopList == null)
        {
            return;
        }
        TelopList.new_message_num = num;
    }

    public void SetNewFreeGachaNum(int num)
    {
        if (TelopList == null)
        {
            return;
        }
        TelopList.free_gacha_remain = num;
    }
}
