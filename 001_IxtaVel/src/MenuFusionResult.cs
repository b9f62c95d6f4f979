/*
 * Plays the fusion animation and then the result screen, using one sound player for both. Show
 * reads the param and the result, then a coroutine loads a sound set chosen from the outcome and
 * the number of added items; once the sounds are ready, the animation view is shown. View events
 * are queued and flushed each frame in Update. When the animation closes, the queue's handler
 * switches from the animation handler to the result handler. Closing the result applies the
 * outcome to game data and tells the parent to continue, then to close.
 */
using UnityEngine;

public class MenuFusionResult : MenuBase
{
	private MenuFusionAnimationView m_view_anim;
	private MenuFusionResultView m_view_result;
	private Composition.PowerUpParam m_param;
	private Composition.PowerUpResult m_result;
	private SoundEffectPlayer m_player;
	/// <summary>
	/// Views push their events here instead of handling them inline; Update flushes them each
	/// frame.
	/// </summary>
	private UIEventQueue m_event_queue;
	
	private void Update()
	{
		if (m_event_queue != null)
		{
			m_event_queue.Flush();
		}
	}

	public override void Show(object param)
	{
		this.m_param = param as Composition.PowerUpParam;
		this.m_result = CompositionWork.GetPowerUpResult();
		this.m_event_queue = new UIEventQueue(AnimViewEventHandler);

		System.Action callback = new System.Action(() =>
		{
			if (m_view_anim == null)
			{
				m_view_anim = this.Controller.CreateMenuView<MenuFusionAnimationView>( Menu.TYPE.COMPOSITION_PW_ANIMATION, (s, e, a) =>
				{
					m_event_queue.Enqueue( s, e, a );
				}, null );
			}
			m_view_anim.Show(m_player, this.Controller, m_param.base_id, m_param.add_ids, m_result.result==Composition.POWERUP_RESULT.SO_GOOD);

		});
		StartCoroutine(this.WaitPlayer(callback));
	}

	private System.Collections.IEnumerator WaitPlayer(System.Action callback)
	{
		// The sound set comes from the outcome and the count of nonzero add ids, e.g. a SO_GOOD
		// result with two added ids loads "Sound/Managed/se_tbl_gousei_success3".
		string status = m_result.result == Composition.POWERUP_RESULT.SO_GOOD ? "success" : "normal";
		int add_count = 0;
		foreach (var id in m_param.add_ids)
		{
			if (id != 0)
			{
				++add_count;
			}
		}
		string file_path = string.Format("Sound/Managed/se_tbl_gousei_{0}{1}", status, add_count + 1);
		m_player = SoundEffectPlayer.Create(this.gameObject, file_path);

		// Polls each frame until the player is ready, so the animation never starts before its
		// sounds are loaded.
		while (!m_player.IsReady)
			yield return 0;

		if (callback != null)
			callback.Invoke();
	}

	public override void Hide()
	{
		if (m_event_queue != null)
		{
			// Queued touches are dropped and new ones blocked, so nothing reacts while the views
			// hide.
			m_event_queue.ClearTouchEvent();
			m_event_queue.BlockTouchEvent();
		}

		if (m_view_anim != null)
		{
			m_view_anim.Hide();
		}

		if (m_view_result != null)
		{
			m_view_result.Hide();
		}
	}

	public override void OnPushBack()
	{
		// A back press does nothing during the animation; it closes only the result view.
		if (m_view_result != null)
		{
			m_view_result.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
		}

	}

	private void AnimViewEventHandler( object sender, UI_EVENT ui_event, object arg )
	{
		switch (ui_event)
		{
		case UI_EVENT.CLOSE:
			if (m_view_anim != null)
			{
				GameObject.Destroy(m_view_anim.gameObject);
				m_view_anim = null;
			}
			// Events queued from now on go to the result handler.
			m_event_queue.SetUIHandler(ResultViewEventHandler);
			if (m_view_result == null)
			{
				m_view_result = this.Controller.CreateMenuView<MenuFusionResultView>(Menu.TYPE.COMPOSITION_PW_RESULT, (s, e, a) =>
				{
					m_event_queue.Enqueue( s, e, a );
				}, null);
			}
			m_view_result.Show (m_player, this.Controller, m_result);
			break;
		}
	}

	private void ResultViewEventHandler( object sender, UI_EVENT ui_event, object arg )
	{
		switch (ui_event) {
		case UI_EVENT.TAP_CLOSE:
			this.Hide ();
			break;
		case UI_EVENT.CLOSE:
			if (m_view_result != null) {
				GameObject.Destroy (m_view_result.gameObject);
				m_view_result = null;
			}
			this.IsDestroyable = true;
			// The result is applied to game data before the parent is notified; the parent's
			// PW_ADD handler clears add_ids and opens item selection.
			CompositionWork.UpdateGameWorkByPowerUpResult (m_param);
			NotifyMenuEvent (Menu.EVENT.COMPOSITION_TO_PW_ADD);
			NotifyMenuEvent (Menu.EVENT.CLOSE);
			break;
		}
	}
}
