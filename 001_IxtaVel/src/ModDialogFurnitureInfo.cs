/*
 * Builds a furniture info panel from an icon, the fitted name, a divider line and a price with its
 * coin kind. ModuleFrame.Build combines these, the result is attached to this object, and an
 * info-coloured dialog base padded on every side goes behind it.
 */
using UnityEngine;

public class ModDialogFurnitureInfo : ModuleBase
{
	public class Param
	{
		public int furniture_id;
	}
	
	const float BASE_MARGIN = 8f;
	const float INFO_MARGIN = 32f;
	const float TEXT_WIDTH = 280f;

	public override void Init(object param)
	{
		Param p = param as Param;
		
		// 家具の情報
		int furniture_id = p.furniture_id;
		// Everything shown comes from this record, looked up by furniture_id.
		Restaurant.FurnitureInfo furniture_info = RestaurantWork.Instance.GetFurnitureInfo(furniture_id);
		
		// インフォメーションコンテンツを作る
		var configs = new System.Collections.Generic.List< ModuleFrame.BuildConfig >();
		
		var icon_config = new ModuleFrame.BuildConfig();
		ModIcon.Param icon_param = new ModIcon.Param();
		icon_param.tex_id = furniture_info.ui_tex_id;
		icon_config.type = Module.TYPE.ICON;
		icon_config.param = icon_param;
		configs.Add(icon_config);
		
		var ftext_config = new ModuleFrame.BuildConfig();
		ModFitText.Param ftext_param = new ModFitText.Param();
		ftext_param.text = TextResource.GetFurnitureName(furniture_info.id);
		ftext_param.width = TEXT_WIDTH;
		ftext_config.type = Module.TYPE.FIT_TEXT;
		ftext_config.param = ftext_param;
		configs.Add(ftext_config);
		
		var line_config = new ModuleFrame.BuildConfig();
		line_config.type = Module.TYPE.LINE;
		configs.Add(line_config);
		
		var coin_config = new ModuleFrame.BuildConfig();
		ModCoin.Param coin_param = new ModCoin.Param();
		// Furniture of the point business type shows a jewel with m_point; any other type shows
		// the rich coin with the rich value.
		if(furniture_info.business == Restaurant.FURNITURE_BUSINESS_TYPE.BUSINESS_POINT) {
			coin_param.coin_kind = CoinIcon.KIND.JEWEL;
			coin_param.val = furniture_info.m_point;
		} else {
			coin_param.coin_kind = CoinIcon.KIND.RICH;
			coin_param.val = furniture_info.rich;
		}
		coin_config.type = Module.TYPE.COIN;
		coin_config.param = coin_param;
		configs.Add(coin_config);

		ModuleBase cont_mod = ModuleFrame.Build(configs.ToArray(), BASE_MARGIN);
		GameObjectUtil.Attatch(cont_mod.gameObject, gameObject);
		
		// 背景を作る
		ModDialogBase.Param bg_param = new ModDialogBase.Param();
		bg_param.color = ModDialogBase.InfoColor;
		// The background adds BASE_MARGIN on each side, so a 300 by 200 content block gets a 316
		// by 216 base.
		bg_param.width = cont_mod.Width + BASE_MARGIN * 2f;
		bg_param.height = cont_mod.Height + BASE_MARGIN * 2f;
		
		ModuleFactory.Create(Module.TYPE.DLG_BASE, bg_param, gameObject, null);
		
		// サイズ決定
		Width = bg_param.width;
		// The reported height adds INFO_MARGIN beyond the background, so 216 becomes 248; the
		// width matches the background.
		Height = bg_param.height + INFO_MARGIN;
	}
}
