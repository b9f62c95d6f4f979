/*
 * Runs one round of touch targets. Start clears every touch field and builds the order of good and
 * bad targets. Each Update advances all thrown targets and, while the round is active, throws the
 * next target onto a free non-eye field after each interval. The round fails as soon as a good
 * target expires untouched or a bad target is touched, and succeeds once every target is thrown
 * and every good one was touched. On finishing, all targets are stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * 判定ネタのまとめ
 */
public class TouchGroup
{
	// ステート
	private enum State
	{
		Active,
		Finish,
	}

	public void Start (SkinshipCore core, int norm, int badRatio, float intervalSec, float goodLifeTime, float badLifeTime)
	{
		m_core = core;
		m_norm = norm;
		m_intervalSec = intervalSec;
		m_goodLifeTime = goodLifeTime;
		m_badLifeTime = badLifeTime;
		// Backdated by one interval so the first target is thrown on the first update.
		m_startSec = Time.time - intervalSec;
		m_readyFieldIdx = 0;
		m_fields = new List<LimitedTouchField> ();
		m_fieldIsGood = new List<bool> ();
		m_state = State.Active;

		// タッチフィールドを全て消す
		foreach (TouchField field in core.Backstage.TouchFields) {
			field.SetTouchable (false);
		}

		// 判定ネタを発射するリストを作る
		for (int idx = 0; idx < norm; idx++) {
			// Range(0,100) gives 0..99, so a bad target is inserted before a good one with chance
			// (badRatio+1)/100. None is placed before the last good one, so the list ends with a
			// good target and holds exactly norm good ones.
			if (idx < norm - 1 && UnityEngine.Random.Range (0, 100) <= badRatio) {
				m_fieldIsGood.Add (false);
			}
			m_fieldIsGood.Add (true);
		}
	}

	public void Update ()
	{
		foreach (LimitedTouchField field in m_fields) {
			field.Update ();
		}
		switch (m_state) {
		case State.Active:
			ActiveStep ();
			break;
		default:
			break;
		}
	}

	private void ActiveStep ()
	{
		// 判定ネタを発射する
		float sec = Time.time;
		if (m_readyFieldIdx < m_fieldIsGood.Count) {
			if (sec - m_startSec >= m_intervalSec) {
				// 空いているタッチフィールドを探す
				// 空きが無ければnullのまま
				TouchField touchField = null;
				// Fields are tried in random order and the first inactive non-eye one is taken. If
				// none is free the timer is left as is, so the throw is retried next frame.
				int[] movingPos = SkinshipUtil.GetShuffledList (m_core.Backstage.TouchFields.Length);
				for (int typeIdx = 0; typeIdx < movingPos.Length; typeIdx++) {
					// 目は除外する
					TouchField field = m_core.Backstage.TouchFields [movingPos [typeIdx]];
					if (field.FieldKind == L2dDefinition.TouchFieldKind.Eye) {
						continue;
					}
					if (!field.IsActive) {
						touchField = field;
						break;
					}
				}

				// 空いているスロットへ判定ネタを発射する
				if (touchField != null) {
					LimitedTouchField thrownField;
					if (m_fieldIsGood [m_readyFieldIdx]) {
						thrownField = new GoodTouchField (m_core, this, touchField, m_goodLifeTime);
					} else {
						thrownField = new BadTouchField (m_core, this, touchField, m_badLifeTime);
					}
					m_fields.Add (thrownField);
					thrownField.Start ();
					m_startSec = sec;
					m_readyFieldIdx++;
				}
			}
		}

		// 終了判定
		m_succeed = true;
		bool failed = false;
		bool isFire = true;
		m_numSucceeds = 0;
		LimitedTouchField lastField = null;	// 最後に発生したネタ(グループの挙動検知用)
		foreach (LimitedTouchField field in m_fields) {
			if (field is GoodTouchField) {
				if (field.IsFinish) {
					if (field.IsTouched) {
						m_numSucceeds++;
					} else {
						failed = true;
						break;
					}
				} else {
					// isFire stays true only if no good target is still running; lastField ends up
					// as the last running good target in throw order.
					isFire = false;
					lastField = field;
				}
			} else if (field is BadTouchField) {
				if (field.IsTouched) {
					failed = true;
					break;
				}
			}
		}
		if (failed) {
			m_succeed = false;
			m_state = State.Finish;
		} else if (m_numSucceeds == Norm - 1) {
			// 最後のネタだけに注目させる
			if (TouchTrigger && lastField != null) {
				lastField.SetEffect (m_core.Backstage.Eff014);
			}
		} else if (isFire && m_fields.Count == m_fieldIsGood.Count) {
			m_state = State.Finish;
		}
		// グループが終了するならば判定エリアを始末する
		if (IsFinish) {
			foreach (LimitedTouchField field in m_fields) {
				field.Stop ();
			}
		}
		// タッチは1フレームで終わり
		if (TouchTrigger) {
			TouchTrigger = false;
		}
	}

	public bool IsFinish {
		get { return m_state == State.Finish; }
	}
	public bool Succeed {
		get { return m_succeed; }
	}
	public int Norm {
		get { return m_norm; }
	}
	public int NumSuccceeds {
		get { return m_numSucceeds; }
	}
	public bool TouchTrigger {
		get { return m_touchTrigger; }
		set { m_touchTrigger = value; }
	}

	private State m_state;

	private SkinshipCore m_core;
	private List<LimitedTouchField> m_fields;
	private List<bool> m_fieldIsGood;
	private float m_intervalSec;
	private int m_readyFieldIdx;
	private float m_goodLifeTime;
	private float m_badLifeTime;

	protected float m_startSec;
	protected int m_norm;
	protected int m_numSucceeds;
	protected bool m_succeed;
	protected bool m_touchTrigger;
}
