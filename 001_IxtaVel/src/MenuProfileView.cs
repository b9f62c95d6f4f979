/*
 * Shows a player profile as a tabbed, scrolling list built from prefabs, with tabs for profile
 * cards, editable greeting comments and achievement records. Show stores a MenuProfileModel,
 * builds the tab strip, zeroes the remembered scroll positions and forces the profile tab to
 * render. Every tab switch goes through SetTab. It saves the outgoing tab's scroll position,
 * clears and refills the list for the new tab, and restores that tab's saved position. It then
 * shows a fallback message if the list came out empty. Edit buttons and tab taps are not acted on
 * here; they are forwarded as this view's UI events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;




public class MenuProfileView : ViewBase
{
	/// <summary>
	/// Prefab instantiated once per card on the profile tab; each card is a ProfileItem given a
	/// heading and rows.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabProfileItem;

	/// <summary>
	/// Prefab for one row of the words tab; it must contain CategoryBase/Category, Text and Button
	/// children.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabWordsItem;

	/// <summary>
	/// Prefab for one achievement row; it must contain Text and NewIcon children.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabTreasureItem;

	/// <summary>
	/// Instantiated on the first Show and reused afterwards; its ScrollList becomes m_list.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabTabMenu;

	TabMenu m_tabMenu;
	UIScrollList m_list;


	/// <summary>
	/// Tab currently shown; Awake starts it at the profile tab, and SetTabFunc compares against it
	/// to skip a non-forced request for the same tab.
	/// </summary>
	Menu.CATEGORY m_current;

	/// <summary>
	/// Last scroll positions per tab, stored in the 0..1 range; Show resets all three to 0, so
	/// reopening the view starts each tab at the top.
	/// </summary>
	float m_prevProfListPos	= 0.0f;
	float m_prevWordsListPos = 0.0f;
	float m_prevTreasureListPos = 0.0f;


	bool m_isSetup;
	MenuProfileModel m_model;

	void Awake()
	{
		this.m_current = Menu.CATEGORY.PROF_PROFILE;
	}

	/// <summary>
	/// Order matters: the model must be assigned before SetupTabMenu reads its profile type, and
	/// the tab menu must exist before SetTab uses m_list.
	/// </summary>
	public void Show( MenuProfileModel model )
	{
		this.gameObject.SetActive(true);
		this.m_model = model;

		SetupTabMenu();

		m_prevProfListPos		= 0.0f;
		m_prevWordsListPos		= 0.0f;
		m_prevTreasureListPos	= 0.0f;
		
		SetTab( Menu.CATEGORY.PROF_PROFILE, true );
	}


	/// <summary>
	/// Returns early when already inactive, so CLOSE is not raised a second time. Otherwise it
	/// saves the tab's scroll position, empties the list and drops the model before deactivating.
	/// </summary>
	public void Hide()
	{
		if( !this.gameObject.activeInHierarchy )
		{
			return;
		}
		
		StoreScrollListPos();

		if( this.m_list != null )
		{
			this.m_list.ClearList(true);
		}
		m_model = null;
		this.gameObject.SetActive(false);
		this.NotifyUIEvent( UI_EVENT.CLOSE );
	}


	void StoreScrollListPos()
	{
		if( this.m_list == null )
		{
			return;
		}

		// ScrollPosition is clamped before storing; for example, an overscroll reading of 1.2 is
		// saved as 1.
		float currentPos = Mathf.Clamp01(this.m_list.ScrollPosition);
		
		switch(m_current)
		{
		case Menu.CATEGORY.PROF_PROFILE:	m_prevProfListPos		= currentPos;	break;
		case Menu.CATEGORY.PROF_WORDS:		m_prevWordsListPos		= currentPos;	break;
		case Menu.CATEGORY.PROF_TREASURE:	m_prevTreasureListPos	= currentPos;	break;
		}

		// Also moves the list to the clamped value, so an overscrolled list is left within range.
		m_list.ScrollListTo(currentPos);
	}
	
	
	/// <summary>
	/// A category other than the three known tabs leaves the list where it is.
	/// </summary>
	void RestoreScollListPos()
	{
		if( this.m_list == null )
		{
			return;
		}

		switch(m_current)
		{
		case Menu.CATEGORY.PROF_PROFILE:	m_list.ScrollListTo(m_prevProfListPos);			break;
		case Menu.CATEGORY.PROF_WORDS:		m_list.ScrollListTo(m_prevWordsListPos);		break;
		case Menu.CATEGORY.PROF_TREASURE:	m_list.ScrollListTo(m_prevTreasureListPos);		break;
		}
	}
	
	
	/// <summary>
	/// The strip is rebuilt on each call because the tab set depends on the profile. Own profiles
	/// get profile, words and treasure tabs; other players get only profile and treasure. The
	/// prefab is parented with an identity local transform so it sits at this view's origin.
	/// </summary>
	void SetupTabMenu()
	{
		if( m_tabMenu == null )
		{
			GameObject go		= Instantiate( m_prefabTabMenu ) as GameObject;
			go.transform.parent	= this.transform;
			go.transform.localPosition	= Vector3.zero;
			go.transform.localRotation	= Quaternion.identity;
			go.transform.localScale		= Vector3.one;
			
			m_tabMenu = go.GetComponent<TabMenu>();
			m_list = m_tabMenu.ScrollList;
		}
		
		m_tabMenu.ClearTabs();
		m_tabMenu.AddTab( Menu.CATEGORY.PROF_PROFILE, true, 2.0f );
		if( m_model.Profile.type == MenuProfileModel.PROFILE_TYPE.MINE )
		{
		m_tabMenu.AddTab( Menu.CATEGORY.PROF_WORDS, false, 2.0f );
		}
		m_tabMenu.AddTab( Menu.CATEGORY.PROF_TREASURE, false, 2.0f );

		if( m_model.Profile.type == MenuProfileModel.PROFILE_TYPE.MINE )
		{
			// Only the owner's treasure tab gets a notification mark, set from whether
			// RestaurantWork reports new achievements.
			m_tabMenu.SetNotificationMark( Menu.CATEGORY.PROF_TREASURE, RestaurantWork.Instance.HasNewInAchievements() );
		}
		
		m_tabMenu.SetHandler( TabMenuHandler, null );
	}
	
	
	/// <summary>
	/// Tab events are re-raised as this view's own UI events; sender and arg are dropped.
	/// </summary>
	void TabMenuHandler( System.Object sender, UI_EVENT ui_event, System.Object arg )
	{
		this.NotifyUIEvent( ui_event );
	}
	
	
	
	/// <summary>
	/// Re-renders the current tab with force. SetTabFunc saves and then restores that same tab's
	/// scroll position, so the list stays where the reader left it.
	/// </summary>
	public void UpdateList()
	{
		SetTab( m_current, true );
	}
	
	
	public void SetTab( Menu.CATEGORY tab, bool force = false )
	{
		SetTabFunc(tab, force);
		
		// Checked after filling: a tab whose builder added nothing, such as a treasure tab with no
		// records, shows the butler message with text resource 7 instead of a blank list.
		if( m_list.Count == 0 )
		{
			m_tabMenu.ShowButlerMessage( TextResource.GetText( 7u ) );
		}
		else
		{
			m_tabMenu.HideButlerMessage();
		}
	}
	void SetTabFunc(Menu.CATEGORY tab, bool force )
	{
		// Without force, selecting the tab already shown keeps its items and scroll position
		// untouched.
		if( m_current == tab && !force )
		{
			return;
		}
		
		// Must run before m_current changes so the outgoing tab's position is saved in its own
		// slot.
		StoreScrollListPos();
		
		m_current = tab;
    
		m_list.ClearList(true);

		m_tabMenu.SetTitle( tab );
	
		switch( tab )
		{
		case Menu.CATEGORY.PROF_PROFILE:
			lock(m_model)
			{
        SetProfileList();
      }
      
 			break;
		case Menu.CATEGORY.PROF_WORDS:
			SetWordsList();
			break;
		case Menu.CATEGORY.PROF_TREASURE:
			SetTreasureList();
			break;
		default:
			DebugUtil.Log( "MenuProfileView: unknown tab -> " + tab );
			break;
		}
		
		// Runs after the new items exist so the saved 0..1 position applies to the new content.
		RestoreScollListPos();
	}
	
	
	/// <summary>
	/// Builds cards in this order: basics, a hello comment (other players only), restaurant info,
	/// friend info (only when it has rows) and stats. Each card collects ProfileItem.Param rows of
	/// title and text, plus an optional edit callback.
	/// </summary>
	void SetProfileList()
	{
		m_list.ClearList(true);
		
		MenuProfileModel.ProfileData	data	= m_model.Profile;
		
		// ---------------------------------------------------
		// プロフィール.Profile
		GameObject go		= Instantiate(m_prefabProfileItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
		ProfileItem pi		= go.GetComponent<ProfileItem>();
		
		
		List<ProfileItem.Param>	profileParams = new List<ProfileItem.Param>();
		ProfileItem.Param profileParam;
		
		// ユーザネーム.UserName
		profileParam = new ProfileItem.Param();
		// 設定.Settings
		if( data.type == MenuProfileModel.PROFILE_TYPE.MINE )
		{
			// Only the owner's name row receives an edit callback; it plays a touch sound and
			// raises the edit-name event.
			profileParam.edit = () => {
				Sound.PlaySe("SE_SYS_TOUCH", 0.0f);
				this.NotifyUIEvent( UI_EVENT.TAP_PROF_EDIT_USER_NAME );
			};
		}
		profileParam.title	= TextResource.GetText( 262146u );
		profileParam.text	= data.user_name;
		profileParams.Add(profileParam);
		
		// レベル.Level
		profileParam = new ProfileItem.Param();
		profileParam.title	= TextResource.GetText( 262147u );
		// The level is inserted into format text resource 6.
		profileParam.text	= string.Format(TextResource.GetText( 6u ), data.level);
		profileParams.Add(profileParam);
		
		// 誕生日.Birthday
		if( data.type == MenuProfileModel.PROFILE_TYPE.MINE )
		{
			// The birthday row is added only for the owner; month and day fill format text
			// resource 4.
			profileParam = new ProfileItem.Param();
			profileParam.title	= TextResource.GetText( 262167u );
			profileParam.text	= string.Format( TextResource.GetText( 4u ),
			                                	 data.birth_month, data.birth_day
			                                	);
			profileParams.Add(profileParam);
		}
		
		pi.Setup( TextResource.GetText( 262145u ), profileParams.ToArray() );
		m_list.AddItem(go);
		
		// ---------------------------------------------------
		// ひとことメッセージ.One-word Message
		if( data.type == MenuProfileModel.PROFILE_TYPE.OTHERS )
		{
			// Other players get a separate card with an empty title whose single row holds their
			// hello comment.
			GameObject goHello		= Instantiate(m_prefabProfileItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
			ProfileItem piHello		= goHello.GetComponent<ProfileItem>();
			
			List<ProfileItem.Param>	helloParams = new List<ProfileItem.Param>();
			ProfileItem.Param helloParam = new ProfileItem.Param();
			helloParam.title	= string.Empty;
			helloParam.text		= data.hello_comment;
			helloParams.Add(helloParam);
			
			piHello.Setup(TextResource.GetText( 262168u ), helloParams.ToArray() );
			m_list.AddItem(goHello);
		}

		// ---------------------------------------------------
		// レストラン情報.RestaurantInfo
		GameObject go2		= Instantiate(m_prefabProfileItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
		ProfileItem pi2		= go2.GetComponent<ProfileItem>();
		
		
		List<ProfileItem.Param>	restaurantParams = new List<ProfileItem.Param>();
		ProfileItem.Param restaurantParam;
		
		// 店名.ShopName
		restaurantParam = new ProfileItem.Param();
		if( data.type == MenuProfileModel.PROFILE_TYPE.MINE )
		{
			restaurantParam.edit = () => {
				Sound.PlaySe("SE_SYS_TOUCH", 0.0f);
				this.NotifyUIEvent( UI_EVENT.TAP_PROF_EDIT_SHOP_NAME );
			};
		}
		restaurantParam.title	= TextResource.GetText( 262149u );
		restaurantParam.text	= data.shop_name;
		restaurantParams.Add(restaurantParam);
		
		// 開店日.OpeningDay
		restaurantParam = new ProfileItem.Param();
		restaurantParam.title	= TextResource.GetText( 262169u );
		// open_date is seconds after 1970-01-01. ToLocalTime treats this unspecified-kind DateTime
		// as UTC, so 86400 becomes 1970-01-02 00:00 UTC, shown in the device's time zone.
		DateTime offset = new DateTime(1970, 1, 1);
		DateTime day	= offset.AddSeconds((double)data.open_date).ToLocalTime();
		restaurantParam.text	= string.Format( TextResource.GetText( 3u ), day.Year, day.Month, day.Day );
		restaurantParams.Add(restaurantParam);
		
		// お気に入りのメニュー.FavoriteRecipe
		restaurantParam = new ProfileItem.Param();
		restaurantParam.title	= TextResource.GetText( 262170u );
		Restaurant.RecipeInfo recipe = RestaurantWork.Instance.GetRecipeInfo(data.favorite_recipe_id);
		// A missing recipe, or one with id 0, shows fallback text resource 2 instead of a name
		// lookup.
		if( recipe == null || recipe.id == 0)
		{
			// ここには来ないはず
			restaurantParam.text	= TextResource.GetText( 2u );
		}
		else
		{
			restaurantParam.text	= TextResource.GetRecipeName(data.favorite_recipe_id);
		}
		restaurantParams.Add(restaurantParam);
		
		// The last restaurant row differs by owner. Own profiles show the number of recipes eaten;
		// others show the last recipe, with the same fallback as the favorite.
		if( data.type == MenuProfileModel.PROFILE_TYPE.MINE )
		{
			// 食べた品数.TotalRecipeValue
			restaurantParam = new ProfileItem.Param();
			restaurantParam.title	= TextResource.GetText( 262171u );
			restaurantParam.text	= string.Format( TextResource.GetText( 262172u ),data.total_recipe_num );
			restaurantParams.Add(restaurantParam);
		}
		else
		{
			// 最後に食べたメニュー.LastRecipe
			restaurantParam = new ProfileItem.Param();
			restaurantParam.title	= TextResource.GetText( 262173u );
			
			Restaurant.RecipeInfo lastRecipe = RestaurantWork.Instance.GetRecipeInfo(data.last_recipe_id);
			if( lastRecipe == null || lastRecipe.id == 0 )
			{
				// ここには来ないはず
				restaurantParam.text	= TextResource.GetText( 2u );
			}
			else
			{
				restaurantParam.text	= TextResource.GetRecipeName(data.last_recipe_id);
			}
			restaurantParams.Add(restaurantParam);
		}
		
		pi2.Setup( TextResource.GetText( 262148u ), restaurantParams.ToArray() );
		m_list.AddItem(go2);
		
		// ---------------------------------------------------
		// フレンド情報.FriendInfo
		if( data.last_idol_id != 255 ||
		   	string.IsNullOrEmpty(data.voltage_rank) == false )
		{
			// The friend card is created only when at least one row will exist: an idol row when
			// last_idol_id is not 255, or a voltage row when voltage_rank is non-empty.
			GameObject go3		= Instantiate(m_prefabProfileItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
			ProfileItem pi3		= go3.GetComponent<ProfileItem>();
			
			List<ProfileItem.Param>	friendParams = new List<ProfileItem.Param>();
			ProfileItem.Param friendParam;

			// 最後におもてなしした子.LastIdol
			if( data.last_idol_id != 255 )
			{
				friendParam = new ProfileItem.Param();
				friendParam.title	= TextResource.GetText( 262151u );
				Idol.IdolInfo	idol = IdolWork.GetIdolInfo(data.last_idol_id);
				// An unknown idol, or one without a full name, shows the fallback text.
				if( idol == null || string.IsNullOrEmpty(idol.full_name) )
				{
					friendParam.text	= TextResource.GetText( 2u );
				}
				else
				{
					friendParam.text	= idol.full_name;
				}
				friendParams.Add(friendParam);
			}
			
			// ボルテージ.Voltage
			if( string.IsNullOrEmpty(data.voltage_rank) == false )
			{
				friendParam = new ProfileItem.Param();
				friendParam.title	= TextResource.GetText( 262152u );
				friendParam.text	= data.voltage_rank;
				friendParams.Add(friendParam);
			}
			
			pi3.Setup( TextResource.GetText( 262150u ), friendParams.ToArray() );
			m_list.AddItem(go3);
		}
		
		// ---------------------------------------------------
		// 戦績情報.StatsInfo
		GameObject go4		= Instantiate(m_prefabProfileItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
		ProfileItem pi4		= go4.GetComponent<ProfileItem>();
		
		List<ProfileItem.Param>	statsParams = new List<ProfileItem.Param>();
		ProfileItem.Param statsParam;
		
		// フレンド友達.FriendNum
		statsParam = new ProfileItem.Param();
		statsParam.title	= TextResource.GetText( 262154u );
		statsParam.text		= data.friend_num.ToString();
		statsParams.Add(statsParam);
		
		// おもてなし回数.OmotenashiNum
		statsParam = new ProfileItem.Param();
		statsParam.title	= TextResource.GetText( 262155u );
		// The second stats row is filled from last_eat_count.
		statsParam.text		= data.last_eat_count.ToString();
		statsParams.Add(statsParam);
		
		pi4.Setup( TextResource.GetText( 262153u ), statsParams.ToArray() );
		m_list.AddItem(go4);
	}
	
	
	
	/// <summary>
	/// Always adds four rows, one per greeting situation, read from UserData rather than from the
	/// model.
	/// </summary>
	void SetWordsList()
	{
		m_list.ClearList(true);
		
		AddWordsListItem( TextRes.TEXT_ID.TXT_UI_MYCOMMENT_SITUATION_1, UserData.GetHelloComment(),   UI_EVENT.TAP_PROF_EDIT_HELLO_COMMENT );
		AddWordsListItem( TextRes.TEXT_ID.TXT_UI_MYCOMMENT_SITUATION_2, UserData.GetEatComment(),     UI_EVENT.TAP_PROF_EDIT_EAT_COMMENT );
		AddWordsListItem( TextRes.TEXT_ID.TXT_UI_MYCOMMENT_SITUATION_3, UserData.GetWelcomeComment(), UI_EVENT.TAP_PROF_EDIT_WELCOME_COMMENT );
		AddWordsListItem( TextRes.TEXT_ID.TXT_UI_MYCOMMENT_SITUATION_4, UserData.GetGoodbyeComment(), UI_EVENT.TAP_PROF_EDIT_GOODBYE_COMMENT );	
	}
	
	
	/// <summary>
	/// Each row's button raises its own edit event only on a TAP pointer event; other pointer
	/// events are ignored.
	/// </summary>
	void AddWordsListItem( TextRes.TEXT_ID category_text_id, string comment, UI_EVENT call_event )
	{
		GameObject go	= Instantiate(m_prefabWordsItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject; 
		SpriteText category		= go.transform.FindChild("CategoryBase/Category").GetComponent<SpriteText>();
		SpriteTextAdjuster text	= go.transform.FindChild("Text").GetComponent<SpriteTextAdjuster>();
		UIButton button			= go.transform.FindChild("Button").GetComponent<UIButton>();
		
		category.Text	= TextResource.GetText( (uint)category_text_id );
		text.Text		= comment;
		button.SetInputDelegate(
			(ref POINTER_INFO ptr) => {
				if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
				{
					this.NotifyUIEvent( call_event );
				}
			}
		);

		m_list.AddItem(go);
	}
	
	
	void SetTreasureList()
	{
		m_list.ClearList(true);
		
		// A null record list leaves the tab empty, which SetTab then reports with the butler
		// message.
		if ( m_model.Records == null )
		{
			return;
		}
		
		foreach(MenuProfileModel.RecordData rd in m_model.Records )
		{
			GameObject go		= Instantiate(m_prefabTreasureItem, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity) as GameObject;
			SpriteTextAdjuster text		= go.transform.FindChild("Text").GetComponent<SpriteTextAdjuster>();
			GameObject newIcon			= go.transform.FindChild("NewIcon").gameObject;
			
			text.Text		= TextResource.GetAchievementText(rd.id);
			if( !rd.new_flg )
			{
				// Rows for records not flagged new lose their icon immediately, before the row is
				// added to the list.
				DestroyImmediate(newIcon);
			}
			m_list.AddItem(go);
		}
	}
}
