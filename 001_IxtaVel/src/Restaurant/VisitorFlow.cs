/*
 * Drives a visit to another shop as a state machine. Start resets it, and Exec must then be polled
 * to request the layout and, once loading has finished, place the owner chef. Enter, Eat and Leave
 * are player actions that each act only in their own states. Every exit goes through LEAVING to
 * ReturnMyShop.
 */
namespace Restaurant
{
	/// <summary>
	/// よそのお店の訪問: そのお店のレイアウトを読んで置き終えたらお店の主 (シェフ) を置き, Enter でプレイヤーが入店, Eat で配膳台の料理を
	/// 1 つ選んで食べ, Leave で (店内にいれば退店を待って) 自分のお店に戻る.
	/// </summary>
	public class VisitorFlow
	{
		private enum STATE
		{
			START,
			LOADING,
			LOADED,
			OUTSIDE,
			INSIDE,
			LEAVING,
			END,
		}

		private FloorMaster m_master;
		/// <summary>
		/// Starts at END so Exec does nothing before Start.
		/// </summary>
		private STATE m_state = STATE.END;

		public VisitorFlow(FloorMaster master)
		{
			m_master = master;
		}

		/// <summary>
		/// 1 回だけ食べられる. 選んだら true
		/// </summary>
		public bool EatSelected { get; set; }

		/// <summary>
		/// お店の主を置き終えたか
		/// </summary>
		public bool IsReadyForAllCustomers { get; private set; }

		public void Start()
		{
			EatSelected = false;
			IsReadyForAllCustomers = false;
			m_state = STATE.START;
		}

		public void Exec()
		{
			if (m_state == STATE.START) {
				m_state = STATE.LOADING;
				RestaurantManager.Instance.LoadVisitedShop(OnLoadVisitedShop);
			} else if (m_state == STATE.LOADED && RestaurantManager.Instance.IsFinishedLayoutLoad()) {
				m_master.PutFriendChef();
				IsReadyForAllCustomers = true;
				m_state = STATE.OUTSIDE;
			}
		}

		/// <summary>
		/// よそのお店のレイアウトを読み終えた. 読めなければ自分のお店に戻る
		/// </summary>
		private void OnLoadVisitedShop()
		{
			// A load finishing after OnDestroy set END is ignored.
			if (m_state != STATE.LOADING) {
				return;
			}
			if (RestaurantManager.Instance.IsSucceedLoadVisitedShop()) {
				m_state = STATE.LOADED;
			} else {
				m_state = STATE.LEAVING;
				ReturnMyShop();
			}
		}

		public void Enter()
		{
			if (m_state != STATE.OUTSIDE) {
				return;
			}
			m_master.PutVisitor();
			m_state = STATE.INSIDE;
		}

		public void Eat()
		{
			if (m_state != STATE.INSIDE || EatSelected || RestaurantManager.Instance == null) {
				return;
			}
			// A recipe ID of 0 or less means no dish is on the counters; the flag stays unset.
			int recipe_id = RestaurantManager.Instance.FloorLayout.RandomServingFoodID();
			if (recipe_id <= 0) {
				DebugUtil.Log("VisitorFlow.Eat: no food served.");
				return;
			}
			// Set before VisitorEat so repeated calls cannot pick a second dish.
			EatSelected = true;
			m_master.VisitorEat(recipe_id);
		}

		public void Leave()
		{
			// 着いて (お店を読み終えて) からでないと帰れない
			if (m_state == STATE.LEAVING || m_state == STATE.END || m_state == STATE.LOADING || m_state == STATE.LOADED) {
				return;
			}
			// Only a visitor still staying inside is walked out first; ReturnMyShop then runs from
			// VisitorLeave's callback.
			bool inside = (m_state == STATE.INSIDE && m_master.IsStayingVisitor);
			m_state = STATE.LEAVING;
			if (inside) {
				m_master.VisitorLeave(scareclow => ReturnMyShop());
			} else {
				ReturnMyShop();
			}
		}

		public void OnDestroy()
		{
			m_state = STATE.END;
			IsReadyForAllCustomers = false;
		}

		private void ReturnMyShop()
		{
			if (m_state != STATE.LEAVING || RestaurantManager.Instance == null) {
				return;
			}
			// END is set before reloading so a second call, such as a late callback, does nothing.
			m_state = STATE.END;
			RestaurantManager.Instance.ReturnAndReloadMyShop();
		}
	}
}
