/*
 * Builds a recipe level-up info panel from a plain recipe icon, the fitted name, a divider line
 * and status values computed for the recipe's current level. ModuleFrame.Build combines these on a
 * padded info-coloured dialog base.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModDialogRecipeLevelUpInfo : ModuleBase
{
	public class Param
	{
		public int recipe_id;
	}
	
	const float BASE_MARGIN = 8f;
	const float INFO_MARGIN = 32f;
	const float TEXT_WIDTH = 280f;

	public override void Init(object param)
	{
		Param p = param as Param;
		
		// レシピの情報
		int recipe_id = p.recipe_id;
		// The recipe record is read when Init runs, so the level shown is whatever level the
		// recipe holds at that moment.
		Restaurant.RecipeInfo recipe_info = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
		
		// インフォメーションコンテンツを作る
		var configs = new List< ModuleFrame.BuildConfig >();
		
		// Unlike the recipe-get panel, the icon here carries no count.
		var icon_config = new ModuleFrame.BuildConfig();
		ModIcon.Param icon_param = new ModIcon.Param();
		icon_param.tex_id = recipe_info.ui_tex_id;
		icon_config.type = Module.TYPE.ICON;
		icon_config.param = icon_param;
		configs.Add(icon_config);
		
		var ftext_config = new ModuleFrame.BuildConfig();
		ModFitText.Param ftext_param = new ModFitText.Param();
		ftext_param.text = TextResource.GetRecipeName(recipe_id);
		ftext_param.width = TEXT_WIDTH;
		ftext_config.type = Module.TYPE.FIT_TEXT;
		ftext_config.param = ftext_param;
		configs.Add(ftext_config);
		
		var line_config = new ModuleFrame.BuildConfig();
		line_config.type = Module.TYPE.LINE;
		configs.Add(line_config);
		
		var recipe_status_config = new ModuleFrame.BuildConfig();
		ModRecipeStatus.Param recipe_status_param = new ModRecipeStatus.Param();
		recipe_status_param.level = recipe_info.level;
		recipe_status_param.level_max = recipe_info.level_cap;
		// Price, cost and deliciousness all use the ByLevel calculations at recipe_info.level,
		// matching the level and level_max shown.
		recipe_status_param.rich = RestaurantWork.Instance.CalcRecipePriceByLevel(recipe_info, recipe_info.level);
		recipe_status_param.stamina = RestaurantWork.Instance.CalcRecipeCostByLevel(recipe_info, recipe_info.level);
		recipe_status_param.delicious = RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(recipe_info, recipe_info.level);
		recipe_status_param.rarity = recipe_info.rarelity;
		recipe_status_config.type = Module.TYPE.RECIPE_STATUS;
		recipe_status_config.param = recipe_status_param;
		configs.Add(recipe_status_config);

		ModuleBase cont_mod = ModuleFrame.Build(configs.ToArray(), BASE_MARGIN);
		GameObjectUtil.Attatch(cont_mod.gameObject, gameObject);
		
		// 背景を作る
		ModDialogBase.Param bg_param = new ModDialogBase.Param();
		bg_param.color = ModDialogBase.InfoColor;
		// BASE_MARGIN pads each side, so content of 300 by 200 yields a 316 by 216 background.
		bg_param.width = cont_mod.Width + BASE_MARGIN * 2f;
		bg_param.height = cont_mod.Height + BASE_MARGIN * 2f;
		
		ModuleFactory.Create(Module.TYPE.DLG_BASE, bg_param, gameObject, null);
		
		// サイズ決定
		Width = bg_param.width;
		// The module is INFO_MARGIN taller than its background, here 248.
		Height = bg_param.height + INFO_MARGIN;
	}
}
