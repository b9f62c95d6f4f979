/*
 * Builds the jewel shop list from the products JewelWork returns, followed by spacer rows and two
 * fixed link buttons, and feeds it lazily to a ScrollMenuHelper. The helper calls AllocItem and
 * ReleaseItem as entries come and go. Each product entry keeps an object[] of a TextureLoader and
 * a TextureAttacher in its Data, which those handlers use to load and drop its icon by coroutine.
 * Taps on entries, buttons and an optional banner become UI events through NotifyUIEvent, and all
 * of them are dropped while IsOpenedWebView is set. HideFunc saves the scroll position so that the
 * next list build resumes from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxtaVel;
using System.Linq;

// =========================================================================================================================
// ジュエル画面の表示クラス
public class MenuJewelView : ViewBase
{
	/// <summary>
	/// Height of the empty spacer rows that CreateBlank puts after the products and between the
	/// trailing buttons.
	/// </summary>
	const float BTN_SPACING_HEIGHT = 16.0f;

	// バナー押下時の明度オフセット
	const float BANNER_LIGHTNESS_OFFSET = 0.3f;

	[SerializeField] private Object m_prefabItem;       // 商品アイテムのプレファブ
	[SerializeField] private Object m_prefabTabMenu;    // タブメニューのプレファブ	
	[SerializeField] private Object m_prefabMask;       // 高額商品検証用マスクオブジェクトのプレファブ
	[SerializeField] private Object m_prefabLimit;      // 有償ジュエル購入制限オブジェクトのプレファブ

	/// <summary>
	/// Prefabs for the two link buttons that SetList appends after the products.
	/// </summary>
	[SerializeField] private Object m_prefabBtnTransactionLaw;
	[SerializeField] private Object m_prefabBtnUsePolicy;

	/// <summary>
	/// Product id of the last tapped entry; it is set before TAP_JEWEL_MENU_ITEM is raised, so
	/// listeners can read it.
	/// </summary>
	public int LastSelectedID { get; private set; }

	private TabMenu m_tabMenu;
	private UIScrollList m_list;
	private ScrollMenuHelper m_helper;
	private GameObject m_limit;

	/// <summary>
	/// While true, Hide and every tap handler return at once, and no event or sound is produced.
	/// </summary>
	public bool IsOpenedWebView { get; set; }

	/// <summary>
	/// Resource handle of the current banner texture; 0 means no banner has been loaded yet.
	/// </summary>
	private int m_banner_load_handle = 0;
	private TextureAttacher m_banner_attacher = null;

	//--------------------------------------------

	private bool m_isSetup = false;

	/// <summary>
	/// Scroll position saved by HideFunc and handed to the next ScrollMenuHelper, so a reopened
	/// list starts where it was left.
	/// </summary>
	private float m_prevListPos = 0;

	// Update.
	void Update()
	{

		//--------------------------------------------

		if (m_helper != null)
		{
			// The helper needs a tick every frame; it is null when the product list was empty and
			// after the list is torn down.
			m_helper.Update ();
		}
	}


	public void Show()
	{
		ShowFunc();
	}

	public void ShowLimit( string text )
	{
		// The limit notice is instantiated once and reused; later calls only replace its text, and
		// a null or empty text clears it.
		if ( m_limit == null )
		{
			m_limit = Instantiate( m_prefabLimit ) as GameObject;
			GameObjectUtil.Attatch( m_limit, gameObject, true );
		}

		SpriteText text_comp = m_limit.GetComponentInChildren<SpriteText>();
		if ( string.IsNullOrEmpty( text ) == true )
		{
			text_comp.Text = string.Empty;
		}
		else
		{
			text_comp.Text = text;
		}
	}

	public void ShowBanner( string texname )
	{
		StartCoroutine( ShowBannerFunc( texname ) );
	}
	/// <summary>
	/// Releases the previous banner handle before loading the new one, then polls ResourceMgr once
	/// per frame until the load finishes. The asset key is a CRC of the managed texture path plus
	/// texname. If no Texture2D comes back, the error is logged and the banner button and image are
	/// left as they were.
	/// </summary>
	IEnumerator ShowBannerFunc( string texname )
	{
		if ( m_banner_load_handle != 0 )
		{
			ResourceMgr.Unload( m_banner_load_handle );
		}

		System.UInt32 crc = (System.UInt32)StringCRC.Calc( ResourceManager.ManagedTexturePath + texname );
		m_banner_load_handle = ResourceMgr.Load( crc, true );

		while ( ResourceMgr.IsDone( m_banner_load_handle ) == false )
		{
			yield return 0;
		}

		Texture2D tex = ResourceMgr.GetObject( m_banner_load_handle ) as Texture2D;
		if ( tex == null )
		{
			DebugUtil.LogError( "MenuJewelView.ShowBannerFunc: not found texture -> " + texname );
			yield break;
		}

		// Detach the old texture before the button is resized to the new one.
		if ( m_banner_attacher != null )
		{
			m_banner_attacher.Detach();
		}

		UIButton btn = transform.Find( "BannerBtn" ).GetComponent<UIButton>();
		SimpleSprite img = transform.Find( "BannerImg" ).GetComponent<SimpleSprite>();

		btn.SetSize( tex.width, tex.height );
		// Input dims the banner by writing _LightnessOffset on the image's shared material. Press
		// or drag sets -0.3 unless the button is already ACTIVE. Release or tap keeps -0.3 only
		// for a non-touchpad pointer whose hit collider is this view's own collider, and otherwise
		// resets the value to 0. Moving or releasing off the button resets it to 0. Whichever
		// event equals whenToInvoke also fires OnTappedBanner.
		btn.SetInputDelegate( ( ref POINTER_INFO ptr ) =>
		{
			const float ON = 0.0f;
			const float OFF = -BANNER_LIGHTNESS_OFFSET;
			const string key = "_LightnessOffset";
			Material mat = img.renderer.sharedMaterial;
			switch ( ptr.evt )
			{
				case POINTER_INFO.INPUT_EVENT.PRESS:
				case POINTER_INFO.INPUT_EVENT.DRAG:
					if ( btn.controlState != UIButton.CONTROL_STATE.ACTIVE )
					{
						mat.SetFloat( key, OFF );
					}
					break;

				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.TAP:
					if ( ptr.type != POINTER_INFO.POINTER_TYPE.TOUCHPAD && ptr.hitInfo.collider == collider )
					{
						mat.SetFloat( key, OFF );
					}
					else
					{
						mat.SetFloat( key, ON );
					}

					break;

				case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
					mat.SetFloat( key, ON );
					break;
			}
			if ( ptr.evt == btn.whenToInvoke )
			{
				OnTappedBanner();
			}
		}
		);

		// The Custom/HSVColor shader is the one the input handler above expects to expose
		// _LightnessOffset.
		m_banner_attacher = new TextureAttacher( img, Shader.Find( "Custom/HSVColor" ) );
		m_banner_attacher.Attach( tex, new Vector2( tex.width, tex.height ) );
	}

	/// <summary>
	/// Destroys the limit notice, so the next ShowLimit builds a fresh one.
	/// </summary>
	public void HideLimit()
	{
		if ( m_limit != null )
		{
			Destroy( m_limit );
			m_limit = null;
		}
	}

	public void UpdateList()
	{
		SetList();
	}

	/// <summary>
	/// Removes the banner texture and the limit notice, tears down the list, deactivates the view
	/// and raises CLOSE.
	/// </summary>
	public void Hide()
	{
		if ( IsOpenedWebView == true )
		{
			//集計ツールのオープン時はMenuは閉じない
			return;
		}
		if (m_banner_attacher != null)
		{
			m_banner_attacher.Detach();
			m_banner_attacher = null;
		}

		HideLimit();
		HideFunc();
		gameObject.SetActive( false );
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	private void OnTappedTransactionLaw()
	{
		if (IsOpenedWebView == true)
		{
			//集計ツールのオープン時はMenuは閉じない
			return;
		}
		NotifyUIEvent( UI_EVENT.TAP_JEWEL_MENU_TRANSACTION_LAW);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	private void OnTappedUsePolicy()
	{
		if (IsOpenedWebView == true)
		{
			//集計ツールのオープン時はMenuは閉じない
			return;
		}
		NotifyUIEvent( UI_EVENT.TAP_JEWEL_MENU_USE_POLICY);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	private void OnTappedBanner()
	{
		if (IsOpenedWebView == true)
		{
			//集計ツールのオープン時はMenuは閉じない
			return;
		}
		NotifyUIEvent( UI_EVENT.TAP_JEWEL_MENU_REWARD);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	private void OnSelected( int id )
	{
		if (IsOpenedWebView == true)
		{
			//集計ツールのオープン時はMenuは閉じない
			return;
		}
		LastSelectedID = id;
		NotifyUIEvent(UI_EVENT.TAP_JEWEL_MENU_ITEM);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	private void ShowFunc()
	{
		// The tab menu is set up only on the first show; the object is activated before SetList
		// builds the list.
		if ( m_isSetup == false )
		{
			// TabMenuの作成を行う
			SetupTabMenu( ( sender, ui_event, arg ) =>
			{
				// Tab menu events are forwarded unchanged to this view's listeners.
				NotifyUIEvent( ui_event );
			}, null );
		}
		gameObject.SetActive( true );

		SetList();			// リストアイテム表示
	}

	public void HideFunc()
	{

		// Returning when already inactive means repeated calls neither overwrite the saved scroll
		// position nor clear the list again.
		if ( !gameObject.activeInHierarchy )
		{
			return;
		}

		//--------------------------------------------

		if (m_helper != null)
		{
			// The position is read before Dispose so that the next SetList can restore it.
			m_prevListPos = m_helper.LastPos();
			m_helper.Dispose();
			m_helper = null;
		}

		if ( m_list != null )
		{
			// Clamps the position into 0..1 before clearing; for example, an overscrolled 1.2 is
			// pulled back to 1.
			m_list.ScrollListTo( Mathf.Clamp01( m_list.ScrollPosition ) );
			m_list.ClearList(true);
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Creates the tab menu once as a child with an identity local transform and takes its scroll
	/// list as m_list; the handler is reassigned on every call.
	/// </summary>
	private void SetupTabMenu( UIHandler handler, System.Object arg )
	{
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
			m_list = m_tabMenu.ScrollList;
			m_tabMenu.SetTitle( Menu.CATEGORY.JEWEL );
			m_tabMenu.ClearTabs();
		}

		// ボタンのハンドラを設定
		m_tabMenu.SetHandler( handler, arg );

		m_isSetup = true;
	}

	private void SetList()
	{
		// Stops every coroutine on this view. That includes icon loads for entries about to be
		// cleared and any banner load still running.
		StopAllCoroutines();
		
		//--------------------------------------------

		if (m_helper != null)
		{
			// The old helper is disposed before the list is cleared, so none of its handlers run
			// against the new list.
			m_helper.Dispose();
			m_helper = null;
		}

		if ( m_list != null )
		{
			m_list.ClearList(true);
		}

		JewelShopProductData[] product_list = JewelWork.GetProductList();

		// With no products, only a message is shown, chosen by whether jewels are discontinued; no
		// helper is created, so Update has nothing to tick.
		if ( product_list == null || product_list.Count() <= 0 )
		{
			// 商品が（取り得）ない場合
			TextRes.TEXT_ID id = GameWork.JewelDiscontinued() ? TextRes.TEXT_ID.SYSTEM_JEWEL_PRODUCT_E_NONE : TextRes.TEXT_ID.SYSTEM_JEWEL_PRODUCT_NONE;
			m_tabMenu.ShowButlerMessage( TextResource.GetText( (uint)id ) );
			return;
		}

		m_tabMenu.HideButlerMessage();

		//--------------------------------------------

		m_helper = new ScrollMenuHelper (m_list, m_prevListPos, 3, 8);
		// The helper starts from the scroll position saved by the last HideFunc; AllocItem and
		// ReleaseItem load and unload icons as entries are allocated and released.
		m_helper.SetAllocHandler (AllocItem);
		m_helper.SetReleaseHandler (ReleaseItem);

		//--------------------------------------------

		m_helper.SetDelayCreateItem(CreateItem);


		// Entries are queued in display order: the products, a spacer, the transaction-law button,
		// a spacer, the use-policy button and a final spacer. CreateItem turns each queued object
		// into a list entry.
		foreach (var product in product_list)
		{
			m_helper.DelayAddItem (product);
		}

		m_helper.DelayAddItem (CreateBlank ());

		//--------------------------------------------

		m_helper.DelayAddItem (CreateBtn (m_prefabBtnTransactionLaw, OnTappedTransactionLaw));
		
		m_helper.DelayAddItem (CreateBlank ());

		m_helper.DelayAddItem (CreateBtn (m_prefabBtnUsePolicy, OnTappedUsePolicy));
		
		m_helper.DelayAddItem (CreateBlank ());

		//--------------------------------------------
	}

	/// <summary>
	/// Products are built into full entries here. Buttons and spacers are already IUIListObject, so
	/// they pass through as they are, and any other object yields null.
	/// </summary>
	private IUIListObject CreateItem( object param )
	{
		var product = param as JewelShopProductData;

		//--------------------------------------------

		if (product != null) {
			var item = CreateJewelItem (product);

			if (item == null) {
				return null;
			}

			return item.GetComponent (typeof(IUIListObject)) as IUIListObject;
		}

		//--------------------------------------------
	
		var list_item = param as IUIListObject;

		return list_item;
	}

	/// <summary>
	/// The button starts inactive and slightly in front at z -0.01; its callback runs only on the
	/// event that equals whenToInvoke.
	/// </summary>
	private IUIListObject CreateBtn (Object prefab_btn, System.Action input_callback)
	{
		var item_  = Instantiate (prefab_btn,
		                          new Vector3 (0, 0, -0.01f),
		                          Quaternion.identity) as GameObject;

		var btn = item_.GetComponent<UIListButton> ();
		btn.SetInputDelegate ((ref POINTER_INFO ptr) => {
			if (ptr.evt == btn.whenToInvoke) {
				input_callback ();
			}
		});

		item_.SetActive(false);

		return btn;
	}

	/// <summary>
	/// A spacer row of zero width and BTN_SPACING_HEIGHT height, created inactive like the buttons.
	/// </summary>
	private IUIListObject CreateBlank ()
	{
		var item  = UIListItem.Create ("blank", new Vector3 (0, 0, -0.01f));
		item.SetSize (0, BTN_SPACING_HEIGHT);
		
		item.gameObject.SetActive(false);

		return item;
	}

	private GameObject CreateJewelItem( JewelShopProductData product )
	{
		var item_ = Instantiate( m_prefabItem, new Vector3( 0.0f, 0.0f, -0.01f ), Quaternion.identity ) as GameObject;

		//--------------------------------------------

		SimpleSprite img_ = item_.transform.Find( "Image" ).GetComponent<SimpleSprite>();
		var bg_ = item_.GetComponentInChildren<UIListItemContainer>();
		// The [loader, attacher] order is what AllocItem and ReleaseItem read by index 0 and 1.
		bg_.Data = new object[]{ new TextureLoader( ResourceMgr, GetIconTextureID( product ) ), new TextureAttacher( img_ ) };
		//--------------------------------------------

		UIButton btn_ = item_.transform.FindChild( "Base" ).GetComponent<UIButton>();
		btn_.SetInputDelegate( ( ref POINTER_INFO ptr ) =>
		{
			if ( ptr.evt == btn_.whenToInvoke )
			{
				OnSelected( (int)product.id );
			}
		} );

		//--------------------------------------------

		SpriteTextAdjuster name_ = item_.transform.FindChild( "Name" ).GetComponent<SpriteTextAdjuster>();
		if ( product.name == null )
		{
			name_.Text = string.Empty;
		}
		else
		{
			name_.Text = product.name;
		}

		//--------------------------------------------
		// 商品説明の下に値段を表示する

		SpriteText txt_ = item_.transform.FindChild( "Text" ).GetComponent<SpriteText>();
		// When exp is null the text is left as the prefab has it, so the price is not shown
		// either.
		if ( product.exp == null )
		{
			// 商品説明がない場合は、テキストも表示しない
		}
		else
		{
			txt_.Text = product.exp;

			var price = string.Format(TextResource.GetText( 14 ), product.price);
			// The price line follows the description, after the default color tag and a line
			// break.
			txt_.Text =  txt_.Text + UIParams.DEFAULT_COLOR_TAG + "\n" + price;
		}

		//--------------------------------------------
		// 高額商品検証用マスク表示
		// ジュエル購入制限を取得 :  UserData.GetPurchaseLimit();
		// 商品の値段 :  product.price
		// 商品の値段が購入制限を超えている場合は、マスク表示を行う

		uint purchase_limit = UserData.GetPurchaseLimit();

		// When the limit equals this value, no product gets the mask.
		bool isNoLimit = (purchase_limit == 268435455u);

		// The mask applies only when the price strictly exceeds the limit: with a limit of 5000, a
		// price of 9800 is masked but a price of 5000 is not.
		if ( ! isNoLimit && product.price > purchase_limit )
		{
			var item_mask = Instantiate( m_prefabMask ) as GameObject;
			GameObjectUtil.Attatch( item_mask, item_, true );
		}
		return item_;
	}

	private void AllocItem( IUIListObject item )
	{
		StartCoroutine( LoadAndAttachImage( item ) );
	}

	/// <summary>
	/// Entries whose Data is not an object[] are ignored; otherwise the icon is detached before its
	/// texture is unloaded.
	/// </summary>
	private void ReleaseItem( IUIListObject item )
	{
		var data = item.Data as object[];

		if (data == null) {
			return;
		}

		var loader = data [0] as TextureLoader;
		var attacher = data [1] as TextureAttacher;

		attacher.Detach ();
		loader.Unload ();
	}

	/// <summary>
	/// Starts the icon load and waits one frame at a time until it is done, then attaches the icon
	/// at the default icon size; entries without object[] Data are skipped.
	/// </summary>
	private IEnumerator LoadAndAttachImage( IUIListObject item )
	{
		var dat = item.Data as object[];

		if (dat == null) {
			yield break;
		}

		var loader   = dat [0] as TextureLoader;
		var attacher = dat [1] as TextureAttacher;

		loader.Load();

		while ( loader.IsDone == false )
		{
			yield return 0;
		}

		attacher.Attach(loader.Tex, UIParams.DefaultIconSize);
	}

	/// <summary>
	/// A null product gives 0, and a tex_id of 0 falls back to the default jewel icon.
	/// </summary>
	private int GetIconTextureID( JewelShopProductData product )
	{
		if(product == null)
		{
			return 0;
		}

		var icon_tex_id = (int)product.tex_id;

		//テクスチャIDが0の場合は、既定のジュエルアイコンを使用する
		if( icon_tex_id == 0 )
		{
			return UIParams.JEWEL_ICON_TEXID;
		}
		return icon_tex_id;
	}

	// =========================================================================================================================

	
}
