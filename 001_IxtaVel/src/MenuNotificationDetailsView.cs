/*
 * Shows the details of one notification. It loads a layout asset through ResourceMgr, optionally
 * builds a body layout with a delete button from that asset, and builds the message layout from
 * the given chunk. It waits until both layouts are ready, makes them appear together, and then
 * unloads the asset. Hide destroys both layouts and raises CLOSE.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuNotificationDetailsView : ViewBase
{
    GameObject m_view_msg;
    GameObject m_view_body;

    /// <summary>
    /// The object is activated before StartCoroutine, because Unity does not start coroutines on an
    /// inactive object.
    /// </summary>
    public void Show( byte[] chunk, bool visible_delete_btn ) {
        gameObject.SetActive(true);
        StartCoroutine( ShowFunc( chunk, visible_delete_btn ) );
    }

    IEnumerator ShowFunc( byte[] chunk, bool visible_delete_btn ) {

        ViewLytComposer composer_body = null;
        ViewLytComposer composer_msg = null;

        // The load handle is polled once per frame until done, and it is released only at the end
        // of ShowFunc.
        int handle = ResourceMgr.Load( MenuParams.LytMenuViewPath( Menu.TYPE.NOTIFICATION_DETAILS ), true );
        while( !ResourceMgr.IsDone( handle ) ) {
            yield return 0;
        }
        TextAsset asset = ResourceMgr.GetObject( handle ) as TextAsset;

        // bodyのみ先に呼ぶ
        if( visible_delete_btn ) {
            composer_body = ShowBody(
                asset.bytes,
                delegate( ViewLyt.EVENT evt )
                {
                    if( evt == ViewLyt.EVENT.TAP_REMOVE ) {
                        NotifyUIEvent( UI_EVENT.TAP_NOTIFICATION_MENU_DELETE );
                    }
                } );
            // The body object is kept so that Hide can destroy it. It stays unset when
            // visible_delete_btn is false.
            m_view_body = composer_body.gameObject;
        }

        // msgは時間差で呼ぶことで開いた後に追加される
        composer_msg = ShowBody(
            chunk,
            delegate( ViewLyt.EVENT evt )
            {
                if( evt == ViewLyt.EVENT.TAP_IDOL_TV ) {
                    NotifyUIEvent( UI_EVENT.TAP_IDOL_TV );
                } else {
                    NotifyUIEvent( UI_EVENT.TAP_CLOSE );
                }
            } );
        m_view_msg = composer_msg.gameObject;

        // Waits for the body first and then the message. A null composer skips its wait, so
        // without a delete button only the message is waited on.
        while( composer_body != null && !composer_body.IsReady ) {
            yield return 0;
        }
        while( composer_msg != null && !composer_msg.IsReady ) {
            yield return 0;
        }

        if( composer_body != null ) {
            composer_body.Appear();
        }
        if( composer_msg != null ) {
            composer_msg.Appear();
        }

        ResourceMgr.Unload( handle );
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        if( m_view_body != null ) {
            GameObject.Destroy( m_view_body );
        }
        if( m_view_msg != null ) {
            GameObject.Destroy( m_view_msg );
        }

        NotifyUIEvent( UI_EVENT.CLOSE );
    }

    /// <summary>
    /// Creates a layout from MessagePack bytes and attaches it under this view. Animation and auto
    /// mode are turned off, so the layout appears only when ShowFunc calls Appear.
    /// </summary>
    ViewLytComposer ShowBody( byte[] bytes, Action<ViewLyt.EVENT> callback ) {
        var factory = new ViewLyt.Factory();
        var view = factory.Create( bytes, ViewLyt.FILE_TYPE.MSGPACK, callback );
        GameObjectUtil.Attatch( view, gameObject, true );

        var composer = view.GetComponent<ViewLytComposer>();
        composer.SetAnim( false );
        composer.SetAuto( false );
        return composer;
    }
}
