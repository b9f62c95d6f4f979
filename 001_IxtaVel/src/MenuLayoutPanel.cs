/*
 * Switches a layout panel between two navigation buttons and runs its panel transitions. Hiding
 * waits for the dismiss transition to end, then deactivates the object and raises CLOSE.
 */
using UnityEngine;

public class MenuLayoutPanel : ViewBase {
	public enum SHOW {
		UP,
		DOWN,
		HIDE
	}

	public enum STATUS {
		TO_IDOL_GOODS,
		TO_FURNITURES
	}

	[SerializeField] private UIButton m_btn_to_idol_goods;
	[SerializeField] private UIButton m_btn_to_furnitures;

	private UIPanel m_panel;

	/// <summary>
	/// The panel is looked up among the children on first use and then cached.
	/// </summary>
	private UIPanel Panel {
		get {
			if ( m_panel == null ) {
				m_panel = base.GetComponentInChildren<UIPanel>();
			}
			return m_panel;
		}
	}

	/// <summary>
	/// For either status, exactly one of the two buttons is left active.
	/// </summary>
	public void Set( STATUS stat ) {
		switch ( stat ) {
		case STATUS.TO_IDOL_GOODS:
			m_btn_to_idol_goods.gameObject.SetActive( true );
			m_btn_to_furnitures.gameObject.SetActive( false );
			break;
		case STATUS.TO_FURNITURES:
			m_btn_to_idol_goods.gameObject.SetActive( false );
			m_btn_to_furnitures.gameObject.SetActive( true );
			break;
		}
	}

	// トランジション実行
	public void Show( SHOW show ) {
		switch ( show ) {
		case SHOW.UP:
			Panel.StartTransition( UIPanelManager.SHOW_MODE.BringInForward );
			break;

		case SHOW.DOWN:
			Panel.StartTransition( UIPanelManager.SHOW_MODE.DismissBack );
			break;

		case SHOW.HIDE:
			Panel.StartTransition( UIPanelManager.SHOW_MODE.DismissForward );
			// The temporary delegate runs when the transition completes, so the object is
			// deactivated only after it has animated out.
			Panel.AddTempTransitionDelegate( ( panel, trans ) => {
				HideFunc();
			} );
			break;
		}
	}

	/// <summary>
	/// Does the same as Show(SHOW.HIDE).
	/// </summary>
	public void Hide() {
		Panel.StartTransition( UIPanelManager.SHOW_MODE.DismissForward );
		Panel.AddTempTransitionDelegate( ( panel, trans ) => {
			HideFunc();
		} );
	}

	// アイドグッズのところに行けるボタン
	private void OnTappedChangeToIdolGoods() {
		NotifyUIEvent( UI_EVENT.TAP_LAYOUT_CHANGE_TO_IDOL_GOODS );
		Sound.PlaySe( "SE_SYS_TOUCH" );
	}

	// 家具ことに行けるボタン
	private void OnTappedChangeToFurnitures() {
		NotifyUIEvent( UI_EVENT.TAP_LAYOUT_CHANGE_TO_FURNITURES );
		Sound.PlaySe( "SE_SYS_TOUCH" );
	}

	// 非表示処理
	private void HideFunc() {
		base.gameObject.SetActive( false );
		NotifyUIEvent( UI_EVENT.CLOSE );
	}
}
