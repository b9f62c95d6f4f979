/*
 * Shows a dialog whose modules come wholly from the caller's configs. ModuleFrame lays them out
 * with an 8-unit margin under a base sized to fit, and READY is sent right after building. Each
 * module event is passed up and followed by CLOSE.
 */
using UnityEngine;

public class CustomDialogView : DialogView {
	private const float BASE_MARGIN = 8f;

	/// <summary>
	/// Set by Show; this event is reported when the back key is pressed, before CLOSE.
	/// </summary>
	private UI_EVENT m_backKeyEvent;

	public void Show(ModuleFrame.BuildConfig[] configs, UI_EVENT back_event)
	{
		this.m_backKeyEvent = back_event;

		this.Setup (configs);
		NotifyUIEvent (UI_EVENT.READY);
	}

	//---------------------------------------------------------------------------
    #region implement
	public override void Hide()
	{
		NotifyUIEvent (UI_EVENT.CLOSE);
	}

	public override void OnPushBack()
	{
		NotifyUIEvent (m_backKeyEvent);
		Hide ();
	}
	#endregion

	//---------------------------------------------------------------------------

	private void Setup(ModuleFrame.BuildConfig[] configs)
	{
		var module = ModuleFrame.Build(configs, BASE_MARGIN, this.NotifyFromModule);
		GameObjectUtil.Attatch(module.gameObject, this.gameObject);

		var param_base = new ModDialogBase.Param();
		param_base.width = module.Width + 2*BASE_MARGIN;
		param_base.height = module.Height + 2*BASE_MARGIN;
		ModuleFactory.Create(Module.TYPE.DLG_BASE, param_base, this.gameObject);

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
		this.Hide();
	}
}
