/*
 * Recipe variant of the tab menu view. Show follows the same steps as the base class: a base
 * panel, title, optional text, button, optional extra module, a scroll list filling the remaining
 * height, rings down the left edge and tabs on the right. It differs only in asking ModuleFactory
 * for the recipe-specific title and tab module types. All other methods are inherited unchanged
 * and work on the modules this override stores in the shared fields.
 */
using UnityEngine;

/// <summary>
/// レシピ用タブメニュービュー.
/// コレクション等で使用するビューアウトフレームのモジュール
/// </summary>
public class TabMenuViewForRecipe : TabMenuView
{
	public override void Show( Menu.CATEGORY initial_category, Menu.CATEGORY[] tabs, Module.Handler handler, float width, float height,
		string lower_text = null, ModMenuBtn.BUTTON_TYPE btn_type = ModMenuBtn.BUTTON_TYPE.CLOSE, ModuleBase add_module = null )
	{
		float height_margin = 0.0f;

		//ベース
		ModMenuBase.Param param_base = new ModMenuBase.Param();
		param_base.width = width;
		param_base.height = height;
		m_modBase = ModuleFactory.Create( Module.TYPE.MENU_BASE, param_base, gameObject ) as ModMenuBase;

		height_margin += m_modBase.Height;

		// メニュータイトル
		ModMenuTitle.Param param_title = new ModMenuTitle.Param();
		param_title.category = initial_category;
		// The result is used as a ModMenuTitle; if the factory returns any other type, the as-cast
		// yields null.
		m_modTitle = ModuleFactory.Create( Module.TYPE.MENU_TITLE_FOR_RECIPE, param_title, gameObject ) as ModMenuTitle;

		height_margin -= m_modTitle.Height;

		// 下部テキスト表示(存在する場合のみ）
		if( !string.IsNullOrEmpty( lower_text ) )
		{
			ModText.Param param_text = new ModText.Param();
			param_text.text = lower_text;
			param_text.width = width;
			param_text.align = ModText.ALIGN.CENTER;
			param_text.margin_h = TEXT_MARGIN_H;
			m_modText = ModuleFactory.Create( Module.TYPE.TEXT, param_text, gameObject ) as ModText;

			height_margin -= m_modText.Height;
		}

		//　ボタン
		ModMenuBtn.Param param_btn = new ModMenuBtn.Param();
		param_btn.btn_type = btn_type;
		m_modBtn = ModuleFactory.Create( Module.TYPE.MENU_BUTTON, param_btn, gameObject, handler ) as ModMenuBtn;

		height_margin -= m_modBtn.Height;

		if( add_module != null )
		{
			height_margin -= add_module.Height;
		}

		//　スクロールリスト
		ModScrollList.Param param_list = new ModScrollList.Param();
		param_list.width = width;
		// The list height is what the base panel leaves after the title, text, button and extra
		// module, less a margin of 4 above and below.
		param_list.height = height_margin - MENU_MARGIN * 2.0f;
		param_list.space = SCLOLLBAR_SHIFT;
		m_modScrollList = ModuleFactory.Create( Module.TYPE.SCROLL_LIST, param_list, gameObject ) as ModScrollList;

		// モジュールフレーム使用
		ModuleBase[] module_list = new ModuleBase[]{ m_modTitle, add_module, m_modScrollList, m_modText, m_modBtn };
		ModuleBase module_frame = ModuleFrame.Build( module_list );
		GameObjectUtil.Attatch( module_frame.gameObject, gameObject );

		float init_pos_y = 0;
		float wave_height = 0.0f;
		int num = 0;
		{
			// タイトルとボタンの空白を計算
			init_pos_y = m_modTitle.transform.localPosition.y - m_modTitle.Height * 0.5f - (m_modBtn.transform.localPosition.y + m_modBtn.Height * 0.5f);
			wave_height = RING_HEIGHT + RING_MARGIN_H * 2.0f;
			// Ring count is how many 116-unit slots fit in the gap between title and button; the
			// spacing is then widened to gap / count, and a count of 0 creates no rings.
			num = Mathf.FloorToInt( init_pos_y / wave_height );
			wave_height = init_pos_y / num;
		}

		// リングオブジェクト生成
		float pos_y_ring = height * 0.5f - m_modTitle.Height - TabMenuView.RING_MARGIN_H;
		for( int i = 0; i < num; i ++ )
		{
			GameObject go_ring = Instantiate( m_prefabRing ) as GameObject;
			go_ring.transform.localPosition = new Vector3( -width * 0.5f - TabMenuView.RING_SHIFT_W, pos_y_ring, 0.0f - 0.01f );
			GameObjectUtil.Attatch( go_ring, gameObject );
			pos_y_ring -= wave_height;
		}

		// メニュータブ
		ModMenuTabs.Param param_tab = new ModMenuTabs.Param();
		param_tab.initial_tab = initial_category;
		param_tab.tabs = tabs;
		// Stored in the inherited m_modTabs so the base tab methods drive the recipe tabs.
		m_modTabs = ModuleFactory.Create( Module.TYPE.MENU_TABS_FOR_RECIPE, param_tab, gameObject, handler ) as ModMenuTabs;
		m_modTabs.transform.localPosition = new Vector3( width * 0.5f, ( height - m_modTitle.Height ) * 0.5f, 0.04f );
	}
}
