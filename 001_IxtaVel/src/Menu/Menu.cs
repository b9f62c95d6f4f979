namespace Menu
{
	/// <summary>
	/// Screen identifiers. Members carry implicit ordinals, so adding one anywhere but the end
	/// renumbers every later screen.
	/// </summary>
	public enum TYPE
	{
		NONE,

		/*
		 * first column : Called from the item of the list.
		 * second column: Returns the response.
		 */
		MAIN,
		JEWEL,
		QUEST_ROOT,					// ----- ----- ----- ----- -----
		QUESTS,						// 1 ○   - ----- - -----
		QUEST_DETAILS,				// - ----- - ----- 2 ○   ※Returns to the quest list.
		BOSS_LIST,					// - ----- - ----- 3 ○   ※Returns to the quest list.
		CQ_RESULT,
		ITEMS,
		INVENTORY,					//       1 ○ - - -
		STORE,						//       2 ○ - - -
		PROFILE,					// ----- ----- ----- -----
		MY_PROFILE,					// - ----- 1 ○ - -
		USER_PROFILE,				// - ----- 2 ○ - ※Seems to be currently unused.
		RECIPE,						// ----- ----- ----- -----
		MY_RECIPE,					// - ----- 1 ○ - -
		FRIEND_RECIPE,				// - ----- 2 ○ - ※Seems to be currently unused.
		LAYOUT,
		IDOL_GOODS,
		OPTION,						// - -----
		BGM,						// - -----
		PLAYER,						// - ----- 1 ○ 1 ○
		FRIENDLIST,					// - ----- - ----- 2 ○
		TRACKERLIST,				// - ----- - ----- 3 ○
		BLACKLIST,					// - ----- - ----- 4 ○
		PLUSPASS,					// - ----- - ----- - -----
		FRIENDCODE,					// - ----- - ----- - -----
		NOTIFICATIONS,				// - ----- - ----- - -----
		NOTIFICATION_DETAILS,		// - ----- - ----- - -----
		GIFTBOX,					// - ----- - ----- - -----
		GIFT_DETAILS,				// - ----- - ----- - -----
		ALBUM,						// - ----- - ----- - -----
		EVENTS,						// - ----- - ----- - ----- ※Event entry screen discontinued
		EVENTS_V2,
		RECOMMEND,					// - ----- - ----- - -----
		PLAYER_POPUP,				// ----- ----- ----- -----
		GACHA,						// ----- ----- ----- -----
		GACHA_SELECT,				// ----- - ----- - -----
		GACHA_ANIMATION,			// ----- - ----- - -----
		GACHA_RESULT_SINGLE,		// ----- - ----- - -----
		GACHA_RESULT_MANY,			// ----- - ----- - -----
		COMPOSITION,				// ----- - ----- - -----
		COMPOSITION_SELECTMODE,		// ----- - ----- - -----
		COMPOSITION_PW_SELECTBASE,	// ----- - ----- - -----
		COMPOSITION_PW_EXPECTATION,	// ----- - ----- - -----
		COMPOSITION_PW_SELECTADD,	// ----- - ----- - -----
		COMPOSITION_PW_ANIMATION,	// ----- - ----- - -----
		COMPOSITION_PW_RESULT,		// ----- - ----- - -----
		EXCHANGE,					// ----- - ----- - -----
		LOGIN_STAMP,				// ----- - ----- - -----
		RECIPE_QUEST_TARGET,		// ----- - ----- - -----
		RECIPE_SORT_SELECT,			// ----- - ----- - -----
		THEME_COOKING_EVENT_INFO,	// ----- - ----- - -----
		IDOL_SUPPORT_POINT_DETAIL	// - ----- - ----- - -----
	};

	/// <summary>
	/// Callback a menu uses to report an EVENT to its owner; arg carries the event's payload and
	/// its type depends on the event.
	/// </summary>
	public delegate void Handler( MenuBase sender, EVENT menu_event, object arg );

	/// <summary>
	/// Events a menu raises through Handler. NONE keeps the zero value from meaning a real event.
	/// </summary>
	public enum EVENT
	{
		NONE,
		CLOSE,
		RECIPE_SELECTED,
		PLAYER_SELECTED,
		POPUP_PROFILE_MENU_SHOW,
		POPUP_PROFILE_MENU_HIDE,
		POPUP_REQUEST_COMPLETED,
		ITEMS_SWITCH_TO_STORE,
		ITEMS_USE_ITEM,
		ITEMS_SWITCH_TO_INVENTORY,
		LAYOUT_READY,
		LAYOUT_TAP_TAB,
		LAYOUT_SELECTED,
		LAYOUT_CLOSE,
		LAYOUT_ERROR_CLOSE,
		/// <summary>
		/// GACHA_* and COMPOSITION_TO_* events each name the screen to move to, so they track the
		/// GACHA_* and COMPOSITION_* screen types above.
		/// </summary>
		GACHA_CLOSE,				// Moves to the previous screen.
		GACHA_SELECT,				// Selects a gacha.
		GACHA_ANIMATION,			// Moves from selection screen to gacha animation screen.
		GACHA_RESULT,				// Moves from gacha animation screen to the gacha result screen.
		COMPOSITION_TO_CLOSE,		// Return to previous screen
		COMPOSITION_TO_SELECTMODE,	// While on the Golden Weapon Composition screen, returns to Weapon Mode list, still on the Weapon Composition screen.
		COMPOSITION_TO_PW_SELECTBASE,	// Moves to Golden Weapon Composition - during weapon selection
		COMPOSITION_TO_PW_SELECTMODE,	// Moves to Golden Weapon Composition - weapon list
		COMPOSITION_TO_PW_ADD,		// Moves to Golden Weapon Composition - after Weapon Mode List
		COMPOSITION_TO_PW_RESULT,	// Move from Weapon Composition - animation to results
		COMPOSITION_TO_PW_ANIMATION,// Moves to Golden Weapon Composition - after results. (Comp-Mode List or Compose-Select return in progress)
		/// <summary>
		/// The boss and quest events below drive the quest screens rather than closing the menu.
		/// </summary>
		BOSS_ORDER_ENTRY,			// Boss order entry
		BOSS_ABORT_ENTRY,			// Finish implementing boss cooking
		QUEST_SHOW_NORMAL,			// Normal quest
		QUEST_SHOW_BOSS,			// Boss quest
		QUEST_SHOW_RECIPE,			// Recipe quest
		CHALLENGE_QUEST_RETRY,		// Retry limited Challenge Quest
	};
}
