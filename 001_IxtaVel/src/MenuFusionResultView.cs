/*
 * Shows the result of a recipe power-up. Show stores the result, looks up the base recipe, has
 * Init build the recipe info panel, the exp bar and the appear, heroine, words and stars effects,
 * then fades the screen in and sets the first state. From then on Update calls the current state
 * each frame. The states run in turn: stateResult waits for the appear effect, stateExpUp fills
 * the bar, and stateLevelUp plays the level-up effect and refreshes level-based values, looping
 * back until stateIdle. A left mouse press sets m_skip, which makes each remaining bar segment
 * finish on the frame it starts.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

/// <summary>
/// 強化ビュー.
/// </summary>
public class MenuFusionResultView : ViewBase
{
	private const float EXP_BAR_WIDTH		= 420.0f;

	/// <summary>
	/// Bar speed limits in bars per second; for example, 1.7 bars left gives 1.7 / EXP_BAR_SEC =
	/// 1.7, clamped to 0.5, so the fill takes about 3.4 seconds plus level-up effects.
	/// </summary>
	private const float EXP_BAR_SPD_MAX		= 0.5f;
	private const float EXP_BAR_SPD_MIN		= 0.1f;
	private const float EXP_BAR_SEC			= 1.0f;	// Exp Bar変動秒数.
	
	/// <summary>
	/// このビュー中で使用しているプレハブ.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabItem	= null;		// 材料用.

	/// <summary>
	/// 演出.Appear.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftAppear = null;
	/// <summary>
	/// 演出.Appear成功.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftAppearSuccess = null;
	
	/// <summary>
	/// 演出.Appearヒロイン.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftHeroine = null;
	/// <summary>
	/// 演出.Appearヒロイン成功.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftHeroineSuccess = null;
	
	/// <summary>
	/// 演出.Appear台詞ウィンドウ.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftWords = null;
	/// <summary>
	/// 演出.Appear台詞ウィンドウ成功.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftWordsSuccess = null;
	
	/// <summary>
	/// 演出.Appear背景の★.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftStars = null;
	/// <summary>
	/// 演出.Appear背景の★成功.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftStarsSuccess = null;

	/// <summary>
	/// 演出.レベルアップ.
	/// </summary>
	[SerializeField]
	private UnityEngine.Object m_prefabEftLevelUp = null;
	
	/// <summary>
	/// Computed once in Init and used unchanged for every level segment.
	/// </summary>
	private float							m_exp_bar_spd;	// エフェクト用Expバーの速度.
	private Composition.PowerUpResult		m_result;		// 材料へ作用した結果.
	
	private Restaurant.RecipeInfo			m_base_recipe;	// ベースレシピ情報.

	private ModExpBar						m_modExpBar;		// レシピレベル用Exp.
	private ModRecipeInfo					m_modRecipe;		// ベースレシピ情報.

	/// <summary>
	/// stateResult waits until this effect's animation stops; m_eftLevelUp is created on the first
	/// level-up and replayed for later ones.
	/// </summary>
	private GameObject						m_eftAppear;
	private GameObject						m_eftLevelUp;
	/// <summary>
	/// Level-ups still to animate; starts at now_level - pre_level and drops by one each time the
	/// bar reaches 1.0.
	/// </summary>
	private int								m_lvup_count;
	/// <summary>
	/// Current fill and segment target, both as fractions of one bar; the goal is 1.0 while
	/// level-ups remain, otherwise now_exp / next_exp.
	/// </summary>
	private float							m_expbar_val;
	private float							m_expbar_goal;
	/// <summary>
	/// Never cleared, so once set every later segment also completes at once and the status-up
	/// sound is not played again.
	/// </summary>
	private bool							m_skip;
	/// <summary>
	/// Lets the status-up sound play once per segment; cleared after each level-up.
	/// </summary>
	private bool							m_se_lvup;

	/// <summary>
	/// Null until Show runs, so Update does nothing before then.
	/// </summary>
	private Action							m_state = null;

    private SoundEffectPlayer m_player  = null;
    private UIController m_uiController = null;
    const float FADE_IN_DELAY   = 0.5f;
    const float FADE_IN_TIME    = 0.5f;

    //	----------------------------------------------.
    /// <summary>
    /// 表示.
    /// </summary>
    public void Show(SoundEffectPlayer player, UIController ui_controller, Composition.PowerUpResult result)
    {
        m_player            = player;
        m_uiController      = ui_controller;

        m_result = result;

		// Must come before Init, which reads m_base_recipe and m_result.
		m_base_recipe = RestaurantWork.Instance.GetRecipeInfo(result.recipe_id);

        UIPanel panel = base.GetComponentInChildren<UIPanel>();
        if (panel != null)
        {
            panel.BringIn();
        }

        Init();
        
        if (m_player != null)
        {
            m_player.PlayTrack(1);
        }

        base.StartCoroutine(FadeIn());

		m_state = stateResult;
    }

    /// <summary>
    /// 隠す場合に呼ぶ.
    /// </summary>
    public void Hide()
    {
        base.NotifyUIEvent(UI_EVENT.CLOSE);
        // Stopping coroutines keeps a FadeIn still waiting out its delay from fading after the
        // view closes.
        base.StopAllCoroutines();
        if (m_uiController != null)
        {
            m_uiController.FadeIn(0.0f, UIFade.LAYER.MENU_SCREEN);
        }
    }

	/// <summary>
	/// Update.
	/// </summary>
	void Update()
	{
		if(Input.GetMouseButtonDown(0)) m_skip = true;
		if(m_state != null)	 m_state();
	}

	/// <summary>
	/// 演出待ち.
	/// </summary>
	private void stateResult()
	{
		// With no appear effect the bar starts on the next frame.
		if(m_eftAppear == null || !m_eftAppear.animation.isPlaying) m_state = stateExpUp;
	}

	/// <summary>
	/// Expバー.
	/// </summary>
	private void stateExpUp()
	{
		if(m_se_lvup == false && m_skip == false)
		{
			m_se_lvup = true;
			Sound.PlaySe("SE_GO_STATUS_UP", 0);
		}
		// Jumping to the goal makes the addition below overshoot, so the clamp ends the segment on
		// this frame.
		if(m_skip)	m_expbar_val = m_expbar_goal;
		m_expbar_val += m_exp_bar_spd * Time.deltaTime;
		if(m_expbar_val > m_expbar_goal)
		{
			m_expbar_val = m_expbar_goal;

			// レベルアップ中.
			if(0 < m_lvup_count)
			{
				// Decremented before the effect plays, so stateLevelUp sees only the level-ups
				// left after this one.
				--m_lvup_count;

				// レベルアップの演出.
				if(m_eftLevelUp == null)
				{
					GameObject eft = UnityEngine.Object.Instantiate(m_prefabEftLevelUp, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;
					GameObject anc = base.transform.FindChild ("Root/ResultBase/AnchorEftLevelUp").gameObject;
					GameObjectUtil.Attatch(eft, anc);
					m_eftLevelUp = eft;
				}	// if.
				m_eftLevelUp.animation.Play();

				// SE.
				Sound.PlaySe("SE_GO_LV_UP", 0);
				m_state = stateLevelUp;
				m_se_lvup = false;
			}
			else
			{
				m_state = stateIdle;
			}
		}
		// Runs every frame, including the frame where the value was clamped to the goal.
		m_modExpBar.SetExtraRate(m_expbar_val);
	}

	/// <summary>
	/// レベルアップ演出.
	/// </summary>
	private void stateLevelUp()
	{
		if(!m_eftLevelUp.animation.isPlaying)
		{
			// The next segment starts from an empty bar.
			m_expbar_val = 0.0f;
			if(0 < m_lvup_count)	m_expbar_goal = 1.0f;
			else					m_expbar_goal = (float)m_result.now_exp/(float)m_result.next_exp;
			
			// Displayed level after this level-up: with base level 5, pre_level 5, now_level 7 and
			// one level-up left, 5 + 2 - 1 = 6; on the next pass the count is 0, giving 7.
			int recipe_level = m_base_recipe.level + m_result.now_level-m_result.pre_level - m_lvup_count;
			m_modRecipe.SetLevel(recipe_level);
			m_modRecipe.SetPrice(RestaurantWork.Instance.CalcRecipePriceByLevel(m_base_recipe, recipe_level));
			m_modRecipe.SetCost(RestaurantWork.Instance.CalcRecipeCostByLevel(m_base_recipe, recipe_level));
			m_modRecipe.SetDelicious(RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(m_base_recipe, recipe_level));
			// with restriction.
			if(recipe_level >= m_base_recipe.level_cap)
			{
				// At the level cap the animation stops even if level-ups remain.
				m_state = stateIdle;
			}
			else
			{
				// The base fill is reset to empty so the new segment draws from zero.
				m_modExpBar.setBaseRate(0.0f);
				m_modExpBar.SetExtraRate(m_expbar_val);
				m_state = stateExpUp;
			}
		}
	}

	/// <summary>
	/// 待機.
	/// </summary>
	private void stateIdle()
	{
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Init()
	{
		// レシピ情報配置.
		GameObject anc_recipe = transform.FindChild("Root/ResultBase/AnchorRecipeInfo").gameObject;
		ModRecipeInfo.Param p_mri = new ModRecipeInfo.Param();
		p_mri.recipe_id = m_base_recipe.id;
		m_modRecipe = ModuleFactory.Create(Module.TYPE.RECIPE_INFO, p_mri, anc_recipe) as ModRecipeInfo;


		// レシピExpバー配置.
		{
			// Converts exp points into a fraction of one bar.
			float con_rate		= 1.0f / m_base_recipe.next_exp;
			
			ModExpBar.Param p_exp = new ModExpBar.Param();
			p_exp.width			= EXP_BAR_WIDTH;
			float base_rate		= Mathf.Clamp01(m_base_recipe.now_exp * con_rate);
			p_exp.base_rate		= Mathf.Clamp01(base_rate);
			p_exp.ext_rate		= Mathf.Clamp01(base_rate);
			
			m_expbar_val		= Mathf.Clamp01(base_rate);	// bar比率.
			// The goal is a full bar if any level was gained; otherwise it is the new fill.
			m_lvup_count		= m_result.now_level - m_result.pre_level;
			if(0 < m_lvup_count)	m_expbar_goal = 1.0f;
			else					m_expbar_goal = (float)m_result.now_exp/(float)m_result.next_exp;
			
			float remain_exp	= 0.0f;
			// レベルアップ経験値.
			float lv_exp = Mathf.Clamp01((float)m_result.now_exp / (float)m_result.next_exp);
			// レベル制限されていたら、最大値０からスタート.
			if(m_base_recipe.level >= m_base_recipe.level_cap || !CompositionWork.IsAvailableRecipeLevelForPowerUpBase(m_result.now_level))
			{
				// When capped or the level cannot be powered up further, the final partial bar is
				// counted as zero; this changes only the speed, not the goal.
				lv_exp = 0.0f;
			}
			// Total bars to travel: a base of 0.6, two level-ups and lv_exp 0.3 give 0.4 + 1 + 0.3
			// = 1.7. With no level-up, 0.3 - 0.6 is negative and the clamp raises the speed to
			// EXP_BAR_SPD_MIN.
			if(0 < m_lvup_count)	remain_exp = (1.0f - base_rate) + ((float)(m_lvup_count-1) * 1.0f) + lv_exp;
			else					remain_exp = lv_exp - base_rate;
			
			m_exp_bar_spd		= remain_exp / EXP_BAR_SEC;
			m_exp_bar_spd		= Mathf.Clamp(m_exp_bar_spd, EXP_BAR_SPD_MIN, EXP_BAR_SPD_MAX);
			
			GameObject anc_exp = transform.FindChild("Root/ResultBase/AnchorExpBar").gameObject;
			m_modExpBar = ModuleFactory.Create(Module.TYPE.EXP_BAR, p_exp, anc_exp) as ModExpBar;
		}
		
		
		// 演出用エフェクト作成.
		{
			UnityEngine.Object prefab_appear = m_prefabEftAppear;
			UnityEngine.Object prefab_heroine = m_prefabEftHeroine;
			UnityEngine.Object prefab_words = m_prefabEftWords;
			UnityEngine.Object	prefab_stars = m_prefabEftStars;
			// A SO_GOOD result swaps in the success version of all four effects.
			if(m_result.result == Composition.POWERUP_RESULT.SO_GOOD)
			{
				prefab_appear = m_prefabEftAppearSuccess;
				prefab_heroine = m_prefabEftHeroineSuccess;
				prefab_words = m_prefabEftWordsSuccess;
				prefab_stars = m_prefabEftStarsSuccess;
			}

			// 基本.
			{
				GameObject eft = UnityEngine.Object.Instantiate(prefab_appear, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;
				GameObject anc = transform.FindChild("Root/AnchorEftStart").gameObject;
				GameObjectUtil.Attatch(eft, anc);
				// 再生.
				eft.animation.Play();
				// Kept so stateResult can poll whether its animation is still playing.
				m_eftAppear = eft;
			}
			
			// ヒロインエフェクト.
			{
				// The looping effects are not stored in fields; they live under their anchors.
				GameObject eft = UnityEngine.Object.Instantiate(prefab_heroine, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;
				GameObjectUtil.Attatch(eft, transform.FindChild("Root/FrameBase/AnchorEftHeroine").gameObject);
				// ループ設定.
				eft.animation.wrapMode = WrapMode.Loop;
				// 再生.
				eft.animation.Play();
			}
			
			// 台詞ウィンドウ.
			{
				GameObject eft = UnityEngine.Object.Instantiate(prefab_words, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;
				// どちらの場所に貼り付けるかによって、装飾を変更する.
				GameObject anc = transform.FindChild("Root/FrameBase/AnchorEftWords").gameObject;
				// A success result also moves the words window to its own anchor.
				if(m_result.result == Composition.POWERUP_RESULT.SO_GOOD)
				{
					anc = transform.FindChild("Root/FrameBase/AnchorEftWordsSuccess").gameObject;
				}
				GameObjectUtil.Attatch(eft, anc);
				// ループ設定.
				eft.animation.wrapMode = WrapMode.Loop;
				// 再生.
				eft.animation.Play();
			}
			
			// ★エフェクト.
			{
				GameObject eft = UnityEngine.Object.Instantiate(prefab_stars, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;
				GameObjectUtil.Attatch(eft, transform.FindChild("Root/FrameBase/AnchorEftStars").gameObject);
				// ループ設定.
				eft.animation.wrapMode = WrapMode.Loop;
				// 再生.
				eft.animation.Play();
			}
			
		}
	}

	/// <summary>
	/// taped.
	/// </summary>
	void OnTappedClose()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0);
		// Only plays the touch sound and raises the event; this view does not hide itself here.
		base.NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}

    #region Coroutine

    /// <summary>
    /// Sets the fade layer, waits FADE_IN_DELAY, then fades in over FADE_IN_TIME; it does nothing
    /// without a controller.
    /// </summary>
    IEnumerator FadeIn()
    {
        if (m_uiController == null)
        {
            yield break;
        }

        //--- 画面のフェードイン ---//
        m_uiController.SetFadeLayer(UIFade.LAYER.MENU_SCREEN);
        yield return new WaitForSeconds(FADE_IN_DELAY);
        m_uiController.FadeIn(FADE_IN_TIME, UIFade.LAYER.MENU_SCREEN);
    }
    #endregion
}
