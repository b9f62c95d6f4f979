/*
 * Defines the completion callback delegates that request results are reported through, plus the
 * command dispatch and response-conversion helpers of the nested CommunicateRequest class. Each
 * delegate takes a uint error code first, and most also take a response object, some by ref.
 * getCommunicateHandler maps a Communicate command value to the internal handler method for that
 * command. Before returning that handler, it clears the stored callback field for the same
 * command. The two convertDictionaryKeyToString overloads call each other recursively to rebuild
 * nested Dictionary<object, object> and object[] response data, turning byte-array dictionary keys
 * into UTF-8 strings.
 */
using System;
using UnityEngine;

using IxtaVel;

using System.Collections.Generic;

/// <summary>
/// 通信・マスタ情報アクセス 管理クラス
/// </summary>
public partial class CommunicateManager : SingletonMonoBehaviour<CommunicateManager>
{
    //======================================== デリゲート ========================================
    //メインスレッドで実行される通信処理オブジェクトのハンドラ型
    //通信リクエスト時に指定されるコールバックを内部で呼び出すのに使用する
    public struct CommunicateHandler
    {
        /// <summary>
        /// The only member of CommunicateHandler: a single ReqCommunicate.CompCbFunc. Copying the
        /// struct copies the delegate reference, so every copy points at the same handler target.
        /// </summary>
        public ReqCommunicate.CompCbFunc communicateHandler;
    }

    /// <summary>
    /// BGM一覧 取得処理 終了コールバックのデリゲート
    /// </summary>
    /// <param name="error">通信エラー ( 0 = SUCCESS, 1 = NET_LIB_ERR, 2 = APP_ERR )</param>
    /// <param name="list">通信処理により取得された BGM一覧</param>
    public delegate void GetBGMListCallback(uint error, ResGetBGMList list);

    /// <summary>
    /// クエスト確認 終了コールバックのデリゲート
    /// </summary>
    /// <param name="error">通信エラー ( 0 = SUCCESS, 1 = NET_LIB_ERR, 2 = APP_ERR )</param>
    /// <param name="list">通信処理により取得されたクエスト確認情報</param>
    public delegate void CheckQuestCallback(uint error, ref CheckQuestList list);

    /// <summary>
    /// ダウンロードデータタイプ 取得処理 終了コールバックのデリゲート
    /// </summary>
    /// <param name="error">通信エラー ( 0 = SUCCESS, 1 = NET_LIB_ERR, 2 = APP_ERR )</param>
    /// <param name="res">ダウンロードデータタイプ 取得通信に対する応答</param>
    public delegate void GetDownloadDataTypeCallback(uint error , ResGetDownloadDataType res);

    /// <summary>
    /// ダウンロードデータ 完了通知 終了コールバックのデリゲート
    /// </summary>
    /// <param name="error">通信エラー ( 0 = SUCCESS, 1 = NET_LIB_ERR, 2 = APP_ERR )</param>
    public delegate void CompDownloadDataCallback(uint error);

    /// <summary>
    /// アイドル情報 取得処理 終了コールバックのデリゲート
    /// </summary>
    /// <param name="error">通信エラー ( 0 = SUCCESS, 1 = NET_LIB_ERR, 2 = APP_ERR )</param>
    /// <param name="list">通信処理により取得されたアイドル情報</param>
    public delegate void GetIdolListCallback(uint error, ref IdolInfoList list);

    /// <summary>
    /// PPセキュリティコード 変更処理 終了コールバックのデリゲート
    /// </summary>
    public delegate void ChangePPSecurityCodeCallback( uint error );

    /// <summary>
    /// レアガチャ St1関連2
    /// </summary>
    public delegate void DrawGachaCallback(uint error, ResDrawGacha res);
    /// <summary>
    /// Unlike the idol and event delegates further down, this one and the other list callbacks
    /// without ref get their list by value, so assigning to the parameter inside a callback does
    /// not change the caller's variable.
    /// </summary>
    public delegate void GetGachaListCallback(uint error, GachaInfoList list);
    /// <summary>
    /// The delegate name spells it "Compsition" while the dispatch field spells it "Compositiopn".
    /// Search for these names as they are written.
    /// </summary>
    public delegate void GetCompsitionInfoCallback(uint error, ResCompositionInfoList list);
    /// <summary>
    /// Reports a recipe power-up result: the error code plus the ResActRecipePowerUp response.
    /// </summary>
    public delegate void ActRecipePowerUpCallback(uint error, ResActRecipePowerUp res);

    /// <summary>
    /// Carries the gacha history list, passed by value.
    /// </summary>
    public delegate void GetGachaLogCallback(uint error, GachaLogList list);
    /// <summary>
    /// Reports the reserve step of a gacha draw, apart from DrawGachaCallback, which reports the
    /// draw itself.
    /// </summary>
    public delegate void DrawGachaReserveCallback(uint error, ResDrawGachaReserve res);

    /// <summary>
    /// The support point definition list is passed by ref, so a callback may replace the List
    /// instance the caller holds, not just change its contents.
    /// </summary>
    public delegate void GetIdolSupportPointDefsCallback(uint error, ref List<Idol.SupportPointDef> list);

    /// <summary>
    /// Same by-ref pattern as GetIdolSupportPointDefsCallback, here with a list of
    /// Idol.IdolComingBoostSettingBySupportPoint.
    /// </summary>
    public delegate void GetIdolComingBoostSettingBySupportPointCallback(uint error, ref List<Idol.IdolComingBoostSettingBySupportPoint> list);

    /// <summary>
    /// This delegate and the four after it pass their result by ref, so the receiving code may
    /// overwrite the caller's struct or object in place.
    /// </summary>
    public delegate void GetIdolEventAllCallback(uint error, ref IdolEventInfoList list);
    /// <summary>
    /// Returns a single IdolEventInfo rather than a list, unlike GetIdolEventAllCallback above.
    /// </summary>
    public delegate void GetIdolEventCallback(uint error, ref IdolEventInfo info);
    /// <summary>
    /// GetEventListCallback and GetEventListV2Callback have the same signature. They stay separate
    /// types, so a method group can be converted to either, but a delegate instance of one cannot
    /// be assigned to the other.
    /// </summary>
    public delegate void GetEventListCallback(uint error, ref EventInfoList list);
    /// <summary>
    /// Dispatched from the GET_EVENT_LIST_V2 case, apart from GET_EVENT_LIST.
    /// </summary>
    public delegate void GetEventListV2Callback(uint error, ref EventInfoList list);
    /// <summary>
    /// Passes back an EventUserInfo by ref after an event is added.
    /// </summary>
    public delegate void AddEventCallback(uint error, ref EventUserInfo info);
    /// <summary>
    /// Passes the skinship end result by ref; it pairs with the START_SKINSHIP and END_SKINSHIP
    /// commands dispatched below.
    /// </summary>
    public delegate void EndSkinshipCallback(uint error, ref EndSkinshipInfo res);

    /// <summary>
    /// This and the following list callbacks take the error code plus one list object passed by
    /// value.
    /// </summary>
    public delegate void GetFurnitureListCallback(uint error, FurnitureInfoList list);
    /// <summary>
    /// Carries the friend list for the GET_FRIEND_LIST command.
    /// </summary>
    public delegate void GetFriendListCallback(uint error, FriendList list);
    /// <summary>
    /// Carries the block list for the GET_BLACK_LIST command.
    /// </summary>
    public delegate void GetBlackListCallback(uint error, BlackList list);
    public delegate void GetFootprintListCallback(uint error, FootprintList list);
    public delegate void GetActiveUserListCallback(uint error, ActiveUserList list);
    /// <summary>
    /// Carries the FiniteItemList for the GET_FINITE_ITEM_LIST command.
    /// </summary>
    public delegate void GetFiniteItemListCallback(uint error, FiniteItemList list);
    /// <summary>
    /// Carries a FriendOfFriendList for the GET_FRIEND_OF_FRIEND_LIST command.
    /// </summary>
    public delegate void GetFriendOfFriendListCallback(uint error, FriendOfFriendList list);
    public delegate void GetFriendEntryListCallback(uint error, FriendEntryList list);
    /// <summary>
    /// Carries the pending-friend list for the GET_FRIEND_PENDING_LIST command.
    /// </summary>
    public delegate void GetFriendPendingListCallback(uint error, FriendPendingList list);

    /// <summary>
    /// This delegate and the four after it report only the uint error code; their operations return
    /// no payload to the caller.
    /// </summary>
    public delegate void ApprovalFriendPendingCallback(uint error);
    public delegate void CancelFriendEntryCallback(uint error);
    public delegate void AddBlackListCallback(uint error);
    /// <summary>
    /// Error-only completion for CREATE_USER_DATA.
    /// </summary>
    public delegate void CreateUserDataCallback(uint error);
    /// <summary>
    /// Error-only completion for CHANGE_PROFILE_DATA.
    /// </summary>
    public delegate void ChangeProfileDataCallback(uint error);

    /// <summary>
    /// Confirm and reserve for item shop exchange have separate delegates, each typed to its own
    /// response class.
    /// </summary>
    public delegate void ExchangeItemShopProductConfirmCallback(uint error, ExchangeItemShopProductConfirm res);
    /// <summary>
    /// Reserve-step counterpart of ExchangeItemShopProductConfirmCallback.
    /// </summary>
    public delegate void ExchangeItemShopProductReserveCallback(uint error, ExchangeItemShopProductReserve res);

    /// <summary>
    /// 指定拡張レベル調査結果要求
    /// </summary>
    public delegate void CheckSpecifiedExpansionLevelCallback(uint error, CheckSpecifiedExpansionLevel res);

    /// <summary>
    /// 交換レシピ確定要求
    /// </summary>
    public delegate void ExchangeFurnitureConfirmCallback(uint error, ExchangeFurnitureConfirm res);
    /// <summary>
    /// 交換レシピ予約要求
    /// </summary>
    public delegate void ExchangeFurnitureReserveCallback(uint error, ExchangeFurnitureReserve res);
    /// <summary>
    /// 家具交換アイテム受取確認
    /// </summary>
    public delegate void ExchangeFromFurnitureReserveCallback(uint error, ExchangeFromFurnitureReserve res);
    /// <summary>
    /// 家具交換受け取り
    /// </summary>
    public delegate void ExchangeFromFurnitureConfirmCallback(uint error, ExchangeFromFurnitureConfirm res);

    /// <summary>
    /// オートセーブ祈祷枠解除　確定要求
    /// </summary>
    public delegate void ConfirmUnlockLayoutSaveSlotCallback(uint error, Restaurant.LayoutEdit.ConfirmUnlockLayoutSaveSlotResult res);

    //通信リクエスト時に指定された終了時のコールバックを呼び出し、コールバック代理して呼び出しに必要な境界処理を行う内部クラス
    private partial class CommunicateRequest
    {
        // 通信(コマンド)種別から対応するハンドラを返す.
        private ReqCommunicate.CompCbFunc getCommunicateHandler( Communicate communicate )
        {
            // Each case clears that command's stored callback field, then returns the handler
            // method as a ReqCommunicate.CompCbFunc delegate. For example, GET_BGM_LIST sets
            // m_getBGMListCallback to null and returns getBGMListHandler. When adding a command,
            // add both steps, or the new value falls through to default and gets null.
            switch ( communicate ) {
                case Communicate.GET_RECOMMEND_ITEM_LIST:
                // The field is cleared before the handler is returned, so after this call
                // m_getRecommendItemListCallback is null until other code sets it again.
                m_getRecommendItemListCallback = null;
                return getRecommendItemListHandler;

                case Communicate.GET_BGM_LIST:
                    // The field is typed per command, so each case clears only its own command's
                    // field and leaves the other commands' stored callbacks as they are.
                    m_getBGMListCallback = null;
                    return getBGMListHandler;

                case Communicate.GET_TELOP_LIST:
                    m_getTelopListCallback = null;
                    return getTelopListHandler;

                case Communicate.GET_QUEST_LIST:
                    m_getQuestListCallback = null;
                    return getQuestListHandler;

                case Communicate.GET_QUEST_PROGRESS:
                    m_getQuestProgressCallback = null;
                    return getQuestProgressHandler;

                case Communicate.CHECK_QUEST:
                    m_checkQuestCallback = null;
                    // CHECK_QUEST clears the field that pairs with CheckQuestCallback, whose list
                    // argument is passed by ref.
                    return checkQuestHandler;

                case Communicate.LOCAL_QUEST_LIST:
                    m_localQuestListCallback = null;
                    return localQuestListHandler;

                case Communicate.GET_DOWNLOAD_DATA_TYPE:
                    m_getDownloadDataTypeCallback = null;
                    // GET_DOWNLOAD_DATA_TYPE and COMP_DOWNLOAD_DATA, next, have separate fields
                    // and handlers, so clearing one leaves the other in place.
                    return getDownloadDataTypeHandler;

                case Communicate.COMP_DOWNLOAD_DATA:
                    m_compDownloadDataCallback = null;
                    // COMP_DOWNLOAD_DATA is the command whose response the
                    // convertDictionaryKeyToString helpers below are described as serving.
                    return compDownloadDataHandler;

                case Communicate.GET_SYSTEM_DATA:
                    m_getSystemDataCallback = null;
                    return getSystemDataHandler;

                case Communicate.GET_IDOL_LIST:
                    m_getIdolListCallback = null;
                    return getIdolListHandler;

                case Communicate.GET_RANKING_FOR_OUTING_LIST:
                    m_getRankingForOutingListCallback = null;
                    return getRankingForOutingListHandler;

                case Communicate.INFO_LIST:
                    m_infoListCallback = null;
                    return infoListHandler;

                case Communicate.INFO_GET:
                    m_infoGetCallback = null;
                    return infoGetHandler;

                case Communicate.GET_STAGE_QUEST_LIST:
                    m_getStageQuestListCallback = null;
                    return getStageQuestListHandler;

                case Communicate.GET_STAGE_DATA:
                    m_getStageDataCallback = null;
                    return getStageDataHandler;

                case Communicate.SYSTEM_INFO_RARE:
                    m_systemInfoRareCallback = null;
                    return systemInfoRareHandler;

                case Communicate.SYSTEM_INFO_RATE:
                    m_systemInfoRateCallback = null;
                    return systemInfoRateHandler;

                case Communicate.SYSTEM_INFO_TENSION:
                    m_systemInfoTensionCallback = null;
                    return systemInfoTensionHandler;

                case Communicate.SYSTEM_INFO_ENTER_TEXT:
                    m_systemInfoEnterTextCallback = null;
                    return systemInfoEnterTextHandler;

                case Communicate.CHANGE_PP_SECURITY_CODE:
                    m_changePPSecurityCodeCallback = null;
                    // Clears the field that pairs with ChangePPSecurityCodeCallback, an error-only
                    // delegate.
                    return changePPSecurityCodeHandler;

                case Communicate.SET_PP_REAL_BIRTHDAY:
                    m_setPPRealBirthdayCallback = null;
                    return setPPRealBirthdayHandler;
                // 新レアガチャ
                case Communicate.DRAW_GACHA:
                    m_drawGachaCallback = null;
                    // DRAW_GACHA and DRAW_GACHA_RESERVE further down are separate cases with
                    // separate fields, so the two steps of a draw are dispatched on their own.
                    return drawGachaHandler;

                case Communicate.GET_GACHA_LIST:
                    m_getGachaListCallback = null;
                    return getGachaListHandler;

                case Communicate.GET_COMPOSITION_INFO:
                    m_getCompositiopnInfoCallback = null;
                    // The field name is spelled "Compositiopn" here and must be matched exactly
                    // when this case is edited.
                    return getCompositionInfoHandler;

                case Communicate.ACT_RECIPE_POWER_UP:
                    m_actRecipePowerUpCallback = null;
                    return actRecipePowerUpHandler;

                case Communicate.GET_TEXTURE_TBL:
                    m_getTextureTblCallback = null;
                    return getTextureTblHandler;

                case Communicate.NOTIFY_STAGE_QUEST_START:
                    m_notifyStageQuestStartCallback = null;
                    return notifyStageQuestStartHandler;

                case Communicate.NOTIFY_STAGE_QUEST_END:
                    m_notifyStageQuestEndCallback = null;
                    // NOTIFY_STAGE_QUEST_START and NOTIFY_STAGE_QUEST_END use distinct fields and
                    // handlers, so one pending start and one pending end do not share a slot.
                    return notifyStageQuestEndHandler;
                    
                case Communicate.GET_GACHA_LOG:
                    m_getGachaLogCallback = null;
                    return getGachaLogHandler;

                case Communicate.DRAW_GACHA_RESERVE:
                    m_drawGachaReserveCallback = null;
                    return drawGachaReserveHandler;

                case Communicate.RESERVE_STAGE_QUEST_START:
                    m_reserveStageQuestStartCallback = null;
                    // Reserve step for a stage quest start, apart from the
                    // NOTIFY_STAGE_QUEST_START case above.
                    return reserveStageQuestStartHandler;

                case Communicate.INFO_DELETE:
                    m_infoDeleteCallback = null;
                    return infoDeleteHandler;

                case Communicate.INFO_READ:
                    m_infoReadCallback = null;
                    return infoReadHandler;

                case Communicate.LOCAL_QUEST_COMPLETION:
                    m_localQuestCompletionCallback = null;
                    return localQuestCompletionHandler;

                case Communicate.SCRIPT_GET:
                    m_scriptGetCallback = null;
                    return scriptGetHandler;

                case Communicate.MICRO_STORAGE_LOAD:
                    m_microStorageLoadCallback = null;
                    return microStorageLoadHandler;

                case Communicate.SCRIPT_SET:
                    m_scriptSetCallback = null;
                    return scriptSetHandler;

                case Communicate.MICRO_STORAGE_SAVE:
                    m_microStorageSaveCallback = null;
                    return microStorageSaveHandler;

                case Communicate.SET_APNS_DEVICE_TOKEN:
                    m_setAPNSDeviceTokenCallback = null;
                    return setAPNSDeviceTokenHandler;

                case Communicate.SET_GCM_REGISTRATION_ID:
                    m_setGCMRegistrationIDCallback = null;
                    return setGCMRegistrationIDHandler;

                case Communicate.SET_PUSH_NOTIFICATION_FLAGS:
                    m_setPushNotificationFlagsCallback = null;
                    return setPushNotificationFlagsHandler;

                case Communicate.GET_THEME_COOKING_SETTING_DATA:
                    m_getThemeCookingSettingDataCallback = null;
                    return getThemeCookingSettingDataHandler;

                case Communicate.GET_THEME_COOKING_EVENT_INFO:
                    m_getThemeCookingEventInfoCallback = null;
                    return getThemeCookingEventInfoHandler;

                case Communicate.NOTIFY_THEME_COOKING_BOSS_DEFEAT:
                    m_notifyThemeCookingBossDefeatCallback = null;
                    return notifyThemeCookingBossDefeatHandler;

                case Communicate.NOTIFY_THEME_COOKING_BOSS_ENTER:
                    m_notifyThemeCookingBossEnterCallback = null;
                    return notifyThemeCookingBossEnterHandler;

                case Communicate.GET_IDOL_SUPPORT_POINT_DEFS:
                    m_getIdolSupportPointDefsCallback = null;
                    return getIdolSupportPointDefsHandler;

                case Communicate.GET_IDOL_TEXT_SETTING_BY_SUPPORT_POINT:
                    m_getIdolTextSettingBySupportPointCallback = null;
                    return getIdolTextSettingBySupportPointHandler;

                case Communicate.GET_IDOL_COMING_BOOST_SETTING_BY_SUPPORT_POINT:
                    m_getIdolComingBoostSettingBySupportPointCallback = null;
                    // Clears the field that pairs with
                    // GetIdolComingBoostSettingBySupportPointCallback, a by-ref list delegate.
                    return getIdolComingBoostSettingBySupportPointHandler;

                    // 拡張スロット開放チェック
                case Communicate.CHECK_SPECIFIED_EXPANSION_LEVEL:
                    m_checkSpecifiedExpansionLevelCallback = null;
                    // Check and purchase for an expansion level are two cases, each clearing only
                    // its own field.
                    return checkSpecifiedExpansionLevelHandler;

                    // 拡張スロット開放購入
                case Communicate.PURCHASE_SPECIFIED_EXPANSION_LEVEL:
                    m_purchaseSpecifiedExpansionLevelCallback = null;
                    return purchaseSpecifiedExpansionLevelHandler;

                    // 交換レシピ確定
                case Communicate.EXCHANGE_FURNITURE_CONFIRM:
                    m_exchangeFurnitureConfirmCallback = null;
                    // Confirm clears only the confirm field; the reserve field cleared in the next
                    // case is left untouched here.
                    return exchangeFurnitureConfirmHandler;

                    // 交換レシピ予約
                case Communicate.EXCHANGE_FURNITURE_RESERVE:
                    m_exchangeFurnitureReserveCallback = null;
                    return exchangeFurnitureReserveHandler;

                    // 受取ボックス アイテム受取予約
                case Communicate.RESERVE_USER_PRESENT_ALL:
                    m_reserveUserPresentAllCallback = null;
                    // Bulk present reserve and receive have their own fields, apart from the
                    // single RECEIVE_USER_PRESENT case further down.
                    return reserveUserPresentAllHandler;

                    // 受取ボックス アイテム受取
                case Communicate.RECEIVE_USER_PRESENT_ALL:
                    m_receiveUserPresentAllCallback = null;
                    return receiveUserPresentAllHandler;

                    // 家具交換予約(賞味期限アイテム受取確認）
                case Communicate.EXCHANGE_FROM_FURNITURE_RESERVE:
                    m_exchangeFromFurnitureReserveCallback = null;
                    return exchangeFromFurnitureReserveHandler;

                    // 家具交換確定
                case Communicate.EXCHANGE_FROM_FURNITURE_CONFIRM:
                    m_exchangeFromFurnitureConfirmCallback = null;
                    // EXCHANGE_FROM_FURNITURE_* (furniture given, item received) and
                    // EXCHANGE_FURNITURE_* (furniture received) above are different commands with
                    // different handlers.
                    return exchangeFromFurnitureConfirmHandler;

                    // オートセーブ　データ取得
                case Communicate.GET_LAYOUT_DATA_SAVE_LOAD:
                    m_getLayoutDataSaveLoadCallback = null;
                    return getLayoutDataSaveLoadHandler;

                    // オートセーブ　データ保存
                case Communicate.PUT_LAYOUT_DATA_SAVE_LOAD:
                    m_putLayoutDataSaveLoadCallback = null;
                    return putLayoutDataSaveLoadHandler;

                    // オートセーブ祈祷枠解除　予約
                case Communicate.RESERVE_UNLOCK_LAYOUT_SAVE_SLOT:
                    m_reserveUnlockLayoutSaveSlotCallback = null;
                    return reserveUnlockLayoutSaveSlotHandler;

                    // オートセーブ祈祷枠解除　確定
                case Communicate.CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT:
                    m_confirmUnlockLayoutSaveSlotCallback = null;
                    // Clears the field that pairs with ConfirmUnlockLayoutSaveSlotCallback, whose
                    // result type is Restaurant.LayoutEdit.ConfirmUnlockLayoutSaveSlotResult.
                    return confirmUnlockLayoutSaveSlotHandler;

                    // 試食クエストチケット確認
                case Communicate.USE_FINITE_ITEM_CONFIRM_FOR_RESET_STAGE_QUEST_TRY_COUNT:
                    m_useFiniteItemConfirmForResetStageQuestTryCountCallback = null;
                    return useFiniteItemConfirmForResetStageQuestTryCountHandler;

                    // 試食クエストボーナス予約
                case Communicate.USE_FINITE_ITEM_RESERVE_FOR_RESET_STAGE_QUEST_TRY_COUNT:
                    m_useFiniteItemReserveForResetStageQuestTryCountCallback = null;
                    // These two try-count cases are separate from the plain
                    // USE_FINITE_ITEM_CONFIRM and USE_FINITE_ITEM_RESERVE cases below and clear
                    // different fields.
                    return useFiniteItemReserveForResetStageQuestTryCountHandler;

                case Communicate.NOTIFY_IDOL_SUPPORT_POINT:
                    m_notifyIdolSupportPointCallback = null;
                    return notifyIdolSupportPointHandler;

                case Communicate.GET_IDOL_EVENT_ALL:
                    m_getIdolEventAllCallback = null;
                    return getIdolEventAllHandler;

                case Communicate.GET_EVENT_LIST:
                    m_getEventListCallback = null;
                    return getEventListHandler;

                case Communicate.READ_EVENT:
                    m_readEventCallback = null;
                    return readEventHandler;

                case Communicate.ADD_EVENT:
                    m_addEventCallback = null;
                    return addEventHandler;

                case Communicate.GET_IDOL_EVENT:
                    m_getIdolEventCallback = null;
                    return getIdolEventHandler;

                case Communicate.START_SKINSHIP:
                    m_startSkinshipCallback = null;
                    return startSkinshipHandler;


                case Communicate.END_SKINSHIP:
                    m_endSkinshipCallback = null;
                    return endSkinshipHandler;

                case Communicate.GET_EVENT_LIST_V2:
                    m_getEventListV2Callback = null;
                    // GET_EVENT_LIST_V2 has its own field and handler apart from GET_EVENT_LIST,
                    // matching the two event list delegates.
                    return getEventListV2Handler;

                    // フレンド関連
                case Communicate.GET_NPC_PARAMS:
                    // From here on the cases are written without blank lines between them; each
                    // still follows the same clear-then-return pattern.
                    m_getNPCParamsCallback = null;
                    return getNPCParamsHandler;
                case Communicate.GET_RECIPE_LIST:
                    m_getRecipeListCallback = null;
                    return getRecipeListHandler;
                case Communicate.GET_FURNITURE_LIST:
                    m_getFurnitureListCallback = null;
                    return getFurnitureListHandler;
                case Communicate.GET_SIMPLE_USER_DATA:
                    m_getSimpleUserDataCallback = null;
                    return getSimpleUserDataHandler;
                case Communicate.GET_FRIEND_LIST:
                    m_getFriendListCallback = null;
                    return getFriendListHandler;
                case Communicate.GET_BLACK_LIST:
                    m_getBlackListCallback = null;
                    return getBlackListHandler;
                case Communicate.GET_FOOTPRINT_LIST:
                    m_getFootprintListCallback = null;
                    return getFootprintListHandler;
                case Communicate.GET_ACTIVE_USER_LIST:
                    m_getActiveUserListCallback = null;
                    return getActiveUserListHandler;
                case Communicate.GET_LAYOUT_DATA:
                    m_getLayoutDataCallback = null;
                    // GET_LAYOUT_DATA and PUT_LAYOUT_DATA are separate from the
                    // GET_LAYOUT_DATA_SAVE_LOAD and PUT_LAYOUT_DATA_SAVE_LOAD cases above.
                    return getLayoutDataHandler;
                case Communicate.GET_FINITE_ITEM_LIST:
                    m_getFiniteItemListCallback = null;
                    return getFiniteItemListHandler;
                case Communicate.GET_POSSESSION_FINITE_ITEM_LIST:
                    m_getPossessionFiniteItemListCallback = null;
                    return getPossessionFiniteItemListHandler;
                case Communicate.PUT_LAYOUT_DATA:
                    m_putLayoutDataCallback = null;
                    return putLayoutDataHandler;
                case Communicate.GET_OTHERS_USER_DATA:
                    m_getOthersUserDataCallback = null;
                    return getOthersUserDataHandler;
                case Communicate.GET_FRIEND_OF_FRIEND_LIST:
                    m_getFriendOfFriendListCallback = null;
                    return getFriendOfFriendListHandler;
                case Communicate.NOTIFY_EAT_FOOD:
                    m_notifyEatFoodCallback = null;
                    return notifyEatFoodHandler;

                case Communicate.RELEASE_FRIEND_LIST:
                    m_releaseFriendListCallback = null;
                    return releaseFriendListHandler;

                case Communicate.APPROVAL_FRIEND_PENDING:
                    m_approvalFriendPendingCallback = null;
                    return approvalFriendPendingHandler;

                case Communicate.REJECTION_FRIEND_PENDING:
                    m_rejectionFriendPendingCallback = null;
                    return rejectionFriendPendingHandler;

                case Communicate.CANCEL_FRIEND_ENTRY:
                    m_cancelFriendEntryCallback = null;
                    return cancelFriendEntryHandler;

                case Communicate.PETITION_FRIEND_ENTRY:
                    m_petitionFriendEntryCallback = null;
                    return petitionFriendEntryHandler;


                case Communicate.ADD_BLACK_LIST:
                    m_addBlackListCallback = null;
                    return addBlackListHandler;

                case Communicate.RELEASE_BLACK_LIST:
                    m_releaseBlackListCallback = null;
                    return releaseBlackListHandler;

                case Communicate.GET_USER_DATA:
                    m_getUserDataCallback = null;
                    return getUserDataHandler;

                case Communicate.CREATE_USER_DATA:
                    m_createUserDataCallback = null;
                    // Clears the field that pairs with the error-only CreateUserDataCallback.
                    return createUserDataHandler;

                case Communicate.CHANGE_PROFILE_DATA:
                    m_changeProfileDataCallback = null;
                    return changeProfileDataHandler;
                case Communicate.GET_FRIEND_ENTRY_LIST:
                    m_getFriendEntryListCallback = null;
                    return getFriendEntryListHandler;
                case Communicate.GET_FRIEND_PENDING_LIST:
                    m_getFriendPendingListCallback = null;
                    return getFriendPendingListHandler;

                case Communicate.GET_RECORD_LIST:
                    m_getRecordListCallback = null;
                    return getRecordListHandler;

                case Communicate.GET_USER_PRESENT_LIST:
                    m_getUserPresentListCallback = null;
                    return getUserPresentListHandler;

                case Communicate.RECEIVE_USER_PRESENT:
                    m_receiveUserPresentCallback = null;
                    return receiveUserPresentHandler;

                case Communicate.USE_FINITE_ITEM_CONFIRM:
                    m_useFiniteItemConfirmCallback = null;
                    return useFiniteItemConfirmHandler;

                case Communicate.USE_FINITE_ITEM_RESERVE:
                    m_useFiniteItemReserveCallback = null;
                    return useFiniteItemReserveHandler;

                case Communicate.GET_POSSESSION_FURNITURE_LIST:
                    m_getPossessionFurnitureListCallback = null;
                    return getPossessionFurnitureListHandler;

                case Communicate.GET_ITEM_SHOP_PRODUCT_LIST:
                    m_getItemShopProductListCallback = null;
                    return getItemShopProductListHandler;

                case Communicate.EXCHANGE_ITEM_SHOP_PRODUCT_CONFIRM:
                    // The field is spelled "Pruduct" while the handler is spelled "Product"; keep
                    // both spellings as written when editing.
                    m_exchangeItemShopPruductConfirmCallback = null;
                    return exchangeItemShopProductConfirmHandler;

                case Communicate.EXCHANGE_ITEM_SHOP_PRODUCT_RESERVE:
                    m_exchangeItemShopPruductReserveCallback = null;
                    return exchangeItemShopProductReserveHandler;
                // No field is cleared for a command value not listed above; control leaves the
                // switch and reaches the null return.
                default:
                    break;
            }

            // Callers get null for any unlisted command and must check for it before invoking the
            // result.
            return null;
        }

        /// <summary>
        /// Takes a single int ID; this file contains no invocation of it.
        /// </summary>
        public delegate void FinishCallback( int nID );
        
        // res_comp_download_data で クライアントで Dictionary型になっているが、
        // サーバー側で Array なのか Hash なのか 認識できないキー指定の通信レスポンスデータの値を全て Dictionary に 変換する
        private Dictionary<object, object> convertDictionaryKeyToString(Dictionary<object, object> srcDic)
        {
            // Builds a new dictionary instead of changing srcDic, so the caller's structure keeps
            // its original keys and values. A null srcDic throws at the foreach below.
            Dictionary<object, object> resultDic = new Dictionary<object, object>();

            foreach (KeyValuePair<object, object> entry in srcDic)
            {
                object key;
                // Only byte[] keys are decoded. For example, a key holding the UTF-8 bytes of "id"
                // becomes the string "id", while string or numeric keys are kept as they are.
                if(entry.Key is byte[])
                {
                    // Turns the key from reference equality into value equality. Two different
                    // byte[] keys with the same contents become equal strings, and the Add below
                    // then throws ArgumentException for the duplicate.
                    key = System.Text.Encoding.UTF8.GetString((byte[])entry.Key);
                }
                else
                {
                    key = entry.Key;
                }

                object write_value;
                // Nested arrays and dictionaries are converted recursively at any depth. For
                // example, a byte-keyed dictionary inside an object[] inside a value also ends up
                // with string keys.
                if(entry.Value is object[])
                {
                    object[] valueArray = entry.Value as object[];
                    // Calls the object[] overload, which rebuilds the array and recurses back into
                    // this overload for any dictionary elements.
                    write_value = convertDictionaryKeyToString(valueArray);
                }
                else if(entry.Value is Dictionary<object, object>)
                {
                    Dictionary<object, object> valueDic = entry.Value as Dictionary<object, object>;
                    write_value = convertDictionaryKeyToString(valueDic);
                }
                else
                {
                    // Scalars, strings, byte[] values and null are copied by reference without
                    // change. Only keys are decoded, never values.
                    write_value = entry.Value;
                }

                // Add, not the indexer, so a key collision after decoding raises an exception
                // rather than silently keeping the later value.
                resultDic.Add(key, write_value);
            }

            return resultDic;
        }

        // res_comp_download_data で クライアントで Dictionary型になっているが、
        // サーバー側で Array なのか Hash なのか 認識できないキー指定の通信レスポンスデータの値を全て Dictionary に 変換する
        private object[] convertDictionaryKeyToString(object[] srcArray)
        {
            // A new array of the same length keeps element positions. An empty source yields an
            // empty array, and a null source throws on Length.
            object[] resultArray = new object[srcArray.Length];

            for (int i = 0; i < srcArray.Length; i++)
            {
                // Elements are checked in the same order as values in the dictionary overload:
                // nested arrays first, then dictionaries, then everything else copied as is.
                if(srcArray[i] is object[])
                {
                    object[] valueArray = srcArray[i] as object[];
                    resultArray[i] = convertDictionaryKeyToString(valueArray);
                }
                else if(srcArray[i] is Dictionary<object, object>)
                {
                    Dictionary<object, object> valueDic = srcArray[i] as Dictionary<object, object>;
                    resultArray[i] = convertDictionaryKeyToString(valueDic);
                }
                else
                {
                    // byte[] elements in an array are not decoded. Only dictionary keys reached
                    // through the dictionary overload become strings.
                    resultArray[i] = srcArray[i];
                }
            }

            return resultArray;
        }
    }

}
