/*
 * Declares the delegate types that request handlers call when a reply is finished, one type per
 * request kind. They come in three shapes: error only, error plus a typed reply, and error plus
 * the raw ResCommunicateData for requests without their own parsed type. When the reply parameter
 * is ref, the callback receives the invoking code's variable itself, so it may replace the object
 * that code holds.
 */
using System.Collections.Generic;

/// <summary>
/// 通信・マスタ情報アクセス 管理クラス
/// </summary>
public partial class CommunicateManager
{
    /// <summary>
    /// Completion callbacks of the remaining requests, beside the ones in
    /// CommunicateManager.DelegatesAndDispatch.cs. As there, error is 0 on success; the second
    /// argument is the parsed reply, if the request has one.
    /// </summary>
    public delegate void GetIdolTextSettingBySupportPointCallback(uint error, ref List<Idol.IdolTextSettingBySupportPoint> list);
    public delegate void GetItemShopProductListCallback(uint error, IxtaVel.ItemShopProductList list);
    public delegate void GetLayoutDataCallback(uint error, IxtaVel.ResGetLayoutData res);
    public delegate void GetLayoutDataSaveLoadCallback(uint error, IxtaVel.ResGetLayoutDataSaveLoad res);
    public delegate void GetNPCParamsCallback(uint error, IxtaVel.NPCParams res);
    public delegate void GetOthersUserDataCallback(uint error, IxtaVel.OthersUserData res);
    public delegate void GetPossessionFiniteItemListCallback(uint error, IxtaVel.PossessionFiniteItemList list);
    public delegate void GetPossessionFurnitureListCallback(uint error, IxtaVel.PossessionFurnitureList list);
    /// <summary>
    /// A ref delegate can only be invoked with an assignable variable as its second argument, not
    /// with a property or an expression, and any reassignment the callback makes is visible to the
    /// invoker after the call returns.
    /// </summary>
    public delegate void GetQuestListCallback(uint error, ref IxtaVel.QuestInfoList list);
    public delegate void GetQuestProgressCallback(uint error, ref IxtaVel.QuestProgressList list);
    public delegate void GetRankingForOutingListCallback(uint error, IxtaVel.RankingForOutingList list);
    public delegate void GetRecipeListCallback(uint error, IxtaVel.RecipeInfoList list);
    public delegate void GetRecommendItemListCallback(uint error, ref IxtaVel.RecommendItemList list);
    public delegate void GetRecordListCallback(uint error, IxtaVel.ResGetRecordList list);
    public delegate void GetSimpleUserDataCallback(uint error, IxtaVel.SimpleUserData res);
    /// <summary>
    /// getStageDataHandler invokes this with a ResGetStageData that is never null; its data member
    /// stays unset when the incoming error was nonzero, the table was missing or key 8449 was
    /// absent.
    /// </summary>
    public delegate void GetStageDataCallback(uint error, IxtaVel.ResGetStageData res);
    /// <summary>
    /// getStageQuestListHandler invokes this with a list object in every case. Error 20 means
    /// parsing threw partway through, and 57344 means the reply carried no table.
    /// </summary>
    public delegate void GetStageQuestListCallback(uint error, IxtaVel.ResStageQuestList list);
    public delegate void GetSystemDataCallback(uint error, IxtaVel.SystemData res);
    public delegate void GetTelopListCallback(uint error, IxtaVel.ResGetTelopList list);
    public delegate void GetTextureTblCallback(uint error, IxtaVel.ResGetTextureTbl res);
    public delegate void GetThemeCookingEventInfoCallback(uint error, ref ThemeCooking.ThemeCookingEventInfo res);
    public delegate void GetThemeCookingSettingDataCallback(uint error, ref ThemeCooking.ThemeCookingSettingData res);
    public delegate void GetUserDataCallback(uint error, IxtaVel.UserData res);
    public delegate void GetUserPresentListCallback(uint error, ref IxtaVel.PresentInfoList list);
    /// <summary>
    /// The Info, LocalQuest, MicroStorage, Script and SystemInfo delegates share one signature but
    /// are distinct types. An instance of one cannot be assigned to another, and a lambda or method
    /// group that fits two of them is ambiguous for overloads that differ only by those types.
    /// </summary>
    public delegate void InfoDeleteCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void InfoGetCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void InfoListCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void InfoReadCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void LocalQuestCompletionCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void LocalQuestListCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void MicroStorageLoadCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void MicroStorageSaveCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void NotifyEatFoodCallback(uint error, IxtaVel.ResNotifyEatFood res);
    /// <summary>
    /// Error-only delegates like this one carry no reply, so the callback learns only whether the
    /// request succeeded (0) or which code it failed with.
    /// </summary>
    public delegate void NotifyIdolSupportPointCallback(uint error);
    /// <summary>
    /// Stored by the SetCallback overload that takes this type, which overwrites any earlier
    /// callback of the same type.
    /// </summary>
    public delegate void NotifyStageQuestEndCallback(uint error, IxtaVel.ResNotifyStageQuestEnd res);
    /// <summary>
    /// The ResNotifyStageQuestStart it receives is never null, but the stage, boss_data and
    /// cond_data inside it may each be null, even with error 0.
    /// </summary>
    public delegate void NotifyStageQuestStartCallback(uint error, IxtaVel.ResNotifyStageQuestStart res);
    public delegate void NotifyThemeCookingBossDefeatCallback(uint error, ref ThemeCooking.ResNotifyThemeCookingBossDefeat res);
    public delegate void NotifyThemeCookingBossEnterCallback(uint error, ref ThemeCooking.ResNotifyThemeCookingBossEnter res);
    public delegate void PetitionFriendEntryCallback(uint error);
    public delegate void PurchaseSpecifiedExpansionLevelCallback(uint error, IxtaVel.PurchaseSpecifiedExpansionLevel res);
    public delegate void PutLayoutDataCallback(uint error, IxtaVel.ResPutLayoutData res);
    public delegate void PutLayoutDataSaveLoadCallback(uint error, IxtaVel.ResPutLayoutDataSaveLoad res);
    public delegate void ReadEventCallback(uint error, ref IxtaVel.ReadEventInfo res);
    public delegate void ReceiveUserPresentAllCallback(uint error, ref IxtaVel.ReceivePresentList list);
    public delegate void ReceiveUserPresentCallback(uint error);
    public delegate void RejectionFriendPendingCallback(uint error);
    public delegate void ReleaseBlackListCallback(uint error);
    public delegate void ReleaseFriendListCallback(uint error);
    public delegate void ReserveStageQuestStartCallback(uint error, IxtaVel.ResReserveStageQuestStart res);
    public delegate void ReserveUnlockLayoutSaveSlotCallback(uint error, Restaurant.LayoutEdit.ReserveUnlockLayoutSaveSlotResult res);
    public delegate void ReserveUserPresentAllCallback(uint error, ref IxtaVel.ReservePresentInfo res);
    public delegate void ScriptGetCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void ScriptSetCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void SetAPNSDeviceTokenCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void SetGCMRegistrationIDCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void SetPPRealBirthdayCallback(uint error);
    public delegate void SetPushNotificationFlagsCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void StartSkinshipCallback(uint error);
    public delegate void SystemInfoEnterTextCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void SystemInfoRareCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void SystemInfoRateCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void SystemInfoTensionCallback(uint error, IxtaVel.ResCommunicateData res);
    public delegate void UseFiniteItemConfirmCallback(uint error, IxtaVel.UseFiniteItemConfirm res);
    /// <summary>
    /// These reset-try-count variants reuse the reply types of UseFiniteItemConfirmCallback and
    /// UseFiniteItemReserveCallback, but as separate types they let that flow register its own
    /// callbacks.
    /// </summary>
    public delegate void UseFiniteItemConfirmForResetStageQuestTryCountCallback(uint error, IxtaVel.UseFiniteItemConfirm res);
    public delegate void UseFiniteItemReserveCallback(uint error, IxtaVel.UseFiniteItemReserve res);
    public delegate void UseFiniteItemReserveForResetStageQuestTryCountCallback(uint error, IxtaVel.UseFiniteItemReserve res);
}
