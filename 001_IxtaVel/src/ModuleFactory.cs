/*
 * Builds UI modules from prefabs loaded from Resources by enum name. Create instantiates the
 * prefab and attaches it under the parent. It then finds or adds the script mapped in s_types,
 * sets the handler, and calls Init with the type's own Param. Several types can share one script,
 * as the recipe title and tab variants do. The third overload makes an empty container GameObject
 * with a bare ModuleBase and never calls Init.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モウロク装飾物（モジュール）を作る。種類ごとのプレハブを親の下に置き、そのモジュールの
/// スクリプトにハンドラを設定してからパラメータで初期化する。
/// </summary>
public static class ModuleFactory
{
	/// <summary>モジュールのプレハブの置き場所</summary>
	private const string PREFAB_DIR = "UI/Module/";

	/// <summary>
	/// 種類ごとのスクリプト。ここに無い種類（線など）はスクリプトの無い絵だけのモジュール
	/// </summary>
	private static readonly Dictionary<Module.TYPE, System.Type> s_types = new Dictionary<Module.TYPE, System.Type>() {
		{ Module.TYPE.DLG_BASE,					typeof(ModDialogBase) },
		{ Module.TYPE.DLG_TITLE,				typeof(ModDialogTitle) },
		{ Module.TYPE.DLG_TEXT_BOX,				typeof(ModTextBox) },
		{ Module.TYPE.DLG_BUTTON,				typeof(ModDialogBtn) },
		{ Module.TYPE.DLG_FURNITURE_INFO,		typeof(ModDialogFurnitureInfo) },
		{ Module.TYPE.DLG_GET_ITEM,				typeof(ModDialogGetItem) },
		{ Module.TYPE.DLG_RECIPE_OPEN_INFO,		typeof(ModDialogGetRecipe) },
		{ Module.TYPE.DLG_RECIPE_LEVELUP_INFO,	typeof(ModDialogRecipeLevelUpInfo) },
		{ Module.TYPE.DLG_SERVED_RECIPE_INFO,	typeof(ModDialogServedRecipeInfo) },
		{ Module.TYPE.DLG_BUTLER_MESSAGE,		typeof(ModDialogButlerMessage) },
		{ Module.TYPE.DLG_QUEST_TEXT_BOX,		typeof(ModDialogQuestTextBox) },
		{ Module.TYPE.DLG_LOGINBONUS_INFO,		typeof(ModDialogLoginBonusInfo) },
		{ Module.TYPE.DLG_EXCHANGE,				typeof(ModDialogExchange) },
		{ Module.TYPE.MENU_BASE,				typeof(ModMenuBase) },
		{ Module.TYPE.MENU_TITLE,				typeof(ModMenuTitle) },
		{ Module.TYPE.MENU_BUTTON,				typeof(ModMenuBtn) },
		{ Module.TYPE.MENU_TABS,				typeof(ModMenuTabs) },
		{ Module.TYPE.TEXT,						typeof(ModText) },
		{ Module.TYPE.FIT_TEXT,					typeof(ModFitText) },
		{ Module.TYPE.TEXT_BUTTON,				typeof(ModTextBtn) },
		{ Module.TYPE.MULTI_BUTTON,				typeof(ModMultiButton) },
		{ Module.TYPE.COIN,						typeof(ModCoin) },
		{ Module.TYPE.ICON,						typeof(ModIcon) },
		{ Module.TYPE.COUNTER_SET,				typeof(ModCounterSet) },
		{ Module.TYPE.RECIPE_ICON,				typeof(ModRecipeIcon) },
		{ Module.TYPE.QUANTITY,					typeof(ModQuantity) },
		{ Module.TYPE.QUANTITY_WITH_ICON,		typeof(ModQuantityWithIcon) },
		{ Module.TYPE.RECIPE_STATUS,			typeof(ModRecipeStatus) },
		{ Module.TYPE.IDOL_FACE,				typeof(ModIdolFace) },
		{ Module.TYPE.HEROINE_SMILE,			typeof(ModHeroineSmile) },
		{ Module.TYPE.HEROINE_ANIM,				typeof(ModHeroineAnim) },
		{ Module.TYPE.INPUT_BIRTHDATE,			typeof(ModInputBirthDate) },
		{ Module.TYPE.EXP_BAR,					typeof(ModExpBar) },
		{ Module.TYPE.RECIPE_INFO,				typeof(ModRecipeInfo) },
		{ Module.TYPE.SPRITE,					typeof(ModSprite) },
		{ Module.TYPE.FURNITURE_INFO,			typeof(ModFurnitureInfo) },
		{ Module.TYPE.IDOL_GOODS_INFO,			typeof(ModIdolGoodsInfo) },
		{ Module.TYPE.SKEWED_FRACTION,			typeof(ModSkewedFraction) },
		{ Module.TYPE.EDITOR,					typeof(ModEditor) },
		{ Module.TYPE.SCROLL_LIST,				typeof(ModScrollList) },
		{ Module.TYPE.TEXE_BOX_WITH_MEMO,		typeof(ModTextBoxWithMemo) },
		{ Module.TYPE.PAGE_SWITCH_BUTTON,		typeof(ModPageSwitchBtn) },
		{ Module.TYPE.MENU_TITLE_FOR_RECIPE,	typeof(ModMenuTitle) },
		{ Module.TYPE.MENU_TABS_FOR_RECIPE,		typeof(ModMenuTabs) },
	};

	public static ModuleBase Create(Module.TYPE type, object param, GameObject parent)
	{
		// Same as the four-argument overload with a null handler.
		return Create(type, param, parent, null);
	}

	/// <summary>
	/// モジュールを作る
	/// </summary>
	/// <param name="type">種類</param>
	/// <param name="param">初期化パラメータ（種類ごとのParam）</param>
	/// <param name="parent">親</param>
	/// <param name="handler">モジュールからのイベント通知先</param>
	public static ModuleBase Create(Module.TYPE type, object param, GameObject parent, Module.Handler handler)
	{
		// The prefab path is the folder plus the enum member name, so Module.TYPE.COIN loads
		// "UI/Module/COIN"; prefab names must match the enum spelling exactly.
		GameObject go = Object.Instantiate(Resources.Load(PREFAB_DIR + type.ToString())) as GameObject;
		GameObjectUtil.Attatch(go, parent, true);

		System.Type script;
		if (!s_types.TryGetValue(type, out script)) {
			// Types missing from the table get plain ModuleBase.
			script = typeof(ModuleBase);
		}
		// The prefab may already carry the script; it is added only when missing.
		ModuleBase module = go.GetComponent(script) as ModuleBase;
		if (module == null) {
			module = go.AddComponent(script) as ModuleBase;
		}
		// 初期化中に通知するモジュールもあるので先に設定
		module.SetModuleHandler(handler);
		module.Init(param);
		return module;
	}

	/// <summary>
	/// 中身の無いモジュール（他のモジュールの入れ物）を作る
	/// </summary>
	public static ModuleBase Create(GameObject parent, string name)
	{
		// This overload uses no prefab, handler or Init, so the caller fills the container with
		// child modules.
		GameObject go = new GameObject(name);
		GameObjectUtil.Attatch(go, parent, true);
		return go.AddComponent<ModuleBase>();
	}
}
