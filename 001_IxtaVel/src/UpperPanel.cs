/*
 * Drives the top strip of the screen, made of child UIPanelManagers that are looked up by path on
 * first use and cached. These are a bill panel with furniture and floor sub-panels filled by the
 * Set methods, a jewel panel, layout save/load guide panels and an idol support point panel. A
 * jewel tap with auto-open set opens the jewel menu and hides the jewel panel and, if it is
 * showing, the idol panel. Closing that menu brings both back. Open, Close and StopUpdate forward
 * to an IdolSupportPointPanel component that is cached the same way.
 */
using UnityEngine;

//上部パネル
public class UpperPanel : MonoBehaviour
{
	private UIPanelManager m_uiJewelPanel;
	private UIPanelManager m_uiBillPanel;
	private SoundPlayer m_sound;
	private UIPanelManager m_uiLayoutSaveLoadGuidPanel;
	private UIPanelManager m_uiIdolSupportPointPanel;
	private IdolSupportPointPanel m_mngIdolSupportPointPnael;
	/// <summary>
	/// True between ShowIdolSupportPointPanel and HideIdolSupportPointPanel.
	/// </summary>
	private bool m_isShowIdolSupportPointPanel;
	/// <summary>
	/// Set on an auto-open jewel tap to record whether the idol panel was showing, so that closing
	/// the jewel menu can restore it.
	/// </summary>
	private bool m_isReshowIdolSupportPointPnael;
	private int m_loadHandle;

	private UIPanelManager JewelPanel{
		get{
			// Looked up under this transform on first access and kept in the field; the other
			// panel properties follow the same pattern.
			if(m_uiJewelPanel == null){
				m_uiJewelPanel = transform.FindChild("JewelPanelManager").GetComponentInChildren<UIPanelManager>();
			}
			return m_uiJewelPanel;
		}
	}
	private UIPanelManager BillPanel{
		get{
			if(m_uiBillPanel == null){
				m_uiBillPanel = transform.FindChild("BillPanelManager").GetComponentInChildren<UIPanelManager>();
			}
			return m_uiBillPanel;
		}
	}
	protected SoundPlayer Sound{
		get{
			if(m_sound == null){
				// Unlike the panels, the sound player is found by name anywhere in the scene, not
				// under this transform.
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}
			return m_sound;
		}
	}

	protected UIPanelManager LayoutSaveLoadGuidPanel{
		get{
			if(m_uiLayoutSaveLoadGuidPanel == null){
				m_uiLayoutSaveLoadGuidPanel = transform.FindChild("LayoutSaveLoadPanelManager").GetComponentInChildren<UIPanelManager>();
			}
			return m_uiLayoutSaveLoadGuidPanel;
		}
	}
	protected UIPanelManager IdolSupportPointPanel{
		get{
			if(m_uiIdolSupportPointPanel == null){
				m_uiIdolSupportPointPanel = transform.FindChild("IdolSupportPointPanelManager").GetComponentInChildren<UIPanelManager>();
			}
			return m_uiIdolSupportPointPanel;
		}
	}

	private UIHandler m_handler;
	/// <summary>
	/// When true, tapping the jewel panel opens the jewel menu itself.
	/// </summary>
	private bool m_jewel_auto_open;

	//-------------------------------------------------------------------------------
	// 家具メニュー
	//-------------------------------------------------------------------------------
	public void ShowFurnitureBillPanel(){
		// The sub-panel is brought in before its labels are filled from paths under the bill
		// panel's FurniturePanel child.
		BillPanel.BringIn("FurniturePanel");
		SetupFurnitureBillPanel();
	}

	//請求表パネルの初期設定（新規導入で行う）
	private void SetupFurnitureBillPanel(){
		SpriteText s_former = BillPanel.transform.FindChild("FurniturePanel/FormerText").GetComponent<SpriteText>();
		SpriteText s_latter = BillPanel.transform.FindChild("FurniturePanel/LatterText").GetComponent<SpriteText>();
		s_former.Text = TextResource.GetText(TEXT.BUY_FURNITURE_TEXT_1);
		s_latter.Text = TextResource.GetText(TEXT.BUY_FURNITURE_TEXT_2);
	}

	//使用宝石数のセット
	public void SetJewelInFurnitureBill(int jewel){
		SpriteText s_jewel = BillPanel.transform.FindChild("FurniturePanel/JewelNum").GetComponent<SpriteText>();
		s_jewel.Text = jewel.ToString();
	}

	//利益の増加値設定（見積書）
	public void SetRichInFurnitureBill(int rich){
		SpriteText s_rich = BillPanel.transform.FindChild("FurniturePanel/RichNum").GetComponent<SpriteText>();
		s_rich.Text = rich.ToString();
	}
	//-------------------------------------------------------------------------------

	//-------------------------------------------------------------------------------
	// 床メニュー
	//-------------------------------------------------------------------------------
	public void ShowFloorBillPanel(){
		BillPanel.BringIn("FloorPanel");
		SetupFloorBillPanel();
	}

	//請求表パネルの初期設定（新規導入で行う）
	private void SetupFloorBillPanel(){
		SpriteText s_former = BillPanel.transform.FindChild("FloorPanel/FormerText").GetComponent<SpriteText>();
		SpriteText s_latter = BillPanel.transform.FindChild("FloorPanel/LatterText").GetComponent<SpriteText>();
		s_former.Text = TextResource.GetText(TEXT.BUY_RESTAURANT_TEXT_1);
		s_latter.Text = TextResource.GetText(TEXT.BUY_RESTAURANT_TEXT_2);
	}

	//フロアレベル増加値設定（請求書）
	public void SetLevelInFloorBill(int from_level, int from_grid, int to_level, int to_grid, int dir, int grids){
		SpriteText s_level = BillPanel.transform.FindChild("FloorPanel/FloorLevelText").GetComponent<SpriteText>();
		// Each grid value is passed twice; for example, levels 2→3 with grids 10→12 give the
		// arguments 2, 10, 10, 3, 12, 12.
		s_level.Text = string.Format(TextResource.GetText(TEXT.BUY_RESTAURANT_LEVEL_TEXT),
		                             from_level,from_grid,from_grid,
		                             to_level,to_grid,to_grid);
	}

	//利益の増加値設定（請求書）
	public void SetRichInFloorBill(int rich){
		SpriteText s_rich = BillPanel.transform.FindChild("FloorPanel/RichNum").GetComponent<SpriteText>();
		s_rich.Text = rich.ToString();
	}
	//-------------------------------------------------------------------------------

	//請求書を引っ込める
	public void HideBillPanel(){
		BillPanel.Dismiss();
	}
	
	//表示
	public void ShowJewelPanel(UIHandler handler=null,bool auto_open=true){
		// When jewels are discontinued nothing is stored, so the previous handler and auto-open
		// flag stay as they were.
		if(GameWork.JewelDiscontinued() == true){
			return;
		}

		m_handler = handler;
		m_jewel_auto_open = auto_open;
		JewelPanel.BringIn("JewelPanel");
	}

	//引っ込める
	public void HideJewelPanel(){
		// Clearing both means a later tap neither opens the menu nor calls the old handler.
		m_handler=null;
		m_jewel_auto_open = false;
		JewelPanel.Dismiss();
	}
	//即座に引っ込める
	public void HideJewelPanelImmidiate(){
		m_handler = null;
		m_jewel_auto_open = false;
		JewelPanel.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
	}

	//タップイベント
	private void OnTappedJewel()
	{
		//SE押下
		Sound.PlaySe("SE_SYS_TOUCH", 0.0f);

		//メニュー表示
		if( m_jewel_auto_open == true ){
			// HideJewelPanel clears m_handler, so with auto-open set the TAP_TO_JEWEL callback
			// below is skipped; it fires only for panels shown with auto_open false.
			RestaurantManager.Instance.ShowJewelMenu( new Menu.Handler(JewelMenuHandler), null );
			HideJewelPanel();
			if (m_isShowIdolSupportPointPanel == true) {
				m_isReshowIdolSupportPointPnael = true;
				HideIdolSupportPointPanel ();
			}else{
				m_isReshowIdolSupportPointPnael = false;
			}
				
		}
		if( (m_handler != null) ){
			m_handler(this,UI_EVENT.TAP_TO_JEWEL, null);
		}
	}

	private void JewelMenuHandler(MenuBase sender, Menu.EVENT ui_event, object arg)
	{
		switch( ui_event )
		{
		case Menu.EVENT.CLOSE:
			// Reopens with auto-open and no external handler, whatever handler the panel was first
			// shown with.
			ShowJewelPanel( null, true );
			if (m_isReshowIdolSupportPointPnael == true) {
					ShowIdolSupportPointPanel ();
			}
			break;
		}
	}

	/// <summary>
	/// ガイドレイアウトセーブロード画面系
	/// </summary>
	public void ShowGuidLayoutSaveCurrentPanel(){
		LayoutSaveLoadGuidPanel.BringIn("GuidLayoutSaveCurrentPanel");
	}
	public void ShowGuidLayoutSaveSlotPanel(){
		LayoutSaveLoadGuidPanel.BringIn("GuidLayoutSaveSlotPanel");
	}

	public void ShowGuidLayoutLoadCurrentPanel(){
		LayoutSaveLoadGuidPanel.BringIn("GuidLayoutLoadCurrentPanel");
	}
	public void ShowGuidLayoutLoadSlotPanel(){
		LayoutSaveLoadGuidPanel.BringIn("GuidLayoutLoadSlotPanel");
	}
	
	public void HideLayoutSaveLoadGuidPanel(){
		LayoutSaveLoadGuidPanel.Dismiss();
	}

	public void ShowIdolSupportPointPanel()
	{
		IdolSupportPointPanel.BringIn( "IdolSupportPointPanel" );
		m_isShowIdolSupportPointPanel = true;
	}

	public void HideIdolSupportPointPanel()
	{
		IdolSupportPointPanel.Dismiss();
		m_isShowIdolSupportPointPanel = false;
	}

	public void OpenIdolSupportPointPanel()
	{
		// The component sits at IdolSupportPointPanel/Panel under the idol panel manager;
		// whichever of these three methods runs first caches it.
		if (m_mngIdolSupportPointPnael == null) {
			m_mngIdolSupportPointPnael = IdolSupportPointPanel.transform.FindChild ("IdolSupportPointPanel/Panel").gameObject.GetComponent<IdolSupportPointPanel> ();
		}
		m_mngIdolSupportPointPnael.OpenPanel ();
	}

	public void CloseIdolSupportPointPanel()
	{
		if (m_mngIdolSupportPointPnael == null) {
			m_mngIdolSupportPointPnael = IdolSupportPointPanel.transform.FindChild ("IdolSupportPointPanel/Panel").gameObject.GetComponent<IdolSupportPointPanel> ();
		}
		m_mngIdolSupportPointPnael.ClosePanel ();
	}

	public void StopUpdateIdolSupportPoint(bool bStop)
	{
		if (m_mngIdolSupportPointPnael == null) {
			m_mngIdolSupportPointPnael = IdolSupportPointPanel.transform.FindChild ("IdolSupportPointPanel/Panel").gameObject.GetComponent<IdolSupportPointPanel> ();
		}
		m_mngIdolSupportPointPnael.StopUpdate (bStop);
	}
}
