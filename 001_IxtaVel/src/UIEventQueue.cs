/*
 * Buffers UI events and delivers them later to a single handler in arrival order. A block
 * predicate can drop events before they are queued, and Clear removes queued events that match a
 * predicate. Touch events are the common case for both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIEventQueue {

	Queue<UIEvent> m_event_queue;
	/// <summary>
	/// Only one block predicate is kept; Block replaces the previous one.
	/// </summary>
	Predicate<UI_EVENT> m_block;

	UIHandler m_handler;

	public UIEventQueue(UIHandler handler) {
		m_event_queue = new Queue<UIEvent>();
		m_handler = handler;
	}

	public void SetUIHandler(UIHandler handler) {
		// キューが溜てまるけどすぐ処理される予定なので捨てる
		Clear(ui_event => true);

		m_handler = handler;
	}

	public void Enqueue(object sender, UI_EVENT ui_event, object arg) {

		// ブロック中のイベントは積まない

		if (m_block != null) {
			if (m_block(ui_event)) {
				return;
			}
		}

		m_event_queue.Enqueue(new UIEvent() {
			ui_event = ui_event,
			sender = sender,
			arg = arg,
		});

	}

	public void Flush() {
		// Events that the handler enqueues during the flush are delivered in the same call. With
		// no handler set, the queued events are discarded.
		while (m_event_queue.Count > 0) {
			UIEvent ui_event = m_event_queue.Dequeue();
			if (m_handler != null) {
				m_handler(ui_event.sender, ui_event.ui_event, ui_event.arg);
			}
		}
	}

	public void Clear(Predicate<UI_EVENT> pred) {
		if (m_event_queue == null) {
			return;
		}

		// Each event is dequeued once and the kept ones are requeued, so their order is preserved.
		// A null predicate keeps every event.
		int count = m_event_queue.Count;

		while (count > 0) {
			--count;

			UIEvent ui_event = m_event_queue.Dequeue();
			if (pred == null || pred(ui_event.ui_event) == false) {
				m_event_queue.Enqueue(ui_event);
			}
		}

	}

	public void Block(Predicate<UI_EVENT> block) {
		m_block = block;
	}

	/// <summary>
	/// タッチ系のイベントをクリア.
	/// </summary>
	public void ClearTouchEvent() {
		Clear(ui_event => UIParams.IsTouchEvent(ui_event));
	}

	/// <summary>
	/// タッチ系のイベントを積まないようブロック.
	/// </summary>
	public void BlockTouchEvent() {
		Block(ui_event => UIParams.IsTouchEvent(ui_event));
	}

	/// <summary>
	/// ブロック解除.
	/// </summary>
	public void Unblock() {
		m_block = null;
	}

	/// <summary>
	/// タッチ系のクリア+ブロック（キャンセル時を想定）
	/// </summary>
	public void ClearAndBlockTouchEvent() {
		ClearTouchEvent();
		BlockTouchEvent();
	}

	private class UIEvent {
		public UI_EVENT ui_event;
		public object sender;
		public object arg;
	}
}
