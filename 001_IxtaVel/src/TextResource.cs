/// <summary>
/// テキストの取り出し口. 番号は TextRes* の TEXT_ID の組み立て (namespace 番号 &lt;&lt; 26 | シート &lt;&lt; 21 | 行) に従う.
/// 本体は TextManager.
/// </summary>
public static class TextResource
{
	/// <summary>
	/// Each constant is the TextRes.TEXT_ID value cast to uint, so it can be passed straight to
	/// GetText(uint).
	/// </summary>
	public const uint MENU_SORT = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_EXPLANATION;
	public const uint MENU_SORT_DEFAULT = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_TYPE_DEFAULT;
	public const uint MENU_SORT_COST = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_TYPE_COST;
	public const uint MENU_SORT_NEW = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_TYPE_NEW;
	public const uint MENU_SORT_GOURMET = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_TYPE_GOURMET;
	public const uint MENU_SORT_RARELITY = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_TYPE_RARELITY;
	public const uint MENU_SORT_LEVEL = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_TYPE_LEVEL;
	public const uint MENU_SORT_RICH = (uint)TextRes.TEXT_ID.TXT_UI_RECIPE_SORT_TYPE_RICH;

	public static class Quest
	{
		public const uint EmptyList = (uint)TextRes.TEXT_ID.TXT_UI_QUEST_LISTNULL;
	}

	/// <summary>
	/// Bit positions in a text number: the category starts at bit 26, the sheet at bit 21, and the
	/// row fills the low 21 bits.
	/// </summary>
	private const int CATEGORY_SHIFT = 26;
	private const int SHEET_SHIFT = 21;

	/// <summary>
	/// Category numbers used by the getters below; Id shifts each one by CATEGORY_SHIFT.
	/// </summary>
	private const uint ACHIEVEMENT = 0x01;	// TextRes01
	private const uint INTERIOR = 0x02;		// TextRes02: 0 名前, 1 説明
	private const uint RECIPE = 0x03;		// TextRes03: 0 名前, 1 サブジャンル
	private const uint QUEST = 0x05;		// TextRes05: 0 名前, 1 説明
	private const uint BOSS = 0x06;			// TextRes06
	private const uint STAGE = 0x07;		// TextRes07: 0 名前, 1 説明
	private const uint BOSS_BALOON = 0x08;	// TextRes08
	private const uint TIPS = 0x09;			// TextRes09
	private const uint BGM = 0x0A;			// TextRes0A
	private const uint IDOL_TEXT = 0x0C;	// TextRes0C: シート = アイドル ID

	/// <summary>
	/// Builds a number by OR-ing the parts, for example Id(QUEST, 1, 10) = 5 &lt;&lt; 26 | 1
	/// &lt;&lt; 21 | 10 = 335544320 + 2097152 + 10 = 337641482. The parts are not masked, so the
	/// sheet must be below 32 and the row between 0 and 2097151 for the fields to stay apart. A
	/// negative row cast to uint sets every high bit.
	/// </summary>
	private static uint Id(uint category, uint sheet, int row)
	{
		return (category << CATEGORY_SHIFT) | (sheet << SHEET_SHIFT) | (uint)row;
	}

	/// <summary>
	/// Every overload casts its enum to uint and ends here, so every lookup goes through
	/// TextManager.Get.
	/// </summary>
	public static string GetText(uint id)
	{
		return TextManager.Get(id);
	}

	public static string GetText(TextRes.TEXT_ID id)
	{
		return GetText((uint)id);
	}

	public static string GetText(TextData.ID id)
	{
		return GetText((uint)id);
	}

	public static string GetText(TEXT id)
	{
		return GetText((uint)id);
	}

	public static string GetText(TextManager.TXT_UI_MENUEVENT_T id)
	{
		return GetText((uint)id);
	}

	/// <summary>
	/// Forwards to TextManager.ClearCache; this class caches nothing itself.
	/// </summary>
	public static void ClearCache()
	{
		TextManager.ClearCache();
	}

	/// <summary>
	/// Categories without a sheet enum use sheet 0. Interior, quest and stage texts take their
	/// sheet from the TextRes02, TextRes05 and TextRes07 SHEET enums.
	/// </summary>
	public static string GetAchievementText(int id) { return GetText(Id(ACHIEVEMENT, 0, id)); }
	public static string GetFurnitureName(int id) { return GetText(Id(INTERIOR, (uint)TextRes02.SHEET.INTERIOR_NAME, id)); }
	public static string GetFurnitureDescription(int id) { return GetText(Id(INTERIOR, (uint)TextRes02.SHEET.INTERIOR_EXPLANATION, id)); }
	public static string GetRecipeName(int id) { return GetText(Id(RECIPE, 0, id)); }
	public static string GetSubgenreName(int id) { return GetText(Id(RECIPE, 1, id)); }
	public static string GetQuestName(int id) { return GetText(Id(QUEST, (uint)TextRes05.SHEET.QUEST_NAME, id)); }
	public static string GetQuestDescription(int id) { return GetText(Id(QUEST, (uint)TextRes05.SHEET.QUEST_EXPLANATION, id)); }
	public static string GetBossName(int id) { return GetText(Id(BOSS, 0, id)); }
	public static string GetBossQuestName(int id) { return GetText(Id(STAGE, (uint)TextRes07.SHEET.STAGE_NAME, id)); }
	public static string GetBossQuestDescription(int id) { return GetText(Id(STAGE, (uint)TextRes07.SHEET.STAGE_EXPLANATION, id)); }
	/// <summary>
	/// Balloon and tips lookups take the sheet from the caller, so both sheet and row come from
	/// outside.
	/// </summary>
	public static string GetBossBaloonMessage(int sheet, int id) { return GetText(Id(BOSS_BALOON, (uint)sheet, id)); }
	public static string GetTipsText(int sheet, int index) { return GetText(Id(TIPS, (uint)sheet, index)); }
	public static string GetBgmName(int id) { return GetText(Id(BGM, 0, id)); }

	/// <summary>
	/// アイドルの呼び名. TextRes0C: シート番号がアイドル ID
	/// </summary>
	public static string GetIdolNickname(int idol_id, int row)
	{
		// The idol ID goes into the sheet bits, so only IDs 0 to 31 give distinct numbers.
		return GetText(Id(IDOL_TEXT, (uint)idol_id, row));
	}
}
