/*
 * Builds the gacha selection menu for the recipe or idol tab and releases what it loaded when the
 * menu closes or the tab changes. Show loads the saved bookmark, which holds the scroll position
 * and tab, and Init then starts the ShowFunc coroutine. ShowFunc loads a randomly chosen tab
 * banner and adds one banner item per gacha of that tab to the scroll list, then appends the
 * history, assortment, transaction-law and pictorial buttons, or shows a text box if the tab has
 * no gacha. Every material it creates and every resource handle it loads is recorded, so Hide and
 * TapTab can destroy and unload them. Show must run before anything else, because Init,
 * SelectedTab and TapTab all read the bookmark.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * メニュー：ガチャ選択
 **/
public class MenuGachaSelectView : ViewBase
{
	//=========================================================================
	// 定数
	//=========================================================================

	/** タブの種類です */
	private enum TAB
	{
		/// <summary>
		/// SelectedTab casts these values to int and compares them with each gacha's tab_id, so
		/// they must match the tab ids used in the gacha data.
		/// </summary>
		RECIPE = 1,
		IDOL = 2,
	}

	/** テキスト枠の横幅です */
	private const float TEXT_BOX_WIDTH = 400f;
	/** テキスト枠の高さです */
	private const float TEXT_BOX_HEIGHT = 148f;
	/** テキスト枠のマージンです */
	private const float TEXT_BOX_MARGIN = 5f;
	/** テキスト枠の文字サイズです */
	private const float TEXT_BOX_CHAR_SIZE = 27f;
	/** リストの横幅です */
	private const float LIST_WIDTH = 604f;
	/** リストの高さです */
	private const float LIST_HEIGHT = 525f;
	/** リストの項目間のスペースです */
	private const float LIST_SPACE = -30f;
	/** リストの項目の間隔です */
	private const float LIST_ITEM_SPACE = 16f;

	//=========================================================================
	// 変数(Inspector)
	//=========================================================================

	/** バナーのプレハブです */
	[SerializeField]
	private Object m_prefabBannerItem = null;

	/** 無料チケット配布のバナーのプレハブです */
	[SerializeField]
	private Object m_prefabFreeBannerItem = null;

	/** 雪の結晶アイコンのプレハブです */
	[SerializeField]
	private Object m_prefabCoinIcon = null;

	/** 数値のプレハブです */
	[SerializeField]
	private Object m_prefabNumber = null;

	/** ガチャ履歴ボタンのプレハブです */
	[SerializeField]
	private Object m_prefabBtnHistory = null;

	/** ガチャ履歴と出現アイドルボタンのプレハブです */
	[SerializeField]
	private Object m_prefabBtnHistoryAndAssortment = null;

	/** ガチャ特定商取引法ボタンのプレハブです */
	[SerializeField]
	private Object m_prefabBtnTransactionLaw = null;

	/** プレゼントBOX表示用のチケットアイコンのプレハブです */
	[SerializeField]
	private Object m_prefabTicketIcon = null;

	/** アイドル図鑑ボタンのプレハブです */
	[SerializeField]
	private Object m_prefabBtnPictorial = null;

	//=========================================================================
	// 変数
	//=========================================================================

	/** スクロールリストコンポーネントです */
	private UIScrollList m_scrollList;

	/** バナーのオブジェクトです */
	private GameObject m_bannerObj;

	/** テキスト枠のモジュールです */
	private ModuleBase m_modText;

	/** 新規作成したマテリアルのオブジェクトのリストです */
	private List<GameObject> m_newMtrlObjs;

	/** ロードしたテクスチャのリソースハンドルのリストです */
	private List<int> m_loadedHandles;

	//=========================================================================
	// メンバ
	//=========================================================================

	/** 最後に選択したIDです */
	public int LastSelectedID { get; private set; }

	/** スクロール位置及び表示タブです */
	private Bookmark m_bookmark;

	//=========================================================================
	// 実装
	//=========================================================================

	/**
	 * 初期化
	 */
	private void Init()
	{
		// スクロールリスト初期化
		ModScrollList.Param param = new ModScrollList.Param();
		param.width = LIST_WIDTH;
		param.height = LIST_HEIGHT;
		// The negative space comes from LIST_SPACE (-30), and the gap between items is set on the
		// list itself below.
		param.space = LIST_SPACE;

		GameObject anchor = transform.FindChild( "Root/AnchorScrollList" ).gameObject;
		// ShowFunc adds items to this scroll list, and when a tab has no gacha it places the text
		// box under the same anchor.
		ModScrollList mod = ModuleFactory.Create( Module.TYPE.SCROLL_LIST, param, anchor ) as ModScrollList;

		m_scrollList = mod.ScrollList;
		m_scrollList.itemSpacing = LIST_ITEM_SPACE;

		// 各メンバの初期化
		m_bannerObj = null;
		// Clearing these lets TapTab's null checks destroy only objects that ShowFunc created for
		// the current tab.
		m_modText = null;

		// タブ選択処理
		string prefabName = "MenuTabRecipe";
		// The default prefab name covers any tab value outside the two cases, so the recipe tab is
		// shown.
		switch( m_bookmark.selectedTab ) {
		case TAB.RECIPE:	// レシピ
			prefabName = "MenuTabRecipe";
			break;
		case TAB.IDOL:		// アイドル
			prefabName = "MenuTabIdol";
			break;
		}

		UIPanelTab tab = transform.FindChild( "Root/MenuTabs/" + prefabName ).GetComponent<UIPanelTab>();
		// Only the tab matching the bookmark is marked to show its panel at start.
		tab.panelShowingAtStart = true;

		// 表示
		StartCoroutine( ShowFunc() );
	}

	/**
	 * ビューの表示
	 * @param reset_pos タブを1つ目にするか
	 */
	public void Show( bool reset_pos )
	{
		// ブックマークの取得
		m_bookmark = GameWork.Bookmark( Menu.TYPE.GACHA_SELECT ) as Bookmark;
		// With no saved bookmark a new one starts at pos 0 on the recipe tab.
		if( m_bookmark == null ) {
			m_bookmark = new Bookmark();
			m_bookmark.selectedTab = TAB.RECIPE;
		}

		// スクロール位置リセットの指示がが出た場合
		if( reset_pos ) {
            m_bookmark.pos = 0f;
			// Resetting the position also forces the recipe tab, since reset_pos means returning
			// to the first tab.
			m_bookmark.selectedTab = TAB.RECIPE;
		}

		// 初期化
		Init();
	}

	/**
	 * 表示処理
	 */
	private IEnumerator ShowFunc()
	{
		// テクスチャ＆マテリアルのリストを用意
		m_newMtrlObjs = new List<GameObject>();
		// Both lists are rebuilt on every ShowFunc, including after a tab switch, so TapTab
		// releases the materials and handles recorded before the switch first.
		m_loadedHandles = new List<int>();

		// バナーの作成
		yield return StartCoroutine( CreateBannaer() );

		// 選択されているタブにガチャがあるかどうか
		var has_gacha = false;

		// 全ガチャを取得
		int[] gacha_ids = GachaWork.GachaIDs;
		
		// 取得成功した場合
		if( gacha_ids != null ) {
			// Each CreateItem is awaited before the next one starts, so list items appear in the
			// order of GachaWork.GachaIDs.
			foreach( var gacha_id in gacha_ids ) {
				var gacha_info = GachaWork.GetGachaInfo( gacha_id );
				// Gachas belonging to the other tab are skipped, and has_gacha stays false if none
				// match.
				if( gacha_info.tab_id != SelectedTab ) {
					continue;
				}
				// 選択されているタブにガチャがある
				has_gacha = true;

				// ガチャアイテムの作成
				yield return StartCoroutine( CreateItem( gacha_id ) );
			}
		}

		// When the tab has no gacha, the list gets no buttons and the scroll position is not
		// restored.
		if( has_gacha == false ) {
			// 選択されているタブにガチャがない場合はテキストのみ表示

			// ModTextBox 初期化
			var param = new ModTextBox.Param();
			param.width  = TEXT_BOX_WIDTH;
			param.height = TEXT_BOX_HEIGHT;
			param.margin = TEXT_BOX_MARGIN;
			param.text   = GachaWork.EmptyText;
			param.align  = ModTextBox.ALIGN.CENTER;
			param.char_size = TEXT_BOX_CHAR_SIZE;

			var anchor = transform.FindChild( "Root/AnchorScrollList" ).gameObject;
			m_modText = ModuleFactory.Create( Module.TYPE.DLG_TEXT_BOX, param, anchor );
		} else {
			// This decides whether the tab gets the combined history and assortment item or the
			// history-only button.
			if( GachaWork.IsVisibleTabAssortment( SelectedTab ) )
			{
				// ガチャ履歴ボタンとガチャ出現アイドルボタンの表示
				var btnHistoryAndAssortment = (GameObject)Instantiate( m_prefabBtnHistoryAndAssortment, new Vector3( 0, 0, -0.01f ), Quaternion.identity );
				var btnHistoryUIButton = btnHistoryAndAssortment.transform.FindChild( "BtnHistory" ).GetComponent<UIButton>();
				var btnAssortmentUIButton = btnHistoryAndAssortment.transform.FindChild( "BtnAssortment" ).GetComponent<UIButton>();
				// Each delegate reacts only to the pointer event the button is set to invoke on,
				// so other touch phases are ignored.
				btnHistoryUIButton.SetInputDelegate( (ref POINTER_INFO ptr) => { if( ptr.evt == btnHistoryUIButton.whenToInvoke ) OnTappedHistory(); } );
				btnAssortmentUIButton.SetInputDelegate( (ref POINTER_INFO ptr) => { if( ptr.evt == btnAssortmentUIButton.whenToInvoke ) OnTappedAssortment(); } );

				m_scrollList.AddItem( btnHistoryAndAssortment );
			}
			else
			{
				// ガチャ履歴ボタンの表示
				var btnObj = (GameObject)Instantiate( m_prefabBtnHistory, new Vector3( 0, 0, -0.01f ), Quaternion.identity );
				var btnUIListButton = btnObj.GetComponent<UIListButton>();
				btnUIListButton.SetInputDelegate( (ref POINTER_INFO ptr) => { if( ptr.evt == btnUIListButton.whenToInvoke ) OnTappedHistory(); } );

				m_scrollList.AddItem( btnObj );
			}

			// ガチャ特定商取引法ボタンの表示
			var btnTransactionLawObj = (GameObject)Instantiate( m_prefabBtnTransactionLaw, new Vector3( 0, 0, -0.01f ), Quaternion.identity );
			// Whenever the tab has gachas, the transaction-law button always follows the history
			// item.
			var btnTransactionLawUIListButton = btnTransactionLawObj.GetComponent<UIListButton>();
			btnTransactionLawUIListButton.SetInputDelegate( (ref POINTER_INFO ptr) => { if( ptr.evt == btnTransactionLawUIListButton.whenToInvoke ) OnTappedTransactionLaw(); } );

			m_scrollList.AddItem( btnTransactionLawObj );

			// アイドルタブの場合のみ、アイドル図鑑用の最終リストボタンを表示
			if( SelectedTab == (int)TAB.IDOL ) {
				// The pictorial button is added only on the idol tab and goes after all other
				// items.
				var btnPictorialObj = (GameObject)Instantiate( m_prefabBtnPictorial, new Vector3( 0, 0, -0.01f ), Quaternion.identity );
				var btnPictorialUIListButton = btnPictorialObj.GetComponent<UIListButton>();
				btnPictorialUIListButton.SetInputDelegate( (ref POINTER_INFO ptr) => { if( ptr.evt == btnPictorialUIListButton.whenToInvoke ) OnTappedPictorialIdol(); } );

				m_scrollList.AddItem( btnPictorialObj );
			}
			// スクロール位置設定
			m_scrollList.ScrollListTo( m_bookmark.pos );
		}
	}

	/**
	 * バナーを生成します。
	 * @return なし
	 */
	private IEnumerator CreateBannaer()
	{
		// バナーをシャッフルして1つテキストを使います。
		var tab_infos = GachaWork.GetTabInfo( SelectedTab );
		// With no tab info, no banner is created and m_bannerObj stays null.
		if( tab_infos == null || tab_infos.Length <= 0 ) {
			DebugUtil.LogError( "MenuGachaSelectView.CreateItem: gacha tab info not found." );
			yield break;
		}

		// Shuffling and then taking element 0 picks one of the tab's layouts at random on each
		// display.
		RandomUtil.Shuffle( tab_infos );
		var layout = tab_infos[ 0 ];

		// prntを作る
		var prnt = transform.FindChild( "Root/AnchorBanner" ).gameObject;
		Texture2D texture = null;
		yield return StartCoroutine( LoadTexture( layout.banner, (tex) => { texture = tex; } ) );
		// If the banner texture fails to load, the banner is skipped but the gacha items are still
		// built.
		if( texture == null ) {
			yield break;
		}

		int w = 0;
		int h = 0; 
		if( texture != null ) {
			w = texture.width;
			h = texture.height;
		}

		// テクスチャを貼ったゲームオブジェクトを作る
		var tex_obj = new GameObject( "sprite" );
		tex_obj.transform.localPosition = new Vector3( 0, 0, -0.01f );
		tex_obj.transform.localRotation = Quaternion.identity;
		var sprite = tex_obj.AddComponent<SimpleSprite>();
		AttachTexture( sprite, texture );
		sprite.SetSize( w, h );
		tex_obj.Attatch( prnt );

		// 使用済みバナーオブジェクトを保持しておく
		m_bannerObj = tex_obj;

		// 埋め込み要素のアンカーを作る
		var anchor = new GameObject( "sprite" );
		// The anchor is the banner's top-left corner; for a 600x200 texture it sits at (-300,
		// 100).
		anchor.transform.localPosition = new Vector3( -0.5f * w, 0.5f * h );
		anchor.Attatch( tex_obj );
		// A null queue makes CreateLayout skip TEXTURE entries in the banner layout.
		CreateLayout( layout, anchor, null );
	}


	/**
	 * アイテムを生成します。
	 * このメソッドは終了時に一斉にアンロードされるリソースを使うので、
	 * 各アイテムごとに必要なUnloadResourcesを呼びません。
	 * @param gacha_id ガチャID
	 * @return なし
	 */
	private IEnumerator CreateItem( int gacha_id )
	{
		var gacha_info = GachaWork.GetGachaInfo( gacha_id );
		var layout = gacha_info.layout;
		if( layout == null ) {
			DebugUtil.LogError( "MenuGachaSelectView.CreateItem: gacha layout not found -> " + gacha_id );
			yield break;
		}

		// ベースプレハブから生成
		Texture2D texture = null;
		// texture stays null if the load fails, and AttachTexture and the size check below handle
		// that case.
		yield return StartCoroutine( LoadTexture( layout.banner, (tex) => { texture = tex; } ) );

		// 他のテクスチャも読み込む
		var obj_texs = new Queue<Texture2D>();
		if( layout != null && layout.objs != null ) {
			foreach( var lo in layout.objs ) {
				if( lo.type == Gacha.Layout.Obj.TYPE.TEXTURE ) {
					// Textures are enqueued in the same order that CreateLayout dequeues TEXTURE
					// entries, so each entry gets the texture loaded for it.
					yield return StartCoroutine( LoadTexture( lo.val, (tex) => { obj_texs.Enqueue( tex ); } ) );
				}
			}
		}

		var prefab = (GameObject)Instantiate( m_prefabBannerItem, new Vector3( 0, 0, -0.01f ), Quaternion.identity );
		var sprite = prefab.transform.FindChild( "Banner" ).GetComponent<SimpleSprite>();
		var uiButton = prefab.transform.GetComponentInChildren<UIButton>();
		// Without a texture the button keeps its prefab size, and the anchor below is computed
		// from that size.
		if( texture != null ) {
			uiButton.SetSize( texture.width, texture.height );
		}

		uiButton.SetInputDelegate( (ref POINTER_INFO ptr) => { if( ptr.evt == uiButton.whenToInvoke ) OnSelectedItem( gacha_id ); } );
		AttachTexture( sprite, texture );

		var anchor = prefab.transform.FindChild( "Anchor" ).gameObject;

		// 左上を基準に置く
		anchor.transform.localPosition = new Vector3( -0.5f * uiButton.width, 0.5f * uiButton.height );

		// The anchor was moved to the button's top-left corner by the line above, so layout
		// coordinates are measured from that corner.
		CreateLayout( layout, anchor, obj_texs );

		// アイテムを追加
		m_scrollList.AddItem( prefab );
	}

	/**
	 * ガチャバナーに埋め込まれる要素を作ります。
	 * @param layout ガチャバナーに設定されたレイアウトです。
	 * @param anchor ガチャバナーの pivot 位置のオブジェクトです。
	 * @param obj_texs 事前に読み込んだテクスチャが入っているキューです。 null 可
	 * @return なし
	 */
	private void CreateLayout( Gacha.Layout layout, GameObject anchor, Queue<Texture2D> obj_texs )
	{
		if( layout != null && layout.objs != null ) {
			foreach( var lo in layout.objs ) {
				int x = lo.x;					// ローカル座標 x
				// Layout y counts downward, so lo.x=20 and lo.y=30 place the element at (20, -30),
				// which is 20 right of and 30 below the anchor.
				int y = -lo.y;					// ローカル座標 y
				switch( lo.type ) {
				case Gacha.Layout.Obj.TYPE.NUMBER:	// UINumber表示
					var prefab = (GameObject)Instantiate(
						m_prefabNumber,
						new Vector3( x, y, -0.01f ),
						Quaternion.identity );

					var number = prefab.GetComponent<UINumber>();
					number.m_anchor = lo.anchor;
					// The digit height comes from lo.size rather than from the texture size.
					number.m_useTextureSize = false;
					number.SetValue( lo.val );
					number.SetColor( new Color32( lo.col_r, lo.col_g, lo.col_b, 255 ) );
					number.CharHeight = lo.size;

					prefab.Attatch( anchor );
					break;
				case Gacha.Layout.Obj.TYPE.JEWEL:		// 石の表示
					//--- ゲーム内通貨のアイコンを入れる ---
					var jewel_obj = (GameObject)Instantiate(
						m_prefabCoinIcon,
						new Vector3( x, y, -0.01f ),
						Quaternion.identity );

					var jewel_icon = jewel_obj.GetComponent<CoinIcon>();
					// JEWEL, YP, YP_TXT and KO all use the same coin icon prefab and differ only
					// in the kind set on it.
					jewel_icon.SetKind( CoinIcon.KIND.JEWEL );
					jewel_icon.SetSize( lo.w, lo.h );
					jewel_obj.Attatch( anchor );
					break;

				case Gacha.Layout.Obj.TYPE.TEXTURE:
					//--- 任意テクスチャを入れる ---
					// 事前に読み込んだテクスチャがなければ置かない
					if( obj_texs == null || obj_texs.Count == 0 ) {
						break;
					}
					// すでにロード済みのテクスチャを使う
					Texture2D otex = obj_texs.Dequeue();

					var w = otex.width;
					var h = otex.height;
					// A nonzero layout size overrides the texture size per axis, so a 128x64
					// texture with lo.w=100 and lo.h=0 is shown at 100x64.
					if( 0 != lo.w ) w = lo.w;
					if( 0 != lo.h ) h = lo.h;

					var tex_obj = new GameObject( "sprite" );
					tex_obj.transform.localPosition = new Vector3( x, y, -0.01f );
					tex_obj.transform.localRotation = Quaternion.identity;
					var spr = tex_obj.AddComponent<SimpleSprite>();
					AttachTexture( spr, otex );
					spr.SetSize( w, h );
					tex_obj.Attatch( anchor );

					break;
				case Gacha.Layout.Obj.TYPE.YP:		// イエローの表示
					//--- ガチャ専用ポイントのアイコンを入れる ---
					var yp_obj = (GameObject)Instantiate(
						m_prefabCoinIcon,
						new Vector3( x, y, -0.01f ),
						Quaternion.identity );

					var yp_icon = yp_obj.GetComponent<CoinIcon>();
					yp_icon.SetKind( CoinIcon.KIND.YELL_POINT );
					yp_icon.SetSize( lo.w, lo.h );
					yp_obj.Attatch( anchor );
					break;

				case Gacha.Layout.Obj.TYPE.YP_TXT:
					//--- ガチャ専用ポイントのテキストを入れる ---
					var yp_txt = (GameObject)Instantiate(
						m_prefabCoinIcon,
						new Vector3( x, y, -0.01f ),
						Quaternion.identity );

					var yp_txt_icon = yp_txt.GetComponent<CoinIcon>();
					yp_txt_icon.SetKind( CoinIcon.KIND.YELL_POINT_TEXT );
					yp_txt_icon.SetSize( lo.w, lo.h );
					yp_txt.Attatch( anchor );
					break;

				case Gacha.Layout.Obj.TYPE.KO:		// KO表示
					//--- KOのアイコンを入れる ---
					var ko_obj = (GameObject)Instantiate(
						m_prefabCoinIcon,
						new Vector3( x, y, -0.01f ),
						Quaternion.identity );

					var ko_icon = ko_obj.GetComponent<CoinIcon>();
					ko_icon.SetKind( CoinIcon.KIND.KO );
					ko_icon.SetSize( lo.w, lo.h );
					ko_obj.Attatch( anchor );
					break;
				}
			}
		}
	}

	/**
	 * シンプルスプライト（SimpleSprite）に、テクスチャ用のマテリアルを取り付けます
	 * @param sprite シンプルスプライトのインスタンスです。
	 * @param texture テクスチャのインスタンスです。
	 */
	private void AttachTexture( SimpleSprite sprite, Texture2D texture )
	{
		// テクスチャ用の新規マテリアルを生成します。
		if( sprite.renderer.sharedMaterial == null ) {
			// Only materials created here are recorded, so DetachTextures destroys these and never
			// a material the prefab already had.
			sprite.renderer.sharedMaterial = new Material( Shader.Find( "Unlit/Transparent" ) );
            m_newMtrlObjs.Add( sprite.gameObject );
		}

		sprite.renderer.sharedMaterial.mainTexture = texture;

        // A null texture passes zeros instead of reading width and height from it.
        if( texture != null ) {
			sprite.Setup(
				texture.width, texture.height,
				new Vector2( 0, texture.height - 1 ), new Vector2( texture.width, texture.height ) );
		} else {
			sprite.Setup( 0,0, Vector2.zero, Vector2.zero );
		}
	}

	/**
	 * 使用したテクスチャ用マテリアルの解放をします。
	 */
	private void DetachTextures()
	{
		// マテリアルの解放
        if( m_newMtrlObjs == null ) {
			return;
		}
        // Each recorded object's material is destroyed and cleared; the list itself is replaced on
        // the next ShowFunc.
        foreach( var obj in m_newMtrlObjs ) {
			// マテリアルの解放
			if( obj.renderer.sharedMaterial != null ) {
				Object.Destroy( obj.renderer.sharedMaterial );
				obj.renderer.sharedMaterial = null;
			}
        }
	}

	/**
	 * テクスチャを読み込みます。
	 */
	private IEnumerator LoadTexture( int tex_id, System.Action<Texture2D> complete )
	{
		var crc = GameWork.GetTextureNameCrc( tex_id );
		var handle = ResourceMgr.Load( crc, true );
		// The coroutine polls once per frame until the resource manager reports the load finished.
		while (!ResourceMgr.IsDone(handle)) {
			yield return 0;
		}
		// On error the callback is never called, so the caller's texture stays null and no handle
		// is recorded.
		if( ResourceMgr.IsError( handle ) ) {
			yield break;
		}

		var texture = (Texture2D)ResourceMgr.GetObject( crc );
		// Only successful handles are kept, so UnloadTextures releases exactly those.
		m_loadedHandles.Add( handle );

		if( complete != null ) {
			complete( texture );
		}
	}

	/**
	 * 読み込んだテクスチャをアンロードします。
	 */
	private void UnloadTextures()
	{
		if( m_loadedHandles == null ) {
			return;
		}

		// Every handle loaded since the last ShowFunc is released.
		foreach( var handle in m_loadedHandles ) {
			ResourceMgr.Unload( handle );	// Unityがアンロードお任せ
		}
	}

	/**
	 * ビューの破棄
	 */
	public void Hide()
	{
		if( m_bookmark != null && m_scrollList != null ) {
			// The scroll position is clamped to 0..1 before it is saved, and Show reads it back
			// through GameWork.Bookmark.
			m_bookmark.pos = Mathf.Clamp01( m_scrollList.ScrollPosition );
			GameWork.SetBookmark( Menu.TYPE.GACHA_SELECT, m_bookmark );
		}

        // Materials are destroyed before the texture handles are released.
        DetachTextures();
		UnloadTextures();			// アイテムのプレハブに置いたテクスチャのアンロード予約

		gameObject.SetActive( false );

		NotifyUIEvent( UI_EVENT.CLOSE );
	}

	/**
	 * ガチャ項目が押された際の処理
	 * @param id ガチャID
	 */
	private void OnSelectedItem( int id )
	{
		// While a web view is open, taps on items are ignored, and the same guard appears in every
		// tap handler below.
		if( !IsOpenedWebView ) {
			Sound.PlaySe( "SE_SYS_TOUCH" );
			// The ID is stored before the event is sent, so a listener can read LastSelectedID
			// when it handles TAP_GACHA_MODE.
			LastSelectedID = id;
			NotifyUIEvent( UI_EVENT.TAP_GACHA_MODE );
		}
	}

	/** 戻るボタンが押された場合の処理 */
	private void OnTappedClose()
	{
		if( !IsOpenedWebView ) {
			Sound.PlaySe( "SE_SYS_TOUCH" );
			NotifyUIEvent( UI_EVENT.TAP_CLOSE );
		}
	}

	/** ガチャ履歴ボタンが押された場合の処理 */
	private void OnTappedHistory()
	{
		if( !IsOpenedWebView ) {
			Sound.PlaySe( "SE_SYS_TOUCH" );
			NotifyUIEvent( UI_EVENT.TAP_GACHA_HISTORY );
		}
	}

	/** ガチャ出現アイドルボタンが押された場合の処理 */
	private void OnTappedAssortment()
	{
		if( !IsOpenedWebView ) {
			Sound.PlaySe( "SE_SYS_TOUCH" );
			NotifyUIEvent( UI_EVENT.TAP_GACHA_ASSORTMENT );
		}
	}

	/** ガチャ特定商取引法ボタンが押された場合の処理 */
	private void OnTappedTransactionLaw()
	{
		if( !IsOpenedWebView ) {
			Sound.PlaySe( "SE_SYS_TOUCH" );
			NotifyUIEvent( UI_EVENT.TAP_GACHA_SPECIFIED_COMMERCIAL_TRANSACTION_LAW );
		}
	}

	/** アイドル図鑑ボタンが押された場合の処理 */
	private void OnTappedPictorialIdol()
	{
		if( !IsOpenedWebView ) {
			Sound.PlaySe( "SE_SYS_TOUCH" );
			NotifyUIEvent( UI_EVENT.TAP_GACHA_PICTORIAL_IDOL );
		}
	}

	/** レシピタブタブが押された場合の処理 */
	private void OnTappedTabRecipe()
	{
		TapTab( TAB.RECIPE );
	}

	/** アイドルタブが押された場合の処理 */
	private void OnTappedTabIdol()
	{
		TapTab( TAB.IDOL );
	}

	/** タブを押されたら呼ばれます */
	private void TapTab( TAB tab )
	{
		// すでに選択されている
		if( m_bookmark.selectedTab == tab ) {
			// Tapping the active tab does nothing: there is no sound, no rebuild, and the scroll
			// position is kept.
			return;
		}

		Sound.PlaySe( "SE_SYS_TAB" );
		// The new tab starts at the top of its list.
		m_bookmark.pos = 0;
		m_bookmark.selectedTab = tab;

		// 非同期処理を中止する
		StopAllCoroutines();
		// Coroutines are stopped first, so a ShowFunc still loading cannot add items or handles
		// after the cleanup below.
		DetachTextures();
		UnloadTextures();
		// Clearing the list removes the old tab's gacha items and buttons before ShowFunc refills
		// it.
		m_scrollList.ClearList( true );		// スクロールリストの中身を消す

		// バナーを破棄する
		if( m_bannerObj != null ) {
			// The banner and text box sit outside the scroll list, so they must be destroyed
			// separately.
			Destroy( m_bannerObj.gameObject );		
			m_bannerObj = null;
		}

		// テキスト枠を破棄する
		if( m_modText != null ) {
			Destroy( m_modText.gameObject );		
			m_modText = null;
		}

		StartCoroutine( ShowFunc() );
	}

	/** 選択中のタブです */
	public int SelectedTab
	{
		// This reads the bookmark, so it is valid only after Show has run.
		get { return (int)m_bookmark.selectedTab; }
	}

	////////////////////////// Webビューを開いている状態でタブを押されないようにする //////////////////////////
	/** Webビューを開いているか */
	public bool IsOpenedWebView { get; set; }

	/**
	 * スクロール位置及び表示タブの保存用データ
	 */
	private class Bookmark
	{
		/** スクロール位置です */
		public float pos;
		/** 選択中のタブです */
		public TAB selectedTab;
	}

}	// MenuGachaSelectView
