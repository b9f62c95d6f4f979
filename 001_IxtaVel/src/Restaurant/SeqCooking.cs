/*
 * Runs one cooking order as a state machine that Update drives until it returns true. Start checks
 * for room on the serving counter and for enough action points. It then queues a RESTAURANT_COOK
 * request and, when a heroine and a path exist, sends her to cook. From then on two tracks run
 * side by side: the SeqRequesting sub-sequence and the ChefBehaviour events. The server reply ends
 * the cooking animation and the cooked event serves the food. The order ends once the reply is in
 * and the chef has finished waiting, or at once when there is no chef.
 */
using System;
using UnityEngine;
using IxtaVel;

namespace Restaurant
{
	/// <summary>
	/// ヒロインの調理: 調理台へ走らせて調理を始めると同時に調理を通知し, 応答が来たら調理を終わらせる.
	/// 盛り付けで料理を配膳台に置き (cb_complete), 待機が終わったらランダム移動に戻して終わる.
	/// 通知が通った時点で cb_request を呼ぶ. ヒロインや経路が無ければ通知だけして料理を置く.
	/// 行動力が原価に足りなければ通知せず執事が尋ね (はい: アイテムを使ってから確かめ直す, いいえ: 作らずに終わる).
	/// </summary>
	public class SeqCooking : Sequence
	{
		public class Params
		{
			public int recipe_id;
			public TableInfo cooking_tbl;
			public TableInfo serving_tbl;
			public Action cb_request;
			public Action cb_complete;
		}

		private enum STATE
		{
			START,
			SHORT_OF_ENERGY,
			COOKING,
			WAIT_CHEF,
			END,
		}

		private Params m_params;
		private STATE m_state = STATE.START;
		private Sequence m_sub_seq;
		private ChefBehaviour m_chef;
		private ResNotifyRestaurantEvent m_response;
		private bool m_requested;
		private bool m_served;
		private bool m_chef_done;
		private int m_food_id;
		private int m_nums;

		public SeqCooking(Params param)
		{
			m_params = param;
		}

		public override bool Update()
		{
			switch (m_state) {
			case STATE.START:
				Start();
				break;
			case STATE.SHORT_OF_ENERGY:
				// When the item menu closes, Start runs again from the top, so the points are
				// checked anew and the dialog can reappear.
				if (m_sub_seq != null && m_sub_seq.Update()) {
					m_sub_seq = null;
					Start();
				}
				break;
			case STATE.COOKING:
				if (m_sub_seq != null && m_sub_seq.Update()) {
					m_sub_seq = null;
					OnResponse();
				}
				// Both the reply and the chef's finish are needed; with no chef nothing else
				// serves the food, so Serve runs here before ending.
				if (m_requested && (m_chef == null || m_chef_done)) {
					if (m_chef == null) {
						Serve();
					}
					m_state = STATE.END;
				}
				break;
			}
			return m_state == STATE.END;
		}

		private void Start()
		{
			FloorLayout layout = (RestaurantManager.Instance != null) ? RestaurantManager.Instance.FloorLayout : null;
			if (m_params == null || floorMaster == null || layout == null) {
				Finish();
				return;
			}
			int rest_space, limit;
			m_food_id = layout.GetFoodID(m_params.recipe_id, out rest_space, out limit);
			m_nums = rest_space;
			// A negative food ID or no free space ends the order with both callbacks and no
			// request.
			if (m_food_id < 0 || m_nums <= 0) {
				// 置き場所が無い
				floorMaster.charaManager.PoorFoodStockSpeak();
				Finish();
				return;
			}

			RecipeInfo recipe = RestaurantWork.Instance.GetRecipeInfo(m_params.recipe_id);
			// An unknown recipe costs 0 and later requests one unit.
			int cost = (recipe != null) ? RestaurantWork.Instance.CalcRecipeCost(recipe) : 0;
			if (RestaurantWork.Instance.ActionPoint < cost) {
				// 行動力が足りない (SeqBonus と同じ)
				sound.PlaySe("SE_SYS_NG");
				m_state = STATE.SHORT_OF_ENERGY;
				// YES creates the item menu sequence that the SHORT_OF_ENERGY case drives; NO
				// finishes without cooking.
				uiController.ShowDialogYesNo(Dialog.TYPE.BUTLER_WARN, string.Format(TextResource.GetText(TextRes.TEXT_ID.TXT_ODLG_SHORT_OF_ENERGY), cost), (s, e, a) => {
					if (e == UI_EVENT.TAP_YES) {
						m_sub_seq = new SeqUsingItem(true);
					} else if (e == UI_EVENT.TAP_NO) {
						Finish();
					}
				});
				return;
			}
			RequestData request = new RequestData(RequestData.TYPE.RESTAURANT_COOK);
			request.SetParam(m_params.recipe_id, recipe != null ? recipe.unit : 1, m_nums, m_food_id, 0);
			request.SetCallback(new ReqNotifyRestaurantEvent.CompCbFunc(CookCbFunc));
			floorMaster.AddStoredRequest(request);
			m_sub_seq = new SeqRequesting(request);

			// The chef starts in the same frame the request is queued, so she animates while the
			// request is in flight.
			StartChef(layout);
			m_state = STATE.COOKING;
		}

		private void StartChef(FloorLayout layout)
		{
			GameObject heroine = floorMaster.HeroineGO;
			if (heroine == null || m_params.cooking_tbl == null) {
				return;
			}
			Quaternion rot;
			Vector3[] path = floorMaster.charaManager.GetChefCookingPath(out rot, m_params.cooking_tbl);
			if (path == null) {
				return;
			}
			ChefRandomWalkBehaviour walker = heroine.GetComponent<ChefRandomWalkBehaviour>();
			if (walker != null) {
				// Destroy waits for the frame's end: disabled, it cannot play Stay over Run this frame.
				walker.enabled = false;
				UnityEngine.Object.Destroy(walker);
			}
			m_chef = heroine.GetComponent<ChefBehaviour>();
			if (m_chef == null) {
				m_chef = heroine.AddComponent<ChefBehaviour>();
			}
			// Each handler unsubscribes itself on its first call, so each fires at most once for
			// this order.
			m_chef.OnHavingCooked += OnHavingCooked;
			m_chef.OnWaitingEnd += OnWaitingEnd;
			m_chef.Cook(m_params.recipe_id, path, rot);
			layout.ShowSmoke(m_params.cooking_tbl);
		}

		private void CookCbFunc(uint error, ResNotifyRestaurantEvent res)
		{
			// On error the reply is dropped, so OnResponse applies nothing and Serve places no
			// food, though the cooking still finishes.
			m_response = (error == 0) ? res : null;
			if (error != 0) {
				floorMaster.ClearStoredRequesetParam();
			}
		}

		private void OnResponse()
		{
			// Set even after an error so Update can end the order.
			m_requested = true;
			if (m_response != null) {
				floorMaster.UpdateWorkFromRes(m_response, false, null);
			}
			if (m_params.cb_request != null) {
				m_params.cb_request();
			}
			if (m_chef != null) {
				m_chef.EndCooking();
			}
		}

		private void OnHavingCooked(ChefBehaviour chef)
		{
			chef.OnHavingCooked -= OnHavingCooked;
			if (m_params.cooking_tbl != null && RestaurantManager.Instance != null) {
				RestaurantManager.Instance.FloorLayout.EraseSmoke(m_params.cooking_tbl);
			}
			Serve();
		}

		private void OnWaitingEnd(ChefBehaviour chef)
		{
			chef.OnWaitingEnd -= OnWaitingEnd;
			floorMaster.charaManager.ToRandomWalk();
			m_chef_done = true;
		}

		/// <summary>
		/// 通知が通っていれば料理を配膳台に置く. どちらでも cb_complete は 1 回呼ぶ
		/// </summary>
		private void Serve()
		{
			// m_served limits the food placement and cb_complete to one call however Serve is
			// reached.
			if (m_served) {
				return;
			}
			m_served = true;
			if (m_response != null) {
				floorMaster.PutFoodOnTheCounter(m_params.recipe_id, m_nums, m_food_id);
			}
			if (m_params.cb_complete != null) {
				m_params.cb_complete();
			}
		}

		/// <summary>
		/// Used for every early exit; both callbacks still fire so the caller hears of the order
		/// either way, and the sequence ends.
		/// </summary>
		private void Finish()
		{
			if (m_params != null) {
				if (m_params.cb_request != null) {
					m_params.cb_request();
				}
				if (m_params.cb_complete != null) {
					m_params.cb_complete();
				}
			}
			m_state = STATE.END;
		}
	}
}
