/*
 * Abstract base for skinship sequences. Init binds the core and clears the finish request and
 * next-sequence index, and subclasses react to the three touch callbacks. The owner polls
 * QueryFinish and GetNextSeq, and SetReaction applies a loaded reaction entry to the model and the
 * talk window.
 */
using UnityEngine;

public abstract class SkinshipSequence
{
protected SkinshipCore m_core;
protected bool m_reqFinish;
/// <summary>
/// -1 means no following sequence has been chosen.
/// </summary>
protected int m_nextSequence = -1;

// コンストラクタ
protected SkinshipSequence ()
{
}

// プロパティ
public virtual SkinshipCore Core {
	get { return m_core; }
}

// 公開API
public virtual void Init (SkinshipCore core)
{
	m_core = core;
	m_nextSequence = -1;
	m_reqFinish = false;
}
public virtual void Term ()
{
	m_core = null;
	m_nextSequence = -1;
	m_reqFinish = false;
}
public virtual void Start ()
{}
public virtual void Update ()
{}
public virtual bool QueryFinish ()
{
	return m_reqFinish;
}
public virtual int GetNextSeq ()
{
	return m_nextSequence;
}
public virtual void ResetNextSeq ()
{
	m_nextSequence = -1;
}

public abstract void OnTouchTriggerCB (TouchField touchField);
public abstract void OnTouchPressCB (TouchField touchField, bool permitVoice);
public abstract void OnTouchReleaseCB (TouchField touchField);

protected void SetReaction (SkinshipReaction.Entry entry)
{
	int charaId = Core.Backstage.L2dModel.CharaId;

	Core.Backstage.L2dModel.SetEyeExpression (entry.eye);
	Core.Backstage.L2dModel.SetMouthExpression (entry.mouth);
	Core.Backstage.L2dModel.SetOneShotMotion (entry.motion);
	Core.Backstage.L2dModel.SetCheekBrush (entry.cheek);
	Core.Backstage.L2dModel.SetEyeOpen (entry.eyeopen);

	// The speaker name is set to the character only while the talk frame is visible; otherwise -1
	// is passed with an empty name.
	if (Core.Backstage.TalkText.GetFrameVisibility ()) {
		Core.Backstage.TalkManager.SetName (charaId, string.Empty, false);
	} else {
		Core.Backstage.TalkManager.SetName (-1, string.Empty, false);
	}

	Core.Backstage.TalkManager.SetText (entry.word, 0, -1, true, entry.sound, charaId);
}
}
