/*
 * Builds a recipe info panel from a recipe icon with a count, the fitted recipe name, a divider
 * line and the recipe's status at its current level. ModuleFrame.Build combines these and sets
 * them on a padded info-coloured dialog base.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModDialogGetRecipe : ModuleBase
{
	public class Param
	{
		public int recipe_id;
		public int num;
	}
	
	const float BASE_MARGIN = 8f;
	const float INFO_MARGIN = 32f;
	const float TEXT_WIDTH = 280f;

	public override void Init(object param)
	{
		Param p = param as Param;
		
		// レシピの情報
		int recipe_id = p.recipe_id;
		// All shown values except num come from this record, fetched by recipe_id.
		Restaurant.RecipeInfo recipe_info = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
		
		// インフォメーションコンテンツを作る
		var configs = new List< ModuleFrame.BuildConfig >();
		
		var recipe_icon_config = new ModuleFrame.BuildConfig();
		ModRecipeIcon.Param recipe_icon_param = new ModRecipeIcon.Param();
		recipe_icon_param.tex_id = recipe_info.ui_tex_id;
		// p.num is passed straight to the recipe icon as its count.
		recipe_icon_param.num = p.num;
		recipe_icon_config.type = Module.TYPE.RECIPE_ICON;
		recipe_icon_config.param = recipe_icon_param;
		configs.Add(recipe_icon_config);
		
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
		// Price, cost and deliciousness are each computed for the recipe's own current level, so
		// the status agrees with the level shown.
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
		// Each side gets BASE_MARGIN of padding, which adds 16 to both the width and height of the
		// content.
		bg_param.width = cont_mod.Width + BASE_MARGIN * 2f;
		bg_param.height = cont_mod.Height + BASE_MARGIN * 2f;
		
		ModuleFactory.Create(Module.TYPE.DLG_BASE, bg_param, gameObject, null);
		
		// サイズ決定
		Width = bg_param.width;
		// The module reports INFO_MARGIN more height than the background, so a 216-high base gives
		// 248.
		Height = bg_param.height + INFO_MARGIN;
	}
}
