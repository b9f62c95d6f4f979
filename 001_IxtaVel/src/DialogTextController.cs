/*
 * Shows a scenario-chosen text message in a panel for a fixed time, then hides it again. A
 * SetDialogWindowText command reaches the static event handler, which gets the registered instance
 * and calls SetText(object[]); that looks up a text entry by id and passes its message to
 * SetText(string), which turns the renderers on, brings the panel in and enters Showing. Each
 * frame, Update moves Showing to Idle when the bring-in transition ends, Idle to Hiding after
 * SHOW_SEC seconds, and Hiding to Invisible when the dismiss transition ends. IsBlockInterpret is
 * true through that whole cycle, so the scenario waits until the panel is hidden.
 */
using System;

using UnityEngine;

/// <summary>
/// シナリオ上の指定でダイアログメッセージを表示をウィンドウで表示するクラスです。
/// </summary>
public class DialogTextController : MonoBehaviour, IScenarioWorker {

	/// <summary>
	/// 状態
	/// </summary>
	private enum State {
		/// <summary>
		/// As the first member, this is also the value m_state holds before Init runs.
		/// </summary>
		Invisible,		///< 無視状態
		Showing,		///< 表示中状態
		Idle,			///< 表示完了状態
		Hiding,			///< 隠蔽中状態
	}

	/// <summary>
	/// Seconds the message stays fully shown, counted from the end of the bring-in transition: if
	/// it ends at Time.time 10.0, Dismiss is called on the first frame at or after 12.0.
	/// </summary>
	private const float	SHOW_SEC	= 2f;

	/// <summary>
	/// シナリオワーカー登録キー
	/// </summary>
	public static string SCENARIO_WORKER_KEY = "DialogTextController";

	//=========================================================================
	// メンバ変数
	//=========================================================================
	private State m_state;
	private UIPanel m_panel;
	private SpriteText m_text;
	private SpriteText m_shadow;
	/// <summary>
	/// Time.time when the bring-in transition finished; IdleStep measures SHOW_SEC from it.
	/// </summary>
	private float			m_startSec;

	//-------------------------------------------------------------------------
	/// <summary>
	/// 初期化処理。MonoBehaviour標準。
	/// </summary>
	protected virtual void Start()
	{
		// Dismissing at once and turning off every child renderer keeps the panel invisible until
		// SetText is called.
		m_panel = GetComponent<UIPanel>();
		m_panel.DismissImmediate();
		foreach (MeshRenderer rend in m_panel.GetComponentsInChildren<MeshRenderer>()) {
			rend.enabled = false;
	    }

		// Needs a child named "Text" and, under it, "Shadow", both with a SpriteText; SetText
		// writes the same string to both.
		Transform textTrans = transform.Find("Text");
		m_text = textTrans.GetComponent<SpriteText>();
		m_shadow = textTrans.transform.Find("Shadow").GetComponent<SpriteText>();
	}

	//-------------------------------------------------------------------------
	/// <summary>
	/// 破棄処理。MonoBehaviour標準。
	/// </summary>
	protected virtual void OnDestroy()
	{
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// 初期化。
	/// </summary>
	public void Init() {
		// Back in Invisible, IsBlockInterpret returns false.
		m_state = State.Invisible;
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// 終端化。
	/// </summary>
	public void Term() {
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// 刷新。
	/// </summary>
	public void Update() {
		switch( m_state ) {
		default:
			DebugUtil.LogError("Invalid state: " + m_state);
			break;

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
		}
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// 無視状態の刷新。
	/// </summary>
	private void InvisibleStep() {
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// 表示中状態の刷新。
	/// </summary>
	private void ShowingStep() {
		// The display timer starts only once the bring-in transition has finished.
		if( m_panel.IsTransitioning ) {
			return;
		}

		m_startSec = Time.time;
		m_state = State.Idle;
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// 表示完了状態の刷新。
	/// </summary>
	private void IdleStep() {
		if( Time.time - m_startSec < SHOW_SEC ) {
			return;
		}

		// Dismiss only starts the hide transition; renderers are turned off later, in HidingStep.
		m_panel.Dismiss();

		m_state = State.Hiding;
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// 隠蔽中状態の刷新。
	/// </summary>
	private void HidingStep() {
		if( m_panel.IsTransitioning ) {
			return;
		}

		// Turning renderers off after the transition matches the hidden state set up in Start.
		foreach (MeshRenderer rend in m_panel.GetComponentsInChildren<MeshRenderer>()) {
			rend.enabled = false;
		}

		m_state = State.Invisible;
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// テキストのセット。
	/// </summary>
	/// <param name="str">文字列</param>
	public void SetText(string str) {
		// Only the empty string is skipped; state is left as it was, so the scenario is not
		// blocked.
		if( str == string.Empty ) {
			return;
		}

		string replaceStr = StringUtil.ReplaceTalkMessage(str);
		m_text.Text = replaceStr;
		m_shadow.Text = replaceStr;
		// Renderers must be on again before BringIn, since Start and HidingStep turned them off.
		foreach (MeshRenderer rend in m_panel.GetComponentsInChildren<MeshRenderer>()) {
			rend.enabled = true;
		}

		m_panel.BringIn();
		// Calling this while Idle or Hiding also returns to Showing, so the SHOW_SEC timer starts
		// again after the new transition.
		m_state = State.Showing;
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// シナリオワーカークラスのアタッチ。
	/// </summary>
	/// <param name="core">シナリオコア</param>
	public static void AttachWorkerClass(ScenarioCore core) {
		// DetachWorkerClass removes the same static method, so the two calls must be paired.
		core.EventHandler += ScenarioEventHandler;
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// シナリオワーカークラスのデタッチ。
	/// </summary>
	/// <param name="core">シナリオコア</param>
	public static void DetachWorkerClass(ScenarioCore core) {
		core.EventHandler -= ScenarioEventHandler;
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// シナリオワーカークラスが利用するインスタンスの取得。
	/// </summary>
	/// <returns>シナリオワーカークラス</returns>
	private static IScenarioWorker GetInstance() {
		// Used as the factory passed to RegisterWorker; it looks up the scene object by name.
		GameObject go = GameObject.Find("DialogTextController");
		return go.GetComponent<DialogTextController>();
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// 登録したインスタンスを取得。
	/// </summary>
	/// <returns>シナリオワーカークラス</returns>
	public static DialogTextController GetRegisteredInstance() {
		return (DialogTextController)ScenarioCore.GetInstance().RegisterWorker(
			SCENARIO_WORKER_KEY, GetInstance);
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// スクリプトイベントハンドラ。
	/// </summary>
	/// <param name="core">シナリオコア</param>
	/// <param name="command">コマンド</param>
	/// <param name="args">引数</param>
	private static void ScenarioEventHandler(ScenarioCore core, ScenarioDefinition.Command command, object[] args) {
		IScenarioWorker retValWorker = null;

		switch( command ) {
		// Only this command is handled; any other leaves retValWorker null and the core is not
		// called.
		case ScenarioDefinition.Command.SetDialogWindowText:
			retValWorker = GetRegisteredInstance().SetText(args);
			break;
		}

		if( retValWorker != null ) {
			// The core receives this worker as the return-value worker for the command.
			core.SetRetValWorker(retValWorker);
		}
	}

	//=========================================================================
	// IScenarioWorker派生メンバ関数の実装
	//=========================================================================
	// @name IScenarioWorker派生メンバ関数の実装
	// @{

	/// <summary>
	/// シナリオワーカークラスの初期化。
	/// </summary>
	/// <param name="core">シナリオコアインスタンス。</param>
	public void InitAsScenarioWorker(ScenarioCore core) {
		Init();
	}
	//-------------------------------------------------------------------------
	/// <summary>
	/// シナリオワーカークラスの終端化。
	/// </summary>
	public void TermAsScenarioWorker() {
		Term();
	}
	//-------------------------------------------------------------------------
	/// <summary>
	/// シナリオ解釈がブロックされるかどうか判定。
	/// </summary>
	/// <returns>シナリオ解釈がブロックされるかどうか判定</returns>
	public bool IsBlockInterpret() {
		// Only Invisible, or any other value, gives false.
		bool retVal = false;
		switch( m_state ) {
		case State.Showing:
			retVal = true;
			break;

		case State.Idle:
			retVal = true;
			break;

		case State.Hiding:
			retVal = true;
			break;
		}

		return retVal;
	}
	//-------------------------------------------------------------------------
	/// <summary>
	/// スクリプトの戻り値を返す。
	/// </summary>
	/// <returns>シナリオコア用戻り値</returns>
	public object GetRetValue() {
		// Dialog display yields no return value.
		return null;
	}

	//=========================================================================
	// privateメンバ関数。
	//=========================================================================
	// @name privateメンバ関数。
	// @{

	//-------------------------------------------------------------------------
	/// <summary>
	/// テキストの設定。
	/// </summary>
	/// <param name="args">引数</param>
	/// <returns>IScenarioWorker派生クラス</returns>
	public IScenarioWorker SetText(object[] args) {
		try	{
			// Convert.ChangeType accepts values such as the string "3" or a long 3 and gives 3; a
			// missing or unconvertible argument throws and is caught below.
			int id = (int)Convert.ChangeType(args[0], typeof(int));
			ScenarioTextResource textResource = ScenarioCore.GetInstance().GetCurrentTextResource();
			// Without a text resource nothing is shown and the state is unchanged, yet the worker
			// is still returned.
			if( textResource == null ) {
				return this;
			}

			ScenarioTextResource.Entry e = textResource.GetEntry(id);
			SetText(e.message);

			return this;
		} catch( Exception e ) {
			// Errors are logged and the worker is still returned, so the core gets a worker in
			// every case.
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
			return this;
		}
	}

	/// @}
}
