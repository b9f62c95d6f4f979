/*
 * Shows a list of sort options for the layout tab or the idol-goods tab and reports the chosen
 * one. Show stores the tab type and builds the tab menu once. It then rebuilds one button per sort
 * option, attaching the buttons directly to the tab menu while its scroll list stays hidden.
 * Tapping a button stores SelectedSortType and raises TAP_LAYOUT_SORT_TYPE; tab-menu events are
 * forwarded unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuLayoutSortSelectView : ViewBase {

	// ソートタイプ
	public enum SORT_TYPE {
		GET_TIME,			// 獲得日時
		POSSESION_NUM,		// 所有数
		RICH,				// 高い順
		RARITY,				// レアリティ
		GENRE,				// ジャンル(基本アイドルグッズソート)
		DEFAULT,
		NUM
	};
	
	// ソート対象の種類
	public enum TYPE {
		LAYOUT,
		IDOL_GOODS,
		NUM
	};

	// リストのアイテムの大きさ(決められたサイズは変えないでください）
	protected const int ITEM_HEIGHT = 70;

	/// <summary>
	/// Gap between rows; together with ITEM_HEIGHT, each row sits 74 units below the one before it.
	/// </summary>
	protected const int ITEM_SPACE = 4;

	
	
	// ソートタイプ選択オブジェクト プレファブ
	[SerializeField] protected Object m_prefabSortItem;
	
	// タブメニューのプレファブ	
	[SerializeField] protected Object m_prefabTabMenu;   
	
	[SerializeField] protected Object m_prefabTextBox;

	[SerializeField] protected Vector3 m_posTextBox;
	
	// リストの高さ
	[SerializeField] protected float m_listHeight;
	
	// リストの位置
	[SerializeField] protected float m_listPos;
	
	// スクロールバーの高さ
	[SerializeField] protected float m_barHeight;
	
	// スクロールバーの位置
	[SerializeField] protected float m_barPos;

	// タブメニュー
	protected TabMenu m_tabMenu;
	
	// リスト
	protected UIScrollList m_list;
	
	// 今どこのタブいるのか
	private TYPE m_type;

	// 生成済みソート項目
	private List<GameObject> m_sortItems = new List<GameObject>();

	// 現在選択中ソートタイプ
	public SORT_TYPE SelectedSortType { get; private set; }

	// 表示 ---------------------------------------
	public void Show( TYPE type )
	{
		// The type is set first because both the text box and the set of sort options depend on
		// it.
		m_type = type;
		
		// タブメニュー作成
		SetupTabMenu(TabMenuHandler, null);
		
		//リスト作成
		SetList();
		
		// まずは隠す
		m_tabMenu.HideButlerMessage();
	}

	// メニューのイベントを飛ばす
	protected void TabMenuHandler(object sender, UI_EVENT ui_event, System.Object arg)
	{
		NotifyUIEvent(ui_event);
	}
	
	// 非表示 ---------------------------------------
	public  void Hide()
	{
		// Returning when already inactive means CLOSE is raised at most once each time the view is
		// shown.
		if ( !gameObject.activeInHierarchy )
		{
			return;
		}
		
		//--------------------------------------------

		if( m_tabMenu != null )
		{
			// Only the scroll list is cleared; the sort option objects stay under the tab menu and
			// are hidden along with this object.
			m_tabMenu.ScrollList.ClearList(true);
		}

		gameObject.SetActive( false );
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	// タブメニューの作成処理 ---------------------------------------
	protected void SetupTabMenu( UIHandler handler, System.Object arg )
	{
		// The text box's text is chosen from m_type only when the menu is first built, so later
		// calls with another type keep that first text.
		if ( m_tabMenu == null )
		{
			// タブメニュー作成
			GameObject menu_obj = Instantiate( m_prefabTabMenu ) as GameObject;
			menu_obj.transform.parent        = transform;
			menu_obj.transform.localPosition = Vector3.zero;
			menu_obj.transform.localRotation = Quaternion.identity;
			menu_obj.transform.localScale    = Vector3.one;
			
			// タブメニューの初期設定
			m_tabMenu = menu_obj.GetComponent<TabMenu>();
			m_tabMenu.SetTitle( Menu.CATEGORY.NORMAL );
			
			GameObject obj = Instantiate( m_prefabTextBox ) as GameObject;
			obj.transform.parent        = m_tabMenu.transform;
			obj.transform.localPosition = m_posTextBox;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale    = Vector3.one;
			
			SpriteText spriteText = obj.GetComponentInChildren<SpriteText>();
			if(m_type == TYPE.IDOL_GOODS)
			{
				spriteText.Text = TextResource.GetText(458780);
			}
			else
			{
				spriteText.Text = TextResource.GetText(458779);
			}

			// リストの高さ
			m_tabMenu.SetScrollList(m_listHeight, m_listPos);

			// スクロールバーの高さ
			m_tabMenu.SetScrollBar(m_barHeight, m_barPos);
		}
		// On every call the tabs are cleared and the menu is put back at the local origin.
		m_tabMenu.ClearTabs();
		
		// タブメニューのアジャスト
		m_tabMenu.gameObject.transform.localPosition = Vector3.zero;
		
		// ボタンのハンドラを設定
		m_tabMenu.SetHandler( handler, arg );
	}
	
	// リスト作成
	protected void SetList()
	{
		m_list = m_tabMenu.ScrollList;
		// The scroll list is hidden; the options are attached to the tab menu instead of to the
		// list.
		m_list.gameObject.SetActive(false);

		// タブによってここをいじること。
		SORT_TYPE[] bootArray = new SORT_TYPE[]{SORT_TYPE.DEFAULT};

		// Types other than these two get only DEFAULT.
		if(m_type == TYPE.LAYOUT)
		{
			bootArray = new SORT_TYPE[]
			{
				SORT_TYPE.GET_TIME,
				SORT_TYPE.POSSESION_NUM,
				SORT_TYPE.RICH,
				SORT_TYPE.GENRE,
				SORT_TYPE.DEFAULT
			};
		}
		else if(m_type == TYPE.IDOL_GOODS)
		{
			bootArray = new SORT_TYPE[]
			{
				SORT_TYPE.GET_TIME,
				SORT_TYPE.POSSESION_NUM,
				SORT_TYPE.RARITY,
				SORT_TYPE.GENRE,
				SORT_TYPE.DEFAULT
			};
		}
		
		// Destroying the previous option objects keeps repeated Show calls from stacking
		// duplicates.
		foreach(GameObject old in m_sortItems)
		{
			if(old != null)
			{
				Destroy(old);
			}
		}
		m_sortItems.Clear();
		
		for(int i = 0; i < bootArray.Length; i++)
		{
			// 座標決める
			Vector3 pos = new Vector3(0.0f, 0.0f, -0.02f);
			// Rows run downward from the list's top edge. For example, with m_listPos 0 and
			// m_listHeight 400, row 0 sits at y 165, row 1 at 91 and row 2 at 17.
			pos.y = m_listPos + m_listHeight / 2 - (ITEM_HEIGHT * i) - (ITEM_SPACE * i) - 35;
			
			// アイテム生成
			GameObject itemObject = CreateItem(pos, bootArray[i]);
			
			// 装着
			GameObjectUtil.Attatch(itemObject, m_tabMenu.gameObject,true);
			m_sortItems.Add(itemObject);
		}
	}
	
	protected GameObject CreateItem(Vector3 pos, SORT_TYPE eType)
	{
		// タップ範囲
		GameObject item = Instantiate(m_prefabSortItem, pos, Quaternion.identity) as GameObject;
		
		// テキスト
		SpriteText text = item.transform.FindChild("Name").GetComponent<SpriteText>();
		text.Text = GetSortItemName(eType);
		
		// ボタン
		UIButton sortButton = item.transform.FindChild("Base").GetComponent<UIButton>();
		// The delegate captures eType, so each button reports its own sort type.
		sortButton.SetInputDelegate(( ref POINTER_INFO ptr ) =>
		                            {
			if (ptr.evt == sortButton.whenToInvoke )
			{
				OnSelected(eType);
			}
		}
		                            );
		
		return item;
	}
	
	protected string GetSortItemName(SORT_TYPE eType)
	{
		switch(eType)
		{
			case SORT_TYPE.DEFAULT:
				return TextResource.GetText(458781);
			
			case SORT_TYPE.GET_TIME:
				return TextResource.GetText(458783);
			
			case SORT_TYPE.POSSESION_NUM:
				return TextResource.GetText(458782);
			
			case SORT_TYPE.RICH:
				return TextResource.GetText(458785);
			
			case SORT_TYPE.RARITY:
				return TextResource.GetText(458784);
			
			case SORT_TYPE.GENRE:
				return TextResource.GetText(458786);
			
			// Covers NUM and any other value with no name: it logs an error and returns empty
			// text.
			default:
				DebugUtil.LogError("Undifined Sort Type");
				return string.Empty;
		}
	}

	protected void OnSelected(SORT_TYPE eType)
	{
		// The type is stored before the event is raised, so listeners can read it.
		SelectedSortType = eType;

		NotifyUIEvent(UI_EVENT.TAP_LAYOUT_SORT_TYPE);
		Sound.PlaySe("SE_SYS_TOUCH");
	}
}
