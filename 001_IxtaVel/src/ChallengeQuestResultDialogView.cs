/*
 * Builds and runs the dialog that shows a challenge quest's result. Show has ModuleFrame lay out a
 * title, a quest text box, a happy or unhappy heroine animation and an OK button under the "Root"
 * child. On failure it also fills the Failure area with an optional wait counter, a jewel icon,
 * the ticket count and a disable mask, and picks one of two retry buttons. UI events stay blocked
 * until the per-frame step sees the appear effect finish; that step then unblocks, sends READY and
 * shows the retry parts. Every module or tap event is passed up and followed by CLOSE.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChallengeQuestResultDialogView : DialogView {

	//---------------------------------------------------------------------------

	public class Param {
		public bool success;
		public bool with_effect;
		public string title;
		public string tips;
		/// <summary>
		/// Zero removes the counter anchor; any other value, e.g. 30, is shown through a
		/// LimitCounter set to 30.
		/// </summary>
		public uint retry_wait_sec;
		public uint ticket_num;
		/// <summary>
		/// When false, the DisableMask over the retry parts is shown.
		/// </summary>
		public bool retryable;
	}

	//---------------------------------------------------------------------------

	private const float BASE_MARGIN = 8f;
	private const float BUTTON_NORMAL_WIDTH = 390f;

	[SerializeField] private UnityEngine.Object m_prefabEffectSuccess;
	[SerializeField] private UnityEngine.Object m_prefabEffectFailure;
	[SerializeField] private UnityEngine.Object m_prefabLimitCounter;
	[SerializeField] private UnityEngine.Object m_prefabCoinIcon;

	/// <summary>
	/// Per-frame action run by Update. Show sets it to stepWaitEffect, which clears it when done,
	/// so that step finishes only once.
	/// </summary>
	private System.Action m_step;
	/// <summary>
	/// Stays null when with_effect is false, which lets stepWaitEffect finish on its first frame.
	/// </summary>
	private GameObject m_eft_appear;
	private bool m_btn_locked;
	/// <summary>
	/// This field and m_btn_retry stay null after a success result, because the Failure subtree is
	/// destroyed; stepWaitEffect checks both for null.
	/// </summary>
	private Transform m_retry_parts_root;
	private UIButton m_btn_retry;

	//---------------------------------------------------------------------------

	public void Show(Param param)
	{
		var build_configs = new List<ModuleFrame.BuildConfig>();

		ModDialogTitle.TITLE_TYPE title_type = param.success ?
			ModDialogTitle.TITLE_TYPE.STAGE_SUCCESS :
			ModDialogTitle.TITLE_TYPE.STAGE_FAILURE;
		build_configs.Add(ModuleFrame.MakeBuildConfigTitle(title_type));

		var build_config_text = new ModuleFrame.BuildConfig();
		var param_text = new ModDialogQuestTextBox.Param();
		param_text.title = param.title;
		param_text.tips = param.tips;
		param_text.success = param.success;
		build_config_text.type = Module.TYPE.DLG_QUEST_TEXT_BOX;
		build_config_text.param = param_text;
		build_configs.Add(build_config_text);

		var build_config_heroine = new ModuleFrame.BuildConfig();
		var param_heroine = new ModHeroineAnim.Param();
		param_heroine.type = param.success ? ModHeroineAnim.TYPE.HAPPY : ModHeroineAnim.TYPE.UNHAPPY;
		build_config_heroine.type = Module.TYPE.HEROINE_ANIM;
		build_config_heroine.param = param_heroine;
		build_configs.Add(build_config_heroine);

		build_configs.Add(ModuleFrame.MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));

		var root = this.transform.FindChild("Root").gameObject;
		// Setup attaches the laid-out modules, plus a base sized to them, under root and routes
		// their events to NotifyFromModule.
		this.Setup(build_configs.ToArray(), root);

		if (param.success) {
			GameObject.Destroy(root.transform.FindChild("Failure").gameObject);
		} else {
			GameObject anchor;
			// With no wait time, the counter anchor itself is destroyed rather than left empty.
			if (param.retry_wait_sec == 0) {
				anchor = root.transform.FindChild("Failure/AnchorCounter").gameObject;
				UnityEngine.Object.Destroy(anchor);
			} else {
				anchor = root.transform.FindChild("Failure/AnchorCounter").gameObject;
				var counter = GameObjectUtil.Create<LimitCounter>(anchor, this.m_prefabLimitCounter);
				counter.SetCount(param.retry_wait_sec);
			}

			var btn_transform = root.transform.FindChild("Failure/BtnRetry");
			var btn_ticket_transform = root.transform.FindChild("Failure/BtnRetryTicket");

			this.m_retry_parts_root = root.transform.FindChild("Failure/RetryPartsRoot");
			anchor = this.m_retry_parts_root.FindChild("AnchorJewel").gameObject;
			var coin_icon = GameObjectUtil.Create<CoinIcon>(anchor, this.m_prefabCoinIcon);
			coin_icon.SetKind(CoinIcon.KIND.JEWEL);

			var ui_num = this.m_retry_parts_root.FindChild("TicketNum").GetComponent<UINumber>();
			ui_num.SetUnsignedValue(param.ticket_num);

			var mask = this.m_retry_parts_root.FindChild("DisableMask").GetComponent<PackedSprite>();
			// The mask becomes visible exactly when retrying is not allowed.
			GameObjectUtil.SetFakeVisible(mask.gameObject, !param.retryable);

			// When jewels cannot be used, the ticket button serves as the retry button, and the
			// plain button and jewel icon are hidden; otherwise the ticket button is hidden.
			if (GameWork.JewelUnusable()) {
				this.m_btn_retry = btn_ticket_transform.GetComponent<UIButton>();
				GameObjectUtil.SetFakeVisible(btn_transform.gameObject, false);
				GameObjectUtil.SetFakeVisible(coin_icon.gameObject, false);
			} else {
				this.m_btn_retry = btn_transform.GetComponent<UIButton>();
				GameObjectUtil.SetFakeVisible(btn_ticket_transform.gameObject, false);
			}

			// Both stay inactive until stepWaitEffect turns them on after the appear effect.
			this.m_btn_retry.gameObject.SetActive(false);
			this.m_retry_parts_root.gameObject.SetActive(false);
		}

		if (param.with_effect) {
			var panel = base.GetComponentInChildren<UIPanel>();
			if (panel != null) {
				panel.BringIn();
			}

			// The effect matches the result and is parented to AnchorEftAppear; stepWaitEffect
			// polls its animation.
			var prefab_eft = param.success ? this.m_prefabEffectSuccess : this.m_prefabEffectFailure;
			var eft_appear = UnityEngine.Object.Instantiate(
				prefab_eft, new Vector3(0f, 0f, -0.01f), Quaternion.identity) as GameObject;
			var anchor = this.transform.FindChild("AnchorEftAppear").gameObject;
			GameObjectUtil.Attatch(eft_appear, anchor);
			eft_appear.animation.Play();
			this.m_eft_appear = eft_appear;
		} else {
			var panel = base.GetComponentInChildren<UIPanel>();
			if (panel != null) {
				panel.BringInImmediate();
			}
		}

		// The filter accepts every event, so all UI events fall under the block until
		// stepWaitEffect calls UnblockEvent.
		BlockEvent(ui_event => true);

		this.m_step = this.stepWaitEffect;
	}

	public override void Hide()
	{
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	public override void OnPushBack()
	{
		// The back key counts as pressing OK: TAP_OK goes out, then CLOSE.
		NotifyUIEvent(UI_EVENT.TAP_OK);
		Hide();
	}

	//---------------------------------------------------------------------------

	public override void Update()
	{
		base.Update();

		if (this.m_step != null) {
			this.m_step();
		}
	}

	private void stepWaitEffect()
	{
		// Waits while the effect plays; with no effect it goes on at once.
		if (this.m_eft_appear != null && this.m_eft_appear.animation.isPlaying) {
			return;
		}

		this.UnblockEvent();

		this.NotifyUIEvent(UI_EVENT.READY);

		if (this.m_btn_retry != null) {
			this.m_btn_retry.gameObject.SetActive(true);
		}
		if (this.m_retry_parts_root != null) {
			this.m_retry_parts_root.gameObject.SetActive(true);
		}

		this.m_step = null;
	}

	//---------------------------------------------------------------------------

	private void Setup(ModuleFrame.BuildConfig[] configs, GameObject root)
	{
		var module = ModuleFrame.Build(configs, BASE_MARGIN, this.NotifyFromModule);
		GameObjectUtil.Attatch(module.gameObject, root);

		var param_base = new ModDialogBase.Param();
		// The base adds the margin on both sides, e.g. a 400 by 600 module frame gives a 416 by
		// 616 base.
		param_base.width = module.Width + 2*BASE_MARGIN;
		param_base.height = module.Height + 2*BASE_MARGIN;
		ModuleFactory.Create(Module.TYPE.DLG_BASE, param_base, root);

		// Every ModuleBase found under this view, including the base just created, reports to
		// NotifyFromModule.
		var modules = this.GetComponentsInChildren<ModuleBase>();
		if (modules != null) {
			foreach(var module2 in modules) {
				module2.SetModuleHandler(this.NotifyFromModule);
			}
		}
	}

	private void NotifyFromModule(UI_EVENT ui_event)
	{
		// Any event from a module closes the dialog after it is passed up.
		this.NotifyUIEvent(ui_event);
		this.Hide();
	}

	//---------------------------------------------------------------------------

	private void OnTappedDetail()
	{
		Sound.PlaySe("SE_SYS_TOUCH");
		this.NotifyFromModule(UI_EVENT.TAP_DETAIL);
	}

	private void OnTappedRetry()
	{
		// Follows the same path as module events: touch sound, TAP_RETRY passed up, then CLOSE.
		Sound.PlaySe("SE_SYS_TOUCH");
		this.NotifyFromModule(UI_EVENT.TAP_RETRY);
	}

	//---------------------------------------------------------------------------
}
