using System;
using System.Collections.Generic;
using UnityEngine;
using ScenarioDefinition;

/// <summary>
/// Root of the ScriptSequence scene. It loads the program named by GameWork's script parameters
/// (Scenario/Bin/NAME.scrprgbin, with its texts in NAME.scrtxtbin), runs its commands through the
/// registered workers and goes back to the restaurant when the program ends.
///
/// Program commands (mnemonic, operands), the ones the shipped scripts use:
///   Push       op0 = statics index        push a static value
///   Call       op0 = Command, op1 = count pop count arguments and raise EventHandler
///   End
/// A call whose worker answers IsBlockInterpret stops interpretation until it answers false.
/// </summary>
public class ScenarioCore : MonoBehaviour
{
	public enum Mnemonic
	{
		Push = 1,
		Call = 6,
		End = 10,
	}

	private enum State
	{
		LoadProgram,
		Run,
		Finish,
	}

	public delegate IScenarioWorker GetWorkerInstanceFunc();
	public delegate void AnswerSkippableDelegate(bool skippable);
	public delegate void ScenarioEventDelegate(ScenarioCore core, Command command, object[] args);
	public delegate void ScenarioUpdateDelegate(ScenarioCore core);
	public delegate void QuerySkippableDelegate(Command command, AnswerSkippableDelegate func);

	public event ScenarioEventDelegate EventHandler;
	public event ScenarioUpdateDelegate UpdateHandler;
	public event ScenarioUpdateDelegate FirstInitHandler;
	public event QuerySkippableDelegate QuerySkippableHandler;

	private static ScenarioCore s_instance;

	private ScenarioBackstage m_backstage = new ScenarioBackstage();
	private ScenarioController m_controller = new ScenarioController();
	private Dictionary<string, IScenarioWorker> m_workers = new Dictionary<string, IScenarioWorker>();
	private Dictionary<string, object> m_localValues = new Dictionary<string, object>();
	private ScenarioProgramResource m_program = new ScenarioProgramResource();
	private ScenarioTextResource m_text = new ScenarioTextResource();
	private List<object> m_stack = new List<object>();
	private IScenarioWorker m_retValWorker;
	private State m_state;
	private int m_pc;
	private bool m_skipping;
	private bool m_replay;

	public static ScenarioCore GetInstance()
	{
		return s_instance;
	}

	public ScenarioBackstage Backstage
	{
		get { return m_backstage; }
	}

	public ScenarioController ScenarioController
	{
		get { return m_controller; }
	}

	public bool Skipping
	{
		get { return m_skipping; }
		set { m_skipping = value; }
	}

	/// <summary>
	/// True when a boot script is played again; a choice then reuses the saved pick.
	/// </summary>
	public bool IsReplay
	{
		get { return m_replay; }
	}

	private void Awake()
	{
		s_instance = this;
	}

	private void Start()
	{
		m_backstage.Init();

		L2dModelController.AttachWorkerClass(this);
		TalkManager.AttachWorkerClass(this);
		TalkTextController.AttachWorkerClass(this);
		SoundWorker.AttachWorkerClass(this);
		SelectWindow.AttachWorkerClass(this);
		LocationTextController.AttachWorkerClass(this);
		DialogTextController.AttachWorkerClass(this);
		ShakeScreenController.AttachWorkerClass(this);
		VibrateController.AttachWorkerClass(this);
		MiscWorker.AttachWorkerClass(this);
		SkinshipCore.AttachWorkerClass(this);

		if (FirstInitHandler != null) {
			FirstInitHandler(this);
		}

		string scriptName;
		bool enableQuit = false;
		if (GameWork.GetScriptType() == GameWork.ScriptType.Skinship) {
			scriptName = GameWork.GetScriptParamForSkinship().scriptName;
		} else {
			GameWork.ScriptParamForBoot param = GameWork.GetScriptParamForBoot();
			scriptName = param.scriptName;
			enableQuit = param.enableQuit;
			m_replay = param.replay;
		}
		if (m_backstage.QuitButton != null) {
			m_backstage.QuitButton.GetComponent<BoxCollider>().enabled = enableQuit;
			m_backstage.QuitButton.renderer.enabled = enableQuit;
		}

		m_pc = 0;
		m_state = State.LoadProgram;
		string basePath = ScenarioDefinition.Constants.SCENARIO_RESOURCE_PATH + scriptName;
		bool requested = m_program.Load(basePath + ScenarioDefinition.Constants.SCENARIO_PROGRAM_EXT);
		m_text.Load(basePath + ScenarioDefinition.Constants.SCENARIO_TEXT_EXT);
		if (!requested) {
			DebugUtil.LogError("Script is not found: " + scriptName);
			Finish();
		}
	}

	private void Update()
	{
		switch (m_state) {
		case State.LoadProgram:
			m_program.Update();
			m_text.Update();
			if (!m_program.IsLoaded() || !m_text.IsLoaded()) {
				break;
			}
			if (!m_program.IsValid()) {
				Finish();
				break;
			}
			m_state = State.Run;
			break;

		case State.Run:
			m_backstage.Update();
			if (UpdateHandler != null) {
				UpdateHandler(this);
			}
			Interpret();
			break;

		default:
			break;
		}
	}

	private void OnDestroy()
	{
		Term();
		m_backstage.Term();
		if (s_instance == this) {
			s_instance = null;
		}
	}

	/// <summary>
	/// Runs commands until a call blocks or the program ends.
	/// </summary>
	private void Interpret()
	{
		while (m_state == State.Run) {
			if (m_retValWorker != null && m_retValWorker.IsBlockInterpret()) {
				return;
			}
			if (m_pc < 0 || m_pc >= m_program.m_commands.Count) {
				Finish();
				return;
			}

			ScenarioProgramResource.Command cmd = m_program.m_commands[m_pc++];
			int[] ops = cmd.operands;
			switch ((Mnemonic)cmd.mnemonic) {
			case Mnemonic.Push:
				m_stack.Add(m_program.m_statics[ops[0]]);
				break;
			case Mnemonic.Call:
				Call((Command)ops[0], Pop(ops[1]));
				break;
			case Mnemonic.End:
				Finish();
				return;
			default:
				DebugUtil.LogError("Invalid mnemonic: " + cmd.mnemonic);
				break;
			}
		}
	}

	private void Call(Command command, object[] args)
	{
		// 飛ばし中でも飛ばせないコマンドが来たら飛ばしを止める
		if (m_skipping && QuerySkippableHandler != null) {
			bool skippable = true;
			QuerySkippableHandler(command, delegate(bool answer) {
				if (!answer) {
					skippable = false;
				}
			});
			if (!skippable) {
				m_controller.SetSkip(false);
			}
		}

		m_retValWorker = null;
		if (EventHandler != null) {
			EventHandler(this, command, args);
		}
	}

	/// <summary>
	/// Takes the top count values off the stack, oldest first.
	/// </summary>
	private object[] Pop(int count)
	{
		object[] values = new object[count];
		int start = m_stack.Count - count;
		for (int i = 0; i < count; i++) {
			values[i] = m_stack[start + i];
		}
		m_stack.RemoveRange(start, count);
		return values;
	}

	/// <summary>
	/// The program has ended: a program that ran tells the server what was played, every worker
	/// is released and the game goes back to the restaurant.
	/// </summary>
	private void Finish()
	{
		if (m_state == State.Run) {
			SendPlayed();
		}
		m_state = State.Finish;
		Term();

		GameObject sceneManager = GameObject.Find("SceneManager");
		if (sceneManager != null) {
			sceneManager.GetComponent<SceneManager>().StartRestaurant();
		}
	}

	/// <summary>
	/// A skinship sends its result (END_SKINSHIP); an event script marks its event read
	/// (READ_EVENT) unless its starter skips that.
	/// </summary>
	private void SendPlayed()
	{
		if (GameWork.GetScriptType() == GameWork.ScriptType.Skinship) {
			if (m_controller.SSResult != null) {
				RequestData request = new RequestData(RequestData.TYPE.END_SKINSHIP);
				request.SetParam((uint)GameWork.GetScriptParamForSkinship().idolId, (uint)m_controller.SSResult.lastMode);
				HttpRequestManager.AddRequest(request);
			}
			return;
		}
		GameWork.ScriptParamForBoot param = GameWork.GetScriptParamForBoot();
		if (param.skipReqReadEvent || param.eventId == 0) {
			return;
		}
		int handle = CommunicateManager.StartCreateRequest();
		Dictionary<string, object> reqdata = new Dictionary<string, object>();
		reqdata.Add("evid", param.eventId);
		CommunicateManager.AddRequest(handle, IxtaVel.Communicate.READ_EVENT, reqdata);
		HttpRequestManager.AddRequest(CommunicateManager.FinishCreateRequest(handle));
	}

	private void Term()
	{
		List<string> keys = new List<string>(m_workers.Keys);
		foreach (string key in keys) {
			UnregisterWorker(key);
		}

		L2dModelController.DetachWorkerClass(this);
		TalkManager.DetachWorkerClass(this);
		TalkTextController.DetachWorkerClass(this);
		SoundWorker.DetachWorkerClass(this);
		SelectWindow.DetachWorkerClass(this);
		LocationTextController.DetachWorkerClass(this);
		DialogTextController.DetachWorkerClass(this);
		ShakeScreenController.DetachWorkerClass(this);
		VibrateController.DetachWorkerClass(this);
		MiscWorker.DetachWorkerClass(this);
		SkinshipCore.DetachWorkerClass(this);

		m_retValWorker = null;
		m_stack.Clear();
		if (m_backstage.ResManager != null) {
			m_program.Unload();
			m_text.Unload();
		}
	}

	//****************************************
	// workers
	//****************************************

	/// <summary>
	/// Returns the worker registered under key; the first call creates it with func and runs its
	/// InitAsScenarioWorker.
	/// </summary>
	public IScenarioWorker RegisterWorker(string key, GetWorkerInstanceFunc func)
	{
		IScenarioWorker worker;
		if (m_workers.TryGetValue(key, out worker)) {
			return worker;
		}
		worker = func();
		if (worker == null) {
			return null;
		}
		m_workers[key] = worker;
		worker.InitAsScenarioWorker(this);
		return worker;
	}

	public void UnregisterWorker(string key)
	{
		IScenarioWorker worker;
		if (!m_workers.TryGetValue(key, out worker)) {
			return;
		}
		m_workers.Remove(key);
		worker.TermAsScenarioWorker();
	}

	public bool IsRegistered(string key)
	{
		return m_workers.ContainsKey(key);
	}

	/// <summary>
	/// The worker that handled the current call; interpretation waits on it and PushRetVal reads
	/// its value.
	/// </summary>
	public void SetRetValWorker(IScenarioWorker worker)
	{
		m_retValWorker = worker;
	}

	//****************************************
	// values
	//****************************************

	public ScenarioTextResource GetCurrentTextResource()
	{
		return m_text.IsValid() ? m_text : null;
	}

	public void SetLocalValue(string key, object value)
	{
		m_localValues[key] = value;
	}

	public object GetLocalValue(string key)
	{
		return m_localValues[key];
	}

	public bool LocalValuesExists(string key)
	{
		return m_localValues.ContainsKey(key);
	}
}
