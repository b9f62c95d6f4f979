/*
 * Runs the reach stage as a per-frame state machine. First a whisper line picked via the
 * friendship level plays, then a white fade-out and fade-in during which the model's distance
 * level is set. After that come repeated touch rounds driven by TouchGroup. A round's result bumps
 * the success or fail counter and plays a success or fail reaction. Next comes WaitReaction, which
 * waits for the voice to end. If the success counter is full it sets m_nextSequence to 3;
 * otherwise the next round begins. At the start of each round, a full fail counter sets
 * m_nextSequence to 4 instead.
 */
using System;
using UnityEngine;

public class SkinshipReachSequence : SkinshipSequence
{
	private const int NORM = 5;
	private const int BAD_RATIO = 3;
	private const float KEEP_SEC = 1.75f;
	private const float DELAY_INTERVAL_SEC = 0.6f;
	private const float DISTANCE_INIT_WEIGHT = 0.0f;

	public enum State
	{
		InitWhisp,
		Whisp,
		Translation,
		PostTranslation,
		InitTouchable,
		StartTouchable,
		Touchable,
		CountEffect,
		CheckTouch,
		WaitReaction,
		WaitFinish,
	}

	private State m_state;
	/// <summary>
	/// Last field reported by OnTouchTriggerCB, whose TouchPos places the success effect.
	/// </summary>
	private TouchField m_curTouchField;
	private bool m_resetByTimeOut;
	private bool m_showTimeLimit;
	/// <summary>
	/// Orders of reaction indices; each cursor wraps modulo the list length, so with 3 entries
	/// cursor value 4 reads slot 4 % 3 = 1.
	/// </summary>
	private int[] m_successReactionIdxs;
	private int m_successReactionCurIdx;
	private int[] m_failReactionIdxs;
	private int m_failReactionCurIdx;
	private TouchGroup m_touchGrp;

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
		m_state = State.InitWhisp;
		m_curTouchField = null;
		// A fresh TouchGroup is made each time the sequence starts.
		m_touchGrp = new TouchGroup();
	}

	public override void Update()
	{
		base.Update();
		switch (m_state)
		{
		case State.InitWhisp: InitWhispStep(); break;
		case State.Whisp: WhispStep(); break;
		case State.Translation: TranslationStep(); break;
		case State.PostTranslation: PostTranslationStep(); break;
		case State.InitTouchable: InitTouchableStep(); break;
		case State.StartTouchable: StartTouchableStep(); break;
		case State.Touchable: TouchableStep(); break;
		case State.CountEffect: break;
		case State.CheckTouch: break;
		case State.WaitReaction: WaitReactionStep(); break;
		case State.WaitFinish: WaitFinishStep(); break;
		default: DebugUtil.LogError("Invalide state: " + m_state); break;
		}
	}

	void InitWhispStep()
	{
		Core.Backstage.TalkText.SetFrameVisibility(true);
		Core.Backstage.TalkText.SetTouchable(true);
		Core.Backstage.TalkText.SetFrameSSVisibility(false);
		Core.Backstage.TalkText.SetTalkColor(ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_BROWN);
		Core.Backstage.TalkText.Hide(true);
		var reaction = Core.Backstage.Reaction.Data;
		var entries = reaction.normalMode.next;
		int friendshipLv = (int)Core.Backstage.FriendshipLv;
		// The returned value indexes the normal-mode next entries, which have entries.Length
		// items.
		int curEntryIdx = SkinshipUtil.GetScatteringFriendshipLv(Core, friendshipLv, entries.Length);
		var entry = entries[curEntryIdx];
		SetReaction(entry);
		m_state = State.Whisp;
	}

	void WhispStep()
	{
		if (Core.Backstage.TalkText.IsFinish() == false)
		{
			return;
		}
		// The whisper's text must finish before the fade-out, and TranslationStep then waits for
		// both the fade and the text transition.
		Core.Backstage.Fade.FadeOut(0.5f, FadeController.Type.White);
		Core.Backstage.Sound.PlaySe("SE_SK_LAST_GO", 0.0f);
		Core.Backstage.TalkText.SetTouchable(false);
		Core.Backstage.TalkText.Hide(false);
		m_state = State.Translation;
	}

	void TranslationStep()
	{
		if (Core.Backstage.Fade.IsFading() == true)
		{
			return;
		}
		if (Core.Backstage.TalkText.IsTransitioning() == true)
		{
			return;
		}
		// This runs while the screen is fully white, between the fade-out and the following
		// fade-in.
		Core.Backstage.L2dModel.SetDistanceLvWithWeight(L2dDefinition.DistanceLv.Far, L2dDefinition.DistanceLv.Nearest, DISTANCE_INIT_WEIGHT);
		Core.Backstage.TalkText.SetFrameVisibility(false);
		Core.Backstage.WhitePlane.renderer.enabled = true;
		Core.Backstage.Fade.FadeIn(0.5f, FadeController.Type.White);
		m_state = State.PostTranslation;
	}

	void PostTranslationStep()
	{
		if (Core.Backstage.Fade.IsFading() == true)
		{
			return;
		}
		m_state = State.InitTouchable;
	}

	void InitTouchableStep()
	{
		var basicItem = Core.Backstage.Basic.Item;
		// This replaces the normal-mode norms set by the opening with the reach values.
		Core.Backstage.NmlSuccessCnt.Init(basicItem.reachClearNorm);
		Core.Backstage.NmlFailCnt.Init(basicItem.reachMissCount);
		Core.Backstage.InitTouchFields();
		Core.Backstage.NmlSuccessCntPanel.BringIn();
		Core.Backstage.NmlFailCntPanel.BringIn();
		Core.Backstage.TalkText.SetFrameSSVisibility(true);
		Core.Backstage.TalkText.SetTalkColor(ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_WHITE);
		Core.Backstage.L2dModel.SetEyeExpression("A");
		Core.Backstage.L2dModel.SetMouthExpression("A");
		Core.Backstage.L2dModel.SetOneShotMotion(100);
		var reaction = Core.Backstage.Reaction.Data;
		// The index lists are sized to the success and fail entry counts and built once per stage,
		// and both cursors restart at 0.
		m_successReactionIdxs = SkinshipUtil.GetShuffledList(reaction.reachMode.success.Length);
		m_successReactionCurIdx = 0;
		m_failReactionIdxs = SkinshipUtil.GetShuffledList(reaction.reachMode.fail.Length);
		m_failReactionCurIdx = 0;
		m_state = State.StartTouchable;
	}

	void StartTouchableStep()
	{
		// Checked at the start of each round, so a failure that fills the counter still plays its
		// reaction before the stage ends.
		if (Core.Backstage.NmlFailCnt.IsFullCount == true)
		{
			// Icons of touch fields 0 to 5 are hidden.
			for (int i = 0; i < 6; ++i)
			{
				Core.Backstage.TouchFields[i].HideIcon();
			}
			m_nextSequence = 4;
			m_state = State.WaitFinish;
			return;
		}
		var basicItem = Core.Backstage.Basic.Item;
		// Every round uses the reach parameters from the basic data.
		m_touchGrp.Start(Core, basicItem.reachSetNorm, basicItem.reachBadRatio, basicItem.reachShowInterval, basicItem.reachGoodLifeTime, basicItem.reachBadLifeTime);
		m_state = State.Touchable;
	}

	void TouchableStep()
	{
		m_touchGrp.Update();
		if (m_touchGrp.IsFinish == true)
		{
			var reaction = Core.Backstage.Reaction.Data;
			SkinshipReaction.Entry[] entries = null;
			int entryIdx = 0;
			if (m_touchGrp.Succeed == true)
			{
				Core.Backstage.NmlSuccessCnt.IncCount(Core, Core.Backstage.Eff002);

				var eff006 = Core.Backstage.Eff006;
				if (eff006 != null)
				{
					eff006.transform.parent = Camera.main.gameObject.transform;
					eff006.transform.position = new Vector3(m_curTouchField.TouchPos.x, m_curTouchField.TouchPos.y, 0.0f);
					var particle = eff006.GetComponent<ParticleSystem>();
					particle.Play();
				}
				Core.Backstage.Sound.PlaySe("SE_SK_HEART_BAN", 0.0f);
				entries = reaction.reachMode.success;
				if (m_successReactionIdxs != null)
				{
					// If the index list is null, entryIdx stays 0 and the first entry is used.
					entryIdx = m_successReactionIdxs[m_successReactionCurIdx++ % m_successReactionIdxs.Length];
				}
			}
			else
			{
				IncFailCount();
				Core.Backstage.Sound.PlaySe("SE_SK_NORM_S_HEART", 0.0f);
				entries = reaction.reachMode.fail;
				if (m_failReactionIdxs != null)
				{
					entryIdx = m_failReactionIdxs[m_failReactionCurIdx++ % m_failReactionIdxs.Length];
				}
			}
			if (entries != null)
			{
				var entry = entries[entryIdx];
				SetReaction(entry);
			}
			m_state = State.WaitReaction;
		}
	}

	void WaitReactionStep()
	{
		// The next round or the end of the stage waits until the reaction voice stops.
		if (Core.Backstage.Sound.IsPlayVoice() == true)
		{
			return;
		}
		// Success is tested only after the reaction ends, so the final success reaction always
		// plays in full.
		if (Core.Backstage.NmlSuccessCnt.IsFullCount == true)
		{
			Core.Backstage.NmlSuccessCntPanel.Dismiss();
			Core.Backstage.NmlFailCntPanel.Dismiss();
			m_nextSequence = 3;
			m_state = State.WaitFinish;
			return;
		}
		m_state = State.StartTouchable;
	}

	void WaitFinishStep()
	{
		/* NOP */
	}

	public override void OnTouchTriggerCB(TouchField touchField)
	{
		// Only the field is stored here; TouchableStep reads it when a round succeeds.
		m_curTouchField = touchField;
	}

	public override void OnTouchPressCB(TouchField touchField, bool permitVoice)
	{
		/* NOP */
	}

	public override void OnTouchReleaseCB(TouchField touchField)
	{
		/* NOP */
	}

	void IncFailCount()
	{
		// Each failure passes Eff013 to the fail counter.
		Core.Backstage.NmlFailCnt.IncCount(Core, Core.Backstage.Eff013);
	}
}
