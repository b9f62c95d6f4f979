/*
 * Shows either the close button or the return button, chosen by Param, and hides the other. The
 * shown button plays the touch sound and notifies TAP_CLOSE or TAP_RETURN, and the module takes
 * that button's size.
 */
using UnityEngine;

/// <summary>
/// モウロク装飾物：メニュー下の閉じる／戻るボタン。押すとTAP_CLOSE／TAP_RETURNを通知する。
/// </summary>
public class ModMenuBtn : ModuleBase {
	public enum BUTTON_TYPE
	{
		CLOSE,
		RETURN,
	}

	public class Param
	{
		public BUTTON_TYPE btn_type;
	}

	public override void Init(object param)
	{
		Param param0 = param as Param;

		UIButton btn_close = transform.FindChild("BtnClose").GetComponent<UIButton>();
		UIButton btn_return = transform.FindChild("BtnReturn").GetComponent<UIButton>();
		bool is_close = (param0.btn_type == BUTTON_TYPE.CLOSE);
		btn_close.gameObject.SetActive(is_close);
		btn_return.gameObject.SetActive(!is_close);

		// Only the visible button gets an input delegate; the lambda captures btn and call_event,
		// so the event it sends is fixed at Init.
		UIButton btn = is_close ? btn_close : btn_return;
		UI_EVENT call_event = is_close ? UI_EVENT.TAP_CLOSE : UI_EVENT.TAP_RETURN;
		btn.SetInputDelegate((ref POINTER_INFO ptr) => {
			if (ptr.evt == btn.whenToInvoke) {
				Sound.PlaySe("SE_SYS_TOUCH", 0f);
				NotifyUIEvent(call_event);
			}
		});

		Width = btn.width;
		Height = btn.height;
	}
}
