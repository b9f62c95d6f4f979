/*
 * Eats a dish at another player's shop. It sends an EATFOOD request with the shop owner's ID and
 * the recipe and waits through SeqRequesting. On success it stores the returned action points,
 * marks the meal chosen and puts the dish on the visitor's table.
 */
using IxtaVel;

namespace Restaurant
{
	/// <summary>
	/// 訪問先のお店で料理を食べる: 食事を通知し, 通れば回復後の行動力を預けて料理を席に出す.
	/// </summary>
	public class SeqVisitingEat : Sequence
	{
		private enum STATE
		{
			REQUEST,
			WAIT,
			END,
		}

		private int m_recipe_id;
		private STATE m_state = STATE.REQUEST;
		private Sequence m_sub_seq;
		private ResNotifyEatFood m_response;

		public SeqVisitingEat(int recipe_id)
		{
			m_recipe_id = recipe_id;
		}

		public override bool Update()
		{
			switch (m_state) {
			case STATE.REQUEST:
				Request();
				break;
			case STATE.WAIT:
				if (m_sub_seq.Update()) {
					m_sub_seq = null;
					Eat();
					m_state = STATE.END;
				}
				break;
			}
			return m_state == STATE.END;
		}

		private void Request()
		{
			// Outside a shop visit it logs and ends without a request.
			if (floorMaster == null || RestaurantManager.Instance == null || !RestaurantManager.Instance.IsVisitingShop) {
				DebugUtil.LogError("SeqVisitingEat: not visiting a shop.");
				m_state = STATE.END;
				return;
			}
			RequestData request = new RequestData(RequestData.TYPE.EATFOOD);
			request.SetParam((int)RestaurantManager.Instance.VisitingShopPlayerId, m_recipe_id);
			request.SetCallback(new ReqNotifyEatFood.CompCbFunc(EatFoodCbFunc));
			m_sub_seq = new SeqRequesting(request);
			m_state = STATE.WAIT;
		}

		private void EatFoodCbFunc(uint error, ResNotifyEatFood res)
		{
			// Only a successful reply is kept; Eat does nothing without one, but the sequence
			// still ends.
			m_response = (error == 0) ? res : null;
		}

		private void Eat()
		{
			if (m_response == null) {
				return;
			}
			// 食べ終わった時 (FloorMaster.VisitorRevive) にこの行動力になる
			floorMaster.RevivedPointAtVisitingShop = m_response.revive;
			// Records on RestaurantManager that a dish was chosen on this visit.
			RestaurantManager.Instance.VisitingEatSelected = true;
			floorMaster.PutFoodOnVisitorTable(m_recipe_id);
		}
	}
}
