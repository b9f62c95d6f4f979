/*
 * Builds a served-recipe info panel from the recipe icon with a stack count, the fitted name, a
 * divider line and status values. ModuleFrame.Build combines these on a padded info-coloured
 * dialog base.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModDialogServedRecipeInfo : ModuleBase
{
	public class Param
	{
		public int recipe_id;
		public int stack_num;
	}
	
	const float BASE_MARGIN = 8f;
	const float TEXT_WIDTH = 280f;

	public override void Init(object param)
	{
		Param p = param as Param;
		
		// レシピの情報
		int recipe_id = p.recipe_id;
		// Icon, name and status come from this record; only the stack count comes from the Param.
		Restaurant.RecipeInfo recipe_info = RestaurantWork.Instance.GetRecipeInfo(recipe_id);
		
		// インフォメーションコンテンツを作る
		var configs = new List< ModuleFrame.BuildConfig >();
		
		var q_icon_config = new ModuleFrame.BuildConfig();
		ModQuantityWithIcon.Param q_icon_param = new ModQuantityWithIcon.Param();
		q_icon_param.tex_id = recipe_info.ui_tex_id;
		// stack_num is shown on the icon through the quantity-with-icon module.
		q_icon_param.num = p.stack_num;
		q_icon_config.type = Module.TYPE.QUANTITY_WITH_ICON;
		q_icon_config.param = q_icon_param;
		configs.Add(q_icon_config);
		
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
		// Price and cost use CalcRecipePrice and CalcRecipeCost without a level argument, while
		// deliciousness uses the by-level form at the current level.
		recipe_status_param.rich = RestaurantWork.Instance.CalcRecipePrice(recipe_info);
		recipe_status_param.stamina = RestaurantWork.Instance.CalcRecipeCost(recipe_info);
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
		bg_param.width = cont_mod.Width + BASE_MARGIN * 2f;
		// Padding of BASE_MARGIN on each side turns content of 300 by 200 into a 316 by 216
		// background.
		bg_param.height = cont_mod.Height + BASE_MARGIN * 2f;
		
		ModuleFactory.Create(Module.TYPE.DLG_BASE, bg_param, gameObject, null);
		
		// サイズ決定
		Width = bg_param.width;
		// No INFO_MARGIN is added here, so the module is exactly as tall as its background.
		Height = bg_param.height;
	}
}
