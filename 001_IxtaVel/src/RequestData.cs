/*
 * Wraps one network request of a chosen kind. The constructor maps a TYPE value to a concrete
 * NetCore.HttpRequest subclass, and the object then carries that request, a status, a timeout
 * timer, loose parameters and the completion delegate for its kind. A caller registers a delegate
 * through the SetCallback overload for its kind, stores arguments with SetParam, calls Setup to
 * mark it BUSY, and feeds elapsed time to AddTimer, which aborts a BUSY request after 305 seconds.
 * Results arrive through the typed *Callback methods: each checks HttpRequestManager.SetError,
 * forwards to the stored delegate and sets the flag IsComp reports. CancelCallback completes a
 * request with an error code and no server result.
 */
using NetCore;
using IxtaVel;

/// <summary>
/// Holds state for exactly one request kind. SetCallback writes only the delegate field that
/// belongs to m_eType, so the other delegate fields stay null for the object's lifetime.
/// </summary>
public class RequestData 
{
	
	// Type
	public enum TYPE : uint
	{
		/// <summary>
		/// Members take implicit uint values counted from zero in declaration order, so RECIPELIST
		/// is 0, NPCPARAM is 1 and RESTAURANT is 2. Inserting a member anywhere shifts the value of
		/// every member after it, MAX included.
		/// </summary>
		RECIPELIST,
		NPCPARAM,
		RESTAURANT,
		RESTAURANT_COOK,
		RESTAURANT_BONUS,
		RESTAURANT_LOGIN,
		EVENTLIST,
		ADDEVENT,
		READEVENT,
		IDOLEVENT,
		IDOLLIST,
		IDOLNICKNAME,
		SETNICKNAME,
		LAYOUTGET,
		LAYOUTPUT,
		TEXTURETBL,
		EATFOOD,
		AUTH_CREATE,
		AUTH_CONTINUE,
		AUTH_USE,
		USERDATA,
		USERDATA_CREATE,
		DOWNLOADDATA,
		DOWNLOADDATA_INFO,
		DOWNLOADDATA_TYPE,
		CHANGE_USERNAME,
		CHANGE_SHOPNAME,
		CHANGE_COMMENT_HELLO,
		CHANGE_COMMENT_EAT,
		CHANGE_COMMENT_WELCOME,
		CHANGE_COMMENT_GOODBY,
		FOOTPRINT,
		ACTIVEUSER_LIST,
		FURNITURE_LIST,
		BLACKLIST,
		BLACKLIST_ADD,
		BLACKLIST_RELEASE,
		FRIENDLIST,
		FRIENDENTRY_LIST,
		FRIENDPENDING_LIST,
		FRIENDOFFRIEND_LIST,
		FRIENDLIST_RELEASE,
		FRIEND_ENTRY,
		FRIEND_CANCEL,
		FRIEND_REJECT,
		FRIEND_APPROVAL,
		OTHER_USER,
		OTHER_USER_FCODE,
		BGM_LIST,
		QUEST_LIST,
		CHECK_QUEST,
		RECOMMEND_ITEM,
		TELOP_LIST,
		RANKING_FOR_OUTING,
		CERT_REGISTRY_CODE,
		RECORD_LIST,
		SYSTEM_VERSION,
		NOTIFYINFO_LIST,
		NOTIFYINFO_DATA,
		NOTIFYINFO_DELETE,
		FINITEITEM_LIST,
		POSSESSION_FINITEITEM_LIST,
		USERPRESENT_LIST,
		USERPRESENT_RECV,
		FINITEITEM_CONFIRM,
		FINITEITEM_RESERVE,
		SIMPLE_USERDATA,
		POSSESSION_FURNITURE_LIST,
		ITEMSHOP_PRODUCT_LIST,
		ITEMSHOP_PRODUCT_CONFIRM,
		ITEMSHOP_PRODUCT_RESERVE,
		CHECK_SPECIFIED_EXPANSION_LEVEL,
		PURCHASE_SPECIFIED_EXPANSION_LEVEL,
		EXCHANGE_FURNITURE_CONFIRM,
		EXCHANGE_FURNITURE_RESERVE,
		SYSTEM_DATA,
		JEWELSHOP_PRODUCT_LIST,
		PURCHASE_APPSTORE_RESERVE,
		PURCHASE_KIWISTORE_RESERVE,
		PURCHASE_APPSTORE_CONFIRM,
		PURCHASE_KIWISTORE_CONFIRM,
		CHANGE_SECURITYCODE,
		QUEST_PROGRESS,
		START_SKINSHIP,		// スキンシップ
		END_SKINSHIP,
		SET_REALBIRTHDAY,
		CHANGE_WALLET,
		PURCHASE_GOOGLESTORE_RESERVE,
		PURCHASE_GOOGLESTORE_CONFIRM,
		PURCHASE_APPSTORE_RESTORE,
		DRAW_GACHA,
		GET_GACHA_LIST,
		PURCHASE_GOOGLESTORE_RESTORE,
		ENTRY,	
		COMPOSITION_INFO,
		RECIPE_POWERUP,
		GET_STAGEQUEST_LIST,
		GET_STAGE_DATA,
		NOTIFY_STAGEQUEST_START,
		NOTIFY_STAGEQUEST_END,
		GET_GACHA_LOG,
		DRAW_GACHA_RESERVE,
		COMMUNICATE,
		IDOLEVENT_ALL,
		RESERVE_STAGEQUEST_START,
		COMP_DOWNLOAD_DATA,
		USERPRESENT_RESERVE_ALL,
		USERPRESENT_RECEIVE_ALL,
		EXCHANGE_FROM_FURNITURE_RESERVE,
		EXCHANGE_FROM_FURNITURE_CONFIRM,

		/// <summary>
		/// These are declared after the exchange members, so they take the values 110 and 111.
		/// Their handling still sits next to LAYOUTGET and LAYOUTPUT in the switches; only the
		/// position in the enum decides the number.
		/// </summary>
		LAYOUTGET_SAVE_LOAD,
		LAYOUTPUT_SAVE_LOAD,

		/// <summary>
		/// There are 112 members before it, so MAX equals 112. It has no case in the constructor
		/// switch, so constructing with MAX reaches the default branch, logs an error and leaves
		/// m_request null.
		/// </summary>
		MAX
	}

	
	// Status
	public enum STATUS : uint
	{
		/// <summary>
		/// IDLE is the value the constructor assigns. Setup moves the object to BUSY, and Cancel
		/// acts only while the status is BUSY. END and ERROR are never assigned in this class; they
		/// can only arrive through the public Status setter.
		/// </summary>
		IDLE,
		BUSY,
		END,
		ERROR,
	}

	/// <summary>
	/// Fixed at construction. It decides the request class, which SetCallback overload is accepted,
	/// the CancelCallback branch, and the type passed to HttpRequestManager.SetError.
	/// </summary>
	private TYPE m_eType;
	private STATUS m_eStatus;
	/// <summary>
	/// Created by the constructor for m_eType. It is null after Destroy or when the type fell into
	/// the default case, and Cancel then skips the HTTP abort.
	/// </summary>
	private NetCore.HttpRequest m_request;
	/// <summary>
	/// Completion flag. It is set at the end of CancelCallback, and at the end of each response
	/// callback that gets past the SetError check. While it is true, AddTimer stops counting.
	/// </summary>
	private bool m_isComp;
	private bool m_isReboot;
	/// <summary>
	/// Seconds accumulated by AddTimer since Setup or the last Cancel, compared against 305.0.
	/// </summary>
	private float m_fTimer;
	/// <summary>
	/// Set only by Cancel, after it has asked the request to stop. It halts AddTimer and is handed
	/// to HttpRequestManager.SetError by every response callback. Setup clears it.
	/// </summary>
	private bool m_isCanceled;
	/// <summary>
	/// A plain number for callers, read and written through ID. This class never reads it, and it
	/// stays 0 until set.
	/// </summary>
	private int m_nId;
	/// <summary>
	/// Arguments stored by SetParam and read back by index through GetParam; this class never
	/// interprets them.
	/// </summary>
	private object[] m_params;
	/// <summary>
	/// One delegate slot per request class, named after the request class it comes from. Several
	/// TYPE values can share one slot; for example, the four restaurant values share
	/// m_restaurantEventCallback.
	/// </summary>
	private ReqGetRecipeList.CompCbFunc m_recipeListCallback;
	private ReqGetEventList.CompCbFunc m_eventListCallback;
	private ReqGetNPCParams.CompCbFunc m_npcParamsCallback;
	private ReqNotifyRestaurantEvent.CompCbFunc m_restaurantEventCallback;
	private ReqAddEvent.CompCbFunc m_addEventCallback;
	private ReqReadEvent.CompCbFunc m_readEventCallback;
	private ReqGetIdolEvent.CompCbFunc m_idolEventCallback;
	private ReqGetIdolList.CompCbFunc m_idolListCallback;
	private ReqGetIdolNickname.CompCbFunc m_idolNicknameCallback;
	private ReqSetNickname.CompCbFunc m_setNicknameCallback;
	private ReqGetLayoutData.CompCbFunc m_getLayoutCallback;
	private ReqPutLayoutData.CompCbFunc m_putLayoutCallback;
	private ReqGetLayoutDataSaveLoad.CompCbFunc m_getLayoutSaveLoadCallback;
	private ReqPutLayoutDataSaveLoad.CompCbFunc m_putLayoutSaveLoadCallback;
	private ReqGetTextureTbl.CompCbFunc m_getTextureTblCallback;
	private ReqNotifyEatFood.CompCbFunc m_notifyEatFoodCallback;
	private ReqAuth.CompCbFunc m_authCallback;
	private ReqGetUserData.CompCbFunc m_userdataCallback;
	private ReqCreateUserData.CompCbFunc m_createUserdataCallback;
	private ReqGetDownloadData.CompCbFunc m_dldataCallback;
	private ReqGetDownloadDataInfo.CompCbFunc m_dldataInfoCallback;
	private ReqGetDownloadDataType.CompCbFunc m_dldataTypeCallback;
	private ReqChangeProfileData.CompCbFunc m_changeProfileDataCallback;
	private ReqGetFootprintList.CompCbFunc m_getFootprintListCallback;
	private ReqGetActiveUserList.CompCbFunc m_getActiveUserListCallback;
	private ReqGetFurnitureList.CompCbFunc m_getFurnitureListCallback;
	private ReqGetBlackList.CompCbFunc m_getBlackListCallback;
	private ReqAddBlackList.CompCbFunc m_addBlackListCallback;
	private ReqReleaseBlackList.CompCbFunc m_releaseBlackListCallback;
	private ReqGetFriendList.CompCbFunc m_getFriendListCallback;
	private ReqGetFriendEntryList.CompCbFunc m_getFriendEntryListCallback;
	private ReqGetFriendPendingList.CompCbFunc m_getFriendPendingListCallback;
	private ReqGetFriendOfFriendList.CompCbFunc m_getFriendOfFriendListCallback;
	private ReqReleaseFriendList.CompCbFunc m_releaseFriendListCallback;
	private ReqPetitionFriendEntry.CompCbFunc m_petitionFriendEntryCallback;
	private ReqCancelFriendEntry.CompCbFunc m_cancelFriendEntryCallback;
	private ReqRejectionFriendPending.CompCbFunc m_rejectionFriendPendingCallback;
	private ReqApprovalFriendPending.CompCbFunc m_approvalFriendPendingCallback;
	private ReqGetOthersUserData.CompCbFunc m_getOthersUserDataCallback;
	private ReqGetBGMList.CompCbFunc m_getBGMListCallback;
	private ReqGetQuestList.CompCbFunc m_getQuestListCallback;
	private ReqCheckQuest.CompCbFunc m_checkQuestCallback;
	private ReqGetRecommendItem.CompCbFunc m_getRecommendItemCallback;
	private ReqGetTelopList.CompCbFunc m_getTelopListCallback;
	private ReqGetRankingForOutingList.CompCbFunc m_getRankingForOutingListCallback;
	private ReqCertRegistryCode.CompCbFunc m_certRegistryCodeCallback;
	private ReqGetRecordList.CompCbFunc m_getRecordListCallBack;
	private ReqGetSystemVersion.CompCbFunc m_getSystemVersionCallback;
	private ReqGetNotifyInfoList.CompCbFunc m_getNotifyInfoListCallback;
	private ReqGetNotifyInfoData.CompCbFunc m_getNotifyInfoDataCallback;
	private ReqDeleteNotifyInfoData.CompCbFunc m_deleteNotifyInfoDataCallback;
	private ReqGetFiniteItemList.CompCbFunc m_getFiniteItemListCallback;
	private ReqGetPossessionFiniteItemList.CompCbFunc m_getPossessionFiniteItemListCallback;
	private ReqGetUserPresentList.CompCbFunc m_getUserPresentListCallback;
	private ReqReceiveUserPresent.CompCbFunc m_recvUserPresentCallback;
	private ReqUseFiniteItemConfirm.CompCbFunc m_useFiniteItemConfirmCallback;
	private ReqUseFiniteItemReserve.CompCbFunc m_useFiniteItemReserveCallback;
	private ReqGetSimpleUserData.CompCbFunc m_getSimpleUserDataCallback;
	private ReqGetPossessionFurnitureList.CompCbFunc m_getPossessionFurnitureListCallback;
	private ReqGetItemShopProductList.CompCbFunc m_getItemShopProductListCallback;
	private ReqExchangeItemShopProductReserve.CompCbFunc m_exchangeItemShopProductReserveCallback;
	private ReqExchangeItemShopProductConfirm.CompCbFunc m_exchangeItemShopProductConfirmCallback;
	private ReqCheckSpecifiedExpansionLevel.CompCbFunc m_checkSpecifiedExpansionLevelCallback;
	private ReqPurchaseSpecifiedExpansionLevel.CompCbFunc m_purchaseSpecifiedExpansionLevelCallback;
	private ReqExchangeFurnitureConfirm.CompCbFunc m_exchangeFurnitureConfirmCallback;
	private ReqExchangeFurnitureReserve.CompCbFunc m_exchangeFurnitureReserveCallback;
	private ReqGetSystemData.CompCbFunc m_getSystemDataCallback;
	private ReqGetJewelShopProductList.CompCbFunc m_getJewelShopProductListCallback;
	private ReqPurchaseAppStoreReserve.CompCbFunc m_purchaseAppStoreReserveCallback;
	private ReqPurchaseKiwiStoreReserve.CompCbFunc m_purchaseKiwiStoreReserveCallback;
	private ReqPurchaseAppStoreConfirm.CompCbFunc m_purchaseAppStoreConfirmCallback;
	private ReqPurchaseKiwiStoreConfirm.CompCbFunc m_purchaseKiwiStoreConfirmCallback;
	private ReqChangePPSecurityCode.CompCbFunc m_changePPSecurityCodeCallback;
	private ReqGetQuestProgress.CompCbFunc m_getQuestProgressCallback;
	private ReqStartSkinship.CompCbFunc m_startSkinshipCallback;
	private ReqEndSkinship.CompCbFunc m_endSkinshipCallback;
	private ReqSetPPRealBirthday.CompCbFunc m_setPPRealBirthdayCallback;
	private ReqChangeOtherWallet.CompCbFunc m_changeOtherWalletCallback;
	private ReqPurchaseGoogleStoreReserve.CompCbFunc m_purchaseGoogleStoreReserveCallback;
	private ReqPurchaseGoogleStoreConfirm.CompCbFunc m_purchaseGoogleStoreConfirmCallback;
	private ReqDrawGacha.CompCbFunc m_drawGachaCallback;
	private ReqGetGachaList.CompCbFunc m_getGachaListCallback;
	private ReqEntry.CompCbFunc m_entryCallback;
	private ReqGetCompositionInfo.CompCbFunc m_getCompositionInfoCallback;
	private ReqActRecipePowerUp.CompCbFunc m_actRecipePowerUpCallback;
	private ReqGetStageQuestList.CompCbFunc m_getStageQuestListCallback;
	private ReqGetStageData.CompCbFunc m_getStageDataCallback;
	private ReqNotifyStageQuestStart.CompCbFunc m_notifyStageQuestStartCallback;
	private ReqNotifyStageQuestEnd.CompCbFunc m_notifyStageQuestEndCallback;
	private ReqGetGachaLog.CompCbFunc m_getGachaLogCallback;
	private ReqDrawGachaReserve.CompCbFunc m_drawGachaReserveCallback;
	private ReqCommunicate.CompCbFunc m_communicateCallback;
	private ReqGetIdolEventAll.CompCbFunc m_getIdolEventAllCallback;
	private ReqReserveStageQuestStart.CompCbFunc m_reserveStageQuestCallback;
	private ReqCmpDownloadData.CompCbFunc m_compDownloadDataCallback;
	private ReqReserveUserPresentAll.CompCbFunc m_reserveUserPresentAllCallback;
	private ReqReceiveUserPresentAll.CompCbFunc m_recvUserPresentAllCallback;
	private ReqExchangeFromFurnitureReserve.CompCbFunc m_exchangeFromFurnitureReserveCallback;
	private ReqExchangeFromFurnitureConfirm.CompCbFunc m_exchangeFromFurnitureConfirmCallback;
	
	/// <summary>
	/// Picks the concrete request class for the given type and clears the matching delegate slot.
	/// Grouped case labels build the same class for several TYPE values, so those values differ
	/// afterwards only in m_eType. Fields the constructor does not assign keep the language
	/// defaults: m_isReboot and m_isCanceled are false, m_nId is 0 and m_params is null.
	/// </summary>
	public RequestData(TYPE type)
	{
		m_eType   = type;
		m_eStatus = STATUS.IDLE;
		m_isComp  = false;
		m_fTimer  = 0.0f;
		switch(m_eType)
		{
		case TYPE.RECIPELIST:
			m_request = new ReqGetRecipeList();
			m_recipeListCallback = null;
			break;

		case TYPE.EVENTLIST:
			m_request = new ReqGetEventList();
			m_eventListCallback = null;
			break;

		case TYPE.NPCPARAM:
			m_request = new ReqGetNPCParams();
			m_npcParamsCallback = null;
			break;

			// The four restaurant kinds share ReqNotifyRestaurantEvent and one delegate slot.
			// SetCallback and CancelCallback list the same four values, so a fifth kind has to be
			// added in all three places.
			case TYPE.RESTAURANT:
			case TYPE.RESTAURANT_COOK:
			case TYPE.RESTAURANT_BONUS:
			case TYPE.RESTAURANT_LOGIN:
			m_request = new ReqNotifyRestaurantEvent();
			m_restaurantEventCallback = null;
			break;

		case TYPE.ADDEVENT:
			m_request = new ReqAddEvent();
			m_addEventCallback = null;
			break;

		case TYPE.READEVENT:
			m_request = new ReqReadEvent();
			m_readEventCallback = null;
			break;

		case TYPE.IDOLEVENT:
			m_request = new ReqGetIdolEvent();
			m_idolEventCallback = null;
			break;

		case TYPE.IDOLLIST:
			m_request = new ReqGetIdolList();
			m_idolListCallback = null;
			break;

		case TYPE.IDOLNICKNAME:
			m_request = new ReqGetIdolNickname();
			m_idolNicknameCallback = null;
			break;

		case TYPE.SETNICKNAME:
			m_request = new ReqSetNickname();
			m_setNicknameCallback = null;
			break;

		case TYPE.LAYOUTGET:
			m_request = new ReqGetLayoutData();
			m_getLayoutCallback = null;
			break;

		case TYPE.LAYOUTPUT:
			m_request = new ReqPutLayoutData();
			m_putLayoutCallback = null;
			break;

		case TYPE.LAYOUTGET_SAVE_LOAD:
			m_request = new ReqGetLayoutDataSaveLoad();
			m_getLayoutSaveLoadCallback = null;
			break;

		case TYPE.LAYOUTPUT_SAVE_LOAD:
			m_request = new ReqPutLayoutDataSaveLoad();
			m_putLayoutSaveLoadCallback = null;
			break;

		case TYPE.TEXTURETBL:
			m_request = new ReqGetTextureTbl();
			m_getTextureTblCallback = null;
			break;

		case TYPE.EATFOOD:
			m_request = new ReqNotifyEatFood();
			m_notifyEatFoodCallback = null;
			break;

		// All three auth kinds build ReqAuth. After this point only m_eType tells them apart.
		case TYPE.AUTH_CREATE:
		case TYPE.AUTH_CONTINUE:
		case TYPE.AUTH_USE:
			m_request = new ReqAuth();
			m_authCallback = null;
			break;

		case TYPE.USERDATA:
			m_request = new ReqGetUserData();
			m_userdataCallback = null;
			break;

		case TYPE.USERDATA_CREATE:
			m_request = new ReqCreateUserData();
			m_createUserdataCallback = null;
			break;

		case TYPE.DOWNLOADDATA:
			m_request = new ReqGetDownloadData();
			m_dldataCallback = null;
			break;

		case TYPE.DOWNLOADDATA_INFO:
			m_request = new ReqGetDownloadDataInfo();
			m_dldataInfoCallback = null;
			break;

		case TYPE.DOWNLOADDATA_TYPE:
			m_request = new ReqGetDownloadDataType();
			m_dldataTypeCallback = null;
			break;


		// All six profile-change kinds share ReqChangeProfileData and a delegate that receives
		// nothing but the error code.
		case TYPE.CHANGE_USERNAME:
		case TYPE.CHANGE_SHOPNAME:   
		case TYPE.CHANGE_COMMENT_HELLO:
		case TYPE.CHANGE_COMMENT_EAT:
		case TYPE.CHANGE_COMMENT_WELCOME:
		case TYPE.CHANGE_COMMENT_GOODBY:
			m_request = new ReqChangeProfileData();
			m_changeProfileDataCallback = null;
			break;

		case TYPE.FOOTPRINT:
			m_request = new ReqGetFootprintList ();
			m_getFootprintListCallback = null;
			break;

		case TYPE.ACTIVEUSER_LIST:
			m_request = new ReqGetActiveUserList ();
			m_getActiveUserListCallback = null;
			break;

		case TYPE.FURNITURE_LIST:
			m_request = new ReqGetFurnitureList ();
			m_getFurnitureListCallback = null;
			break;

		case TYPE.BLACKLIST:
			m_request = new ReqGetBlackList ();
			m_getBlackListCallback = null;
			break;

		case TYPE.BLACKLIST_ADD:
			m_request = new ReqAddBlackList ();
			m_addBlackListCallback = null;
			break;

		case TYPE.BLACKLIST_RELEASE:
			m_request = new ReqReleaseBlackList ();
			m_releaseBlackListCallback = null;
			break;

		case TYPE.FRIENDLIST:
			m_request = new ReqGetFriendList ();
			m_getFriendListCallback = null;
			break;

		case TYPE.FRIENDENTRY_LIST:
			m_request = new ReqGetFriendEntryList ();
			m_getFriendEntryListCallback = null;
			break;

		case TYPE.FRIENDPENDING_LIST:
			m_request = new ReqGetFriendPendingList ();
			m_getFriendPendingListCallback = null;
			break;

		case TYPE.FRIENDOFFRIEND_LIST:
			m_request = new ReqGetFriendOfFriendList ();
			m_getFriendOfFriendListCallback = null;
			break;

		case TYPE.FRIENDLIST_RELEASE:
			m_request = new ReqReleaseFriendList ();
			m_releaseFriendListCallback = null;
			break;
		
		case TYPE.FRIEND_ENTRY:
			m_request = new ReqPetitionFriendEntry ();
			m_petitionFriendEntryCallback = null;
			break;

		case TYPE.FRIEND_CANCEL:
			m_request = new ReqCancelFriendEntry ();
			m_cancelFriendEntryCallback = null;
			break;

		case TYPE.FRIEND_REJECT:
			m_request = new ReqRejectionFriendPending ();
			m_rejectionFriendPendingCallback = null;
			break;

		case TYPE.FRIEND_APPROVAL:
			m_request = new ReqApprovalFriendPending ();
			m_approvalFriendPendingCallback = null;
			break;

		// OTHER_USER and OTHER_USER_FCODE share ReqGetOthersUserData and one delegate slot.
		case TYPE.OTHER_USER:
		case TYPE.OTHER_USER_FCODE:
			m_request = new ReqGetOthersUserData ();
			m_getOthersUserDataCallback = null;
			break;

		case TYPE.BGM_LIST:
			m_request = new ReqGetBGMList ();
			m_getBGMListCallback = null;
			break;

		case TYPE.QUEST_LIST:
			m_request = new ReqGetQuestList ();
			m_getQuestListCallback = null;
			break;

		case TYPE.CHECK_QUEST:
			m_request = new ReqCheckQuest ();
			m_checkQuestCallback = null;
			break;

		case TYPE.RECOMMEND_ITEM:
			m_request = new ReqGetRecommendItem ();
			m_getRecommendItemCallback = null;
			break;

		case TYPE.TELOP_LIST:
			m_request = new ReqGetTelopList ();
			m_getTelopListCallback = null;
			break;

		case TYPE.RANKING_FOR_OUTING:
			m_request = new ReqGetRankingForOutingList ();
			m_getRankingForOutingListCallback = null;
			break;

		case TYPE.CERT_REGISTRY_CODE:
			m_request = new ReqCertRegistryCode ();
			m_certRegistryCodeCallback = null;
			break;

		case TYPE.RECORD_LIST:
			m_request = new ReqGetRecordList ();
			m_getRecordListCallBack = null;
			break;

		case TYPE.SYSTEM_VERSION:
			m_request = new ReqGetSystemVersion ();
			m_getSystemVersionCallback = null;
			break;

		case TYPE.NOTIFYINFO_LIST:
			m_request = new ReqGetNotifyInfoList ();
			m_getNotifyInfoListCallback = null;
			break;

		case TYPE.NOTIFYINFO_DATA:
			m_request = new ReqGetNotifyInfoData ();
			m_getNotifyInfoDataCallback = null;
			break;

		case TYPE.NOTIFYINFO_DELETE:
			m_request = new ReqDeleteNotifyInfoData ();
			m_deleteNotifyInfoDataCallback = null;
			break;

		case TYPE.FINITEITEM_LIST:
			m_request = new ReqGetFiniteItemList ();
			m_getFiniteItemListCallback = null;
			break;

		case TYPE.POSSESSION_FINITEITEM_LIST:
			m_request = new ReqGetPossessionFiniteItemList ();
			m_getPossessionFiniteItemListCallback = null;
			break;

		case TYPE.USERPRESENT_LIST:
			m_request = new ReqGetUserPresentList ();
			m_getUserPresentListCallback = null;
			break;

		case TYPE.USERPRESENT_RECV:
			m_request = new ReqReceiveUserPresent ();
			m_recvUserPresentCallback = null;
			break;

		case TYPE.FINITEITEM_CONFIRM:
			m_request = new ReqUseFiniteItemConfirm ();
			m_useFiniteItemConfirmCallback = null;
			break;

		case TYPE.FINITEITEM_RESERVE:
			m_request = new ReqUseFiniteItemReserve ();
			m_useFiniteItemReserveCallback = null;
			break;

		case TYPE.SIMPLE_USERDATA:
			m_request = new ReqGetSimpleUserData ();
			m_getSimpleUserDataCallback = null;
			break;

		case TYPE.POSSESSION_FURNITURE_LIST:
			m_request = new ReqGetPossessionFurnitureList ();
			m_getPossessionFurnitureListCallback = null;
			break;

		case TYPE.ITEMSHOP_PRODUCT_LIST:
			m_request = new ReqGetItemShopProductList ();
			m_getItemShopProductListCallback = null;
			break;

		case TYPE.ITEMSHOP_PRODUCT_CONFIRM:
			m_request = new ReqExchangeItemShopProductConfirm ();
			m_exchangeItemShopProductConfirmCallback = null;
			break;

		case TYPE.ITEMSHOP_PRODUCT_RESERVE:
			m_request = new ReqExchangeItemShopProductReserve ();
			m_exchangeItemShopProductReserveCallback = null;
			break;

		case TYPE.CHECK_SPECIFIED_EXPANSION_LEVEL:
			m_request = new ReqCheckSpecifiedExpansionLevel ();
			m_checkSpecifiedExpansionLevelCallback = null;
			break;

		case TYPE.PURCHASE_SPECIFIED_EXPANSION_LEVEL:
			m_request = new ReqPurchaseSpecifiedExpansionLevel ();
			m_purchaseSpecifiedExpansionLevelCallback = null;
			break;

		case TYPE.EXCHANGE_FURNITURE_CONFIRM:
			m_request = new ReqExchangeFurnitureConfirm ();
			m_exchangeFurnitureConfirmCallback = null;
			break;

		case TYPE.EXCHANGE_FURNITURE_RESERVE:
			m_request = new ReqExchangeFurnitureReserve ();
			m_exchangeFurnitureReserveCallback = null;
			break;

		case TYPE.SYSTEM_DATA:
			m_request = new ReqGetSystemData ();
			m_getSystemDataCallback = null;
			break;

		case TYPE.JEWELSHOP_PRODUCT_LIST:
			m_request = new ReqGetJewelShopProductList ();
			m_getJewelShopProductListCallback = null;
			break;

		// The restore kind reuses the reserve request class and the reserve delegate slot. A
		// restore therefore registers a delegate of the reserve delegate type.
		case TYPE.PURCHASE_APPSTORE_RESERVE:
		case TYPE.PURCHASE_APPSTORE_RESTORE:
			m_request = new ReqPurchaseAppStoreReserve ();
			m_purchaseAppStoreReserveCallback = null;
			break;

		case TYPE.PURCHASE_KIWISTORE_RESERVE:
			m_request = new ReqPurchaseKiwiStoreReserve ();
			m_purchaseKiwiStoreReserveCallback = null;
			break;

		case TYPE.PURCHASE_APPSTORE_CONFIRM:
			m_request = new ReqPurchaseAppStoreConfirm ();
			m_purchaseAppStoreConfirmCallback = null;
			break;

		case TYPE.PURCHASE_KIWISTORE_CONFIRM:
			m_request = new ReqPurchaseKiwiStoreConfirm ();
			m_purchaseKiwiStoreConfirmCallback = null;
			break;

		case TYPE.CHANGE_SECURITYCODE:
			m_request = new ReqChangePPSecurityCode ();
			m_changePPSecurityCodeCallback = null;
			break;

		case TYPE.QUEST_PROGRESS:
			m_request = new ReqGetQuestProgress ();
			m_getQuestProgressCallback = null;
			break;

		case TYPE.START_SKINSHIP:
			m_request = new ReqStartSkinship ();
			m_startSkinshipCallback = null;
			break;

		case TYPE.END_SKINSHIP:
			m_request = new ReqEndSkinship ();
			m_endSkinshipCallback = null;
			break;

		case TYPE.COMPOSITION_INFO:
				m_request = new ReqGetCompositionInfo ();
				m_getCompositionInfoCallback = null;
				break;

		case TYPE.RECIPE_POWERUP:
				m_request = new ReqActRecipePowerUp ();
				m_actRecipePowerUpCallback = null;
				break;

		case TYPE.SET_REALBIRTHDAY:
			m_request = new ReqSetPPRealBirthday();
			m_setPPRealBirthdayCallback = null;
			break;

		case TYPE.CHANGE_WALLET:
			m_request = new ReqChangeOtherWallet();
			m_changeOtherWalletCallback = null;
			break;

		// As with the App Store pair, the Google Play restore kind shares the reserve class and
		// the reserve delegate type.
		case TYPE.PURCHASE_GOOGLESTORE_RESERVE:
		case TYPE.PURCHASE_GOOGLESTORE_RESTORE:
			m_request = new ReqPurchaseGoogleStoreReserve ();
			m_purchaseGoogleStoreReserveCallback = null;
			break;

		case TYPE.PURCHASE_GOOGLESTORE_CONFIRM:
			m_request = new ReqPurchaseGoogleStoreConfirm ();
			m_purchaseGoogleStoreConfirmCallback = null;
			break;

		case TYPE.ENTRY:
			m_request = new ReqEntry ();
			m_entryCallback = null;
			break;

		case TYPE.DRAW_GACHA:
			m_request = new ReqDrawGacha ();
			m_drawGachaCallback = null;
			break;

		case TYPE.GET_GACHA_LIST:
			m_request = new ReqGetGachaList ();
			m_getGachaListCallback = null;
			break;

		case TYPE.GET_STAGEQUEST_LIST:
			m_request = new ReqGetStageQuestList ();
			m_getStageQuestListCallback = null;
			break;

		case TYPE.GET_STAGE_DATA:
			m_request = new ReqGetStageData ();
			m_getStageDataCallback = null;
			break;

		case TYPE.NOTIFY_STAGEQUEST_START:
			m_request = new ReqNotifyStageQuestStart ();
			m_notifyStageQuestStartCallback = null;
			break;

		case TYPE.NOTIFY_STAGEQUEST_END:
			m_request = new ReqNotifyStageQuestEnd ();
			m_notifyStageQuestEndCallback = null;
			break;

		case TYPE.GET_GACHA_LOG:
			m_request = new ReqGetGachaLog ();
			m_getGachaLogCallback = null;
			break;

		case TYPE.DRAW_GACHA_RESERVE:
			m_request = new ReqDrawGachaReserve ();
			m_drawGachaReserveCallback = null;
			break;

		case TYPE.COMMUNICATE:
			m_request = new ReqCommunicate ();
			m_communicateCallback = null;
			break;

		case TYPE.IDOLEVENT_ALL:
			m_request = new ReqGetIdolEventAll ();
			m_getIdolEventAllCallback = null;
			break;

		case TYPE.RESERVE_STAGEQUEST_START:
			m_request = new ReqReserveStageQuestStart();
			m_restaurantEventCallback = null;
			break;

		case TYPE.COMP_DOWNLOAD_DATA:
			m_request = new ReqCmpDownloadData();
			m_compDownloadDataCallback = null;
			break;

		case TYPE.USERPRESENT_RESERVE_ALL:
			m_request = new ReqReserveUserPresentAll();
			m_reserveUserPresentAllCallback = null;
			break;

		case TYPE.USERPRESENT_RECEIVE_ALL:
			m_request = new ReqReceiveUserPresentAll();
			m_recvUserPresentAllCallback = null;
			break;

		case TYPE.EXCHANGE_FROM_FURNITURE_RESERVE:
			m_request = new ReqExchangeFromFurnitureReserve();
			m_exchangeFromFurnitureReserveCallback = null;
			break;

		case TYPE.EXCHANGE_FROM_FURNITURE_CONFIRM:
			m_request = new ReqExchangeFromFurnitureConfirm();
			m_exchangeFromFurnitureConfirmCallback = null;
			break;

		// Reached by MAX, or by any value cast into TYPE outside the declared members. The object
		// still exists, but Request returns null, Cancel skips the HTTP abort, and CancelCallback
		// lands in its own default branch.
		default:
			DebugUtil.LogError("RequestData::ctor() : invalid request type");
			m_request = null;
			break;
		}
	}
	
	
	/// <summary>
	/// Read-only, because the request class and the delegate slot were both chosen from this value
	/// at construction.
	/// </summary>
	public TYPE Type
	{
		get { return m_eType; }
	}
	
	
	/// <summary>
	/// The public setter lets outside code move the state, for example to END or ERROR. Cancel
	/// reads it and aborts only while it equals BUSY.
	/// </summary>
	public STATUS Status
	{
		get { return m_eStatus; }
		set { m_eStatus = value; }
	}
	
	
	/// <summary>
	/// Returns the request built by the constructor; null after Destroy or for an unmatched type.
	/// </summary>
	public NetCore.HttpRequest Request
	{
		get { return m_request; }
	}

	/// <summary>
	/// A stored flag with no use inside this class. It starts false, and neither Setup nor Destroy
	/// touches it.
	/// </summary>
	public bool Reboot
	{
		get { return m_isReboot; }
		set { m_isReboot = value; }
	}

	/// <summary>
	/// A caller-assigned number that starts at 0. Clone copies it along with every other field.
	/// </summary>
	public int ID
	{
		get { return m_nId; }
		set { m_nId = value; }
	}


	/// <summary>
	/// Prepares the object for a send: it clears the cancel flag and the timer, then marks the
	/// object BUSY so a later timeout can abort it. Call this before the timer matters: if 305
	/// seconds pass while the status is still IDLE, Cancel only resets the timer.
	/// </summary>
	public void Setup()
	{
		m_isCanceled = false;
		m_fTimer = 0.0f;
		this.Status = STATUS.BUSY;
	}

	
	/// <summary>
	/// Advances the timeout clock by dt seconds. Counting stops once the object is complete or
	/// cancelled. Example: at dt = 0.016 the sum passes 305.0 after about 19063 calls, roughly five
	/// minutes, and then Cancel runs.
	/// </summary>
	public void AddTimer(float dt)
	{
		if(m_isComp || m_isCanceled) return;

		m_fTimer += dt;
		// The comparison is >=, so landing exactly on 305.0 also triggers Cancel. Cancel resets
		// the timer to zero, so when the status was not BUSY the count starts over, and another
		// 305 seconds pass before the next attempt.
		if(m_fTimer >= 305.0f)
		{
			this.Cancel();
		}
	}

	
	/// <summary>
	/// True only after a timeout actually aborted a BUSY request. The response callbacks pass this
	/// flag to HttpRequestManager.SetError.
	/// </summary>
	public bool IsCanceled()
	{
		return m_isCanceled;
	}
	
	
	/// <summary>
	/// Private, and reached only from AddTimer. It asks the request to abort and records the
	/// cancellation. It does not change Status, set the completion flag or call any delegate;
	/// completing the object is left to CancelCallback or to a response callback.
	/// </summary>
	private void Cancel()
	{
		// Both conditions must hold: a missing request cannot be aborted, and a request that is
		// not BUSY is left alone. Not BUSY means IDLE before Setup, or another state set through
		// Status. The warning logs the type and the elapsed time to two decimals, for example
		// 305.01 for a sum of 305.008.
		if(m_request != null && this.Status == RequestData.STATUS.BUSY) {
			m_request.CancelHttpRequest();
			m_isCanceled = true;
			DebugUtil.LogWarning("CancelRequest:" + m_eType + ":" + m_fTimer.ToString("f2"));
		}

		// The reset runs on both paths. A skipped abort therefore restarts the 305-second window
		// instead of retrying on every later AddTimer call.
		m_fTimer = 0.0f;
	}
	
	
	/// <summary>
	/// Reports whether a result or a cancellation has been delivered to this object. CancelCallback
	/// sets it, and so does each response callback that passes the SetError check.
	/// </summary>
	public bool IsComp()
	{
		return m_isComp;
	}
	
	
	/// <summary>
	/// MemberwiseClone makes a shallow copy. The clone gets its own copies of the value fields
	/// (type, status, timer, flags and ID), but it shares the same request object, parameter array
	/// and delegate instances. Destroy on one copy leaves the other copy's references in place, yet
	/// both still point at one request, so aborting it affects both. The result is typed object and
	/// must be cast back to RequestData.
	/// </summary>
	public object Clone()
	{
		return this.MemberwiseClone();
	}
	
	
	/// <summary>
	/// Drops the references to the request and the parameters without aborting anything. Afterwards
	/// Request and every GetParam call return null, and Cancel finds nothing to abort. Type,
	/// status, flags and delegates are kept.
	/// </summary>
	public void Destroy()
	{
		m_request = null;
		m_params = null;
	}

	
	/// <summary>
	/// With params syntax, SetParam(a, b) stores a new two-element array and SetParam() stores an
	/// empty array. A single null argument binds to the array itself and leaves m_params null. Each
	/// call replaces the previous array rather than appending to it.
	/// </summary>
	public void SetParam(params object[] parameters)
	{
		m_params = parameters;
	}
	
	
	/// <summary>
	/// Returns the argument stored at idx, or null when no array was stored or idx is past the end.
	/// With three stored values, GetParam(2) gives the third one and GetParam(3) gives null. A
	/// stored null looks the same as a missing index. The bounds test covers only the upper end, so
	/// idx must not be negative.
	/// </summary>
	public object GetParam(int idx)
	{
		if(m_params != null && m_params.Length > idx){
			return m_params[idx];
		}
		return null;
	}


	/// <summary>
	/// The compiler picks each SetCallback overload by its delegate type. The overload stores the
	/// delegate only when m_eType is the kind that delegate belongs to; otherwise the call is
	/// silently ignored, so registering a recipe-list delegate on an EVENTLIST object leaves it
	/// with no callback. A repeated call replaces the earlier delegate, and passing null clears it.
	/// </summary>
	public void SetCallback(ReqGetRecipeList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.RECIPELIST){
			m_recipeListCallback = func;
		}
	}
	
	public void SetCallback(ReqGetEventList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.EVENTLIST){
			m_eventListCallback = func;
		}
	}
	
	public void SetCallback(ReqGetNPCParams.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.NPCPARAM){
			m_npcParamsCallback = func;
		}
	}
	
		/// <summary>
		/// Accepts any of the four restaurant kinds, matching the grouped constructor case that
		/// built ReqNotifyRestaurantEvent for them.
		/// </summary>
		public void SetCallback(ReqNotifyRestaurantEvent.CompCbFunc func)
	{
			if(m_eType == RequestData.TYPE.RESTAURANT
				|| m_eType == RequestData.TYPE.RESTAURANT_COOK
				|| m_eType == RequestData.TYPE.RESTAURANT_BONUS
				|| m_eType == RequestData.TYPE.RESTAURANT_LOGIN
				)
		{
			m_restaurantEventCallback = func;
		}
	}
	
	public void SetCallback(ReqAddEvent.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.ADDEVENT){
			m_addEventCallback = func;
		}
	}
	
	public void SetCallback(ReqReadEvent.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.READEVENT){
			m_readEventCallback = func;
		}
	}
	
	public void SetCallback(ReqGetIdolEvent.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.IDOLEVENT){
			m_idolEventCallback = func;
		}
	}
	
	public void SetCallback(ReqGetIdolList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.IDOLLIST){
			m_idolListCallback = func;
		}
	}
	
	public void SetCallback(ReqGetIdolNickname.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.IDOLNICKNAME){
			m_idolNicknameCallback = func;
		}
	}
	
	public void SetCallback(ReqSetNickname.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.SETNICKNAME){
			m_setNicknameCallback = func;
		}
	}
	
	public void SetCallback(ReqGetLayoutData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.LAYOUTGET){
			m_getLayoutCallback = func;
		}
	}
	
	public void SetCallback(ReqPutLayoutData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.LAYOUTPUT){
			m_putLayoutCallback = func;
		}
	}

	public void SetCallback(ReqGetLayoutDataSaveLoad.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.LAYOUTGET_SAVE_LOAD){
			m_getLayoutSaveLoadCallback = func;
		}
	}
	
	public void SetCallback(ReqPutLayoutDataSaveLoad.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.LAYOUTPUT_SAVE_LOAD){
			m_putLayoutSaveLoadCallback = func;
		}
	}

	public void SetCallback(ReqGetTextureTbl.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.TEXTURETBL){
			m_getTextureTblCallback = func;
		}
	}
	
	public void SetCallback(ReqNotifyEatFood.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.EATFOOD){
			m_notifyEatFoodCallback = func;
		}
	}
	
	/// <summary>
	/// Accepts all three auth kinds, mirroring the shared ReqAuth case in the constructor.
	/// </summary>
	public void SetCallback(ReqAuth.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.AUTH_CREATE
		   || m_eType == RequestData.TYPE.AUTH_CONTINUE
		   || m_eType == RequestData.TYPE.AUTH_USE){
			m_authCallback = func;
		}
	}

	public void SetCallback(ReqGetUserData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.USERDATA){
			m_userdataCallback = func;
		}
	}
	
	public void SetCallback(ReqCreateUserData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.USERDATA_CREATE){
			m_createUserdataCallback = func;
		}
	}
	
	/// <summary>
	/// The delegate stored here takes its byte array by ref. Both GetDownloadDataCallback and
	/// CancelCallback call it that way.
	/// </summary>
	public void SetCallback(ReqGetDownloadData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.DOWNLOADDATA){
			m_dldataCallback = func;
		}
	}

	public void SetCallback(ReqGetDownloadDataInfo.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.DOWNLOADDATA_INFO){
			m_dldataInfoCallback = func;
		}
	}

	public void SetCallback(ReqGetDownloadDataType.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.DOWNLOADDATA_TYPE){
			m_dldataTypeCallback = func;
		}
	}

	/// <summary>
	/// The six profile kinds have to be listed identically here, in the constructor and in
	/// CancelCallback. A kind missing from this list makes registration a no-op for that kind.
	/// </summary>
	public void SetCallback(ReqChangeProfileData.CompCbFunc func)
	{
		if(    m_eType == RequestData.TYPE.CHANGE_USERNAME
			|| m_eType == RequestData.TYPE.CHANGE_SHOPNAME
			|| m_eType == RequestData.TYPE.CHANGE_COMMENT_HELLO
			|| m_eType == RequestData.TYPE.CHANGE_COMMENT_EAT
			|| m_eType == RequestData.TYPE.CHANGE_COMMENT_WELCOME
			|| m_eType == RequestData.TYPE.CHANGE_COMMENT_GOODBY){
			m_changeProfileDataCallback = func;
		}
	}

	public void SetCallback(ReqGetFootprintList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FOOTPRINT){
			m_getFootprintListCallback = func;
		}
	}

	public void SetCallback(ReqGetActiveUserList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.ACTIVEUSER_LIST){
			m_getActiveUserListCallback = func;
		}
	}

	public void SetCallback(ReqGetFurnitureList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FURNITURE_LIST){
			m_getFurnitureListCallback = func;
		}
	}

	public void SetCallback(ReqGetBlackList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.BLACKLIST){
			m_getBlackListCallback = func;
		}
	}

	public void SetCallback(ReqAddBlackList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.BLACKLIST_ADD){
			m_addBlackListCallback = func;
		}
	}

	public void SetCallback(ReqReleaseBlackList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.BLACKLIST_RELEASE){
			m_releaseBlackListCallback = func;
		}
	}

	public void SetCallback(ReqGetFriendList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIENDLIST){
			m_getFriendListCallback = func;
		}
	}

	public void SetCallback(ReqGetFriendEntryList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIENDENTRY_LIST){
			m_getFriendEntryListCallback = func;
		}
	}

	public void SetCallback(ReqGetFriendPendingList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIENDPENDING_LIST){
			m_getFriendPendingListCallback = func;
		}
	}

	public void SetCallback(ReqGetFriendOfFriendList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIENDOFFRIEND_LIST){
			m_getFriendOfFriendListCallback = func;
		}
	}

	public void SetCallback(ReqReleaseFriendList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIENDLIST_RELEASE){
			m_releaseFriendListCallback = func;
		}
	}

	public void SetCallback(ReqPetitionFriendEntry.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIEND_ENTRY){
			m_petitionFriendEntryCallback = func;
		}
	}

	public void SetCallback(ReqCancelFriendEntry.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIEND_CANCEL){
			m_cancelFriendEntryCallback = func;
		}
	}

	public void SetCallback(ReqRejectionFriendPending.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIEND_REJECT){
			m_rejectionFriendPendingCallback = func;
		}
	}

	public void SetCallback(ReqApprovalFriendPending.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FRIEND_APPROVAL){
			m_approvalFriendPendingCallback = func;
		}
	}

	/// <summary>
	/// Both other-user kinds register the same delegate type into one slot.
	/// </summary>
	public void SetCallback(ReqGetOthersUserData.CompCbFunc func)
	{
		if(    m_eType == RequestData.TYPE.OTHER_USER
			|| m_eType == RequestData.TYPE.OTHER_USER_FCODE){
			m_getOthersUserDataCallback = func;
		}
	}

	public void SetCallback(ReqGetBGMList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.BGM_LIST){
			m_getBGMListCallback = func;
		}
	}

	public void SetCallback(ReqGetQuestList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.QUEST_LIST){
			m_getQuestListCallback = func;
		}
	}

	public void SetCallback(ReqCheckQuest.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.CHECK_QUEST){
			m_checkQuestCallback = func;
		}
	}

	public void SetCallback(ReqGetRecommendItem.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.RECOMMEND_ITEM){
			m_getRecommendItemCallback = func;
		}
	}

	public void SetCallback(ReqGetTelopList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.TELOP_LIST){
			m_getTelopListCallback = func;
		}
	}

	public void SetCallback(ReqGetRankingForOutingList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.RANKING_FOR_OUTING){
			m_getRankingForOutingListCallback = func;
		}
	}

	public void SetCallback(ReqCertRegistryCode.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.CERT_REGISTRY_CODE){
			m_certRegistryCodeCallback = func;
		}
	}

	public void SetCallback(ReqGetRecordList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.RECORD_LIST){
			m_getRecordListCallBack = func;
		}
	}

	public void SetCallback(ReqGetSystemVersion.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.SYSTEM_VERSION){
			m_getSystemVersionCallback = func;
		}
	}

	public void SetCallback(ReqGetNotifyInfoList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.NOTIFYINFO_LIST){
			m_getNotifyInfoListCallback = func;
		}
	}

	public void SetCallback(ReqGetNotifyInfoData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.NOTIFYINFO_DATA){
			m_getNotifyInfoDataCallback = func;
		}
	}

	public void SetCallback(ReqDeleteNotifyInfoData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.NOTIFYINFO_DELETE){
			m_deleteNotifyInfoDataCallback = func;
		}
	}

	public void SetCallback(ReqGetFiniteItemList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FINITEITEM_LIST){
			m_getFiniteItemListCallback = func;
		}
	}

	public void SetCallback(ReqGetPossessionFiniteItemList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.POSSESSION_FINITEITEM_LIST){
			m_getPossessionFiniteItemListCallback = func;
		}
	}

	public void SetCallback(ReqGetUserPresentList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.USERPRESENT_LIST){
			m_getUserPresentListCallback = func;
		}
	}

	public void SetCallback(ReqReceiveUserPresent.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.USERPRESENT_RECV){
			m_recvUserPresentCallback = func;
		}
	}

	public void SetCallback(ReqUseFiniteItemConfirm.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FINITEITEM_CONFIRM){
			m_useFiniteItemConfirmCallback = func;
		}
	}

	public void SetCallback(ReqUseFiniteItemReserve.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.FINITEITEM_RESERVE){
			m_useFiniteItemReserveCallback = func;
		}
	}

	public void SetCallback(ReqGetSimpleUserData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.SIMPLE_USERDATA){
			m_getSimpleUserDataCallback = func;
		}
	}

	public void SetCallback(ReqGetPossessionFurnitureList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.POSSESSION_FURNITURE_LIST){
			m_getPossessionFurnitureListCallback = func;
		}
	}

	public void SetCallback(ReqGetItemShopProductList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.ITEMSHOP_PRODUCT_LIST){
			m_getItemShopProductListCallback = func;
		}
	}

	public void SetCallback(ReqExchangeItemShopProductConfirm.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.ITEMSHOP_PRODUCT_CONFIRM){
			m_exchangeItemShopProductConfirmCallback = func;
		}
	}

	public void SetCallback(ReqExchangeItemShopProductReserve.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.ITEMSHOP_PRODUCT_RESERVE){
			m_exchangeItemShopProductReserveCallback = func;
		}
	}

	public void SetCallback(ReqCheckSpecifiedExpansionLevel.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.CHECK_SPECIFIED_EXPANSION_LEVEL){
			m_checkSpecifiedExpansionLevelCallback = func;
		}
	}

	public void SetCallback(ReqPurchaseSpecifiedExpansionLevel.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.PURCHASE_SPECIFIED_EXPANSION_LEVEL){
			m_purchaseSpecifiedExpansionLevelCallback = func;
		}
	}

	public void SetCallback(ReqExchangeFurnitureConfirm.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.EXCHANGE_FURNITURE_CONFIRM){
			m_exchangeFurnitureConfirmCallback = func;
		}
	}

	public void SetCallback(ReqExchangeFurnitureReserve.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.EXCHANGE_FURNITURE_RESERVE){
			m_exchangeFurnitureReserveCallback = func;
		}
	}

	public void SetCallback(ReqGetSystemData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.SYSTEM_DATA){
			m_getSystemDataCallback = func;
		}
	}

	public void SetCallback(ReqGetJewelShopProductList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.JEWELSHOP_PRODUCT_LIST){
			m_getJewelShopProductListCallback = func;
		}
	}

	/// <summary>
	/// RESTORE is accepted alongside RESERVE because the constructor built the reserve request
	/// class for it.
	/// </summary>
	public void SetCallback(ReqPurchaseAppStoreReserve.CompCbFunc func)
	{
		if(	m_eType == RequestData.TYPE.PURCHASE_APPSTORE_RESERVE 
			|| m_eType == RequestData.TYPE.PURCHASE_APPSTORE_RESTORE){
			m_purchaseAppStoreReserveCallback = func;
		}
	}

	public void SetCallback(ReqPurchaseKiwiStoreReserve.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.PURCHASE_KIWISTORE_RESERVE){
			m_purchaseKiwiStoreReserveCallback = func;
		}
	}

	public void SetCallback(ReqPurchaseAppStoreConfirm.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.PURCHASE_APPSTORE_CONFIRM){
			m_purchaseAppStoreConfirmCallback = func;
		}
	}

	public void SetCallback(ReqPurchaseKiwiStoreConfirm.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.PURCHASE_KIWISTORE_CONFIRM){
			m_purchaseKiwiStoreConfirmCallback = func;
		}
	}

	public void SetCallback(ReqChangePPSecurityCode.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.CHANGE_SECURITYCODE){
			m_changePPSecurityCodeCallback = func;
		}
	}

	public void SetCallback(ReqGetQuestProgress.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.QUEST_PROGRESS){
			m_getQuestProgressCallback = func;
		}
	}

	public void SetCallback(ReqStartSkinship.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.START_SKINSHIP){
			m_startSkinshipCallback = func;
		}
	}

	public void SetCallback(ReqEndSkinship.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.END_SKINSHIP){
			m_endSkinshipCallback = func;
		}
	}

	public void SetCallback(ReqGetCompositionInfo.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.COMPOSITION_INFO){
			m_getCompositionInfoCallback = func;
		}
	}

	public void SetCallback(ReqActRecipePowerUp.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.RECIPE_POWERUP){
			m_actRecipePowerUpCallback = func;
		}
	}

	public void SetCallback(ReqSetPPRealBirthday.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.SET_REALBIRTHDAY){
			m_setPPRealBirthdayCallback = func;
		}
	}

	public void SetCallback(ReqChangeOtherWallet.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.CHANGE_WALLET){
			m_changeOtherWalletCallback = func;
		}
	}

	/// <summary>
	/// Same RESERVE and RESTORE pairing as the App Store overload.
	/// </summary>
	public void SetCallback(ReqPurchaseGoogleStoreReserve.CompCbFunc func)
	{
		if(	m_eType == RequestData.TYPE.PURCHASE_GOOGLESTORE_RESERVE 
			|| m_eType == RequestData.TYPE.PURCHASE_GOOGLESTORE_RESTORE){
			m_purchaseGoogleStoreReserveCallback = func;
		}
	}

	public void SetCallback(ReqPurchaseGoogleStoreConfirm.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.PURCHASE_GOOGLESTORE_CONFIRM){
			m_purchaseGoogleStoreConfirmCallback = func;
		}
	}

	public void SetCallback(ReqEntry.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.ENTRY){
			m_entryCallback = func;
		}
	}

	public void SetCallback(ReqDrawGacha.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.DRAW_GACHA){
			m_drawGachaCallback = func;
		}
	}

	public void SetCallback(ReqGetGachaList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.GET_GACHA_LIST){
			m_getGachaListCallback = func;
		}
	}

	public void SetCallback(ReqGetStageQuestList.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.GET_STAGEQUEST_LIST){
			m_getStageQuestListCallback = func;
		}
	}

	public void SetCallback(ReqGetStageData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.GET_STAGE_DATA){
			m_getStageDataCallback = func;
		}
	}

	public void SetCallback(ReqNotifyStageQuestStart.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.NOTIFY_STAGEQUEST_START){
			m_notifyStageQuestStartCallback = func;
		}
	}

	public void SetCallback(ReqNotifyStageQuestEnd.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.NOTIFY_STAGEQUEST_END){
			m_notifyStageQuestEndCallback = func;
		}
	}

	public void SetCallback(ReqGetGachaLog.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.GET_GACHA_LOG){
			m_getGachaLogCallback = func;
		}
	}

	public void SetCallback(ReqDrawGachaReserve.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.DRAW_GACHA_RESERVE){
			m_drawGachaReserveCallback = func;
		}
	}

	public void SetCallback(ReqCommunicate.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.COMMUNICATE){
			m_communicateCallback = func;
		}
	}

	public void SetCallback(ReqGetIdolEventAll.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.IDOLEVENT_ALL){
			m_getIdolEventAllCallback = func;
		}
	}

	/// <summary>
	/// Only RESERVE_STAGEQUEST_START registers here. ReserveStageQuestStartCallback and
	/// CancelCallback later invoke the delegate stored in this slot.
	/// </summary>
	public void SetCallback(ReqReserveStageQuestStart.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.RESERVE_STAGEQUEST_START){
			m_reserveStageQuestCallback = func;
		}
	}

	public void SetCallback(ReqCmpDownloadData.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.COMP_DOWNLOAD_DATA){
			m_compDownloadDataCallback = func;
		}
	}

	public void SetCallback(ReqReserveUserPresentAll.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.USERPRESENT_RESERVE_ALL){
			m_reserveUserPresentAllCallback = func;
		}
	}

	public void SetCallback(ReqReceiveUserPresentAll.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.USERPRESENT_RECEIVE_ALL){
			m_recvUserPresentAllCallback = func;
		}
	}

	public void SetCallback(ReqExchangeFromFurnitureReserve.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.EXCHANGE_FROM_FURNITURE_RESERVE){
			m_exchangeFromFurnitureReserveCallback = func;
		}
	}

	/// <summary>
	/// A new request kind needs an overload following this pattern. It also needs cases in the
	/// constructor and in CancelCallback, and a matching response callback.
	/// </summary>
	public void SetCallback(ReqExchangeFromFurnitureConfirm.CompCbFunc func)
	{
		if(m_eType == RequestData.TYPE.EXCHANGE_FROM_FURNITURE_CONFIRM){
			m_exchangeFromFurnitureConfirmCallback = func;
		}
	}

	/// <summary>
	/// Completes the request without a server result. It calls the registered delegate with the
	/// given error code and either null or a newly built empty payload, then marks the object
	/// complete. Unlike the response callbacks, it does not consult HttpRequestManager.SetError or
	/// m_isCanceled. The delegate is therefore called even after a timeout abort, and m_isComp
	/// becomes true even when no delegate was registered.
	/// </summary>
	public void CancelCallback(uint error)
	{
		// Each branch must call the delegate with the exact signature of its slot. The payload is
		// chosen per slot: null for by-value results, an empty new object where the parameter is
		// ref, and nothing for error-only delegates.
		switch(m_eType)
		{
		case TYPE.RECIPELIST:
			if(m_recipeListCallback != null) {
				// By-value results receive null on this path. A delegate that reads the payload
				// here has to test it for null first.
				m_recipeListCallback(error, null);
			}
			break;
		case TYPE.NPCPARAM:
			if(m_npcParamsCallback != null) {
				m_npcParamsCallback(error, null);
			}
			break;
		case TYPE.RESTAURANT:
		case TYPE.RESTAURANT_COOK:
		case TYPE.RESTAURANT_BONUS:
		case TYPE.RESTAURANT_LOGIN:
			if(m_restaurantEventCallback != null) {
				m_restaurantEventCallback(error, null);
			}
			break;
		case TYPE.EVENTLIST:
			if(m_eventListCallback != null) {
				// A ref argument needs an assignable variable, so a new empty EventInfoList is
				// passed instead of null. Whatever the delegate assigns to it is lost when this
				// branch ends.
				EventInfoList list = new EventInfoList();
				m_eventListCallback(error, ref list);
			}
			break;
		case TYPE.ADDEVENT:
			if(m_addEventCallback != null) {
				EventUserInfo info = new EventUserInfo();
				m_addEventCallback(error, ref info);
			}
			break;
		case TYPE.READEVENT:
			if(m_readEventCallback != null) {
				ReadEventInfo info = new ReadEventInfo();
				m_readEventCallback(error, ref info);
			}
			break;
		case TYPE.IDOLEVENT:
			if(m_idolEventCallback != null) {
				IdolEventInfo info = new IdolEventInfo();
				m_idolEventCallback(error, ref info);
			}
			break;
		case TYPE.IDOLLIST:
			if(m_idolListCallback != null) {
				IdolInfoList list = new IdolInfoList();
				m_idolListCallback(error, ref list);
			}
			break;
		case TYPE.IDOLNICKNAME:
			if(m_idolNicknameCallback != null) {
				IdolNicknameList list = new IdolNicknameList();
				m_idolNicknameCallback(error, ref list);
			}
			break;
		case TYPE.SETNICKNAME:
			if(m_setNicknameCallback != null) {
				// Action-only kinds take just the error code, so there is no payload to build.
				m_setNicknameCallback(error);
			}
			break;
		case TYPE.LAYOUTGET:
			if(m_getLayoutCallback != null) {
				m_getLayoutCallback(error, null);
			}
			break;
		case TYPE.LAYOUTPUT:
			if(m_putLayoutCallback != null) {
				m_putLayoutCallback(error, null);
			}
			break;
		case TYPE.LAYOUTGET_SAVE_LOAD:
			if(m_getLayoutSaveLoadCallback != null) {
				m_getLayoutSaveLoadCallback(error, null);
			}
			break;
		case TYPE.LAYOUTPUT_SAVE_LOAD:
			if(m_putLayoutSaveLoadCallback != null) {
				m_putLayoutSaveLoadCallback(error, null);
			}
			break;
		case TYPE.TEXTURETBL:
			if(m_getTextureTblCallback != null) {
				m_getTextureTblCallback(error, null);
			}
			break;
		case TYPE.EATFOOD:
			if(m_notifyEatFoodCallback != null) {
				m_notifyEatFoodCallback(error, null);
			}
			break;
		case TYPE.AUTH_CREATE:
		case TYPE.AUTH_CONTINUE:
		case TYPE.AUTH_USE:
			if(m_authCallback != null) {
				m_authCallback(error, null);
			}
			break;
		case TYPE.USERDATA:
			if(m_userdataCallback != null) {
				m_userdataCallback(error, null);
			}
			break;
		case TYPE.USERDATA_CREATE:
			if(m_createUserdataCallback != null) {
				m_createUserdataCallback(error);
			}
			break;
		case TYPE.DOWNLOADDATA:
			if(m_dldataCallback != null) {
				// The download delegate takes its array by ref, so a local one-element array is
				// passed. Afterwards the local is cleared, dropping the reference to whatever
				// array the delegate left in it.
				byte[] data = new byte[1];
				m_dldataCallback(error, null, ref data);
				data = null;
			}
			break;
		case TYPE.DOWNLOADDATA_INFO:
			if(m_dldataInfoCallback != null) {
				m_dldataInfoCallback(error, null);
			}
			break;
		case TYPE.DOWNLOADDATA_TYPE:
			if(m_dldataTypeCallback != null) {
				m_dldataTypeCallback(error, null);
			}
			break;

		case TYPE.CHANGE_USERNAME:
		case TYPE.CHANGE_SHOPNAME:   
		case TYPE.CHANGE_COMMENT_HELLO:
		case TYPE.CHANGE_COMMENT_EAT:
		case TYPE.CHANGE_COMMENT_WELCOME:
		case TYPE.CHANGE_COMMENT_GOODBY:
			if(m_changeProfileDataCallback != null) {
				m_changeProfileDataCallback(error);
			}
			break;

		case TYPE.FOOTPRINT:
			if(m_getFootprintListCallback != null) {
				m_getFootprintListCallback(error, null);
			}
			break;

		case TYPE.ACTIVEUSER_LIST:
			if(m_getActiveUserListCallback != null) {
				m_getActiveUserListCallback(error, null);
			}
			break;

		case TYPE.FURNITURE_LIST:
			if(m_getFurnitureListCallback != null) {
				m_getFurnitureListCallback(error, null);
			}
			break;

		case TYPE.BLACKLIST:
			if(m_getBlackListCallback != null) {
				m_getBlackListCallback(error, null);
			}
			break;

		case TYPE.BLACKLIST_ADD:
			if(m_addBlackListCallback != null) {
				m_addBlackListCallback(error);
			}
			break;

		case TYPE.BLACKLIST_RELEASE:
			if(m_releaseBlackListCallback != null) {
				m_releaseBlackListCallback(error);
			}
			break;

		case TYPE.FRIENDLIST:
			if(m_getFriendListCallback != null) {
				m_getFriendListCallback(error, null);
			}
			break;

		case TYPE.FRIENDENTRY_LIST:
			if(m_getFriendEntryListCallback != null) {
				m_getFriendEntryListCallback(error, null);
			}
			break;

		case TYPE.FRIENDPENDING_LIST:
			if(m_getFriendPendingListCallback != null) {
				m_getFriendPendingListCallback(error, null);
			}
			break;

		case TYPE.FRIENDOFFRIEND_LIST:
			if(m_getFriendOfFriendListCallback != null) {
				m_getFriendOfFriendListCallback(error, null);
			}
			break;

		case TYPE.FRIENDLIST_RELEASE:
			if(m_releaseFriendListCallback != null) {
				m_releaseFriendListCallback(error);
			}
			break;
		
		case TYPE.FRIEND_ENTRY:
			if(m_petitionFriendEntryCallback != null) {
				m_petitionFriendEntryCallback(error);
			}
			break;

		case TYPE.FRIEND_CANCEL:
			if(m_cancelFriendEntryCallback != null) {
				m_cancelFriendEntryCallback(error);
			}
			break;

		case TYPE.FRIEND_REJECT:
			if(m_rejectionFriendPendingCallback != null) {
				m_rejectionFriendPendingCallback(error);
			}
			break;

		case TYPE.FRIEND_APPROVAL:
			if(m_approvalFriendPendingCallback != null) {
				m_approvalFriendPendingCallback(error);
			}
			break;

		case TYPE.OTHER_USER:
		case TYPE.OTHER_USER_FCODE:
			if(m_getOthersUserDataCallback != null) {
				m_getOthersUserDataCallback(error, null);
			}
			break;

			case TYPE.BGM_LIST:
				if (m_getBGMListCallback != null) {
					m_getBGMListCallback (error, null);
				}
				break;
				
			case TYPE.QUEST_LIST:
				if (m_getQuestListCallback != null) {
					// Same ref rule as the event list: the delegate receives an empty
					// QuestInfoList, not null.
					QuestInfoList info = new QuestInfoList ();
					m_getQuestListCallback (error, ref info);
				}
				break;
				
			case TYPE.CHECK_QUEST:
				if (m_checkQuestCallback != null) {
					CheckQuestList info = new CheckQuestList ();
					m_checkQuestCallback (error, ref info);
				}
				break;
				
			case TYPE.RECOMMEND_ITEM:
				if (m_getRecommendItemCallback != null) {
					RecommendItemList info = new RecommendItemList ();
					m_getRecommendItemCallback (error, ref info);
				}
				break;
				
				case TYPE.TELOP_LIST:
				if(m_getTelopListCallback != null) {
					m_getTelopListCallback(error, null);
				}
				break;

			case TYPE.RANKING_FOR_OUTING:
				if (m_getRankingForOutingListCallback != null) {
					m_getRankingForOutingListCallback (error, null);
				}
				break;

		case TYPE.CERT_REGISTRY_CODE:
			if(m_certRegistryCodeCallback != null) {
				m_certRegistryCodeCallback(error, null);
			}
			break;

		case TYPE.RECORD_LIST:
			if(m_getRecordListCallBack != null) {
				m_getRecordListCallBack(error, null);
			}
			break;

		case TYPE.SYSTEM_VERSION:
			if(m_getSystemVersionCallback != null) {
				m_getSystemVersionCallback(error, null);
			}
			break;

		case TYPE.NOTIFYINFO_LIST:
			if(m_getNotifyInfoListCallback != null) {
				m_getNotifyInfoListCallback(error, null);
			}
			break;

		case TYPE.NOTIFYINFO_DATA:
			if(m_getNotifyInfoDataCallback != null) {
				m_getNotifyInfoDataCallback(error, null);
			}
			break;

		case TYPE.NOTIFYINFO_DELETE:
			if(m_deleteNotifyInfoDataCallback != null) {
				m_deleteNotifyInfoDataCallback(error);
			}
			break;

		case TYPE.FINITEITEM_LIST:
			if(m_getFiniteItemListCallback != null) {
				m_getFiniteItemListCallback(error, null);
			}
			break;

		case TYPE.POSSESSION_FINITEITEM_LIST:
			if(m_getPossessionFiniteItemListCallback != null) {
				m_getPossessionFiniteItemListCallback(error, null);
			}
			break;

		case TYPE.USERPRESENT_LIST:
			if(m_getUserPresentListCallback != null) {
				PresentInfoList info = new PresentInfoList();
				m_getUserPresentListCallback(error, ref info);
			}
			break;

		case TYPE.USERPRESENT_RECV:
			if(m_recvUserPresentCallback != null) {
				m_recvUserPresentCallback(error);
			}
			break;

		case TYPE.FINITEITEM_CONFIRM:
			if(m_useFiniteItemConfirmCallback != null) {
				m_useFiniteItemConfirmCallback(error, null);
			}
			break;

		case TYPE.FINITEITEM_RESERVE:
			if(m_useFiniteItemReserveCallback != null) {
				m_useFiniteItemReserveCallback(error, null);
			}
			break;

		case TYPE.SIMPLE_USERDATA:
			if(m_getSimpleUserDataCallback != null) {
				m_getSimpleUserDataCallback(error, null);
			}
			break;

		case TYPE.POSSESSION_FURNITURE_LIST:
			if(m_getPossessionFurnitureListCallback != null) {
				m_getPossessionFurnitureListCallback(error, null);
			}
			break;

		case TYPE.ITEMSHOP_PRODUCT_LIST:
			if(m_getItemShopProductListCallback != null) {
				m_getItemShopProductListCallback(error, null);
			}
			break;

		case TYPE.ITEMSHOP_PRODUCT_CONFIRM:
			if(m_exchangeItemShopProductConfirmCallback != null) {
				m_exchangeItemShopProductConfirmCallback(error, null);
			}
			break;

		case TYPE.ITEMSHOP_PRODUCT_RESERVE:
			if(m_exchangeItemShopProductReserveCallback != null) {
				m_exchangeItemShopProductReserveCallback(error, null);
			}
			break;

		case TYPE.CHECK_SPECIFIED_EXPANSION_LEVEL:
			if(m_checkSpecifiedExpansionLevelCallback != null) {
				m_checkSpecifiedExpansionLevelCallback(error, null);
			}
			break;

		case TYPE.PURCHASE_SPECIFIED_EXPANSION_LEVEL:
			if(m_purchaseSpecifiedExpansionLevelCallback != null) {
				m_purchaseSpecifiedExpansionLevelCallback(error, null);
			}
			break;

		case TYPE.EXCHANGE_FURNITURE_CONFIRM:
			if(m_exchangeFurnitureConfirmCallback != null) {
				m_exchangeFurnitureConfirmCallback(error, null);
			}
			break;

		case TYPE.EXCHANGE_FURNITURE_RESERVE:
			if(m_exchangeFurnitureReserveCallback != null) {
				m_exchangeFurnitureReserveCallback(error, null);
			}
			break;

		case TYPE.SYSTEM_DATA:
			if(m_getSystemDataCallback != null) {
				m_getSystemDataCallback(error, null);
			}
			break;

		case TYPE.JEWELSHOP_PRODUCT_LIST:
			if(m_getJewelShopProductListCallback != null) {
				m_getJewelShopProductListCallback(error, null);
			}
			break;

		case TYPE.PURCHASE_APPSTORE_RESERVE:
		case TYPE.PURCHASE_APPSTORE_RESTORE:
			if(m_purchaseAppStoreReserveCallback != null) {
				m_purchaseAppStoreReserveCallback(error, null);
			}
			break;

		case TYPE.PURCHASE_KIWISTORE_RESERVE:
			if(m_purchaseKiwiStoreReserveCallback != null) {
				m_purchaseKiwiStoreReserveCallback(error, null);
			}
			break;

		case TYPE.PURCHASE_APPSTORE_CONFIRM:
			if(m_purchaseAppStoreConfirmCallback != null) {
				m_purchaseAppStoreConfirmCallback(error, null);
			}
			break;

		case TYPE.PURCHASE_KIWISTORE_CONFIRM:
			if(m_purchaseKiwiStoreConfirmCallback != null) {
				m_purchaseKiwiStoreConfirmCallback(error, null);
			}
			break;

		case TYPE.CHANGE_SECURITYCODE:
			if(m_changePPSecurityCodeCallback != null) {
				m_changePPSecurityCodeCallback(error);
			}
			break;

		case TYPE.QUEST_PROGRESS:
			if(m_getQuestProgressCallback != null) {
				// Quest progress is a ref parameter, so a fresh empty QuestProgressList is passed.
				QuestProgressList info = new QuestProgressList();
				m_getQuestProgressCallback(error, ref info);
			}
			break;

		case TYPE.START_SKINSHIP:
			if(m_startSkinshipCallback != null) {
				m_startSkinshipCallback(error);
			}
			break;

		case TYPE.END_SKINSHIP:
			if(m_endSkinshipCallback != null) {
				// Ending a skinship takes a ref result, so an empty EndSkinshipInfo is passed.
				// Starting one, above, gets only the error code.
				EndSkinshipInfo info = new EndSkinshipInfo();
				m_endSkinshipCallback(error, ref info);
			}
			break;

		case TYPE.COMPOSITION_INFO:
			if (m_getCompositionInfoCallback != null) {
				// This delegate takes its result by value, yet a new empty ResCompositionInfoList
				// is passed rather than null. On cancellation the delegate therefore receives an
				// object, not null.
				ResCompositionInfoList res = new ResCompositionInfoList ();
				m_getCompositionInfoCallback(error, res);
			}
			break;

		case TYPE.RECIPE_POWERUP:
			if (m_actRecipePowerUpCallback != null) {
				// As with composition info, the power-up delegate receives an empty result object
				// here instead of null.
				ResActRecipePowerUp res = new ResActRecipePowerUp ();
				m_actRecipePowerUpCallback (error, res);
			}
			break;


		case TYPE.SET_REALBIRTHDAY:
			if(m_setPPRealBirthdayCallback != null) {
				m_setPPRealBirthdayCallback(error);
			}
			break;

		case TYPE.CHANGE_WALLET:
			if(m_changeOtherWalletCallback != null) {
				m_changeOtherWalletCallback(error);
			}
			break;

		case TYPE.PURCHASE_GOOGLESTORE_RESERVE:
		case TYPE.PURCHASE_GOOGLESTORE_RESTORE:
			if(m_purchaseGoogleStoreReserveCallback != null) {
				m_purchaseGoogleStoreReserveCallback(error, null);
			}
			break;

		case TYPE.PURCHASE_GOOGLESTORE_CONFIRM:
			if(m_purchaseGoogleStoreConfirmCallback != null) {
				m_purchaseGoogleStoreConfirmCallback(error, null);
			}
			break;

		case TYPE.ENTRY:
			if(m_entryCallback != null) {
				m_entryCallback(error, null);
			}
			break;

		case TYPE.DRAW_GACHA:
			if(m_drawGachaCallback != null) {
				m_drawGachaCallback(error, null);
			}
			break;

		case TYPE.GET_GACHA_LIST:
			if(m_getGachaListCallback != null) {
				m_getGachaListCallback(error, null);
			}
			break;

		case TYPE.GET_STAGEQUEST_LIST:
			if(m_getStageQuestListCallback != null) {
				m_getStageQuestListCallback(error, null);
			}
			break;

		case TYPE.GET_STAGE_DATA:
			if(m_getStageDataCallback != null) {
				m_getStageDataCallback(error, null);
			}
			break;

		case TYPE.NOTIFY_STAGEQUEST_START:
			if(m_notifyStageQuestStartCallback != null) {
				m_notifyStageQuestStartCallback(error, null);
			}
			break;

		case TYPE.NOTIFY_STAGEQUEST_END:
			if(m_notifyStageQuestEndCallback != null) {
				m_notifyStageQuestEndCallback(error, null);
			}
			break;

		case TYPE.GET_GACHA_LOG:
			if(m_getGachaLogCallback != null) {
				m_getGachaLogCallback(error, null);
			}
			break;

		case TYPE.DRAW_GACHA_RESERVE:
			if(m_drawGachaReserveCallback != null) {
				m_drawGachaReserveCallback(error, null);
			}
			break;

		case TYPE.COMMUNICATE:
			if(m_communicateCallback != null) {
				m_communicateCallback(error, null);
			}
			break;

		case TYPE.IDOLEVENT_ALL:
			if(m_getIdolEventAllCallback != null) {
				// The idol event list is a ref parameter, so it is built fresh for the same reason
				// as the other ref branches.
				IdolEventInfoList res = new IdolEventInfoList();
				m_getIdolEventAllCallback(error, ref res);
			}
			break;

		case TYPE.RESERVE_STAGEQUEST_START:
			if(m_reserveStageQuestCallback != null) {
				m_reserveStageQuestCallback(error, null);
			}
			break;

		case TYPE.COMP_DOWNLOAD_DATA:
			if(m_compDownloadDataCallback != null) {
				m_compDownloadDataCallback(error);
			}
			break;

		case TYPE.USERPRESENT_RESERVE_ALL:
			if(m_reserveUserPresentAllCallback != null) {
				// Both bulk-present delegates take ref results, so each gets its own empty object.
				ReservePresentInfo info = new ReservePresentInfo();
				m_reserveUserPresentAllCallback(error, ref info);
			}
			break;

		case TYPE.USERPRESENT_RECEIVE_ALL:
			if(m_recvUserPresentAllCallback != null) {
				ReceivePresentList info = new ReceivePresentList();
				m_recvUserPresentAllCallback(error, ref info);
			}
			break;

		case TYPE.EXCHANGE_FROM_FURNITURE_RESERVE:
			if(m_exchangeFromFurnitureReserveCallback != null) {
				m_exchangeFromFurnitureReserveCallback(error, null);
			}
			break;

		case TYPE.EXCHANGE_FROM_FURNITURE_CONFIRM:
			if(m_exchangeFromFurnitureConfirmCallback != null) {
				m_exchangeFromFurnitureConfirmCallback(error, null);
			}
			break;
		// Reached by MAX or an undeclared value. Only the error is logged; the completion flag
		// below is still set.
		default:
			DebugUtil.LogError("RequestData.CancelCallback unknown type : " + m_eType);
			break;
		}
		
		// Set unconditionally after the switch. This is what makes IsComp true and stops AddTimer,
		// even when no delegate ran.
		m_isComp = true;
	}

	/// <summary>
	/// Response path for RECIPELIST, and the model for every response callback below.
	/// HttpRequestManager.SetError receives the error code, this object's type and the cancel flag;
	/// if it returns true, the method returns at once. In that case no delegate runs and m_isComp
	/// keeps its value, so AddTimer keeps counting unless the request was already aborted.
	/// Otherwise the delegate receives the same error code and list, and the object is marked
	/// complete.
	/// </summary>
	public void GetRecipeCallback(uint error, RecipeInfoList list)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;

		if(m_recipeListCallback != null) {
			m_recipeListCallback(error, list);
		}

		// Set only after the delegate returns. If the delegate throws, the exception leaves the
		// method and the flag stays false.
		m_isComp = true;
	}

	/// <summary>
	/// The list arrives by ref and is forwarded by ref. If the delegate reassigns it, the caller of
	/// this method sees the new object in its own variable.
	/// </summary>
	public void GetEventListCallback(uint error,ref EventInfoList list)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
	
		if(m_eventListCallback != null) {
			m_eventListCallback(error, ref list);
		}
	
		m_isComp = true;
	}

	/// <summary>
	/// Forwards the NPC parameters exactly as received. If SetError stops the call, neither the
	/// delegate nor the completion flag is touched.
	/// </summary>
	public void GetNpcParamCallback(uint error, NPCParams param)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_npcParamsCallback != null)
		{
			m_npcParamsCallback(error, param);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// Serves all four restaurant kinds through their shared slot. The delegate receives the same
	/// ResNotifyRestaurantEvent whichever of the four was sent.
	/// </summary>
	public void RestaurantEventCallback(uint error, ResNotifyRestaurantEvent res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_restaurantEventCallback != null)
		{
			m_restaurantEventCallback(error, res);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The user info passes by ref, so changes the delegate makes to the variable itself are
	/// visible to the caller.
	/// </summary>
	public void AddEventCallback(uint error, ref EventUserInfo info)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_addEventCallback != null) {
			m_addEventCallback(error,ref info);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Same ref forwarding as AddEventCallback, here with ReadEventInfo.
	/// </summary>
	public void ReadEventCallback(uint error, ref ReadEventInfo info)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_readEventCallback != null) {
			m_readEventCallback(error,ref info);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The idol event result is forwarded by ref. The cancel path gives this delegate an empty
	/// IdolEventInfo instead.
	/// </summary>
	public void IdolEventCallback(uint error, ref IdolEventInfo info)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_idolEventCallback != null) {
			m_idolEventCallback(error,ref info);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The idol list is forwarded by ref; on cancellation the delegate gets an empty IdolInfoList
	/// instead.
	/// </summary>
	public void GetIdolListCallback(uint error, ref IdolInfoList list)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_idolListCallback != null) {
			m_idolListCallback(error, ref list);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The nickname list travels by ref to the nickname delegate.
	/// </summary>
	public void GetIdolNicknameCallback(uint error, ref IdolNicknameList list)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_idolNicknameCallback != null) {
			m_idolNicknameCallback(error, ref list);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// Action-only response: the delegate receives just the error code, matching the cancel path.
	/// </summary>
	public void SetNicknameCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_setNicknameCallback != null) {
			m_setNicknameCallback(error);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The layout read result is forwarded as is; the cancel path passes null in its place.
	/// </summary>
	public void GetLayoutDataCallback(uint error, ResGetLayoutData res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getLayoutCallback != null) {
			m_getLayoutCallback(error, res);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The put-layout response has its own result type and its own slot, separate from the get
	/// direction.
	/// </summary>
	public void PutLayoutDataCallback(uint error, ResPutLayoutData res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_putLayoutCallback != null) {
			m_putLayoutCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The save/load layout variant has its own TYPE, slot and result class, so a LAYOUTGET object
	/// never reaches this delegate.
	/// </summary>
	public void GetLayoutDataSaveLoadCallback(uint error, ResGetLayoutDataSaveLoad res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getLayoutSaveLoadCallback != null) {
			m_getLayoutSaveLoadCallback(error, res);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The save/load put variant mirrors PutLayoutDataCallback with its own slot.
	/// </summary>
	public void PutLayoutDataSaveLoadCallback(uint error, ResPutLayoutDataSaveLoad res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_putLayoutSaveLoadCallback != null) {
			m_putLayoutSaveLoadCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The texture table result goes straight to the delegate registered for TEXTURETBL.
	/// </summary>
	public void GetTextureTableCallback(uint error, ResGetTextureTbl res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getTextureTblCallback != null) {
			m_getTextureTblCallback(error, res);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The eat-food result is forwarded; the cancel path passes null instead.
	/// </summary>
	public void NotifyEatFoodCallback(uint error, ResNotifyEatFood res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_notifyEatFoodCallback != null) {
			m_notifyEatFoodCallback(error, res);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// Shared by the three auth kinds. One slot receives the AuthData whichever of them was sent.
	/// </summary>
	public void AuthCallback(uint error, AuthData auth)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_authCallback != null) {
			m_authCallback(error, auth);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The parameter names the IxtaVel UserData type explicitly; the delegate receives it
	/// unchanged.
	/// </summary>
	public void GetUserDataCallback(uint error, IxtaVel.UserData data)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_userdataCallback != null) {
			m_userdataCallback(error, data);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// User creation reports only an error code, on this path and on the cancel path alike.
	/// </summary>
	public void CreateUserDataCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_createUserdataCallback != null) {
			m_createUserdataCallback(error);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// The payload comes in two parts, the response object and the raw bytes by ref, and both are
	/// forwarded. On the cancel path the same delegate gets null and a one-element array instead.
	/// </summary>
	public void GetDownloadDataCallback(uint error, ResGetDownloadData res, ref byte[] data)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_dldataCallback != null) {
			m_dldataCallback(error, res, ref data);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Forwards the download info object. This is a separate kind and slot from the byte-carrying
	/// download.
	/// </summary>
	public void GetDownloadDataInfoCallback(uint error, ResGetDownloadDataInfo res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_dldataInfoCallback != null) {
			m_dldataInfoCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Forwards the download type object for the DOWNLOADDATA_TYPE kind.
	/// </summary>
	public void GetDownloadDataTypeCallback(uint error, ResGetDownloadDataType res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_dldataTypeCallback != null) {
			m_dldataTypeCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Shared by all six profile-change kinds. Only the error code is passed on.
	/// </summary>
	public void ChangeProfileDataCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_changeProfileDataCallback != null) {
			m_changeProfileDataCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The footprint list goes to its delegate; a null list arrives only on the cancel path.
	/// </summary>
	public void GetFootprintListCallback(uint error, FootprintList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getFootprintListCallback != null) {
			m_getFootprintListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Active users are forwarded as received once SetError lets the call through.
	/// </summary>
	public void GetActiveUserListCallback(uint error, ActiveUserList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getActiveUserListCallback != null) {
			m_getActiveUserListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The furniture master list is forwarded. The possession list further down is a different kind
	/// with a different slot.
	/// </summary>
	public void GetFurnitureListCallback(uint error, FurnitureInfoList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getFurnitureListCallback != null) {
			m_getFurnitureListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Reading the blacklist returns a list. Adding to and releasing from it, below, report only an
	/// error code.
	/// </summary>
	public void GetBlackListCallback(uint error, BlackList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getBlackListCallback != null) {
			m_getBlackListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Action-only: an add succeeds or fails through the error code alone.
	/// </summary>
	public void AddBlackListCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_addBlackListCallback != null) {
			m_addBlackListCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Action-only, like the add above.
	/// </summary>
	public void ReleaseBlackListCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_releaseBlackListCallback != null) {
			m_releaseBlackListCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The friend list is forwarded by value. The entry, pending and friend-of-friend lists below
	/// each have their own kind and slot.
	/// </summary>
	public void GetFriendListCallback(uint error, FriendList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getFriendListCallback != null) {
			m_getFriendListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Forwards the entry list for FRIENDENTRY_LIST objects only.
	/// </summary>
	public void GetFriendEntryListCallback(uint error, FriendEntryList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getFriendEntryListCallback != null) {
			m_getFriendEntryListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Forwards the pending list; approving or rejecting a pending entry is a separate action-only
	/// kind.
	/// </summary>
	public void GetFriendPendingListCallback(uint error, FriendPendingList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getFriendPendingListCallback != null) {
			m_getFriendPendingListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Forwards the friend-of-friend list once SetError allows it.
	/// </summary>
	public void GetFriendOfFriendListCallback(uint error, FriendOfFriendList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getFriendOfFriendListCallback != null) {
			m_getFriendOfFriendListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Action-only release of a friend; only the error code is passed.
	/// </summary>
	public void ReleaseFriendListCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_releaseFriendListCallback != null) {
			m_releaseFriendListCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The petition is action-only, so the delegate learns the outcome from the error code.
	/// </summary>
	public void PetitionFriendEntryCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_petitionFriendEntryCallback != null) {
			m_petitionFriendEntryCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Cancelling a friend entry is action-only as well.
	/// </summary>
	public void CancelFriendEntryCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_cancelFriendEntryCallback != null) {
			m_cancelFriendEntryCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Rejection is action-only; its slot is separate from approval's.
	/// </summary>
	public void RejectionFriendPendingCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_rejectionFriendPendingCallback != null) {
			m_rejectionFriendPendingCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Approval is action-only, mirroring rejection.
	/// </summary>
	public void ApprovalFriendPendingCallback(uint error)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_approvalFriendPendingCallback != null) {
			m_approvalFriendPendingCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// Serves both other-user kinds through the shared slot.
	/// </summary>
	public void GetOtherUserDataCallback(uint error, OthersUserData data)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getOthersUserDataCallback != null) {
			m_getOthersUserDataCallback(error, data);
		}
		
		m_isComp = true;
	}
	
	/// <summary>
	/// Formatted differently, but it follows the same guard, forward and complete steps as the
	/// rest.
	/// </summary>
	public void GetBGMListCallback(uint error, ResGetBGMList res) {
		if (HttpRequestManager.SetError (error, m_eType, m_isCanceled))
			return;
		if (m_getBGMListCallback != null) {
			m_getBGMListCallback (error, res);
		}
		m_isComp = true;
	}

	/// <summary>
	/// The quest list is forwarded by ref. The cancel path supplies an empty QuestInfoList instead.
	/// </summary>
	public void GetQuestListCallback(uint error, ref QuestInfoList res) {
		if (HttpRequestManager.SetError (error, m_eType, m_isCanceled))
			return;
		if (m_getQuestListCallback != null) {
			m_getQuestListCallback (error, ref res);
		}
		m_isComp = true;
	}
	
	/// <summary>
	/// The check result travels by ref to the check-quest delegate.
	/// </summary>
	public void CheckQuestCallback(uint error, ref CheckQuestList res) {
		if (HttpRequestManager.SetError (error, m_eType, m_isCanceled))
			return;
		if (m_checkQuestCallback != null) {
			m_checkQuestCallback (error, ref res);
		}
		m_isComp = true;
	}

	/// <summary>
	/// The recommended items travel by ref, and the cancel path sends an empty list.
	/// </summary>
	public void GetRecommendItemCallback(uint error, ref RecommendItemList res) {
		if (HttpRequestManager.SetError (error, m_eType, m_isCanceled))
			return;
		if (m_getRecommendItemCallback != null) {
			m_getRecommendItemCallback (error, ref res);
		}
		m_isComp = true;
	}
	
	/// <summary>
	/// The telop list is forwarded by value; the cancel path passes null.
	/// </summary>
	public void GetTelopListCallback(uint error, ResGetTelopList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getTelopListCallback != null) {
			m_getTelopListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The ranking list is forwarded to the delegate registered for RANKING_FOR_OUTING.
	/// </summary>
	public void GetRankingForOutingListCallback(uint error, RankingForOutingList res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getRankingForOutingListCallback != null) {
			m_getRankingForOutingListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// The registry response object is forwarded unchanged.
	/// </summary>
	public void CertRegistryCodeCallback(uint error, ResCertRegistryCode res)
	{
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_certRegistryCodeCallback != null) {
			m_certRegistryCodeCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ゲーム全体で使用するＩＤ情報リスト取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetRecordListCallback(uint error, ResGetRecordList res)
	{
		// Same steps for RECORD_LIST. The slot is spelled m_getRecordListCallBack, with a capital
		// B, and SetCallback and CancelCallback use that same name.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getRecordListCallBack != null) {
			m_getRecordListCallBack(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// システムバージョン情報取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetSystemVersionCallback(uint error, SystemVersion res)
	{
		// If SetError stops this call, IsComp stays false, and AddTimer keeps counting toward 305
		// seconds unless an abort already happened.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getSystemVersionCallback != null) {
			m_getSystemVersionCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// お知らせ情報リスト取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetNotifyInfoListCallback(uint error, ResGetNotifyInfoList res)
	{
		// The notice list is forwarded; an empty cancel payload here is null, not an empty list.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getNotifyInfoListCallback != null) {
			m_getNotifyInfoListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// お知らせ情報(直近）取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetNotifyInfoDataCallback(uint error, ResGetNotifyInfoData res)
	{
		// The single notice data object is forwarded. It is a different kind from the notice list.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getNotifyInfoDataCallback != null) {
			m_getNotifyInfoDataCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// お知らせ情報削除
	/// </summary>
	/// <param name="error"></param>
	public void DeleteNotifyInfoDataCallback(uint error)
	{
		// Deletion is action-only, so just the error code is passed on.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_deleteNotifyInfoDataCallback != null) {
			m_deleteNotifyInfoDataCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 有限アイテムマスターリスト取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetFiniteItemListCallback(uint error, FiniteItemList res)
	{
		// The finite item master list is forwarded. The owned items come through the next method,
		// which uses a different kind.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getFiniteItemListCallback != null) {
			m_getFiniteItemListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 現在所持している有限アイテムリスト取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetPossessionFiniteItemListCallback(uint error, PossessionFiniteItemList res)
	{
		// Forwards the owned finite items for POSSESSION_FINITEITEM_LIST objects.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getPossessionFiniteItemListCallback != null) {
			m_getPossessionFiniteItemListCallback(error, res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ユーザープレゼント一覧取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetUserPresentListCallback(uint error,ref PresentInfoList res)
	{
		// The present list is passed by ref. On cancellation the delegate gets an empty
		// PresentInfoList.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getUserPresentListCallback != null) {
			m_getUserPresentListCallback(error, ref res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ユーザープレゼント受取
	/// </summary>
	/// <param name="error"></param>
	public void ReceiveUserPresentCallback(uint error)
	{
		// Receiving a single present is action-only. The bulk receive near the end returns a list.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_recvUserPresentCallback != null) {
			m_recvUserPresentCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 有限アイテム使用確認
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void UseFiniteItemConfirmCallback(uint error, UseFiniteItemConfirm res)
	{
		// Reserve and confirm are separate TYPE values with separate slots, so a reserve followed
		// by a confirm needs two RequestData objects.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_useFiniteItemConfirmCallback != null) {
			m_useFiniteItemConfirmCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 有限アイテム使用予約
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void UseFiniteItemReserveCallback(uint error, UseFiniteItemReserve res)
	{
		// The reserve half of the finite item pair; its result type differs from the confirm half.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_useFiniteItemReserveCallback != null) {
			m_useFiniteItemReserveCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ユーザー情報(簡易)取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetSimpleUserDataCallback(uint error,SimpleUserData res)
	{
		// The simplified user data is forwarded. The full user data uses USERDATA and another
		// slot.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getSimpleUserDataCallback != null) {
			m_getSimpleUserDataCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 保有家具情報取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetPossessionFurnitureListCallback(uint error, PossessionFurnitureList res)
	{
		// Forwards the owned furniture list; on cancellation this delegate receives null.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getPossessionFurnitureListCallback != null) {
			m_getPossessionFurnitureListCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// アイテム商品情報取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetItemShopProductListCallback(uint error, ItemShopProductList res)
	{
		// The item shop product list goes to its delegate. Exchanges use the confirm and reserve
		// kinds below.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getItemShopProductListCallback != null) {
			m_getItemShopProductListCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// アイテム商品交換確認
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ExchangeItemShopProductConfirmCallback(uint error, ExchangeItemShopProductConfirm res)
	{
		// The confirm half of the item shop exchange forwards its own result type.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_exchangeItemShopProductConfirmCallback != null) {
			m_exchangeItemShopProductConfirmCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// アイテム商品交換予約
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ExchangeItemShopProductReserveCallback(uint error, ExchangeItemShopProductReserve res)
	{
		// The reserve half of the item shop exchange, with its own slot.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_exchangeItemShopProductReserveCallback != null) {
			m_exchangeItemShopProductReserveCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 条件付き拡張可能回数確認（使用家具拡張）
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void CheckSpecifiedExpansionLevelCallback(uint error, CheckSpecifiedExpansionLevel res)
	{
		// The level check result is forwarded. The purchase that follows it is a separate kind.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_checkSpecifiedExpansionLevelCallback != null) {
			m_checkSpecifiedExpansionLevelCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 条件付き拡張設置購入
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void PurchaseSpecifiedExpansionLevelCallback(uint error, PurchaseSpecifiedExpansionLevel res)
	{
		// Forwards the expansion purchase result for PURCHASE_SPECIFIED_EXPANSION_LEVEL objects.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_purchaseSpecifiedExpansionLevelCallback != null) {
			m_purchaseSpecifiedExpansionLevelCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 家具交換確認
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ExchangeFurnitureConfirmCallback(uint error, ExchangeFurnitureConfirm res)
	{
		// The confirm half of the furniture exchange.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_exchangeFurnitureConfirmCallback != null) {
			m_exchangeFurnitureConfirmCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 家具交換予約
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ExchangeFurnitureReserveCallback(uint error, ExchangeFurnitureReserve res)
	{
		// The reserve half of the furniture exchange. The exchange-from pair near the end is a
		// different pair of kinds.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_exchangeFurnitureReserveCallback != null) {
			m_exchangeFurnitureReserveCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 通信対戦初期設定情報取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetSystemDataCallback(uint error, SystemData res)
	{
		// The system data object is forwarded as received.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getSystemDataCallback != null) {
			m_getSystemDataCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ジュエル商品マスター情報取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetJewelShopProductListCallback(uint error, JewelShopProductList res)
	{
		// The jewel product list is forwarded; purchases go through the store-specific kinds
		// below.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getJewelShopProductListCallback != null) {
			m_getJewelShopProductListCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ジュエル購入予約(iOS)
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void PurchaseAppStoreReserveCallback(uint error, PurchaseAppStoreReserve res)
	{
		// Serves both the App Store reserve kind and the restore kind, since both share this slot.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_purchaseAppStoreReserveCallback != null) {
			m_purchaseAppStoreReserveCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ジュエル購入予約(キウイストア)
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void PurchaseKiwiStoreReserveCallback(uint error, PurchaseKiwiStoreReserve res)
	{
		// Reserve result for the Kiwi store kind, with no restore variant sharing it.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_purchaseKiwiStoreReserveCallback != null) {
			m_purchaseKiwiStoreReserveCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ジュエル購入確認(iOS)
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void PurchaseAppStoreConfirmCallback(uint error, PurchaseAppStoreConfirm res)
	{
		// The App Store confirm has its own slot; restore objects never reach it.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_purchaseAppStoreConfirmCallback != null) {
			m_purchaseAppStoreConfirmCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ジュエル購入確認(キウイストア)
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void PurchaseKiwiStoreConfirmCallback(uint error, PurchaseKiwiStoreConfirm res)
	{
		// Forwards the Kiwi store confirm result.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_purchaseKiwiStoreConfirmCallback != null) {
			m_purchaseKiwiStoreConfirmCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 秘密コード変更
	/// </summary>
	/// <param name="error"></param>
	public void ChangePPSecurityCodeCallback(uint error)
	{
		// Changing the code is action-only, so the delegate sees only the error code.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_changePPSecurityCodeCallback != null) {
			m_changePPSecurityCodeCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// クエスト進捗状態取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="list"></param>
	public void GetQuestProgressCallback(uint error,ref QuestProgressList list)
	{
		// Quest progress is forwarded by ref. On cancellation the delegate gets an empty
		// QuestProgressList.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getQuestProgressCallback != null) {
			m_getQuestProgressCallback(error,ref list);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// スキンシップ開始
	/// </summary>
	/// <param name="error"></param>
	public void StartSkinshipCallback(uint error)
	{
		// Starting is action-only. Ending, next, returns a result by ref.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_startSkinshipCallback != null) {
			m_startSkinshipCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// スキンシップ終了
	/// </summary>
	/// <param name="error"></param>
	/// <param name="info"></param>
	public void EndSkinshipCallback(uint error, ref EndSkinshipInfo info)
	{
		// The end result travels by ref, matching the empty EndSkinshipInfo that the cancel path
		// supplies.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_endSkinshipCallback != null) {
			m_endSkinshipCallback(error, ref info);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// カクテル作りレシピ作成完成情報取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="list"></param>
	public void GetCompositionInfoCallback(uint error,ResCompositionInfoList list)
	{
		// The composition list is forwarded by value. The cancel path hands over an empty list
		// rather than null.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getCompositionInfoCallback != null)
		{
			m_getCompositionInfoCallback(error,list);
		}
		
		m_isComp = true;
	}
		
	/// <summary>
	/// カクテル作りレシピパワーアップ
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ActRecipePowerUpCallback(uint error,ResActRecipePowerUp res)
	{
		// The power-up result is forwarded; on cancellation the delegate gets an empty
		// ResActRecipePowerUp.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_actRecipePowerUpCallback != null)
		{
			m_actRecipePowerUpCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 誕生日設定
	/// </summary>
	/// <param name="error"></param>
	public void SetPPRealBirthdayCallback(uint error)
	{
		// Setting the birthday is action-only; only the error code is passed on.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_setPPRealBirthdayCallback != null) {
			m_setPPRealBirthdayCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// フレンドウォレット変更
	/// </summary>
	/// <param name="error"></param>
	public void ChangeOtherWalletCallback(uint error)
	{
		// The wallet change is action-only like the birthday setting.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_changeOtherWalletCallback != null) {
			m_changeOtherWalletCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ジュエル購入予約(GooglePlay)
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void PurchaseGoogleStoreReserveCallback(uint error, PurchaseGoogleStoreReserve res)
	{
		// Serves the Google Play reserve and restore kinds through their shared slot.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_purchaseGoogleStoreReserveCallback != null) {
			m_purchaseGoogleStoreReserveCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ジュエル購入確認(GooglePlay)
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void PurchaseGoogleStoreConfirmCallback(uint error, PurchaseGoogleStoreConfirm res)
	{
		// The Google Play confirm has a slot of its own.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_purchaseGoogleStoreConfirmCallback != null) {
			m_purchaseGoogleStoreConfirmCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ガチャを引く
	/// </summary>
	/// <param name="error"></param>
	/// <param name="data"></param>
	public void DrawGachaCallback(uint error, ResDrawGacha data)
	{
		// The draw result is forwarded. The reserve variant of the draw is a separate kind further
		// down.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_drawGachaCallback != null) {
			m_drawGachaCallback(error,data);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ガチャリスト取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="list"></param>
	public void GetGachaListCallback(uint error, GachaInfoList list)
	{
		// Forwards the gacha list as received.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getGachaListCallback != null) {
			m_getGachaListCallback(error,list);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// エントリー
	/// </summary>
	/// <param name="error"></param>
	/// <param name="entry"></param>
	public void EntryCallback(uint error, EntryData entry)
	{
		// The entry data is forwarded once SetError lets the call through.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_entryCallback != null) {
			m_entryCallback(error,entry);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ステージカクテル情報リスト取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetStageQuestListCallback(uint error, ResStageQuestList res)
	{
		// The stage quest list is forwarded for GET_STAGEQUEST_LIST objects.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getStageQuestListCallback != null) {
			m_getStageQuestListCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ステージ情報取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void GetStageDataCallback(uint error, ResGetStageData res)
	{
		// Forwards the stage data object; the cancel path sends null.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getStageDataCallback != null) {
			m_getStageDataCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ステージクエスト開始通知
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void NotifyStageQuestStartCallback(uint error, ResNotifyStageQuestStart res)
	{
		// The start notification result is forwarded. The reserve-start kind has its own callback
		// below.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_notifyStageQuestStartCallback != null) {
			m_notifyStageQuestStartCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ステージクエスト終了通知
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void NotifyStageQuestEndCallback(uint error, ResNotifyStageQuestEnd res)
	{
		// Forwards the end notification result.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_notifyStageQuestEndCallback != null) {
			m_notifyStageQuestEndCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ガチャログリスト取得
	/// </summary>
	/// <param name="error"></param>
	/// <param name="list"></param>
	public void GetGachaLogCallback(uint error, GachaLogList list)
	{
		// The gacha log list goes to its delegate.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getGachaLogCallback != null) {
			m_getGachaLogCallback(error,list);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ガチャを引く(予約確認)
	/// </summary>
	/// <param name="error"></param>
	/// <param name="data"></param>
	public void DrawGachaReserveCallback(uint error, ResDrawGachaReserve data)
	{
		// The reserve variant of the draw has its own slot and result type.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_drawGachaReserveCallback != null) {
			m_drawGachaReserveCallback(error,data);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 紹介コード
	/// </summary>
	/// <param name="error"></param>
	/// <param name="data"></param>
	public void CommunicateCallback(uint error, ResCommunicateData data)
	{
		// The communicate result object is forwarded unchanged.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_communicateCallback != null) {
			m_communicateCallback(error,data);
		}
		
		m_isComp = true;
	}

	public void GetIdolEventAllCallback(uint error, ref IdolEventInfoList info)
	{
		// The full idol event list is forwarded by ref, as on the cancel path.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_getIdolEventAllCallback != null) {
			m_getIdolEventAllCallback(error, ref info);
		}
		
		m_isComp = true;
	}

	public void ReserveStageQuestStartCallback(uint error, ResReserveStageQuestStart res)
	{
		// Invokes the slot that SetCallback fills for RESERVE_STAGEQUEST_START.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_reserveStageQuestCallback != null) {
			m_reserveStageQuestCallback(error,res);
		}
		
		m_isComp = true;
	}

	public void CompDownloadDataCallback(uint error)
	{
		// Completing a download is action-only; the delegate receives only the error code.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_compDownloadDataCallback != null) {
			m_compDownloadDataCallback(error);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// プレゼント一括受取予約
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ReserveUserPresentAllCallback(uint error, ref ReservePresentInfo res)
	{
		// The reservation info travels by ref. The cancel path supplies an empty
		// ReservePresentInfo.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_reserveUserPresentAllCallback != null) {
			m_reserveUserPresentAllCallback(error, ref res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// ユーザープレゼント一括受取
	/// </summary>
	/// <param name="error"></param>
	/// <param name="list"></param>
	public void RecvUserPresentAllCallback(uint error, ref ReceivePresentList list)
	{
		// The received list travels by ref. On cancellation the delegate gets an empty
		// ReceivePresentList instead.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_recvUserPresentAllCallback != null) {
			m_recvUserPresentAllCallback(error,ref list);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 設置家具交換予約
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ExchangeFromFurnitureReserveCallback(uint error, ExchangeFromFurnitureReserve res)
	{
		// The reserve half of the exchange-from pair; on the cancel path this delegate receives
		// null.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_exchangeFromFurnitureReserveCallback != null) {
			m_exchangeFromFurnitureReserveCallback(error,res);
		}
		
		m_isComp = true;
	}

	/// <summary>
	/// 設置家具交換確認
	/// </summary>
	/// <param name="error"></param>
	/// <param name="res"></param>
	public void ExchangeFromFurnitureConfirmCallback(uint error, ExchangeFromFurnitureConfirm res)
	{
		// The confirm half of the exchange-from pair, and the last response callback. It ends the
		// same way as the rest, by marking the object complete.
		if(HttpRequestManager.SetError(error, m_eType, m_isCanceled)) return;
		
		if(m_exchangeFromFurnitureConfirmCallback != null) {
			m_exchangeFromFurnitureConfirmCallback(error,res);
		}
		
		m_isComp = true;
	}
}
