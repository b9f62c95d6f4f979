/*
 * Defines the restaurant's shared vocabulary: customer kinds as combinable bit flags, furniture
 * and recipe attributes, rarity and rating scales, and two interfaces. Through these interfaces a
 * customer speaks lines and picks a recipe from the floor layout, given a per-recipe float
 * function. Several enums end with a NUM member whose value equals the count of members before it,
 * so it can size per-kind tables.
 */
namespace Restaurant
{
	/// <summary>
	/// With Flags, each single kind owns one bit, and kinds combine by bitwise OR and are tested
	/// with masks.
	/// </summary>
	[System.Flags]
	public enum CUSTOMER_TYPE
	{
		NONE				= 0,
		NON_PLAYER			= 1 << 0,	// Unregistered guest
		PLAYER				= 1 << 1,	// Player
		FRIEND				= 1 << 2,	// Friend of player
		IDOL				= 1 << 3,	// Idol chef
		BOSS				= 1 << 4,	// Boss
		THEME_COOKING_BOSS  = 1 << 5,	// Theme cooking event boss
		/// <summary>
		/// IDOL_BOSS is BOSS | IDOL, which is 16 | 8 = 24, so a mask test for either bit alone also
		/// matches it.
		/// </summary>
		IDOL_BOSS			= BOSS | IDOL,
	};

	public enum ACTION_TYPE
	{
		ACTION_NONE,
		ACTION_IDOL_ACT,
		ACTION_RECIPE_ACT,
		ACTION_FURNITURE_ACT,
		ACTION_FURNITURE_CATEGORY_ACT,
		ACTION_IDOL_COMMENT,

		/// <summary>
		/// Equals 6, the number of action types before it.
		/// </summary>
		ACTION_TYPE_NUM
	};

	public enum ACTION_CTRL
	{
		ACTION_CTRL_NONE,
		ACTION_CTRL_SEASON,
		ACTION_CTRL_DEFAULT,
		ACTION_CTRL_REPEAT,
		ACTION_CTRL_PRE_ENTER,
		ACTION_CTRL_BIRTHDAY,

		ACTION_CTRL_NUM
	};

	public enum FURNITURE_ACTION_KIND
	{
		KIND_SIT_DOWN,
	};

	public enum FURNITURE_ACTION_PARAM
	{
		PARAM_NONE,
		PARAM_ONLY,
		PARAM_SELECTABLE,
	};

	public enum FURNITURE_ACTION_TARGET
	{
		/// <summary>
		/// Values are not contiguous: idle is 0 and the character targets run 32 to 37, so casting
		/// any number from 1 to 31 gives no named member.
		/// </summary>
		TARGET_IDLE			= 0,
		TARGET_HEROINE		= 32,
		TARGET_BUTLER		= 33,
		TARGET_BOSS_MALE	= 34,
		TARGET_BOSS_FEMALE	= 35,
		TARGET_NPC_MALE		= 36,
		TARGET_NPC_FEMALE	= 37,
	};

	public enum FURNITURE_BUSINESS_TYPE
	{
		BUSINESS_NONE,
		BUSINESS_RICH,
		BUSINESS_POINT,
		BUSINESS_BOTH,
	};

	public enum FURNITURE_CATEGORY
	{
		CATEGORY_NONE,
		CATEGORY_DOOR,
		CATEGORY_FLOOR,
		CATEGORY_WALL,
		CATEGORY_TABLE,
		CATEGORY_CHAIR,
		CATEGORY_CART,
		CATEGORY_COUNTER,
		CATEGORY_FLOOR_ITEM,
		CATEGORY_TAPESTRY,
	};

	public enum FURNITURE_DISPLAY_TYPE
	{
		DISPLAY_NONE,
		DISPLAY_BILLBOARD,
		DISPLAY_MODEL,
	};

	public enum FURNITURE_EXCHANGE_TYPE
	{
		EXCHANGE_IMPOSSIBLE,
		EXCHANGE_STAMP,
		EXCHANGE_RICH,
	};

	public enum FURNITURE_GENRE
	{
		GENRE_NONE,
		GENRE_BASE,
		GENRE_OTHER,
		GENRE_JAPANESE,
		GENRE_EUROPEAN,
		GENRE_CHINA,
	};

	public enum FURNITURE_HEIGHT_TYPE
	{
		HEIGHT_NONE,
		HEIGHT_LOW,
		HEIGHT_MIDDLE,
		HEIGHT_HIGH,
	};

	public enum ITEM_TYPE
	{
		/// <summary>
		/// Has the same members in the same order as Present.TYPE, so both share numbers; for
		/// example, JEWEL is 5 in each.
		/// </summary>
		NONE,
		RECIPE,
		FURNITURE,
		ACHIEVEMENT,
		RICH,
		JEWEL,
		ITEM,
		BGM,
		EVENT,

		NUM
	};

	public enum RARITY
	{
		NONE,
		NORMAL,
		NORMAL_PLUS,
		RARE,
		RARE_PLUS,
		S_RARE,
		S_RARE_PLUS,
		SS_RARE,
		SS_RARE_PLUS,
		SSS_RARE,
		SSS_RARE_PLUS,
	};

	public enum RECIPE_COOKACTION
	{
		COOKACTION_NONE,
		COOKACTION_BURN,
		COOKACTION_COOK_BOIL,
		COOKACTION_FRY,
		COOKACTION_BOIL,
		COOKACTION_STEAM,
		COOKACTION_OVEN,
		COOKACTION_CUT,
		COOKACTION_KNEAD,
		COOKACTION_MIX,
		COOKACTION_PILE,
		COOKACTION_POUR,
		COOKACTION_GRASP,
		COOKACTION_BOIL_WATER,
	};

	public enum RECIPE_COOKWARE
	{
		COOKWARE_COOKING_NONE,
		COOKWARE_COOKING_STOVE,
		COOKWARE_OVEN,
		COOKWARE_COUNTER,

		COOKWARE_NUM
	};

	public enum RECIPE_GENRE
	{
		GENRE_NONE,
		GENRE_JAPANESE,
		GENRE_EUROPEAN,
		GENRE_CHINA,
		GENRE_OTHER,
		GENRE_DRINK,
		GENRE_MATERIAL,

		GENRE_NUM,
		/// <summary>
		/// GENRE_FAVORITE shares the value 7 with GENRE_NUM, so a loop that stops at GENRE_NUM
		/// skips it.
		/// </summary>
		GENRE_FAVORITE = GENRE_NUM,
	};

	public enum RECIPE_RARELITY
	{
		/// <summary>
		/// Mirrors RARITY member for member, so a cast keeps the level; for example, RARE_PLUS and
		/// RARELITY_RARE_PLUS are both 4.
		/// </summary>
		RARELITY_NONE,
		RARELITY_NORMAL,
		RARELITY_NORMAL_PLUS,
		RARELITY_RARE,
		RARELITY_RARE_PLUS,
		RARELITY_S_RARE,
		RARELITY_S_RARE_PLUS,
		RARELITY_SS_RARE,
		RARELITY_SS_RARE_PLUS,
		RARELITY_SSS_RARE,
		RARELITY_SSS_RARE_PLUS,
	};

	// Serve
	public enum FoodRating
	{
		/// <summary>
		/// Runs from Bad (0) to Excellent (5), while Reputation runs from Poor to Perfect, so equal
		/// names hold different numbers: Good is 3 here but 2 in Reputation.
		/// </summary>
		Bad,
		Poor,
		Average,
		Good,
		VeryGood,
		Excellent,
	};

	// Customer's Speech Trigger
	public enum CustomerSpeakID
	{
		Enter,				// Welcome!
		NoSeatsAvailable,	// No Chairs Available!
		NoFood,				// No Food Available!
		StartEating,		// Appetit! Yummi!
		Eat,				// I am loving food!
		TiredOfEating,		// I am too full, I cannot eat more.
		WantToEatMore,		// Boss NPC: I am hungry!
		FinishEating,		// Thank you, I am full. Leave.
		FinalRating,		// Final rating (Bad~Perfect)
		LeaveSeat,			// Set the follow-up to say goodbye to this
		Sit,				// Sat down
		Order,				// Ordered
	};

	// Customer Interface
	public interface CustomerSpeaker
	{
		bool Speak( CustomerSpeakID id );
		/// <summary>
		/// The param argument is optional and is null when left out.
		/// </summary>
		string GetWords( CustomerSpeakID id, object param = null );
		void SetRecipeInfo( RecipeInfo recipeInfo );
	};

	// Finding the Recipe of Customer Hope
	public interface IRecipeChooser
	{
		/// <summary>
		/// ChooseCombo takes the same layout and preference function as Choose, plus the recipes
		/// already eaten and an attenuation coefficient.
		/// </summary>
		RecipeInfo Choose( FloorLayout floorLayout, System.Func<RecipeInfo, float> getPreferenceCoeff );

		RecipeInfo ChooseCombo( FloorLayout floorLayout, System.Func<RecipeInfo, float> getPreferenceCoeff
			, System.Collections.Generic.IEnumerable<RecipeInfo> eatenRecipes, float attenuationCoeff );
	};

	// Evaluation of customers
	public enum Reputation
	{
		Poor,
		Average,
		Good,
		VeryGood,
		Excellent,
		Perfect,
	};
}
