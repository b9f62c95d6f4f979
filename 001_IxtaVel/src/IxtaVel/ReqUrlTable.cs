using System;

namespace IxtaVel
{
	/// <summary>
	/// The server URLs, one per URL_ID. The ENTRY reply (ReqEntry) sends them as (url_id, URL)
	/// records and each one replaces its entry here; every other request then resolves its URL
	/// with Ref. An id the reply did not fill gives an empty string, which HttpRequest refuses.
	/// </summary>
	public static class ReqUrlTable
	{
		/// <summary>
		/// The ids are the url_id numbers of the ENTRY reply.
		/// </summary>
		public enum URL_ID : uint
		{
			NONE = 0,
			ADD_EVENT = 1,
			APPOROVAL_FRIEND_PENDING = 2,
			AUTH = 3,
			CANCEL_FRIEND_ENTRY = 4,
			CERT_REGISTRY_CODE = 5,
			CHANGE_OTHER_WALLET = 6,
			CHANGE_PP_SECURITY_CODE = 7,
			CHANGE_PROFILE_DATA = 8,
			CHECK_QUEST_6 = 9,
			CHECK_SPECIFIED_EXPANSION_LEVEL = 10,
			CMP_DOWNLOAD_DATA = 11,
			COMMUNICATE = 12,
			CREATE_USER_DATA = 13,
			DAILYNOTE_WEB = 14,
			DELETE_NOTIFY_INFO_DATA = 15,
			DRAW_GACHA = 16,
			DRAW_GACHA_RESERVE = 17,
			END_SKINSHIP = 18,
			EXCHANGE_FROM_FURNITURE_CONFIRM = 19,
			EXCHANGE_FROM_FURNITURE_RESERVE = 20,
			EXCHANGE_FURNITURE_CONFIRM = 21,
			EXCHANGE_FURNITURE_RESERVE = 22,
			EXCHANGE_ITEM_SHOP_PRODUCT = 23,
			GET_ACTIVE_USER_LIST = 24,
			GET_BGM_LIST = 25,
			GET_BLACK_LIST = 26,
			GET_COMPOSITION_INFO = 27,
			GET_DL_DATA_INFO = 28,
			GET_DL_LIST = 29,
			GET_EVENT_LIST = 30,
			GET_FINITE_ITEM_LIST = 31,
			GET_FOOTPRINT_LIST = 32,
			GET_FRIEND_ENTRY_LIST = 33,
			GET_FRIEND_LIST = 34,
			GET_FRIEND_OF_FRIEND_LIST = 35,
			GET_FRIEND_PENDING_LIST = 36,
			GET_FURNITURE_LIST = 37,
			GET_GACHA_LIST = 38,
			GET_GACHA_LOG = 39,
			GET_IDOL_EVENT = 40,
			GET_IDOL_EVENT_ALL = 41,
			GET_IDOL_LIST = 42,
			GET_IDOL_NICKNAME = 43,
			GET_ITEM_SHOP_PRODUCT_LIST = 44,
			GET_JEWEL_SHOP_PRODUCT_LIST = 45,
			GET_LAYOUT = 46,
			GET_LAYOUT_SAVE_LOAD = 47,
			GET_NEW_RECIPE_LIST = 48,
			GET_NOTIFY_INFO_DATA = 49,
			GET_NOTIFY_INFO_LIST = 50,
			GET_NPC_PARAM = 51,
			GET_OTHERS_USER_DATA = 52,
			GET_POSSESSION_FINITE_ITEM_LIST = 53,
			GET_POSSESSION_FURNITURE_LIST = 54,
			GET_QUEST_LIST_6 = 55,
			GET_QUEST_PROGRESS_6 = 56,
			GET_RANKING_FOR_OUTING_LIST = 57,
			GET_RECOMMEND_ITEM = 58,
			GET_RECORD_LIST = 59,
			GET_SIMPLE_USER_DATA = 60,
			GET_STAGE_DATA = 61,
			GET_STAGE_QUEST_LIST = 62,
			GET_SYSTEM_DATA = 63,
			GET_SYSTEM_VERSION = 64,
			GET_TELOP_LIST = 65,
			GET_TEXTURE_TBL = 66,
			GET_USER_DATA = 67,
			GET_USER_PRESENT_LIST = 68,
			GET_WEB_IDOLTV = 69,
			GET_WEB_INVITE = 70,
			GET_WEB_LINK = 71,
			KIWI_CALLBACK = 72,
			NOTIFY_EAT_FOOD = 73,
			NOTIFY_RESTAURANT_EVENT = 74,
			NOTIFY_STAGE_QUEST_END = 75,
			NOTIFY_STAGE_QUEST_START = 76,
			OPEN_WEBVIEW = 77,
			PETITION_FRIEND_ENTRY = 78,
			PURCHASE_APP_STORE_CONFIRM = 79,
			PURCHASE_APP_STORE_RESERVE = 80,
			PURCHASE_GOOGLE_STORE_CONFIRM = 81,
			PURCHASE_GOOGLE_STORE_RESERVE = 82,
			PURCHASE_KIWI_STORE_CONFIRM = 83,
			PURCHASE_KIWI_STORE_RESERVE = 84,
			PURCHASE_SPECIFIED_EXPANSION_LEVEL = 85,
			PUT_LAYOUT = 86,
			PUT_LAYOUT_SAVE_LOAD = 87,
			READ_EVENT = 88,
			RECEIVE_USER_PRESENT = 89,
			MAX
		}

		private static readonly string[] s_urls = new string[(int)URL_ID.MAX];
		private static readonly object s_lock = new object();

		/// <summary>
		/// Replaces the URL of id. Ids outside the table are ignored. Called from the ENTRY reply,
		/// on a worker thread.
		/// </summary>
		public static void Update(URL_ID id, string url)
		{
			if ((uint)id >= (uint)URL_ID.MAX) {
				return;
			}
			lock (s_lock) {
				s_urls[(int)id] = url;
			}
		}

		public static string Ref(URL_ID id)
		{
			if ((uint)id >= (uint)URL_ID.MAX) {
				return string.Empty;
			}
			lock (s_lock) {
				return s_urls[(int)id] ?? string.Empty;
			}
		}
	}
}
