/*
 * Dialog whose contents are built from a MessagePack layout blob; it turns each layout event into
 * a UI event and closes after it. Show creates the layout object, keeps its composer for the back
 * key and attaches it under this dialog, and OnPushBack reports the layout's back event before
 * closing.
 */
using UnityEngine;

public class DialogViewLyt : DialogView {
	private ViewLytComposer m_composer;

	public void Show(byte[] bytes) {
		ViewLyt.Factory factory = new ViewLyt.Factory();
		
		// Every layout event ends the dialog: the mapped event goes out first, then Hide adds
		// CLOSE.
		GameObject go = factory.Create(bytes, ViewLyt.FILE_TYPE.MSGPACK, delegate(ViewLyt.EVENT evt) {
			NotifyUIEvent(DialogViewLyt.ToUIEvent(evt));
			Hide();
		});
		
		m_composer = go.GetComponent<ViewLytComposer>();
		
		GameObjectUtil.Attatch(go, gameObject);
	}
	
	/// <summary>
	/// Needs Show to have run, since m_composer is only set there.
	/// </summary>
	public override void OnPushBack() {
		NotifyUIEvent(DialogViewLyt.ToUIEvent(m_composer.GetBackEvent()));
		base.OnPushBack();
	}
	
	private static UI_EVENT ToUIEvent(ViewLyt.EVENT evt) {
		// Events with no case here fall back to CLOSE, so such an event reaches the owner as
		// CLOSE.
		UI_EVENT ui_event = UI_EVENT.CLOSE;
		
		switch(evt) {
			case ViewLyt.EVENT.TAP_OK: { ui_event = UI_EVENT.TAP_OK; break; }
			case ViewLyt.EVENT.TAP_YES: { ui_event = UI_EVENT.TAP_YES; break; }
			case ViewLyt.EVENT.TAP_NO: { ui_event = UI_EVENT.TAP_NO; break; }
			case ViewLyt.EVENT.TAP_COOK_AGAIN: { ui_event = UI_EVENT.TAP_COOK_AGAIN; break; }
			case ViewLyt.EVENT.TAP_CLEAR_COUNTER: { ui_event = UI_EVENT.TAP_CLEAR_COUNTER; break; }
			case ViewLyt.EVENT.TAP_NOW: { ui_event = UI_EVENT.TAP_NOW; break; }
			case ViewLyt.EVENT.TAP_LATER: { ui_event = UI_EVENT.TAP_LATER; break; }
			case ViewLyt.EVENT.TAP_NEXT: { ui_event = UI_EVENT.TAP_NEXT; break; }
			case ViewLyt.EVENT.TAP_RETURN: { ui_event = UI_EVENT.TAP_RETURN; break; }
			case ViewLyt.EVENT.TAP_DETAIL: { ui_event = UI_EVENT.TAP_DETAIL; break; }
			case ViewLyt.EVENT.TAP_RETRY: { ui_event = UI_EVENT.TAP_RETRY; break; }
			case ViewLyt.EVENT.TAP_IDOL_TV: { ui_event = UI_EVENT.TAP_IDOL_TV; break; }
			case ViewLyt.EVENT.TAP_GACHA_PROBABILITY: { ui_event = UI_EVENT.TAP_GACHA_PROBABILITY; break; }
			
			default: { break; }
		}
		
		return ui_event;
	}
}
