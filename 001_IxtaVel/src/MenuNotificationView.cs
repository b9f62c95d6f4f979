/*
 * Shows the notification list in a scroll list inside a TabMenu built from a prefab. The TabMenu
 * is set up on the first Show, and every Show after that rebuilds the list from NotifyInfoWork and
 * restores the scroll position saved by the last Hide. Tapping an item stores its id in
 * LastSelectedNotifyID before the selection event is raised, so a listener can read which
 * notification was chosen.
 */
using UnityEngine;
using System;
using IxtaVel;

public class MenuNotificationView : ViewBase
{
    public int LastSelectedNotifyID{ get; private set; }

    [SerializeField] UnityEngine.Object m_prefabItem;
    [SerializeField] UnityEngine.Object m_prefabTabMenu;
    [SerializeField] UnityEngine.Object m_prefabTabMenuWithPageSwitchButton;
    TabMenu m_tabMenu;
    UIScrollList m_list;

    /// <summary>
    /// A scroll position clamped to the range 0 to 1 and saved in Hide. SetList reapplies it after
    /// rebuilding the list.
    /// </summary>
    float m_prevListPos;

    bool m_isSetup = false;

	public void Show() {
        gameObject.SetActive(true);

        if( !m_isSetup ) {
            SetupTabMenu();
        }
        m_tabMenu.SetTitle( Menu.CATEGORY.NOTIFICATION );   // メニュータイトルの更新
        SetList();                                          // リストの更新
    }

    public void Hide() {
        // Returns early when the view is already inactive, so repeated Hide calls do not raise
        // CLOSE twice or touch the list.
        if( !gameObject.activeInHierarchy ) {
            return;
        }
        if( m_list!=null )
        {
            m_prevListPos = Mathf.Clamp01( m_list.ScrollPosition );
            m_list.ScrollListTo( m_prevListPos );
            m_list.ClearList( true );
        }

        gameObject.SetActive(false);
        NotifyUIEvent( UI_EVENT.CLOSE );
	}

    /// <summary>
    /// The tab menu instance is kept across calls. The handler forwards every event from the tab
    /// menu unchanged.
    /// </summary>
    void SetupTabMenu() {
        if( m_tabMenu == null ) {
            var go = Instantiate( m_prefabTabMenu ) as GameObject;
            go.transform.parent        = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale    = Vector3.one;

            m_tabMenu = go.GetComponent<TabMenu>();
            m_list = m_tabMenu.ScrollList;
        }

        // タブは必要ない画面なので削除
        m_tabMenu.ClearTabs();
        m_tabMenu.SetHandler( delegate( object sender, UI_EVENT ui_event, object arg )
        {
            NotifyUIEvent( ui_event );
        }, null );

        m_isSetup = true;
    }

    /// <summary>
    /// The list is emptied and rebuilt on each call, so read flags and new entries are shown
    /// afresh.
    /// </summary>
    void SetList() {
        // 一旦全削除
        m_list.ClearList( true );

        // 更新
        foreach( var data in NotifyInfoWork.NotifyInfoDictionary )
        {
            string title = data.Value.title;
            int    id    = data.Value.id;
            uint   stamp = (uint)data.Value.stamp;
            bool   is_new= data.Value.new_flg;

            Color color;
            // Stored r, g and b values are divided by 255 to get Unity's 0 to 1 range, so r = 255
            // gives 1.0. Entries without a color flag use a fixed fallback color.
            if( data.Value.color )
            {
                color = new Color( data.Value.r / 255.0f, data.Value.g / 255.0f, data.Value.b / 255.0f );
            }
            else
            {
                color = new Color( 0x46 / 255.0f, 0x28 / 255.0f, 0x1d / 255.0f );
            }

            var item = CreateListItem( id, title, stamp, is_new, color );
            m_list.AddItem( item );
        }

        m_list.ScrollListTo( m_prevListPos );

        // When no item was added, the tab menu shows the butler message with resource text 7
        // instead of an empty list.
        if( m_list.Count==0 )
        {
            m_tabMenu.ShowButlerMessage( TextResource.GetText( 7u ) );
        }
        else
        {
            m_tabMenu.HideButlerMessage();
        }
    }

    GameObject CreateListItem( int id, string title, uint time, bool is_new, Color color ) {
        var obj = Instantiate( m_prefabItem, new Vector3( 0.0f, 0.0f, -0.01f ), Quaternion.identity ) as GameObject;
        var sta_title = obj.transform.FindChild( "Title" ).GetComponent<SpriteTextAdjuster>();
        var sta_time = obj.transform.FindChild( "Time" ).GetComponent<SpriteTextAdjuster>();
        var obj_new = obj.transform.FindChild( "NewIcon" ).gameObject;

        var btn = obj.transform.GetComponentInChildren< UIButton >();

        sta_title.Text = title;
        sta_title.Color = color;
        // time is a count of seconds since the Unix epoch. For example, 86400 gives 1970-01-02
        // 00:00. ToLocalTime treats this unspecified-kind value as UTC. Month, day, hour and
        // minute are zero-padded, so March becomes "03".
        DateTime base_date_time = new DateTime( 1970, 1, 1 );
        var date_time = base_date_time.AddSeconds( time ).ToLocalTime();  // UTCをローカル時間に変換
        sta_time.Text = string.Format( TextResource.GetText( 11u ),date_time.Year,date_time.Month.ToString("00"),date_time.Day.ToString("00"),date_time.Hour.ToString("00"),date_time.Minute.ToString("00") );

        // Each item's delegate captures its own id. It reacts only to the pointer event that
        // matches the button's whenToInvoke setting.
        btn.SetInputDelegate( delegate(ref POINTER_INFO ptr) {
            if( ptr.evt == btn.whenToInvoke ) {
                OnSelected(id);
            }
        } );

        if( !is_new ) {
            // 新規表示削除
            DestroyImmediate( obj_new );
        }

        return obj;
    }

    void OnSelected( int id ){
        Sound.PlaySe( "SE_SYS_TOUCH" );
        LastSelectedNotifyID = id;
        NotifyUIEvent( UI_EVENT.TAP_NOTIFICATION_MENU_ITEM );
    }
}
