/*
 * Stateless helpers for the menu screens. They build resource paths for menu views from a menu
 * type's enum name, turn categories into label names and tab tap events, map recipe rarities to
 * short label strings, and hold four fixed background colors. Every method maps its input directly
 * to a value.
 */
using UnityEngine;

/// <summary>
/// メニュー画面の定数：プレハブのパス、タブのラベルとイベント、下地の色。
/// </summary>
public static class MenuParams
{
	/// <summary>メニュービューのプレハブの置き場所</summary>
	private const string MENU_VIEW_PREFAB_DIR = "UI/Menu/";
	/// <summary>レイアウトで作るメニュービューの置き場所</summary>
	private const string LYT_MENU_VIEW_DIR = "Lyt/Menu/";

	/// <summary>
	/// Four readonly background colors, one for each menu kind named in the field, all fully
	/// opaque.
	/// </summary>
	public static readonly Color MenuBaseColorInventory = new Color(0.96f, 0.92f, 0.84f, 1f);
	public static readonly Color MenuBaseColorStore = new Color(0.92f, 0.96f, 0.84f, 1f);
	public static readonly Color MenuBaseColorComposition = new Color(0.92f, 0.88f, 0.96f, 1f);
	public static readonly Color MenuBaseColorChallengeQuest = new Color(0.96f, 0.86f, 0.84f, 1f);

	/// <summary>
	/// メニュービューのプレハブのパス（種類の名前）。NONEはnull。
	/// </summary>
	public static string MenuViewPrefabPath(Menu.TYPE type)
	{
		// NONE has no view, so null is returned instead of a path built from its name.
		if (type == Menu.TYPE.NONE) {
			return null;
		}
		// The enum name is used directly as the file name, so renaming a Menu.TYPE member changes
		// the path; for example, JEWEL gives UI/Menu/JEWEL.
		return MENU_VIEW_PREFAB_DIR + type.ToString();
	}

	/// <summary>
	/// レイアウトで作るメニュービューのリソースパス。NONEはnull。
	/// </summary>
	public static string LytMenuViewPath(Menu.TYPE type)
	{
		if (type == Menu.TYPE.NONE) {
			return null;
		}
		// Same rule as MenuViewPrefabPath under another folder; JEWEL gives Lyt/Menu/JEWEL.
		return LYT_MENU_VIEW_DIR + type.ToString();
	}

	/// <summary>
	/// タブ・タイトルのラベル（スプライトのアニメーション名）
	/// </summary>
	public static string MenuCategoryLabel(Menu.CATEGORY category)
	{
		// The category's enum name is the animation name, so a label is found only under that
		// exact name.
		return category.ToString();
	}

	/// <summary>
	/// レシピのレアリティのラベル（スプライトのアニメーション名）
	/// </summary>
	public static string RecipeRarityLabel(Restaurant.RECIPE_RARELITY rarity)
	{
		switch (rarity) {
		case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL:		return "N";
		case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL_PLUS:	return "N+";
		case Restaurant.RECIPE_RARELITY.RARELITY_RARE:			return "R";
		case Restaurant.RECIPE_RARELITY.RARELITY_RARE_PLUS:		return "R+";
		case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE:		return "SR";
		case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE_PLUS:	return "SR+";
		case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE:		return "SSR";
		case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE_PLUS:	return "SSR+";
		case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE:		return "SSSR";
		case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE_PLUS:	return "SSSR+";
		// A rarity not listed here yields an empty string rather than null.
		default:												return string.Empty;
		}
	}

	/// <summary>
	/// タブを押したときのイベント。タブでないものはEMPTY。
	/// </summary>
	public static UI_EVENT MenuCategoryUIEvent(Menu.CATEGORY category)
	{
		// Most tabs map to TAP_TAB_ plus the category name, but the three PLAYER_VISIT categories
		// drop the PLAYER_ part (PLAYER_VISIT_FRIEND gives TAP_TAB_VISIT_FRIEND), so each case is
		// listed by hand.
		switch (category) {
		case Menu.CATEGORY.ITEM_POTION:	return UI_EVENT.TAP_TAB_ITEM_POTION;
		case Menu.CATEGORY.ITEM_ADS:	return UI_EVENT.TAP_TAB_ITEM_ADS;
		case Menu.CATEGORY.ITEM_ETC:	return UI_EVENT.TAP_TAB_ITEM_ETC;
		case Menu.CATEGORY.RECIPE_HISTORY:	return UI_EVENT.TAP_TAB_RECIPE_HISTORY;
		case Menu.CATEGORY.RECIPE_FAVORITE:	return UI_EVENT.TAP_TAB_RECIPE_FAVORITE;
		case Menu.CATEGORY.RECIPE_JAPANESE:	return UI_EVENT.TAP_TAB_RECIPE_JAPANESE;
		case Menu.CATEGORY.RECIPE_EUROPEAN:	return UI_EVENT.TAP_TAB_RECIPE_EUROPEAN;
		case Menu.CATEGORY.RECIPE_CHINESE:	return UI_EVENT.TAP_TAB_RECIPE_CHINESE;
		case Menu.CATEGORY.RECIPE_ETC:	return UI_EVENT.TAP_TAB_RECIPE_ETC;
		case Menu.CATEGORY.RECIPE_DRINK:	return UI_EVENT.TAP_TAB_RECIPE_DRINK;
		case Menu.CATEGORY.RECIPE_MATERIAL:	return UI_EVENT.TAP_TAB_RECIPE_MATERIAL;
		case Menu.CATEGORY.LAYOUT_CHAIR:	return UI_EVENT.TAP_TAB_LAYOUT_CHAIR;
		case Menu.CATEGORY.LAYOUT_TABLE:	return UI_EVENT.TAP_TAB_LAYOUT_TABLE;
		case Menu.CATEGORY.LAYOUT_SINK:	return UI_EVENT.TAP_TAB_LAYOUT_SINK;
		case Menu.CATEGORY.LAYOUT_COUNTER:	return UI_EVENT.TAP_TAB_LAYOUT_COUNTER;
		case Menu.CATEGORY.LAYOUT_WALL:	return UI_EVENT.TAP_TAB_LAYOUT_WALL;
		case Menu.CATEGORY.LAYOUT_FLOOR:	return UI_EVENT.TAP_TAB_LAYOUT_FLOOR;
		case Menu.CATEGORY.LAYOUT_OBJECT:	return UI_EVENT.TAP_TAB_LAYOUT_OBJECT;
		case Menu.CATEGORY.IDOL_GOODS_ALL:	return UI_EVENT.TAP_TAB_IDOL_GOODS_ALL;
		case Menu.CATEGORY.IDOL_GOODS_OTOWA:	return UI_EVENT.TAP_TAB_IDOL_GOODS_OTOWA;
		case Menu.CATEGORY.IDOL_GOODS_KIRISHIMA:	return UI_EVENT.TAP_TAB_IDOL_GOODS_KIRISHIMA;
		case Menu.CATEGORY.IDOL_GOODS_TSUJI:	return UI_EVENT.TAP_TAB_IDOL_GOODS_TSUJI;
		case Menu.CATEGORY.IDOL_GOODS_FUWA:	return UI_EVENT.TAP_TAB_IDOL_GOODS_FUWA;
		case Menu.CATEGORY.IDOL_GOODS_DATE:	return UI_EVENT.TAP_TAB_IDOL_GOODS_DATE;
		case Menu.CATEGORY.IDOL_GOODS_KANZAKI:	return UI_EVENT.TAP_TAB_IDOL_GOODS_KANZAKI;
		case Menu.CATEGORY.PLAYER_FRIEND:	return UI_EVENT.TAP_TAB_PLAYER_FRIEND;
		case Menu.CATEGORY.PLAYER_RECEIVE:	return UI_EVENT.TAP_TAB_PLAYER_RECEIVE;
		case Menu.CATEGORY.PLAYER_SEND:	return UI_EVENT.TAP_TAB_PLAYER_SEND;
		case Menu.CATEGORY.PROF_PROFILE:	return UI_EVENT.TAP_TAB_PROF_PROFILE;
		case Menu.CATEGORY.PROF_WORDS:	return UI_EVENT.TAP_TAB_PROF_WORDS;
		case Menu.CATEGORY.PROF_TREASURE:	return UI_EVENT.TAP_TAB_PROF_TREASURE;
		case Menu.CATEGORY.NQ_NORMAL:	return UI_EVENT.TAP_TAB_NQ_NORMAL;
		case Menu.CATEGORY.NQ_LIMITED:	return UI_EVENT.TAP_TAB_NQ_LIMITED;
		case Menu.CATEGORY.NQ_COMPLETE:	return UI_EVENT.TAP_TAB_NQ_COMPLETE;
		case Menu.CATEGORY.CQ_NORMAL:	return UI_EVENT.TAP_TAB_CQ_NORMAL;
		case Menu.CATEGORY.CQ_LIMITED:	return UI_EVENT.TAP_TAB_CQ_LIMITED;
		case Menu.CATEGORY.CQ_HISTORY:	return UI_EVENT.TAP_TAB_CQ_HISTORY;
		case Menu.CATEGORY.PLAYER_VISIT_FRIEND:	return UI_EVENT.TAP_TAB_VISIT_FRIEND;
		case Menu.CATEGORY.PLAYER_VISIT_TRACKER:	return UI_EVENT.TAP_TAB_VISIT_TRACKER;
		case Menu.CATEGORY.PLAYER_VISIT_RANKER:	return UI_EVENT.TAP_TAB_VISIT_RANKER;
		// Categories without a tab here, including NONE, PLAYER_BLACK and PLAYER_TRACK, give
		// EMPTY.
		default:	return UI_EVENT.EMPTY;
		}
	}
}
