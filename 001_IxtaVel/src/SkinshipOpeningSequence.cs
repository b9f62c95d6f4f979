/*
 * Runs the opening of a session as a per-frame state machine. InitStep prepares the screen, starts
 * the info window fade-in, and requests the basic and reaction data. The sequence then waits for
 * the fade-in, for the basic data and every reaction entry to be preloaded, and for a touch before
 * fading the window out. After every step, LoadReactionArgs preloads one reaction entry's motion
 * and lip-sync, and the last step initialises the counters and sets m_nextSequence to 1.
 */
using System;
using UnityEngine;

class SkinshipOpeningSequence : SkinshipSequence
{
	private const float APPEAR_BG_SEC = 1.0f;

	enum State
	{
		Init,
		Appear,
		WaitConfirm,
		Disappear,
		AppearBg,
		WaitFinish,
	}

	private State m_state;
	/// <summary>
	/// Index of the next reaction entry to preload; it equals the entry count once all are done.
	/// </summary>
	private int m_reactionLoadIdx;

	public override void Init(SkinshipCore core)
	{
		base.Init(core);
		/* NOP */
	}

	public override void Term()
	{
		base.Term();
		/* NOP */
	}

	public override void Start()
	{
		base.Start();
		/* NOP */
	}

	public override void Update()
	{
		base.Update();
		switch (m_state)
		{
		case State.Init: InitStep(); break;
		case State.Appear: AppearStep(); break;
		case State.WaitConfirm: WaitConfirmStep(); break;
		case State.Disappear: DisappearStep(); break;
		case State.AppearBg: AppearBgStep(); break;
		case State.WaitFinish: WaitFinishStep(); break;
		default: DebugUtil.LogError("Invalide state: " + m_state); break;
		}
		// This runs after the switch, so preloading can start in the same frame that InitStep
		// moves to Appear.
		LoadReactionArgs();
	}

	void InitStep()
	{
		// A zero duration applies the fade-in at once.
		Core.Backstage.Fade.FadeIn(0.0f, FadeController.Type.White);
		Core.Backstage.TalkText.SetFrameVisibility(false);
		Core.Backstage.TitleLabel.BringIn();
		Core.Backstage.OpeningInfoUIs.Appear();
		Core.Backstage.Basic.Load();
		Core.Backstage.Reaction.Load(Core.Backstage.L2dModel.CharaId);
		m_reactionLoadIdx = 0;
		Core.Backstage.ReqPlayBgm("BGM_05");
		m_state = State.Appear;
	}

	void AppearStep()
	{
		if (Core.Backstage.OpeningInfoUIs.IsFinish() == false)
		{
			return;
		}
		Core.Backstage.TalkManager.SetName(-1, "", false);
		Core.Backstage.TalkManager.SetText("", 0, -1, true, "", -1);
		m_state = State.WaitConfirm;
	}

	void WaitConfirmStep()
	{
		if (Core.Backstage.Basic.IsLoading() == true)
		{
			return;
		}
		// The sequence holds here until LoadReactionArgs has walked every reaction entry.
		if (m_reactionLoadIdx < Core.Backstage.Reaction.GetAllEntries().Length)
		{
			return;
		}
		bool touched = false;
		// Any finger on screen counts; touch-field callbacks are no-ops in this sequence.
		if (Input.touchCount >= 1)
		{
			touched = true;
		}
		if (touched == false)
		{
			return;
		}
		Core.Backstage.OpeningInfoUIs.Disappear();
		m_state = State.Disappear;
	}

	void DisappearStep()
	{
		if (Core.Backstage.OpeningInfoUIs.IsFinish() == false)
		{
			return;
		}
		m_state = State.AppearBg;
	}

	void AppearBgStep()
	{
		InitOnce();
		Core.Backstage.TitleLabel.Dismiss();
		// m_nextSequence is inherited from SkinshipSequence; WaitFinishStep does nothing, so the
		// state machine stays parked afterwards.
		m_nextSequence = 1;
		m_state = State.WaitFinish;
	}

	void WaitFinishStep()
	{
		/* NOP */
	}

	public override void OnTouchTriggerCB(TouchField touchField)
	{
		/* NOP */
	}

	public override void OnTouchPressCB(TouchField touchField, bool permitVoice)
	{
		/* NOP */
	}

	public override void OnTouchReleaseCB(TouchField touchField)
	{
		/* NOP */
	}

	void InitOnce()
	{
		var basicItem = Core.Backstage.Basic.Item;
		// The counters use the normal-mode norm and miss count from the basic data.
		Core.Backstage.NmlSuccessCnt.Init(basicItem.normalClearNorm);
		Core.Backstage.NmlFailCnt.Init(basicItem.normalMissCount);
	}

	public void LoadReactionArgs()
	{
		// This relies on enum order, since only Init precedes Appear, so nothing is preloaded
		// before InitStep has requested the reaction load.
		if (m_state < State.Appear)
		{
			return;
		}

		if (Core.Backstage.Reaction.IsLoading() == true)
		{
			return;
		}
		var entries = Core.Backstage.Reaction.GetAllEntries();
		if (m_reactionLoadIdx >= entries.Length)
		{
			return;
		}

		// The post-increment advances by one entry per call, so N entries take N frames once
		// loading is done.
		var entry = entries[m_reactionLoadIdx++];
		Core.Backstage.L2dModel.LoadMotion(entry.motion);
		Core.Backstage.TalkManager.LoadLipSync(entry.sound);
	}
}
