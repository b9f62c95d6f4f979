/*
 * Builds a menu where the player picks background-music tracks. Show creates the tab menu on first
 * use, then fills its scroll list with one toggle per restaurant BGM entry, switched on for ids in
 * the user's saved selection. m_selectNum counts the switched-on toggles, and each button's input
 * delegate keeps that count between one and fifty. SelectedBGMs reads the toggles back into an id
 * array. Hide empties the list, because SetList only appends.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuBgmView : ViewBase
{
	[SerializeField]
	private Object m_prefabTextBox;
	[SerializeField]
	private Vector3 m_posTextBox;

	[SerializeField]
	private Object m_prefabBgmItem;

	[SerializeField]
	private Object m_prefabTabMenu;
	[SerializeField]
	private float m_listHeight;
	[SerializeField]
	private float m_listPos;
	[SerializeField]
	private float m_barHeight;
	[SerializeField]
	private float m_barPos;

	private TabMenu			m_tabMenu;
	private bool			m_isSetup;
	/// <summary>
	/// Count of toggles switched on; SetList resets it and the toggle input delegates adjust it.
	/// </summary>
	private int				m_selectNum;

	private void Start()
	{
	}
	
	public void Show()
	{
		SetupTabMenu( new UIHandler( TabMenuHandler ), null );
		SetList();

		// An empty list means SetList added nothing (for example, BGMInfos or the saved selection
		// was null), so the butler message is shown instead.
		if(m_tabMenu.ScrollList.Count == 0){
			m_tabMenu.ShowButlerMessage( TextResource.GetText( TEXT.EVENT_SAE_3 ) );
		}else{
			m_tabMenu.HideButlerMessage();
		}
	}

	/// <summary>
	/// Forwards every tab-menu event unchanged to this view's listeners.
	/// </summary>
	private void TabMenuHandler( object sender, UI_EVENT ui_event, object arg )
	{
		//	閉じる
        NotifyUIEvent( ui_event );
	}

	public void Hide()
	{
		if ( gameObject.activeInHierarchy == false )
			return;

		if( m_tabMenu != null ){
			m_tabMenu.ScrollList.ClearList( true );
		}
		gameObject.SetActive( false );
		//	閉じた
		NotifyUIEvent( UI_EVENT.CLOSE );
	}

	private void SetupTabMenu( UIHandler handler, object arg )
	{
		//	タブボックス作成
		if( m_tabMenu == null ){
			GameObject go = Instantiate( m_prefabTabMenu ) as GameObject;
			go.transform.parent			= transform;
			go.transform.localPosition	= Vector3.zero;
			go.transform.localRotation	= Quaternion.identity;
			go.transform.localScale		= Vector3.one;
			
			m_tabMenu = go.GetComponent< TabMenu >();
			m_tabMenu.SetTitle( Menu.CATEGORY.NORMAL );

			GameObject textbox = Instantiate (m_prefabTextBox) as GameObject;
			textbox.transform.parent			= m_tabMenu.transform;
			textbox.transform.localPosition		= m_posTextBox;
			textbox.transform.localRotation		= Quaternion.identity;
			textbox.transform.localScale		= Vector3.one;

			SpriteText text = textbox.GetComponentInChildren<SpriteText>();
			text.Text = TextResource.GetText (TEXT.EVENT_SAE_1);

			m_tabMenu.SetScrollList( m_listHeight, m_listPos  );
			m_tabMenu.SetScrollBar( m_barHeight, m_barPos );

		}
		
		m_tabMenu.ClearTabs();

		m_tabMenu.SetHandler( handler, arg );
	}

	//リスト作成
	private void SetList()
	{
		UIScrollList list = m_tabMenu.ScrollList;

		// Reset before the null checks, so an early return leaves the count at zero.
		m_selectNum = 0;

		Restaurant.BGMInfo[] bgm = RestaurantWork.Instance.BGMInfos;
		if (bgm == null)
		{
			return;
		}

		int[] select = UserData.GetSelectBGM();
		if (select == null)
		{
			return;
		}

		foreach (Restaurant.BGMInfo info in bgm)
		{
			GameObject item = Instantiate (m_prefabBgmItem, new Vector3 (0, 0, -0.01f), Quaternion.identity) as GameObject;

			SpriteTextAdjuster name = item.transform.FindChild ("BtnToggle/control_text").GetComponent<SpriteTextAdjuster> ();
			name.Text = TextResource.GetBgmName(info.id);

			UIStateToggleBtn	btn = item.transform.FindChild ("BtnToggle").GetComponent<UIStateToggleBtn> ();

			//選択しているBGMかどうか
			bool isSelect = false;
			if (select != null)
			{
				// Linear scan of the saved ids; for example, saved {2, 5} turns on only the items
				// with id 2 or 5.
				foreach(int i in select)
				{
					if(i == info.id)
					{
						isSelect = true;
						break;
					}
				}
			}
			if (isSelect)
			{
				btn.SetToggleState ("True");
				m_selectNum++;
			}else{
				btn.SetToggleState ("False");
			}

			//info.idをセット
			btn.Data = info.id;
			btn.SetInputDelegate ((ref POINTER_INFO ptr) => {
				// A "True" state is handled as switching a track off: it is refused (NG sound,
				// state set to "False") while one or fewer are selected. Turning a track on is
				// refused the same way at 50.
				if( ptr.evt == btn.whenToInvoke)
				{
					if(btn.StateName == "True")
					{
						//最低1曲は選択
						if(m_selectNum <= 1)
						{
							Sound.PlaySe("SE_SYS_NG", 0.0f);
							btn.SetToggleState ("False");
						}else{
							Sound.PlaySe("SE_SYS_TOUCH", 0.0f);
							m_selectNum--;
						}
					}else{
						//どんなに設置しても50まで
						if(m_selectNum >= 50)
						{
							Sound.PlaySe("SE_SYS_NG", 0.0f);
							btn.SetToggleState ("True");
						}else{
							Sound.PlaySe("SE_SYS_TOUCH", 0.0f);
							m_selectNum++;
						}
					}
				}
			});

			list.AddItem (item);
		}
		list.RepositionItems ();
	}

	//選択しているBGMを取得
	public int[] SelectedBGMs()
	{
		// Collects the ids of "True" toggles in list order and appends 0; for example, ids 3 and 7
		// on give {3, 7, 0}. Without a tab menu the result is empty, with no trailing 0.
		List<int>	goodsList = new List<int>();

		if( m_tabMenu == null ){
			return goodsList.ToArray();
		}

		UIScrollList list = m_tabMenu.ScrollList;
		int len = 0;

		for (int i = 0; i < list.Count; i++) {
			GameObject go = list.GetItem(i).gameObject;
			UIStateToggleBtn	btn = go.transform.FindChild ("BtnToggle").GetComponent<UIStateToggleBtn> ();

			if( btn.StateName == "True" ){
				int id = (int)btn.Data;

				goodsList.Add( id );
				len++;
			}
		}
		goodsList.Add( 0 );
		
		return goodsList.ToArray();
	}
}
