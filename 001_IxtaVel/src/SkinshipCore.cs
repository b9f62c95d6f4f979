/*
 * Runs the touch-interaction mode as a scenario worker made of chained sequences. Static handlers
 * attached to ScenarioCore react to the StartSkinship command. They fetch the registered instance
 * and call Start, which builds and pushes the backstage, hides the quit button, initializes every
 * sequence and starts the opening one. On each scenario update, Update advances the backstage and
 * the current sequence. It switches to another sequence when one is requested. Once a sequence
 * reports finish, it stores the last mode in the controller's result, pops the backstage and
 * unregisters itself. Touch callbacks are forwarded to whichever sequence is current.
 */
using System.Collections.Generic;

public class SkinshipCore : IScenarioWorker {
	//====================================================================
	// defines.
	//====================================================================
	
	// worker key.
	public static string SCENARIO_WORKER_KEY = "SkinshipCore";

	//--------------------------------------------------------------------
	// properties.
	//--------------------------------------------------------------------
		
	// scenario core.
	public ScenarioCore scenarioCore {
		get {
			return ScenarioCore.GetInstance();
		}			
	}
	
	public SkinshipBackstage Backstage {
		get {
			return m_backstage;
		}
	}

	// last seq.
	public int LastSeq {
		get {
			return m_lastSeq;
		}
	}

	/// <summary>
	/// Arm maps to both arm fields, so touching either arm counts as an arm touch.
	/// </summary>
	public Dictionary<SkinshipDefinition.TouchPointKind, L2dDefinition.TouchFieldKind[]> TOUCH_TABLE = new Dictionary<SkinshipDefinition.TouchPointKind, L2dDefinition.TouchFieldKind[]>() {
		{SkinshipDefinition.TouchPointKind.Head,	new L2dDefinition.TouchFieldKind[]{L2dDefinition.TouchFieldKind.Head}},
		{SkinshipDefinition.TouchPointKind.Eye,		new L2dDefinition.TouchFieldKind[]{L2dDefinition.TouchFieldKind.Eye}},
		{SkinshipDefinition.TouchPointKind.Mouth,	new L2dDefinition.TouchFieldKind[]{L2dDefinition.TouchFieldKind.Mouth}},
		{SkinshipDefinition.TouchPointKind.Body,	new L2dDefinition.TouchFieldKind[]{L2dDefinition.TouchFieldKind.Body}},
		{SkinshipDefinition.TouchPointKind.Arm,		new L2dDefinition.TouchFieldKind[]{L2dDefinition.TouchFieldKind.LeftArm,L2dDefinition.TouchFieldKind.RightArm}},
	};

	// sequences.
	private SkinshipSequence[] m_sequences = new SkinshipSequence[] {
		new SkinshipOpeningSequence (),
		new SkinshipNormalSequence (),
		new SkinshipReachSequence (),
		new SkinshipHeavenSequence (),
		new SkinshipEndingSequence (),
	};

	// cur sequence.
	private SkinshipSequence m_curSequence;

	/// <summary>
	/// Set by Start and cleared by init and Term. It gates Update and is what IsBlockInterpret
	/// reports.
	/// </summary>
	private bool m_active;
	
	// backstage.
	private SkinshipBackstage m_backstage;

	// last seq.
	private int m_lastSeq;

	//--------------------------------------------------------------------
	// privates.
	//--------------------------------------------------------------------
	
	// on update.
	private void Update(ScenarioCore core) {
		if (!m_active) {
			return;
		}

		if (m_curSequence == null) {
			return;
		}

		// backstage.
		m_backstage.Update();

		// sequence.
		m_curSequence.Update();

		// check finish.
		if (m_curSequence.QueryFinish()) {
			Finish(core);
		}
		// change sequence.
		else {
			// A negative value means no change was requested. ResetNextSeq clears the request on
			// the outgoing sequence so that it does not switch again when re-entered later.
			int seq = m_curSequence.GetNextSeq();
			if (0 <= seq) {
				m_curSequence.ResetNextSeq();
				// The same number is used as an index into m_sequences and cast to SequenceKind
				// below, so both orders must match.
				m_curSequence = m_sequences[seq];
				m_curSequence.Start();

				// Only Normal, Reach and Heaven record 1, 2 and 3. Entering Ending keeps the
				// previous value, so Normal then Reach then Ending finishes with lastMode 2. If
				// none of the three was reached, the field stays 0.
				switch ((SkinshipDefinition.SequenceKind)seq) {
					case SkinshipDefinition.SequenceKind.Normal:
					{
						m_lastSeq = 1;
						break;
					}
					case SkinshipDefinition.SequenceKind.Reach:
					{
						m_lastSeq = 2;
						break;
					}
					case SkinshipDefinition.SequenceKind.Heaven:
					{
						m_lastSeq = 3;
						break;
					}
				}
			}
		}
	}

	private void Finish(ScenarioCore core) {
		// store result.
		ScenarioController.SkinshipResultParam result = new ScenarioController.SkinshipResultParam ();
		result.lastMode = m_lastSeq;
		// The result is written before the worker unregisters itself.
		core.ScenarioController.SSResult = result;

		// pop backstage.
		m_backstage.PopState ();

		// unregisted this.
		core.UnregisterWorker (SCENARIO_WORKER_KEY);
	}

	public void OnTouchTriggerCB(TouchField touchField) {
		m_curSequence.OnTouchTriggerCB(touchField);
	}
	public void OnTouchPressCB(TouchField touchField, bool permitVoice) {
		m_curSequence.OnTouchPressCB(touchField, permitVoice);
	}
	public void OnTouchReleaseCB(TouchField touchField) {
		m_curSequence.OnTouchReleaseCB(touchField);
	}

	//====================================================================
	// publics.
	//====================================================================
	public static void AttachWorkerClass(ScenarioCore core) {
		core.EventHandler += ScenarioEventHandler;
		core.QuerySkippableHandler += QuerySkippableHandler;
		core.UpdateHandler += ScenarioUpdateHandler;
	}
	
	public static void DetachWorkerClass(ScenarioCore core) {
		core.EventHandler -= ScenarioEventHandler;
		core.QuerySkippableHandler -= QuerySkippableHandler;
		core.UpdateHandler -= ScenarioUpdateHandler;
	}
	
	//--------------------------------------------------------------------
	// privates.
	//--------------------------------------------------------------------
	
	// create instance.
	private static IScenarioWorker GetInstance() {
		return new SkinshipCore();
	}
	
	// registered instance.
	public static SkinshipCore GetRegisteredInstance() {
		// Passes the key and the GetInstance factory to RegisterWorker, then casts the worker it
		// returns.
		return (SkinshipCore)ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, GetInstance);
	}
	
	//====================================================================
	// handlers.
	//====================================================================
	
	// scenario event handler.
	private static void ScenarioEventHandler(ScenarioCore core, ScenarioDefinition.Command command, object[] args) {
		IScenarioWorker worker = null;
		switch (command) {
			case ScenarioDefinition.Command.StartSkinship:
			{
				// Start returns this instance, which becomes the scenario's return-value worker.
				// Its GetRetValue yields null.
				worker = GetRegisteredInstance().Start(args);
				break;
			}
		}
		if (worker != null) {
			core.SetRetValWorker(worker);
		}
	}
	
	// query skippable handler.
	private static void QuerySkippableHandler(ScenarioDefinition.Command command, ScenarioCore.AnswerSkippableDelegate func) {
		// skippable.
		bool skippable = true;
		
		switch (command) {
			case ScenarioDefinition.Command.StartSkinship:
			{
				// not skippable.
				skippable = false;
				break;
			}
		}
		
		// not skippable.
		if (!skippable) {
			// The callback is invoked only for StartSkinship, so this handler gives no answer for
			// other commands.
			func(skippable);
		}
	}
	// scenario update handler.
	private static void ScenarioUpdateHandler(ScenarioCore core) {
		// update instance.
		GetRegisteredInstance().Update(core);
	}
	
	// IScenarioWorker(interface) methods.
	public void InitAsScenarioWorker(ScenarioCore core) {
		m_active = false;
	}
	public void TermAsScenarioWorker() {
		// Each sequence is terminated and its slot nulled, then the backstage is released.
		for (int i = 0; i < m_sequences.Length; i++) {
			if (m_sequences[i] != null) {
				m_sequences[i].Term();
				m_sequences[i] = null;
			}
		}
		m_curSequence = null;

		if (m_backstage != null) {
			m_backstage.Term();
			m_backstage = null;
		}
		
		m_active = false;
	}
	public bool IsBlockInterpret() {
		return m_active;
	}
	public object GetRetValue() {
		return null;
	}
	
	public IScenarioWorker Start(object[] args) {
		// backstage.
		m_backstage = new SkinshipBackstage ();
		m_backstage.Init (this);
		// The backstage state pushed here is popped in Finish.
		m_backstage.PushState ();

		// change sound env.
		m_backstage.Sound.StopEnv (2.0f);

		// talk text untouchable.
		Backstage.TalkText.SetTouchable(false);

		//quit invalidate
		UnityEngine.GameObject quitButton = scenarioCore.Backstage.QuitButton;
		// Both the collider and the renderer are turned off, so the quit button can neither be hit
		// nor seen during this mode.
		quitButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		quitButton.renderer.enabled = false;

		// set first sequence.
		m_curSequence = m_sequences[0];

		// init sequence.
		foreach (var sq in m_sequences) {
			// Every sequence is initialized up front, so any sequence switched to later in Update
			// is already set up.
			sq.Init(this);
		}

		// start sequence.
		m_curSequence.Start ();

		m_active = true;

		return this;
	}	
}
