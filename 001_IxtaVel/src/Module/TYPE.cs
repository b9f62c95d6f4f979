namespace Module
{
	/// <summary>
	/// UI module kinds. DLG_* are dialog parts, MENU_* are menu parts, and the rest are widgets
	/// placed inside either.
	/// </summary>
	public enum TYPE
	{
		DLG_BASE,
		DLG_TITLE,
		DLG_TEXT_BOX,
		DLG_BUTTON,
		DLG_FURNITURE_INFO,
		DLG_GET_ITEM,
		DLG_RECIPE_OPEN_INFO,
		DLG_RECIPE_LEVELUP_INFO,
		DLG_SERVED_RECIPE_INFO,
		DLG_BUTLER_MESSAGE,
		DLG_QUEST_TEXT_BOX,
		DLG_LOGINBONUS_INFO,
		DLG_EXCHANGE,
		MENU_BASE,
		MENU_TITLE,
		MENU_BUTTON,
		MENU_TABS,
		TEXT,
		FIT_TEXT,
		TEXT_BUTTON,
		MULTI_BUTTON,
		LINE,
		COIN,
		ICON,
		COUNTER,
		COUNTER_SET,
		RECIPE_ICON,
		QUANTITY,
		QUANTITY_WITH_ICON,
		RECIPE_STATUS,
		BUTLER_FACE,
		IDOL_FACE,
		HEROINE_SMILE,
		HEROINE_ANIM,
		INPUT_BIRTHDATE,
		BAR,
		EXP_BAR,
		RECIPE_INFO,				// Recipe Info Modules
		SPRITE,
		FURNITURE_INFO,
		IDOL_GOODS_INFO,
		SKEWED_FRACTION,
		EDITOR,
		SCROLL_LIST,
		/// <summary>
		/// The member name is spelled TEXE; renaming it breaks every reference to it.
		/// </summary>
		TEXE_BOX_WITH_MEMO,			// Text box with memo
		PAGE_SWITCH_BUTTON,			// Page switch button module
		MENU_TITLE_FOR_RECIPE,		// For recipe, see through MenuTitle.
		MENU_TABS_FOR_RECIPE,		// For recipes, see bottom MenuTabs.
	};
}
