/*
 * Decides, one call at a time, what kind of customer appears next in the restaurant: a
 * theme-cooking boss, a challenge boss, an idol, a player, or a general customer with an optional
 * bonus. Next() counts down several counters kept in RestaurantWork's local save data and checks
 * them in a fixed priority order, resetting each counter from NPC interval parameters when it
 * fires. GetNextComingIdol reads the same counters to pick and record the idol shown on the notice
 * board. The idol it reserves in the regular, favorite or quest slot is the one a later Next()
 * tries to spawn. Idol ids are 1-based: bit id-1 of StayingIdolBit and entry id-1 of
 * m_idolLeaveTime describe that idol.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ThemeCooking;
using UnityEngine;

namespace Restaurant
{
	/// <summary>
	/// スポーン制御
	/// 次にお客さんが現れるまでの時間とアイドルが順番に登場する制御をやります
	/// If this class take too long, it may be better to call Next() multiple times to calculate next few customer at once
	/// </summary>
	public class CustomerQueue
	{
	    /// <summary>
	    /// Size of each batch of player turns built by GetComingPlayer; unfilled slots are padded
	    /// with 0, which yields no player.
	    /// </summary>
	    private const int PLAYER_QUEUE_MAX = 100;
	    /// <summary>
	    /// Compared with TimeUtil.GetNowTime values, so it is in the same units; an idol whose
	    /// leave time falls within this window is neither noticed nor spawned.
	    /// </summary>
	    private const int SAME_IDOL_WAIT_TIME = 60; // アイドルが退店後すぐに再来店しないようにするための待ち時間

		/// <summary>
		/// Player queue step for pop up idol will next come to resturant at next step
		/// </summary>
		private const int NOTICE_IDOL_COMING_COUNT = 3;

	    private RestaurantWork m_work;
		/// <summary>
		/// Save data shared with RestaurantWork; the counters, the idol order table and index,
		/// leave times and the saved favorite reservation are read and written here directly.
		/// </summary>
		private RestaurantLocalSaveData m_data;
		/// <summary>
		/// Shuffled batch of player ids, consumed one per player turn and refilled by
		/// GetComingPlayer when empty.
		/// </summary>
		private Queue<uint> comingPlayerList;
		/// <summary>
		/// Nonzero while an idol's visit is deferred by DeferIdolComing; it blocks both the notice
		/// and idol spawns until setIdolLeaveTime is called for that idol.
		/// </summary>
		private int m_waitIdol;
		private int m_regularTurnIdol;  // 通常時の次スポーンアイドルの予約 ただし無効 < 0 
		/// <summary>
		/// -1 means not yet chosen; NextFavoriteTurnIdol fills it and mirrors it into
		/// m_data.m_favoriteComingIdol.
		/// </summary>
		private int m_favoriteTurnIdol; // アイドルプッシュ時の次スポーンアイドルの予約
		/// <summary>
		/// Set only from m_data.m_eventComingIdol by GetNextComingIdol, and reset to -1 once that
		/// idol spawns.
		/// </summary>
		private int m_questTurnIdol;    // アイドルイベント時の次スポーンアイドルの予約
		/// <summary>
		/// Kind of the last notice; IsServingFavoriteFood and IsCrowded return true early on a
		/// matching kind.
		/// </summary>
		private NoticeIdolType m_noticeIdolType;

		private enum NoticeIdolType
		{
			NOTICE_IDOL_TYPE_NONE = 0,
			NOTICE_IDOL_TYPE_EVENT,
			NOTICE_IDOL_TYPE_NORMAL,
			NOTICE_IDOL_TYPE_FAVORITE,
			NOTICE_IDOL_TYPE_CROWDED,
		};

		// MARK: Public methods

		public CustomerQueue()
		{
            // Binds to the RestaurantWork singleton at construction, so that instance and its
            // LocalSaveData must already exist.
            init();
		}

		/// <summary>
		/// お客さんの発生制御(通常はこっち)
		/// 次回のスポーン時間を決めてアイドル or プレイヤー情報として払い出す
		/// </summary>
		/// <returns>The next.</returns>
		public CustomerInfo Next() {
			return NextCustomer ();
		}

		/// <summary>
		/// Idol to pop up in notice board?
		/// </summary>
		public int GetNextComingIdol()
		{
			// While an idol is deferred or a shop assistant is present, nothing is noticed and the
			// saved notice entry is left unchanged.
			if (m_waitIdol > 0 || m_work.IdolShopAssistant > 0) {
				return 0;
			}
			if (m_questTurnIdol > 0) {
				// イベント来店アイドルは件数を考慮しない（アイドル側で制御してある）
				return m_questTurnIdol;
			}
			// The regular idol is noticed when its countdown is below 3 and ahead of the favorite
			// countdown; GetNextIdolOrder reserves it, so the next forced spawn uses the same
			// idol.
			if (m_data.m_idolCounter < NOTICE_IDOL_COMING_COUNT &&
				m_data.m_idolCounter < m_data.m_idolCounterFavorite) {
				return NoticeIdolComing (GetNextIdolOrder (), NoticeIdolType.NOTICE_IDOL_TYPE_NORMAL);
			}
			if (m_data.m_idolCounterFavorite < NOTICE_IDOL_COMING_COUNT) {
				int idol_id = NextFavoriteTurnIdol ();
				// Ids outside 1..6, such as 0 or -1 when no favorite could be drawn, skip the
				// favorite notice.
				if (idol_id >= 1 && idol_id <= 6) {
					if (CanComeToRestaurant (idol_id)) {
						return NoticeIdolComing (idol_id, NoticeIdolType.NOTICE_IDOL_TYPE_FAVORITE);
					}
					// 来店できないアイドルはスキップして再設定する
					ClearFavoriteTurnIdol ();
					// After clearing, a fresh draw replaces the blocked idol and the favorite
					// countdown restarts from the extra interval multiplied by that idol's boost
					// rate; the call then falls through to the event check.
					idol_id = NextFavoriteTurnIdol();
					m_data.m_idolCounterFavorite = (int)(NextIdolCounterExtra() * IdolWork.GetIdolComingBoostRateBySupportPoint(idol_id));
					SpaceOutCounter();
				}
			}
			// ここに来たらイベントアイドル優先以外はすべて非表示
			if (m_data.m_eventComingIdol > 0 && CanComeToRestaurant(m_data.m_eventComingIdol)) {
				// Reserving here is what makes NextCustomer spawn the event idol and then clear
				// m_eventComingIdol.
				m_questTurnIdol = m_data.m_eventComingIdol;
				return NoticeIdolComing (m_data.m_eventComingIdol, NoticeIdolType.NOTICE_IDOL_TYPE_EVENT);
			}
			// Records that nothing is noticed, which also sets the saved notice time to 0.
			return NoticeIdolComing (0, NoticeIdolType.NOTICE_IDOL_TYPE_NONE);
		}

		// お店に既にいるかどうか、退店直後かどうかをチェックする
		private bool CanComeToRestaurant(int idol_id)
		{
			if (idol_id < 0 || idol_id > 6) {
				return false;
			}
			uint stayingIdols = RestaurantWork.Instance.StayingIdolBit;
			uint now = TimeUtil.GetNowTime ();
			if ((stayingIdols & (1 << (idol_id - 1))) != 0)
			{
				// 来店中.
				return false;
			}
			// Leave time plus the wait reaching now means the idol left too recently: leave time
			// 1000 is still blocked at now 1060 and passes at 1061.
			if (m_data.m_idolLeaveTime[idol_id - 1] + SAME_IDOL_WAIT_TIME >= now)
			{
				// 退店して間もないなら来店しないように.
				return false;
			}

			return true;
		}
	    
		private int NoticeIdolComing(int idol_id, NoticeIdolType type)
		{
			// Notice state is kept in save data; a notice time of 0 marks no notice.
			m_data.m_noticeIdol = idol_id;
			m_data.m_noticeIdolTime = idol_id <= 0 ? 0 : TimeUtil.GetNowTime();
			m_noticeIdolType = type;
			return idol_id;
		}

		/// <summary>
		/// Idol queue to come next, Delay next idol
		/// </summary>
		/// <param name="idol_id">Idol identifier.</param>
		public void DeferIdolComing(int idol_id) {
            // Only one idol can be deferred at a time; a second call replaces the first.
            m_waitIdol = idol_id;
        }

		/// <summary>
		/// Sets the leave time.
		/// </summary>
		/// <param name="idol_id">Idol identifier.</param>
		/// <param name="time">Time.</param>
		public void setIdolLeaveTime(int idol_id, uint time) {
			m_data.m_idolLeaveTime [idol_id - 1] = time;
            // Lifts the deferral once the deferred idol has left.
            if (idol_id == m_waitIdol) m_waitIdol = 0;
        }

		/// <summary>
		/// Sets the friend leave time.
		/// </summary>
		/// <param name="player_id">Player identifier.</param>
		/// <param name="time">Time.</param>
		public void setFriendLeaveTime(uint player_id, uint time) {
            
		}

		// MARK: -
		// MARK: Private methods

        // 内部work変数再設定
        private void init()
        {
			m_work = RestaurantWork.Instance;
			m_data = m_work.LocalSaveData;
			comingPlayerList = new Queue<uint> ();
            m_waitIdol = 0;
            m_noticeIdolType = NoticeIdolType.NOTICE_IDOL_TYPE_NONE;
            // -1 marks each reservation slot as empty; 0 in the regular slot instead means a
            // search found nobody.
            m_regularTurnIdol = -1;
            m_favoriteTurnIdol = -1;
            m_questTurnIdol = -1;
        }

		private void RefreshIdolTable() {
			// Random idol list to modulus order
			m_data.m_idolOrder = RandomUtil.GetShuffled(m_work.IdolIDs).ToArray();
			m_data.m_idolOrderIndex = 0;
		}

		private int GetNextIdolOrder() {
			// A reservation, including 0 for none found, is returned unchanged until
			// ClearNextIdolOrder empties it.
			if (m_regularTurnIdol >= 0)
			{
				return m_regularTurnIdol;
			}

			int index = m_data.m_idolOrderIndex;
			bool finishedOnce = false;
			bool isValidIdol = true;
			// Visiting up to twice the table length lets the search wrap past one reshuffle before
			// giving up when every idol is excluded.
			int count = m_data.m_idolOrder.Length * 2;   // 全員来店中などの特殊ケースの無限ループ防止

			uint stayingIdols = RestaurantWork.Instance.StayingIdolBit;
			uint now = TimeUtil.GetNowTime();

			do {
				if (index < 0 || index >= m_data.m_idolOrder.Length) {
					RefreshIdolTable();
					index = 0;
					finishedOnce = true;
				}
				int idol_id = m_data.m_idolOrder [index];
				isValidIdol = IsValidIdol(idol_id);

				// お客さん登場制御でのアイドルの来店チェック
				//   来店しているアイドルと、退店して間もないアイドルは除外する
				if (isValidIdol && ((stayingIdols & (1 << (idol_id-1))) == 0)) {
					// Also skips the idol currently reserved as favorite, so the regular pick
					// differs from it.
					if (m_data.m_idolLeaveTime[idol_id-1] < now - SAME_IDOL_WAIT_TIME && idol_id != m_favoriteTurnIdol) {
						m_regularTurnIdol = idol_id;
						return idol_id;
					}
				}
				// Skipping advances the saved index, so excluded idols are also passed over on
				// later calls.
				m_data.m_idolOrderIndex = ++index;
				count--;
			} while(count > 0);

			// 該当するアイドルがいなければ 0
			m_regularTurnIdol = 0;
			return 0;
		}

		private void ClearNextIdolOrder() {
			m_regularTurnIdol = -1;
		}

		// 提供中のレシピの好みに応じた重み付き抽選で次に来店するアイドルを決める
		private int NextFavoriteTurnIdol(int nPrevIdol = 0) {
			// Lookup order: in-memory reservation, then the saved m_favoriteComingIdol, then a new
			// weighted draw.
			if (m_favoriteTurnIdol >= 0) {
				return m_favoriteTurnIdol;
			}

			// とりあえず保存値でチェック
			m_favoriteTurnIdol = m_data.m_favoriteComingIdol;
			// A saved 0 means no favorite is reserved; that 0 is also returned when no draw can be
			// made.
			if (m_favoriteTurnIdol > 0) {
				return m_favoriteTurnIdol;
			}

			RestaurantManager rm = RestaurantManager.Instance;
			if (rm == null)
			{
				return m_favoriteTurnIdol;
			}

			int[] idols = IdolWork.IdolIDs;
			var served = rm.GetServedRecipes ();
			if (idols == null || served == null)
			{
				return m_favoriteTurnIdol;
			}

			uint stayingIdols = m_work.StayingIdolBit;
			uint now = TimeUtil.GetNowTime();
			int[] weights = new int[idols.Length];
			for (int i = 0; i < idols.Length; ++i)
			{
				int idol_id = idols[i];
				int weight = 0;

				// 直前に選ばれたアイドルは除く
				if (idol_id == nPrevIdol)
				{
					weights [i] = 0;
					continue;
				}

				// 来店中のアイドルは除く
				if ((stayingIdols & (1 << (idol_id - 1))) != 0)
				{
					weights [i] = 0;
					continue;
				}

				// 退店して間もない場合も除く
				if (m_data.m_idolLeaveTime [idol_id - 1] > now - SAME_IDOL_WAIT_TIME)
				{
					weights [i] = 0;
					continue;
				}

				// 提供したレシピ毎に重みを足していく
				foreach (var menu_id in served)
				{
					var recipe = RestaurantWork.Instance.GetRecipeInfo(menu_id);
					if (recipe == null)
					{
						continue;
					}
					// Each served recipe adds the parameter for how this idol rates it, with
					// favorite checked first. Example: with like=5 and normal=1, serving one liked
					// and one unrated recipe gives 6.
					IxtaVel.NPC_PARAM_SIMPLE_KIND recipe_idle_type = IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_IDLE_NORMAL_RECIPE;
					if (recipe.IsFavoriteByIdol(idol_id))
					{
						recipe_idle_type = IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_NUMS_TMP00;
					}
					else if (recipe.IsLikedByIdol(idol_id))
					{
						recipe_idle_type = IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_IDLE_LIKE_RECIPE;
					}
					else if (recipe.IsDislikedByIdol(idol_id))
					{
						recipe_idle_type = IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_IDLE_DISLIKE_RECIPE;
					}
					else if (recipe.IsAbhorByIdol(idol_id))
					{
						recipe_idle_type = IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_IDLE_ABHOR_RECIPE;
					}
					weight += m_work.getNPCParamSimple(recipe_idle_type);
				}

				if (m_work.FavoriteIdolID == idol_id)
				{
					weight += m_work.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_FAVOR_IDLE_CHOICE);		// 選択アイドルのポイント.
				}

				// 支持率の設定
				int floatParam = (int)(weight * IdolWork.GetIdolComingWeightBySupportPoint(idol_id));
				weights[i] = Mathf.Max(0, floatParam);
			}

			int idol_index = RandomUtil.RandomWeights(weights);
			// A negative index means nothing was drawn; the value loaded from save data is
			// returned and nothing is saved.
			if (idol_index < 0)
			{
				return m_favoriteTurnIdol;
			}
			m_favoriteTurnIdol = idols [idol_index];
			// The pick is mirrored into save data and saved at once.
			m_data.m_favoriteComingIdol = m_favoriteTurnIdol;
			UserData.Save ();

			return m_favoriteTurnIdol;
		}

		private void ClearFavoriteTurnIdol() {
			// Empties both the in-memory and the saved reservation, so the next
			// NextFavoriteTurnIdol call draws again.
			m_favoriteTurnIdol = -1;
			m_data.m_favoriteComingIdol = 0;
			UserData.Save ();
		}

        private bool IsValidIdol(int idol_id)
        {
			// Checks against the current RestaurantWork idol list, so ids in a saved order table
			// that are no longer listed are skipped.
			foreach (var id in m_work.IdolIDs) {
				if (id == idol_id) {
					return true;
				}
			}
            return false;
        }
        
		// if this is too slow, it may be better to call NextCustomer multiple times to calculate next few customer at once
		private CustomerInfo NextCustomer()
		{
			// リセットされる前に call されると困るですよ
			if (m_work.IsLoading) {
				// Returns an empty CustomerInfo while loading, without touching any counter.
				return new CustomerInfo();
			}

			// アイドル減算.
			// バイトさんはノーカウント
			if (m_work.IdolShopAssistant <= 0) {
				// Every call counts down one customer turn; the idol countdowns pause while a shop
				// assistant is present.
				m_data.m_idolCounter--;
				m_data.m_idolCounterFavorite--;
			}

			// The fever counter is counted down only while positive, and m_feverCounterDec tallies
			// how many fever turns were spent.
			if (IsFever() && m_data.m_feverCounter > 0) {
				m_data.m_feverCounter--;
				m_data.m_feverCounterDec++;
			}

			m_data.m_playerCounter--;
			m_data.m_bonusCounter--;

			// テーマ料理ボス
			if (ThemeCookingManager.Instance.IsAvailableThemeCooking()) {
				var themebossid = ThemeCookingManager.Instance.GetNextComeBossID();
				var themeBossCustomer = ThemeCookingBossComing(themebossid);
				if (themeBossCustomer != null) {
					// ComeBoss is reported only when the boss is actually returned.
					ThemeCookingManager.Instance.ComeBoss(themebossid);
					return themeBossCustomer;
				}
			}

			// チャレンジ中ならボスリスト優先
			if (RestaurantManager.Instance.IsBossMode) {
				uint bossId = RestaurantManager.Instance.StageManager.Boss_GetNextBossId();
				if (bossId > 0) {
					int idolId = (int)RestaurantManager.Instance.StageManager.BossIdToIdolId(bossId);
					CustomerInfo bossCustomer = BossComing(bossId, idolId);
					if (bossCustomer != null) {
						return bossCustomer;
					}
				}
			}

			// アイドル
			if (m_waitIdol <= 0 && m_work.IdolShopAssistant <= 0) {
				// イベントアイドル.
				if (m_questTurnIdol > 0) {
					CustomerInfo questIdolCustomer = IdolComing(m_questTurnIdol);
					if (questIdolCustomer != null) {
						m_questTurnIdol = -1;
						m_data.m_eventComingIdol = 0;
						return questIdolCustomer;
					}
				}

				// 強制来店条件.
				if (m_data.m_idolCounter <= 0 && m_data.m_idolCounter < m_data.m_idolCounterFavorite) {
					// The countdown is reset before the spawn attempt, so a refused IdolComing
					// still waits a full interval.
					m_data.m_idolCounter = NextIdolCounter();
					SpaceOutCounter();
					int idolID = GetNextIdolOrder();
					// The reservation is consumed even if IdolComing refuses, so the next notice
					// searches again.
					ClearNextIdolOrder();
					CustomerInfo idolCustomer = IdolComing(idolID);
					if (idolCustomer != null) {
						// Advances past the spawned idol and reshuffles at the end of the table.
						m_data.m_idolOrderIndex++;
						if (m_data.m_idolOrderIndex >= m_data.m_idolOrder.Length) {
							RefreshIdolTable();
						}
						return idolCustomer;
					}
				}
				if (m_data.m_idolCounterFavorite <= 0) {
					// The current favorite reservation is the idol that comes now; it is cleared
					// first so that the following draw, which excludes it, picks the next one.
					int prevFavoriteIdol = NextFavoriteTurnIdol ();
					ClearFavoriteTurnIdol(); // クリアしてから、その前に出たキャラを除くようにサーチ
					int nextFavoriteIdol = NextFavoriteTurnIdol(prevFavoriteIdol);
					// The new countdown is the extra interval divided by the next idol's boost
					// rate, e.g. 90 / 1.5 = 60 turns.
					m_data.m_idolCounterFavorite = (int)(NextIdolCounterExtra () / IdolWork.GetIdolComingBoostRateBySupportPoint(nextFavoriteIdol));
					SpaceOutCounter();
					// The spawn is tried after the next favorite is already saved, so a refusal
					// still moves on to that idol.
					CustomerInfo favoriteCustomer = IdolComing(prevFavoriteIdol);
					if (favoriteCustomer != null) {
						return favoriteCustomer;
					}
				}
			}

			// プレイヤー.
			if (m_data.m_playerCounter <= 0) {
				// The player countdown resets whether or not a real player is found.
				m_data.m_playerCounter = NextCounter (IxtaVel.NPC_PARAM_KIND.NPK_PLAYER_INTERVAL);
				uint playerId = GetComingPlayer ();
				// A padding 0, or an unknown or blacklisted player, gives null, and the turn falls
				// through to a general customer.
				CustomerInfo playerCustomer = PlayerComing (playerId, false);
				if (playerCustomer != null) {
					return playerCustomer;
				}
			}

			// 非アイドル.
			CustomerInfo generalCustomer = new CustomerInfo {
				type = CUSTOMER_TYPE.NON_PLAYER
			};
			// The bonus countdown is separate from the others and only applies to general
			// customers.
			if (m_data.m_bonusCounter <= 0) {
				m_data.m_bonusCounter = NextCounter (IxtaVel.NPC_PARAM_KIND.NPK_NPC_BONUS_INTERVAL);
				generalCustomer.bonus = true;
				generalCustomer.cost = m_work.getNPCParamCost (IxtaVel.NPC_PARAM_COST_KIND.NPCK_NPC_BONUS);
			}
			return generalCustomer;
		}
        
		/// <summary>
		/// Spaces the counter.
		/// </summary>
		private void SpaceOutCounter()
		{
             
			// Keeps the regular and favorite countdowns at least 3 apart by pushing the later one
			// back. Examples: regular 10 and favorite 9 give a range of 1, so regular becomes 12;
			// regular 5 and favorite 7 give 2, so favorite becomes 8.
			int counterRange = Mathf.Abs(m_data.m_idolCounter - m_data.m_idolCounterFavorite);
			if (counterRange < NOTICE_IDOL_COMING_COUNT) {
				if (m_data.m_idolCounter >= m_data.m_idolCounterFavorite) {
					m_data.m_idolCounter += (NOTICE_IDOL_COMING_COUNT - counterRange);
				}
				else if (m_data.m_idolCounter < m_data.m_idolCounterFavorite) {
					m_data.m_idolCounterFavorite += (NOTICE_IDOL_COMING_COUNT - counterRange);
				}
			}

		}

		// 次のお客さんまでの間隔を求める
		private int NextCounter(IxtaVel.NPC_PARAM_KIND interval_kind) {
			// Fixed 40 in battle mode and 70 while loading; otherwise the parameter's base plus a
			// random offset.
			if (RestaurantManager.Instance.StageManager.IsBattleMode) {
				// チャレンジ中は暫定的に一定間隔
				return 40;
			} else {
				if (m_work.IsLoading) {
					// ロード中は長めに間隔を取る
					return 70;
				}
				int interval;
				int param = m_work.getNPCParamData (interval_kind, out interval);
				// The int overload of Random.Range excludes the upper bound, so base 30 with
				// interval 10 gives 30 to 39.
				param += Random.Range (0, interval);
				return param;
			}
		}

		// それぞれの種類のアイドル間隔を求める
		private int NextIdolCounter() {
			IxtaVel.NPC_PARAM_KIND kind;
			// Fever takes precedence over popular when choosing the interval parameter.
			if (IsFever()) {
				kind = IxtaVel.NPC_PARAM_KIND.NPK_IDOL_INTERVAL_FEVER;
			} else if (IsPopular()) {
				kind = IxtaVel.NPC_PARAM_KIND.NPK_IDOL_INTERVAL_MANY;
			} else {
				kind = IxtaVel.NPC_PARAM_KIND.NPK_IDOL_INTERVAL_NORMAL;
			}
			return NextCounter(kind);
		}

		// それぞれの種類のアイドル間隔を求める
		private int NextIdolCounterExtra() {
			IxtaVel.NPC_PARAM_KIND kind;
			if (IsFever()) {
				kind = IxtaVel.NPC_PARAM_KIND.NPK_IDOL_INTERVAL_EX_FEVER;
			} else if (IsPopular()) {
				kind = IxtaVel.NPC_PARAM_KIND.NPK_IDOL_INTERVAL_EX_MANY;
			} else {
				kind = IxtaVel.NPC_PARAM_KIND.NPK_IDOL_INTERVAL_EX_NORMAL;
			}
			return NextCounter(kind);
		}

		private bool IsFever() {
			return m_work.IsFever;
		}

		private bool IsPopular() {
			return m_work.IsPopular;
		}

		private bool IsServingFavoriteFood()
		{
			// A favorite notice counts as serving favorite food; otherwise RestaurantWork's flag
			// decides.
			if (m_noticeIdolType == NoticeIdolType.NOTICE_IDOL_TYPE_FAVORITE)
			{
				return true;
			}
			return m_work.IsServingFavoriteIdolLikedFood;
		}

		private bool IsCrowded()
		{
			if (m_noticeIdolType == NoticeIdolType.NOTICE_IDOL_TYPE_CROWDED)
			{
				return true;
			}
			int intervalNormal;
			int intervalBase = m_work.getNPCParamData(IxtaVel.NPC_PARAM_KIND.NPK_NPC_INTERVAL_NORMAL, out intervalNormal);
			int intervalAdd = intervalBase;
			int intervalExtraAdd = intervalNormal;
			if (IsFever())
			{
				intervalAdd = m_work.getNPCParamData(IxtaVel.NPC_PARAM_KIND.NPK_NPC_INTERVAL_FEVER, out intervalExtraAdd);
			}
			else if (IsPopular())
			{
				intervalAdd = m_work.getNPCParamData(IxtaVel.NPC_PARAM_KIND.NPK_NPC_INTERVAL_MANY, out intervalExtraAdd);
			}
			int maxConfusion = m_work.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_CONFUSION_MAX);
			// Adds the extra interval for each step the crowded coefficient is below the confusion
			// maximum, and reports crowded when the total stays at or under the normal base.
			// Example: base 20, extra 5, max 4: coefficient 4 gives 20, crowded; coefficient 3
			// gives 25, not crowded.
			intervalAdd += intervalExtraAdd * (maxConfusion - m_work.CrowdedCoefficient);
			return intervalAdd <= intervalBase;
		}

		private CustomerInfo IdolComing(int idol_id) {
			// Returns null for no idol or for an idol that left within the wait window.
			if (idol_id <= 0 ) { return null; }

			uint now = TimeUtil.GetNowTime ();
			if (m_data.m_idolLeaveTime [idol_id-1] >= now - SAME_IDOL_WAIT_TIME) { return null; }

			CustomerInfo info = new CustomerInfo {
				type = CUSTOMER_TYPE.IDOL,
				idolId = idol_id
			};

            IxtaVel.IdolEventInfo eventInfo = m_work.GetIdolEventInfo(idol_id);
			// Event info applies only when its cid matches this idol.
			if (eventInfo.cid == idol_id) {
                IxtaVel.IDOL_EVENT_TYPE type = (IxtaVel.IDOL_EVENT_TYPE)eventInfo.type;
                switch (type) {
                case IxtaVel.IDOL_EVENT_TYPE.LOOP: {
					// 低確率で発生.
					int rand = Random.Range(0, 10000);
					int rate = m_work.getNPCParamRate(IxtaVel.NPC_PARAM_RATE_KIND.NPRK_IDOL_EVENT);
					if (rand < rate) {
						info.eventId = eventInfo.id;
						info.cost = m_work.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_SMALL);
					}
						DebugUtil.Log ("RestaurantCustomerQueue: Loop Event -> " +
						(info.eventId == 0 ? "miss!!" : "Hit!!") +
						" rand:" + rand);
					break;
				}
                case IxtaVel.IDOL_EVENT_TYPE.ONCE:
					// 確定発生
					info.eventId = eventInfo.id;
					info.cost = m_work.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_SMALL);
					DebugUtil.Log ("RestaurantCustomerQueue: Once Event");
					break;
                case IxtaVel.IDOL_EVENT_TYPE.SKINSHIP:
					// Skinship uses eventId -1 instead of the event's id and costs middle plus
					// large.
					info.eventId = -1;
					info.cost = m_work.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_MIDDLE);
						info.cost += m_work.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_LARGE);
					DebugUtil.Log ("RestaurantCustomerQueue: Skinship Event");
					break;
				case IxtaVel.IDOL_EVENT_TYPE.LIMIT_QUEST:
					// 確定発生
					info.eventId = eventInfo.id;
					info.cost = m_work.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_SMALL);
					DebugUtil.Log ("RestaurantCustomerQueue: Limit Quest Event");
					break;
				case IxtaVel.IDOL_EVENT_TYPE.LOOP_QUEST:
						// 確定発生
						info.eventId = eventInfo.id;
						info.cost = m_work.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_SMALL);
						DebugUtil.Log ("RestaurantCustomerQueue: Loop Quest Event");
						break;
                default:
					// An unknown type keeps a plain idol visit with no event attached.
					DebugUtil.LogError ("RestaurantCustomerQueue: Unsupported event type -> " + eventInfo.type);
					break;
                }
            }

			return info;
		}

		private CustomerInfo BossComing(uint bossId, int idolId) {
			CustomerInfo info = new CustomerInfo {bossId = bossId};

			// A positive mapped idol id makes an idol boss; otherwise a plain boss.
			if (idolId > 0) {
				info.type = CUSTOMER_TYPE.IDOL_BOSS;
				info.idolId = idolId;
			} else {
				info.type = CUSTOMER_TYPE.BOSS;
			}
			return info;
		}

		private CustomerInfo PlayerComing(uint player_id, bool friend) {
			// 0 is the padding value from GetComingPlayer.
			if (player_id <= 0) { return null; }

			Community.PlayerInfo playerInfo;
			if (friend) {
				playerInfo = CommunityWork.getFriendInfo (player_id);
			} else {
				playerInfo = CommunityWork.getTrackerInfo (player_id);

                // TrackerListになかった場合に来店API中にトラッキングされた分を検索.
                if (playerInfo == null || playerInfo.id <= 0) {
                    playerInfo = CommunityWork.getActivePlayerInfo(player_id);
                }
			}

			// 取得したプレイヤー情報がおかしかったら成立させない.
			if (playerInfo == null || playerInfo.id <= 0 || playerInfo.black) {
				return null;
			}

			var customer = new CustomerInfo {
				type = friend ? CUSTOMER_TYPE.FRIEND : CUSTOMER_TYPE.PLAYER,
				playerId = player_id,
			};

			return customer;
		}

		private CustomerInfo ThemeCookingBossComing(uint bossId) {
			// 0 means no theme boss is due.
			if (bossId == 0) {
				return null;
			}

			var eventInfo = new CustomerInfo {
				bossId = bossId,
				type = CUSTOMER_TYPE.THEME_COOKING_BOSS,
			};

			return eventInfo;
		}

		private static IEnumerable<T> EmptyIfNull<T>(IEnumerable<T> source)
		{
			return source ?? Enumerable.Empty<T>();
		}

		private uint GetComingPlayer()
		{
			// Refills only when the batch is used up.
			if (!comingPlayerList.Any ()) {
				var tlist = EmptyIfNull(CommunityWork.TrackerList);
				var alist = EmptyIfNull(CommunityWork.ActivePlayerList);
				// Tracker ids come first, then active players, capped at 100; an id present in
				// both lists is taken twice.
				var list = tlist.Concat (alist)
					.Select (playerInfo => playerInfo.id)
					.Take(PLAYER_QUEUE_MAX);

				// Pads the batch to 100 with zeros, so with 30 known players, 30 of the next 100
				// player turns bring a player.
				int num_padding = PLAYER_QUEUE_MAX - list.Count ();
				list = list.Concat(Enumerable.Repeat (0u, num_padding));

                // Shuffled so that real players and empty slots are spread at random.
                comingPlayerList = new Queue<uint>(RandomUtil.GetShuffled(list));
			}
			return comingPlayerList.Dequeue ();
		}
	}
}
