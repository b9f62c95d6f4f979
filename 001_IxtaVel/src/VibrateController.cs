/*
 * Scenario worker for the StartVibration command. If the user's vibrate setting is on, it records
 * a start time and duration, and each update frame calls Handheld.Vibrate until that many seconds
 * have passed. While active it blocks scenario interpretation.
 */
using UnityEngine;
using ScenarioDefinition;
using System;

public class VibrateController : IScenarioWorker
{
	public static string SCENARIO_WORKER_KEY = "VibrateController";

	private bool m_active;
	private float m_startSec;
	private float m_duration;

	private void Update(ScenarioCore core)
	{
		if (m_active) {
			// With a duration of 1.5, vibration is requested every frame for 1.5 seconds after
			// Start, then m_active is cleared.
			if (Time.time - m_startSec < m_duration) {
				Handheld.Vibrate();
			} else {
				m_active = false;
			}
		}
	}

	public void Start(float duration)
	{
		// With vibration turned off the call does nothing, so interpretation is not blocked.
		if (!UserData.GetVibrate()) {
			return;
		}

		m_active = true;
		m_startSec = Time.time;
		m_duration = duration;
	}

	//
	// Use from ScenarioManager.
	//

	public static void AttachWorkerClass(ScenarioCore core)
	{
		// 追加するハンドラが(イベントの発生した順に呼ばれるように)末尾に追加されるように注意すること．
		core.EventHandler += ScenarioEventHandler;
		core.UpdateHandler += ScenarioUpdateHandler;
	}

	public static void DetachWorkerClass(ScenarioCore core)
	{
		core.EventHandler -= ScenarioEventHandler;
		core.UpdateHandler -= ScenarioUpdateHandler;
	}

	private static IScenarioWorker GetInstance()
	{
		return new VibrateController();
	}

	public static VibrateController GetRegisteredInstance()
	{
		return ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, GetInstance) as VibrateController;
	}

	private static void ScenarioEventHandler(ScenarioCore core, Command command, object[] args)
	{
		// ダミーのメソッドリターン値としてnullを入れておけば，コール元で受け取るメソッドリターン値がnullで上書きされることはない．

		IScenarioWorker retValWorker = null;
		switch (command) {
		case Command.StartVibration:
			retValWorker = GetRegisteredInstance().Start(args);
			break;
		}

		if (retValWorker != null) {
			core.SetRetValWorker(retValWorker);
		}
	}

	private static void ScenarioUpdateHandler(ScenarioCore core)
	{
		GetRegisteredInstance().Update(core);
	}

	//
	// IScenarioWorker
	//

	public void InitAsScenarioWorker(ScenarioCore core)
	{
		// Any vibration in progress is cancelled.
		m_active = false;
	}

	public void TermAsScenarioWorker()
	{
		//none.
	}

	public bool IsBlockInterpret()
	{
		return m_active;
	}

	public object GetRetValue() { return null; }

	public IScenarioWorker Start(object[] args)
	{
		try {
			// A bad or missing argument is logged, no vibration starts, and the worker is still
			// returned.
			float duration = (float)System.Convert.ChangeType(args[0], typeof(float));
			Start(duration);
		} catch (System.Exception e) {
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}

		return this;
	}
}
