/*
 * Scenario worker that reads one element from an array or list passed by a script. The static
 * handler catches the GetValueInArray command, gets or creates the registered instance, and stores
 * the element in m_retVal for the core to read through GetRetValue.
 */
using System;
using System.Collections.Generic;

public class MiscWorker : IScenarioWorker
{
	private object m_retVal;

	public MiscWorker() {
	}

	public static string SCENARIO_WORKER_KEY = "MiscWorker";
	private void Init() {
	}

	private void Term() {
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
		// Each registration creates a fresh worker with no scene lookup.
		return new MiscWorker();
	}

	public static MiscWorker GetRegisteredInstance() {
		return ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, new ScenarioCore.GetWorkerInstanceFunc(MiscWorker.GetInstance)) as MiscWorker;
	}

	private static void ScenarioEventHandler(ScenarioCore core, ScenarioDefinition.Command command, object[] args) {
		IScenarioWorker accessor = null;
		switch (command) {
		case ScenarioDefinition.Command.GetValueInArray:
			accessor = GetRegisteredInstance().GetValueInArray(args);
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
		return false;
	}

	public object GetRetValue() {
		return m_retVal;
	}

	//****************************************
	// public method
	//****************************************

	private IScenarioWorker GetValueInArray(object[] args) {
		try {
			var array = args[0];
			// args[1] is the index; for example args {new object[]{"a","b"}, "1"} converts "1" to
			// 1 and returns "b".
			var index = (int)Convert.ChangeType(args[1], typeof(int));
			if (array.GetType().IsArray) {
				var data = (object[])array;
				m_retVal = data[index];
			} else if (typeof(List<>).IsAssignableFrom(array.GetType().GetGenericTypeDefinition())) {
				var data = (List<object>)array;
				m_retVal = data[index];
			} else {
				DebugUtil.LogError("invalid type: " + array);
				m_retVal = null;
			}
			return this;
		} catch (Exception e) {
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
			m_retVal = null;
			return this;
		}
	}
}
