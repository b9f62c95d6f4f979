/*
 * Shows a location caption on a UI panel for a few seconds and hides it again, driven by scenario
 * commands. Invisible moves to Showing when text is set, to Idle once the panel's bring-in
 * transition ends, to Hiding after SHOW_SEC, and back to Invisible when the dismiss transition
 * ends and the renderers are off. A static handler on ScenarioCore turns SetLocationWindowText
 * into a lookup in the current text resource, reaching this component through the core's worker
 * registry.
 */
using UnityEngine;
using System;

public class
	LocationTextController
	: MonoBehaviour
	, IScenarioWorker
{
	private const float SHOW_SEC = 3.0f;

	private enum State
	{
		Invisible = 0,
		Showing,
		Idle,
		Hiding,
	}
	private State m_state;

	private UIPanel m_panel;
	private SpriteText m_text;
	private SpriteText m_shadow;
	private float m_startSec;

	public LocationTextController() {
	}

public static string SCENARIO_WORKER_KEY = "LocationTextController";
	protected virtual void Start() {
		m_panel = GetComponent<UIPanel>();
		// Starts hidden with renderers off, so nothing is drawn until SetText turns them back on.
		m_panel.DismissImmediate();
		var arr = m_panel.GetComponentsInChildren<MeshRenderer>();
		foreach (var item in arr) {
			item.enabled = false;
		}
		{
			var trans = transform.Find("Text");
			m_text = trans.GetComponent<SpriteText>();
			// The shadow copy is a child of the text object and always receives the same string.
			m_shadow = trans.transform.Find("Shadow").GetComponent<SpriteText>();
		}
	}

	protected virtual void OnDestroy() {
	}

	public void Init() {
		m_state = State.Invisible;
	}

	public void Term() {
	}

	public void Update() {
		switch (m_state) {
		case State.Invisible:
			InvisibleStep();
			break;
		case State.Showing:
			ShowingStep();
			break;
		case State.Idle:
			IdleStep();
			break;
		case State.Hiding:
			HidingStep();
			break;
        default:
			DebugUtil.LogError("Invalid state: " + m_state);
			break;
		}
	}

	private void InvisibleStep () {
	}

	private void ShowingStep() {
		if (m_panel.IsTransitioning) {
			return;
		}
		m_startSec = Time.time;
		m_state = State.Idle;
	}

	private void IdleStep() {
		// Counted from the end of the bring-in transition, not from the SetText call.
		if (Time.time - m_startSec < SHOW_SEC) {
			return;
		}
		m_panel.Dismiss();
		m_state = State.Hiding;
	}

	private void HidingStep() {
		if (m_panel.IsTransitioning) {
			return;
		}
		// Renderers are switched off only after the dismiss transition has finished, so the
		// fade-out stays visible.
		var arr = m_panel.GetComponentsInChildren<MeshRenderer>();
		foreach (var item in arr) {
			item.enabled = false;
		}
		m_state = State.Invisible;
	}

	//****************************************
	// public method
	//****************************************

	public void SetText(string str) {
		// An empty string leaves the current state and text untouched.
		if (str == string.Empty) {
			return;
		}
		var formatStr = StringUtil.ReplaceTalkMessage(str);
		m_text.Text = formatStr;
		m_shadow.Text = formatStr;
		var arr = m_panel.GetComponentsInChildren<MeshRenderer>();
		foreach (var item in arr) {
			item.enabled = true;
		}
		// Calling this again while shown restarts the cycle from Showing, which resets the display
		// timer.
		m_panel.BringIn();
		m_state = State.Showing;
	}

	//****************************************
	// ScenarioCore用ハンドラ
	//****************************************

	public static void AttachWorkerClass(ScenarioCore core) {
		core.EventHandler += ScenarioEventHandler;
	}

	public static void DetachWorkerClass(ScenarioCore core) {
		core.EventHandler -= ScenarioEventHandler;
	}

	private static IScenarioWorker GetInstance() {
		// Factory passed to RegisterWorker; finds the scene object by name.
		return GameObject.Find("LocationTextController").GetComponent<LocationTextController>();
	}
	
	public static LocationTextController GetRegisteredInstance() {
		return ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, new ScenarioCore.GetWorkerInstanceFunc(LocationTextController.GetInstance)) as LocationTextController;
	}

	/// <summary>
	/// Only SetLocationWindowText is handled; other commands are ignored here and leave the core's
	/// return worker unchanged.
	/// </summary>
	private static void ScenarioEventHandler(ScenarioCore core, ScenarioDefinition.Command command, object[] args) {
		IScenarioWorker accessor = null;
		switch (command) {
		case ScenarioDefinition.Command.SetLocationWindowText:
			accessor = GetRegisteredInstance().SetText(args);
			break;
		default:
			break;
		}
		if (accessor != null) {
			core.SetRetValWorker(accessor);
		}
	}

	//****************************************
	// IScenarioWorker
	//****************************************

	public void InitAsScenarioWorker(ScenarioCore core) {
		Init();
	}

	public void TermAsScenarioWorker() {
		Term();
	}

	public bool IsBlockInterpret() {
		// Scenario interpretation continues while the caption is on screen.
		return false;
	}

	public object GetRetValue() {
		return null;
	}

	//****************************************
	// public method
	//****************************************

	public IScenarioWorker SetText(object[] args) {
		try
		{
			// args[0] is a text-resource entry id; Convert.ChangeType accepts, for example, a
			// numeric string "12" as 12.
			var id = (int)Convert.ChangeType(args[0], typeof(int));
			var textResource = ScenarioCore.GetInstance().GetCurrentTextResource();
			if (textResource == null) {
				return this;
			}
			var entry = textResource.GetEntry(id);
			SetText(entry.message);
			return this;
		}
		catch (Exception e)
		{
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
			// Failures are logged but this worker is still returned to the core.
			return this;
		}
	}
}
