/*
 * Places a previous and a next button at the two ends of a strip of a given width, with a
 * page-number label and a line, and reports taps as TAP_PREV and TAP_NEXT. Awake caches the child
 * components and the buttons' original sizes. Init repeats any lookup still missing, positions the
 * buttons and sets the module size. The buttons call back into this object, which plays a sound,
 * sends the event and resets the button's state.
 */
using UnityEngine;


/// <summary>
/// 前へ・次へ処理を行うボタン
/// </summary>
public class ModPageSwitchBtn : ModuleBase
{
	public class Param {
		public float width;
	}

	UIButton m_btnNext;
	UIButton m_btnPrev;
	SpriteText m_texPageNum;
	PackedSprite m_line;
	float m_fBtnNextWidth;		// 次ボタンの幅
	float m_fBtnNextHeight;		// 次ボタンの高さ
	float m_fBtnPrevWidth;		// 前ボタンの幅
	float m_fBtnPrevHeight;		// 前ボタンの高さ

	public static readonly int TOP_MIRGIN;		// 上マージン
	public static readonly int UNDER_MIRGIN = 8;	// 下マージン

	void Awake()
	{
		m_btnNext = transform.FindChild("BtnNext").GetComponent<UIButton>();
		m_btnPrev = transform.FindChild("BtnPrev").GetComponent<UIButton>();
		m_texPageNum = transform.FindChild("PageNum").GetComponent<SpriteText>();
		m_line = transform.FindChild("Line").GetComponent<PackedSprite>();

		m_fBtnNextWidth = m_btnNext.width;
		m_fBtnNextHeight = m_btnNext.height;
		m_fBtnPrevWidth = m_btnPrev.width;
		m_fBtnPrevHeight = m_btnPrev.height;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public override void Init(System.Object param) {
		Param parameter = param as Param;

		// Covers Init running before Awake, as on an inactive object; the sizes are read here so
		// the layout below can use them.
		if (m_btnNext == null) {
			m_btnNext = transform.FindChild("BtnNext").GetComponent<UIButton>();
			m_fBtnNextWidth = m_btnNext.width;
			m_fBtnNextHeight = m_btnNext.height;
		}

		if (m_btnPrev == null) {
			m_btnPrev = transform.FindChild("BtnPrev").GetComponent<UIButton>();
			m_fBtnPrevWidth = m_btnPrev.width;
			m_fBtnPrevHeight = m_btnPrev.height;
		}

		if (m_texPageNum == null) {
			m_texPageNum = transform.FindChild("PageNum").GetComponent<SpriteText>();
		}

		if (m_line == null) {
			m_line = transform.FindChild("Line").GetComponent<PackedSprite>();
		}

		// 前ボタン設定
		Vector3 v3BtnPrevPos = new Vector3(0.5f * (m_fBtnPrevWidth - parameter.width), 0f);
		// Puts the previous button's left edge at -width/2. With a width of 640 and a button 100
		// wide, x is -270, and the next button mirrors this at +270.
		m_btnPrev.transform.localPosition = v3BtnPrevPos;
		m_btnPrev.gameObject.SetActive(true);
		m_btnPrev.scriptWithMethodToInvoke = this;	// Script を、自分自身に参照させる

		// 次ボタン設定
		Vector3 v3BtnNextPos = new Vector3(0.5f * (parameter.width - m_fBtnNextWidth), 0f);
		m_btnNext.transform.localPosition = v3BtnNextPos;
		m_btnNext.gameObject.SetActive(true);
		m_btnNext.scriptWithMethodToInvoke = this;	// Script を、自分自身に参照させる

		// The next button sits at y 0, so Height becomes the line's distance from 0 plus half the
		// button's and half the line's height. A line at y -40 that is 4 high, under a button 60
		// high, gives 72.
		this.gameObject.SetActive(true);

		// 横線の上端まで高さ
		Height = m_btnNext.gameObject.transform.localPosition.y
					+ Mathf.Abs(m_line.gameObject.transform.localPosition.y)
					+ (m_btnNext.height + m_line.height) / 2.0f;

		// 画面幅に設定
		Width = parameter.width;
	}

	/// <summary>
	/// ページ番号の表示設定
	/// </summary>
	public void SetPageNum(string text)
	{
		m_texPageNum.Text = text;
	}


	//==========================================
	// 前へ・次へ ボタンのタップイベント処理
	//==========================================

	private void OnTappedNext()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_NEXT);
		m_btnNext.SetState(0);
	}

	private void OnTappedPrev()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f);
		NotifyUIEvent(UI_EVENT.TAP_PREV);
		m_btnPrev.SetState(0);
	}
}
