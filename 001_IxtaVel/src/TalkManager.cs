/*
 * Scenario worker that turns text-resource commands into dialogue. It reads an entry by index and
 * hands its message, name and name colour to the registered TalkTextController. It plays the
 * entry's voice and, when the speaker id equals the registered L2dModelController's CharaId, plays
 * a cached LipSync. Window clicks come back through OnClickWindow, which skips typing or confirms
 * the page. The static handlers from AttachWorkerClass reach the instance through the core's
 * worker registry.
 */
using UnityEngine;
using ScenarioDefinition;
using System;
using System.Collections.Generic;

public class TalkManager : IScenarioWorker
{
	public static string SCENARIO_WORKER_KEY = "TalkManager";

	private LipSync m_curLipSync;
	/// <summary>
	/// Cache of lip syncs keyed by sound label; entries live until InitAsScenarioWorker or
	/// TermAsScenarioWorker clears them, and m_curLipSync points at one of them.
	/// </summary>
	private Dictionary<string, LipSync> m_lipSyncs = new Dictionary<string, LipSync>();

	private void Update(ScenarioCore core)
	{
		L2dModelController l2dModel = L2dModelController.GetRegisteredInstance();
		SoundWorker sound = SoundWorker.GetRegisteredInstance();

		// Every cached lip sync is updated each frame, not only the current one.
		foreach (var lipSyncPair in m_lipSyncs) {
			var lipSync = lipSyncPair.Value;
			lipSync.Update(l2dModel, sound);
		}
	}

	public LipSync LoadLipSync(string lipLabel)
	{
		string sndFileName = lipLabel;
		LipSync lipSync;
		// A label that is already loaded returns the same instance, so repeated voice lines share
		// one LipSync.
		if (m_lipSyncs.ContainsKey(sndFileName)) {
			lipSync = m_lipSyncs[sndFileName];
		} else {
			lipSync = new LipSync(sndFileName);
			m_lipSyncs[sndFileName] = lipSync;
		}

		return lipSync;
	}

	public void SetText(string str, int startIdx = 0, int endIdx = -1, bool lightSetup = false, string soundLabel = "", int speakerChrId = -1)
	{
		TalkTextController tc = TalkTextController.GetRegisteredInstance();
		L2dModelController l2dModel = L2dModelController.GetRegisteredInstance();

		tc.SetOnClickCB(this.OnClickWindow);
		tc.SetText(false, str, startIdx, endIdx, lightSetup);

		if (soundLabel != string.Empty) {
			SoundWorker sound = SoundWorker.GetRegisteredInstance();
			sound.PlayVoice(soundLabel);

			// Negative speaker ids never lip-sync, and the voice still plays when the speaker is
			// not the model's character.
			if (speakerChrId >= 0 && l2dModel.CharaId == speakerChrId) {
				m_curLipSync = LoadLipSync(soundLabel);
				m_curLipSync.Play(soundLabel);
			}
		}
	}

	public void AddText(string str, int startIdx = 0, int endIdx = -1)
	{
		TalkTextController tc = TalkTextController.GetRegisteredInstance();

		tc.SetOnClickCB(this.OnClickWindow);
		tc.SetText(true, str, startIdx, endIdx);
	}

	public void SetName(int charaId, string defaultName, bool hideName)
	{
		TalkTextController tc = TalkTextController.GetRegisteredInstance();
		tc.SetNameColor(GetColorByChara(charaId));
		tc.SetName(GetCharaNameLabel(charaId, defaultName, hideName));
	}

	public string GetIdolNameLabel(int charaId)
	{
		// Zero and negative ids have no idol name, and a positive id that IdolWork does not know
		// also yields an empty label.
		if (charaId <= 0) {
			return string.Empty;
		}

		Idol.IdolInfo data = IdolWork.GetIdolInfo(charaId);
		if (data != null) {
			return data.full_name;
		}

		return string.Empty;
	}

	private string GetCharaNameLabel(int charaId, string defaultName, bool hideName)
	{
		// Resolution order: a hidden name shows defaultName, 0 shows the user's name, a positive
		// id shows the idol's full name, and a negative id falls back to defaultName.
		if (hideName) {
			return defaultName;
		}

		if (charaId == 0) {
			return UserData.GetUserName();
		}
		else if (charaId > 0 ) {
			return GetIdolNameLabel(charaId);
		}
			
		return defaultName;
	}

	private Color GetColorByChara(int charaId)
	{
		Color color;

		// 0 gets pink, the two reserved ids get yellow and brown, and every other id, idols and
		// other negatives included, gets blue.
		if (charaId == 0) {
			color = ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_PINK;
		} else if (charaId == (int)IdolDefinition.ReservedId.Exvoice) {
			color = ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_YELLOW;
		} else if (charaId == (int)IdolDefinition.ReservedId.Pname) {
			color = ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_BROWN;
		} else {
			color = ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_BLUE;
		}

		return color;
	}

	public void OnClickWindow()
	{
		TalkTextController tc = TalkTextController.GetRegisteredInstance();
		L2dModelController l2dModel = L2dModelController.GetRegisteredInstance();
		// A click in Play finishes the current page at once, and a click in WaitConfirm advances
		// the page; Idle and ReadyPlay ignore clicks.
		switch (tc.GetState())
		{
		default:
			DebugUtil.LogError("Undefined state: " + tc.GetState());
			break;

		case TalkTextController.State.Idle:
			// do nothing.
			break;

		case TalkTextController.State.ReadyPlay:
			// do nothing.
			break;

		case TalkTextController.State.Play:
			tc.Skip();
			break;

		case TalkTextController.State.WaitConfirm:
			bool next = tc.Confirm();
			// Confirm returns true only when the last page is done or there are no pages; only
			// then are SE, voice and the current lip sync stopped.
			if (next)
			{
				SoundWorker sound = SoundWorker.GetRegisteredInstance();
				sound.StopAllSe(0.5f);
				sound.StopVoice(0.3f);

				if (m_curLipSync != null)
				{
					m_curLipSync.Stop(l2dModel);
				}
			}
			break;
		}
	}

	public static void AttachWorkerClass(ScenarioCore core)
	{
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
		return new TalkManager();
	}

	public static TalkManager GetRegisteredInstance()
	{
		// Each call goes through RegisterWorker, with GetInstance as the factory that creates a
		// new TalkManager.
		return ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, GetInstance) as TalkManager;
	}

	private static void ScenarioEventHandler(ScenarioCore core, Command command, object[] args)
	{
		// ダミーのメソッドリターン値としてnullを入れておけば，コール元で受け取るメソッドリターン値がnullで上書きされることはない．

		IScenarioWorker retValWorker = null;
		switch (command) {
		case Command.AddTalkWindowText:
			retValWorker = GetRegisteredInstance().AddText(args);
			break;

		case Command.SetTalkWindowText:
			retValWorker = GetRegisteredInstance().SetText(args);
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
		// Clears the cache without calling Term on its entries, unlike TermAsScenarioWorker.
		m_lipSyncs.Clear();
		m_curLipSync = null;
	}

	public void TermAsScenarioWorker()
	{
		foreach (var lipSyncPair in m_lipSyncs) {
			
			lipSyncPair.Value.Term();
		}
		m_curLipSync = null;

		m_lipSyncs.Clear();
	}

	public bool IsBlockInterpret()
	{
		ScenarioCore core = ScenarioCore.GetInstance();
		// IsRegistered is checked first so that asking for the block state does not itself go
		// through RegisterWorker; with no controller registered, nothing blocks.
		if (core.IsRegistered(TalkTextController.SCENARIO_WORKER_KEY)) {
			TalkTextController tc = TalkTextController.GetRegisteredInstance();
			return !tc.IsFinish();
		}

		return false;
	}

	public object GetRetValue()
	{
		return null;
	}

	//
	//	Command
	//

	public IScenarioWorker SetText(object[] args)
	{
		// Any failure, such as a non-numeric argument, is logged, and this is still returned as
		// the return-value worker.
		try {
			int idx = (int)Convert.ChangeType(args[0], typeof(int));
			// Only the entry index is required; start defaults to 0 and end to -1, which means the
			// whole message with a confirmation wait.
			int startIdx = args.Length < 2 ? 0 : (int)Convert.ChangeType(args[1], typeof(int));
			int endIdx = args.Length < 3 ? -1 : (int)Convert.ChangeType(args[2], typeof(int));

			ScenarioTextResource res = ScenarioCore.GetInstance().GetCurrentTextResource();
			if (res == null) {
				return this;
			}
			ScenarioTextResource.Entry et = res.GetEntry(idx);

			{
				TalkTextController tc = TalkTextController.GetRegisteredInstance();
				tc.SetTalkColor(ScenarioDefinition.Constants.TEXT_COLOR_NAME_LABEL_BROWN);
			}

			this.SetText(et.message, startIdx, endIdx, soundLabel: et.soundLabel, speakerChrId: et.name_chrid);
			this.SetName(et.name_chrid, et.name_str, et.name_hide);

			return this;
		} catch (Exception e) {
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
			return this;
		}
	}

	public IScenarioWorker AddText(object[] args)
	{
		try {
			int idx = (int)Convert.ChangeType(args[0], typeof(int));
			// Unlike SetText, all three arguments are required; a shorter array throws
			// IndexOutOfRangeException, which is caught and logged.
			int startIdx = (int)Convert.ChangeType(args[1], typeof(int));
			int endIdx = (int)Convert.ChangeType(args[2], typeof(int));

			ScenarioTextResource res = ScenarioCore.GetInstance().GetCurrentTextResource();
			if (res == null) {
				return this;
			}
			ScenarioTextResource.Entry et = res.GetEntry(idx);

			this.AddText(et.message, startIdx, endIdx);

			return this;
		} catch (Exception e) {
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
			return this;
		}
	}
}
