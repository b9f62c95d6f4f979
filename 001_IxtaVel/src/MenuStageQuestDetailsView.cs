/*
 * Shows the details panel for one stage quest. Show looks up the quest info by ID and replaces any
 * previous text area with one of three prefabs, chosen by display type and the quest's daily clear
 * limit. It then fills in the title, the description and, for limited quests, a caution line and a
 * clear-count line. Show also sets m_isLimitedClearCount and m_isLimitedChallenge, which
 * OnTappedApply reads later to set Stage.Manager.Instance.IsJumpMenuItem before raising its UI
 * event. Buttons are hidden first and then re-enabled per type through SetEnableGameObject, which
 * also makes this view each button's invoke target.
 */
using UnityEngine;

public class MenuStageQuestDetailsView : ViewBase
{
	// 表示タイプ.
	public enum TYPE
	{
		/// <summary>
		/// OCCUR is pinned to 0, so the rest number on from it. OCCUR and NONE get the button-less
		/// text area; DETAIL, DISABLE and ABORT get a prefab with buttons.
		/// </summary>
		OCCUR		= 0,	// 出現時
		DETAIL				// 詳細
			,
		ABORT				// 挑戦符未入手
			,
		DISABLE				// 条件未達成
			,
		NONE				// 未選択
			,
	};

	public class Param
	{
		public TYPE type;			// 表示タイプ.
		public uint questId;		// 詳細表示するクエストID.
	}

	// テキストID.
	const uint TEXT_ID_TRY_NUM_CAUTION	= 786469u;
	const uint TEXT_ID_TRY_NUM			= 786470u;
	const uint TEXT_ID_TRY_NUM_LIMIT	= 786471u;

	// プリハブ.
	[SerializeField] Object		m_prefabText					= null;	// テキストエリア.
	[SerializeField] Object		m_prefabTextAreaWithButton		= null;	// テキストエリア（ボタン付き）.
	[SerializeField] Object		m_prefabTextAreaWithoutButton	= null;	// テキストエリア（ボタン無し）.
	/// <summary>
	/// Chosen only when m_isLimitedClearCount is set, which Show allows only for TYPE.DETAIL with a
	/// daily clear limit above zero.
	/// </summary>
	[SerializeField] Object		m_prefabTextAreaWithButtonWithRemainTryNum	= null;	// テキストエリア（ボタン付き、挑戦可能回数）.

	/// <summary>公開変数 : クエストの情報.</summary>
	public Stage.StageQuestInfo	m_questInfo = null;

	/// <summary>公開変数 : クリア回数に制限あるか.</summary>
	public bool					m_isLimitedClearCount = false;
	/// <summary>
	/// Set by Show only when today's clear count has reached the daily limit. OnTappedApply reads
	/// it together with m_isLimitedClearCount.
	/// </summary>
	public bool					m_isLimitedChallenge = false;
	
	/// <summary>
	/// Kept so the next Show can destroy the old text area before instantiating its replacement;
	/// otherwise areas would pile up under the anchor.
	/// </summary>
	private GameObject m_textArea = null;	// 現在表示中のテキストエリア.

	private UIController m_uiController;
	public UIController UiController
	{
		get
		{
			// Looked up by scene path on first access and cached after that. The path must exist,
			// because GetComponent is called on the Find result directly.
			if (m_uiController == null)
			{
				m_uiController = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
			}
			return m_uiController;
		}
	}
	
	void OnDestroy()
	{
	}
	
	/*=================================================================================================
	/*監視.
	 -------------------------------------------------------------------
	 -------------------------------------------------------------------*/

	// 表示.
	public void Show(Param param)
	{
		// Reactivates the direct children only (not deeper descendants) before the panel itself is
		// switched on.
		foreach (Transform child in gameObject.transform)
		{
			child.gameObject.SetActive(true);
		}
		
		gameObject.SetActive(true);

		//クエスト情報取得.
		m_questInfo = Stage.Manager.Instance.GetQuestInfo( param.questId );

		// クリア回数リミットの有無.
		m_isLimitedClearCount = false;
		m_isLimitedChallenge = false;
		// Both flags are reset on every Show. Example: a limit of 3 with type DETAIL sets the
		// limit flag; a limit of 0, or type DISABLE with any limit, leaves it false.
		if (m_questInfo.m_nClearLimitPerDay > 0 && param.type == TYPE.DETAIL)
		{
			m_isLimitedClearCount = true;
		}

		// 項目.
		GameObject text_area = null;
		{
			GameObject anchor_textarea = transform.FindChild("AnchorTextArea").gameObject;
{
				// テキストエリア.
				{
					Object res =  m_prefabTextAreaWithButton;
					// Example: OCCUR or NONE takes the button-less prefab even for a limited
					// quest; DETAIL with a limit takes the remaining-count prefab; DISABLE and
					// ABORT take the plain button prefab.
					if ( param.type == TYPE.OCCUR ||  param.type == TYPE.NONE)
					{
						// ボタンなし.
						res =  m_prefabTextAreaWithoutButton;
					}
					else if (m_isLimitedClearCount)
					{
						// 挑戦可能回数
						res = m_prefabTextAreaWithButtonWithRemainTryNum;
					}
					if (m_textArea != null)
					{
						Destroy(m_textArea);
					}
					text_area = Instantiate( res ) as GameObject;
					m_textArea = text_area;
					// The new area goes under AnchorTextArea, which is a fixed child of this view
					// and survives between calls.
					GameObjectUtil.Attatch( text_area, anchor_textarea );
			
					// ボタン.
					// 一度すべて押せない状態にしてから.
					{
						// Both buttons are hidden and reset to pushable first, so each case below
						// only has to switch on the one it needs.
						string[] buttons = { "BtnApply", "BtnAbort" };
						foreach (string btn in buttons)
						{
							SetEnableGameObject(text_area, btn, false, true);
						}
					}

					// タイプにより、表示を切り替え.
					PackedSprite category_obj = transform.FindChild("Category").GetComponent<PackedSprite>();
					// DISABLE shows Apply but leaves it unpushable. ABORT shows Abort instead.
					// NONE and OCCUR show no button, and their prefab may lack the buttons, which
					// SetEnableGameObject tolerates.
					switch (param.type)
					{
					case TYPE.NONE:						// 未選択.
						category_obj.PlayAnim("Detail");
						break;
					case TYPE.OCCUR:					// 出現時.
						category_obj.PlayAnim("Occur");
						break;
					case TYPE.DETAIL:					// 詳細.
						category_obj.PlayAnim("Detail");
						SetEnableGameObject(text_area, "BtnApply", true, true);
						break;
					case TYPE.DISABLE:					// 条件未達成.
						category_obj.PlayAnim("Detail");
						SetEnableGameObject(text_area, "BtnApply", true, false);
						break;
					case TYPE.ABORT:					// 挑戦符未所持.
						category_obj.PlayAnim("Detail");
						SetEnableGameObject(text_area, "BtnAbort", true, true);
						break;
					}

					// タイトル.
					SpriteText titleText = text_area.transform.FindChild("TitleText").GetComponent<SpriteText>();
					// The title and the description below are both looked up from the quest ID
					// cast to int.
					string title = TextResource.GetBossQuestName((int)param.questId);
					titleText.Text =  title;

					//テキスト.
			        GameObject item01 = (GameObject)Instantiate( m_prefabText, new Vector3(0.0f, 0.0f, -0.01f), Quaternion.identity ); 
			        SpriteText text = item01.transform.FindChild("Text").GetComponent<SpriteText>();
					text.Text = TextResource.GetBossQuestDescription((int)param.questId);
					
					// 座標計算.
					UIScrollList scrollList = text_area.transform.FindChild("MenuList").GetComponent<UIScrollList>();
					scrollList.AddItem( item01 );
					scrollList.RepositionItems();
					
					// リミット表示あり？
					if (m_isLimitedClearCount)
					{
						// 挑戦回数の注意書き.
						SpriteText tryNumCaution = text_area.transform.FindChild("TryNumCaution").GetComponent<SpriteText>();
						tryNumCaution.Text = string.Format (TextResource.GetText(TEXT_ID_TRY_NUM_CAUTION), m_questInfo.m_nClearLimitPerDay);

						// 残回数.
						SpriteText clearCount = text_area.transform.FindChild("ClearCount").GetComponent<SpriteText>();
						SpriteText clearCountLimited = text_area.transform.FindChild("ClearCountLimited").GetComponent<SpriteText>();
						// Example: with a limit of 3 and 1 clear today, ClearCount shows 1. With 3
						// clears, ClearCountLimited shows the limit of 3, and m_isLimitedChallenge
						// becomes true.
						if (m_questInfo.m_nClearLimitPerDay > m_questInfo.m_nTodayClearCount)
						{
							clearCount.gameObject.SetActive(true);
							clearCountLimited.gameObject.SetActive(false);
							clearCount.Text = string.Format (TextResource.GetText(TEXT_ID_TRY_NUM), m_questInfo.m_nTodayClearCount);
						}
						else
						{
							clearCount.gameObject.SetActive(false);
							clearCountLimited.gameObject.SetActive(true);
							clearCountLimited.Text = string.Format (TextResource.GetText(TEXT_ID_TRY_NUM_LIMIT), m_questInfo.m_nClearLimitPerDay);
							m_isLimitedChallenge = true;
						}
					}//if ( m_isLimitedClearCount )

					// 表示のタイプにより.
					switch (param.type)
					{
					// Only the OCCUR type plays a sound; the other types open silently.
					case TYPE.OCCUR:
						// 出現音.
						Sound.PlaySe("SE_SYS_DW_OPNE", 0f);
						break;
					}
				}
			}
		}
	}//Show()
	

	// 非表示.
	public void Hide()
	{
		// Only deactivates the panel. The current text area stays in m_textArea until the next
		// Show replaces it.
		gameObject.SetActive(false);
		NotifyUIEvent(UI_EVENT.CLOSE);
	}
	

	
	//=================================================================================================
	/*コントロール関数.
	 -------------------------------------------------------------------
	 -------------------------------------------------------------------*/
	
	//ボタンのオンオフ.
	private void SetEnableGameObject(GameObject root, string btn_name, bool enable, bool pushable = true)
	{
		// Returns quietly when the named child or its UIButton is missing, so callers can name
		// buttons the chosen prefab doesn't have.
		Transform t = root.transform.FindChild(btn_name);
		if (t == null) {return;}
		
		UIButton btn = t.GetComponent<UIButton>();
		if (btn == null) {return;}
		
		btn.gameObject.SetActive(enable);
		// Routes the button's invoke to this view, where the OnTapped handlers below live.
		btn.scriptWithMethodToInvoke = this;
		// Only a shown but unpushable button is touched here. A hidden button, or a shown and
		// pushable one, keeps its controlIsEnabled as it was.
		if (enable && !pushable) {btn.controlIsEnabled = false;}
	}
	

	
	//＝＝＝ 入力：アクション系 ＝＝＝
	// 入力：ボス挑戦
	private void OnTappedApply()
	{
		Sound.PlaySe("SE_SYS_TOUCH_OK", 0f);//SE

		//ボスに1対1出撃が可能なら、メニューをスキップしてクエスト開始処理へ移る.
		if(m_isLimitedClearCount && m_isLimitedChallenge)
		{
			Stage.Manager.Instance.IsJumpMenuItem = true;
		}else{
			Stage.Manager.Instance.IsJumpMenuItem = false;
		}

		NotifyUIEvent(UI_EVENT.TAP_BOSS_APPLY); 
	}
	
	// 入力：挑戦符無し
	private void OnTappedAbort()
	{
		Sound.PlaySe("SE_SYS_TOUCH_OK", 0f);
		// Raised by the Abort button, which Show enables only for the ABORT type.
		NotifyUIEvent(UI_EVENT.TAP_BOSS_ABORT);
	}

	// 入力：閉じる
	private void OnTappedClose()
	{
		Sound.PlaySe("SE_SYS_TOUCH_CAN", 0f); // SE
		NotifyUIEvent(UI_EVENT.TAP_BOSS_CLOSE);
	} //OnTappedClose()
	
} //class MenuStageQuestDetailsView
