/*
 * One touchable area of the character model, with an on-screen mark that follows it. Each Update
 * first moves the mark to the area's centre. Then, while the field is touchable, it passes the
 * area's corners to a collider whose trigger, hold and release events record the touch position
 * and are forwarded to the core. Last, it advances the mark's fade state, which ShowIcon and
 * HideIcon move between invisible, fading in, pulsing and fading out. Init must run before Update,
 * since the position step reads the core.
 */
using System;
using UnityEngine;

/**
 * Skinship用のタッチ可能領域
 */
public class TouchField
{
	public TouchField () {}

	// ステート
	private enum State
	{
		Invisible,	// 見えない
		Showing,	// 表示され始める
		Visible,	// 表示しているだけ
		Hiding,		// 隠れ始める
	}
	private State m_state;
	/// <summary>
	/// Duration in seconds of both the fade-in and the fade-out.
	/// </summary>
	private float FADE_TIME = 0.5f;
	private float m_startTime;

	public void Init (SkinshipCore core, L2dDefinition.TouchFieldKind fieldKind)
	{
		m_state = State.Invisible;
		m_startTime = 0.0f;
		m_core = core;
		m_fieldKind = fieldKind;
		m_active = false;
		m_result = SkinshipDefinition.TouchResult.Succeed;
		m_queryFromIcon = true;

		// The mark starts hidden and moved off frame until the field is shown.
		m_mark = (GameObject)GameObject.Instantiate (Resources.Load ("Scenario/Prefabs/TouchMark"));
		m_mark.renderer.enabled = false;
		SkinshipUtil.FrameOut (m_mark);
		SetAlpha (0.0f);
	}

	public void Term ()
	{
		if (m_effect != null) {
			GameObject.Destroy (m_effect);
			m_effect = null;
		}
		m_state = State.Invisible;
		m_startTime = 0.0f;
		m_core = null;
		m_active = false;
		m_result = SkinshipDefinition.TouchResult.Succeed;
		GameObject.Destroy (m_mark);
		m_mark = null;
	}

	/// <summary>
	/// Position is refreshed before the touch query so the hit test uses this frame's corners.
	/// </summary>
	public void Update ()
	{
		UpdatePos ();
		QueryTouch ();
		switch (m_state) {
		case State.Invisible:
			InvisibleStep ();
			break;
		case State.Showing:
			ShowingStep ();
			break;
		case State.Visible:
			VisibleStep ();
			break;
		case State.Hiding:
			HidingStep ();
			break;
		default:
			DebugUtil.LogError ("Invalid state: " + m_state);
			break;
		}
	}

	private void UpdatePos ()
	{
		m_vertices = m_core.Backstage.L2dModel.GetTouchFieldVerticesPointOnOrthoCam (m_fieldKind);
		if (m_vertices == null) {
			return;
		}
		float x = 0f, y = 0f;
		// Averages the corners to get their centre; with no vertices the mark keeps its previous
		// place.
		for (int i = 0; i < m_vertices.Length; i++) {
			x += m_vertices [i].x;
			y += m_vertices [i].y;
		}
		if (m_mark != null) {
			m_mark.transform.localPosition = new Vector3 (x / m_vertices.Length, y / m_vertices.Length, 100.0f);
			// Body and Eye marks are shifted vertically from the centre, up 1.8 and down 0.25.
			if (m_fieldKind == L2dDefinition.TouchFieldKind.Body) {
				m_mark.transform.localPosition += new Vector3 (0.0f, 1.8f, 0.0f);
			}
			else if (m_fieldKind == L2dDefinition.TouchFieldKind.Eye) {
				m_mark.transform.localPosition += new Vector3 (0.0f, -0.25f, 0.0f);
			}
		}
	}

    private void InvisibleStep () {}
    private void ShowingStep ()
	{
		// Fraction of the fade elapsed; at 1 the start time is reset so the visible pulse begins
		// at phase zero.
		float rate = (Time.time - m_startTime) / FADE_TIME;
		if (rate >= 1) {
			rate = 1.0f;
			m_startTime = Time.time;
			m_state = State.Visible;
		}
	}
    private void VisibleStep ()
	{
		float rate = Mathf.Sin ((Time.time - m_startTime) * 5);
		// sin spans -1..1, so alpha swings between 0.4 and 1.0.
		float alpha = (rate + 1) * 0.3f + 0.4f;
		SetAlpha (alpha);
	}
    private void HidingStep ()
	{
		float rate = (Time.time - m_startTime) / FADE_TIME;
		if (rate >= 1) {
			rate = 1.0f;
			m_state = State.Invisible;
		}
		// Alpha falls linearly from 1 to 0 over FADE_TIME, then the state returns to Invisible.
		SetAlpha (1.0f - rate);
	}

	// 現在位置取得
	private Vector2[] GetVertices ()
	{
		Vector2[] vertices;
		// In icon mode the hit area is the mark's mesh, its first four vertices taken to world
		// space; otherwise it is the model's area corners from the last UpdatePos.
		if (m_queryFromIcon && m_mark != null) {
			MeshFilter meshFilter = (MeshFilter) m_mark.GetComponent ("MeshFilter");
			Vector3[] localVertices = meshFilter.sharedMesh.vertices;
			vertices = new Vector2[4];
			for (int idx = 0; idx < 4; idx++) {
				vertices [idx] = m_mark.transform.TransformPoint (localVertices [idx]);
			}
		} else {
			vertices = m_vertices;
		}
		return vertices;
	}

	private void QueryTouch ()
	{
		if (!m_active) {
			return;
		}

		// GUIに引っかかっているならばスキップ
		InputManager inputMng = GameObject.Find ("InputManager").GetComponent<InputManager> ();
		// Touches that land on UI are ignored for this frame.
		if (inputMng.DidAnyPointerHitUI ()) {
			return;
		}

		// 現在位置を取得
		Vector2[] vertices = GetVertices ();

		m_collider.OnTouchTriggerHandler += delegate(SkinshipCollider collider)
		{
			OnTouch_Trigger (collider.Position);
		};
		m_collider.OnTouchHoldHandler += delegate(SkinshipCollider collider)
		{
			OnTouch_Press (collider.Position);
		};
		m_collider.OnTouchReleaseHandler += delegate(SkinshipCollider collider)
		{
			OnTouch_Release (collider.Position);
		};
		m_collider.QueryTouch (vertices);
	}
	private void OnTouch_Trigger (Vector2 touchPos)
	{
		m_touchPos.x = touchPos.x;
		m_touchPos.y = touchPos.y;

		// Backdates the voice timer by 2.5 s so a press can get voice 0.5 s after the trigger: a
		// trigger at 10.0 sets it to 7.5, and a press at 10.5 passes the 3 s check.
		m_lastVoiceSec = Time.time - 2.5f;
		m_core.OnTouchTriggerCB (this);
	}
	private void OnTouch_Press (Vector2 touchPos)
	{
		m_touchPos.x = touchPos.x;
		m_touchPos.y = touchPos.y;

		float curSec = Time.time;
		bool permitVoice = false;
		// During a hold, voice is then allowed at most once every 3 seconds.
		if (Time.time - m_lastVoiceSec >= 3.0f) {
			permitVoice = true;
			m_lastVoiceSec = curSec;
		}

		m_core.OnTouchPressCB (this, permitVoice);
	}
	void OnTouch_Release (Vector2 touchPos)
	{
		m_touchPos.x = touchPos.x;
		m_touchPos.y = touchPos.y;

		// Touched stays true until the owner clears it through the setter.
		m_touched = true;
		if (m_effect != null) {
			GameObject.Destroy (m_effect);
			m_effect = null;
		}

		m_core.OnTouchReleaseCB (this);
	}

	public bool IsActive {
		get { return m_active; }
	}
	public Vector2 TouchPos {
		get { return m_touchPos; }
	}
	public GameObject Mark {
		get { return m_mark; }
	}
	public L2dDefinition.TouchFieldKind FieldKind {
		get { return m_fieldKind; }
	}
	public SkinshipDefinition.TouchResult Result {
		get { return m_result; }
	}
	public bool Touched {
		get { return m_touched; }
		set { m_touched = value; }
	}

	public void SetTouchable (bool touchable)
	{
		if (!touchable) {
			SkinshipUtil.FrameOut (m_mark);
		}
		m_active = touchable;
		// The collider is reset whenever touchability is set, either way.
		m_collider.Init ();
	}

	public void SetResult (SkinshipDefinition.TouchResult result)
	{
		m_result = result;
	}

	public void SetTouchMethod (bool queryFromIcon)
	{
		m_queryFromIcon = queryFromIcon;
	}

	/* 動的操作系 */
	public void ShowIcon ()
	{
		// Repeat calls while fading in or visible do nothing, so the fade is not restarted.
		if (m_state == State.Showing || m_state == State.Visible) {
			return;
		}
		m_startTime = Time.time;
		m_state = State.Showing;
		SetAlpha (0);
	}

	public void HideIcon ()
	{
		if (m_state == State.Hiding || m_state == State.Invisible) {
			return;
		}
		m_startTime = Time.time;
		m_state = State.Hiding;
	}

	public bool Contains (Vector2 pos)
	{
		// Uses the same area choice as the touch query, either the mark or the model corners.
		return m_collider.Contains (pos, GetVertices ());
	}

	// 色調変化
	private void SetColor (Color col)
	{
	}
	private void SetAlpha (float alpha)
	{
	}

	public bool QueryFromIcon {
		set { m_queryFromIcon = value; }
	}

	private Vector2 m_touchPos = new Vector2 ();
	private Vector2[] m_vertices;
	private SkinshipCollider m_collider = new SkinshipCollider ();
	private SkinshipCore m_core;
	private L2dDefinition.TouchFieldKind m_fieldKind;
	private float m_lastVoiceSec;
	private bool m_active;
	private bool m_touched;
	private SkinshipDefinition.TouchResult m_result;

	// タッチエリアを表示するもの
	private GameObject m_mark;

	// タッチエリアを表示するピクチャーへの参照
	private PackedSprite m_sprite;

	// 最後にタッチされた場所
	private Vector3 m_latestTouchPos;

	// エフェクトへの参照
	private GameObject m_effect;
	private Vector3 m_holdEffScale;

	// マークから取得してよいか
	private bool m_queryFromIcon;
}
