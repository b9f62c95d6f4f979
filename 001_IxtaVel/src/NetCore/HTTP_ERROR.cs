namespace NetCore
{
	/// <summary>
	/// Network and server error codes. Client-side codes stay below 0x20. HTTP failures are grouped
	/// in 0x20-0x3F, and the server reports codes from 0x100 upward by category.
	/// </summary>
	public enum HTTP_ERROR
	{
		ERROR_NONE = 0,

		// client
		ERROR_USER_CANCEL = 1,			// User cancelled
		/// <summary>
		/// Values 2 to 15 are left unused, so client codes start again at 16.
		/// </summary>
		ERROR_CONECCTION_DISABLE = 16,	// Offline
		ERROR_REQUEST_FAILED = 17,		// Couldn't send request 
		ERROR_RESPONSE_FAILED = 18,		// Couldn't analyze response
		ERROR_CRYPT_FAILED = 19,		// Encryption/Decryption failed
		ERROR_PARSE_FAILED = 20,		// Parsing failed
		
		// HTTP
		ERROR_UNKNOWN_HTTP_ERROR_BASE = 0xF000,

		/// <summary>
		/// The low nibble gives the status inside its group: 0x2_ holds request errors and 0x3_
		/// holds server errors. The x_F code is the catch-all for the group.
		/// </summary>
		ERROR_BAD_REQUEST = 0x20,					// 400
		ERROR_BAD_RESPONSE = 0x21,					// Bad response - valid response, but not one that we can decrypt

		ERROR_UNAUTHORIZED = 0x22,					// 401

		ERROR_FORBIDDEN = 0x23,						// 403

		ERROR_NOT_FOUND = 0x24,						// 404

		ERROR_METHOD_NOT_ALLOWED = 0x25,			// 405

		ERROR_REQUEST_TIMEOOUT = 0x26,				// 408
		ERROR_UNKNOWN_REQUEST_ERROR = 0x2F,			// Other misc request error
		
		/// <summary>
		/// 5xx statuses map to 0x30-0x33. The gap up to 0x3F leaves room for more without moving
		/// the catch-all.
		/// </summary>
		ERROR_SERVER_ERROR = 0x30,					// 500

		ERROR_BAD_GATEWAY = 0x31,					// 502

		ERROR_SERVICE_UNAVAILABLE = 0x32,			// 503

		ERROR_GATEWAY_TIMEOUT = 0x33,				// 504

		ERROR_UNKNOWN_SERVER_ERROR = 0x3F,			// other misc server transaction error

		// ALT
		ERROR_FATAL = 0x0100,						// Gets set by the SYSTEM level, what to do...
		ERROR_DB = 0x0110,							// Error associated with database connection
		ERROR_CRYPT = 0x0120,						// Error associated with encryption/decryption
		ERROR_MEMCACHED = 0x0130,					// Error associated with Memcached connection
		ERROR_NOT_SUPPORTED_DEVICE = 0x140,			// Unauthorized terminal
		ERROR_SERVER_TIMEOUT = 0x0150,				// Server Maintenance
		ERROR_AVAILABLE_VERSION = 0x0160,			// Old Version

		// MONITOR
		ERROR_MAINTENANCE = 0x0200,					// Maintenance error
		ERROR_SERVICE_BEGIN = 0x0201,				// Maintenance start
		ERROR_SERVICE_END = 0x0202,					// Maintenance end

		// UPDATE_DATA
		ERROR_UPDATE_DATA = 0x0300,					// update error

		// COMMON
		ERROR_ILLEGAL_PARAM = 0x1000,				// Invalid option value
		ERROR_NO_LOGINKEY = 0x1010,					// Authentication key appears to be invalid
		ERROR_NG_WORD = 0x1020,						// Bad option value
		ERROR_NO_UID = 0x1030,						// Unknown user
		ERROR_NO_FCODE = 0x1040,					// Unknown Friend code 
		ERROR_ILLEGAL_AGENT = 0x1050,				// Illegal OS
		ERROR_NOT_MATCH_DEVICE = 0x1060,			// inconsistent devices

		// USER_CACHE
		ERROR_USER_CACHE_NO_DATA = 0x2000,			// No user cache cache data
		ERROR_USER_CACHE_WRITE = 0x2001,			// User cache write failure

		// USER
		ERROR_USER_CREATE = 0x2010,					// Failed to create user
		ERROR_USER_UPDATE = 0x2011,					// Updating user failed
		ERROR_USER_EXIST = 0x2012,					// User exists already

		// USER_DATA
		ERROR_USER_NO_DATA = 0x2020,				// No user data associated with the user
		ERROR_USER_DATA_LOAD = 0x2021,				// Loading user information failed

		// USER_LIMIT
		ERROR_USER_HP_ZERO = 0x2030,				// Insufficient health
		ERROR_USER_HP_MAX = 0x2031,					// User is already at full health
		ERROR_USER_HP_LESS = 0x2032,				// Health has fallen below 0
		ERROR_USER_HP_OVER = 0x2033,				// Health has exceeded the maximum
		ERROR_USER_ACCESS_LESS = 0x2040,			// Login Bonus count has fallen below 0
		ERROR_USER_ACCESS_OVER = 0x2041,			// Login Bonus count has exceeded the maximum
		ERROR_USER_OVER_AGE_LIMIT = 0x2042,			// The corresponding User is over the age of 13
		ERROR_USER_NO_STOCK = 0x2050,				// Not enough Stock
		ERROR_USER_NO_RESERVE = 0x2051,				// The ticket has already been used up
		ERROR_USER_NO_USED = 0x2052,				// Ticket has not been used
		ERROR_USER_IS_IDOL_EMPLOYEE = 0x2053,		// The corresponding User is already an Idol cook

		// SHOP
		ERROR_SHOP_NO_STOCK = 0x2060,				// Not enough stock
		ERROR_SHOP_NO_RESERVE = 0x2061,				// Already used ticket.
		ERROR_SHOP_NO_SALE_TIME = 0x2062,			// Outside sales time
		ERROR_SHOP_LIMIT_COUNT = 0x2063,			// Limit per person has been exceeded
		ERROR_SHOP_NOT_ENOUGH_MONEY = 0x2064,		// Insufficient money
		ERROR_SHOP_STOCK_OVER = 0x2065,				// Too much supply
		ERROR_SHOP_NO_ID = 0x2066,					// The corresponding goods do not exist
		ERROR_SHOP_NOT_ENOUGH_RICH = 0x2067,		// Insufficient rich
		ERROR_SHOP_NOT_ENOUGH_JEWEL = 0x2068,		// Insufficient Gem
		ERROR_SHOP_NO_EX_LEVEL = 0x2070,			// The corresponding level item does not exist
		ERROR_SHOP_EX_LEVEL_OVER = 0x2071,			// Excess level goods owned
		/// <summary>
		/// 0x2080 and above are store purchase and receipt checks. Some are split by platform
		/// because receipts are verified differently on each.
		/// </summary>
		ERROR_STORE_NO_ID = 0x2080,					// The corresponding product does not exist
		ERROR_STORE_NO_SALE_TIME = 0x2081,			// Outside sales time
		ERROR_STORE_IOS_STOCK_OVER = 0x2082,		// iOS:  too many of goods sold
		ERROR_STORE_OTHER_STOCK_OVER = 0x2083,		// Non-iOS:   too many of goods sold
		ERROR_STORE_NO_RESERVE_TICKET = 0x2084,		// Reserved ticket doesn't exist
		ERROR_STORE_PROCESSED_TICKET = 0x2085,		// Already processed ticket exists
		ERROR_STORE_PROCESSED_SPECIFICATION = 0x2086,	// Already given the same specification
		ERROR_STORE_ITUNES_HTTP_TIMEOUT = 0x2087,	// iOS: iTunes HTTP: Timed out
		ERROR_STORE_ITUNES_HTTP_STATS = 0x2088,		// iOS: iTunes HTTP: abnormal status
		ERROR_STORE_ITUNES_UNINTELLIGIBLE = 0x2089,	// iOS: Unintelligible iTunes response
		ERROR_STORE_ITUNES_ERROR = 0x208A,			// iOS: iTunes receipt authentication error
		ERROR_STORE_KIWI_NO_RECEIPT_DATA = 0x208B,	// iOS: Validation errors due to Kiwi PurchaseData nonexistence
		ERROR_STORE_GOOGLE_INVALID_RECEIPT = 0x208C,// Android: Receipt verification failed
		ERROR_STORE_GOOGLE_FATAL = 0x208D,			// Android: Fatal error at product verification server side
		/// <summary>
		/// 0x20F1 sits at the top of the user block, apart from the other store codes.
		/// </summary>
		ERROR_CLIENT_PURCHASE = 0x20F1,				// Failure in payment process

		// AUTH
		ERROR_AUTH = 0x2100,						// Authentication error
		ERROR_AUTH_LPP_ID = 0x2130,					// Invalid LPP-ID
		ERROR_AUTH_LPP_ID_NON = 0x2132,				// Different from current LPP_ID
		ERROR_AUTH_LPP_ID_NO_LINK_GAME = 0x2134,	// No LPP-ID association with this game
		ERROR_AUTH_LPP_ID_EXIST_LINK_GAME = 0x2136,	// Already associated with this game / device
		ERROR_AUTH_UNUSABLE_PSWD = 0x2142,			// You can't use this password
		ERROR_AUTH_HTTP_TIMEOUT = 0x2201,			// HTTP timed out
		ERROR_AUTH_HTTP_STATS = 0x2202,				// HTTP error status
		ERROR_AUTH_FATAL = 0x2203,					// Fatal error
		ERROR_AUTH_END = 0x22FF,					// Other misc Auth error
		
		// FRIEND
		ERROR_FRIEND_ONESELF = 0x2300,				// Unable to register oneself as a friend
		ERROR_FRIEND_NO_PEER = 0x2301,				// Unable to find such a user
		ERROR_FRIEND_OVER_NUM = 0x2302,				// Unable to raise the number of friends any more.
		ERROR_FRIEND_REGISTERED_USER = 0x2303,		// That user is already registered
		ERROR_FRIEND_BLACK_USER = 0x2304,			// That user is already blacklisted
		ERROR_FRIEND_ENTRY_USER = 0x2305,			// User has friendship requests pending
		ERROR_FRIEND_PENDING_OVER_NUM = 0x2306,		// Friendship requests pending can't be raised	
		ERROR_FRIEND_PEER_OVER_NUM = 0x2307,		// Number of users can't be raised so as not to exceed maximum number of friends
		ERROR_FRIEND_ENTRY_OVER_NUM = 0x2308,		// Number of users hasn't reached the outstanding friendship requests 
		ERROR_FRIEND_ALREADY_ATE = 0x2309,			// Already ate user's food
		
		// BLACK
		ERROR_BLACK_ONESELF = 0x2310,				// Unable to blacklist oneself
		ERROR_BLACK_NO_PEER = 0x2311,				// Unable to find such a user
		ERROR_BLACK_OVER_NUM = 0x2312,				// The number of users blacklisted can't be raised any more. 
		ERROR_BLACK_REGISTERED_USER = 0x2313,		// User already registered as a friend
		ERROR_BLACK_FRIEND_USER = 0x2314,			// User has friendship requests pending	
		ERROR_BLACK_FRIEND_ENTRY_USER = 0x2315,		// User has friendship requests pending
		
		// FOOTPRINT 
		ERROR_FOOTPRINT_ONESELF = 0x2320,			// Can't visit oneself
		
		// DL
		ERROR_DL_DELETED_DATA = 0x3000,				// Deleted data
		ERROR_DL_LIMITED_DATA = 0x3001,				// Limited data
		ERROR_DL_BROKEN_DATA = 0x3002,				// Incomplete data
		ERROR_DL_ILLEGAL_TICKET = 0x3010,			// Invalid ticket error

		// CODE
		ERROR_CODE_INVALID = 0x3100,
		ERROR_CODE_TIME_LIMIT = 0x3101,
		ERROR_CODE_USE_LIMIT = 0x3102,
		ERROR_CODE_MULTIPLE_TYPE = 0x3103,
		ERROR_CODE_MULTIPLE_ISSUE = 0x3104,
		ERROR_CODE_MULTIPLE_CODE = 0x3105,
		ERROR_CODE_DELETED = 0x3106,
		
		// CHEATING ERROR	
		ERROR_COOK_UNKNOWN_RECIPE = 0x4000,			// Tried to cook a wrong recipe, someone trying to cheat.
		ERROR_COOK_SHORTAGE_COST = 0x4001,			// Not enough stamina/money
		ERROR_EAT_FAILED_NOT_FRIEND = 0x4010,		// The serve appears to have failed because the serve recipient is not a friend
		ERROR_EAT_FAILED_COUNT_OVER = 0x4011,		// Serve failed because leftover serve capacity is below 1
		ERROR_EAT_FAILED_ALREADY_EAT = 0x4012,		// Already served.   This means the serve wasn't attempted from cooking recipe selection screen, Ouch!
		ERROR_EAT_FAILED_ILLEGAL_RECIPE = 0x4013,	// Attempted to serve a bad recipe.  Haha!
		ERROR_LAYOUT_NOT_FOUND = 0x4020,			// The layout information of the specified id does not exist
		ERROR_LAYOUT_BROKEN = 0x4021,				// Something's wrong with the layout information. ex) Wrong furniture OR not enough space to set furniture, etc..
		ERROR_COMP_UNKNOWN_RECIPE = 0x4100,			// Tried to create a bogus recipe; could be a cheater 
		ERROR_COMP_ITEM_NOT_FOUND = 0x4101,			// Attempted to use a recipe without ownership.  Seems valid, but is requesting a recipe that the player doesn't have. 
		ERROR_COMP_LOST_RECIPE = 0x4102,			// Attempted to use a recipe without ownership.  Seems valid, but is requesting a recipe that the player doesn't have. 
		ERROR_COMP_SHORTAGE_COST = 0x4103,			// Not enough money
		ERROR_COMP_MAX_LEVEL = 0x4104,				// Recipe is at max level.   CHEATER SUSPECTED.
		ERROR_COMP_INVALID_COMBINATION = 0x4105,	// Incorrect combination of materials
		
		// INFO
		ERROR_INFO_NOT_FOUND = 0x5000,				// If the information item (ie: idol_profile) doesn't exist corresponding to the request.
		ERROR_INFO_DIFFERENT_UID = 0x5001,			// If the UUID is different from the information (ie: idol_profile)
		ERROR_INFO_DELETED_DATA = 0x5002,			//  If you want information doesn't apply (ex: corresponding to a specific idol_profile gift is missing).
		
		// GACHA
		SSL_ERROR_GACHA_NO_ID = 0x6000,				// If the gacha doesn't exist (not open).
		SSL_ERROR_GACHA_NOT_ENOUGH_COST = 0x6001,	// If you don't have enough cost for gacha.
		SSL_ERROR_GACHA_NO_RESERVE = 0x6002,		// If there is no ticket consume.
		SSL_ERROR_GACHA_ILLEGAL_PARAM = 0x6003,		// If there are something wrong with the parameter.
		SSL_ERROR_GACHA_NOT_ENOUGH_TICKET = 0x6004,	// If you don't have enough gacha ticket.
		SSL_ERROR_GACHA_NOT_ENOUGH_JEWEL = 0x6005,	// If you don't have enough gacha jewel.
		SSL_ERROR_GACHA_DRAW_FAILED = 0x6006,		// If gacha's draw is failed. (Fatal error)
		SSL_ERROR_GACHA_NOT_ENOUGH_STAMP = 0x6007,	// If you don't have enough stamp
		SSL_ERROR_GACHA_NOT_ENOUGH_RICH = 0x6008,	// If you don't have enough rich
		
		// STAGE
		ERROR_STAGE_NOT_FOUND = 0x7000,				// Stage master isn't available
		ERROR_STAGE_QUEST_NOT_FOUND = 0x7001,		// Quests master isn't available
		ERROR_STAGE_OPEN_LIMIT = 0x7002,			// If Stage isn't unlocked
		ERROR_STAGE_OUTSIDE_OF_PERIOD = 0x7003,		// Not within the order period.
		ERROR_STAGE_ALREADY_ORDER = 0x7004,			// Already ordered this specific quest
		ERROR_STAGE_EXEC_ANOTHER_QUEST = 0x7005,	// Attempted to cook another recipe while cooking a recipe
		ERROR_STAGE_DELETED_QUEST = 0x7006,			// Quests master has been deleted since order
		ERROR_STAGE_NOT_HAVING = 0x7007,			// Attempted to accept a bogus request
		ERROR_STAGE_ALREADY_CLEAR = 0x7008,			// Already completed this quest before. 
		ERROR_STAGE_RETRY_WAIT = 0x7009,			// Retry wait time has not passed.
		/// <summary>
		/// After 0x7009 comes 0x7010, so 0x700A-0x700F are skipped. The values follow
		/// decimal-looking steps and must not be filled in by sequence.
		/// </summary>
		ERROR_STAGE_NOT_EXEC_QUEST = 0x7010,		// Not accepting recipe request  - attempt to clear stage before accepting a request
		ERROR_STAGE_ALREADY_EXEC = 0x7011,			// Already eating (BIG BUG).
		ERROR_STAGE_NOT_ENOUGH_COST = 0x7012,		// Not enough stamina cost
		ERROR_STAGE_NO_RESERVE = 0x7013,			// Ticket not in reserve
		/// <summary>
		/// 0xE000 sits outside every server category because the client sets it itself when the
		/// body is empty.
		/// </summary>
		ERROR_NULL_RESPONSE = 0xE000,				// Empty response from the server

		// Names the request classes and screens use
		OK = ERROR_NONE,
		NONE = ERROR_NONE,
		EXCEPTION_ERROR = ERROR_PARSE_FAILED,		// The reply could not be parsed
		INTERNAL_RESPONSE_IS_ZERO = ERROR_NULL_RESPONSE,
		INVALID_REQUEST = ERROR_NG_WORD,			// 4128: name changed or not allowed
		USER_DATA_NOT_FOUND = ERROR_USER_NO_DATA,
		NOT_POSSESSION = ERROR_COMP_ITEM_NOT_FOUND,	// Composition with a recipe not owned
		REFUSE = 0x2101,							// Sign-in refused: the flow ends without a dialog
		PLUS_PASS_NOT_FOUND = ERROR_AUTH_LPP_ID,	// Unknown plus pass or security code
		PROFILE_ERROR = 0x2140,						// Profile information invalid
		STUDIO_INFO_ERROR = 0x2141,					// Studio information invalid
		ERROR_CERTIFICATE_REGISTERED_CODE = 0x3110,	// Registration code already used
		ERROR_CERTIFICATE_BEFOREHAND_CODE = 0x3111,
		ERROR_CERTIFICATE_NEXT_CODE = 0x3112,
		ERROR_CERTIFICATE_BEFORE_CODE = 0x3113,		// Before its period
		ERROR_CERTIFICATE_END_CODE = 0x3114,		// After its period
		ERROR_CERTIFICATE_WRONG_CODE = 0x3115,		// Unknown code
		ERROR_CERTIFICATE_WRONG_COUNT = 0x3116,		// Too many wrong codes
	}
}
