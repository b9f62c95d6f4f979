/*
 * Three classes drive touch-based interaction with a model. SkinshipHeavenSequence plays a whisper
 * line and a white fade, then opens a timed phase. In that phase presses and releases throttle
 * heart effects and voice reactions, tint the model and pull it closer, and when the time limit
 * passes it sets m_nextSequence to 4. SkinshipNormalCount builds a row of five icons that light up
 * one by one as a counter. SkinshipNormalSequence runs TouchGroup rounds and feeds their outcome
 * into success and fail counters; a full fail counter sets next sequence 4 and a full success
 * counter sets 2. Each sequence's Update advances a state enum by one step per call, and the touch
 * callbacks act only in the states they check.
 */
using UnityEngine;

internal class SkinshipHeavenSequence : SkinshipSequence
{
	/// <summary>
	/// States are visited in declared order; each step method sets the next state itself once its
	/// wait condition holds.
	/// </summary>
	private enum State
	{
		InitWhisp,
		Whisp,
		Translation,
		PostTranslation,
		InitTouchable,
		Touchable
	}

	private const int BONUS_TIME_RATIO = 5;

	private const float BONUS_ANIM_TIME = 3f;

	private const float BONUS_ANIM_SCALE = 4f;

	private const float TRANSLATION_TIME = 1.5f;

	private const float DISTANCE_INIT_WEIGHT = 0.1f;

	private const float FACE_ANGLE_ACCEL = 0.001f;

	private const float FACE_ANGLE_DEC_VELOCITY = 0.05f;

	private State m_state;

	private float m_startTime;

	/// <summary>
	/// Start and end weights for LerpDistance. 0.1 matches the weight TranslationStep sets, so the
	/// first interpolation begins with no jump.
	/// </summary>
	private float m_oldDistWeight = 0.1f;

	private float m_newDistWeight = 0.1f;

	private GameObject m_bonusText;

	private float m_bonusTime;

	private bool m_callFadeOut;

	/// <summary>
	/// Time of the last press reaction, or of the touch trigger. A press reaction fires only when
	/// more than 2 s have passed since this time.
	/// </summary>
	private float m_sec4Press;

	/// <summary>
	/// Time of the last release reaction, or of the last press reaction. A release reaction fires
	/// only when more than 1 s have passed since this time.
	/// </summary>
	private float m_sec4Release;

	private int[] m_holdIdxs;

	private int m_holdPtr;

	private int[] m_releaseIdxs;

	private int m_releasePtr;

	/// <summary>
	/// Counts ComeClose calls. It drives the tint and the distance target, and both saturate at 32
	/// touches.
	/// </summary>
	private int m_numTouches;

	private float m_faceAngleWeight;

	private float m_faceAngleVelocity;

	/// <summary>
	/// Set while the face lockon is running, so StartFaceLockon is called only on the first frame
	/// of each hold.
	/// </summary>
	private bool m_faceLockingOn;

	/// <summary>
	/// Particle object that follows the finger during a press. Null when no star is running.
	/// </summary>
	private GameObject m_effStar;

	/// <summary>
	/// Ranges over 0..1. ComeClose sets it to 0 and LerpDistance adds 0.1 per call.
	/// </summary>
	private float m_lerpProgress;

	/// <summary>
	/// Each table has a list from GetShuffledList sized to it, plus a running counter. The counter
	/// is taken modulo the list length, so reactions cycle through the list and wrap around.
	/// </summary>
	private int[] m_holdHeadReactionIdxs;

	private int m_holdHeadReactionCurIdx;

	private int[] m_holdMouthReactionIdxs;

	private int m_holdMouthReactionCurIdx;

	private int[] m_holdBodyReactionIdxs;

	private int m_holdBodyReactionCurIdx;

	private int[] m_holdArmReactionIdxs;

	private int m_holdArmReactionCurIdx;

	private int[] m_releaseHeadReactionIdxs;

	private int m_releaseHeadReactionCurIdx;

	private int[] m_releaseMouthReactionIdxs;

	private int m_releaseMouthReactionCurIdx;

	private int[] m_releaseBodyReactionIdxs;

	private int m_releaseBodyReactionCurIdx;

	private int[] m_releaseArmReactionIdxs;

	private int m_releaseArmReactionCurIdx;

	public override void Init(SkinshipCore core)
	{
		base.Init(core);
	}

	public override void Term()
	{
		base.Term();
	}

	public override void Start()
	{
		base.Start();
		// The lists and counters are rebuilt on every Start, so each run begins a fresh cycle.
		SkinshipReaction.Root data = base.Core.Backstage.Reaction.Data;
		m_holdHeadReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.holdHead.Length);
		m_holdHeadReactionCurIdx = 0;
		m_holdMouthReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.holdMouth.Length);
		m_holdMouthReactionCurIdx = 0;
		m_holdBodyReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.holdBody.Length);
		m_holdBodyReactionCurIdx = 0;
		m_holdArmReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.holdArm.Length);
		m_holdArmReactionCurIdx = 0;
		m_releaseHeadReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.releaseHead.Length);
		m_releaseHeadReactionCurIdx = 0;
		m_releaseMouthReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.releaseMouth.Length);
		m_releaseMouthReactionCurIdx = 0;
		m_releaseBodyReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.releaseBody.Length);
		m_releaseBodyReactionCurIdx = 0;
		m_releaseArmReactionIdxs = SkinshipUtil.GetShuffledList(data.heavenMode.releaseArm.Length);
		m_releaseArmReactionCurIdx = 0;
		m_callFadeOut = false;
		m_numTouches = 0;
		m_state = State.InitWhisp;
	}

	public override void Update()
	{
		base.Update();
		switch (m_state)
		{
		default:
			DebugUtil.LogError("Invalid state: " + m_state);
			break;
		case State.InitWhisp:
			InitWhispStep();
			break;
		case State.Whisp:
			WhispStep();
			break;
		case State.Translation:
			TranslationStep();
			break;
		case State.PostTranslation:
			PostTranslationStep();
			break;
		case State.InitTouchable:
			InitTouchableStep();
			break;
		case State.Touchable:
			TouchableStep();
			break;
		}
	}

	private void InitWhispStep()
	{
		base.Core.Backstage.TalkText.SetFrameVisibility(true);
		base.Core.Backstage.TalkText.SetTouchable(true);
		base.Core.Backstage.TalkText.SetFrameSSVisibility(false);
		base.Core.Backstage.TalkText.SetTalkColor(ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_BROWN);
		base.Core.Backstage.TalkText.Hide(true);
		SkinshipReaction.Root data = base.Core.Backstage.Reaction.Data;
		SkinshipReaction.Entry[] next = data.reachMode.next;
		// The friendship level and next.Length go to GetScatteringFriendshipLv, and its result
		// indexes next directly.
		int friendshipLv = (int)base.Core.Backstage.FriendshipLv;
		int scatteringFriendshipLv = SkinshipUtil.GetScatteringFriendshipLv(base.Core, friendshipLv, next.Length);
		SkinshipReaction.Entry entry = next[scatteringFriendshipLv];
		SetReaction(entry);
		// The limit is in seconds. m_startTime is set again in InitTouchableStep, so the countdown
		// really starts when touching opens.
		m_bonusTime = (float)base.Core.Backstage.Basic.Item.heavenTimeLimit;
		m_startTime = Time.time;
		m_state = State.Whisp;
	}

	private void WhispStep()
	{
		// Waits for the whisper text to finish, then starts a 0.5 s white fade-out and hides the
		// talk text.
		if (base.Core.Backstage.TalkText.IsFinish())
		{
			base.Core.Backstage.Fade.FadeOut(0.5f, FadeController.Type.White);
			base.Core.Backstage.Sound.PlaySe("SE_SK_LAST_GO");
			base.Core.Backstage.TalkText.SetTouchable(false);
			base.Core.Backstage.TalkText.Hide(false);
			m_state = State.Translation;
		}
	}

	private void TranslationStep()
	{
		// Waits until both the fade and the talk text transition have ended. Changing the distance
		// and fog behind the full white keeps the switch out of view.
		if (!base.Core.Backstage.Fade.IsFading() && !base.Core.Backstage.TalkText.IsTransitioning())
		{
			base.Core.Backstage.L2dModel.SetDistanceLvWithWeight(L2dDefinition.DistanceLv.Far, L2dDefinition.DistanceLv.Nearest, 0.1f);
			base.Core.Backstage.TalkText.SetFrameVisibility(false);
			base.Core.Backstage.ScrFog.renderer.enabled = true;
			base.Core.Backstage.Fade.FadeIn(0.5f, FadeController.Type.White);
			m_state = State.PostTranslation;
		}
	}

	private void PostTranslationStep()
	{
		// Touching opens only after the fade-in has finished.
		if (!base.Core.Backstage.Fade.IsFading())
		{
			m_state = State.InitTouchable;
		}
	}

	private void InitTouchableStep()
	{
		TouchField[] touchFields = base.Core.Backstage.TouchFields;
		// Every field is set to report success and to take direct touches instead of icon queries.
		foreach (TouchField touchField in touchFields)
		{
			touchField.SetResult(SkinshipDefinition.TouchResult.Succeed);
			touchField.SetTouchMethod(queryFromIcon: false);
			touchField.SetTouchable(touchable: true);
			touchField.QueryFromIcon = false;
		}
		base.Core.Backstage.TalkText.SetFrameSSVisibility(true);
		base.Core.Backstage.TalkText.SetTalkColor(ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_PINK);
		base.Core.Backstage.Sound.StopBgm(2f);
		base.Core.Backstage.ReqPlayBgm("BGM_06");
		base.Core.Backstage.TouchOK.BringIn();
		m_startTime = Time.time;
		m_state = State.Touchable;
	}

	private void TouchableStep()
	{
		// While mouse button 0 is held, the face follows the pointer. EndFaceLockon is called on
		// every frame without the button.
		if (Input.GetMouseButton(0))
		{
			if (!m_faceLockingOn)
			{
				base.Core.Backstage.L2dModel.StartFaceLockon();
				m_faceLockingOn = true;
			}
			base.Core.Backstage.L2dModel.SetFaceLockonTarget((Vector2)Input.mousePosition);
		}
		else
		{
			base.Core.Backstage.L2dModel.EndFaceLockon();
			m_faceLockingOn = false;
		}
		// Runs every frame so a distance target set by ComeClose is reached over about 10 frames.
		LerpDistance();
		// num is the elapsed time and num2 the time left. Example: with a limit of 30 and 25.5
		// elapsed, num2 is 4.5, which is at most 5, so a 6 s white fade-out starts once. At 30
		// elapsed the star stops and the next sequence is set.
		float num = Time.time - m_startTime;
		float num2 = m_bonusTime - num;
		if (num >= m_bonusTime)
		{
			num2 = 0f;
			if (m_effStar != null)
			{
				m_effStar.GetComponent<ParticleSystem>().Stop();
				m_effStar = null;
			}
			// m_state is left unchanged, so this branch runs again on every later frame.
			m_nextSequence = 4;
		}
		else if (num2 <= 5f && !m_callFadeOut)
		{
			base.Core.Backstage.Fade.FadeOut(6f, FadeController.Type.White);
			m_callFadeOut = true;
		}
	}

	public override void OnTouchTriggerCB(TouchField touchField)
	{
		if (m_state == State.Touchable)
		{
			// Pressing restarts the 2 s press throttle. Example: a trigger at t=10 gives the first
			// press reaction after t=12, and the next after t=14.
			m_sec4Press = Time.time;
		}
	}

	public override void OnTouchPressCB(TouchField touchField, bool permitVoice)
	{
		if (m_state != State.Touchable)
		{
			return;
		}
		Vector2 touchPos = touchField.TouchPos;
		// The star is taken and started on the first press. After that it only moves to the touch
		// position.
		if (m_effStar == null)
		{
			m_effStar = m_core.Backstage.Eff012;
			if (m_effStar != null)
			{
				m_effStar.transform.position = touchPos;
				m_effStar.GetComponent<ParticleSystem>().startDelay = Time.deltaTime;
				m_effStar.GetComponent<ParticleSystem>().Play();
				base.Core.Backstage.Sound.PlaySe("SE_SK_TOUCH");
			}
		}
		else
		{
			m_effStar.transform.position = touchPos;
		}
		// If the finger has slid out of the pressed field, the first field of another kind under
		// the finger takes over. If there is none, the callback ends after moving the star.
		if (!touchField.Contains(touchPos))
		{
			TouchField touchField2 = null;
			TouchField[] touchFields = base.Core.Backstage.TouchFields;
			foreach (TouchField touchField3 in touchFields)
			{
				if (touchField3.FieldKind != touchField.FieldKind && touchField3.Contains(touchPos))
				{
					touchField2 = touchField3;
					break;
				}
			}
			if (touchField2 != null)
			{
				touchField = touchField2;
			}
			else
			{
				return;
			}
		}
		// Heart effect, sound and ComeClose fire once per throttle window. A voice reaction is
		// added only when no voice is already playing.
		if (!(Time.time - m_sec4Press <= 2f))
		{
			m_sec4Press = Time.time;
			m_sec4Release = Time.time;
			ComeClose();
			GameObject eff = base.Core.Backstage.Eff000;
			if (eff != null)
			{
				eff.transform.parent = Camera.main.gameObject.transform;
				eff.transform.position = new Vector3(touchPos.x, touchPos.y, 0f);
				eff.GetComponent<ParticleSystem>().Play();
			}
			base.Core.Backstage.Sound.PlaySe("SE_SK_LAST_HEART");
			if (!base.Core.Backstage.Sound.IsPlayVoice())
			{
				SkinshipReaction.Root data = base.Core.Backstage.Reaction.Data;
				SkinshipReaction.Entry[] array = null;
				int[] array2 = null;
				int num = 0;
				// Eye uses the head tables. Both arms share the arm tables.
				switch (touchField.FieldKind)
				{
				default:
					DebugUtil.LogError("Invalid field kind: " + touchField.FieldKind);
					break;
				case L2dDefinition.TouchFieldKind.Head:
					array = data.heavenMode.holdHead;
					array2 = m_holdHeadReactionIdxs;
					num = m_holdHeadReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.Eye:
					array = data.heavenMode.holdHead;
					array2 = m_holdHeadReactionIdxs;
					num = m_holdHeadReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.Mouth:
					array = data.heavenMode.holdMouth;
					array2 = m_holdMouthReactionIdxs;
					num = m_holdMouthReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.Body:
					array = data.heavenMode.holdBody;
					array2 = m_holdBodyReactionIdxs;
					num = m_holdBodyReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.LeftArm:
					array = data.heavenMode.holdArm;
					array2 = m_holdArmReactionIdxs;
					num = m_holdArmReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.RightArm:
					array = data.heavenMode.holdArm;
					array2 = m_holdArmReactionIdxs;
					num = m_holdArmReactionCurIdx++;
					break;
				}
				// The counter was post-incremented, so the first reaction uses position 0.
				// Example: with 3 entries and a counter of 4, position 1 of the shuffled list
				// gives the entry index.
				if (array2 != null)
				{
					num = array2[num % array2.Length];
				}
				if (array != null)
				{
					SkinshipReaction.Entry reaction = array[num];
					SetReaction(reaction);
				}
			}
		}
	}

	public override void OnTouchReleaseCB(TouchField touchField)
	{
		if (m_state != State.Touchable)
		{
			return;
		}
		Vector2 touchPos = touchField.TouchPos;
		// Same field fallback as for presses. If no other field matches, the original field is
		// kept and the callback does not end.
		if (!touchField.Contains(touchPos))
		{
			TouchField touchField2 = null;
			TouchField[] touchFields = base.Core.Backstage.TouchFields;
			foreach (TouchField touchField3 in touchFields)
			{
				if (touchField3.FieldKind != touchField.FieldKind && touchField3.Contains(touchPos))
				{
					touchField2 = touchField3;
					break;
				}
			}
			if (touchField2 != null)
			{
				touchField = touchField2;
			}
		}
		// Releasing always stops the star. It is taken again on the next press.
		if (m_effStar != null)
		{
			m_effStar.GetComponent<ParticleSystem>().Stop();
			m_effStar = null;
		}
		if (!(Time.time - m_sec4Release <= 1f))
		{
			m_sec4Release = Time.time;
			ComeClose();
			GameObject eff = base.Core.Backstage.Eff000;
			if (eff != null)
			{
				eff.transform.parent = Camera.main.gameObject.transform;
				eff.transform.position = new Vector3(touchPos.x, touchPos.y, 0f);
				eff.GetComponent<ParticleSystem>().Play();
			}
			base.Core.Backstage.Sound.PlaySe("SE_SK_LAST_HEART");
			if (!base.Core.Backstage.Sound.IsPlayVoice())
			{
				SkinshipReaction.Root data = base.Core.Backstage.Reaction.Data;
				SkinshipReaction.Entry[] array = null;
				int[] array2 = null;
				int num = 0;
				switch (touchField.FieldKind)
				{
				default:
					DebugUtil.LogError("Invalid field kind: " + touchField.FieldKind);
					break;
				case L2dDefinition.TouchFieldKind.Head:
					array = data.heavenMode.releaseHead;
					array2 = m_releaseHeadReactionIdxs;
					num = m_releaseHeadReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.Eye:
					array = data.heavenMode.releaseHead;
					array2 = m_releaseHeadReactionIdxs;
					num = m_releaseHeadReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.Mouth:
					array = data.heavenMode.releaseMouth;
					array2 = m_releaseMouthReactionIdxs;
					num = m_releaseMouthReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.Body:
					array = data.heavenMode.releaseBody;
					array2 = m_releaseBodyReactionIdxs;
					num = m_releaseBodyReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.LeftArm:
					array = data.heavenMode.releaseArm;
					array2 = m_releaseArmReactionIdxs;
					num = m_releaseArmReactionCurIdx++;
					break;
				case L2dDefinition.TouchFieldKind.RightArm:
					array = data.heavenMode.releaseArm;
					array2 = m_releaseArmReactionIdxs;
					num = m_releaseArmReactionCurIdx++;
					break;
				}
				if (array2 != null)
				{
					num = array2[num % array2.Length];
				}
				if (array != null)
				{
					SkinshipReaction.Entry reaction = array[num];
					SetReaction(reaction);
				}
			}
		}
	}

	/// <summary>
	/// Moves 10% of the way from old to new weight per call, clamped at 1, and passes the result as
	/// the Far-to-Nearest weight.
	/// </summary>
	private void LerpDistance()
	{
		m_lerpProgress += 0.1f;
		if (m_lerpProgress > 1f)
		{
			m_lerpProgress = 1f;
		}
		float distanceWeight = Mathf.Lerp(m_oldDistWeight, m_newDistWeight, m_lerpProgress);
		base.Core.Backstage.L2dModel.SetDistanceLvWithWeight(L2dDefinition.DistanceLv.Far, L2dDefinition.DistanceLv.Nearest, distanceWeight);
	}

	/// <summary>
	/// Example: the first touch gives num = 1/32 = 0.03125, a tint of (1, 0.9875, 0.9875) and a
	/// target of 0.1 + 0.9 × 0.03125 ≈ 0.128. At 32 or more touches the tint is (1, 0.6, 0.6) and
	/// the target is 1.
	/// </summary>
	private void ComeClose()
	{
		m_numTouches++;
		float num = (float)m_numTouches / 32f;
		if (num > 1f)
		{
			num = 1f;
		}
		float num2 = 1f - num * 0.4f;
		Color color = new Color(1f, num2, num2, 1f);
		base.Core.Backstage.L2dModel.SetVerticesColor(color);
		num = 0.9f * num;
		num = 0.1f + num;
		m_lerpProgress = 0f;
		// The new lerp starts from the previous target, not from the value shown
		// mid-interpolation.
		m_oldDistWeight = m_newDistWeight;
		m_newDistWeight = num;
	}
}
/// <summary>
/// Builds five icon slots from a prefab. Slots below the max count show an empty icon until
/// IncCount lights them in order.
/// </summary>
public class SkinshipNormalCount : MonoBehaviour
{
	public enum Type
	{
		Red,
		Blue
	}

	public enum Anchor
	{
		Left,
		Right
	}

	private const float ICON_SPACE_X = 70f;

	private const int MAX_ICONS = 5;

	public Type type;

	public Anchor anchor;

	private int m_maxCount;

	private int m_curCount;

	private GameObject[] m_enableRedObj = new GameObject[5];

	private GameObject[] m_enableBlueObj = new GameObject[5];

	/// <summary>
	/// Holds the Red or Blue sprite per slot, chosen by type when Start runs. Changing type later
	/// does not swap them.
	/// </summary>
	private GameObject[] m_enableObj = new GameObject[5];

	private GameObject[] m_disableObj = new GameObject[5];

	public int CurCount => m_curCount;

	/// <summary>
	/// True at once when the max count is 0.
	/// </summary>
	public bool IsFullCount => m_curCount >= m_maxCount;

	public void Start()
	{
		float num = 1f;
		switch (anchor)
		{
		case Anchor.Left:
			num = 1f;
			break;
		case Anchor.Right:
			num = -1f;
			break;
		}
		for (int i = 0; i < 5; i++)
		{
			// Each prefab has EnableRed, EnableBlue and Disable children. All three are hidden
			// until Init decides what to draw.
			GameObject gameObject = (GameObject)Object.Instantiate(Resources.Load("Scenario/Prefabs/NormalCntIcon"));
			gameObject.transform.parent = base.transform;
			gameObject.transform.localRotation = Quaternion.identity;
			// Slots step 70 units away from the anchor. Example: slot 3 with the Right anchor sits
			// at x = -210.
			gameObject.transform.localPosition = new Vector3((float)i * 70f * num, 0f, 0f);
			gameObject.transform.localScale = Vector3.one;
			m_enableRedObj[i] = gameObject.transform.Find("EnableRed").gameObject;
			m_enableBlueObj[i] = gameObject.transform.Find("EnableBlue").gameObject;
			m_disableObj[i] = gameObject.transform.Find("Disable").gameObject;
			m_enableRedObj[i].renderer.enabled = false;
			m_enableBlueObj[i].renderer.enabled = false;
			m_disableObj[i].renderer.enabled = false;
			switch (type)
			{
			case Type.Red:
				m_enableObj[i] = m_enableRedObj[i];
				break;
			case Type.Blue:
				m_enableObj[i] = m_enableBlueObj[i];
				break;
			}
		}
	}

	/// <summary>
	/// Resets the count. Slots below maxCount show the disabled sprite and the rest are hidden.
	/// </summary>
	public void Init(int maxCount)
	{
		m_maxCount = maxCount;
		m_curCount = 0;
		for (int i = 0; i < 5; i++)
		{
			SetIconDrawable(i, i < maxCount);
		}
	}

	/// <summary>
	/// Does nothing once full. The effect is parented to the slot about to light, 5 units forward
	/// in z, and that slot's index is the count before the increment.
	/// </summary>
	public void IncCount(SkinshipCore core, GameObject effectObj)
	{
		if (m_curCount < m_maxCount)
		{
			if (effectObj != null)
			{
				effectObj.transform.parent = m_enableObj[m_curCount].transform;
				effectObj.transform.localPosition = Vector3.zero + new Vector3(0f, 0f, -5f);
				effectObj.GetComponent<ParticleSystem>().Play();
			}
			int num = m_curCount++;
			SetIconEnable(num, enable: true);
		}
	}

	/// <summary>
	/// Shows exactly one of the lit and empty sprites for the slot.
	/// </summary>
	public void SetIconEnable(int idx, bool enable)
	{
		m_enableObj[idx].renderer.enabled = enable;
		m_disableObj[idx].renderer.enabled = !enable;
	}

	/// <summary>
	/// A non-drawable slot hides both sprites. A drawable one shows the empty sprite.
	/// </summary>
	public void SetIconDrawable(int idx, bool drawable)
	{
		if (drawable)
		{
			SetIconEnable(idx, enable: false);
			return;
		}
		m_enableObj[idx].renderer.enabled = false;
		m_disableObj[idx].renderer.enabled = false;
	}
}
public class SkinshipNormalSequence : SkinshipSequence
{
	public enum State
	{
		Init,
		Start,
		Idle,
		CountEffect,
		CheckTouch,
		WaitReaction,
		WaitFinish
	}

	private const int NORM = 3;

	private const int BAD_RATIO = 4;

	private const float KEEP_SEC = 3f;

	private const float DELAY_INTERVAL_SEC = 0.75f;

	private State m_state;

	/// <summary>
	/// Last field passed to the trigger callback. The success effect is placed at its touch
	/// position.
	/// </summary>
	private TouchField m_curTouchField;

	private bool m_resetByTimeOut;

	private int[] m_successReactionIdxs;

	private int m_successReactionCurIdx;

	private int[] m_failReactionIdxs;

	private int m_failReactionCurIdx;

	/// <summary>
	/// Created fresh on every Start. StartStep starts a new round on it each time.
	/// </summary>
	private TouchGroup m_touchGrp;

	public override void Init(SkinshipCore core)
	{
		base.Init(core);
	}

	public override void Term()
	{
		base.Term();
	}

	public override void Start()
	{
		base.Start();
		m_state = State.Init;
		m_curTouchField = null;
		m_touchGrp = new TouchGroup();
	}

	/// <summary>
	/// CountEffect and CheckTouch have no step, so they fall to the error log.
	/// </summary>
	public override void Update()
	{
		base.Update();
		switch (m_state)
		{
		case State.Init:
			InitStep();
			break;
		case State.Start:
			StartStep();
			break;
		case State.Idle:
			IdleStep();
			break;
		case State.WaitReaction:
			WaitReactionStep();
			break;
		case State.WaitFinish:
			WaitFinishStep();
			break;
		default:
			DebugUtil.LogError("Invalide state: " + m_state);
			break;
		}
	}

	private void InitStep()
	{
		base.Core.Backstage.InitTouchFields();
		base.Core.Backstage.NmlSuccessCntPanel.BringIn();
		base.Core.Backstage.NmlFailCntPanel.BringIn();
		base.Core.Backstage.TalkText.SetFrameSSVisibility(true);
		base.Core.Backstage.TalkText.SetTalkColor(ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_WHITE);
		base.Core.Backstage.L2dModel.SetEyeExpression("A");
		base.Core.Backstage.L2dModel.SetMouthExpression("A");
		base.Core.Backstage.L2dModel.SetOneShotMotion(100);
		SkinshipReaction.Root data = base.Core.Backstage.Reaction.Data;
		// Shuffled lists cycle through the success and fail reactions in the same way as the
		// heaven tables.
		m_successReactionIdxs = SkinshipUtil.GetShuffledList(data.normalMode.success.Length);
		m_successReactionCurIdx = 0;
		m_failReactionIdxs = SkinshipUtil.GetShuffledList(data.normalMode.fail.Length);
		m_failReactionCurIdx = 0;
		m_state = State.Start;
	}

	private void StartStep()
	{
		// The fail counter is checked before each round. When it is full, the icons of the first
		// six touch fields are hidden and the sequence parks in WaitFinish.
		if (base.Core.Backstage.NmlFailCnt.IsFullCount)
		{
			for (int i = 0; i < 6; i++)
			{
				base.Core.Backstage.TouchFields[i].HideIcon();
			}
			m_nextSequence = 4;
			m_state = State.WaitFinish;
		}
		else
		{
			SkinshipBasic.Entry item = base.Core.Backstage.Basic.Item;
			// Round parameters come from the current Basic item.
			m_touchGrp.Start(Core, item.normalSetNorm, item.normalBadRatio, item.normalShowInterval, item.normalGoodLifeTime, item.normalBadLifeTime);
			m_state = State.Idle;
		}
	}

	private void IdleStep()
	{
		m_touchGrp.Update();
		// When a round ends, the success or fail counter goes up with its own effect and sound,
		// and one reaction from the matching table is set.
		if (m_touchGrp.IsFinish)
		{
			SkinshipReaction.Root data = base.Core.Backstage.Reaction.Data;
			SkinshipReaction.Entry[] array = null;
			int num = 0;
			if (m_touchGrp.Succeed)
			{
				base.Core.Backstage.NmlSuccessCnt.IncCount(Core, base.Core.Backstage.Eff002);
				GameObject eff = base.Core.Backstage.Eff006;
				if (eff != null)
				{
					eff.transform.parent = Camera.main.gameObject.transform;
					eff.transform.position = new Vector3(m_curTouchField.TouchPos.x, m_curTouchField.TouchPos.y, 0f);
					eff.GetComponent<ParticleSystem>().Play();
				}
				base.Core.Backstage.Sound.PlaySe("SE_SK_HEART_BAN");
				array = data.normalMode.success;
				if (m_successReactionIdxs != null)
				{
					num = m_successReactionIdxs[m_successReactionCurIdx++ % m_successReactionIdxs.Length];
				}
			}
			else
			{
				IncFailCount();
				base.Core.Backstage.Sound.PlaySe("SE_SK_NORM_S_HEART");
				array = data.normalMode.fail;
				if (m_failReactionIdxs != null)
				{
					num = m_failReactionIdxs[m_failReactionCurIdx++ % m_failReactionIdxs.Length];
				}
			}
			if (array != null)
			{
				SkinshipReaction.Entry reaction = array[num];
				SetReaction(reaction);
			}
			m_state = State.WaitReaction;
		}
	}

	private void WaitReactionStep()
	{
		// Waits for the reaction voice to finish before the next round. A full success counter
		// dismisses both panels and sets next sequence 2.
		if (!base.Core.Backstage.Sound.IsPlayVoice())
		{
			if (base.Core.Backstage.NmlSuccessCnt.IsFullCount)
			{
				base.Core.Backstage.NmlSuccessCntPanel.Dismiss();
				base.Core.Backstage.NmlFailCntPanel.Dismiss();
				m_nextSequence = 2;
				m_state = State.WaitFinish;
			}
			else
			{
				m_state = State.Start;
			}
		}
	}

	/// <summary>
	/// Does nothing on purpose. The sequence stays here after m_nextSequence has been set.
	/// </summary>
	private void WaitFinishStep()
	{
	}

	public override void OnTouchTriggerCB(TouchField touchField)
	{
		// Stored in every state. This is the only input the sequence takes directly; rounds are
		// judged by TouchGroup.
		m_curTouchField = touchField;
	}

	public override void OnTouchPressCB(TouchField touchField, bool permitVoice)
	{
	}

	public override void OnTouchReleaseCB(TouchField touchField)
	{
	}

	private void IncFailCount()
	{
		// Eff013 is the effect played on the newly lit fail icon.
		base.Core.Backstage.NmlFailCnt.IncCount(Core, base.Core.Backstage.Eff013);
	}
}
