/*
 * Shows an event info view built at runtime from a MessagePack layout chunk. Show activates the
 * view and starts a coroutine that creates the layout through ViewLyt.Factory, waits until its
 * composer reports ready, and then calls Appear. Layout events become UI events: TAP_IDOL_TV
 * passes through as itself, and every other event becomes TAP_CLOSE. Hide deactivates the view,
 * destroys the generated layout and raises CLOSE.
 */
using System;
using UnityEngine;
using System.Collections;

public class MenuThemeCookingEventInfoView : ViewBase
{
	GameObject m_view_msg = null;  // バルーン.
	GameObject m_view_body = null; // ★本体.
	
	public void Show(byte[] chunk)
	{
		gameObject.SetActive(true);

		StartCoroutine(ShowFunc(chunk));
	}
	
	IEnumerator ShowFunc(byte[] chunk)
	{
		ViewLytComposer composer_body = null;
		ViewLytComposer composer_msg = null;

		composer_msg = ShowBody(chunk,
			(ViewLyt.EVENT evt) => {
				if ( evt == ViewLyt.EVENT.TAP_IDOL_TV )
				{
					NotifyUIEvent(UI_EVENT.TAP_IDOL_TV);
				}
				else{
				NotifyUIEvent(UI_EVENT.TAP_CLOSE);
				}
			}
		);

		m_view_msg = composer_msg.gameObject;
		
		while (composer_body != null && !composer_body.IsReady) yield return 0;
		while (composer_msg != null && !composer_msg.IsReady) yield return 0;
		
		if (composer_body != null) composer_body.Appear(); // ★本体を表示.
		if (composer_msg != null) composer_msg.Appear(); // テロップを表示.
	}
	
	// 非表示.
	public void Hide()
	{
		gameObject.SetActive(false);
		// 生成したら動的に生成物は消す.
		if ( m_view_body != null ) {
			GameObject.Destroy( m_view_body );
		}
		if ( m_view_msg != null ) {
			GameObject.Destroy( m_view_msg );
		}
		NotifyUIEvent(UI_EVENT.CLOSE);
	}
	
	ViewLytComposer ShowBody(byte[] bytes, Action<ViewLyt.EVENT> callback)
	{
		var factory = new ViewLyt.Factory();
		var new_lyt = factory.Create(bytes, ViewLyt.FILE_TYPE.MSGPACK, callback);
		GameObjectUtil.Attatch(new_lyt, gameObject, true);
		var composer = new_lyt.GetComponent<ViewLytComposer>();
		composer.SetAnim (false);
		composer.SetAuto(false);
		return composer;
	}
}
