/*
 * Exchange dialog assembled from module configs and framed by a base panel, with button 0 enabled
 * only while the exchange count is nonzero. Show builds the modules and reports READY. Up and down
 * taps only refresh that button; any other module event is passed on and closes the dialog.
 */
using UnityEngine;

public class ExchangeDialogView : DialogView {
	/// <summary>
	/// Margin on each side: content 200 wide gives a base panel 216 wide.
	/// </summary>
	private const float BASE_MARGIN = 8f;
	
	private UI_EVENT m_backKeyEvent;
	
	private ModDialogExchange m_exchange;
	private ModDialogBtn m_btns;

	public virtual int ExchangeNum {
		get {
			ModDialogExchange exchange = GetComponentInChildren<ModDialogExchange>();
			
			if(exchange == null) {
				return 0;
			}
			
			return exchange.ExchangeNum;
		}
	}
	
	public void Show(ModuleFrame.BuildConfig[] configs, UI_EVENT back_event) {
		m_backKeyEvent = back_event;
		
		Setup(configs);
		
		NotifyUIEvent(UI_EVENT.READY);
	}
	
	public override void Hide() {
		NotifyUIEvent(UI_EVENT.CLOSE);
	}
	
	/// <summary>
	/// Reports the back event given to Show, then closes.
	/// </summary>
	public override void OnPushBack() {
		NotifyUIEvent(m_backKeyEvent);
		Hide();
	}
	
	private void Setup(ModuleFrame.BuildConfig[] configs) {
		ModuleBase built = ModuleFrame.Build(configs, BASE_MARGIN, NotifyFromModule);
		GameObjectUtil.Attatch(built.gameObject, this.gameObject);
		
		ModDialogBase.Param base_param = new ModDialogBase.Param();
		base_param.width = built.Width + (BASE_MARGIN * 2);
		base_param.height = built.Height + (BASE_MARGIN * 2);
		
		ModuleFactory.Create(Module.TYPE.DLG_BASE, base_param, this.gameObject, null);
		
		m_exchange = GetComponentInChildren<ModDialogExchange>();
		m_btns = GetComponentInChildren<ModDialogBtn>();
		
		// Assumes the configs produce both an exchange module and a button module.
		m_btns.SetEnable(0, m_exchange.ExchangeNum != 0);
		
		Module.Handler handler = this.NotifyFromModule;
		
		// Covers every ModuleBase under the dialog at this point, not only those ModuleFrame
		// built.
		ModuleBase[] list = GetComponentsInChildren<ModuleBase>();
		
		if(list != null) {
			foreach(ModuleBase module in list) {
				module.SetModuleHandler(handler);
			}
		}
		
		return;
	}
	
	private void NotifyFromModule(UI_EVENT ui_event) {
		if(ui_event == UI_EVENT.TAP_UP || ui_event == UI_EVENT.TAP_DOWN) {
			m_btns.SetEnable(0, m_exchange.ExchangeNum != 0);
		}
		else {
			NotifyUIEvent(ui_event);
			Hide();
		}
	}
}
