/*
 * Builds an item info panel from the Param alone. An icon, a quantity and text fitted to 280 wide
 * are combined by ModuleFrame.Build and backed by a padded info-coloured dialog base.
 */
using UnityEngine;

public class ModDialogGetItem : ModuleBase
{
	public class Param
	{
		public int tex_id; 		// [i] アイテムUIのIndex
		public int num;			// 表示する数
		public string text;		// 表示するテキスト
	}
	
	const float BASE_MARGIN = 8f;
	const float INFO_MARGIN = 32f;
	const float TEXT_WIDTH = 280f;
	
	public override void Init(object param)
	{
		Param p = param as Param;
		
		// インフォメーションコンテンツを作る
		var configs = new System.Collections.Generic.List< ModuleFrame.BuildConfig >();
		
		var item_config = new ModuleFrame.BuildConfig();
		ModIcon.Param icon_param = new ModIcon.Param();
		// tex_id is used directly as the icon texture, with no lookup.
		icon_param.tex_id = p.tex_id;
		item_config.type = Module.TYPE.ICON;
		item_config.param = icon_param;
		configs.Add(item_config);
		
		var quantiry_config = new ModuleFrame.BuildConfig();
		ModQuantity.Param quantity_param = new ModQuantity.Param();
		quantity_param.num = p.num;
		quantiry_config.type = Module.TYPE.QUANTITY;
		quantiry_config.param = quantity_param;
		configs.Add(quantiry_config);

		var ftext_config = new ModuleFrame.BuildConfig();
		ModFitText.Param ftext_param = new ModFitText.Param();
		ftext_param.text = p.text;
		ftext_param.width = TEXT_WIDTH;
		ftext_config.type = Module.TYPE.FIT_TEXT;
		ftext_config.param = ftext_param;
		configs.Add(ftext_config);
		
		// The combined content is built and attached before the background, because the background
		// size depends on its Width and Height.
		ModuleBase cont_mod = ModuleFrame.Build(configs.ToArray(), BASE_MARGIN);
		GameObjectUtil.Attatch(cont_mod.gameObject, gameObject);
		
		// 背景を作る
		ModDialogBase.Param bg_param = new ModDialogBase.Param();
		bg_param.color = ModDialogBase.InfoColor;
		bg_param.width = cont_mod.Width + BASE_MARGIN * 2f;
		bg_param.height = cont_mod.Height + BASE_MARGIN * 2f;
		
		ModuleFactory.Create(Module.TYPE.DLG_BASE, bg_param, gameObject, null);
		
		// サイズ決定
		Width = bg_param.width;
		// Height includes INFO_MARGIN beyond the background. Content of 300 by 120 gives a 316 by
		// 136 base and a 168-high module.
		Height = bg_param.height + INFO_MARGIN;
	}
}
