/*
 * Builds a framed menu view from modules: a base panel, title, optional lower text, a button, an
 * optional extra module, and a scroll list sized to fill the height left over. ModuleFrame lays
 * these modules out. Show then places ring objects down the left edge between the title and the
 * button, and puts the tab module on the right edge. The title, color and tab methods work on the
 * modules that Show stored, so Show must run first. The butler message and the page switch button
 * are created on demand and removed by their Hide methods. Showing the page switch button shrinks
 * the scroll list, and saves its original size and position so that hiding the button can restore
 * them.
 */
using UnityEngine;

/// <summary>
/// タブメニュービュー基底クラス.
/// コレクション等で使用するビューアウトフレームのモジュール
/// </summary>
public class TabMenuView : ViewBase
{
	/// <summary>
	/// 外マージン（モジュール間の間隔）
	/// </summary>
	protected const float MENU_MARGIN = 4.0f;

	/// <summary>
	/// テキストマージン（水平方向）
	/// </summary>
	protected const float TEXT_MARGIN_H = 8.0f;

	/// <summary>
	/// 横ゆれ用の円のオブジェクトの大きさ
	/// 本来はモジュール等に移植するべき数値だが内部数値のため放置
	/// </summary>
	protected const float RING_HEIGHT	= 68.0f;
	/// <summary>
	/// Vertical gap kept above and below each ring; twice this plus RING_HEIGHT is the minimum
	/// spacing between rings in Show.
	/// </summary>
	protected const float RING_MARGIN_H	= 24.0f;
	/// <summary>
	/// How far past the left edge of the base the rings are placed.
	/// </summary>
	protected const float RING_SHIFT_W	= 2.0f;

	/// <summary>
	/// ScrollListが固定になったときに何故か隙間ができるのを補正するパラメータ
	/// </summary>
	protected const float SCLOLLBAR_SHIFT = -30.0f;

	/// <summary>
	/// Prefab cloned by ShowButlerMessage; its children must hold a SpriteText for the text to be
	/// set.
	/// </summary>
	[SerializeField] protected Object m_prefabButlerMsg = null;

	/// <summary>
	/// Prefab cloned once per ring in Show.
	/// </summary>
	[SerializeField] protected Object m_prefabRing = null;

	// バトラーのメッセージ
	protected GameObject m_butlerMsg;

	// ベースモジュール
	protected ModMenuBase m_modBase;
	// タイトルモジュール
	protected ModMenuTitle m_modTitle;
	// ボタンモジュール
	protected ModMenuBtn m_modBtn;
	// スクロールリストモジュール
	protected ModScrollList m_modScrollList;
	// タブモジュール
	protected ModMenuTabs m_modTabs;
	// テキストモジュール
	protected ModText m_modText;
	protected ModPageSwitchBtn m_modPageSwitchButton;
	/// <summary>
	/// Copy of the scroll list param from before the page switch button shrank the list; null while
	/// no button is shown.
	/// </summary>
	protected ModScrollList.Param m_orginScrollListParam = null;
	/// <summary>
	/// Scroll list position from before the page switch button moved it; Vector3.zero means nothing
	/// is saved.
	/// </summary>
	protected Vector3 m_vecOriginScrollListPos = Vector3.zero;

	/// <summary>
	/// スクロールリストのgetter
	/// </summary>
	public UIScrollList ScrollList
	{
		get
		{
			// Null until Show has created the scroll list module.
			if(m_modScrollList == null) { return null; }
			return m_modScrollList.ScrollList;
		}
	}

	/// <summary>
	/// 表示する
	///  モジュールを順次生成、描画することで全てのビューを表示する初期表示としたい場合はModuleFrameを使用する
	/// </summary>
	public virtual void Show( Menu.CATEGORY initial_category, Menu.CATEGORY[] tabs, Module.Handler handler, float width, float height,
		string lower_text = null, ModMenuBtn.BUTTON_TYPE btn_type = ModMenuBtn.BUTTON_TYPE.CLOSE, ModuleBase add_module = null )
	{
		// Starts at the base height and loses the height of every other module in the frame; what
		// remains is the list height. E.g. a base of 600, a title of 60, a button of 80 and no
		// text or extra module leave 460, so the list gets 460 - 8 = 452.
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
		m_modTitle = ModuleFactory.Create( Module.TYPE.MENU_TITLE, param_title, gameObject ) as ModMenuTitle;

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

		// The extra module only reserves height here; ModuleFrame lays it out with the others.
		if( add_module != null )
		{
			height_margin -= add_module.Height;
		}

		//　スクロールリスト
		ModScrollList.Param param_list = new ModScrollList.Param();
		param_list.width = width;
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
			// Fits as many rings as the minimum spacing of 116 allows, then widens the spacing to
			// fill the gap exactly: a gap of 500 gives 4 rings 125 apart. A gap below 116 gives 0,
			// and the loop then creates no rings.
			num = Mathf.FloorToInt( init_pos_y / wave_height );
			wave_height = init_pos_y / num;
		}

		// リングオブジェクト生成
		float pos_y_ring = height * 0.5f - m_modTitle.Height - RING_MARGIN_H;
		for( int i = 0; i < num; i ++ )
		{
			GameObject go_ring = Instantiate( m_prefabRing ) as GameObject;
			// x is just outside the left edge; the small negative z moves each ring slightly off
			// the base's plane.
			go_ring.transform.localPosition = new Vector3( -width * 0.5f - RING_SHIFT_W, pos_y_ring, 0.0f - 0.01f );
			GameObjectUtil.Attatch( go_ring, gameObject );
			pos_y_ring -= wave_height;
		}

		// メニュータブ
		ModMenuTabs.Param param_tab = new ModMenuTabs.Param();
		param_tab.initial_tab = initial_category;
		param_tab.tabs = tabs;
		m_modTabs = ModuleFactory.Create( Module.TYPE.MENU_TABS, param_tab, gameObject, handler ) as ModMenuTabs;
		// Tabs are anchored at the base's right edge, half a title height below its top edge.
		m_modTabs.transform.localPosition = new Vector3( width * 0.5f, ( height - m_modTitle.Height ) * 0.5f, 0.04f );
	}

	/// <summary>
	/// タイトルを書き換える
	/// </summary>
	public void SetTitle( Menu.CATEGORY category )
	{
		if( m_modTitle == null )
		{
			return;
		}
		m_modTitle.SetTitle( category );
	}

	/// <summary>
	/// ベースの色を変える
	/// </summary>
	public void SetBaseColor( Color color )
	{
		// m_modBase is set only in Show, so this needs Show to have run.
		m_modBase.SetColor( color );
	}

	/// <summary>
	/// バトラーのメッセージを表示する
	/// </summary>
	public void ShowButlerMessage( string text )
	{
		// Created only on the first call; later calls reuse the same object and only replace its
		// text.
		if( m_butlerMsg == null )
		{
			m_butlerMsg = Instantiate( m_prefabButlerMsg ) as GameObject;
			// Parented to the scroll list and placed 20 units right of the list's origin; local
			// rotation and scale are reset after parenting.
			m_butlerMsg.transform.parent = m_modScrollList.transform;
			m_butlerMsg.transform.localPosition = new Vector3( 20.0f, 0.0f, 0.0f );
			m_butlerMsg.transform.localRotation = Quaternion.identity;
			m_butlerMsg.transform.localScale = Vector3.one;
		}
		SpriteText spriteText = m_butlerMsg.GetComponentInChildren<SpriteText>(); 
		spriteText.Text = text;
	}

	/// <summary>
	/// バトラーのメッセージを隠す
	/// </summary>
	public void HideButlerMessage()
	{
		if( m_butlerMsg != null )
		{
			// Clearing the field lets the next ShowButlerMessage create a fresh instance.
			Destroy( m_butlerMsg );
			m_butlerMsg = null;
		}
	}

	/// <summary>
	/// メニュータブを追加する
	/// </summary>
	public void AddTab( Menu.CATEGORY category, bool selected, float tab_space = 2.0f )
	{
		// This and the other tab methods forward to the module created in Show, so none of them
		// may be called before Show.
		m_modTabs.AddTab( category, selected, tab_space );
	}

	/// <summary>
	/// メニュータブを削除する
	/// </summary>
	public void ClearTabs()
	{
		m_modTabs.ClearTabs();
	}

	/// <summary>
	/// メニュータブをアクティブにする
	/// </summary>
	public void ActivateTab( Menu.CATEGORY category )
	{
		m_modTabs.ActivateTab( category );
	}

	/// <summary>
	/// すべてのメニュータブを非アクティブにする
	/// </summary>
	public void DeactivateAllTabs()
	{
		m_modTabs.DeactivateAllTabs();
	}

	/// <summary>
	/// メニュータブのNotification表示の切り替え
	/// </summary>
	public void SetNotificationMark( Menu.CATEGORY category, bool flag )
	{
		m_modTabs.SetNotificationMark( category, flag );
	}

	/// <summary>
	/// The touch sound plays even when no handler is set; the event then goes to the inherited
	/// handler with the inherited argument.
	/// </summary>
	void OnTappedClose()
	{
		Sound.PlaySe( "SE_SYS_TOUCH" );
		if( m_handler == null )
		{
			return;
		}
		m_handler( this, UI_EVENT.TAP_CLOSE, m_arg );
	}
	
	/// <summary>
	/// ページ切り替えボタンを表示する
	/// </summary>
	public void ShowPageSwitchButton( float scrollItemWidth, Module.Handler handler = null )
	{
		// Does nothing while a button is already shown, so the list is never shrunk twice.
		if( m_modPageSwitchButton == null )
		{
			var listParam = m_modScrollList.GetParam();
			// The first call saves a copy of the unshrunk param; if one is already saved, work
			// from a copy of it instead of the list's current param.
			if( m_orginScrollListParam == null )
			{
				m_orginScrollListParam = new ModScrollList.Param( listParam );
			}
			else
			{
				listParam = new ModScrollList.Param( m_orginScrollListParam );
			}

			ModPageSwitchBtn.Param param = new ModPageSwitchBtn.Param ();
			param.width = scrollItemWidth;
			GameObject parentObject = transform.FindChild ("root").gameObject;

			// Created under this object, then moved under the child named "root".
			m_modPageSwitchButton = ModuleFactory.Create (Module.TYPE.PAGE_SWITCH_BUTTON, param, gameObject, handler) as ModPageSwitchBtn;
			GameObjectUtil.Attatch (m_modPageSwitchButton.gameObject, parentObject);

			float switchBtnSize = m_modPageSwitchButton.Height;
			float switchBtnUseSize = switchBtnSize + ModPageSwitchBtn.TOP_MIRGIN + ModPageSwitchBtn.UNDER_MIRGIN;

			Vector3 pos = m_modScrollList.transform.localPosition;
			// Puts the button at the top of the list's original height, TOP_MIRGIN below the upper
			// edge.
			pos.y += 0.5f * (m_orginScrollListParam.height - switchBtnSize) - ModPageSwitchBtn.TOP_MIRGIN;
			pos.z -= 0.1f;
			m_modPageSwitchButton.transform.localPosition = pos;

			// The list gives up the button height plus both margins, then moves down by half of
			// that, so its bottom edge stays put. With a total of 60, a 452-high list becomes 392
			// and moves 30 down.
			listParam.height -= switchBtnUseSize;
			m_modScrollList.Init (listParam);
			
			Vector3 pos2 = m_modScrollList.transform.localPosition;
			// Only the first recorded position is kept; a zero vector counts as unset.
			if(m_vecOriginScrollListPos == Vector3.zero)
			{
				m_vecOriginScrollListPos = pos2;
			}
			pos2.y -= switchBtnUseSize / 2;
			m_modScrollList.transform.localPosition = pos2;
		}
	}

	/// <summary>
	/// ページ切り替えボタンを非表示にする
	/// </summary>
	public void HidePageSwitchButton()
	{
		if( m_modPageSwitchButton != null )
		{
			Destroy (m_modPageSwitchButton.gameObject);
			m_modPageSwitchButton = null;

			// Restores the saved size and position, then clears both so the next
			// ShowPageSwitchButton saves them afresh.
			m_modScrollList.Init (m_orginScrollListParam);
			m_modScrollList.transform.localPosition = m_vecOriginScrollListPos;
			m_orginScrollListParam = null;
			m_vecOriginScrollListPos = Vector3.zero;
		}
	}
	
	/// <summary>
	/// ページ数のテキストを変更する
	/// </summary>
	public void SetPageNum(string text)
	{
		// Ignored while no page switch button is shown.
		if( m_modPageSwitchButton != null )
		{
			m_modPageSwitchButton.SetPageNum(text);
		}
	}
}
