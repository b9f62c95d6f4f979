/*
 * Asks the player for a birth date. Show lays out a large title, a 424 by 424 text box holding the
 * caller's text, a birth-date input starting at default_date and a next/return button. It then
 * finds the input module so that Year, Month and Day can read from it. Any module event is passed
 * up and followed by CLOSE; the back key sends TAP_RETURN, then CLOSE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogInputBirthDate : DialogView {
	private const float BASE_MARGIN = 8f;

	private const float TEXT_BOX_WIDTH = 424;
	private const float TEXT_BOX_HEIGHT = 424;
	private const float TEXT_BOX_MARGIN = 15;
	private const float BUTTON_WIDTH = 426;

	//------------------------------------------

	public class Param {
		public string text;
		public DateTime default_date;
		public ModTextBox.ALIGN align;
	}

	//------------------------------------------

	private ModInputBirthDate m_input_birth_date;

	/// <summary>
	/// Until Show has found the input module, this property, Month and Day all return 0.
	/// </summary>
	public int Year {
		get {
			if (m_input_birth_date == null) {
				return 0;
			}
			return m_input_birth_date.Year;
		}
	}

	public int Month {
		get {
			if (m_input_birth_date == null) {
				return 0;
			}
			return m_input_birth_date.Month;
		}
	}

	public int Day {
		get {
			if (m_input_birth_date == null) {
				return 0;
			}
			return m_input_birth_date.Day;
		}
	}

	public void Show(Param param)
	{
		var build_configs = new List<ModuleFrame.BuildConfig>();

		build_configs.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.LARGE));

		var build_config_textbox = new ModuleFrame.BuildConfig();
		var param_textbox = new ModTextBox.Param();
		param_textbox.width = TEXT_BOX_WIDTH;
		param_textbox.height = TEXT_BOX_HEIGHT;
		param_textbox.margin = TEXT_BOX_MARGIN ;
		param_textbox.text = param.text;
		param_textbox.align = param.align;
		param_textbox.outbar = true;
		build_config_textbox.type = Module.TYPE.DLG_TEXT_BOX;
		build_config_textbox.param = param_textbox;
		build_configs.Add(build_config_textbox);

		var build_config_input_birth_date = new ModuleFrame.BuildConfig();
		var param_input_birth_date = new ModInputBirthDate.Param();
		param_input_birth_date.default_date = param.default_date;
		build_config_input_birth_date.type = Module.TYPE.INPUT_BIRTHDATE;
		build_config_input_birth_date.param = param_input_birth_date;
		build_configs.Add(build_config_input_birth_date);

		build_configs.Add(ModuleFrame.MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.NEXT_RETURN, BUTTON_WIDTH));

		this.Setup(build_configs.ToArray());
		// Must follow Setup, which is what creates the input module under this view.
		m_input_birth_date = this.GetComponentInChildren<ModInputBirthDate>();

		this.NotifyUIEvent(UI_EVENT.READY);
	}

	//---------------------------------------------------------------------------
    #region implement
	public override void Hide()
	{
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	public override void OnPushBack()
	{
		// The back key acts as the return choice.
		NotifyUIEvent(UI_EVENT.TAP_RETURN);
		Hide();
	}
	#endregion

	//---------------------------------------------------------------------------

	private void Setup(ModuleFrame.BuildConfig[] configs)
	{
		var module = ModuleFrame.Build(configs, BASE_MARGIN, this.NotifyFromModule);
		GameObjectUtil.Attatch(module.gameObject, this.gameObject);

		var param_base = new ModDialogBase.Param();
		// The margin is added on both sides, e.g. a 440 by 700 frame gives a 456 by 716 base.
		param_base.width = module.Width + 2*BASE_MARGIN;
		param_base.height = module.Height + 2*BASE_MARGIN;
		ModuleFactory.Create(Module.TYPE.DLG_BASE, param_base, this.gameObject);

		// Every ModuleBase under this view, the base included, reports to NotifyFromModule.
		var modules = this.GetComponentsInChildren<ModuleBase>();
		if (modules != null) {
			foreach(var module2 in modules) {
				module2.SetModuleHandler(this.NotifyFromModule);
			}
		}
	}

	private void NotifyFromModule(UI_EVENT ui_event)
	{
		this.NotifyUIEvent(ui_event);
		// Any event, the button's included, closes the dialog after it is passed up.
		this.Hide();
	}
}
