/*
 * Closing sequence. On its first update it fades to white unless the last mode was 3, and hides
 * the talk text. After DISAPPEAR_BG_SEC it confirms the talk text, sets m_reqFinish and idles in
 * WaitFinish. Touch callbacks are ignored.
 */
using UnityEngine;

internal class SkinshipEndingSequence : SkinshipSequence {
	private const float DISAPPEAR_BG_SEC = 2.0f;
	private const float TRANSLATION_TIME = 1.5f;

	private enum State { 
		InitDisappearBg,
		DisappearBg,
		WaitFinish,
	}
	private State m_state;
	private float m_startSec;

	// init.
	public override void Init(SkinshipCore core) {
		base.Init(core);
		
		// The state is reset in Init, not Start, so a second Start without Init would resume at
		// WaitFinish.
		m_state = State.InitDisappearBg;
	}
	
	// term.
	public override void Term() {
		base.Term();
	}
	
	// start.
	public override void Start() {
		base.Start();
	}
	
	// update.
	public override void Update() {
		base.Update();
		
		// update state.
		switch (m_state) {
		default:
			DebugUtil.LogError("Invalide state: " + m_state);
			break;
		case State.InitDisappearBg:
			InitDisappearBgStep();
			break;
		case State.DisappearBg:
			DisappearBgStep();
			break;
		case State.WaitFinish:
			WaitFinishStep();
			break;
		}
	}

	//====================================================================
	// steps.
	//====================================================================
	
	private void InitDisappearBgStep() {
		// fade out.
		if (Core.LastSeq != 3) {
			// When the last mode recorded was 3 (Heaven), the white fade is skipped.
			Core.Backstage.Fade.FadeOut(TRANSLATION_TIME, FadeController.Type.White);
		}
		// invisible talk text.
		Core.Backstage.TalkText.Hide(false);

		// to next state.
		m_startSec = Time.time;
		m_state = State.DisappearBg;
	}

	private void DisappearBgStep() {
		// Progress is normalized to 0..1 over two seconds; one second after the step starts gives
		// 0.5. Reaching 1 confirms the text and requests finish exactly once, because the state
		// then moves to WaitFinish.
		float elapsed = (Time.time - m_startSec) / DISAPPEAR_BG_SEC;
		if (1.0f <= elapsed) {
			elapsed = 1.0f;

			Core.Backstage.TalkText.Confirm();
			m_reqFinish = true;
			m_state = State.WaitFinish;
		}
	}

	private void WaitFinishStep() {
	}

	public override void OnTouchTriggerCB(TouchField touchField) {
	}
	public override void OnTouchPressCB(TouchField touchField, bool permitVoice) {
	}
	public override void OnTouchReleaseCB(TouchField touchField) {
	}
}
