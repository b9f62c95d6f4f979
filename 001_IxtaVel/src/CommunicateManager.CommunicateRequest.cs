/*
 * Parses server replies for one queued request into typed result objects and hands each result to
 * a caller-supplied delegate. CommunicateRequest holds a sequence number, the request data, a
 * handler list, a pending-response ordered dictionary and a finish callback, plus one delegate
 * field per server operation. Each SetCallback overload fills one of those fields. Each handler
 * takes the transport error and a ResCommunicateData whose tbl maps operation ids to decoded
 * values, looks up its own operation id, copies the fields into a fresh result object, then
 * invokes its stored delegate with the error, which parsing may have changed. Conversion failures
 * are caught, turned into an error code and also written to m_request.Request, so m_request must
 * be set before any handler can fail.
 */
using System.Collections.Generic;

public partial class CommunicateManager {
    // inner class 
    private partial class CommunicateRequest {

        //! コールバック
        // 食材複合情報取得
        private GetCompsitionInfoCallback m_getCompositiopnInfoCallback;
        // レシピ強化依頼
        private ActRecipePowerUpCallback m_actRecipePowerUpCallback;
        // アセットダウンロード種別取得
        private GetDownloadDataTypeCallback m_getDownloadDataTypeCallback;
        // ダウンロード用データ取得
        private CompDownloadDataCallback m_compDownloadDataCallback;
        // アイドルイベント一覧取得
        private GetIdolEventAllCallback m_getIdolEventAllCallback;
        // イベント一覧取得
        private GetEventListCallback m_getEventListCallback;
        // イベント既読
        private ReadEventCallback m_readEventCallback;
        // イベント追加
        private AddEventCallback m_addEventCallback;
        // アイドルイベント取得
        private GetIdolEventCallback m_getIdolEventCallback;
        // アイドル触れ合い開始
        private StartSkinshipCallback m_startSkinshipCallback;
        // アイドル触れ合い終了
        private EndSkinshipCallback m_endSkinshipCallback;
        // イベント一覧取得V2
        private GetEventListV2Callback m_getEventListV2Callback;
        // ガチャを引く
        private DrawGachaCallback m_drawGachaCallback;
        // ガチャ一覧取得
        private GetGachaListCallback m_getGachaListCallback;
        // ガチャ履歴取得
        private GetGachaLogCallback m_getGachaLogCallback;
        // ガチャ引き予約
        private DrawGachaReserveCallback m_drawGachaReserveCallback;
        // ドリームパス再登録
        private ChangePPSecurityCodeCallback m_changePPSecurityCodeCallback;
        // ドリームパス変更登録
        private SetPPRealBirthdayCallback m_setPPRealBirthdayCallback;
        // アイドル一覧取得
        private GetIdolListCallback m_getIdolListCallback;
        // アイドルサポートポイント設定一覧取得
        private GetIdolSupportPointDefsCallback m_getIdolSupportPointDefsCallback;
        // サポートポイント別アイドルテキスト設定取得
        private GetIdolTextSettingBySupportPointCallback m_getIdolTextSettingBySupportPointCallback;
        // サポートポイント別アイドル盛り上げ設定取得
        private GetIdolComingBoostSettingBySupportPointCallback m_getIdolComingBoostSettingBySupportPointCallback;
        // おすすめアイテム取得
        private GetRecommendItemListCallback m_getRecommendItemListCallback;
        // テロップ情報取得
        private GetTelopListCallback m_getTelopListCallback;
        // 期間限定アイテム一覧取得
        private GetFiniteItemListCallback m_getFiniteItemListCallback;
        // アイテムを取得できる商品一覧取得
        private GetItemShopProductListCallback m_getItemShopProductListCallback;
        // 交換確定承認チェック
        private ExchangeItemShopProductConfirmCallback m_exchangeItemShopPruductConfirmCallback;
        // 確定
        private ExchangeItemShopProductReserveCallback m_exchangeItemShopPruductReserveCallback;
        // 指定の拡張度数になれるのかどうか
        private CheckSpecifiedExpansionLevelCallback m_checkSpecifiedExpansionLevelCallback;
        // 拡張度数更新
        private PurchaseSpecifiedExpansionLevelCallback m_purchaseSpecifiedExpansionLevelCallback;
        // キッチンアイテム購入時の交換確定承認チェック
        private ExchangeFurnitureConfirmCallback m_exchangeFurnitureConfirmCallback;
        // 確定
        private ExchangeFurnitureReserveCallback m_exchangeFurnitureReserveCallback;
        // キッチンアイテム売却時の交換確定承認チェック
        private ExchangeFromFurnitureReserveCallback m_exchangeFromFurnitureReserveCallback;
        // 確定
        private ExchangeFromFurnitureConfirmCallback m_exchangeFromFurnitureConfirmCallback;
        // テクスチャ情報テーブル取得
        private GetTextureTblCallback m_getTextureTblCallback;
        // 拡張BGM一覧取得
        private GetBGMListCallback m_getBGMListCallback;
        // おきにメニュー配布リスト取得
        private LocalQuestListCallback m_localQuestListCallback;
        // おしらせ一覧取得
        private InfoListCallback m_infoListCallback;
        // おしらせ内容取得
        private InfoGetCallback m_infoGetCallback;
        // システムお知らせ（レア度）取得
        private SystemInfoRareCallback m_systemInfoRareCallback;
        // システムお知らせ（レート）取得
        private SystemInfoRateCallback m_systemInfoRateCallback;
        // システムお知らせ（テンション）取得
        private SystemInfoTensionCallback m_systemInfoTensionCallback;
        // システムお知らせ（入店演出）取得
        private SystemInfoEnterTextCallback m_systemInfoEnterTextCallback;
        // お知らせ削除
        private InfoDeleteCallback m_infoDeleteCallback;
        // おすすめメッセージ確認
        private InfoReadCallback m_infoReadCallback;
        // おきにメニュー報酬獲得
        private LocalQuestCompletionCallback m_localQuestCompletionCallback;
        // スクリプトを取得する
        private ScriptGetCallback m_scriptGetCallback;
        // マイクロストレージからデータを取得する
        private MicroStorageLoadCallback m_microStorageLoadCallback;
        // スクリプトを登録する
        private ScriptSetCallback m_scriptSetCallback;
        // マイクロストレージにデータを保存する
        private MicroStorageSaveCallback m_microStorageSaveCallback;
        // プッシュ通知デバイストークン登録(iOS用)
        private SetAPNSDeviceTokenCallback m_setAPNSDeviceTokenCallback;
        // プッシュ通知を受信するプロジェクトの登録ID(Android用)
        private SetGCMRegistrationIDCallback m_setGCMRegistrationIDCallback;
        // プッシュ通知設定
        private SetPushNotificationFlagsCallback m_setPushNotificationFlagsCallback;
        // おでかけクエスト情報取得
        private GetQuestListCallback m_getQuestListCallback;
        // おでかけクエスト達成情報取得
        private GetQuestProgressCallback m_getQuestProgressCallback;
        // 引数のIDで指定したおでかけクエストの未クリア(クリア条件を満たしていない && 時間切れでない)状態を確認する
        private CheckQuestCallback m_checkQuestCallback;
        // 指定おでかけに挑戦した他プレイヤーのランキング取得
        private GetRankingForOutingListCallback m_getRankingForOutingListCallback;
        // ゲスト取得
        private GetNPCParamsCallback m_getNPCParamsCallback;
        // レシピ取得
        private GetRecipeListCallback m_getRecipeListCallback;
        // インテリア配置クローゼット一覧取得
        private GetFurnitureListCallback m_getFurnitureListCallback;
        // レイアウト情報取得
        private GetLayoutDataCallback m_getLayoutDataCallback;
        // レイアウト情報編集結果送信
        private PutLayoutDataCallback m_putLayoutDataCallback;
        // レイアウトセーブ/ロード情報取得
        private GetLayoutDataSaveLoadCallback m_getLayoutDataSaveLoadCallback;
        // レイアウトセーブ/ロード情報編集結果送信
        private PutLayoutDataSaveLoadCallback m_putLayoutDataSaveLoadCallback;
        // レイアウトセーブ追加チェック
        private ReserveUnlockLayoutSaveSlotCallback m_reserveUnlockLayoutSaveSlotCallback;
        // レイアウトセーブ追加
        private ConfirmUnlockLayoutSaveSlotCallback m_confirmUnlockLayoutSaveSlotCallback;
        // アイドルにサポートポイントを通知する
        private NotifyIdolSupportPointCallback m_notifyIdolSupportPointCallback;
        // ステージクエスト一覧取得
        private GetStageQuestListCallback m_getStageQuestListCallback;
        // ステージクエスト情報取得
        private GetStageDataCallback m_getStageDataCallback;
        // 特定のステージクエストをスタートしたことを通知する
        private NotifyStageQuestStartCallback m_notifyStageQuestStartCallback;
        // クエスト完了したことを通知する
        private NotifyStageQuestEndCallback m_notifyStageQuestEndCallback;
        // 特定のステージクエストをスタートしてもよいかを問い合わせる
        private ReserveStageQuestStartCallback m_reserveStageQuestStartCallback;
        // システムテーブルを取得する
        private GetSystemDataCallback m_getSystemDataCallback;
        // テーマ料理システム設定一覧を取得する
        private GetThemeCookingSettingDataCallback m_getThemeCookingSettingDataCallback;
        // テーマ料理システムイベント情報を取得する
        private GetThemeCookingEventInfoCallback m_getThemeCookingEventInfoCallback;
        // テーマ料理イベントボス撃破を通知する
        private NotifyThemeCookingBossDefeatCallback m_notifyThemeCookingBossDefeatCallback;
        // テーマ料理イベントボス挑戦を通知する
        private NotifyThemeCookingBossEnterCallback m_notifyThemeCookingBossEnterCallback;
        // プロフィール用ユーザーデータ取得
        private GetSimpleUserDataCallback m_getSimpleUserDataCallback;
        // フレンド一覧取得
        private GetFriendListCallback m_getFriendListCallback;
        // ブラックリスト一覧取得
        private GetBlackListCallback m_getBlackListCallback;
        // 足跡一覧取得
        private GetFootprintListCallback m_getFootprintListCallback;
        // アクティブユーザー一覧取得
        private GetActiveUserListCallback m_getActiveUserListCallback;
        // 期間限定アイテム一覧取得
        private GetPossessionFiniteItemListCallback m_getPossessionFiniteItemListCallback;
        // 他人のユーザーデータ取得
        private GetOthersUserDataCallback m_getOthersUserDataCallback;
        // 友達の友達一覧取得
        private GetFriendOfFriendListCallback m_getFriendOfFriendListCallback;
        // 御馳走会を開催する
        private NotifyEatFoodCallback m_notifyEatFoodCallback;
        // フレンド解除
        private ReleaseFriendListCallback m_releaseFriendListCallback;
        // 友達承認
        private ApprovalFriendPendingCallback m_approvalFriendPendingCallback;
        // 友達拒否
        private RejectionFriendPendingCallback m_rejectionFriendPendingCallback;
        // 友達申請取り消し
        private CancelFriendEntryCallback m_cancelFriendEntryCallback;
        // 友達申請
        private PetitionFriendEntryCallback m_petitionFriendEntryCallback;
        // ブロック追加
        private AddBlackListCallback m_addBlackListCallback;
        // ブロック解除
        private ReleaseBlackListCallback m_releaseBlackListCallback;
        // ユーザー情報取得
        private GetUserDataCallback m_getUserDataCallback;
        // ユーザー情報登録
        private CreateUserDataCallback m_createUserDataCallback;
        // プロフィール基本情報変更
        private ChangeProfileDataCallback m_changeProfileDataCallback;
        // 友達申請一覧取得
        private GetFriendEntryListCallback m_getFriendEntryListCallback;
        // 承認依頼一覧取得
        private GetFriendPendingListCallback m_getFriendPendingListCallback;
        // 最近プレイしたユーザー一覧取得
        private GetRecordListCallback m_getRecordListCallback;
        // プレゼント目録取得
        private GetUserPresentListCallback m_getUserPresentListCallback;
        // プレゼント目録受領
        private ReceiveUserPresentCallback m_receiveUserPresentCallback;
        // アイテム消費実行
        private UseFiniteItemConfirmCallback m_useFiniteItemConfirmCallback;
        // 確定予約
        private UseFiniteItemReserveCallback m_useFiniteItemReserveCallback;
        // 所持キッチンアイテム一覧取得
        private GetPossessionFurnitureListCallback m_getPossessionFurnitureListCallback;
        // プレゼント目録受領一括予約
        private ReserveUserPresentAllCallback m_reserveUserPresentAllCallback;
        // プレゼント目録受領一括実行
        private ReceiveUserPresentAllCallback m_receiveUserPresentAllCallback;
        // アイテム消費実行(ステージクエスト挑戦回数追加)
        private UseFiniteItemConfirmForResetStageQuestTryCountCallback m_useFiniteItemConfirmForResetStageQuestTryCountCallback;
        // 確定予約(ステージクエスト挑戦回数追加)
        private UseFiniteItemReserveForResetStageQuestTryCountCallback m_useFiniteItemReserveForResetStageQuestTryCountCallback;




        // 通し番号
		private int					m_nID;
        // リクエスト
        private RequestData m_request;
        // ハンドラリスト
        private List<CommunicateHandler> m_handlerList;


        /// <summary>
        /// OrderedDictionary keeps its entries in insertion order and also allows access by index,
        /// which a plain Dictionary does not.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary	m_communicateOrderedDictionay;				// レスポンスを取るものリスト(複数の通信をしてもレスポンスの結果を待ってからリクエストを送れるように)

        // 完了通知くれー
        private FinishCallback m_finishCallback;

        // コンストラクタ
        // 引数：nID 通し番号
        //       callback 完了通知
        public CommunicateRequest(int nID, FinishCallback callback)
        {
            // The sequence number is stored exactly as the caller passes it; the constructor does
            // not check it for uniqueness or range.
            m_nID = nID;
            // The handler list and the pending-response dictionary start empty, so a new request
            // has nothing registered until other code adds entries.
            m_handlerList = new List<CommunicateHandler>();
            m_communicateOrderedDictionay = new System.Collections.Specialized.OrderedDictionary();
            // m_request starts null. The handlers below call m_request.Request.SetErrorCode on
            // every failure path, so the request data must be assigned before a response is
            // dispatched, or those paths throw NullReferenceException.
            m_request = null;
            // The finish callback is only stored here; the constructor accepts null without
            // complaint.
            m_finishCallback = callback;
        }


		//------------------------------------------------------------------
        //!< コールバック設定

        // 食材複合情報取得
        #region GetCompsitionInfo
        public void SetCallback(CommunicateManager.GetCompsitionInfoCallback callback)
        {
            // Replaces any delegate stored earlier. Passing null is allowed:
            // getCompositionInfoHandler then still parses the reply but notifies no one.
            m_getCompositiopnInfoCallback = callback;
        }

        // 食材複合情報取得のコールバック
        private void getCompositionInfoHandler(uint error, IxtaVel.ResCommunicateData res)
        {
            // A new result object is built on every call. When error is already set on entry, the
            // callback gets default-valued fields, never data left from an earlier reply.
            IxtaVel.ResCompositionInfoList resData = new IxtaVel.ResCompositionInfoList();
            // Parsing runs only when the transport reports NO_ERROR; any other incoming code skips
            // parsing and goes to the callback unchanged.
            if (error == (uint)ERROR_TYPE.NO_ERROR)
            {
                // res itself is read outside the try block, so it must not be null when error is
                // NO_ERROR. A null tbl is instead treated as an empty response.
                if (null != res.tbl)
                {
                    object retObj = null;
                    // If the reply table has no GET_COMPOSITION_INFO entry, nothing is parsed and
                    // the callback still fires with NO_ERROR and an all-default result.
                    if (res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_COMPOSITION_INFO, out retObj))
                    {
                        // Any conversion below may throw: a bad cast, an out-of-range number, or a
                        // missing array element. The catch turns each of these into
                        // FAIL_CONVERT_PARAMETER and keeps whatever fields were filled before the
                        // throw.
                        try
                        {
                            //それぞれの値の型に応じたオブジェクトに対して入れる

                            Dictionary<object, object> dic = retObj as Dictionary<object, object>;
                            // A payload that is not a dictionary returns from the handler here,
                            // inside the try. On this path the error code is not changed and the
                            // callback is not invoked.
                            if (null == dic)
                            {
                                DebugUtil.LogError("CommunicateManager: getCompositionInfoHandler GET_COMPOSITION_INFO is null.");
                                return;
                            }
                            // The lookups that follow use string keys, so they run on the
                            // dictionary returned by convertDictionaryKeyToString, not on the raw
                            // one.
                            dic = convertDictionaryKeyToString(dic);

                            // レベル別有効情報
                            resData.level_nums = 0;
                            // val is reused for every lookup in this handler. This is harmless
                            // because each TryGetValue overwrites it before it is read.
                            object val = null;
                            if (dic.TryGetValue("level_nums", out val))
                            {
                                // System.Convert.ToInt32 accepts whatever boxed numeric type the
                                // decoder produced. A value outside int range throws
                                // OverflowException and ends up in the catch.
                                resData.level_nums = System.Convert.ToInt32(val);
                            }
                            object valArray = null;
                            // The array is read only when the declared count is positive. With a
                            // zero, negative or absent count, level_info keeps the result object's
                            // default value.
                            if (resData.level_nums > 0 && dic.TryGetValue("level_info", out valArray))
                            {
                                object[] arrData = valArray as object[];
                                // The array size comes from level_nums, not from the received
                                // array. With level_nums 3 and a two-element array, arrData[2]
                                // throws IndexOutOfRangeException and the whole parse is reported
                                // as FAIL_CONVERT_PARAMETER. If level_info is not an object array,
                                // arrData is null and the first index throws in the same way.
                                resData.level_info = new Composition.PowerUpLevelInfo[resData.level_nums];
                                for (int i = 0; i < resData.level_nums; ++i)
                                {
                                    Dictionary<object, object> dicData = arrData[i] as Dictionary<object, object>;
                                    // An element that is not a dictionary leaves a null slot in
                                    // level_info, so consumers must allow for nulls inside the
                                    // array.
                                    if (null != dicData)
                                    {
                                        resData.level_info[i] = new Composition.PowerUpLevelInfo();
                                        // A missing level or rich_cost key leaves that field at
                                        // the PowerUpLevelInfo constructor default and does not
                                        // fail the parse.
                                        if (dicData.TryGetValue("level", out val))
                                        {
                                            resData.level_info[i].level = System.Convert.ToInt32(val);
                                        }
                                        if (dicData.TryGetValue("rich_cost", out val))
                                        {
                                            resData.level_info[i].rich_cost = System.Convert.ToInt32(val);
                                        }
                                    }
                                }
                            }

                            // レアリティ別有効情報
                            resData.rarelity_nums = 0;
                            // The rarity block uses the same count-then-array pattern as the level
                            // block, with its own count key rarelity_nums.
                            if (dic.TryGetValue("rarelity_nums", out val))
                            {
                                resData.rarelity_nums = System.Convert.ToInt32(val);
                            }
                            // valArray is cleared before each block. Each block reads it only
                            // after its own TryGetValue has succeeded.
                            valArray = null;
                            if (resData.rarelity_nums > 0 && dic.TryGetValue("rarelity_info", out valArray))
                            {
                                object[] arrData = valArray as object[];
                                // Sized from rarelity_nums: a count of 2 with a four-element array
                                // reads only the first two entries and ignores the rest.
                                resData.rarelity_info = new Composition.PowerUpRarelityInfo[resData.rarelity_nums]; 
                                for (int i = 0; i < resData.rarelity_nums; ++i)
                                {
                                    Dictionary<object, object> dicData = arrData[i] as Dictionary<object, object>;
                                    if (null != dicData)
                                    {
                                        resData.rarelity_info[i] = new Composition.PowerUpRarelityInfo();
                                        if (dicData.TryGetValue("rarelity", out val))
                                        {
                                            // The integer is cast straight to
                                            // Restaurant.RECIPE_RARELITY with no range check, so
                                            // an unlisted server value becomes an enum value with
                                            // no named member, not a parse error.
                                            resData.rarelity_info[i].rarelity = (Restaurant.RECIPE_RARELITY)System.Convert.ToInt32(val);
                                        }
                                        if (dicData.TryGetValue("rich_cost", out val))
                                        {
                                            resData.rarelity_info[i].rich_cost = System.Convert.ToInt32(val);
                                        }
                                        // gain_exp is optional per entry, like rich_cost; if it is
                                        // missing, the entry keeps its default.
                                        if (dicData.TryGetValue("gain_exp", out val))
                                        {
                                            resData.rarelity_info[i].gain_exp = System.Convert.ToInt32(val);
                                        }
                                    }
                                }
                            }

                            // 個数別有効情報
                            resData.numbers_nums = 0;
                            // The quantity block uses numbers_nums and numbers_info. It follows
                            // the same rules: count first, array only for a positive count, one
                            // slot per counted entry.
                            if (dic.TryGetValue("numbers_nums", out val))
                            {
                                resData.numbers_nums = System.Convert.ToInt32(val);
                            }
                            valArray = null;
                            if (resData.numbers_nums > 0 && dic.TryGetValue("numbers_info", out valArray))
                            {
                                object[] arrData = valArray as object[];
                                resData.numbers_info = new Composition.PowerUpNumbersInfo[resData.numbers_nums]; 
                                for (int i = 0; i < resData.numbers_nums; ++i)
                                {
                                    Dictionary<object, object> dicData = arrData[i] as Dictionary<object, object>;
                                    if (null != dicData)
                                    {
                                        resData.numbers_info[i] = new Composition.PowerUpNumbersInfo();
                                        if (dicData.TryGetValue("numbers", out val))
                                        {
                                            resData.numbers_info[i].numbers = System.Convert.ToInt32(val);
                                        }
                                        if (dicData.TryGetValue("rich_rate", out val))
                                        {
                                            // rich_rate is converted with ToInt32 like the cost
                                            // fields, so a fractional value sent by the server is
                                            // rounded by System.Convert and not truncated.
                                            resData.numbers_info[i].rich_rate = System.Convert.ToInt32(val);
                                        }
                                    }
                                }
                            }

                            // レシピ系統別有効情報
                            resData.genre_nums = 0;
                            // The genre block uses genre_nums and genre_info, with the same sizing
                            // and null-slot behaviour as the blocks above.
                            if (dic.TryGetValue("genre_nums", out val))
                            {
                                resData.genre_nums = System.Convert.ToInt32(val);
                            }
                            valArray = null;
                            if (resData.genre_nums > 0 && dic.TryGetValue("genre_info", out valArray))
                            {
                                object[] arrData = valArray as object[];
                                resData.genre_info = new Composition.PowerUpGenreInfo[resData.genre_nums]; 
                                for (int i = 0; i < resData.genre_nums; ++i)
                                {
                                    Dictionary<object, object> dicData = arrData[i] as Dictionary<object, object>;
                                    if (null != dicData)
                                    {
                                        resData.genre_info[i] = new Composition.PowerUpGenreInfo();
                                        if (dicData.TryGetValue("base_genre", out val))
                                        {
                                            // Both base_genre and add_genre are cast to
                                            // Restaurant.RECIPE_GENRE without checking, so any
                                            // integer is accepted.
                                            resData.genre_info[i].base_genre = (Restaurant.RECIPE_GENRE)System.Convert.ToInt32(val);
                                        }
                                        if (dicData.TryGetValue("add_genre", out val))
                                        {
                                            resData.genre_info[i].add_genre = (Restaurant.RECIPE_GENRE)System.Convert.ToInt32(val);
                                        }
                                        if (dicData.TryGetValue("bonus_exp", out val))
                                        {
                                            resData.genre_info[i].bonus_exp = System.Convert.ToInt32(val);
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            // The exception message and stack trace are logged before the error
                            // code is replaced.
                            DebugUtil.LogError("error:" + e.Message);
                            DebugUtil.LogError(e.StackTrace);
                            error = (uint)ERROR_TYPE.FAIL_CONVERT_PARAMETER;
                            // The conversion failure is recorded on the request object and also in
                            // the local error that is passed to the callback.
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    // 空レスポンス
                    DebugUtil.LogError("response is 0!!");
                    // A null tbl on a NO_ERROR reply becomes EMPTY_RESPONSE_PACKET, recorded in
                    // the same two places as a conversion failure.
                    error = (uint)ERROR_TYPE.EMPTY_RESPONSE_PACKET;
                    m_request.Request.SetErrorCode(error);
                }
            }
            // コールバック呼び出し
            if (null != m_getCompositiopnInfoCallback)
            {
                // Reached on every path except the early return for a non-dictionary payload. The
                // callback gets the final error and the result, which may be only partly filled
                // after a conversion failure.
                m_getCompositiopnInfoCallback(error, resData);
            }
        }
        #endregion // GetCompsitionInfo

        // レシピ強化依頼
        #region ActRecipePowerUp
        public void SetCallback(CommunicateManager.ActRecipePowerUpCallback callback)
        {
            // Replaces any earlier delegate for the recipe power-up reply; null clears it.
            m_actRecipePowerUpCallback = callback;
        }

        // レシピ強化依頼のコールバック
        private void actRecipePowerUpHandler(uint error, IxtaVel.ResCommunicateData res)
        {
            // Built fresh on each call. add_num is never reset here, so it keeps the constructor
            // default unless the reply sets it.
            IxtaVel.ResActRecipePowerUp resData = new IxtaVel.ResActRecipePowerUp();
            if (error == (uint)ERROR_TYPE.NO_ERROR)
            {
                if (null != res.tbl)
                {
                    object retObj = null;
                    // Looks up the ACT_RECIPE_POWER_UP entry. When it is absent, the callback
                    // receives NO_ERROR and default fields.
                    if (res.tbl.TryGetValue((uint)IxtaVel.Communicate.ACT_RECIPE_POWER_UP, out retObj))
                    {
                        try
                        {
                            //それぞれの値の型に応じたオブジェクトに対して入れる

                            Dictionary<object, object> dic = retObj as Dictionary<object, object>;
                            // Returning here skips the callback entirely, as in the composition
                            // handler.
                            if (null == dic)
                            {
                                DebugUtil.LogError("CommunicateManager: actRecipePowerUpHandler ACT_RECIPE_POWER_UP is null.");
                                return;
                            }
                            dic = convertDictionaryKeyToString(dic);

                            // result
                            // pre_rich
                            // now_rich
                            // recipe_id
                            // pre_level
                            // now_level
                            // now_exp
                            // next_exp

                            object val = null;
                            if (dic.TryGetValue("result", out val))
                            {
                                // result is cast to RECIPE_POWER_UP_RESULT directly, so any
                                // integer the server sends is accepted as a result value.
                                resData.result = (IxtaVel.RECIPE_POWER_UP_RESULT)System.Convert.ToInt32(val);
                            }
                            if (dic.TryGetValue("pre_rich", out val))
                            {
                                // Each scalar field is optional. A missing key keeps the field's
                                // default and does not fail the parse.
                                resData.pre_rich = System.Convert.ToInt32(val);
                            }
                            if (dic.TryGetValue("now_rich", out val))
                            {
                                resData.now_rich = System.Convert.ToInt32(val);
                            }
                            if (dic.TryGetValue("recipe_id", out val))
                            {
                                resData.recipe_id = System.Convert.ToInt32(val);
                            }
                            if (dic.TryGetValue("pre_level", out val))
                            {
                                // pre_level and now_level are read independently; nothing checks
                                // that they are consistent with each other or with the exp values.
                                resData.pre_level = System.Convert.ToInt32(val);
                            }
                            if (dic.TryGetValue("now_level", out val))
                            {
                                resData.now_level = System.Convert.ToInt32(val);
                            }
                            if (dic.TryGetValue("now_exp", out val))
                            {
                                resData.now_exp = System.Convert.ToInt32(val);
                            }
                            if (dic.TryGetValue("next_exp", out val))
                            {
                                resData.next_exp = System.Convert.ToInt32(val);
                            }
                            
                            // 追加レシピ情報
                            if (dic.TryGetValue("add_num", out val))
                            {
                                // add_num sets how many add_info entries are expected, in the same
                                // way as the count fields in the composition handler.
                                resData.add_num = System.Convert.ToInt32(val);
                            }
                            object valArray = null; 
                            // When add_num is positive but add_info is missing, add_info stays at
                            // its default while add_num still reports the count.
                            if (resData.add_num > 0 && dic.TryGetValue("add_info", out valArray))
                            {
                                object[] arrData = valArray as object[];
                                // Sized from add_num: with add_num 2 and a three-element array,
                                // only the first two entries are read. With a one-element array
                                // the second read throws and the parse fails with
                                // FAIL_CONVERT_PARAMETER.
                                resData.add_info = new IxtaVel.AddRecipeInfo[resData.add_num];
                                for (int i = 0; i < resData.add_num; ++i)
                                {
                                    Dictionary<object, object> dicData = arrData[i] as Dictionary<object, object>;
                                    // An entry that is not a dictionary leaves a null slot in
                                    // add_info.
                                    if (null != dicData)
                                    {
                                        resData.add_info[i] = new IxtaVel.AddRecipeInfo();
                                        if (dicData.TryGetValue("recipe_id", out val))
                                        {
                                            resData.add_info[i].recipe_id = System.Convert.ToInt32(val);
                                        }
                                        if (dicData.TryGetValue("nums", out val))
                                        {
                                            resData.add_info[i].nums = System.Convert.ToInt32(val);
                                        }
                                    }
                                }
                            }

                            //////////////////////////////////////////////////////////////////
                            // テーマ料理システム用ユーザーデータ
                            resData.now_theme_cooking_user_data = new ThemeCooking.ThemeCookingUserData();
                            // The theme-cooking object is allocated before this lookup. So
                            // whenever parsing gets this far, the callback receives a non-null
                            // now_theme_cooking_user_data, even if the reply omits the block.
                            if (dic.TryGetValue("theme_cooking_user_data", out valArray))
                            {
                                // If the value is not a dictionary, the cast yields null and the
                                // next TryGetValue throws NullReferenceException, which the outer
                                // catch reports as FAIL_CONVERT_PARAMETER.
                                Dictionary<object, object> dicThemeCookingUserData = valArray as Dictionary<object, object>;
                                if (dicThemeCookingUserData.TryGetValue("event_point", out val))
                                {
                                    // event_point is converted to an unsigned value, so a negative
                                    // number throws OverflowException and aborts the parse.
                                    resData.now_theme_cooking_user_data.m_uEventPoint = System.Convert.ToUInt32(val);
                                }
                                if (dicThemeCookingUserData.TryGetValue("idol_point", out valArray))
                                {
                                    object[] arrayIdolPoints = valArray as object[];
                                    // Idol points are copied only when the received array has
                                    // exactly the length of the preallocated m_arusIdolPoints; a
                                    // length mismatch silently keeps the defaults. For example,
                                    // three values into a three-slot array are copied, while two
                                    // values are ignored.
                                    if (null != arrayIdolPoints
                                        && resData.now_theme_cooking_user_data.m_arusIdolPoints.Length == arrayIdolPoints.Length)
                                    {
                                        for (int i = 0; i < resData.now_theme_cooking_user_data.m_arusIdolPoints.Length; ++i)
                                        {
                                            // ToUInt16 throws for values above 65535 or below
                                            // zero, which aborts the parse through the catch.
                                            // Points copied before that value stay set.
                                            resData.now_theme_cooking_user_data.m_arusIdolPoints[i] = System.Convert.ToUInt16(arrayIdolPoints[i]);
                                        }
                                    }
                                }
                            }
                            //////////////////////////////////////////////////////////////////
                        }
                        catch (System.Exception e)
                        {
                            DebugUtil.LogError("error:" + e.Message);
                            DebugUtil.LogError(e.StackTrace);
                            error = (uint)ERROR_TYPE.FAIL_CONVERT_PARAMETER;
                            // Recorded on the request as well as passed to the callback, as in the
                            // composition handler.
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    // 空レスポンス
                    DebugUtil.LogError("response is 0!!");
                    error = (uint)ERROR_TYPE.EMPTY_RESPONSE_PACKET;
                    // An empty reply table becomes EMPTY_RESPONSE_PACKET, just as in the
                    // composition handler.
                    m_request.Request.SetErrorCode(error);
                }
            }
            // コールバック呼び出し
            if (null != m_actRecipePowerUpCallback)
            {
                // Called on every path except the early return. After a conversion failure, the
                // fields read before it stay filled.
                m_actRecipePowerUpCallback(error, resData);
            }
        }
        #endregion // ActRecipePowerUp

        // アセットダウンロード種別取得
        #region GetDownloadDataType
        public void SetCallback(CommunicateManager.GetDownloadDataTypeCallback callback)
        {
            // Replaces any earlier delegate for the download-type reply; null clears it.
            m_getDownloadDataTypeCallback = callback;
        }

        // アセットダウンロード種別取得のコールバック
        private void getDownloadDataTypeHandler(uint error, IxtaVel.ResCommunicateData res)
        {
            // Built fresh. ver_list, download_info, dl_size, dl_url and ver_names stay at their
            // defaults unless the matching key appears.
            IxtaVel.ResGetDownloadDataType resData = new IxtaVel.ResGetDownloadDataType();
            if (error == (uint)ERROR_TYPE.NO_ERROR)
            {
                if (null != res.tbl)
                {
                    object retObj = null;
                    // This entry is expected to be a raw MessagePack byte array, which this
                    // handler unpacks itself instead of reading a decoded dictionary.
                    if (res.tbl.TryGetValue((uint)IxtaVel.Communicate.GET_DOWNLOAD_DATA_TYPE, out retObj))
                    {
                        try
                        {
                            // Any other payload type is skipped with no log: no fields are set and
                            // the callback fires with NO_ERROR.
                            if (retObj is byte[])
                            {
                                byte[] bytesData = retObj as byte[];
                                //それぞれの値の型に応じたオブジェクトに対して入れる

                                if (null == bytesData)
                                {
                                    DebugUtil.LogError("Communicate: getSimpleUserDataHandler GET_SIMPLE_USER_DATA is null.");
                                    return;
                                }
                                // BoxingPacker.Unpack returns boxed values. The explicit cast
                                // throws InvalidCastException when the top level is not a map, and
                                // the outer catch reports that as FAIL_CONVERT_PARAMETER.
                                MsgPack.BoxingPacker packer = new MsgPack.BoxingPacker();
                                Dictionary<object, object> dic = (Dictionary<object, object>)packer.Unpack(bytesData);
                                if (null != dic)
                                {
                                    bytesData = null;

                                    foreach (var pair1 in dic)
                                    {
                                        // Top-level keys are unboxed straight to int. A key boxed
                                        // as any other integer type throws InvalidCastException
                                        // and stops the remaining keys through the outer catch;
                                        // keys handled before it keep their results.
                                        int keyLv1 = (int)pair1.Key;
                                        // Keys are dispatched by their ADL value in whatever order
                                        // the map enumerates them. Each case fills its own field,
                                        // so the order does not change the outcome.
                                        switch ((ADL)keyLv1)
                                        {
                                            case ADL.S2C_VER_LIST:
                                                // バージョン番号リスト
                                                {
                                                    // A version list that is not an object array is
                                                    // ignored, leaving ver_list at its default.
                                                    if (pair1.Value is object[])
                                                    {
                                                        object[] arrayData = (object[])pair1.Value;
                                                        // ver_list is created only for a non-empty array, so
                                                        // an empty array also leaves it at its default.
                                                        if (arrayData.Length > 0)
                                                        {
                                                            resData.ver_list = new System.Collections.Generic.List<int>();
                                                            foreach (object obj in arrayData)
                                                            {
                                                                int data = ObjectUtil.ToInt(obj);
                                                                // Non-positive entries are dropped and the rest are
                                                                // sorted ascending: [5, 0, 2, -1] becomes [2, 5].
                                                                // Duplicates are kept.
                                                                if (0 < data)
                                                                {
                                                                    resData.ver_list.Add(data);
                                                                }
                                                            }
                                                            resData.ver_list.Sort();
                                                        }
                                                    }
                                                }
                                                break;
                                            case ADL.S2C_DL_INFO:
                                                // 各配信バージョンごとダウンロード対象情報
                                                {
                                                    if (pair1.Value is Dictionary<object, object>)
                                                    {
                                                        // A new map replaces download_info every time this
                                                        // key is handled, even if none of its versions turn
                                                        // out valid.
                                                        resData.download_info = new Dictionary<int, List<IxtaVel.DownloadKeyPair>>();
                                                        foreach (var pair2 in (Dictionary<object, object>)pair1.Value)
                                                        {
                                                            int keyLv2 = ObjectUtil.ToInt(pair2.Key);
                                                            // Version keys of zero or less are skipped together
                                                            // with their lists.
                                                            if (0 < keyLv2)
                                                            {
                                                                if (pair2.Value is object[])
                                                                {
                                                                    object[] arrayData = (object[])pair2.Value;
                                                                    List<IxtaVel.DownloadKeyPair> list = new List<IxtaVel.DownloadKeyPair>();
                                                                    foreach (object listData in arrayData)
                                                                    {
                                                                        // Inner values that are not arrays are skipped, so a
                                                                        // version can end up with an empty list.
                                                                        if (listData is object[])
                                                                        {
                                                                            IxtaVel.DownloadKeyPair set = new IxtaVel.DownloadKeyPair();
                                                                            // logIndex counts every element, byte array or not,
                                                                            // so position decides the role. Element 0 is the sha
                                                                            // and element 1 the crypt_key; elements from index 2
                                                                            // on are ignored.
                                                                            int logIndex = 0;
                                                                            foreach (object data in (object[])listData)
                                                                            {
                                                                                if (data is byte[])
                                                                                {
                                                                                    switch (logIndex)
                                                                                    {
                                                                                        case 0: set.sha = (byte[])data; break;
                                                                                        case 1: set.crypt_key = (byte[])data; break;
                                                                                    }
                                                                                }
                                                                                ++logIndex;
                                                                            }
                                                                            // A pair missing either part is dropped. For
                                                                            // example, an inner array [bytes, 7] sets only sha
                                                                            // and is discarded.
                                                                            if (set.sha != null && set.crypt_key != null)
                                                                            {
                                                                                list.Add(set);
                                                                            }
                                                                        }
                                                                    }
                                                                    // A duplicate version key makes Add throw. This
                                                                    // inner catch logs it, sets error code 18 in the
                                                                    // local variable and on the request, and lets the
                                                                    // loop continue with the next version.
                                                                    try
                                                                    {
                                                                        resData.download_info.Add(keyLv2, list);
                                                                    }
                                                                    catch (System.Exception e)
                                                                    {
                                                                        DebugUtil.LogError(e.Message);
                                                                        DebugUtil.LogError(e.StackTrace);
                                                                        error = 18u;
                                                                        m_request.Request.SetErrorCode(error);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                break;
                                            case ADL.S2C_RESULT:
                                                // ダウンロードサイズ
                                                {
                                                    // ObjectUtil.ToUInt converts the boxed size. Only
                                                    // positive results are stored, so a zero size leaves
                                                    // dl_size at its default.
                                                    uint data = ObjectUtil.ToUInt(pair1.Value);
                                                    if (0 < data)
                                                    {
                                                        resData.dl_size = data;
                                                    }
                                                }
                                                break;
                                            case ADL.S2C_DL_URL:
                                                // ダウンロードサーバURL
                                                {
                                                    if (pair1.Value is byte[])
                                                    {
                                                        // The URL arrives as bytes and is decoded as UTF-8.
                                                        // Any other value type leaves dl_url unset.
                                                        resData.dl_url = System.Text.Encoding.UTF8.GetString((byte[])pair1.Value);
                                                    }
                                                }
                                                break;
                                            case ADL.S2C_VER_NAME_LIST:
                                                // 各バージョン名称一覧
                                                {
                                                    // The version-name map is built only when the value
                                                    // is a map; otherwise ver_names keeps its default.
                                                    if (pair1.Value is Dictionary<object, object>)
                                                    {
                                                        resData.ver_names = new Dictionary<int, string>();
                                                        Dictionary<object, object> objects = (Dictionary<object, object>)pair1.Value;
                                                        foreach (var pair2 in objects)
                                                        {
                                                            int keyLv2 = ObjectUtil.ToInt(pair2.Key);
                                                            string name = string.Empty;
                                                            if (pair2.Value is byte[])
                                                            {
                                                                name = System.Text.Encoding.UTF8.GetString((byte[])pair2.Value);
                                                            }
                                                            // An entry needs a positive version number and a
                                                            // non-empty UTF-8 name. A duplicate version key
                                                            // makes Add throw; the outer catch reports this as
                                                            // FAIL_CONVERT_PARAMETER and no further top-level
                                                            // keys are processed.
                                                            if (0 < keyLv2 && !string.IsNullOrEmpty(name))
                                                            {
                                                                resData.ver_names.Add(keyLv2, name);
                                                            }
                                                        }
                                                    }
                                                }
                                                break;
                                            default:
                                                // Unknown keys are logged and skipped without
                                                // changing the error code.
                                                DebugUtil.LogError("unknown key : " + (uint)keyLv1);
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            DebugUtil.LogError("error:" + e.Message);
                            DebugUtil.LogError(e.StackTrace);
                            // This overwrites any code 18 set earlier by the inner catch, so the
                            // callback sees FAIL_CONVERT_PARAMETER.
                            error = (uint)ERROR_TYPE.FAIL_CONVERT_PARAMETER;
                            m_request.Request.SetErrorCode(error);
                        }
                    }
                }
                else
                {
                    // 空レスポンス
                    DebugUtil.LogError("response is 0!!");
                    // An empty reply table is reported with error code 18, which is also recorded
                    // on the request.
                    error = 18u;
                    m_request.Request.SetErrorCode(error);
                }
            }
            // コールバック呼び出し
            if (null != m_getDownloadDataTypeCallback)
            {
                // The callback sees the last error that was set. Fields parsed before a failure
                // remain filled in resData.
                m_getDownloadDataTypeCallback(error, resData);
            }
        }
        #endregion // GetDownloadDataType

        // ダウンロード用データ取得(完了)
        #region CompDownloadData
        public void SetCallback(CommunicateManager.CompDownloadDataCallback callback)
        {
            // Replaces any earlier delegate for the download-completion reply; null clears it.
            m_compDownloadDataCallback = callback;
        }

        // ダウンロード用データ取得(完了)のコールバック
        private void compDownloadDataHandler(uint error, IxtaVel.ResCommunicateData res)
        {
            // コールバック呼び出し
            if (null != m_compDownloadDataCallback)
            {
                // The reply body is not read. Only the transport error is forwarded, and nothing
                // is recorded on the request.
                m_compDownloadDataCallback(error);
            }
        }
        #endregion // CompDownloadData

        // アイドルイベント一覧取得
        #region GetIdolEventAll
        public void SetCallback(CommunicateManager.GetIdolEventAllCallback callback)
        {
            // Stores the delegate for the idol event list reply, replacing any earlier one; null
            // clears it.
            m_getIdolEventAllCallback = callback;            
        }
        #endregion // GetIdolEventAll

    }

}
