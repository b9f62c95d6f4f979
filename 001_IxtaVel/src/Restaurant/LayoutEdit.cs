/*
 * Runs the restaurant layout editor as a per-frame state machine. ChangeMode records a requested
 * MODE and an optional argument in m_arg, and Update, called once per frame, runs the step for the
 * current mode; most steps do their work and then chain to the next mode. Touches reach OnTouched
 * (registered by SetListener), menu events reach MenuEventHandler, and dialog buttons reach
 * DialogHandler, which turns a DialogChangeMode pair into the next ChangeMode call. START
 * serializes the map into m_RestoreData, and later steps compare against that snapshot to decide
 * whether to save, request purchases from the server, or deserialize it back to undo the session.
 * Steps that send requests wait while HttpRequestManager is busy, and the request callbacks move
 * the machine forward, so SetMap must be called before Update leaves NONE.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MapSystem;

namespace Restaurant
{
	public class LayoutEdit
	{
		#region FloorLevel struct

		/// <summary>
		/// Size and price of one shop expansion level. The constructor fills one entry per level,
		/// keyed from 1. GetPurchaseFloor compares size with the larger grid axis and sums rich to
		/// price an expansion.
		/// </summary>
		private struct FloorLevel
		{
			public int size;
			public int rich;

			public FloorLevel(int s, int r)
			{
				this.size = s;
				this.rich = r;
			}
		}

		#endregion
		#region RestaurantWarning

		/// <summary>
		/// One message queued by CheckRestaurantWarning. When error is true, the warning steps show
		/// an OK dialog that sends the user back to editing. Otherwise they show a Yes/No dialog
		/// that lets the user continue past it.
		/// </summary>
		private class RestaurantWarning
		{
			public string text;
			public bool error;

			public RestaurantWarning(string text, bool error = false)
			{
				this.text = text;
				this.error = error;
			}
		}

		#endregion
		#region ReserveUnlockLayoutSaveSlotResult

		/// <summary>
		/// Payload for ReserveUnlockLayoutSaveSlotCbFunc. m_eStats chooses between a Yes/No dialog
		/// (ENABLE) and an OK dialog, and m_article is the dialog text.
		/// </summary>
		public class ReserveUnlockLayoutSaveSlotResult
		{
			public LayoutEdit.UnlockLayoutSaveSlotStatus m_eStats;
			public string m_article;
		}

		#endregion
		#region ConfirmUnlockLayoutSaveSlotResult

		/// <summary>
		/// Payload for ConfirmUnlockLayoutSaveSlotCbFunc. With ENABLE the local slot count is
		/// raised and the slot screen is redrawn; m_article is the text shown.
		/// </summary>
		public class ConfirmUnlockLayoutSaveSlotResult
		{
			public LayoutEdit.UnlockLayoutSaveSlotStatus m_eStats;
			public string m_article;
		}

		#endregion
		#region DialogChangeMode

		/// <summary>
		/// Pair of target modes handed to a dialog as its argument. DialogHandler switches to yes
		/// on OK or Yes and to no on No. The same pair is passed as m_arg to ERROR, which uses it
		/// to choose where to go after a failed request.
		/// </summary>
		private struct DialogChangeMode
		{
			public LayoutEdit.MODE yes;
			public LayoutEdit.MODE no;
		}

		#endregion
		#region PurchaseInfo

		/// <summary>
		/// One furniture ID whose placed count exceeds the owned stock. num is the shortfall, and
		/// rich and jewel are per-unit prices chosen by the item's business type, so a bill is
		/// price times num.
		/// </summary>
		private struct PurchaseInfo
		{
			public int id;
			public int num;
			public int rich;
			public int jewel;
		}

		#endregion

		/// <summary>
		/// States of the editor that Update dispatches on. The groups are: furniture editing
		/// (LAYOUT*, POP, ROTATE, STORE, UNDO…), floor expansion (EDIT_FLOOR*, EXTEND, SHRINK), the
		/// save/load slot screen (EDIT_*, *_LAYOUT_SAVE_LOAD, WAIT_FADE_OUT_*), slot unlocking,
		/// server save and purchase results, snapshot restore, and exit. NONE idles. Most states
		/// are one-shot and switch on within the same frame, while WAIT and *_2 states poll until a
		/// fade, load or request finishes.
		/// </summary>
		public enum MODE
		{
			NONE,
			START,
			LAYOUT_START,
			LAYOUT,
			LAYOUT_SAVE,
			LAYOUT_WARNING,
			LAYOUT_CHECK,
			LAYOUT_PURCHASE,
			LAYOUT_PURCHASE2,
			LAYOUT_RESTORE,
			FURNITURE_LOAD,
			POP,
			ROTATE,
			STORE,
			STORE2,
			MULTI_ON,
			MULTI_OFF,
			UNDO,
			REDO,
			OVERALL,
			OVERALL2,
			EDIT_FLOOR_START,
			EDIT_FLOOR,
			EDIT_FLOOR_SAVE,
			EDIT_FLOOR_WARNING,
			EDIT_FLOOR_CHECK,
			EDIT_FLOOR_PURCHASE,
			EDIT_FLOOR_RESTORE,
			EDIT_SAVE_LOAD_LAYOUT_SAVE_START,
			EDIT_CANCEL_SAVE_LOAD,
			EDIT_CHANGE_TO_LOAD,
			EDIT_CHANGE_TO_SAVE,
			EDIT_LOAD_LAYOUT,
			EDIT_SAVE_LAYOUT,
			EDIT_LOAD_LAYOUT_CONFIRM,
			EDIT_SAVE_LAYOUT_CONFIRM,
			EDIT_LAYOUT,
			EDIT_LOAD_LAYOUT2,
			EDIT_LAYOUT_BASE,
			EDIT_NOW_LAYOUT_SAVE,
			EDIT_NOW_LAYOUT_LOAD,
			EDIT_INIT_LAYOUT_LOAD,
			SAVE_WITH_MODE,
			SAVE_WAIT_WITH_MODE,
			DISCARDFOODS_WITH_MODE,
			SAVE_CHECK_LAYOUT_SAVE_LOAD,
			SAVE_LAYOUT_SAVE_LOAD,
			SAVE_WAIT_LAYOUT_SAVE_LOAD,
			LOAD_LAYOUT_SAVE_LOAD,
			LOAD_WAIT_LAYOUT_SAVE_LOAD,
			LOAD_END_LAYOUT_SAVE_LOAD,
			RESTORE_WITH_MODE,
			RESTORE2_WITH_MODE,
			START_RESERVE_UNLOCK_LAYOUT_SAVE_SLOT,
			WAIT_RESERVE_UNLOCK_LAYOUT_SAVE_SLOT,
			START_CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT,
			WAIT_CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT,
			RETURN_TO_SAVE_MODE,
			WAIT_LOAD_LAYOUT_OF_SAVE_TO,
			CANCEL_LAYOUT_SAVE_TO,
			WAIT_LOAD_LAYOUT_OF_LOAD_FROM,
			CANCEL_LAYOUT_LOAD_FROM,
			SHOW_DIALOG_CHANGE_TO_SAGE,
			SHOW_DIALOG_CHANGE_TO_LOAD,
			EXIT_CANCEL_SAVE_LOAD,
			EXIT_CANCEL_SAVE_LOAD_2,
			EXIT_DECIDE_SAVE_LOAD,
			WAIT_FADE_OUT_FOR_LOAD_SAVED_LAYOUT,
			WAIT_FADE_OUT_FOR_RESTORE_BASE,
			WAIT_FADE_OUT_FOR_RESTORE_EXIT_CANCEL,
			WAIT_FADE_OUT_FOR_EXIT_DECIDE,
			SHOW_DIALOG_TAP_UNABLE_LAYOUT_SLOT,
			START_LAYOUT_SAVE_MODE,
			START_LAYOUT_LOAD_MODE,
			START_LAYOUT_SAVE_LOAD_COMMON,
			EXTEND,
			SHRINK,
			SHRINK2,
			RESULT,
			GET_USER_DATA,
			SAVE,
			SAVE_WAIT,
			RESTORE,
			RESTORE2,
			RETURN,
			ERROR,
			REBOOT,
			END,
			END2,
			RESULT_USERDATA,
			RESULT_SAVE,
			RESULT_SAVE_WAIT,
			RESULT2,
		}

		/// <summary>
		/// Status returned by the slot-unlock requests. Only ENABLE is handled separately in the
		/// callbacks; any other value shows the server text in an OK dialog and returns to the slot
		/// screen.
		/// </summary>
		public enum UnlockLayoutSaveSlotStatus
		{
			//!< 解放可能
			ENABLE,

			//!< アイテム不足
			ITEM_SHORTAGE,

			//!< 全解放済み
			ALL_UNLOCKED,
		}

		/// <summary>
		/// Cache for the Controller property. It is found from the same HUDCamera/Root object that
		/// the constructor stores in uiController.
		/// </summary>
		private UIController m_ctrl;

		private GameObject gameobjectLayoutSaveLoad;
		/// <summary>
		/// Number of the selected save/load slot. ShowEditor reads isLayoutData at this value minus
		/// one, so slots count from 1 there, and selecting slot 1 reads index 0.
		/// START_LAYOUT_SAVE_LOAD_COMMON and EDIT_CHANGE_TO_* reset it to 1, and
		/// EDIT_INIT_LAYOUT_LOAD sets it to 0.
		/// </summary>
		private int m_iSaveLoadDataSelectNum = 0;

		/// <summary>
		/// Looks up the UIController on first use and reuses it afterwards. GameObject.Find runs
		/// again only if the cached reference is null.
		/// </summary>
		protected UIController Controller {
			get {
				if (m_ctrl == null) {
					GameObject obj = GameObject.Find("HUDCamera/Root");
					m_ctrl = obj.GetComponent<UIController>();
				}
				return m_ctrl;
			}
		}

		/// <summary>
		/// Lazily finds and caches the SoundPlayer the same way Controller does.
		/// </summary>
		protected SoundPlayer Sound {
			get {
				if (m_sound == null) {
					
					m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
				}
				return m_sound;
			}
		}
		
		/// <summary>
		/// True while the slot screen is in save mode, false in load mode. It is set by
		/// START_LAYOUT_SAVE_MODE / START_LAYOUT_LOAD_MODE and by EDIT_CHANGE_TO_SAVE /
		/// EDIT_CHANGE_TO_LOAD.
		/// </summary>
		private bool m_isLayoutSaveMode = true;
		/// <summary>
		/// True while the live layout, rather than a saved slot, is selected on the slot screen.
		/// While it is true, ChangeMode rejects EDIT_LOAD_LAYOUT and EDIT_SAVE_LAYOUT with a beep.
		/// </summary>
		private bool m_isSelectNowLayout = false;
		/// <summary>
		/// Also blocks EDIT_LOAD_LAYOUT and EDIT_SAVE_LAYOUT while true. It starts true and is
		/// cleared when the slot screen is set up.
		/// </summary>
		private bool m_isNotSelectSaveData = true;
		/// <summary>
		/// Layout name shown in the load and save confirmation dialogs. It is taken from the slot
		/// button or from the name entered in the editor.
		/// </summary>
		private string m_LayoutName = string.Empty;
		/// <summary>
		/// Records whether the center save/load panel is faded in. Every FadeOut site clears it,
		/// and every FadeIn site runs only when it is false, so the panel is faded back in once per
		/// fade-out even though those steps run every frame.
		/// </summary>
		private bool m_isFaded = false;

		/// <summary>
		/// Expansion level number to FloorLevel. The constructor fills keys 1..shop_level_data.num.
		/// </summary>
		private Dictionary<uint, FloorLevel> floorLevelInfo;

		/// <summary>
		/// Builds the editor and looks up its UI objects by name. The three save/load panels are
		/// looked up only when the layout save/load flag is valid; RETURN and the menu CLOSE
		/// handler check the same flag before touching them.
		/// </summary>
		public LayoutEdit(RestaurantManager restaurant, LowerPanel panel)
		{
			m_Restaurant = restaurant;
			uiLowerPanel = panel;
			if(UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid == true){
				uiLowerLayoutSaveLoadPanel = GameObject.Find("LowerLayoutSaveLoadPanel").GetComponent<LowerLayoutSaveLoadPanel>();
				uiCenterLayoutSaveLoadPanel = GameObject.Find("CenterLayoutSaveLoadPanel").GetComponent<CenterLayoutSaveLoadPanel>();
				uiLowerLayoutBasePanel = GameObject.Find("LowerLayoutBasePanel").GetComponent<LowerLayoutBasePanel>();
				m_isFaded = true;
			}
			uiLowerVisitFriendPanel = GameObject.Find("LowerVisitFriendPanel").GetComponent<LowerVisitFriendPanel>();
			uiUpperPanel = GameObject.Find("UpperPanel").GetComponent<UpperPanel>();
			// Starts idle; Update does nothing but manage input until a mode is requested.
			Mode = MODE.NONE;
			inputManager = GameObject.Find("InputManager").GetComponent<InputManager>();
			uiController = GameObject.Find("HUDCamera/Root").GetComponent<UIController>();
			m_tp = GameObject.Find("TouchPanel").GetComponent<RestaurantTouchPanel>();

			m_SaveLoad = new RestaurantLayoutSaveLoad();

			// Example: with shop_level_data.num = 3, keys 1, 2 and 3 receive area[0..2] as size
			// and price[0..2] as rich.
			floorLevelInfo = new Dictionary<uint, FloorLevel>();
			IxtaVel.ShopLevelData shopInfo = GameWork.SystemData.shop_level_data;
			for(uint i=0; i<shopInfo.num; i++) {
				floorLevelInfo[(uint)(i + 1)] = new FloorLevel((int)shopInfo.area[i], (int)shopInfo.price[i]);
			}

			m_MultiOperationFurnitures = new List<IItemToPlace>();
			// Also puts the lower panel's buttons into single-item mode so they match
			// m_multiOperation.
			ChangeMultiOperation(false);
		}

		SoundPlayer m_sound;

		public void SetListener()
		{
			// After this, pointer events reach OnTouched, which acts only while Mode is LAYOUT.
			inputManager.AddListener(OnTouched);
		}

		public void SetMap(IsometricMap isoMap)
		{
			m_map = isoMap;
		}

		/// <summary>
		/// Requests a mode change; Update runs the new mode from the next call onward. The listed
		/// cases are user-triggered and are gated: they are rejected with a beep while
		/// m_disableInput is set, or when the current mode does not allow them. A rejected request
		/// leaves Mode and m_arg unchanged. All other modes are set unconditionally, because the
		/// state machine itself uses them to chain steps.
		/// </summary>
		public void ChangeMode(MODE mode, object arg = null)
		{
			switch (mode) {
			case MODE.LAYOUT_SAVE:// fall through
			case MODE.LAYOUT_RESTORE:// fall through
			case MODE.POP:// fall through
			case MODE.ROTATE:// fall through
			case MODE.STORE:// fall through
			case MODE.MULTI_ON:// fall through
			case MODE.MULTI_OFF:// fall through
			case MODE.UNDO:// fall through
			case MODE.REDO:// fall through
			case MODE.OVERALL:// fall through
			case MODE.EDIT_FLOOR_SAVE:// fall through
			case MODE.EDIT_FLOOR_RESTORE:// fall through
			case MODE.EDIT_CHANGE_TO_LOAD:// fall through
			case MODE.EDIT_CHANGE_TO_SAVE:// fall through
			case MODE.EDIT_LOAD_LAYOUT:// fall through
			case MODE.EDIT_SAVE_LAYOUT:// fall through
			case MODE.EDIT_LAYOUT:// fall through
			case MODE.EDIT_NOW_LAYOUT_SAVE:// fall through
			case MODE.EDIT_NOW_LAYOUT_LOAD:// fall through
			case MODE.EDIT_INIT_LAYOUT_LOAD:// fall through
			case MODE.EXTEND:// fall through
			case MODE.SHRINK:
				// m_disableInput is set by steps that are mid-operation. It is cleared by LAYOUT,
				// EDIT_FLOOR, EDIT_LAYOUT_BASE, RETURN, and by NONE once no request is in flight.
				if(m_disableInput == true){
					DebugUtil.LogWarning("Layout is Loading!");
					Sound.PlaySe("SE_SYS_NG", 0.0f);	// ビープ音
				}else{
					if(mode == MODE.EDIT_LOAD_LAYOUT
					   || mode == MODE.EDIT_SAVE_LAYOUT){
						// Loading or saving needs a saved slot to be selected rather than the live
						// layout.
						if(m_isNotSelectSaveData == true || m_isSelectNowLayout == true){
							Sound.PlaySe("SE_SYS_NG", 0.0f);	// ビープ音
							break;
						}
					}

					if(mode == MODE.OVERALL
						|| mode == MODE.LAYOUT_SAVE
						|| mode == MODE.LAYOUT_RESTORE) {
						// Overall fill, save and restore are only accepted from the plain LAYOUT
						// state, and not while a piece is being dragged.
						if(Mode != MODE.LAYOUT
						   || (movingFurniture != null && movingFurniture.State == ItemToPlaceState.Dragging)) {
							DebugUtil.LogWarning("mode is not layout : Now(" + Mode + "), To(" + mode + ")");
							Sound.PlaySe("SE_SYS_NG", 0.0f);	// ビープ音
							break;
						}
					}
					
					if(mode == MODE.EXTEND
						|| mode == MODE.SHRINK
						|| mode == MODE.EDIT_FLOOR_SAVE
						|| mode == MODE.EDIT_FLOOR_RESTORE) {
						// Expand, shrink, and the floor save/restore modes are only accepted from
						// the EDIT_FLOOR idle state.
						if(Mode != MODE.EDIT_FLOOR) {
							DebugUtil.LogWarning("mode is not edit floor : Now(" + Mode + "), To(" + mode + ")");
							Sound.PlaySe("SE_SYS_NG", 0.0f);	// ビープ音
							break;
						}
					}

					if(mode == MODE.EDIT_LOAD_LAYOUT
						|| mode == MODE.EDIT_SAVE_LAYOUT
						|| mode == MODE.EDIT_SAVE_LAYOUT) {
						Sound.PlaySe("SE_SYS_TOUCH", 0.0f);
					}

					// m_arg is overwritten even with null, so a step that reads m_arg sees the
					// value from the ChangeMode call that entered it.
					Mode = mode;
					m_arg = arg;
				}
				break;
			default:
				Mode = mode;
				m_arg = arg;
				break;
			}
		}

		/// <summary>
		/// Runs one step of the current mode; it must be called every frame. The dialog pair is
		/// rebuilt each frame with both targets NONE, so a dialog that sets only yes sends No to
		/// NONE.
		/// </summary>
		public void Update()
		{
			// Input is re-enabled only after outstanding requests finish. This keeps user actions
			// blocked while a request callback is still due to drive the next mode.
			if (Mode == MODE.NONE) {
				if (HttpRequestManager.IsBusy() == false){
					m_disableInput = false;
				}

				return;
			}

			DialogChangeMode dialog;
			dialog.yes = MODE.NONE;
			dialog.no = MODE.NONE;

			switch (Mode) {
			case MODE.START:
				// Entry step. The map is serialized into m_RestoreData as the session snapshot.
				// LAYOUT_CHECK, EDIT_FLOOR_CHECK and the *_RESTORE steps compare against it, and
				// RESTORE deserializes it back.
				m_map.MapState = IsometricMap.State.MovingFurnitures;
				movingFurniture = null;
				RestaurantManager.Instance.Menus.HideCurrentMenu();
				uiLowerPanel.HideLayoutPutFurniturePanel();
				m_RestoreData = m_SaveLoad.MakeBinaryData(m_map.Serialize());
				m_hold = false;

				// カメラを戻しておく
				RestaurantTouchPanel tp = GameObject.Find("TouchPanel").GetComponent<RestaurantTouchPanel>();
				tp.ReturnToNormalCameraImmediately();
				ChangeMode(MODE.NONE);
				// The undo history is cleared so Undo cannot step back past the snapshot just
				// taken.
				m_map.ClearUndo();
				break;
			case MODE.LAYOUT_START:
				// Shows the tab menu. Further progress comes from MenuEventHandler events, such as
				// LAYOUT_READY, which enters LAYOUT.
				RestaurantManager.Instance.Menus.ShowLayoutMenu(MenuLayout.TYPE.TABS, MenuEventHandler);
				ChangeMode(MODE.NONE);
				break;
			case MODE.LAYOUT:
				// Idle editing state. Each frame it re-enables input and reshows the put panel
				// while a catalog item is selected and nothing is held.
				m_disableInput = false;

				if (m_LastSelectedFurnitureID != 0 && movingFurniture == null) {
					uiLowerPanel.SetVisibleLayoutPutFurniturePanel(true);
				}
				// Releases the held piece once no finger or mouse button is down, which catches
				// releases that did not arrive as touch events.
				if (Input.touchCount == 0 && !Input.GetMouseButton(0)) {
					ReleaseFurniture();
				}
				break;
			case MODE.FURNITURE_LOAD:
				// Waits for the resource load started by InitializeFurniturePlacement in the
				// LAYOUT_SELECTED handler before showing the put panels, the bill and the fill-all
				// button.
				if (m_LoadResult.IsCompleted) {
					uiLowerPanel.ShowLayoutPutFurniturePanel(m_LastSelectedFurnitureID);
					uiLowerPanel.ShowLayoutEditFurniturePanel();
					uiLowerPanel.LytPutHideAllButton();
					ShowFurnitureBill();
					ShowOverAllButton(m_LastSelectedFurnitureID);
					ChangeMode(MODE.LAYOUT);
				}
				break;
			case MODE.POP:
				// Takes a new copy of the selected catalog item into the hand. Any piece already
				// held is dropped and its placement ended first.
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}
				uiLowerPanel.LytPutHideAllButton();

				// Refused with a dialog when the map cannot accept another of this item.
				if (!m_map.IsFurnitureAddable(m_LastSelectedFurnitureID)) {
					dialog.yes = MODE.LAYOUT;
					uiController.ShowDialogOK(Dialog.TYPE.BUTLER_WARN, TextResource.GetText(2162702), DialogHandler, dialog);
					break;
				}

				// 家具ストック数残り無の場合は不可
				if (!m_LastSelectedFurnitureAvailable) {
					dialog.yes = MODE.LAYOUT;
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(2228267), DialogHandler, dialog);
					break;
				}

				if (m_multiOperation) {
					DeleteMultiOperationFurnitures();
				}

				// m_holdPop marks that the held piece came from the put panel, so ReleaseFurniture
				// reshows that panel after the drop. The new piece starts at screen_pos, the last
				// position recorded by OnTouched.
				m_hold = false;
				m_holdPop = true;
				m_map.MapState = IsometricMap.State.RecoveringStoredFurnitures;
				movingFurniture = m_map.BeginFurniturePlacement(screen_pos);
				movingFurnitureID = m_LastSelectedFurnitureID;
				movingFurnitureFood = false;
				Sound.PlaySe("SE_KAGU_MOTU", 0.0f);
				uiLowerPanel.SetVisibleLayoutPutFurniturePanel(false);
				ChangeMode(MODE.LAYOUT);
				break;
			case MODE.ROTATE:
				m_disableInput = true;

				// In multi-select (outside pop state) every selected FurnitureToPlace is rotated
				// as one batch on the map. Non-square pieces turn only when they are the sole
				// selection. Example: with a square table and a 1x2 table selected, only the
				// square table turns.
				if (m_multiOperation && !IsPopState()) {
					int rots_num = m_MultiOperationFurnitures.Count;
					m_map.StartMultiOperation();
					foreach (var rot_item in m_MultiOperationFurnitures) {
						if (rot_item == null) {
							continue;
						} else if (rot_item is FurnitureToPlace) {
							FurnitureToPlace furniture = (rot_item as FurnitureToPlace);
							if (furniture.IsSquare() || rots_num == 1) {
								rot_item.Rotation += 1;
							}
						}
					}
					m_map.EndMultiOperation();
				}else if (movingFurniture != null) {
					// In single mode only the held piece turns, by one Rotation step.
					movingFurniture.Rotation += 1;
				}
				ChangeMode(MODE.LAYOUT);
				UpdateUndoRedoBtnStatus();
				break;

			case MODE.STORE:
				m_disableInput = true;
				// A held piece that carries food asks for confirmation when the map reports that
				// food cannot move with it. Yes goes on to STORE2, No returns to LAYOUT.
				if (movingFurnitureFood) {
					if (!m_map.IsFoodOnServingTableMovable(movingFurniture)) {
						dialog.yes = MODE.STORE2;
						dialog.no = MODE.LAYOUT;
						uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2097160), DialogHandler, dialog);
						break;
					}
				}
				ChangeMode(MODE.STORE2);
				break;

			case MODE.STORE2:
				// Multi-select stores each selected piece and destroys its placement object, then
				// empties the list.
				if (m_multiOperation && !IsPopState()) {
					m_map.StartMultiOperation();
					foreach (var store_item in m_MultiOperationFurnitures) {
						if (store_item != null) {
							m_map.StoreFurniture(store_item);
							IItemToPlaceInternal real_item = store_item as IItemToPlaceInternal;
							real_item.Destroy();
						}
                    }
					m_MultiOperationFurnitures.Clear();
					m_map.EndMultiOperation();
				} else {
					if (movingFurniture != null) {
						m_map.StoreFurniture(movingFurniture);
						movingFurniture = null;
					}
					// Food left over by the store is moved into the trash-food list that
					// m_SaveLoad keeps. Entries whose ID or serving count is not positive are
					// skipped.
					while (m_map.DiscardedFoodsCount > 0) {
						IServingTable food = m_map.DequeueDiscardedFood();
						if (food != null) {
							int serving_table_id = food.ServingTableID; 
							int server_table_servings = food.NumServings;
							if(serving_table_id > 0 && server_table_servings > 0) {
								m_SaveLoad.AddTrashFood(serving_table_id, server_table_servings);
								DebugUtil.Log("AddTrash : " + serving_table_id + "," + server_table_servings);
							}
						}
					}
				}
				uiLowerPanel.SetVisibleButtonsRotStore(false);
				ShowFurnitureBill();
				ChangeMode(MODE.LAYOUT);
				UpdateUndoRedoBtnStatus();
				break;

			// Switches on multi-select with an empty selection.
			case MODE.MULTI_ON:
				ChangeMultiOperation(true);
				DeleteMultiOperationFurnitures();
				// In pop state the copy in hand is dropped and its placement ended rather than
				// being selected.
				if (IsPopState()) {
					if (movingFurniture != null) {
						if (movingFurniture.State == ItemToPlaceState.Dragging) {
							movingFurniture.Drop();
						}
						m_map.EndFurniturePlacement(movingFurniture);
						movingFurniture = null;
						ShowFurnitureBill();
					}
				} else if (movingFurniture != null) {
					// A held piece with food servings on it is placed where it is. Any other held
					// piece becomes the first member of the multi-selection.
					if (0 < m_map.getNumFoodServings(movingFurniture)) {
						// 食べ物を載せて配置したものはストックできない
						if (movingFurniture.State == ItemToPlaceState.Dragging) {
							movingFurniture.Drop();
						}
						m_map.EndFurniturePlacement(movingFurniture);
						uiLowerPanel.SetVisibleButtonsRotStore(false);
					} else {
						uiLowerPanel.LytPutShowButtonsStoreRot();
						m_MultiOperationFurnitures.Add(movingFurniture);
					}
					movingFurniture = null;
				}
				movingFurnitureFood = false;
				ChangeMode(MODE.LAYOUT);
				break;

			// Leaves multi-select. If a catalog copy was in hand, pop state is also ended: the
			// copy is dropped, the put panel is hidden, and the map returns to MovingFurnitures.
			case MODE.MULTI_OFF:
				ChangeMultiOperation(false);
				DeleteMultiOperationFurnitures();
				uiLowerPanel.SetVisibleButtonsRotStore(false);
				ChangeMode(MODE.LAYOUT);
				if (IsPopState()) {
					if (movingFurniture != null) {
						if (movingFurniture.State == ItemToPlaceState.Dragging) {
							movingFurniture.Drop();
						}
						m_map.EndFurniturePlacement(movingFurniture);
						movingFurniture = null;
						ShowFurnitureBill();
					}
					uiLowerPanel.HideLayoutPutFurniturePanel();
					uiLowerPanel.LytPutHideAllButton();
					m_holdPop = false;
					m_map.MapState = IsometricMap.State.MovingFurnitures;
				}
				break;
			case MODE.UNDO:
				if (movingFurniture != null) {		// 移動中なら一旦配置をキャンセル
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}
				// Pending placements are ended before m_map.Undo so the history only contains
				// committed changes. The bill and the undo/redo buttons are then refreshed for the
				// new map state.
				DeleteMultiOperationFurnitures();	// 複数配置中なら、中断する
				m_map.Undo();
				ShowFurnitureBill();
				uiLowerPanel.SetVisibleButtonsRotStore(false);
				ChangeMode(MODE.LAYOUT);
				UpdateUndoRedoBtnStatus();
				break;

			case MODE.REDO:
				if (movingFurniture != null) {		// 移動中なら一旦配置をキャンセル
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}
				// Same steps as UNDO, but calls m_map.Redo.
				DeleteMultiOperationFurnitures();	// 複数配置中なら、中断する
				m_map.Redo();
				ShowFurnitureBill();
				uiLowerPanel.SetVisibleButtonsRotStore(false);
				ChangeMode(MODE.LAYOUT);
				UpdateUndoRedoBtnStatus();
				break;

			case MODE.OVERALL:
				// Asks before covering every wall or floor cell with the selected item. m_arg is
				// set to 0 for walls and 1 for floors; DialogHandler forwards m_arg, so OVERALL2
				// receives it.
				m_disableInput = true;
				dialog.yes = MODE.OVERALL2;
				dialog.no = MODE.LAYOUT;
				switch (m_map.GetFurnitureData(m_LastSelectedFurnitureID).Type) {
				case FurnitureType.Wall:
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2097204), DialogHandler, dialog);
					m_arg = 0;
					break;
				case FurnitureType.Floor:
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2097205), DialogHandler, dialog);
					m_arg = 1;
					break;
				}
				break;

			case MODE.OVERALL2:
				// 0 fills walls and 1 fills floors, as chosen in OVERALL.
				switch ((int)m_arg) {
				case 0:
					m_map.FillWall(m_LastSelectedFurnitureID);
					break;
				case 1:
					m_map.FillFloor(m_LastSelectedFurnitureID);
					break;
				}
				ShowFurnitureBill();
				ChangeMode(MODE.LAYOUT);
				UpdateUndoRedoBtnStatus();
				break;

			case MODE.EDIT_FLOOR_START:
				// Puts the map into room-expansion state and shows the floor editing panel.
				m_map.MapState = IsometricMap.State.ExpandingRoom;
				uiLowerPanel.ShowLayoutEditFloorPanel();
				ChangeMode(MODE.EDIT_FLOOR);
				break;
			case MODE.EDIT_FLOOR:
				// Idle state of floor editing; only re-enables input.
				m_disableInput = false;
				break;

			case MODE.EXTEND:
				m_disableInput = true;
				
				// m_arg is the direction: 0 grows along X, anything else along Y. When that axis
				// is already at the size of the highest allowed level, nothing happens.
				if (!CheckMapGridMax((int)m_arg)) {
					m_map.ExpandMap((int)m_arg);
					ShowFloorBill((int)m_arg);
				}
				ChangeMode(MODE.EDIT_FLOOR);
				break;

			case MODE.SHRINK:
				m_disableInput = true;
				// Shrinking is checked in this order. First, at the level-1 size nothing happens.
				// Next, if the removed edge would take away every door, every cooking table or
				// every serving table, an OK dialog explains and stays in floor editing. Then, if
				// any furniture sits on that edge, a Yes/No dialog asks first. Otherwise the room
				// shrinks at once.
				if (!CheckMapGridMin((int)m_arg)) {

					if (IsAllLostByShrinking((int)m_arg, FurnitureType.Door)) {
						string text = TextResource.GetText(2228292);
						dialog.yes = MODE.EDIT_FLOOR;
						uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, DialogHandler, dialog);
					} else if (IsAllLostByShrinking((int)m_arg, FurnitureType.CookingTable)) {
						string text = TextResource.GetText(2228294);
						dialog.yes = MODE.EDIT_FLOOR;
						uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, DialogHandler, dialog);
					} else if (IsAllLostByShrinking((int)m_arg, FurnitureType.ServingTable)) {
						string text = TextResource.GetText(2228295);
						dialog.yes = MODE.EDIT_FLOOR;
						uiController.ShowDialogOK(Dialog.TYPE.NORMAL, text, DialogHandler, dialog);
					} else if (CheckMapGridFurniture((int)m_arg)) {
						dialog.yes = MODE.SHRINK2;
						dialog.no = MODE.EDIT_FLOOR;
						uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2097162), DialogHandler, dialog);
					} else {
						ChangeMode(MODE.SHRINK2, m_arg);
					}
				} else {
					ChangeMode(MODE.EDIT_FLOOR);
				}
				break;

			case MODE.SHRINK2:
				// Shrinks the room, then moves food dropped by removed serving tables into the
				// trash-food list, as STORE2 does.
				m_map.ContractMap((int)m_arg);
				while (m_map.DiscardedFoodsCount > 0) {
					IServingTable food = m_map.DequeueDiscardedFood();
					if (food != null) {
						int serving_table_id = food.ServingTableID; 
						int server_table_servings = food.NumServings;
						if(serving_table_id > 0 && server_table_servings > 0) {
							m_SaveLoad.AddTrashFood(serving_table_id, server_table_servings);
							DebugUtil.Log("AddTrash : " + serving_table_id + "," + server_table_servings);
						}
					}
				}

				ShowFloorBill((int)m_arg);
				ChangeMode(MODE.EDIT_FLOOR);
				break;

			case MODE.LAYOUT_SAVE:

				// Saving first commits anything in hand and ends multi-select, so the serialized
				// map matches what the user sees.
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}

				DeleteMultiOperationFurnitures();
				ChangeMultiOperation(false);

				m_disableInput = true;
				uiLowerPanel.SetVisibleButtonsRotStore(false);
				if (CheckRestaurantWarning(Mode)) {
					ChangeMode(MODE.LAYOUT_WARNING);
				} else {
					ChangeMode(MODE.LAYOUT_CHECK);
				}
				break;

			case MODE.LAYOUT_WARNING:
				// Shows the first queued warning and removes it. An error gets an OK dialog that
				// returns to LAYOUT. A plain warning gets Yes/No, where Yes sets this same mode
				// again so the next warning follows. Once the queue is empty, LAYOUT_CHECK runs.
				// Example: two plain warnings mean two Yes answers and then the check.
				if (m_RestaurantWarning.Count > 0) {
					if (m_RestaurantWarning[0].error) {
						dialog.yes = MODE.LAYOUT;
						dialog.no = MODE.NONE;
						uiController.ShowDialogOK(Dialog.TYPE.NORMAL, m_RestaurantWarning[0].text, DialogHandler, dialog);
					} else {
						dialog.yes = Mode;
						dialog.no = MODE.LAYOUT;
						uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, m_RestaurantWarning[0].text, DialogHandler, dialog);
					}
					m_RestaurantWarning.RemoveAt(0);
				} else {
					ChangeMode(MODE.LAYOUT_CHECK);
				}
				break;

			case MODE.LAYOUT_CHECK: {
				// If nothing changed since START, the editor returns without saving. If stock is
				// short, CheckPurchaseLayout sends a price request and returns true; the mode
				// idles in NONE until ExchangeFurnitureReserveCbFunc moves it to LAYOUT_PURCHASE.
				// Otherwise the layout is saved directly.
				if (!ArrayCompare(m_RestoreData, m_SaveLoad.MakeBinaryData(m_map.Serialize()))) {
					if (CheckPurchaseLayout()) {
						ChangeMode(MODE.NONE);
					} else {
						ChangeMode(MODE.SAVE);
					}
				} else {
					ChangeMode(MODE.RETURN);
				}
			}
				break;

			case MODE.LAYOUT_PURCHASE:
				{
					string text = TextResource.GetText(2097196) + "\n";
					if (m_efr.total_rich == 0) {
						text += (string.Format(TextResource.GetText(2097200), m_efr.total_jewel) + "\n\n");
					} else if (m_efr.total_jewel == 0) {
						text += (string.Format(TextResource.GetText(2097201), m_efr.total_rich) + "\n\n");
					} else {
						text += (string.Format(TextResource.GetText(2097199), m_efr.total_jewel, m_efr.total_rich) + "\n\n");
					}
					foreach (var efr in m_efr.list) {
						string name = TextResource.GetFurnitureName(efr.furniture_id);
						bool bInfinity = RestaurantWork.Instance.GetFurnitureInfo(efr.furniture_id).infinity;
                        switch (efr.type) {
						case IxtaVel.SHOP_BUY_TYPE.RICH:
							if(bInfinity == true){
								text += (string.Format(TextResource.GetText(2097250), name, efr.price/efr.num, efr.num) + "\n\n");
							}else{
								text += (string.Format(TextResource.GetText(2097198), name, efr.price/efr.num, efr.num) + "\n\n");
							}
							break;
						case IxtaVel.SHOP_BUY_TYPE.JEWEL:
							if(bInfinity == true){
								text += (string.Format(TextResource.GetText(2097249), name, efr.price/efr.num, efr.num) + "\n\n");
							}else{
								text += (string.Format(TextResource.GetText(2097197), name, efr.price/efr.num, efr.num) + "\n\n");
							}
							break;
						default:
							break;
						}
					}

					dialog.yes = MODE.LAYOUT_PURCHASE2;
					dialog.no = MODE.LAYOUT;
					uiController.ShowConfirmPurchaseDialog(Dialog.TYPE.LARGE, text, DialogHandler, dialog);
				}
				break;

			case MODE.LAYOUT_PURCHASE2:
				{
					// Waits for any request in flight, then sends the purchase confirmation.
					// ExchangeFurnitureConfirmCbFunc continues to RESULT_USERDATA, and NONE keeps
					// input blocked until the request finishes.
					if (HttpRequestManager.IsBusy()) {
						return;
					}
					//家具情報通信
					int request_index = CommunicateManager.StartCreateRequest();
					CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.EXCHANGE_FURNITURE_CONFIRM);
					CommunicateManager.SetCallback(request_index, ExchangeFurnitureConfirmCbFunc);
					RequestData request = CommunicateManager.FinishCreateRequest(request_index, true);
					HttpRequestManager.ClearError();
					HttpRequestManager.AddRequest(request);
					
					ChangeMode(MODE.NONE);
				}
				break;

			case MODE.EDIT_FLOOR_SAVE:
				// Floor-editing counterpart of LAYOUT_SAVE, using the same warning checks.
				m_disableInput = true;
				if (CheckRestaurantWarning(Mode)) {
					ChangeMode(MODE.EDIT_FLOOR_WARNING);
				} else {
					ChangeMode(MODE.EDIT_FLOOR_CHECK);
				}
				break;

			case MODE.EDIT_FLOOR_WARNING:
				// Same queue handling as LAYOUT_WARNING, but returns to EDIT_FLOOR instead of
				// LAYOUT.
				if (m_RestaurantWarning.Count > 0) {
					if (m_RestaurantWarning[0].error) {
						dialog.yes = MODE.EDIT_FLOOR;
						dialog.no = MODE.NONE;
						uiController.ShowDialogOK(Dialog.TYPE.NORMAL, m_RestaurantWarning[0].text, DialogHandler, dialog);
					} else {
						dialog.yes = Mode;
						dialog.no = MODE.EDIT_FLOOR;
						uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, m_RestaurantWarning[0].text, DialogHandler, dialog);
					}
					m_RestaurantWarning.RemoveAt(0);
				} else {
					ChangeMode(MODE.EDIT_FLOOR_CHECK);
				}
				break;

			case MODE.EDIT_FLOOR_CHECK: {
				// CheckPurchaseFloor sends a price check when the room grew past the owned level.
				// CheckSpecifiedExpansionLevelCbFunc then asks for confirmation that leads to
				// EDIT_FLOOR_PURCHASE.
				if (!ArrayCompare(m_RestoreData, m_SaveLoad.MakeBinaryData(m_map.Serialize()))) {
					if (CheckPurchaseFloor()) {
						ChangeMode(MODE.NONE);
					} else {
						ChangeMode(MODE.SAVE);
					}
				} else {
					ChangeMode(MODE.RETURN);
				}
			}
				break;

			case MODE.EDIT_FLOOR_PURCHASE:
				{
					// Buys the level stored in m_expansionLevel by CheckPurchaseFloor, then
					// unloads unused assets and collects garbage.
					if (HttpRequestManager.IsBusy()) {
						return;
					}
					
					int request_index = CommunicateManager.StartCreateRequest();
					var send_data = new Dictionary<string, object>();
					send_data.Add("ex_level", m_expansionLevel);
					CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.PURCHASE_SPECIFIED_EXPANSION_LEVEL, send_data);
					CommunicateManager.SetCallback(request_index, PurchaseSpecifiedExpansionLevelCbFunc);
					RequestData request = CommunicateManager.FinishCreateRequest(request_index, true);
					HttpRequestManager.ClearError();
					HttpRequestManager.AddRequest(request);
					
					ChangeMode(MODE.NONE);
					Resources.UnloadUnusedAssets();
					HeapInfo.GC();
				}
				break;

			case MODE.RESULT_USERDATA:
				{
					// ユーザ情報取得
					int request_index = CommunicateManager.StartCreateRequest();
					CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
					CommunicateManager.SetCallback(request_index, GetUserDataCbFunc2);
					RequestData request = CommunicateManager.FinishCreateRequest(request_index, true);
					HttpRequestManager.ClearError();
					HttpRequestManager.AddRequest(request);
					ChangeMode(MODE.NONE);
				}
				break;

			case MODE.RESULT_SAVE:
				// Saves after a purchase. On error, ERROR's Yes retries RESULT_SAVE.
				if (HttpRequestManager.IsBusy()) {
					return;
				}
				m_SaveLoad.Save();
				ChangeMode(MODE.RESULT_SAVE_WAIT);
				break;
			case MODE.RESULT_SAVE_WAIT:
				if(m_SaveLoad.IsBusy() == false) {
					if(HttpRequestManager.IsError()) {
						dialog.yes = MODE.RESULT_SAVE;
						dialog.no = MODE.REBOOT;
						ChangeMode(MODE.ERROR, dialog);
					} else {
						ChangeMode(MODE.RESULT2);
					}
				}
				break;
			case MODE.RESULT2:
				// Shows the purchase result text, or an empty message when there is none. OK leads
				// to RETURN.
				dialog.yes = MODE.RETURN;
				if (m_ResultArticle != null) {
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, m_ResultArticle, DialogHandler, dialog, Dialog.ALIGN.LEFT);
				} else {
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, string.Empty, DialogHandler, dialog, Dialog.ALIGN.LEFT);
				}
				Sound.PlaySe("SE_SYS_REJI", 0.0f);	// レジ音
				break;

			case MODE.SAVE:
				// Saves a changed layout that needed no purchase, then SAVE_WAIT polls m_SaveLoad
				// until it is done.
				if (HttpRequestManager.IsBusy()) {
					return;
				}
				m_SaveLoad.Save();
				ChangeMode(MODE.SAVE_WAIT);
				break;
			case MODE.SAVE_WAIT:
				if(m_SaveLoad.IsBusy() == false) {
					if(HttpRequestManager.IsError()) {
						dialog.yes = MODE.RETURN;
						dialog.no = MODE.REBOOT;
						ChangeMode(MODE.ERROR, dialog);
					} else {
						ChangeMode(MODE.RETURN);
					}
				}
				break;

			case MODE.SAVE_WITH_MODE:
				// m_arg holds the MODE to enter after the save; it is passed on through
				// SAVE_WAIT_WITH_MODE.
				if (HttpRequestManager.IsBusy()) {
					return;
				}
				if(m_isFaded == false){
					uiCenterLayoutSaveLoadPanel.FadeIn();
					m_isFaded = true;
				}
				m_SaveLoad.Save();
				ChangeMode(MODE.SAVE_WAIT_WITH_MODE, (MODE)(int)m_arg);
				break;
			case MODE.SAVE_WAIT_WITH_MODE:
				// When the save finishes, the access indicator is hidden and panel input restored,
				// then the mode carried in m_arg starts, or ERROR on failure.
				if(m_SaveLoad.IsBusy() == false) {
					Controller.ShowAccess(false);
					uiCenterLayoutSaveLoadPanel.EnableInput();
					if(HttpRequestManager.IsError()) {
						dialog.yes = MODE.RETURN;
						dialog.no = MODE.REBOOT;
						ChangeMode(MODE.ERROR, dialog);
					} else {
						ChangeMode((MODE)(int)m_arg);
					}
				}
				break;

			case MODE.DISCARDFOODS_WITH_MODE:
				// Moves pending discarded food into the trash-food list before saving, forwarding
				// the target mode in m_arg.
				while (m_map.DiscardedFoodsCount > 0) {
					IServingTable food = m_map.DequeueDiscardedFood();
					if (food != null) {
						int serving_table_id = food.ServingTableID; 
						int server_table_servings = food.NumServings;
						if(serving_table_id > 0 && server_table_servings > 0) {
							m_SaveLoad.AddTrashFood(serving_table_id, server_table_servings);
							DebugUtil.Log("AddTrash : " + serving_table_id + "," + server_table_servings);
						}
					}
				}
				ChangeMode(MODE.SAVE_WITH_MODE, (MODE)(int)m_arg);
				break;

			case MODE.SAVE_CHECK_LAYOUT_SAVE_LOAD:
				// Reached from EditorListener once a slot name is entered. The cached slot list is
				// marked stale and the panel faded out. The map is returned to the START snapshot
				// before SAVE_LAYOUT_SAVE_LOAD runs; whatever CheckRestaurantWarning returns, the
				// next step is the same.
				m_disableInput = true;
				GameWork.Instance.m_isLayoutSaveLoadData = false;
				uiCenterLayoutSaveLoadPanel.DisableInput();
				uiCenterLayoutSaveLoadPanel.FadeOut(0.0f);
				m_isFaded = false;
				Controller.ShowAccess(true);
				if (CheckRestaurantWarning(Mode)) {
					ChangeMode(MODE.RESTORE_WITH_MODE, MODE.SAVE_LAYOUT_SAVE_LOAD);
				} else {
					ChangeMode(MODE.RESTORE_WITH_MODE, MODE.SAVE_LAYOUT_SAVE_LOAD);
				}
				break;

			case MODE.SAVE_LAYOUT_SAVE_LOAD:
				// Waits both for idle requests and for the restaurant to finish loading the
				// restored layout, then saves it to the selected slot under m_LayoutName.
				if (HttpRequestManager.IsBusy()) {
					return;
				}
				if (m_Restaurant.IsFinishedLayoutLoad() == true) {
					if(m_isFaded == false){
						uiCenterLayoutSaveLoadPanel.FadeIn();
						m_isFaded = true;
					}
				}else{
					return;
				}
				m_SaveLoad.SaveLayoutSaveLoad(m_iSaveLoadDataSelectNum, m_LayoutName, true);
				ChangeMode(MODE.SAVE_WAIT_LAYOUT_SAVE_LOAD);
				break;
			case MODE.SAVE_WAIT_LAYOUT_SAVE_LOAD:
				// On success the save confirmation dialog follows; on failure ERROR offers RETURN
				// or reboot.
				if(m_SaveLoad.IsBusy() == false) {
					Controller.ShowAccess(false);
					uiCenterLayoutSaveLoadPanel.EnableInput();
					if (HttpRequestManager.IsError()) {
						dialog.yes = MODE.RETURN;
						dialog.no = MODE.REBOOT;
						ChangeMode(MODE.ERROR, dialog);
					} else {
						ChangeMode(MODE.EDIT_SAVE_LAYOUT_CONFIRM);
					}
				}
				break;

			case MODE.LOAD_LAYOUT_SAVE_LOAD:
				if (HttpRequestManager.IsBusy()) {
					return;
				}
				// Fetches the saved slot data for this user.
				m_SaveLoad.LoadLayoutSaveLoad((int)UserData.GetUserID());
				ChangeMode(MODE.LOAD_WAIT_LAYOUT_SAVE_LOAD);
				break;
			case MODE.LOAD_WAIT_LAYOUT_SAVE_LOAD:
				if(m_SaveLoad.IsBusy() == false) {
					if(HttpRequestManager.IsError()) {
						dialog.yes = MODE.RETURN;
						dialog.no = MODE.REBOOT;
						ChangeMode(MODE.ERROR, dialog);
					} else {
						ChangeMode(MODE.LOAD_END_LAYOUT_SAVE_LOAD);
					}
				}
				break;
			case MODE.LOAD_END_LAYOUT_SAVE_LOAD:
				// Marks the slot data as cached, so the next visit skips the fetch. It builds the
				// slot screen for save or load, highlights the live layout (button 0), hides the
				// save/load buttons and settles in EDIT_LAYOUT_BASE.
				GameWork.Instance.m_isLayoutSaveLoadData = true;
				uiLowerLayoutSaveLoadPanel.ShowLayoutEditSaveLoadLayoutPanel(m_isLayoutSaveMode);
				if(m_isLayoutSaveMode == true){
					uiUpperPanel.ShowGuidLayoutSaveCurrentPanel();
				}else{
					uiUpperPanel.ShowGuidLayoutLoadCurrentPanel();
				}
				uiCenterLayoutSaveLoadPanel.ShowLayoutEditSaveLoadLayoutPanelCenter(m_isLayoutSaveMode, m_iSaveLoadDataSelectNum, true, false, GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum);
				uiCenterLayoutSaveLoadPanel.SetLayoutBtnBase(GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum, GameWork.Instance.m_layoutDataSaveLoad.isLayoutData, GameWork.Instance.m_layoutDataSaveLoad.layoutName, m_isLayoutSaveMode);
				m_isNotSelectSaveData = false;
				m_isSelectNowLayout = true;
				uiCenterLayoutSaveLoadPanel.SetSelectLayoutBtnShow(0, m_isLayoutSaveMode, m_isNotSelectSaveData, m_isSelectNowLayout);
				uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
				uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
				ChangeMode(MODE.EDIT_LAYOUT_BASE);
				break;

			case MODE.LAYOUT_RESTORE:
				// Cancel from furniture editing. If the map differs from the snapshot, Yes
				// discards the changes via RESTORE and No keeps editing. Otherwise it returns at
				// once.
				m_disableInput = true;
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}
				DeleteMultiOperationFurnitures();
				ChangeMultiOperation(false);
				uiLowerPanel.SetVisibleButtonsRotStore(false);
				byte[] current = m_SaveLoad.MakeBinaryData(m_map.Serialize());
				if (!ArrayCompare(m_RestoreData, current)) {
					dialog.yes = MODE.RESTORE;
					dialog.no = MODE.LAYOUT;
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2097195), DialogHandler, dialog);
				} else {
					ChangeMode(MODE.RETURN);
				}
				break;

			case MODE.EDIT_FLOOR_RESTORE:
				m_disableInput = true;
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}
				// current is the variable declared in LAYOUT_RESTORE. All switch sections share
				// one scope, and it is assigned here before being read.
				current = m_SaveLoad.MakeBinaryData(m_map.Serialize());
				if (!ArrayCompare(m_RestoreData, current)) {
					dialog.yes = MODE.RESTORE;
					dialog.no = MODE.EDIT_FLOOR;
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2097202), DialogHandler, dialog);
				} else {
					ChangeMode(MODE.RETURN);
				}
				break;

			// レイアウト共通
			case MODE.START_LAYOUT_SAVE_MODE:
				m_isLayoutSaveMode = true;
				ChangeMode(MODE.START_LAYOUT_SAVE_LOAD_COMMON);
				break;
			case MODE.START_LAYOUT_LOAD_MODE:
				m_isLayoutSaveMode = false;
				ChangeMode(MODE.START_LAYOUT_SAVE_LOAD_COMMON);
				break;
			case MODE.START_LAYOUT_SAVE_LOAD_COMMON:
				// Opens the slot screen on slot 1 with the live layout highlighted. Cached slot
				// data is reused when present; otherwise it is fetched first.
				uiUpperPanel.HideJewelPanelImmidiate();
				m_iSaveLoadDataSelectNum = 1;
				m_isNotSelectSaveData = false;
				m_isSelectNowLayout = true;
				if(GameWork.Instance.m_isLayoutSaveLoadData == true){
					ChangeMode(MODE.LOAD_END_LAYOUT_SAVE_LOAD);
				}else{
					ChangeMode(MODE.LOAD_LAYOUT_SAVE_LOAD);
				}
				break;
			case MODE.EDIT_SAVE_LOAD_LAYOUT_SAVE_START:
				break;

			case MODE.EDIT_LAYOUT:
				// m_arg is the tapped slot number. Tapping the slot that is already previewed only
				// returns to EDIT_LAYOUT_BASE. Any other slot becomes the selection, the panel
				// fades out, and the save or load button appears.
				if (m_iSaveLoadDataSelectNum == (int)m_arg && m_isSelectNowLayout == false) {
					ChangeMode(MODE.EDIT_LAYOUT_BASE);
				} else {
					m_iSaveLoadDataSelectNum = (int)m_arg;
					m_isNotSelectSaveData = false;
					m_isSelectNowLayout = false;
					uiCenterLayoutSaveLoadPanel.SetSelectLayoutBtnShow((int)m_arg, m_isLayoutSaveMode, false, false);
					uiCenterLayoutSaveLoadPanel.SetScreenVisible(!m_isSelectNowLayout);
					uiUpperPanel.StopUpdateIdolSupportPoint(true);
					if (m_isLayoutSaveMode == true) {
						uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
						m_isFaded = false;
						uiCenterLayoutSaveLoadPanel.DisableInput();
						Controller.ShowAccess(true);
						uiLowerLayoutSaveLoadPanel.ShowLayoutSaveButton();
						ChangeMode(MODE.WAIT_FADE_OUT_FOR_LOAD_SAVED_LAYOUT);
					}else{
						uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
						m_isFaded = false;
						uiCenterLayoutSaveLoadPanel.DisableInput();
						Controller.ShowAccess(true);
						uiLowerLayoutSaveLoadPanel.ShowLayoutLoadButton();
						ChangeMode(MODE.WAIT_FADE_OUT_FOR_LOAD_SAVED_LAYOUT);
					}
				}
				break;

			case MODE.WAIT_FADE_OUT_FOR_LOAD_SAVED_LAYOUT:
				// After the fade, shows the guide for the chosen direction and puts the selected
				// slot's layout into the restaurant. EDIT_LAYOUT_BASE then waits for that load.
				if(uiCenterLayoutSaveLoadPanel.IsFading() == false){
					if(m_isLayoutSaveMode == true){
						uiUpperPanel.ShowGuidLayoutSaveSlotPanel();
					}else{
						uiUpperPanel.ShowGuidLayoutLoadSlotPanel();
					}
					SetShopLayoutSaveLoad();
					ChangeMode(MODE.EDIT_LAYOUT_BASE);
				}
				break;
			case MODE.WAIT_FADE_OUT_FOR_RESTORE_BASE:
				// After the fade, restores the START snapshot and then settles in
				// EDIT_LAYOUT_BASE.
				if(uiCenterLayoutSaveLoadPanel.IsFading() == false){
					if(m_isLayoutSaveMode == true){
						uiUpperPanel.ShowGuidLayoutSaveCurrentPanel();
					}else{
						uiUpperPanel.ShowGuidLayoutLoadCurrentPanel();
					}
					ChangeMode(MODE.RESTORE_WITH_MODE, MODE.EDIT_LAYOUT_BASE);
				}
				break;
			case MODE.EXIT_CANCEL_SAVE_LOAD:
				// Leaving the slot screen with the live layout selected needs no restore. With a
				// slot previewed, the panel fades out and the snapshot is restored before leaving.
				if(m_isSelectNowLayout == true){
					uiUpperPanel.ShowJewelPanel(null, true);
					ChangeMode(MODE.RETURN);
				}else{
					uiCenterLayoutSaveLoadPanel.HideCurrentPanel();
					uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
					m_isFaded = false;
					uiCenterLayoutSaveLoadPanel.DisableInput();
					Controller.ShowAccess(true);
					ChangeMode(MODE.WAIT_FADE_OUT_FOR_RESTORE_EXIT_CANCEL);
				}
				break;
			case MODE.EXIT_CANCEL_SAVE_LOAD_2:
				// Waits for the restored layout to finish loading, fades the panel back in once,
				// and then returns to editing.
				if(m_Restaurant.IsFinishedLayoutLoad() == true) {
					if(m_isFaded == false){
						uiCenterLayoutSaveLoadPanel.FadeIn();
						uiUpperPanel.ShowJewelPanel(null, true);
						Controller.ShowAccess(false);
						uiCenterLayoutSaveLoadPanel.EnableInput();
						m_isFaded = true;
						ChangeMode(MODE.RETURN);
					}
				}
				break;
			case MODE.WAIT_FADE_OUT_FOR_RESTORE_EXIT_CANCEL:
				if(uiCenterLayoutSaveLoadPanel.IsFading() == false){
					ChangeMode(MODE.RESTORE_WITH_MODE, MODE.EXIT_CANCEL_SAVE_LOAD_2);
				}
				break;
			case MODE.EXIT_DECIDE_SAVE_LOAD:
				// Leaving after a confirmed save or load shows the jewel panel again and returns
				// to editing.
				uiCenterLayoutSaveLoadPanel.HideCurrentPanel();
				ChangeMode(MODE.WAIT_FADE_OUT_FOR_EXIT_DECIDE);
				break;
			case MODE.WAIT_FADE_OUT_FOR_EXIT_DECIDE:
				uiUpperPanel.ShowJewelPanel(null, true);
				ChangeMode(MODE.RETURN);
				break;

			case MODE.SHOW_DIALOG_TAP_UNABLE_LAYOUT_SLOT: {
				// OK dialog for a slot that cannot be tapped; it returns to the slot screen.
				dialog.yes = MODE.EDIT_LAYOUT_BASE;
				uiController.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(0x00070116), DialogHandler, dialog);
			}
				break;

			case MODE.EDIT_NOW_LAYOUT_SAVE:
				// Switches the selection back to the live layout. If the live layout is already
				// selected, nothing beyond returning to the base state happens. Otherwise the
				// panel fades out, the buttons reset, and the snapshot is restored after the fade.
				if(m_isSelectNowLayout == true){
					ChangeMode (MODE.EDIT_LAYOUT_BASE);
				}else{
					uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
					m_isFaded = false;
					uiCenterLayoutSaveLoadPanel.DisableInput();
					Controller.ShowAccess(true);
					m_isNotSelectSaveData = false;
					m_isSelectNowLayout = true;
					uiCenterLayoutSaveLoadPanel.SetSelectLayoutBtnShow(0, m_isLayoutSaveMode, m_isNotSelectSaveData, m_isSelectNowLayout);
					uiCenterLayoutSaveLoadPanel.SetScreenVisible(!m_isSelectNowLayout);
					uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
					uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
					ChangeMode (MODE.WAIT_FADE_OUT_FOR_RESTORE_BASE);
				}
				break;

			case MODE.EDIT_NOW_LAYOUT_LOAD:
				// Load-direction counterpart of EDIT_NOW_LAYOUT_SAVE, with the same steps.
				if(m_isSelectNowLayout == true){
					ChangeMode (MODE.EDIT_LAYOUT_BASE);
				}else{
					uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
					m_isFaded = false;
					uiCenterLayoutSaveLoadPanel.DisableInput();
					Controller.ShowAccess(true);
					m_isNotSelectSaveData = false;
					m_isSelectNowLayout = true;
					uiCenterLayoutSaveLoadPanel.SetSelectLayoutBtnShow(0, m_isLayoutSaveMode, m_isNotSelectSaveData, m_isSelectNowLayout);
					uiCenterLayoutSaveLoadPanel.SetScreenVisible(!m_isSelectNowLayout);
					uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
					uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
					ChangeMode (MODE.WAIT_FADE_OUT_FOR_RESTORE_BASE);
				}
				break;

			case MODE.EDIT_INIT_LAYOUT_LOAD:
				// Previews the initial layout: the selection number becomes 0, and
				// SetShopLayoutSaveLoad picks the initial layout because its button is selected.
				m_isSelectNowLayout = false;
				m_iSaveLoadDataSelectNum = 0;
				uiCenterLayoutSaveLoadPanel.SetScreenVisible(!m_isSelectNowLayout);
				uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
				m_isFaded = false;
				uiCenterLayoutSaveLoadPanel.DisableInput();
				Controller.ShowAccess(true);
				uiLowerLayoutSaveLoadPanel.ShowLayoutLoadButton();
				ChangeMode(MODE.WAIT_FADE_OUT_FOR_LOAD_SAVED_LAYOUT);
				break;

			case MODE.EDIT_CANCEL_SAVE_LOAD:
				// Cancel from the slot screen. It works like LAYOUT_RESTORE, except that No
				// returns to the slot screen.
				m_disableInput = true;
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}
				uiLowerPanel.SetVisibleButtonsRotStore(false);
				current = m_SaveLoad.MakeBinaryData(m_map.Serialize());
				if (!ArrayCompare(m_RestoreData, current)) {
					dialog.yes = MODE.RESTORE;
					dialog.no = MODE.EDIT_LAYOUT_BASE;
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(2097195), DialogHandler, dialog);
				} else {
					ChangeMode(MODE.RETURN);
				}
				break;

			case MODE.EDIT_CHANGE_TO_LOAD:
				// Switches the slot screen to load direction on slot 1 with the live layout
				// highlighted. The panel is faded out only when a slot preview was on screen; the
				// buttons are then rebuilt.
				if(m_isSelectNowLayout == false){
					uiCenterLayoutSaveLoadPanel.FadeOut(0.0f);
					m_isFaded = false;
				}
				m_isLayoutSaveMode = false;
				m_iSaveLoadDataSelectNum = 1;
				m_isNotSelectSaveData = false;
				m_isSelectNowLayout = true;
				uiLowerLayoutSaveLoadPanel.SetSaveLoadBtnShow(m_isLayoutSaveMode);
				uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
				uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
				uiCenterLayoutSaveLoadPanel.SetLayoutBtnBase(GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum, GameWork.Instance.m_layoutDataSaveLoad.isLayoutData, GameWork.Instance.m_layoutDataSaveLoad.layoutName, m_isLayoutSaveMode);
				uiCenterLayoutSaveLoadPanel.SetSaveLoadBtnShow(m_isLayoutSaveMode, m_iSaveLoadDataSelectNum, false, m_isSelectNowLayout, GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum);
				uiCenterLayoutSaveLoadPanel.SetScreenVisible(!m_isSelectNowLayout);
				if(m_isSelectNowLayout == true){
					ChangeMode(MODE.WAIT_FADE_OUT_FOR_RESTORE_BASE);
				}else{
					ChangeMode(MODE.RESTORE_WITH_MODE, MODE.EDIT_LAYOUT_BASE);
				}
				break;
			case MODE.EDIT_CHANGE_TO_SAVE:
				// Save-direction counterpart of EDIT_CHANGE_TO_LOAD.
				if(m_isSelectNowLayout == false){
					uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
					m_isFaded = false;
				}
				m_isLayoutSaveMode = true;
				m_iSaveLoadDataSelectNum = 1;
				m_isNotSelectSaveData = false;
				m_isSelectNowLayout = true;
				uiLowerLayoutSaveLoadPanel.SetSaveLoadBtnShow(m_isLayoutSaveMode);
				uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
				uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
				uiCenterLayoutSaveLoadPanel.SetLayoutBtnBase(GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum, GameWork.Instance.m_layoutDataSaveLoad.isLayoutData, GameWork.Instance.m_layoutDataSaveLoad.layoutName, m_isLayoutSaveMode);
				uiCenterLayoutSaveLoadPanel.SetSaveLoadBtnShow(m_isLayoutSaveMode, m_iSaveLoadDataSelectNum, false, m_isSelectNowLayout, GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum);
				uiCenterLayoutSaveLoadPanel.SetScreenVisible(!m_isSelectNowLayout);
				if(m_isSelectNowLayout == true){
					ChangeMode(MODE.WAIT_FADE_OUT_FOR_RESTORE_BASE);
				}else{
					ChangeMode(MODE.RESTORE_WITH_MODE, MODE.EDIT_LAYOUT_BASE);
				}
				break;

			case MODE.EDIT_LOAD_LAYOUT:
				// Asks before loading the chosen slot. A different text is used when the map has
				// discarded food queued.
				dialog.yes = MODE.EDIT_LOAD_LAYOUT2;
				dialog.no = MODE.EDIT_LAYOUT_BASE;
				if(uiCenterLayoutSaveLoadPanel.IsSelectedInitLayoutBtn()){
					m_LayoutName = uiCenterLayoutSaveLoadPanel.GetInitLayoutNameBtn();
				}else{
					m_LayoutName = uiCenterLayoutSaveLoadPanel.GetLayoutNameBtn(m_iSaveLoadDataSelectNum, m_isLayoutSaveMode);
				}
				if(m_map.DiscardedFoodsCount > 0){
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, string.Format(TextResource.GetText(2097266), m_LayoutName), DialogHandler, dialog);
				}else{
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, string.Format(TextResource.GetText(2097265), m_LayoutName), DialogHandler, dialog);
				}
				break;
			case MODE.EDIT_LOAD_LAYOUT2:
				// Confirmed load. The chain DISCARDFOODS_WITH_MODE → SAVE_WITH_MODE →
				// SAVE_WAIT_WITH_MODE → EDIT_LOAD_LAYOUT_CONFIRM saves the previewed layout with
				// the access indicator shown.
				Controller.ShowAccess(true);
				uiCenterLayoutSaveLoadPanel.DisableInput();
				uiCenterLayoutSaveLoadPanel.FadeOut(0.0f);
				m_isFaded = false;
				ChangeMode(MODE.DISCARDFOODS_WITH_MODE, MODE.EDIT_LOAD_LAYOUT_CONFIRM);
				break;
			case MODE.EDIT_SAVE_LAYOUT:
				// Opens the name editor; EditorListener decides the next mode.
				ShowEditor (MODE.EDIT_SAVE_LAYOUT);
				break;
			case MODE.EDIT_LOAD_LAYOUT_CONFIRM:
				// Both confirmations end through EXIT_DECIDE_SAVE_LOAD, which leaves the slot
				// screen.
				dialog.yes = MODE.EXIT_DECIDE_SAVE_LOAD;
				uiController.ShowDialogOK(Dialog.TYPE.NORMAL, string.Format(TextResource.GetText(2097272), m_LayoutName), DialogHandler, dialog);
				break;
			case MODE.EDIT_SAVE_LAYOUT_CONFIRM:
				dialog.yes = MODE.EXIT_DECIDE_SAVE_LOAD;
				uiController.ShowDialogOK(Dialog.TYPE.NORMAL, string.Format(TextResource.GetText(2097271), m_LayoutName), DialogHandler, dialog);
				break;

			case MODE.EDIT_LAYOUT_BASE:
				// Idle state of the slot screen. Once the restaurant has finished loading the
				// displayed layout, the panel is faded in once and input is re-enabled.
				if(m_Restaurant.IsFinishedLayoutLoad() == true) {
					uiUpperPanel.StopUpdateIdolSupportPoint(false);
					if(m_isFaded == false){
						uiCenterLayoutSaveLoadPanel.FadeIn();
						m_isFaded = true;
						Controller.ShowAccess(false);
						uiCenterLayoutSaveLoadPanel.EnableInput();
					}
					m_disableInput = false;
				}
				break;

			// レイアウトスロット解放処理スタート
			case MODE.START_RESERVE_UNLOCK_LAYOUT_SAVE_SLOT:
				// Starts the slot unlock by asking the server whether a slot can be unlocked. The
				// WAIT state below does nothing; ReserveUnlockLayoutSaveSlotCbFunc moves on from
				// there.
				if (HttpRequestManager.IsBusy()) {
					return;
				}
				ReserveUnlockLayoutSaveSlot();
				ChangeMode(MODE.WAIT_RESERVE_UNLOCK_LAYOUT_SAVE_SLOT);
				break;

			// レイアウトスロット解放処理完了待ち
			case MODE.WAIT_RESERVE_UNLOCK_LAYOUT_SAVE_SLOT:
				break;

			// レイアウトスロット解放処理スタート
			case MODE.START_CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT:
				// Sends the actual unlock after the user agreed. ConfirmUnlockLayoutSaveSlotCbFunc
				// moves on from the WAIT state.
				if (HttpRequestManager.IsBusy()) {
					return;
				}
				ConfirmUnlockLayoutSaveSlot();
				ChangeMode(MODE.WAIT_CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT);
				break;

			case MODE.WAIT_CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT:
				break;

			case MODE.RETURN_TO_SAVE_MODE:
				// Redraws the slot buttons with the slot count raised by the unlock callback. The
				// save button is shown only when a saved slot is selected.
				uiCenterLayoutSaveLoadPanel.SetLayoutBtnBase(GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum, GameWork.Instance.m_layoutDataSaveLoad.isLayoutData, GameWork.Instance.m_layoutDataSaveLoad.layoutName, m_isLayoutSaveMode);
				uiCenterLayoutSaveLoadPanel.SetSaveLoadBtnShow(m_isLayoutSaveMode, m_iSaveLoadDataSelectNum, m_isNotSelectSaveData, m_isSelectNowLayout, GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum);
				if(m_isSelectNowLayout == true){
					uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
				}else{
					uiLowerLayoutSaveLoadPanel.ShowLayoutSaveButton();
				}
				uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
				ChangeMode(MODE.EDIT_LAYOUT_BASE);
				break;

			case MODE.CANCEL_LAYOUT_SAVE_TO:
				// Backs out of a slot preview to the live layout. It does the same as
				// EDIT_NOW_LAYOUT_SAVE's fade-out path, without blocking input or showing the
				// access indicator.
				uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
				m_isFaded = false;
				m_isNotSelectSaveData = false;
				m_isSelectNowLayout = true;
				uiCenterLayoutSaveLoadPanel.SetSelectLayoutBtnShow(0, m_isLayoutSaveMode, m_isNotSelectSaveData, m_isSelectNowLayout);
				uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
				uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
				ChangeMode (MODE.WAIT_FADE_OUT_FOR_RESTORE_BASE);
				break;

			case MODE.CANCEL_LAYOUT_LOAD_FROM:
				// Load-direction counterpart of CANCEL_LAYOUT_SAVE_TO.
				uiCenterLayoutSaveLoadPanel.FadeOut (0.0f);
				m_isFaded = false;
				m_isNotSelectSaveData = false;
				m_isSelectNowLayout = true;
				uiCenterLayoutSaveLoadPanel.SetSelectLayoutBtnShow(0, m_isLayoutSaveMode, m_isNotSelectSaveData, m_isSelectNowLayout);
				uiLowerLayoutSaveLoadPanel.HideLayoutSaveButton();
				uiLowerLayoutSaveLoadPanel.HideLayoutLoadButton();
				ChangeMode (MODE.WAIT_FADE_OUT_FOR_RESTORE_BASE);
				break;

			case MODE.SHOW_DIALOG_CHANGE_TO_SAGE:
				// With the live layout selected, only an OK notice is shown before switching. With
				// a slot previewed, the user may decline and stay on the slot screen.
				if(m_isSelectNowLayout == true){
					dialog.yes = MODE.EDIT_CHANGE_TO_SAVE;
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(0x00070112), DialogHandler, dialog);
				}else{
					dialog.yes = MODE.EDIT_CHANGE_TO_SAVE;
					dialog.no = MODE.EDIT_LAYOUT_BASE;
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(0x00070113),DialogHandler, dialog);
				}
				break;
			case MODE.SHOW_DIALOG_CHANGE_TO_LOAD:
				if(m_isSelectNowLayout == true){
					dialog.yes = MODE.EDIT_CHANGE_TO_LOAD;
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(0x00070114), DialogHandler, dialog);
				}else{
					dialog.yes = MODE.EDIT_CHANGE_TO_LOAD;
					dialog.no = MODE.EDIT_LAYOUT_BASE;
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, TextResource.GetText(0x00070115), DialogHandler, dialog);
				}
				break;
			
			case MODE.RESTORE:
				// Discards the trash food gathered this session and starts loading the resources
				// the snapshot needs. RESTORE2 deserializes the snapshot once they are ready.
				m_disableInput = true;
				m_SaveLoad.ClearTrashFood();
				m_LoadResult = m_map.LoadResources(m_SaveLoad.RestoreBinaryData(m_RestoreData));
				ChangeMode(MODE.RESTORE2);
				break;
			case MODE.RESTORE2:
				if (m_LoadResult.IsCompleted) {
					m_map.Deserialize(m_SaveLoad.RestoreBinaryData(m_RestoreData), true);
					ChangeMode(MODE.RETURN);
				}
				break;

			case MODE.RESTORE_WITH_MODE:
				// Same restore, but the mode to enter afterwards is carried in m_arg and passed on
				// to RESTORE2_WITH_MODE.
				m_disableInput = true;
				m_SaveLoad.ClearTrashFood();
				m_LoadResult = m_map.LoadResources(m_SaveLoad.RestoreBinaryData(m_RestoreData));
				ChangeMode(MODE.RESTORE2_WITH_MODE, (MODE)(int)m_arg);
				break;
			case MODE.RESTORE2_WITH_MODE:
				if (m_LoadResult.IsCompleted) {
					m_map.Deserialize(m_SaveLoad.RestoreBinaryData(m_RestoreData), true);
					uiUpperPanel.StopUpdateIdolSupportPoint(false);
					ChangeMode((MODE)(int)m_arg);
				}
				break;

			case MODE.RETURN:
				// Commits the catalog selection and hides all editing UI.
				if (m_LastSelectedFurnitureID != 0) {
					m_map.FinalizeFurniturePlacement();
					m_LastSelectedFurnitureID = 0;
				}
				uiUpperPanel.HideBillPanel();
				uiUpperPanel.ShowIdolSupportPointPanel();
				uiLowerPanel.HideCurrentPanel();
				if(UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid == true){
					uiLowerLayoutSaveLoadPanel.HideCurrentPanel();
					uiCenterLayoutSaveLoadPanel.HideCurrentPanel();
					uiLowerLayoutBasePanel.HideCurrentPanel();
					uiCenterLayoutSaveLoadPanel.HideScreen();
					uiUpperPanel.HideLayoutSaveLoadGuidPanel();
				}
				uiLowerPanel.HideLayoutPutFurniturePanel();

				// If a menu is open it is only hidden here. Otherwise the layout edit panel is
				// shown and START takes a fresh snapshot, the same steps the menu's CLOSE event
				// performs.
				if (RestaurantManager.Instance.Menus.IsRunning) {
					RestaurantManager.Instance.Menus.HideCurrentMenu();
				} else {
					if(UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid == true){
						uiLowerLayoutBasePanel.ShowLayoutEditPanel();
					}else{
						uiLowerPanel.ShowLayoutEditPanel();
					}
					ChangeMode(MODE.START);
				}

				m_disableInput = false;
				break;

			case MODE.REBOOT:
				// Hands control to RestaurantManager.Reboot and idles.
				RestaurantManager.Instance.Reboot();
				ChangeMode(MODE.NONE);
				break;

			case MODE.END:
				// Exit: fades to black over 0.3 s, and END2 returns to the player's shop and game
				// state once the fade is done.
				Fade.FadeOut(Color.black, 0.3f);
				ChangeMode(MODE.END2);
				break;
			case MODE.END2:
				if (!Fade.IsFading()) {
					m_Restaurant.ReturnMyShop();
					uiLowerPanel.ShowMainButtonPanel();
					m_map.MapState = IsometricMap.State.Game;
					ChangeMode(MODE.NONE);
				}
				break;

			case MODE.ERROR:
				// m_arg must be the DialogChangeMode given with ERROR. Shop money, rich and jewel
				// errors show a warning whose buttons follow that pair. Error code 1 goes straight
				// to no without a dialog. Any other code shows the error dialog, whose fatal flag
				// lets ErrorDialogHandler reboot, and switches to yes at once. The error is
				// cleared last so IsError no longer reports it.
				if (HttpRequestManager.IsBusy()) {
					return;
				}

				switch ((NetCore.HTTP_ERROR)HttpRequestManager.GetErrorCode()) {
				case NetCore.HTTP_ERROR.ERROR_SHOP_NOT_ENOUGH_MONEY:
					uiController.ShowDialogOK(Dialog.TYPE.BUTLER_WARN, TextResource.GetText(2162703), DialogHandler, (DialogChangeMode)m_arg);
					break;
				case NetCore.HTTP_ERROR.ERROR_SHOP_NOT_ENOUGH_RICH:
					uiController.ShowDialogOK(Dialog.TYPE.BUTLER_WARN, TextResource.GetText(2162690), DialogHandler, (DialogChangeMode)m_arg);
					break;
				case NetCore.HTTP_ERROR.ERROR_SHOP_NOT_ENOUGH_JEWEL:
					uiController.ShowDialogOK(Dialog.TYPE.BUTLER_WARN, TextResource.GetText(2162691), DialogHandler, (DialogChangeMode)m_arg);
					break;
				default:
					uint err_code = HttpRequestManager.GetErrorCode();
					bool bFatalError = NetworkManager.IsFatalError(err_code);
					if (err_code == 1) {
						ChangeMode(((DialogChangeMode)m_arg).no);
					}else {
						uiController.ShowErrorDialog((NetCore.HTTP_ERROR)err_code, bFatalError, ErrorDialogHandler, bFatalError);
						ChangeMode(((DialogChangeMode)m_arg).yes);
					}
					break;
				}
				HttpRequestManager.ClearError();
				break;
			}
		}

		/// <summary>
		/// Opens the name editor for saving into the selected slot. The title and message depend on
		/// whether that slot already holds data. Input is limited to 16 characters and pre-filled
		/// with the slot button's current name. edit_type is passed through to EditorListener as
		/// its argument.
		/// </summary>
		private void ShowEditor(LayoutEdit.MODE edit_type)
		{
			EditorParam param = new EditorParam();
			string title = null;
			string message = null;
			switch (edit_type){
			case MODE.EDIT_SAVE_LAYOUT:
				if(GameWork.Instance.m_layoutDataSaveLoad.isLayoutData[m_iSaveLoadDataSelectNum - 1] == true){
					title = TextResource.GetText(458777);
					message = TextResource.GetText(458778);
				}else{
					title = TextResource.GetText(458775);
					message = TextResource.GetText(458776);
				}
				param.max_length = 16;
				param.keyboard_type = Dialog.KEYBOARD_TYPE.DEFAULT;
				param.default_text = uiCenterLayoutSaveLoadPanel.GetLayoutNameBtn(m_iSaveLoadDataSelectNum, m_isLayoutSaveMode);
				break;
			}
			Controller.ShowDialogEditor(title, message, param, EditorListener, edit_type);
		}

		/// <summary>
		/// Loads either the initial layout or the selected slot into m_SaveLoad and passes its
		/// binary data to the restaurant to display. EDIT_LAYOUT_BASE then waits for
		/// IsFinishedLayoutLoad.
		/// </summary>
		private void SetShopLayoutSaveLoad()
		{
			m_Restaurant.m_isClearDiscardedFoods = false;
			if(uiCenterLayoutSaveLoadPanel.IsSelectedInitLayoutBtn()){
				m_SaveLoad.SetLayoutDataToInitLayout();
			}else{
				m_SaveLoad.SetLayoutDataToNowLayout(m_iSaveLoadDataSelectNum);
			}
			m_Restaurant.SetShopLayoutSaveLoad(m_SaveLoad.RestoreBinaryData());
		}

		/// <summary>
		/// Handles the name editor. On Yes the text is cleaned with StringUtil.ToValidString; an
		/// empty result shows a message and leaves the mode unchanged. A non-empty name is written
		/// to the slot button and m_LayoutName before the save chain starts. No returns to the slot
		/// screen; closing does nothing.
		/// </summary>
		private void EditorListener(System.Object sender, UI_EVENT ui_event, System.Object arg)
		{
			DialogView dialog = sender as DialogView;
			MODE edit_type = (MODE)(int)arg;
			string text;
			uint msgId;
			switch (ui_event) {
			case UI_EVENT.TAP_YES:
				text = StringUtil.ToValidString(dialog.Content);
				msgId = 2228249;
				if (string.IsNullOrEmpty(text)) {
					Controller.ShowDialogOK(Dialog.TYPE.NORMAL, TextResource.GetText(msgId));
				} else {
					uiCenterLayoutSaveLoadPanel.SetLayoutNameBtn(m_iSaveLoadDataSelectNum, text, m_isLayoutSaveMode);
					m_LayoutName = text;
					ChangeMode(MODE.SAVE_CHECK_LAYOUT_SAVE_LOAD);
				}
				break;
			case UI_EVENT.TAP_NO:
				ChangeMode(MODE.EDIT_LAYOUT_BASE);
				break;
			case UI_EVENT.CLOSE:
				break;
			}
		}

#region レイアウトスロット解放処理

		/**
		 * レイアウトスロット解放予約
		 */
		private void ReserveUnlockLayoutSaveSlot() {

			// Called from START_RESERVE_UNLOCK_LAYOUT_SAVE_SLOT once no request is in flight.
			int request_index = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.RESERVE_UNLOCK_LAYOUT_SAVE_SLOT);
			CommunicateManager.SetCallback(request_index, ReserveUnlockLayoutSaveSlotCbFunc);
			RequestData request = CommunicateManager.FinishCreateRequest(request_index, true);
			HttpRequestManager.ClearError();
			HttpRequestManager.AddRequest(request);
		}

		/**
		 * レイアウトスロット解放予約コールバック関数
		 */
		private void ReserveUnlockLayoutSaveSlotCbFunc(uint error, ReserveUnlockLayoutSaveSlotResult result) {
			// Success is judged by HttpRequestManager.IsError rather than the error argument. With
			// ENABLE, a Yes/No dialog carries the server text and Yes sends the confirm.
			// ITEM_SHORTAGE, ALL_UNLOCKED or any other status shows OK and returns to the slot
			// screen. A failure goes to ERROR with RETURN or reboot.
			if(HttpRequestManager.IsError() == false) {

				// 解放可能。
				if (result.m_eStats == UnlockLayoutSaveSlotStatus.ENABLE) {
					DialogChangeMode dcm;
					dcm.yes = MODE.START_CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT;
					dcm.no = MODE.EDIT_LAYOUT_BASE;
					uiController.ShowDialogYesNo(Dialog.TYPE.NORMAL, result.m_article, DialogHandler, dcm, Dialog.ALIGN.LEFT);
				}else {	// 解放不可ならOKダイアログ
					DialogChangeMode dcm;
					dcm.yes = MODE.EDIT_LAYOUT_BASE;
					dcm.no = MODE.EDIT_LAYOUT_BASE;
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, result.m_article, DialogHandler, dcm, Dialog.ALIGN.LEFT);
				}
			} else {
				DialogChangeMode dcm;
				dcm.yes = MODE.RETURN;
				dcm.no = MODE.REBOOT;
				ChangeMode(MODE.ERROR, dcm);
			}
		}

		/**
		 * レイアウトスロット解放
		 */
		private void ConfirmUnlockLayoutSaveSlot() {

			// The unlock and a user-data fetch travel in one request, so the cached user data is
			// refreshed along with the unlock.
			int request_index = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.CONFIRM_UNLOCK_LAYOUT_SAVE_SLOT);
			CommunicateManager.SetCallback(request_index, ConfirmUnlockLayoutSaveSlotCbFunc);

			// ユーザ情報取得
			CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.GET_SIMPLE_USER_DATA);
			CommunicateManager.SetCallback(request_index, (uint error, IxtaVel.SimpleUserData res) => {
				if (res != null) {
					UserData.SetSimpleUserData(res);
				}
			});

			RequestData request = CommunicateManager.FinishCreateRequest(request_index, true);
			HttpRequestManager.ClearError();
			HttpRequestManager.AddRequest(request);
		}

		/**
		 * レイアウトスロット解放コールバック関数
		 */
		private void ConfirmUnlockLayoutSaveSlotCbFunc(uint error, ConfirmUnlockLayoutSaveSlotResult result) {
			// On ENABLE, the local slot count is raised before the dialog, so RETURN_TO_SAVE_MODE
			// draws the new slot. Any other status shows the server text and returns to the slot
			// screen.
			if(HttpRequestManager.IsError() == false) {

				// 解放成功なら保存モードにもどる
				if (result.m_eStats == UnlockLayoutSaveSlotStatus.ENABLE) {
					DialogChangeMode dcm;
					dcm.yes = MODE.RETURN_TO_SAVE_MODE;
					dcm.no = MODE.RETURN_TO_SAVE_MODE;
					GameWork.Instance.m_layoutDataSaveLoad.iLayoutUserUseNum++;
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, result.m_article, DialogHandler, dcm, Dialog.ALIGN.LEFT);
				}else {	// 解放不可なら正常処理できたことになるが元のスロットに帰るOKダイアログ
					DialogChangeMode dcm;
					dcm.yes = MODE.EDIT_LAYOUT_BASE;
					dcm.no = MODE.EDIT_LAYOUT_BASE;
					uiController.ShowDialogOK(Dialog.TYPE.NORMAL, result.m_article, DialogHandler, dcm, Dialog.ALIGN.LEFT);
				}
			} else {
				DialogChangeMode dcm;
				dcm.yes = MODE.RETURN;
				dcm.no = MODE.REBOOT;
				ChangeMode(MODE.ERROR, dcm);
			}
		}
#endregion

		private void ExchangeFurnitureReserveCbFunc(uint error, IxtaVel.ExchangeFurnitureReserve res)
		{
			// Stores the priced shortfall list for LAYOUT_PURCHASE. On failure, ERROR's Yes
			// returns to LAYOUT.
			if(HttpRequestManager.IsError() == false) {
				m_efr = res;
				ChangeMode(MODE.LAYOUT_PURCHASE);
			}else{

				DialogChangeMode dcm;
				dcm.yes = MODE.LAYOUT;
				dcm.no = MODE.REBOOT;
				ChangeMode(MODE.ERROR, dcm);
			}
		}
		private void ExchangeFurnitureConfirmCbFunc(uint error, IxtaVel.ExchangeFurnitureConfirm res)
		{
			// Keeps the result text for RESULT2, then refreshes user data before saving.
			if(HttpRequestManager.IsError() == false) {
				m_ResultArticle = res.result_article;
				ChangeMode(MODE.RESULT_USERDATA);
			}else{
				DialogChangeMode dcm;
				dcm.yes = MODE.LAYOUT;
				dcm.no = MODE.REBOOT;
				ChangeMode(MODE.ERROR, dcm);
			}
		}

		private void CheckSpecifiedExpansionLevelCbFunc(uint error, IxtaVel.CheckSpecifiedExpansionLevel res)
		{
			// Shows the server's expansion price. Yes buys it and No returns to floor editing.
			if(HttpRequestManager.IsError() == false) {
				DialogChangeMode dcm;
				dcm.yes = MODE.EDIT_FLOOR_PURCHASE;
				dcm.no = MODE.EDIT_FLOOR;
				uiController.ShowConfirmPurchaseDialog(Dialog.TYPE.NORMAL, res.result_article, DialogHandler, dcm);
			}else{
				DialogChangeMode dcm;
				dcm.yes = MODE.EDIT_FLOOR;
				dcm.no = MODE.REBOOT;
				ChangeMode(MODE.ERROR, dcm);
			}
		}
		private void PurchaseSpecifiedExpansionLevelCbFunc(uint error, IxtaVel.PurchaseSpecifiedExpansionLevel res)
		{
			// Same flow as the furniture purchase: result text kept, then RESULT_USERDATA.
			if(HttpRequestManager.IsError() == false) {
				m_ResultArticle = res.result_article;
				ChangeMode(MODE.RESULT_USERDATA);
			}else{
				DialogChangeMode dcm;
				dcm.yes = MODE.EDIT_FLOOR;
				dcm.no = MODE.REBOOT;
				ChangeMode(MODE.ERROR, dcm);
			}
		}
		private void GetUserDataCbFunc2(uint error, IxtaVel.SimpleUserData res)
		{
			// Stores the refreshed user data when present, then saves. On failure, ERROR's Yes
			// retries the fetch.
			if(HttpRequestManager.IsError() == false) {
				if(res != null)
				{
					UserData.SetSimpleUserData (res);
				}
				ChangeMode(MODE.RESULT_SAVE);
			}else{
				DialogChangeMode dcm;
				dcm.yes = MODE.RESULT_USERDATA;
				dcm.no = MODE.REBOOT;
				ChangeMode(MODE.ERROR, dcm);
			}
		}

		private void DialogHandler(System.Object sender, UI_EVENT ui_event, System.Object arg)
		{
			// Dialogs shown without a DialogChangeMode argument are ignored. The current m_arg is
			// passed on, so values set before the dialog, such as OVERALL's 0 or 1, reach the next
			// mode. CLOSE and other events change nothing.
			if (arg == null) {
				return;
			}
			DialogChangeMode dialog = (DialogChangeMode)arg;
			switch (ui_event) {
			case UI_EVENT.TAP_OK:
			case UI_EVENT.TAP_YES:
				ChangeMode(dialog.yes, m_arg);
				break;
			case UI_EVENT.TAP_NO:
				ChangeMode(dialog.no, m_arg);
				break;
			}
		}

		private void MenuEventHandler(System.Object sender, Menu.EVENT menu_event, System.Object arg)
		{
			// ユーザ操作無効時は後続の処理を行わない
			if (m_disableInput == true) {
				return;
			}

			switch (menu_event)
			{
			case Menu.EVENT.CLOSE:
				if(UserData.GetSystemValidFlags().m_isLayoutSaveLoadFlagValid == true){
					uiLowerLayoutBasePanel.ShowLayoutEditPanel();
				}else{
					uiLowerPanel.ShowLayoutEditPanel();
				}
				ChangeMode(MODE.START);
				break;
			case Menu.EVENT.LAYOUT_TAP_TAB:
				// Opening a category tab commits anything in hand and the current catalog
				// selection, then shows the whole-screen menu.
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drop();
					}
					m_map.EndFurniturePlacement(movingFurniture);
					movingFurniture = null;
				}
				if (m_LastSelectedFurnitureID != 0) {
					m_map.FinalizeFurniturePlacement();
					m_LastSelectedFurnitureID = 0;
				}
				DeleteMultiOperationFurnitures();
				RestaurantManager.Instance.Menus.ShowLayoutMenu(MenuLayout.TYPE.WHOLE, MenuEventHandler);
				uiUpperPanel.HideJewelPanel();
				uiLowerPanel.HideLayoutPutFurniturePanel();
				uiLowerPanel.LytPutHideAllButton();
				uiLowerPanel.HideCurrentPanel();
				m_LastSelectedFurnitureID = 0;
				break;
			case Menu.EVENT.LAYOUT_SELECTED:
				{
					// A catalog item was chosen. Its resources start loading here and
					// FURNITURE_LOAD waits for them.
					MenuLayout sndr = sender as MenuLayout;

					m_LastSelectedFurnitureID = sndr.LastSelectedFurnitureID;
					RestaurantManager.Instance.Menus.ShowLayoutMenu(MenuLayout.TYPE.TABS, MenuEventHandler);

					m_LoadResult = m_map.InitializeFurniturePlacement(sndr.LastSelectedFurnitureID);
					ChangeMode(MODE.FURNITURE_LOAD);
				}
				break;
			case Menu.EVENT.LAYOUT_CLOSE:
				RestaurantManager.Instance.Menus.ShowLayoutMenu(MenuLayout.TYPE.TABS, MenuEventHandler);
				uiUpperPanel.ShowJewelPanel(null, true);
				uiLowerPanel.ShowLayoutEditFurniturePanel();
				uiLowerPanel.LytPutHideAllButton();
				break;
			case Menu.EVENT.LAYOUT_ERROR_CLOSE:
				ChangeMode(MODE.RETURN);
				break;
			case Menu.EVENT.LAYOUT_READY:
				// The menu being ready starts editing only from NONE, so it does not interrupt a
				// mode already running.
				if (Mode == MODE.NONE) {
					uiLowerPanel.ShowLayoutEditFurniturePanel();
					uiLowerPanel.LytPutHideAllButton();
					ChangeMode(MODE.LAYOUT);
				}
				break;
			}
		}

		private void ErrorDialogHandler(System.Object sender, UI_EVENT ui_event, System.Object arg)
		{
			// arg is the fatal flag that ERROR passed with the error dialog. OK on a fatal error
			// reboots.
			bool fatal = (bool)arg;

			switch (ui_event) {
			case UI_EVENT.TAP_OK:
				if (fatal) {
					RestaurantManager.Instance.Reboot();
				}
				break;
			}
		}

		/// <summary>
		/// Re-queries the map each time it is enumerated, so it always reflects the current doors.
		/// </summary>
		IEnumerable<Furniture> Doors { get { return m_map.Furnitures.Where(furniture => furniture.Data.Type == FurnitureType.Door); } }

		/// <summary>
		/// Ends a drag. It is called on touch release or tap, from LAYOUT when no pointer is down,
		/// and when a long press finds the piece still dragging. If Drop leaves the piece Finished
		/// its placement ends. Otherwise it stays selected and the store/rotate buttons match its
		/// kind.
		/// </summary>
		private void ReleaseFurniture() {
			if (m_hold) {
				m_hold = false;
			}
			if (movingFurniture != null) {
				if (movingFurniture.State == ItemToPlaceState.Dragging) {
					movingFurniture.Drop();
					if (movingFurniture.State == ItemToPlaceState.Finished) {
						m_map.EndFurniturePlacement(movingFurniture);
						movingFurniture = null;
						ShowOverAllButton(movingFurnitureID);
					} else {
						FurnitureInfo furniture = RestaurantWork.Instance.GetFurnitureInfo(movingFurnitureID);
						// Doors get store only, and then only when multiple doors are enabled or a
						// door already exists. Tapestries get store only, and every other item
						// gets store and rotate.
						if (furniture.category == FURNITURE_CATEGORY.CATEGORY_DOOR) {
							if (IsometricMap.MultipleDoorsEnabled) {
								uiLowerPanel.LytPutShowButtonStoreOnly();
							} else if (Doors.Any()) {
								uiLowerPanel.LytPutShowButtonStoreOnly();
							}
						} else if (furniture.category == FURNITURE_CATEGORY.CATEGORY_TAPESTRY) {
							uiLowerPanel.LytPutShowButtonStoreOnly();
						} else {
							uiLowerPanel.LytPutShowButtonsStoreRot();
						}
					}
					// Camera panning, paused while dragging, resumes. The put panel is reshown
					// when the piece came from the catalog.
					m_tp.Pause(false);
					Sound.PlaySe("SE_KAGU_OKU", 0.0f);
					ShowFurnitureBill();
					if (m_holdPop) {
						uiLowerPanel.SetVisibleLayoutPutFurniturePanel(true);
					}
				}
			}
			// Undo/redo buttons are refreshed even when nothing was held.
			UpdateUndoRedoBtnStatus();
		}

		private void OnTouched(POINTER_INFO ptr)
		{
			// The position is recorded before the input gate, so POP and placement use the latest
			// touch point even if this event is otherwise ignored.
			screen_pos = new Vector2(ptr.devicePos.x, ptr.devicePos.y);

			// ユーザ操作無効時は後続の処理を行わない
			if (m_disableInput == true) {
				return;
			}

			if (Mode != MODE.LAYOUT) {
				return;
			}
			switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.DRAG:
				if (m_hold) {
					// A press that moves more than 10 units from where it started is no longer a
					// long press.
					if (Vector2.Distance(m_holdStartPos, screen_pos) > 10f) {
						m_hold = false;
					}
				}
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						movingFurniture.Drag(screen_pos);
						// The held piece follows the finger, and the camera is paused so the drag
						// does not also pan the view.
						m_tp.Pause(true);
					}
				}
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:	// fall through
			case POINTER_INFO.INPUT_EVENT.TAP:
				ReleaseFurniture();
				break;
			case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
				// A stationary press drives the long-press logic. If the held piece is still
				// dragging it is force-released first. A press that grabs the held piece starts
				// dragging it again.
				if (m_hold == false) {
					break;
				}
				if (movingFurniture != null) {
					if (movingFurniture.State == ItemToPlaceState.Dragging) {
						DebugUtil.LogWarning("State == Dragging. force ReleaseFurniture.");
						ReleaseFurniture();
					}
					if (movingFurniture != null && movingFurniture.Grab(screen_pos)) {
						m_hold = false;
						Sound.PlaySe("SE_KAGU_MOTU", 0.0f);
						uiLowerPanel.LytPutHideAllButton();
						break;
					}
				}

				// After 0.03 s of holding still, the press picks. Example: a press at t = 1.00 is
				// ignored at 1.02 and acts at 1.04.
				if (Time.time - m_holdStartTime >= 0.03f) {
					m_hold = false;
					if (!m_holdPop) {
						if (movingFurniture != null) {
							if (movingFurniture.State == ItemToPlaceState.Dragging) {
								movingFurniture.Drop();
								UpdateUndoRedoBtnStatus();
							}
							m_map.EndFurniturePlacement(movingFurniture);
							movingFurniture = null;
							ShowFurnitureBill();
						}

						// In multi-select during pop state, the press first tries to place another
						// catalog copy.
						if(m_multiOperation) {
							FurnitureCell furniture_cell = m_map.PickFurniture(screen_pos, IsometricMap.MovableFurnitureType);
							// 配置外で長押ししても何もしない
							if (IsPopState() && m_LastSelectedFurnitureID != 0) {
								if (PlaceMultiFurniture(screen_pos, m_LastSelectedFurnitureID)) {
									break;
								}
							}

							 // 新規に手に取る
							if(IsEnableMultiSelect()) {
								if (furniture_cell != null && furniture_cell.Food == null) {
									m_map.MapState = IsometricMap.State.MovingFurnitures;
									IItemToPlace new_furniture = m_map.CreateSelectedFurniture(furniture_cell.Parent, screen_pos);
									m_MultiOperationFurnitures.Add(new_furniture);
									uiLowerPanel.LytPutShowButtonsStoreRot();
									break;
								} 

								// 配置済の家具を手に取る
								for(int i=m_MultiOperationFurnitures.Count - 1; i>=0; i--) {
									if(m_MultiOperationFurnitures[i] != null && m_MultiOperationFurnitures[i].Touched(screen_pos)) {
										m_map.EndFurniturePlacement(m_MultiOperationFurnitures[i]);
										m_MultiOperationFurnitures.Remove(m_MultiOperationFurnitures[i]);
										if(0 >= m_MultiOperationFurnitures.Count) {
											uiLowerPanel.SetVisibleButtonsRotStore(false);
										}
										break;
									}
								} // for
							} // if(IsEnableMultiSelect())
						} else {
							// In single mode the picked piece starts moving. movingFurnitureFood
							// records whether it carries food, which STORE checks.
							FurnitureCell furniture_cell = m_map.PickFurniture(screen_pos, IsometricMap.MovableFurnitureType);
							if (furniture_cell != null) {
								movingFurnitureFood = furniture_cell.Food != null;
								m_map.MapState = IsometricMap.State.MovingFurnitures;
								movingFurniture = m_map.BeginMovingFurniture(furniture_cell.Parent, screen_pos);
								movingFurnitureID = furniture_cell.Parent.Data.FurnitureID;
								uiLowerPanel.ShowLayoutEditFurniturePanel();
								Sound.PlaySe("SE_KAGU_MOTU", 0.0f);
								uiLowerPanel.SetVisibleButtonOverAll(false);
							}
							uiLowerPanel.SetVisibleButtonsRotStore(false);
						}
					}
				}
				break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
			{
					// Presses that land on UI are not treated as map presses. The hold timer and
					// start point are set once per press, and m_holdPop is cleared.
					if (inputManager.DidAnyPointerHitUI())
					{
						break;
					}
				if (m_hold == false) {
					m_hold = true;
					m_holdPop = false;
					m_holdStartTime = Time.time;
					m_holdStartPos = screen_pos;
				}
			}
			break;
			}
		}

#region HELPERS

		/// <summary>
		/// Compares element by element. SequenceEqual throws if either array is null, so START must
		/// have taken the snapshot first.
		/// </summary>
		private bool ArrayCompare(byte[] a1, byte[] a2)
		{
			return a1.SequenceEqual(a2);
		}

		/// <summary>
		/// Sends one reserve request listing each short furniture ID with its missing count.
		/// Returning true means ExchangeFurnitureReserveCbFunc will continue the flow.
		/// </summary>
		private bool CheckPurchaseLayout()
		{
			bool issue = false;
			PurchaseInfo[] info = GetPurchaseFurnitures();
			if (0 < info.Length) {
				Dictionary<string, int>[] data = new Dictionary<string, int>[info.Length];
				for (int i = 0; i < info.Length; i++) {
					data[i] = new Dictionary<string, int>();
					data[i].Add("id", info[i].id);
					data[i].Add("num", info[i].num);
				}
				int request_index = CommunicateManager.StartCreateRequest();
				var send_data = new Dictionary<string, object>();
				send_data.Add("ex_data", data);
				CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.EXCHANGE_FURNITURE_RESERVE, send_data);
				CommunicateManager.SetCallback(request_index, ExchangeFurnitureReserveCbFunc);
				RequestData request = CommunicateManager.FinishCreateRequest(request_index, true);
				HttpRequestManager.ClearError();
				HttpRequestManager.AddRequest(request);
				issue = true;
			}
			return issue;
		}

		/// <summary>
		/// Sends a price check only when the room needs a higher level than the one owned. That
		/// level is kept in m_expansionLevel for EDIT_FLOOR_PURCHASE.
		/// </summary>
		private bool CheckPurchaseFloor()
		{
			bool issue = false;

			int rich;
			uint new_level;
			uint now_level;
			GetPurchaseFloor(out now_level, out new_level, out rich);

			if (new_level > now_level) {
				int request_index = CommunicateManager.StartCreateRequest();
				var send_data = new Dictionary<string, object>();
				send_data.Add("ex_level",new_level);
				CommunicateManager.AddRequest(request_index, IxtaVel.Communicate.CHECK_SPECIFIED_EXPANSION_LEVEL, send_data);
				CommunicateManager.SetCallback(request_index, CheckSpecifiedExpansionLevelCbFunc);
				RequestData request = CommunicateManager.FinishCreateRequest(request_index, true);
				HttpRequestManager.ClearError();
				HttpRequestManager.AddRequest(request);
				
				issue = true;
				m_expansionLevel = new_level;
			}

			return issue;
		}

		/// <summary>
		/// Counts placed pieces per ID, excluding doors. Wall and floor IDs are then overwritten
		/// with the map's own count, or with 1 for infinity items so only one unit is bought, and
		/// the held piece is added. Any ID used more than owned becomes a PurchaseInfo. Example:
		/// owning 2 chairs and placing 5 gives num = 2 - 5 = -3, so 3 are bought at the chair's
		/// unit price.
		/// </summary>
		private PurchaseInfo[] GetPurchaseFurnitures()
		{
			Dictionary<int, int> furnitures = new Dictionary<int, int>();
			List<PurchaseInfo> info = new List<PurchaseInfo>();
			int id;

			foreach(Furniture f in m_map.Furnitures) {
				if (f.Data.Type == FurnitureType.Door) {
					continue;
				}
				id = f.Data.FurnitureID;
				if (!furnitures.ContainsKey(id)) {
					furnitures[id] = 0;
				}
				furnitures[id]++;
			}

			int[] ids = m_map.GetFurnitureIDs(FurnitureType.Wall | FurnitureType.Floor);
			foreach(int id2 in ids) {
				if(RestaurantWork.Instance.GetFurnitureInfo(id2).infinity == true){
					furnitures[id2] = 1;
				}else{
					furnitures[id2] = m_map.GetNumFurnitures(id2);
				}
			}

			if (movingFurniture != null) {
				if (!furnitures.ContainsKey(movingFurnitureID)) {
					furnitures[movingFurnitureID] = 0;
				}
				furnitures[movingFurnitureID]++;
			}

			foreach (KeyValuePair<int, int> furniture in furnitures) {
				int num = (int)RestaurantWork.Instance.GetFurnitureData(furniture.Key).num - furniture.Value;
				if (num < 0) {
					PurchaseInfo pi;
					pi.id = furniture.Key;
					pi.num = -num;
					pi.rich = 0;
					pi.jewel = 0;

					FurnitureInfo finfo = RestaurantWork.Instance.GetFurnitureInfo(pi.id);
					switch (finfo.business) {
					case FURNITURE_BUSINESS_TYPE.BUSINESS_RICH:
						pi.rich = finfo.rich;
						break;
					case FURNITURE_BUSINESS_TYPE.BUSINESS_POINT:
						pi.jewel = finfo.m_point;
						break;
					case FURNITURE_BUSINESS_TYPE.BUSINESS_BOTH:
						pi.rich = finfo.rich;
						pi.jewel = finfo.m_point;
						break;
					}
					info.Add(pi);
				}
			}

			// Side effect: refreshes the stock count for the catalog selection and marks it
			// unavailable when it is not on sale and exactly none remain. POP refuses while it is
			// marked unavailable.
			if (m_LastSelectedFurnitureID != 0) {
				int stock = (int)RestaurantWork.Instance.GetFurnitureData(m_LastSelectedFurnitureID).num;
				if (furnitures.ContainsKey(m_LastSelectedFurnitureID)) {
					stock -= furnitures[m_LastSelectedFurnitureID];
				}
				uiLowerPanel.SetFurnitureStockNum(stock);
				if (!RestaurantWork.Instance.GetFurnitureData(m_LastSelectedFurnitureID).available && stock == 0) {
					m_LastSelectedFurnitureAvailable = false;
				} else {
					m_LastSelectedFurnitureAvailable = true;
				}
			}
			return info.ToArray();
		}

		// 現在の拡張段階、拡張後段階、拡張後段階のため料金を計算する
		private void GetPurchaseFloor(out uint level_now, out uint level, out int rich)
		{
			// The new level is the first key, in the order the constructor filled them, whose size
			// covers the larger grid axis; it stays 0 when the room is larger than every size. The
			// price adds each level after the owned one up to the new one. Example: sizes 8, 10,
			// 12 with prices 0, 500, 800, owned level 1 and an 11×9 room give level 3 and rich 500
			// + 800 = 1300.
			rich = 0;
			level_now = UserData.GetExpansionLevel();
			level = 0;
			foreach (var pair in floorLevelInfo) {
				if (Mathf.Max(m_map.NumGridsX, m_map.NumGridsY) <= pair.Value.size) {
					level = pair.Key;
					break;
				}
			}
			if (level > level_now) {
				for (uint l = level_now + 1; l <= level; l++) {
					rich += floorLevelInfo[l].rich;
				}
			}
		}

		/// <summary>
		/// True while the map is placing copies taken from the catalog, the state POP enters.
		/// </summary>
		private bool IsPopState()
		{
			if (m_map.MapState == IsometricMap.State.RecoveringStoredFurnitures) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Outside pop state picking is always allowed. In pop state it is blocked only when the
		/// catalog item is a wall or floor, since those fill cells rather than forming pieces.
		/// </summary>
		private bool IsEnableMultiSelect()
		{
			if(IsPopState() == false) {
				return true;
			}

			if(m_LastSelectedFurnitureID == 0){
				return true;
			}
			MapSystem.FurnitureData data = m_map.GetFurnitureData(m_LastSelectedFurnitureID);
			if(data != null) {
				if(data.Type == FurnitureType.Wall || data.Type == FurnitureType.Floor) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Places another copy of the catalog item at the touch point during multi-select; it
		/// returns true when placement began. Items that are not infinity and are either not on
		/// sale or have no business type are refused once the map already holds as many as are
		/// owned.
		/// </summary>
		private bool PlaceMultiFurniture(Vector2 screen_pos, int furnitureId)
		{
			bool bHit = false;	// ヒットしてたかどうか
			
			MapSystem.FurnitureData base_furniture_data = m_map.GetFurnitureData(furnitureId);
			FurnitureInfo base_info = RestaurantWork.Instance.GetFurnitureInfo(furnitureId);
			FurnitureData d = RestaurantWork.Instance.GetFurnitureData(furnitureId);
			if(base_info.infinity == false){
				if(d.available == false || base_info.business == FURNITURE_BUSINESS_TYPE.BUSINESS_NONE){
					if(d.num <= m_map.GetNumFurnitures(furnitureId)){
						return false;
					}
				}
			}
			IntVector2 map_pos = Map.ScreenPointToMap(screen_pos); 	// screen_posのmap座標
			// Walls and wall decorations only hit in the band of map positions just outside the
			// grid that the condition describes. A decoration needs a free spot, and a wall needs
			// a spot holding a different wall.
			if(base_furniture_data.Type == FurnitureType.Wall
			   || base_furniture_data.Type == FurnitureType.WallDecoration) {
				if( -3 <= map_pos.x && map_pos.x < 0 && -3 <= map_pos.y
				   || -3 <= map_pos.y && map_pos.y < 0 && -2 <= map_pos.x) {
					if(base_furniture_data.Type == FurnitureType.WallDecoration) {
						MapSystem.FurnitureData data = m_map.GetWallDecorationFromScreen(screen_pos);
						if (data == null) {
					 	    bHit = true;
						}												
					} else {
						MapSystem.FurnitureData data = m_map.GetWallFromScreen(screen_pos);
						if (data != null && data.FurnitureID != furnitureId) {
							bHit = true;
						}
					}
				}
			} else {
				// A wall or floor hits where the cell holds a different wall or floor; an empty
				// cell counts only for walls. Other items need a cell with no furniture.
				MapCell mapCell = m_map.GetMapCell(map_pos.x, map_pos.y);
				if(mapCell == null) {
					return false;
				}
				FurnitureCell furnitureCell = mapCell.FurnitureCell;
				MapSystem.FurnitureData wallOrFloorData = mapCell.FloorWallData;

				if(base_furniture_data.Type == FurnitureType.Wall
				   || base_furniture_data.Type == FurnitureType.Floor) {	// 壁床は上書き配置可能
					if(wallOrFloorData != null) {
						int wallOrFloorId = wallOrFloorData.FurnitureID;
						if(wallOrFloorId != furnitureId) {
							bHit = true;
						}
					} else {
						if(base_furniture_data.Type != FurnitureType.Floor) {
							bHit = true;
						}
					}
				} else {												// それ以外は同一IDがあれば配置
					if(furnitureCell == null) {
						bHit = true;
					}
				}
			}
			 
			// On a hit, placement starts and the copy is dragged to the point straight away.
			if(bHit) {
				m_hold = false;
				m_holdPop = true;

				movingFurniture = m_map.BeginFurniturePlacement(screen_pos);
				if (movingFurniture != null) {
					movingFurniture.Drag(screen_pos);

					movingFurnitureID = m_LastSelectedFurnitureID;
					movingFurnitureFood = false;
					Sound.PlaySe("SE_KAGU_MOTU", 0.0f);

					return true;
				}
			}

			return false;
		}

		private void ChangeMultiOperation(bool on)
		{
			// Keeps the flag and the lower panel's button set in step.
			m_multiOperation = on;
			uiLowerPanel.ChangeButtonsMultiOperation(on);
		}

		private void ShowFurnitureBill()
		{
			// Totals the bill from GetPurchaseFurnitures. Example: 3 missing chairs at 100 rich
			// each show 300 rich. It also runs that method's stock side effects, so the stock
			// display follows every change.
			int rich = 0;
			int jewel = 0;
			PurchaseInfo[] info = GetPurchaseFurnitures();
			if (0 < info.Length) {
				foreach (PurchaseInfo pi in info) {
					rich += pi.rich * pi.num;
					jewel += pi.jewel * pi.num;
				}
				uiUpperPanel.ShowFurnitureBillPanel();
				uiUpperPanel.SetRichInFurnitureBill(rich);
				uiUpperPanel.SetJewelInFurnitureBill(jewel);
				uiUpperPanel.CloseIdolSupportPointPanel();
			} else {
				uiUpperPanel.HideBillPanel();
			}
		}

		private void ShowFloorBill(int dir)
		{
			int rich;
			uint level_now;
			uint level;
			// s is the grid count of the axis not being changed (Y when dir is 0). The sizes of
			// the owned and new levels are passed along with it.
			int s = (dir == 0) ? (m_map.NumGridsY) : (m_map.NumGridsX);
			GetPurchaseFloor(out level_now, out level, out rich);
			if (level > level_now) {
				uiUpperPanel.ShowFloorBillPanel();
				uiUpperPanel.SetLevelInFloorBill((int)level_now, floorLevelInfo[level_now].size, (int)level, floorLevelInfo[level].size, dir, s);
				uiUpperPanel.SetRichInFloorBill(rich);
				uiUpperPanel.CloseIdolSupportPointPanel();
			} else {
				uiUpperPanel.HideBillPanel();
			}
		}

		private bool CheckMapGridMax(int arg)
		{
			// True when the axis about to grow is already at least the size of the highest allowed
			// level. Example: with that size 12 and 12 cells on X, EXTEND does nothing.
			int gridNum = (arg == 0) ? (m_map.NumGridsX) : (m_map.NumGridsY);		// 拡張予定の1次方向のマス数
			if (gridNum < floorLevelInfo[(uint)GameWork.SystemData.ex_level_limit].size) {
				return false;
			}
			return true;
		}

		private bool CheckMapGridMin(int arg)
		{
			// True only when the axis equals the level-1 size exactly, which SHRINK treats as the
			// minimum.
			int gridNum = (arg == 0) ? (m_map.NumGridsX) : (m_map.NumGridsY);		// 拡張予定の1次方向のマス数
			if (gridNum != floorLevelInfo[(uint)1].size) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Collects the furniture cells on the edge that a shrink would remove: the last column for
		/// arg 0, otherwise the last row, starting from index -1. Empty positions are dropped. A
		/// multi-cell piece can appear several times.
		/// </summary>
		private IEnumerable<FurnitureCell> GetFurnitureCellsOnOutermost(int arg)
		{
			var result = new List<FurnitureCell>();
			if (arg == 0) { // right wall
				for (int y = -1; y < m_map.NumGridsY; y++) {
					result.Add(m_map.GetFurnitureCell(m_map.NumGridsX - 1, y));
				}
			} else {        // left wall
				for (int x = -1; x < m_map.NumGridsX; x++) {
					result.Add(m_map.GetFurnitureCell(x, m_map.NumGridsY - 1));
				}
			}
			return result.Where(cell => cell != null);
		}

		private bool CheckMapGridFurniture(int arg)
		{
			// True when any furniture would be cut off by shrinking in this direction.
			return GetFurnitureCellsOnOutermost(arg).Any();
		}

		private bool IsAllLostByShrinking(int arg, FurnitureType type)
		{
			// True only when at least one piece of the type lies on the removed edge and every
			// piece of that type on the map is among them. Example: with two doors and only one on
			// the edge, the result is false.
			var lost_cells = GetFurnitureCellsOnOutermost(arg).Where(cell => cell.Parent.Data.Type == type);
			if (!lost_cells.Any()) {
				return false;
			}
			var furnitures = m_map.Furnitures.Where(furniture => furniture.Data.Type == type);
			if (!furnitures.Any()) {
				return false;
			}
			var lost = new HashSet<Furniture>(lost_cells.Select(cell => cell.Parent));
			return !furnitures.Except(lost).Any();
		}

		private bool CheckRestaurantWarning(MODE Mode)
		{
			// Rebuilds the warning queue from scratch on each save. A layout without doors gets a
			// single error and stops there. Otherwise seat, serving-table and cooker checks each
			// add at most one warning; the "no cooker" text depends on which save mode asked. The
			// Mode parameter hides the field of the same name.
			m_RestaurantWarning = new List<RestaurantWarning>();

			if (!RestaurantManager.Instance.FloorLayout.Doors.Any()) {
				string text = TextResource.GetText(2228293);
				m_RestaurantWarning.Add(new RestaurantWarning(text, true));
				return true;
			}

			RestaurantAvailableInfo info = RestaurantManager.Instance.GetRestaurantAvailableInfo();
			switch (info.customer_seat_status) {
			case RestaurantAvailableInfo.CustomerSeatStatus.Nothing:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097214)));// お客様が注文できる場所がありません。
				break;
			case RestaurantAvailableInfo.CustomerSeatStatus.CannotUseAll:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097215)));// お客様の座席は、すべて使用できません。
				break;
			case RestaurantAvailableInfo.CustomerSeatStatus.CannotUseAllPair:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097216)));// 2名様用の座席が使用できません
				break;
			case RestaurantAvailableInfo.CustomerSeatStatus.CannotUseSomething:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097217)));// 座席の1部が使用できません。
				break;
			case RestaurantAvailableInfo.CustomerSeatStatus.CannotUsePair:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097218)));// 2名様用の座席が使用できません。
				break;
			}
			switch (info.serving_table_status) {
			case RestaurantAvailableInfo.ServingTableStatus.Nothing:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2228258), true));// お客様が配膳を受け取る場所どうこう
				break;
			}
			switch (info.cooker_status) {
			case RestaurantAvailableInfo.CookerStatus.Nothing:
				switch (Mode) {
				case MODE.LAYOUT_SAVE:
					m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2228259), true));// 調理・配膳できる場所がありません。
					break;
				case MODE.EDIT_FLOOR_SAVE:
					m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2228288), true));// 調理・配膳できる場所がありません。
					break;
				default:
					DebugUtil.LogError("shouldn't be here.");
					break;
				}
				break;
			case RestaurantAvailableInfo.CookerStatus.CannotUseAll:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2228260), true));// 調理・配膳できる場所がありません。
				break;
			case RestaurantAvailableInfo.CookerStatus.NotSetCookingStove:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097219)));// 調理台が設置されていません。
				break;
			case RestaurantAvailableInfo.CookerStatus.NotSetCounter:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097220)));// キッチンカウンターが設置されていません。
				break;
			case RestaurantAvailableInfo.CookerStatus.CannotUseSomething:
				m_RestaurantWarning.Add(new RestaurantWarning(TextResource.GetText(2097221)));// 調理・配膳できない場所があります。
				break;
			}
			return m_RestaurantWarning.Count > 0;
		}

		/// <summary>
		/// Ends placement and destroys the placement object of every selected piece, then empties
		/// the selection.
		/// </summary>
		public void DeleteMultiOperationFurnitures()
		{
		   foreach(IItemToPlace furniture in m_MultiOperationFurnitures) {
				if(furniture != null) {
					IItemToPlaceInternal inFurniture = furniture as IItemToPlaceInternal;
					m_map.EndFurniturePlacement(furniture);
					inFurniture.Destroy();
				}
		   }
		   m_MultiOperationFurnitures.Clear();
		}
		
		/// <summary>
		/// Enables the undo and redo buttons from the map's current history.
		/// </summary>
		public void UpdateUndoRedoBtnStatus() {
			uiLowerPanel.SetEnabledUndoButton(m_map.Undoable);
			uiLowerPanel.SetEnabledRedoButton(m_map.Redoable);
		}

		/// <summary>
		/// Only walls and floors get the fill-all button. It is shown when the item is infinity,
		/// when the owned count covers every cell (walls X + Y, floors X × Y; an 8 × 10 floor needs
		/// 80), or when more can be bought. Other item types leave the buttons as they are.
		/// </summary>
		private void ShowOverAllButton(int furnitureId) {
			MapSystem.FurnitureData furniture = m_map.GetFurnitureData(furnitureId);
			if (furniture.Type == FurnitureType.Wall || furniture.Type == FurnitureType.Floor) {
				FurnitureInfo info = RestaurantWork.Instance.GetFurnitureInfo(furnitureId);
				FurnitureData data = RestaurantWork.Instance.GetFurnitureData(furnitureId);
				int gridNum = (furniture.Type == FurnitureType.Wall)
					? (m_map.NumGridsX + m_map.NumGridsY)
					: (m_map.NumGridsX * m_map.NumGridsY);
				if (info.infinity || data.num >= gridNum) {
					uiLowerPanel.LytPutShowButtonOverAll();
				} else if (data.available == true && info.business != FURNITURE_BUSINESS_TYPE.BUSINESS_NONE) {
					uiLowerPanel.LytPutShowButtonOverAll();
				} else {
					uiLowerPanel.LytPutHideAllButton();
				}
			}
		}
#endregion

	/// <summary>
	/// Last pointer position from OnTouched, used as the start point for new or picked pieces.
	/// </summary>
	private Vector2 screen_pos;

		/// <summary>
		/// Catalog item chosen in the menu, 0 when none. RETURN and opening a tab clear it after
		/// committing its placement.
		/// </summary>
		private int m_LastSelectedFurnitureID = 0;
		/// <summary>
		/// Whether another copy of the catalog item may be taken; GetPurchaseFurnitures refreshes
		/// it.
		/// </summary>
		private bool m_LastSelectedFurnitureAvailable = false;
		/// <summary>
		/// Touch panel paused during drags so the camera does not move.
		/// </summary>
		private RestaurantTouchPanel m_tp;
		private RestaurantLayoutSaveLoad m_SaveLoad;
		/// <summary>
		/// Handle for an asynchronous resource load, polled by FURNITURE_LOAD, RESTORE2 and
		/// RESTORE2_WITH_MODE.
		/// </summary>
		private ILoadResult m_LoadResult;
		/// <summary>
		/// Serialized map taken at START, used for change detection and restore.
		/// </summary>
		private byte[] m_RestoreData;
		/// <summary>
		/// Level that CheckPurchaseFloor priced and EDIT_FLOOR_PURCHASE buys.
		/// </summary>
		private uint m_expansionLevel;
		/// <summary>
		/// Priced shortfall list stored by ExchangeFurnitureReserveCbFunc for LAYOUT_PURCHASE.
		/// </summary>
		IxtaVel.ExchangeFurnitureReserve m_efr;
		/// <summary>
		/// Server result text shown by RESULT2; when null an empty message is shown.
		/// </summary>
		string m_ResultArticle = null;
		/// <summary>
		/// True from a press until it moves too far, is released or becomes a long press.
		/// </summary>
		bool m_hold = false;	// drag
		/// <summary>
		/// True while the held piece came from the catalog, so the put panel comes back after it is
		/// dropped.
		/// </summary>
		bool m_holdPop = false;
		/// <summary>
		/// Whether multi-select is on; ChangeMultiOperation keeps the lower panel in step.
		/// </summary>
		bool m_multiOperation = false;	// 複数配置モード
		
		/// <summary>
		/// Blocks touch and menu input and the gated ChangeMode requests while a step is
		/// mid-operation.
		/// </summary>
		bool m_disableInput;
		/// <summary>
		/// Current state read by Update. Outside the constructor only ChangeMode writes it.
		/// </summary>
		MODE Mode;

		RestaurantManager m_Restaurant;
		InputManager inputManager;
		UIController uiController;
		IsometricMap m_map = null;	// 家具の配置などを行うクラス
		/// <summary>
		/// The single piece in hand, or null. While multi-select is on, the selection is in
		/// m_MultiOperationFurnitures instead.
		/// </summary>
		IItemToPlace movingFurniture = null;
		/// <summary>
		/// Pieces selected in multi-select. DeleteMultiOperationFurnitures empties it, and STORE2
		/// empties it after storing them.
		/// </summary>
		List<IItemToPlace> m_MultiOperationFurnitures = null;
		/// <summary>
		/// Furniture ID of the piece in hand, used for store buttons, the fill-all button and stock
		/// counting.
		/// </summary>
		int movingFurnitureID;
		/// <summary>
		/// Whether the piece in hand carries food, which STORE checks before storing.
		/// </summary>
		bool movingFurnitureFood;
		float m_holdStartTime;
		Vector2 m_holdStartPos;
		LowerPanel uiLowerPanel;
		LowerLayoutSaveLoadPanel uiLowerLayoutSaveLoadPanel;
		CenterLayoutSaveLoadPanel uiCenterLayoutSaveLoadPanel;
		LowerLayoutBasePanel uiLowerLayoutBasePanel;
		LowerVisitFriendPanel uiLowerVisitFriendPanel;
		UpperPanel uiUpperPanel;

		/// <summary>
		/// Untyped argument of the current mode, set by every ChangeMode. Its type depends on the
		/// mode: an int direction for EXTEND/SHRINK, a slot number for EDIT_LAYOUT, 0 or 1 for
		/// OVERALL2, a MODE for the *_WITH_MODE steps, and a DialogChangeMode for ERROR.
		/// </summary>
		object m_arg;

		/// <summary>
		/// Warning queue filled by CheckRestaurantWarning and consumed one entry at a time by the
		/// warning steps.
		/// </summary>
		private List<RestaurantWarning> m_RestaurantWarning = null;
	}
}
