/*
 * Runs the lower button bar of the restaurant screen. It picks which named sub-panel the main
 * panel manager brings in, and records that choice in the static m_state. Taps, hardware back
 * presses, and press/release/drag on the furniture drag panel become UI_EVENT values sent to every
 * registered handler. The furniture drag panel works as a cycle: ShowLayoutPutFurniturePanel
 * starts a coroutine that fills the price or stock text and loads the icon texture, and
 * HideLayoutPutFurniturePanel releases that texture once the dismiss transition reports back.
 * Awake creates the handler dictionary, and Start creates the notification marks that
 * UpdateNotificationMarks later shows or hides.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LowerPanel : MonoBehaviour {

    //--------------------------------
    // private memmbers
    //--------------------------------
    [SerializeField] private UIPanelManager m_mainPanel;
    [SerializeField] private UIPanelManager m_itemPanel;
    /// <summary>
    /// Holds the selected furniture's icon and price or stock text. SetFurnitureStockNum briefly
    /// forces its GameObject active and then restores the previous active state.
    /// </summary>
    [SerializeField] private UIPanel        m_dragPanel;

    /// <summary>
    /// Instantiated once for each notification mark in CreateNotificationMark.
    /// </summary>
    [SerializeField] private UnityEngine.Object m_prefabNotificationMark;
    /// <summary>
    /// These marks are created in Start. m_nmarkBtnChangeLayout is only created when the layout
    /// save/load flag is false, so it can stay null, and every use of it is guarded.
    /// </summary>
    private NotificationMark m_nmarkBtnMenu;
    private NotificationMark m_nmarkBtnLayout;
    private NotificationMark m_nmarkBtnChangeLayout;
    private NotificationMark m_nmarkBtnGacha;

    //--------------------------------
    // public memmbers
    //--------------------------------
    public static STATE     m_state = STATE.NONE;
    /// <summary>
    /// m_state is static, so its value is shared by every LowerPanel. In Update, only LYT_EDIT,
    /// LYT_EDIT_FLOOR and LYT_EDIT_FURNITURE lead to a back-button event; every other state is
    /// ignored there.
    /// </summary>
    public enum STATE {
        NONE,
        MAIN,
        LYT_EDIT,
        LYT_EDIT_FLOOR,
        LYT_EDIT_FURNITURE,
        VISIT_FRIEND,
        VISIT_NONFRIEND,
        VISIT_MEAL,
        VISIT_AFTER_MEAL,
        LYT_EDIT_LAYOUT_SAVE_LOAD,
    }

    /// <summary>
    /// The key is the handler delegate and the value is the argument passed back to it on each
    /// notification. Dictionary.Add throws an ArgumentException if the same handler is added twice.
    /// </summary>
    private Dictionary< UIHandler, object > m_dictHandlers;
    /// <summary>
    /// No code shown here reads or writes this field.
    /// </summary>
    private object          m_arg;

    //--------------------------------
    // properties
    //--------------------------------
    /// <summary>
    /// メインパネルが表示中かどうか
    /// </summary>
    public bool IsVisibleMainPanel { get { return( m_mainPanel.CurrentPanel.name == "MainButton" ); } }

    /// <summary>
    /// 表示中かどうか
    /// </summary>
    public bool IsVisible { get { return m_state != STATE.NONE; } }

    //--------------------------------
    // フィールド
    //--------------------------------
    protected UIController Controller
    {
        get {
            // Looked up lazily on first use. The scene must contain a GameObject at HUDCamera/Root
            // that carries a UIController; if that object is not found, the GetComponent call
            // throws.
            if( m_ctrl == null ) {
                GameObject root= GameObject.Find( "HUDCamera/Root" );
                m_ctrl  = root.GetComponent< UIController >();
            }
            return( m_ctrl );
        }
    }
    private UIController    m_ctrl;


    protected static ResourceManager ResourceMgr
    {
        get {
            // The field is static, so one lookup serves every instance. Unity's overloaded null
            // check also treats a destroyed ResourceManager as null, so the lookup runs again
            // after it is destroyed.
            if( m_resource == null ) {
                m_resource  = GameObject.Find("ResourceManager").GetComponent< ResourceManager >();
            }
            return( m_resource );
        }
    }
    private static ResourceManager  m_resource;

    // 音
    protected SoundPlayer Sound
    {
        get {
            if( m_sound == null ) {
                m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
            }
            return( m_sound );
        }
    }
    private SoundPlayer             m_sound;

    protected InputManager InputMgr
    {
        get
        {
            // Cached after the first lookup and read only by the back-button check in Update.
            if (m_InputManager == null)
            {
                m_InputManager = GameObject.Find("InputManager").GetComponent<InputManager>();
            }
            return (m_InputManager);
        }
    }
    private InputManager m_InputManager;

    private TextureLoader   m_iconLoader;
    private TextureAttacher m_iconAttacher;
    /// <summary>
    /// Set by ShowLayoutPutFurniturePanel and read by SetFurnitureStockNum to fetch that
    /// furniture's data and info.
    /// </summary>
    private int             m_selectedFurnitureID;
    /// <summary>
    /// Last stock value shown, so that SetVisibleLayoutPutFurniturePanel can redraw the text when
    /// the panel becomes visible again.
    /// </summary>
    private int             m_setFurnitureStockNum;

    // ボタン種類
    private enum BUTTON_TYPE {
        /// <summary>
        /// SetEnabled has paths for EXTEND_X/Z, SHRINK_X/Z, UNDO and REDO. SetVisibleButton has
        /// paths for ROTATE, STORE, STORE_MIDDLE, OVERALL, MULTI_ON/OFF, UNDO and REDO. A type
        /// without a path in the called method changes nothing.
        /// </summary>
        ROTATE,         //!< 回転
        STORE,          //!< しまう
        STORE_MIDDLE,   //!< しまう（メッセージを新しいほうではなく、古い方にする）
        OVERALL,        //!< 全体表示
        EXTEND_X,       //!< 横幅拡張
        EXTEND_Z,       //!< 奥行き拡張
        SHRINK_X,       //!< 横幅縮小
        SHRINK_Z,       //!< 奥行き縮小
        MULTI_ON,       //!< 複数設置ON
        MULTI_OFF,      //!< 複数設置OFF
        UNDO,           //!< 元に戻す
        REDO,           //!< やり直す
    }

    //--------------------------------
    // public methods
    //--------------------------------
    /// <summary>
    /// ハンドラー設定関数
    /// </summary>
    public void SetHandler( UIHandler handler, object arg )
    {
        // Replaces every registered handler with this one.
        m_dictHandlers.Clear();
        m_dictHandlers.Add( handler, arg );
    }
    public void AddHandler( UIHandler handler, object arg )
    {
        // Throws if the handler is already registered; use SetHandler to replace all handlers
        // instead.
        m_dictHandlers.Add( handler, arg );
    }
    public void RemoveHandler( UIHandler handler )
    {
        // Does nothing if the handler is not registered.
        m_dictHandlers.Remove( handler );
    }

    public void ShowMainButtonPanel()
    {
        // Clears the butler-tap flag each time the main buttons come back.
        RestaurantManager.Instance.m_isTapButler    = false;

        m_state = STATE.MAIN;
        // IsVisibleMainPanel compares CurrentPanel.name with the same "MainButton" string, so the
        // two names must stay identical.
        m_mainPanel.BringIn( "MainButton" );
        // Marks are refreshed when the main and layout-edit panels are shown, but not when the
        // floor or furniture panels are.
        UpdateNotificationMarks();
    }

    public void ShowLayoutEditPanel()
    {
        m_state = STATE.LYT_EDIT;
        m_mainPanel.BringIn( "LytEdit" );
        UpdateNotificationMarks();
    }

    public void ShowLayoutEditFloorPanel()
    {
        m_state = STATE.LYT_EDIT_FLOOR;
        m_mainPanel.BringIn( "LytEditFloor" );
    }

    /// <summary>
    /// 横幅拡張ボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bool enabled">有効パラメータ</param>
    public void SetEnabledExtendXButton( bool enabled )
    {
        SetEnabled( enabled, BUTTON_TYPE.EXTEND_X );
    }

    /// <summary>
    /// 奥行拡張ボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bool enabled">有効パラメータ</param>
    public void SetEnabledExtendZButton( bool enabled )
    {
        SetEnabled( enabled, BUTTON_TYPE.EXTEND_Z );
    }

    /// <summary>
    /// 横幅縮小ボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bool enabled">有効パラメータ</param>
    public void SetEnabledShrinkXButton( bool enabled )
    {
        SetEnabled( enabled, BUTTON_TYPE.SHRINK_X );
    }

    /// <summary>
    /// 奥行縮小ボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bool enabled">有効パラメータ</param>
    public void SetEnabledShrinkZButton( bool enabled )
    {
        SetEnabled( enabled, BUTTON_TYPE.SHRINK_Z );
    }

    /// <summary>
    /// Undoボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bool enabled">有効パラメータ</param>
    public void SetEnabledUndoButton( bool enabled )
    {
    }

    /// <summary>
    /// Redoボタンの有効無効を切り替える
    /// </summary>
    /// <param name="bool enabled">有効パラメータ</param>
    public void SetEnabledRedoButton( bool enabled )
    {
    }

    /// <summary>
    /// ボタンの有効無効を切り替える内部関数
    /// </summary>
    /// <param name="bool enabled">有効パラメータ</param>
    private void SetEnabled( bool enabled, BUTTON_TYPE btn_type )
    {
        // Uses controlIsEnabled, which keeps the button visible and only changes whether it can be
        // operated. SetVisibleButton works differently: it toggles the GameObject and the
        // component's enabled flag.
        Transform tmp = null;

        switch( btn_type )
        {
        case BUTTON_TYPE.EXTEND_X:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFloor/BtnExtendX" );
            break;
        case BUTTON_TYPE.EXTEND_Z:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFloor/BtnExtendZ" );
            break;
        case BUTTON_TYPE.SHRINK_X:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFloor/BtnShrinkX" );
            break;
        case BUTTON_TYPE.SHRINK_Z:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFloor/BtnShrinkZ" );
            break;
        case BUTTON_TYPE.UNDO:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnUndo" );
            break;
        case BUTTON_TYPE.REDO:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnRedo" );
            break;
        default:
            break;
        }

        // If no child exists at the path, the call does nothing.
        if( tmp != null ) {
            UIButton button = tmp.GetComponent< UIButton >();
            button.controlIsEnabled = enabled;
        }
    }

    public void ShowLayoutEditFurniturePanel()
    {
        m_state = STATE.LYT_EDIT_FURNITURE;
        m_mainPanel.BringIn( "LytEditFurnitureExt" );
    }

    /// <summary>
    /// 設置家具選択パネルを表示する
    /// </summary>
    public void ShowLayoutPutFurniturePanel( int furniture_id )
    {
        // The panel is brought in right away, but the icon and the price text are filled in later
        // by the coroutine.
        m_dragPanel.BringIn();
        m_selectedFurnitureID = furniture_id;

        StartCoroutine( LoadFurnitureIcon( furniture_id ) );
    }

    /// <summary>
    /// 設置家具選択パネルを閉じる
    /// </summary>
    public void HideLayoutPutFurniturePanel()
    {
		// The icon is released in the transition callback rather than here, so the texture stays
		// attached while the dismiss transition plays.
		m_dragPanel.Dismiss();
		m_dragPanel.AddTempTransitionDelegate(
			delegate( UIPanelBase panel, EZTransition transition ){
				UnloadFurnitureIcon();
				return;
		});
    }

    /// <summary>
    /// 設置家具選択パネルの表示状態を設定する
    /// </summary>
    public void SetVisibleLayoutPutFurniturePanel( bool visible )
    {
        // Only toggles the GameObject and keeps the loaded icon. When the panel becomes visible,
        // the text is rebuilt from the cached stock value and the furniture's current data.
        m_dragPanel.gameObject.SetActive( visible );
        if( visible )
        {
            // 表示中はいまの数で表示を更新する
            SetFurnitureStockNum( m_setFurnitureStockNum );
        }
    }

    /// <summary>
    /// 家具在庫数を設定する
    /// </summary>
    public void SetFurnitureStockNum( int stock_num )
    {
        // Remembers the panel's active state so it can be restored at the end; the panel is forced
        // active while its text and coin icon are set.
        bool is_active = m_dragPanel.gameObject.activeInHierarchy;

        m_dragPanel.gameObject.SetActive( true );

        Transform        money = transform.FindChild( "LytDragPanel/Price" );
        SpriteTextAdjuster textPrice = money.FindChild( "Text" ).GetComponent<SpriteTextAdjuster>();
        CoinIcon       iconPrice = money.FindChild( "CoinIcon" ).GetComponent<CoinIcon>();

        //--------------------
        // 家具保存状態をセットしておく
        //--------------------
        m_setFurnitureStockNum = stock_num;

        // A num equal to UInt16.MaxValue is treated as a resource error. The coin icon is hidden,
        // a fixed message is shown, and the method returns before any price is worked out.
        Restaurant.FurnitureData data = RestaurantWork.Instance.GetFurnitureData( m_selectedFurnitureID );
        if( data.num == UInt16.MaxValue )
        {
            // resエラー時
            iconPrice.gameObject.SetActive( false );

            string mes = TextResource.GetText( 458767 );
            textPrice.Text = mes;
            return;
        }

        Restaurant.FurnitureInfo  info = RestaurantWork.Instance.GetFurnitureInfo( m_selectedFurnitureID );
        int price = 0;

        // Picks the coin kind and the price. BUSINESS_NONE shows the RICH coin with a price of 0,
        // BUSINESS_RICH uses info.rich, and BUSINESS_POINT shows the JEWEL coin with info.m_point.
        // Any other value leaves the price at 0 and the coin kind unchanged.
        switch( info.business )
        {
        case Restaurant.FURNITURE_BUSINESS_TYPE.BUSINESS_NONE:
            {
                iconPrice.SetKind( CoinIcon.KIND.RICH );
                break;
            }
        case Restaurant.FURNITURE_BUSINESS_TYPE.BUSINESS_RICH:
            {

                price = info.rich;
                iconPrice.SetKind( CoinIcon.KIND.RICH );
                break;
            }
        case Restaurant.FURNITURE_BUSINESS_TYPE.BUSINESS_POINT:
            {
                iconPrice.SetKind( CoinIcon.KIND.JEWEL );
                price = info.m_point;
                break;
            }
        }


        // Only the stock_num > 0 branch uses this value, and there it equals stock_num. For
        // example, a stock of 3 is formatted into the count text as 3.
        int num_str = Math.Abs( stock_num );
        //--------------------
        // 値に応じた表示判定
        //--------------------
        if( stock_num <= 0 )
        {
            // 1つ以上獲得済み
            if( data.available )
                {
                // With stock_num <= 0 and available furniture, the coin is shown and the price is
                // formatted into the text. For example, BUSINESS_RICH with rich = 500 shows the
                // RICH coin and the price 500. BUSINESS_POINT uses a different text ID for the
                // same format.
                iconPrice.gameObject.SetActive( true );
                uint resid = 458764;
                if( info.business == Restaurant.FURNITURE_BUSINESS_TYPE.BUSINESS_POINT )
                {
                    resid = 458765;
                }

                string mes = String.Format(
                    TextResource.GetText( resid ),
                    price
                    );

                textPrice.Text = mes;

                // 通常使用
            }
            else
            {
                // Unavailable furniture with stock_num <= 0 shows a fixed text with no price and
                // no coin.
                iconPrice.gameObject.SetActive( false );
                // 未開放

                string mes = TextResource.GetText( 458766 );
                textPrice.Text = mes;
                }
        }
        else
        {
            // 0個所持
            iconPrice.gameObject.SetActive( false );
            // A positive stock hides the coin and shows the count, so a stock of 2 formats 2 into
            // the text.
            string mes = TextResource.GetText( 458763 );
            textPrice.Text = string.Format( mes, num_str );
        }

        //--------------------
        // 非表示だった場合は再設定
        //--------------------
        if( !is_active )
        {
            // Returns the panel to inactive if it was inactive when the method started.
            m_dragPanel.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// 回転と収納ボタンを表示・非表示にする
    /// </summary>
    public void SetVisibleButtonsRotStore( bool visible )
    {
        SetVisibleButton( visible, BUTTON_TYPE.ROTATE );
        SetVisibleButton( visible, BUTTON_TYPE.STORE );
        SetVisibleButton( visible, BUTTON_TYPE.STORE_MIDDLE );
    }

    /// <summary>
    /// 全体表示ボタンを表示・非表示にする
    /// </summary>
    public void SetVisibleButtonOverAll( bool visible )
    {
        SetVisibleButton( visible, BUTTON_TYPE.OVERALL );
    }

    /// <summary>
    /// 複数設置をON/OFFする
    /// </summary>
    /// <param name="on">複数設置を有効;true / 無効にする;false</param>
    public void ChangeButtonsMultiOperation( bool on )
    {
        // Exactly one of the two multi-placement buttons is visible after either branch.
        if( true == on ) {
            SetVisibleButton( true, BUTTON_TYPE.MULTI_ON );
            SetVisibleButton( false, BUTTON_TYPE.MULTI_OFF );
        }
        else {
            SetVisibleButton( false, BUTTON_TYPE.MULTI_ON );
            SetVisibleButton( true, BUTTON_TYPE.MULTI_OFF );
        }
    }

    /// <summary>
    /// 配置モード中のボタンを完全非表示にする
    /// </summary>
    public void LytPutHideAllButton()
    {
        // Hides only the four placement buttons; the multi-placement and undo/redo buttons keep
        // their current state.
        SetVisibleButton( false, BUTTON_TYPE.ROTATE );
        SetVisibleButton( false, BUTTON_TYPE.STORE );
        SetVisibleButton( false, BUTTON_TYPE.STORE_MIDDLE );
        SetVisibleButton( false, BUTTON_TYPE.OVERALL );
    }

    /// <summary>
    /// 配置モード中の回転・しまうボタンを表示する
    /// </summary>
    public void LytPutShowButtonsStoreRot()
    {
        SetVisibleButton( true, BUTTON_TYPE.ROTATE );
        SetVisibleButton( true, BUTTON_TYPE.STORE );
        SetVisibleButton( false, BUTTON_TYPE.STORE_MIDDLE );
        SetVisibleButton( false, BUTTON_TYPE.OVERALL );
    }

    /// <summary>
    /// 配置モード中の回転・しまうボタンをおき場に置けないように表示する
    /// </summary>
    public void LytPutShowButtonsStoreUnenableRot()
    {
        // Rotate stays visible but its UIButton component is disabled. The next call that omits
        // the third argument enables it again.
        SetVisibleButton( true, BUTTON_TYPE.ROTATE, false );
        SetVisibleButton( true, BUTTON_TYPE.STORE );
        SetVisibleButton( false, BUTTON_TYPE.STORE_MIDDLE );
        SetVisibleButton( false, BUTTON_TYPE.OVERALL );
    }

    /// <summary>
    /// 配置モード中の全体表示ボタンを表示する
    /// </summary>
    public void LytPutShowButtonOverAll()
    {
        SetVisibleButton( false, BUTTON_TYPE.ROTATE );
        SetVisibleButton( false, BUTTON_TYPE.STORE );
        SetVisibleButton( false, BUTTON_TYPE.STORE_MIDDLE );
        SetVisibleButton( true, BUTTON_TYPE.OVERALL );
    }

    /// <summary>
    /// 配置モード中のしまうボタンを表示する
    /// </summary>
    public void LytPutShowButtonStoreOnly()
    {
        // STORE_MIDDLE takes the place of STORE here, so only one of the two store buttons is
        // visible.
        SetVisibleButton( false, BUTTON_TYPE.ROTATE );
        SetVisibleButton(false, BUTTON_TYPE.STORE );
        SetVisibleButton( true, BUTTON_TYPE.STORE_MIDDLE );
        SetVisibleButton(false, BUTTON_TYPE.OVERALL );
    }
    

    /// <summary>
    /// レイアウト編集中のボタンを表示する
    /// </summary>
    private void SetVisibleButton( bool visible, BUTTON_TYPE btn_type, bool enable = true )
    {
        // Every path points under LytEditFurnitureExt. EXTEND and SHRINK have no case here, so
        // passing them does nothing.
        Transform tmp = null;

        switch( btn_type )
        {
            case BUTTON_TYPE.ROTATE:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnRotate" );
            break;
            case BUTTON_TYPE.STORE:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnStore" );
            break;
        case BUTTON_TYPE.STORE_MIDDLE:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnStoreMiddle" );
            break;
        case BUTTON_TYPE.OVERALL:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnOverAll" );
            break;
        case BUTTON_TYPE.MULTI_ON:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnMultiOn" );
            break;
        case BUTTON_TYPE.MULTI_OFF:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnMultiOff" );
            break;
        case BUTTON_TYPE.UNDO:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnUndo" );
            break;
        case BUTTON_TYPE.REDO:
            tmp = transform.FindChild( "LowerPanelManager/LytEditFurnitureExt/BtnRedo" );
            break;
        }

        if (tmp != null)
        {
            // Because enable defaults to true, every call that leaves it out re-enables the
            // component and undoes an earlier false.
            tmp.gameObject.SetActive(visible);
            // 明示的に有効無効を指定しなかったら操作は有効とする
            UIButton button = tmp.GetComponent<UIButton>();
            button.enabled = enable;
        }
    }

    // ホームに戻る
    public void HideCurrentPanel()
    {
        // With m_state set to NONE, IsVisible returns false and Update ignores back presses.
        m_state = STATE.NONE;
        m_mainPanel.Dismiss();
    }

    public void ShowPrevPanel()
    {
        // Leaves m_state unchanged; only the Show methods and HideCurrentPanel set it.
        m_mainPanel.MoveBack();
    }

    //--------------------------------
    // privates
    //--------------------------------
    private IEnumerator LoadFurnitureIcon( int furniture_id )
    {
        Restaurant.FurnitureData data = RestaurantWork.Instance.GetFurnitureData( furniture_id );
        Restaurant.FurnitureInfo info = RestaurantWork.Instance.GetFurnitureInfo( furniture_id );
        // If the info is missing or has id 0, the coroutine stops before updating any text or
        // icon.
        if( info == null || info.id == 0 )
        {
            yield break;
        }

        // data.num is what SetFurnitureStockNum receives here, so its error check against
        // UInt16.MaxValue applies on this path.
        SetFurnitureStockNum( ( int )data.num );

        // アイコンセット
        // new textureLoader
        if( m_iconLoader != null ) {
            // Releases the previous texture before the loader is replaced, so repeated calls do
            // not keep old textures loaded.
            m_iconLoader.Unload();
        }
        m_iconLoader = new TextureLoader( ResourceMgr, info.ui_tex_id );
        m_iconLoader.Load();
        // Polls once per frame until the texture is ready.
        while( !m_iconLoader.IsDone ) {
            yield return 0;
        }

        // アタッチ
        if( m_iconAttacher != null ) {
            // The previous attacher is detached only after the new texture has loaded, so the old
            // icon stays on screen during the load.
            m_iconAttacher.Detach();
        }

        SimpleSprite sprite = transform.FindChild( "LytDragPanel/FurnitureIcon" ).GetComponent< SimpleSprite >();
        m_iconAttacher = new TextureAttacher( sprite );
        // デフォルトサイズでアタッチ
        m_iconAttacher.Attach( m_iconLoader.Tex , UIParams.DefaultIconSize, false );
    }

    private void UnloadFurnitureIcon()
    {
        // Both fields are set to null, so a second call does nothing. The method is called from
        // the dismiss transition and from OnDestroy.
        if( m_iconLoader != null ) {
            // ResourceManagerが空でないならTextureのUnload
            if( ResourceMgr != null ) {
                // If ResourceMgr is null, the texture is not unloaded, but the loader reference is
                // still dropped.
                m_iconLoader.Unload();
            }
            m_iconLoader    = null;
        }

        if( m_iconAttacher != null ) {
            m_iconAttacher.Detach();
            m_iconAttacher  = null;
        }
    }

    // --------------------------------
    // overrides
    // --------------------------------
    void Awake ()
    {
        // The handler dictionary must exist before SetHandler or AddHandler is called, so this has
        // to run in Awake rather than Start.
        m_dictHandlers  = new Dictionary< UIHandler, object >();
        UIButton btn = transform.FindChild( "LytDragPanel/FurnitureBase/Hit" ).GetComponent< UIButton >();
        // Routes pointer events on the drag panel's hit area to input_receive_lypop, which turns
        // them into press, release and drag events.
        btn.SetInputDelegate( input_receive_lypop );

    }

    // Use this for initialization
    void Start ()
    {
        // undo 設置(非表示)
        SetVisibleButton( false, BUTTON_TYPE.UNDO );

        // redo 設置(非表示)
        SetVisibleButton( false, BUTTON_TYPE.REDO );

        m_nmarkBtnMenu = CreateNotificationMark(
            transform.FindChild( "LowerPanelManager/MainButton/BtnMenu" ).GetComponent< UIButton >()
        );
        m_nmarkBtnLayout = CreateNotificationMark(
            transform.FindChild( "LowerPanelManager/MainButton/BtnLayout" ).GetComponent< UIButton >()
        );
        // The change-layout mark exists only while the save/load flag is false. The flag is read
        // again at every use instead of being stored.
        if( UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid == false ) {
            m_nmarkBtnChangeLayout = CreateNotificationMark(
                transform.FindChild( "LowerPanelManager/LytEdit/BtnChangeLayout" ).GetComponent< UIButton >()
            );
        }
        m_nmarkBtnGacha = CreateNotificationMark(
            transform.FindChild( "LowerPanelManager/MainButton/BtnGacha" ).GetComponent< UIButton >()
        );

        // All marks start hidden; UpdateNotificationMarks decides later whether each one is shown.
        m_nmarkBtnMenu.SetVisible( false );
        m_nmarkBtnLayout.SetVisible( false );
        if( UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid == false ) {
            m_nmarkBtnChangeLayout.SetVisible( false );
        }
        m_nmarkBtnGacha.SetVisible( false );
    }

    // Update is called once per frame
    void Update () {
        // ハードウェアバックで前の画面に戻る
        if( HardwareButton.OnPushBack()
            && Controller.IsVisible == false // 戻り操作中とか色々な事をしてない。
            && !InputMgr.IsLocked() // モーダルが表示中。
            && !RestaurantManager.Instance.Menus.IsVisible
            && !RestaurantManager.Instance.IsDisregardedInput) {
            // Reached only when back was pressed, the controller is hidden, input is unlocked, the
            // menus are hidden and input is not being disregarded. Each layout state sends the
            // same event as its on-screen return or cancel button, but no sound is played.
            switch( m_state )
            {
                case STATE.NONE:
                case STATE.MAIN: // ソース見ると現状何も処理が入っていない。
                    break;
                case STATE.LYT_EDIT:
                    {
                        NotifyListener( UI_EVENT.TAP_LYT_EDIT_RETURN );
                    }
                    break;
                case STATE.LYT_EDIT_FLOOR:
                    {
                        NotifyListener( UI_EVENT.TAP_LYT_FLOOR_CANCEL );
                    }
                    break;
                case STATE.LYT_EDIT_FURNITURE:
                    {
                        NotifyListener( UI_EVENT.TAP_LYT_FURNITURE_CANCEL );
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 量子メニュー内の通知マークと、メインメニュー内の通知マークを同期する
    /// </summary>
    public void UpdateNotificationMarks()
    {
        if( m_nmarkBtnMenu != null ) {
            // Each mark is checked for null, so this method can be called before Start has created
            // the marks.
            m_nmarkBtnMenu.SetVisible( RestaurantWork.Instance.HasNewInMainMenu() );
        }

        // The layout and change-layout marks share this condition: either of the two quests has
        // been accepted.
        bool acccepted_any = QuestWork.QuestWhiteCabinetAcccepted() || QuestWork.QuestWhiteStoveAcccepted();

        if( m_nmarkBtnLayout != null ) {
            m_nmarkBtnLayout.SetVisible( acccepted_any );
        }
        if( UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid == false ) {
            if( m_nmarkBtnChangeLayout != null ) {
                m_nmarkBtnChangeLayout.SetVisible( acccepted_any );
            }
        }

        if( m_nmarkBtnGacha != null ) {
            m_nmarkBtnGacha.SetVisible( RestaurantWork.Instance.HasNewInGacha() );
        }
    }


    /// <summary>
    /// 通知マークのプレハブをインスタンス化して、親 UIButton の子にする
    /// </summary>
    /// <returns>プレハブをインスタンス化した GameObject の NotificationMark コンポーネント</returns>
    NotificationMark CreateNotificationMark( SpriteRoot to )
    {
        // The parameter is a SpriteRoot, and the UIButton values passed in Start are used as that
        // type. The prefab must contain a NotificationMark component.
        GameObject go = GameObject.Instantiate( m_prefabNotificationMark, Vector3.zero, Quaternion.identity ) as GameObject;
        const float MARK_WIDTH = 24f;

        // 親(UIButton) の 右上表示
        Vector3 adjust = new Vector3(
            -0.5f * ( to.width - MARK_WIDTH ), // adjust X
            0.5f * ( to.height - MARK_WIDTH ), // adjust Y
            -0.01f ); // adjust Z
        go.transform.localPosition = adjust;
        GameObjectUtil.Attatch( go,  to.gameObject, true );

        // Searches the new object and its children, and returns the first NotificationMark found.
        return ( go.GetComponentInChildren< NotificationMark >() );
    }

    //--------------------------------
    // protected methods
    //--------------------------------
    protected void NotifyListener( UI_EVENT ui_event )
    {
        // Handlers run in dictionary order with their stored argument. They must not add or remove
        // handlers while this loop runs, because changing a Dictionary during foreach throws an
        // InvalidOperationException.
        foreach( var handler in m_dictHandlers )
        {
            if( handler.Key != null )
                handler.Key( this, ui_event, handler.Value );
        }
    }


    //! 画面を遷移した際の開放処理
    void OnDestroy()
    {
        // Releases the loaded icon texture and the sprite attachment when this object is
        // destroyed.
        UnloadFurnitureIcon();
    }



    //--------------------------------
    // UIEvent_Callbacks
    //--------------------------------

    void OnTappedItem()
    {
        // Only the main-bar taps (item, layout, visit, menu, gacha and fusion) are ignored while
        // the game is paused; the layout-edit taps are never blocked this way.
        if( RestaurantManager.IsPaused ) {
            return;
        }

        NotifyListener( UI_EVENT.TAP_LOW_ITEM );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLayout()
    {
        if( RestaurantManager.IsPaused ) {
            return;
        }

        NotifyListener( UI_EVENT.TAP_LOW_LAYOUT );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedVisit()
    {
        if( RestaurantManager.IsPaused ) {
            return;
        }

        NotifyListener( UI_EVENT.TAP_LOW_VISIT );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedMainMenu()
    {
        if( RestaurantManager.IsPaused ) {
            return;
        }

        NotifyListener( UI_EVENT.TAP_LOW_MENU );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedGacha()
    {
        if( RestaurantManager.IsPaused ) {
            return;
        }

        NotifyListener( UI_EVENT.TAP_LOW_GACHA );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedFusion()
    {
        if( RestaurantManager.IsPaused ) {
            return;
        }

        NotifyListener( UI_EVENT.TAP_LOW_COMPOSITION );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytToEditFurniture()
    {
        // The panel is hidden before handlers run, so they see m_state as NONE.
        HideCurrentPanel();
        NotifyListener( UI_EVENT.TAP_LYT_EDIT_FURNITURE );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytToEditFloor()
    {
        // Unlike the furniture and exchange taps, the event goes out before HideCurrentPanel.
        // Handlers still see the old m_state, and the hide then runs after whatever they did.
        NotifyListener( UI_EVENT.TAP_LYT_EDIT_FLOOR );
        HideCurrentPanel();
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytToExchange()
    {
        HideCurrentPanel();
        NotifyListener( UI_EVENT.TAP_LYT_EDIT_EXCHANGE );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytEditReturn()
    {
        NotifyListener( UI_EVENT.TAP_LYT_EDIT_RETURN );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    /// <summary>
    /// 横幅拡張のボタンイベント
    /// </summary>
    void OnTappedLytExtendX ()
    {
        NotifyListener( UI_EVENT.TAP_LYT_EXTEND_X );
        // The four floor-size taps play this sound instead of the usual touch sound.
        Sound.PlaySe( "SE_KAGU_OKU" );
    }

    /// <summary>
    /// 奥行拡張のボタンイベント
    /// </summary>
    void OnTappedLytExtendZ ()
    {
        NotifyListener( UI_EVENT.TAP_LYT_EXTEND_Z );
        Sound.PlaySe( "SE_KAGU_OKU" );
    }

    /// <summary>
    /// 横幅縮小のボタンイベント
    /// </summary>
    void OnTappedLytShrinkX ()
    {
        NotifyListener( UI_EVENT.TAP_LYT_SHRINK_X );
        Sound.PlaySe( "SE_KAGU_OKU" );
    }

    /// <summary>
    /// 奥行縮小のボタンイベント
    /// </summary>
    void OnTappedLytShrinkZ ()
    {
        NotifyListener( UI_EVENT.TAP_LYT_SHRINK_Z );
        Sound.PlaySe( "SE_KAGU_OKU" );
    }

    void OnTappedLytEditFloorOK()
    {
        NotifyListener( UI_EVENT.TAP_LYT_FLOOR_OK );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytEditFloorCancel()
    {
        NotifyListener( UI_EVENT.TAP_LYT_FLOOR_CANCEL );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytRotate()
    {
        NotifyListener( UI_EVENT.TAP_LYT_ROTATE );
        // Rotate and store each play their own sound effect instead of the touch sound.
        Sound.PlaySe( "SE_KAGU_KAITEN" );
    }

    void OnTappedLytStore()
    {
        NotifyListener( UI_EVENT.TAP_LYT_STORE );
        Sound.PlaySe( "SE_KAGU_SHIMAU" );
    }

    void OnTappedLytOverAll()
    {
        NotifyListener( UI_EVENT.TAP_LYT_SET_OVERALL );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytEditFurnitureOK()
    {
        NotifyListener( UI_EVENT.TAP_LYT_FURNITURE_OK );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytEditFurnitureCancel()
    {
        NotifyListener( UI_EVENT.TAP_LYT_FURNITURE_CANCEL );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytMultiOn()
    {
        NotifyListener( UI_EVENT.TAP_LYT_MULTI_ON );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytMultiOff()
    {
        NotifyListener( UI_EVENT.TAP_LYT_MULTI_OFF );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytUndo()
    {
        NotifyListener( UI_EVENT.TAP_LYT_UNDO );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    void OnTappedLytRedo()
    {
        NotifyListener( UI_EVENT.TAP_LYT_REDO );
        Sound.PlaySe( "SE_SYS_TOUCH" );
    }

    private void input_receive_lypop( ref POINTER_INFO ptr )
    {
        // Only press, release and drag are forwarded; any other pointer event on the hit area is
        // ignored.
        switch( ptr.evt )
        {
        case POINTER_INFO.INPUT_EVENT.PRESS:
            NotifyListener( UI_EVENT.PRESS_LYT_POP );
            break;
        case POINTER_INFO.INPUT_EVENT.RELEASE:
            NotifyListener( UI_EVENT.RELEASE_LYT_POP );
            break;
        case POINTER_INFO.INPUT_EVENT.DRAG:
            NotifyListener( UI_EVENT.DRAG_LYT_POP );
            break;
        }
    }
}
