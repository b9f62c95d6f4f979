/*
 * Base dialog that queues its UI events and hands them to its owner when Update flushes the queue,
 * then shuts itself off after a close. Awake replaces the inherited handler with one that only
 * enqueues, and the queue dispatches to DialogUIHandler, which forwards each event to the handler
 * stored by SetUIHandler. After a touch event, the touch events still pending are dropped and
 * further ones are blocked. After CLOSE, every event is dropped and blocked, and IsDestroyable
 * becomes true.
 */
using UnityEngine;
using System;

public class DialogView : ViewBase {
	private UIHandler m_dialog_handler;
	private UIEventQueue m_event_queue;

	public virtual bool IsDestroyable {
		get;
		private set;
	}

	public virtual void Hide() {
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	public virtual void OnPushBack() {
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	/// <summary>
	/// The owner's handler is kept apart from the inherited one, so it is reached only when the
	/// queue is flushed.
	/// </summary>
	public override void SetUIHandler(UIHandler handler, object arg) {
		m_dialog_handler = handler;
		m_arg = arg;
	}
	
	private void Awake() {
		m_event_queue = new UIEventQueue(this.DialogUIHandler);
		m_handler = delegate(object sender, UI_EVENT ui_event, object arg) {
			if(m_event_queue == null) {
				return;
			}
			
			m_event_queue.Enqueue(sender, ui_event, arg);
		};
	}
	
	private void DialogUIHandler(object sender, UI_EVENT ui_event, object arg) {
		if(m_dialog_handler != null) {
			m_dialog_handler(sender, ui_event, arg);
		}

		// This runs after the owner has seen the event, so one touch is acted on and later queued
		// taps are discarded until touches are unblocked.
		if(UIParams.IsTouchEvent(ui_event)) {
			m_event_queue.ClearTouchEvent();
			m_event_queue.BlockTouchEvent();
		}
		
		if(ui_event == UI_EVENT.CLOSE) {
			m_event_queue.Clear( delegate(UI_EVENT e) {
				return true;
			});
			
			m_event_queue.Block( delegate(UI_EVENT e) {
				return true;
			});
			
			// Only set here, so it stays false until a CLOSE has been dispatched.
			IsDestroyable = true;
		}
	}
	
	protected void BlockEvent(Predicate<UI_EVENT> block) {
		if(m_event_queue == null) {
			return;
		}

		m_event_queue.Block(block);
	}
	
	protected void UnblockEvent() {
		if(m_event_queue == null) {
			return;
		}

		m_event_queue.Unblock();
	}
	
	protected void ClearEvent(Predicate<UI_EVENT> clear) {
		if(m_event_queue == null) {
			return;
		}

		m_event_queue.Clear(clear);
	}

	protected void BlockTouchEvent() {
		if(m_event_queue == null) {
			return;
		}
		
		m_event_queue.BlockTouchEvent();
	}

	protected void UnblockTouchEvent() {
		if(m_event_queue == null) {
			return;
		}
		
		m_event_queue.Unblock();
	}

	protected void ClearTouchEvent() {
		if(m_event_queue == null) {
			return;
		}
		
		m_event_queue.ClearTouchEvent();
	}
	
	public virtual void Update() {
		if(m_event_queue == null) {
			return;
		}

		m_event_queue.Flush();
	}
	
	public virtual string Content {
		get {
			UITextField tf = GetComponentInChildren<UITextField>();
			
			if(tf == null) {
				return string.Empty;
			}
			
			return tf.Content;
		}
	}
}
