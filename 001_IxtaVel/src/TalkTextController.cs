/*
 * MonoBehaviour that types dialogue into the talk window page by page. SetText wraps the buffered
 * text and splits it into pages of up to three lines, brings the panel in if needed, and enters
 * Play. Update then reveals one more character every m_intervalSec and waits in WaitConfirm with
 * blinking cursors. A touch release fires the callback set through SetOnClickCB, which answers
 * with Skip or Confirm. Confirm moves to the next page or resets to Idle, and IsFinish reports
 * Idle so the interpreter blocks while text is shown.
 */
using UnityEngine;
using ScenarioDefinition;

public class TalkTextController : MonoBehaviour, IScenarioWorker
{
	public static string SCENARIO_WORKER_KEY = "TalkTextController";

	// State パターン．

	public delegate void OnClickCB();
	private OnClickCB m_onClickCb; // クリックが行われたときのコールバック．

	/// <summary>
	/// Idle means nothing is pending; ReadyPlay waits for the panel's show transition; Play reveals
	/// characters; WaitConfirm holds a fully shown page.
	/// </summary>
	public enum State
	{
		Idle,
		ReadyPlay,
		Play,
		WaitConfirm,
	}

	private GameObject m_windowFrame;
	private GameObject m_windowFrameSS;
	private SpriteText m_talkText;
	private SpriteText m_talkShadow;
	private SpriteText m_nameText;
	private SpriteText m_nameShadow;
	private GameObject m_skipButton;

	private State m_state;
	/// <summary>
	/// Number of characters of the current page already written to the text objects.
	/// </summary>
	private int m_oldNumDisps;
	private string[] m_pages;
	private bool m_skipConfirm; // これが真の場合 Play 進行中に, WaitConfirm を経ずに Idle に遷移する．
	private int m_pageIdx; // 何番目のページか?

	private float m_intervalSec; // 何秒ごとに 1 文字表示するか?

	/// <summary>
	/// Seconds spent in Play on the current page; reset for each page and set to 9999 by Skip.
	/// </summary>
	private float m_totalPlayingSecond;

	/// <summary>
	/// Tracks whether the panel was brought in, so a repeated Show or Hide does nothing.
	/// </summary>
	private bool m_show;
	private bool m_visibleFrame;
	private bool m_touchable;

	//************************************************

	private const float HIGHEST_INTERVAL_SEC = 0.01f; // 文字の更新が最も速い場合の秒数．
	private const float LOWEST_INTERVAL_SEC = 0.1f; // 文字の更新が最も遅い場合の秒数．

	private const int NUM_LINES_IN_PAGE = 3; // 1ページに最大何行表示するか．

	private string m_innerBuf = string.Empty; // SetText() で内部で追加した文字列を管理するバッファ．

	private TalkNextCursor[] m_nextCursor = new TalkNextCursor[2];

	private bool m_touchStart;

	/// <summary>
	/// Child objects are found by fixed hierarchy names, so a missing child throws here.
	/// </summary>
	private void Start()
	{
		m_windowFrame = transform.Find("FrameRoot").gameObject;
		m_windowFrameSS = transform.Find("TextWindowSS").gameObject;

		Transform talkTextAnchor = transform.Find("TextRoot/TalkText");
		m_talkText = talkTextAnchor.GetComponent<SpriteText>();
		m_talkShadow = talkTextAnchor.transform.Find("Shadow").GetComponent<SpriteText>();

		Transform nameTextAnchor = transform.Find("TextRoot/NameText");
		m_nameText = nameTextAnchor.GetComponent<SpriteText>();
		m_nameShadow = nameTextAnchor.transform.Find("Shadow").GetComponent<SpriteText>();

		m_skipButton = transform.Find("QuitButton").gameObject;

		for (int i = 0; i < 2; i++) {
			string name = string.Format("NextCursorRoot/NextCursor_0{0}", i);
			m_nextCursor[i] = m_windowFrame.transform.Find(name).GetComponent<TalkNextCursor>();
		}

		HideNextCursor();

		m_visibleFrame = true;
	}

	private void Init()
	{
		// Clearing the callback means SetOnClickCB must be called again before new text, as
		// TalkManager does on every SetText and AddText.
		m_onClickCb = null;
		m_state = State.Idle;
	}

	private void Update()
	{
		QueryTouch();

		switch (m_state) {
		default:
			DebugUtil.LogError("Undefined state: " + m_state);
			m_state = State.Idle;
			break;

		case State.Idle:
			break;

		case State.ReadyPlay:
			break;

		case State.Play:
			m_totalPlayingSecond += Time.deltaTime;
			// With m_intervalSec at 0.05, 0.23 s of play gives 4 characters; the count is then
			// clamped to the page length.
			int numDisps = (int)(m_totalPlayingSecond / m_intervalSec);
			if (numDisps > m_pages[m_pageIdx].Length) {
				numDisps = m_pages[m_pageIdx].Length;
			}
			// While the scenario is skipping, the whole page appears in one frame.
			if (ScenarioCore.GetInstance().Skipping) {
				numDisps = m_pages[m_pageIdx].Length;
			}

			if (numDisps > m_oldNumDisps) {
				m_oldNumDisps = numDisps;

				if (m_pageIdx >= m_pages.Length) {
					DebugUtil.LogError("pageIdx over: " + m_pageIdx);
					m_state = State.Idle;
					break;
				}

				string dispString = m_pages[m_pageIdx].Substring(0, numDisps);
				m_talkText.Text = dispString;
				m_talkShadow.Text = dispString;

				// A page that ends with m_skipConfirm set goes straight to Idle, so a
				// partial-range text ends without waiting for a click.
				if (numDisps >= m_pages[m_pageIdx].Length) {
					if (m_skipConfirm) {
						m_state = State.Idle;
					} else {
						this.SetState_WaitConfirm();
					}
				}
			}
			break;

		case State.WaitConfirm:
			// While skipping, each page is confirmed automatically.
			if (ScenarioCore.GetInstance().Skipping) {
				this.Clicked();
			}
			break;
		}
	}

	private void QueryTouch()
	{
		// A click is a release: a first touch must begin while no pointer hits the UI, and Clicked
		// fires on the frame when no touches remain.
		if (!m_touchable) {
			return;
		}

		UIManager uiMgr = GameObject.Find("UIManager").GetComponent<UIManager>();
		if (uiMgr.DidAnyPointerHitUI()) { return; }

		if (!m_touchStart) {
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					m_touchStart = true;
				}
			}
		} else {
			if (Input.touchCount <= 0) {
				m_touchStart = false;
				this.Clicked();
			}
		}
	}

	public bool Confirm()
	{
		this.HideNextCursor();

		if (m_pages == null) {
			return true; // abort.
		}

		SoundWorker soundWorker = SoundWorker.GetRegisteredInstance();
		soundWorker.PlaySe("SE_SYS_PAGE_NEXT", 0f);

		// With three pages, confirming on index 2 calls Init and returns true; on index 0 or 1 it
		// prepares the next page, returns to Play and returns false.
		if (m_pageIdx >= m_pages.Length - 1) {
			Init();
			return true;
		}

		this.StandByPage(m_pageIdx + 1, keepDispState: false);
		m_state = State.Play;
		return false;
	}

	private void StandByPage(int pageIdx, bool keepDispState)
	{
		m_pageIdx = pageIdx;

		// Keeping the display state lets appended text continue typing from the characters already
		// shown.
		if (!keepDispState) {
			m_oldNumDisps = 0;
			m_totalPlayingSecond = 0f;
			m_talkText.Text = string.Empty;
			m_talkShadow.Text = string.Empty;
		}
	}

	public void SetText(bool isAdd, string str, int startIdx = 0, int endIdx = -1, bool lightSetup = false)
	{
		if (str == null) {
			return;
		}
		// Empty text resets to Idle and clears the click callback; null text changes nothing.
		if (str == string.Empty) {
			Init();
			return;
		}

		if (!lightSetup) {
			str = StringUtil.ReplaceTalkMessage(str);
		}

		// Any explicit end index makes the text finish without a confirmation wait.
		m_skipConfirm = (endIdx != -1);

		// The default range takes the whole string; otherwise characters from startIdx up to
		// endIdx are copied, with -1 meaning the end, so "abcdef" with 2 and 4 adds "cd".
		if (startIdx == 0 && endIdx == -1) {
			if (isAdd) {
				m_innerBuf += str;
			} else {
				m_innerBuf = str;
			}
		} else {
			if (!isAdd) {
				m_innerBuf = string.Empty;
			}

			if (endIdx == -1) {
				endIdx = str.Length;
			}

			for (int i = startIdx; i < endIdx; i++) {
				m_innerBuf += str[i];
			}
		}

		// Light setup also skips ReplaceTalkMessage, so the whole buffer becomes one page of any
		// length.
		if (lightSetup) {
			// DisplayString による折り返しは適用しない．
			m_pages = new string[1];
			m_pages[0] = m_innerBuf;
		} else {
			// 機種依存の文字列折り返し処理を行う．
			bool lastHidden = m_talkText.IsHidden();
			m_talkText.Hide(true);

			string oldStr = m_talkText.Text;
			m_talkText.Text = m_innerBuf;
			string wordWrapped = StringUtil.WordWrap(m_talkText.DisplayString);
			string[] lines = wordWrapped.Split('\n');

			// Rounds up: 7 lines make (7 + 2) / 3 = 3 pages, the last holding one line; Split
			// always returns at least one line, so there is at least one page.
			int numPages = (lines.Length + (NUM_LINES_IN_PAGE - 1)) / NUM_LINES_IN_PAGE;
			m_pages = new string[numPages];
			for (int p = 0; p < numPages; p++) {
				m_pages[p] = string.Empty;
				for (int l = 0 ; l < NUM_LINES_IN_PAGE; l++) {
					int lineIdx = p * NUM_LINES_IN_PAGE + l;
					if (lineIdx >= lines.Length) {
						break;
					}
					if (l > 0) {
						m_pages[p] += '\n';
					}
					m_pages[p] += lines[lineIdx];
				}
			}

			m_talkText.Text = oldStr;
			m_talkShadow.Text = oldStr;
			m_talkText.Hide(lastHidden);
		}

		// Replacing restarts at page 0 with a blank window; appending keeps the page index and the
		// shown count.
		if (!isAdd) {
			StandByPage(0, false);
		} else {
			StandByPage(m_pageIdx, true); // keepDispState = true
		}

		UIPanel panel = gameObject.GetComponent<UIPanel>();

		// A hidden window waits in ReadyPlay until the panel's show transition calls
		// ResumeSetText; a window that is already shown goes to Play at once.
		if (!this.IsShow()) {
			m_state = State.ReadyPlay;
			panel.AddTempTransitionDelegate(ResumeSetText);
			Show();
		} else {
			ResumeSetText(panel, panel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward));
		}
	}

	private void ResumeSetText(UIPanelBase panel, EZTransition transition)
	{
		m_state = State.Play;
	}

	public void SetName(string str)
	{
		if (str == null) {
			return;
		}

		m_nameText.Text = str;
		m_nameShadow.Text = str;
	}

	public void Skip()
	{
		// 9999 seconds pushes the character count past any page length, so the next Update clamps
		// it and shows the whole page.
		m_totalPlayingSecond = 9999; // make skip
	}

	public void SetOnClickCB(OnClickCB cb)
	{
		m_onClickCb = cb;
	}

	private void Clicked()
	{
		if (m_onClickCb != null) {
			m_onClickCb();
		}
	}

	public bool IsFinish()
	{
		// ReadyPlay counts as unfinished, so the interpreter also blocks during the show
		// transition.
		return m_state == State.Idle;
	}

	public void Show()
	{
		if (m_show) return;
		UIPanel panel = this.gameObject.GetComponent<UIPanel>();
		if (ScenarioCore.GetInstance().Skipping) {
			panel.BringInImmediate();
		} else {
			panel.BringIn();
		}

		m_show = true;
	}

	public void Hide(bool isImmediate = false)
	{
		if (!m_show) return;
		UIPanel panel = this.gameObject.GetComponent<UIPanel>();
		if (isImmediate || ScenarioCore.GetInstance().Skipping) {
			panel.DismissImmediate();
		} else {
			panel.Dismiss();
		}

		m_show = false;
	}

	public bool IsTransitioning()
	{
		UIPanel panel = this.GetComponent<UIPanel>();
		return panel.IsTransitioning;
	}

	public bool IsShow()
	{
		return m_show;
	}


	public void SetFrameVisibility(bool visibility)
	{
		MeshRenderer[] renderers = m_windowFrame.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer renderer in renderers) {
			renderer.enabled = visibility;
		}

		m_visibleFrame = visibility;
	}

	public bool GetFrameVisibility()
	{
		return m_visibleFrame;
	}

	public void SetFrameSSVisibility(bool visibility)
	{
		m_windowFrameSS.renderer.enabled = visibility;
	}

	public void SetTouchable(bool touchable)
	{
		m_touchable = touchable;
	}

	public bool GetTouchable()
	{
		return m_touchable;
	}


	public void SetNameColor(Color col)
	{
		m_nameText.SetColor(col);
	}

	public Color GetNameColor()
	{
		return m_nameText.color;
	}

	public void SetTalkColor(Color col)
	{
		m_talkText.SetColor(col);
	}

	public Color GetTalkColor()
	{
		return m_talkText.color;
	}

	public State GetState()
	{
		return m_state;
	}

	private void SetState_WaitConfirm()
	{
		m_state = State.WaitConfirm;

		ShowNextCursor();
	}

	private void ShowNextCursor()
	{
		for (int i = 0; i < 2; i++) {
			m_nextCursor[i].Show();
		}
	}

	private void HideNextCursor()
	{
		for (int i = 0; i < 2; i++) {
			m_nextCursor[i].Hide();
		}
	}

	public void SetVisibility(bool visibility)
	{
		// Unlike SetFrameVisibility, this also hides the texts, their shadows and the skip button,
		// and it leaves m_visibleFrame unchanged.
		MeshRenderer[] renderers = m_windowFrame.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer renderer in renderers) {
			renderer.enabled = visibility;
		}

		m_talkText.Hide(!visibility);
		m_talkShadow.Hide(!visibility);
		m_nameText.Hide(!visibility);
		m_nameShadow.Hide(!visibility);

		m_skipButton.renderer.enabled = visibility;
	}

	//
	// Use from ScenarioManager.
	//

	public static void AttachWorkerClass(ScenarioCore core)
	{
		// 追加するハンドラが(イベントの発生した順に呼ばれるように)末尾に追加されるように注意すること．
		core.EventHandler += ScenarioEventHandler;
	}

	public static void DetachWorkerClass(ScenarioCore core)
	{
		core.EventHandler -= ScenarioEventHandler;
	}

	private static IScenarioWorker GetInstance()
	{
		return GameObject.Find("TalkTextController").GetComponent<TalkTextController>();
	}

	public static TalkTextController GetRegisteredInstance()
	{
		return ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, GetInstance) as TalkTextController;
	}

	private static void ScenarioEventHandler(ScenarioCore core, Command command, object[] args)
	{
		// ダミーのメソッドリターン値としてnullを入れておけば，コール元で受け取るメソッドリターン値がnullで上書きされることはない．

		IScenarioWorker retValWorker = null;
		switch (command) {
		case Command.HideTalkWindow:
			retValWorker = GetRegisteredInstance().Hide(args);
			break;

		case Command.SetTalkWindowVisibility:
			retValWorker = GetRegisteredInstance().SetVisibility(args);
			break;

		case Command.ShowTalkWindow:
			retValWorker = GetRegisteredInstance().Show(args);
			break;
		}

		if (retValWorker != null) {
			core.SetRetValWorker(retValWorker);
		}
	}

	//
	// IScenarioWorker
	//

	public void InitAsScenarioWorker(ScenarioCore core)
	{
		this.SetTouchable(true);
		this.Hide(isImmediate: true);
		this.SetFrameSSVisibility(false);

		DebugUtil.Log("MessageSpeed = " + UserData.GetMessageSpeed());
		// A speed of 0 gives 0.1 s per character and 255 gives 0.01 s; Mathf.Lerp clamps, and 51
		// gives, for example, 0.1 - 0.09 × 0.2 = 0.082 s.
		m_intervalSec = Mathf.Lerp(LOWEST_INTERVAL_SEC, HIGHEST_INTERVAL_SEC, UserData.GetMessageSpeed() / 255f);
		if (m_intervalSec <= 0.0f) {
			DebugUtil.LogError("Invalid interval second: " + m_intervalSec);
			m_intervalSec = HIGHEST_INTERVAL_SEC;
		}

		m_touchable = true;
		m_touchStart = false;
	}

	public void TermAsScenarioWorker()
	{
		this.SetTouchable(false);
		this.Hide(isImmediate: true);
	}

	public bool IsBlockInterpret() { return !IsFinish(); }

	public object GetRetValue() { return null; }

	//
	// Command
	//

	public IScenarioWorker SetVisibility(object[] args)
	{
		int visibility;
		try {
			visibility = (int)System.Convert.ChangeType(args[0], typeof(int));
		} catch (System.Exception e) {
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
			visibility = 1; // error. true as default.
		}

		// Any nonzero value counts as visible.
		this.SetVisibility(visibility != 0);

		return this;
	}

	public IScenarioWorker Show(object[] args)
	{
		Show();
		return this;
	}

	public IScenarioWorker Hide(object[] args)
	{
		Hide();
		return this;
	}
}
