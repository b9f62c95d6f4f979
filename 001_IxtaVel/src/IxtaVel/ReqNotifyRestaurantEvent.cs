/*
 * Builds a binary-encoded restaurant event request, sends it, and parses the server's reply.
 * Callers first build up state through the Add/Set methods: food counts, per-idol eat counts, the
 * eat list, recommendations, and visitor and fever counts. They then call one of the Start*Async
 * methods. Each one refuses to start while a request is running, writes the login key, a 20-byte
 * action block holding its action code, and all of that state into an HttpQuery, then hands the
 * query to StartAsyncCore. CompCallback decodes the big-endian reply into the single m_res
 * instance and passes the error code and m_res to the stored callback. Sending does not clear the
 * state; only ResetFoodStatus does.
 */
using UnityEngine;
using System.Net;

namespace IxtaVel
{
	public class ReqNotifyRestaurantEvent : NetCore.HttpRequest
	{
		/// \~japanese
		/// @breif 食事関連
		public enum FOOD_TYPE
		{
			/// <summary>
			/// These values index the first dimension of m_nFoodStatus, so FOOD_TYPE_NUM (2) equals
			/// that dimension's size.
			/// </summary>
			FOOD_EAT = 0,		///< 摂食
			FOOD_DUST,			///< 残飯
			FOOD_TYPE_NUM		///< invalid
		};

		/// \~japanese
		/// @breif 摂食情報参照インデックス
		public enum IDOL_INFO
		{
			/// <summary>
			/// These values index the second dimension of m_nIdolEatCount: column 0 holds the idol
			/// ID and columns 1 to 4 hold the counts.
			/// </summary>
			IDOL_ID = 0,		///< アイドルID
			EAT_LIKE_COUNT,		///< 好きなレシピを食べた回数
			EAT_FAVORITE_COUNT,	///< 大好きなレシピを食べた回数
			EAT_DISLIKE_COUNT,	///< 嫌いなレシピを食べた回数
			EAT_ABHOR_COUNT,	///< 大嫌いなレシピを食べた回数
			IDOL_INFO_NUM,		///< invalid
		};

		/// <summary>
		/// A food_id of 0 is rejected, so valid IDs run from 1 to MAX_DISH_FOOD_NUMS and map to
		/// array index food_id - 1.
		/// </summary>
		public const int ILLEGAL_FOOD_ID = 0;	
		/// <summary>
		/// Also fixes the 50 entries per food type sent in the "food" block and the 50
		/// remaining-food values read back into food_nums.
		/// </summary>
		public const int MAX_DISH_FOOD_NUMS = 50;	

		/// <summary>
		/// Only 16 idol slots exist, so once all 16 hold other nonzero IDs, any further idol is
		/// refused.
		/// </summary>
		public const int MAX_IDOL_NUMS = 16;	

		/// <summary>
		/// error is m_nErrorCode; res is always the same m_res object, which is reused and
		/// overwritten by every reply.
		/// </summary>
		public delegate void CompCbFunc(uint error, ResNotifyRestaurantEvent res);

		//====================================================================
		// constructor
		//--------------------------------------------------------------------
		public ReqNotifyRestaurantEvent()
		{
			// Zeroes every array and counter, so a new request starts with empty food, idol, eat
			// and recommendation data.
			ResetFoodStatus();
		}

		//====================================================================
		// public method
		//--------------------------------------------------------------------
		public void ResetFoodStatus()
		{
			// Callers must invoke this between requests to start fresh, because none of the Start
			// methods clear this state.
			for (int type = 0; type < (int)FOOD_TYPE.FOOD_TYPE_NUM; type++)
			{
				for (int food_id_th = 0; food_id_th < MAX_DISH_FOOD_NUMS; food_id_th++)
				{
					m_nFoodStatus[type, food_id_th] = 0;
				}
			}
			for (int idol_id_th = 0; idol_id_th < MAX_IDOL_NUMS; idol_id_th++)
			{
				for (int data_id = 0; data_id < (int)IDOL_INFO.IDOL_INFO_NUM; data_id++)
				{
					m_nIdolEatCount[idol_id_th, data_id] = 0;
				}
			}
			m_nCount = 0;
			m_nVisitor = 0;
			m_nFever = 0;
			m_EatList.Clear();
			m_RecommendList.Clear();
		}
	
		/// \~japanese
		/// @breif 食事データを登録する。摂食とあれば FOOD_EAT 、残飯であれば FOOD_DUST にて指定すること
		///
		/// @param food_id 食材ID
		/// @param num 食材或いは残飯をnum個登録する
		/// @param dust 摂食登録なら false 、残飯登録なら true
		///
		public bool AddFoodData(int food_id, int num, bool dust)
		{
			// Valid food_id values are 1 to 50; negative values are not checked here.
			if (food_id == ILLEGAL_FOOD_ID)
			{
				return false;
			}
			if (food_id > MAX_DISH_FOOD_NUMS)
			{
				return false;
			}
			if (num <= 0)
			{
				return false;
			}
			if (dust == false)
			{
				// food_id 50 lands at index 49. Repeated calls for the same food add together,
				// e.g. num 3 then num 2 gives 5.
				m_nFoodStatus[(int)FOOD_TYPE.FOOD_EAT, food_id - 1] += num;
			}
			else
			{
				m_nFoodStatus[(int)FOOD_TYPE.FOOD_DUST, food_id - 1] += num;
			}
			// Counts successful calls, not units: two calls with num 3 each leave m_nCount at 2.
			// GetAddCount returns it.
			m_nCount++;
			return true;
		}

		/// \~japanese
		/// @breif アイドルが食べたレシピ数をインクリメントする
		///
		/// @param idol_id 指定アイドル
		///
		public bool AddIdolEatCount(int idol_id)
		{
			bool ret = false;
			// A slot whose ID column is 0 counts as free, so the search stops at the idol's own
			// slot or at the first free slot, whichever comes first.
			for (int idol_id_th = 0; idol_id_th < MAX_IDOL_NUMS; idol_id_th++)
			{
				if (m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.IDOL_ID] == idol_id)
				{
					// Only the EAT_LIKE_COUNT column is ever incremented here, whatever the recipe
					// was.
					m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.EAT_LIKE_COUNT]++;
					ret = true;
					break;
				}
				else if (m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.IDOL_ID] == 0)
				{
					// Claims the free slot by writing the idol ID, so later calls for this idol
					// find it through the first branch.
					m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.IDOL_ID] = idol_id;
					m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.EAT_LIKE_COUNT]++;
					ret = true;
					break;
				}
			}
			// Returns false only when all 16 slots are taken by other IDs.
			return ret;
		}

		/// \~japanese
		/// @breif アイドルのレシピ摂食数を指定する
		///
		/// @param idol_id 指定アイドル
		/// @param nums 摂食数
		/// @param type 摂食種別(IDOL_INFO)
		///
		public bool SetIdolEatCount(int idol_id, int nums, int type)
		{
			bool ret = false;
			// Accepts only 1 to 4, so the IDOL_ID column (0) can never be overwritten through
			// type.
			if (type <= 0 || type >= (int)IDOL_INFO.IDOL_INFO_NUM)
			{
				return false;
			}
			for (int idol_id_th = 0; idol_id_th < MAX_IDOL_NUMS; idol_id_th++)
			{
				if (m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.IDOL_ID] == idol_id)
				{
					// Overwrites the count rather than adding to it, unlike AddIdolEatCount.
					m_nIdolEatCount[idol_id_th, type] = nums;
					ret = true;
					break;
				}
				else if (m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.IDOL_ID] == 0)
				{
					m_nIdolEatCount[idol_id_th, (int)IDOL_INFO.IDOL_ID] = idol_id;
					m_nIdolEatCount[idol_id_th, type] = nums;
					ret = true;
					break;
				}
			}
			return ret;
		}

		public void SetIdolEatInfo(System.Collections.Generic.List<IdolEatInfo> list)
		{
			// Stores a new list holding the same elements, so later changes to the caller's list
			// do not affect what is sent.
			m_EatList = new System.Collections.Generic.List<IdolEatInfo>(list);
		}
		public void SetRecommendInfo(System.Collections.Generic.List<Restaurant.RecipeElement> list)
		{
			m_RecommendList = new System.Collections.Generic.List<Restaurant.RecipeElement>(list);
		}
		public void IncVisitor()
		{
			m_nVisitor++;
		}
		public void SetVisitor(int visitor)
		{
			m_nVisitor = visitor;
		}
		public void SetUseFeverCount(int count)
		{
			// Zero or negative counts are ignored and keep the previous fever value.
			if (0 < count)
			{
				m_nFever = count;
			}
		}
		public int GetAddCount()
		{
			return m_nCount;
		}

		/// \~japanese
		/// @breif 通信要求メソッド
		///
		/// 通知を行う。
		///
		/// @param loginkey 	ログインキー
		/// @param crypt 		暗号化送信が必要なときtrueを指定
		/// @param cb_func  	コールバックタイプ(fin_error 0時のみ戻り値有効)
		/// 
		/// @return 正常発行ならtrue
		///
		public bool StartNotifyAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;

			// Returns false without building anything while a request is still running.
			if (!IsRun())
			{
				NetCore.HttpQuery query = new NetCore.HttpQuery(4096);

				query.Start(true);

				// Sent as 20 bytes, which matches the 20-byte key the string overloads build.
				query.AddQueryParam("loginkey", loginkey, 20u);

				// The && chain short-circuits: if any parameter fails to add, the request is not
				// started and false is returned.
				if (AddActionDataQuery(query, 0,0,0,0,0) &&
					AddFoodDataQuery(query) &&
					query.End())
				{
					ret = StartAsyncCore(query, crypt, cb_func);
				}
			}

			return ret;
		}
		public bool StartCreateAsync(byte[] loginkey, int recipe_id, int unit, int nums, int food_id, int idol_id, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;

			// Repeats AddFoodData's range check so that an invalid food_id never reaches the
			// action block.
			if( food_id == ILLEGAL_FOOD_ID )
			{
				return false;
			}
			if (food_id > MAX_DISH_FOOD_NUMS)
			{
				return false;
			}
			if (!IsRun())
			{
				NetCore.HttpQuery query = new NetCore.HttpQuery(4096);

				query.Start(true);

				query.AddQueryParam("loginkey", loginkey, 20u);
				// The idol ID goes out as "visitor", separate from the "nums" parameter that
				// AddFoodDataQuery fills from m_nVisitor.
				query.AddQueryParam("visitor", (uint)idol_id);

				// Action 1 is the only action that carries parameters: recipe_id, unit, nums and
				// food_id fill the four trailing ints.
				if (AddActionDataQuery(query, 1, recipe_id, unit, nums, food_id) &&
					AddFoodDataQuery(query) &&
					query.End())
				{
					ret = StartAsyncCore(query, crypt, cb_func);
				}
			}

			return ret;
		}
		public bool StartBonusAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;

			if (!IsRun())
			{
				NetCore.HttpQuery query = new NetCore.HttpQuery(4096);

				query.Start(true);

				query.AddQueryParam("loginkey", loginkey, 20u);

				// Action code 2; every parameter is zero.
				if (AddActionDataQuery(query, 2, 0,0,0,0) &&
					AddFoodDataQuery(query) &&
					query.End())
				{
					ret = StartAsyncCore(query, crypt, cb_func);
				}
			}

			return ret;
		}
		public bool StartLoginAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;

			if (!IsRun())
			{
				NetCore.HttpQuery query = new NetCore.HttpQuery(4096);

				query.Start(true);

				query.AddQueryParam("loginkey", loginkey, 20u);

				// Action code 3; every parameter is zero.
				if (AddActionDataQuery(query, 3, 0,0,0,0) &&
					AddFoodDataQuery(query) &&
					query.End())
				{
					ret = StartAsyncCore(query, crypt, cb_func);
				}
			}

			return ret;
		}
		public bool StartAnotherBonusAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;

			if (!IsRun())
			{
				NetCore.HttpQuery query = new NetCore.HttpQuery(4096);

				query.Start(true);

				query.AddQueryParam("loginkey", loginkey, 20u);

				// Action code 4; every parameter is zero.
				if (AddActionDataQuery(query, 4, 0,0,0,0) &&
					AddFoodDataQuery(query) &&
					query.End())
				{
					ret = StartAsyncCore(query, crypt, cb_func);
				}
			}

			return ret;
		}

		bool AddActionDataQuery(NetCore.HttpQuery query, int action, int id = 0, int param0 = 0, int param1 = 0, int param2 = 0)
		{
			// Five ints take 20 bytes of the 32-byte buffer; only pos (20) bytes are passed on.
			byte[]	buf_source = new byte[32];
			byte[]	buf_in = null;
			uint pos = 0;

			int[] tmps = {action, id, param0, param1, param2};
			for(int i = 0; i < tmps.Length; i++)
			{
				// HostToNetworkOrder followed by GetBytes yields the int's bytes in big-endian
				// order on any host, e.g. action 1 becomes 00 00 00 01.
				buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(tmps[i]));
				buf_source[pos+0] = buf_in[0];
				buf_source[pos+1] = buf_in[1];
				buf_source[pos+2] = buf_in[2];
				buf_source[pos+3] = buf_in[3];
				pos += 4;
			}

			return query.AddQueryParam("action", buf_source, pos);
		}

		bool AddFoodDataQuery(NetCore.HttpQuery query)
		{
			// A single buffer is reused for the food, idol, eat and recommend blocks. Food is
			// 2*50*4 = 400 bytes and idol is 16*6*4 = 384, so 512 covers both.
			uint buf_size = 512;
			// An eat block takes 4 + 8*count bytes: 63 entries need 508 and fit in 512, but 64
			// entries need 516, so the size is recomputed from 64 upward.
			if (64 <= m_EatList.Count)
			{
				buf_size = (uint)(m_EatList.Count * (sizeof(int) * 2) + sizeof(int));
			}
			uint rec_size = (uint)(m_RecommendList.Count * (sizeof(int) * 4) + sizeof(int));
			// Grows the buffer if the recommend block is the largest, e.g. 40 recipes need 4 + 640
			// = 644 bytes.
			if (buf_size < rec_size)
			{
				buf_size = rec_size;
			}
			byte[]	buf_source = new byte[buf_size];
			uint	pos = 0;
			uint	work = 0;
			byte[]	buf_in = null;

			for (int type = 0; type < (int)FOOD_TYPE.FOOD_TYPE_NUM; type++)
			{
				for (int loop = 0; loop < MAX_DISH_FOOD_NUMS; loop++)
				{
					// 食事状態レポート数に対するネットワーク符号化
					buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_nFoodStatus[type, loop]));

					buf_source[pos+0] = buf_in[0];
					buf_source[pos+1] = buf_in[1];
					buf_source[pos+2] = buf_in[2];
					buf_source[pos+3] = buf_in[3];

					pos += 4;
				}
			}
			// pos, not the buffer length, is passed, so only the 400 bytes written here are sent.
			if (query.AddQueryParam("food", buf_source, pos) == false)
			{
				return false;
			}

			// pos restarts at 0 so the idol block overwrites the buffer from the start.
			pos = 0;
			for (int idol_id_th = 0; idol_id_th < MAX_IDOL_NUMS; idol_id_th++)
			{
				for (int data_id = 0; data_id < (int)IDOL_INFO.IDOL_INFO_NUM; data_id++)
				{
					// 食事状態レポート数に対するネットワーク符号化
					buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_nIdolEatCount[idol_id_th, data_id]));

					buf_source[pos+0] = buf_in[0];
					buf_source[pos+1] = buf_in[1];
					buf_source[pos+2] = buf_in[2];
					buf_source[pos+3] = buf_in[3];

					pos += 4;
				}
			}
			if (query.AddQueryParam("idol", buf_source, pos) == false)
			{
				return false;
			}

			pos = 0;
			// The eat block begins with its element count, followed by one pair of ints per entry.
			buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_EatList.Count));
			buf_source[pos+0] = buf_in[0];
			buf_source[pos+1] = buf_in[1];
			buf_source[pos+2] = buf_in[2];
			buf_source[pos+3] = buf_in[3];
			pos += 4;
			foreach (IdolEatInfo eat_info in m_EatList)
			{
				buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(eat_info.idol_id));
				buf_source[pos+0] = buf_in[0];
				buf_source[pos+1] = buf_in[1];
				buf_source[pos+2] = buf_in[2];
				buf_source[pos+3] = buf_in[3];
				pos += (sizeof(int));

				work = (uint)eat_info.recipe_id;
				// The top bit marks a recommended recipe, e.g. recipe_id 5 flagged as recommended
				// is sent as 0x80000005.
				if (eat_info.is_recommend != false)
				{
					work |= 0x80000000;
				}
				buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)work));
				buf_source[pos+0] = buf_in[0];
				buf_source[pos+1] = buf_in[1];
				buf_source[pos+2] = buf_in[2];
				buf_source[pos+3] = buf_in[3];
				pos += (sizeof(int));
			}
			if (query.AddQueryParam("eat", buf_source, pos) == false)
			{
				return false;
			}

			pos = 0;
			// This block is 4 + 16*count bytes and is counted in buf_size.
			buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder(m_RecommendList.Count));
			buf_source[pos+0] = buf_in[0];
			buf_source[pos+1] = buf_in[1];
			buf_source[pos+2] = buf_in[2];
			buf_source[pos+3] = buf_in[3];
			pos += 4;
			foreach (Restaurant.RecipeElement recipe in m_RecommendList)
			{
				for (int loop = 0; loop < 4; loop++)
				{
					// Each recipe is sent as four flag words, 16 bytes in all.
					buf_in = System.BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)recipe.flgs[loop]));

					buf_source[pos+0] = buf_in[0];
					buf_source[pos+1] = buf_in[1];
					buf_source[pos+2] = buf_in[2];
					buf_source[pos+3] = buf_in[3];

					pos += 4;
				}
			}
			if (query.AddQueryParam("recommend", buf_source, pos) == false)
			{
				return false;
			}

			// m_nVisitor is sent as "nums", cast to uint, whether it came from IncVisitor or
			// SetVisitor.
			if (query.AddQueryParam("nums", (uint)m_nVisitor) == false)
			{
				return false;
			}

			if (query.AddQueryParam("fever", (uint)m_nFever) == false)
			{
				return false;
			}

			return true;
		}

		//====================================================================
		// private method
		//--------------------------------------------------------------------
		/// \~japanese
		/// @breif 非同期接続開始処理
		///
		/// @param query クエリ情報
		/// @param crypt 暗号化送信を行うときtrueを指定する
		/// @param cb_func 終了時に呼び出すコールバック関数を指定する
		///
		/// @return 正常発行ならtrue
		///
		bool StartAsyncCore(NetCore.HttpQuery query, bool crypt = false, CompCbFunc cb_func = null )
		{
			bool ret = false;

			if (!IsRun())
			{
				// The callback is stored before the request is set up, so CompCallback can read it
				// when the request completes.
				m_comp_cb_func = cb_func;
				// CompCallback is registered as the completion handler and parses the reply.
				if (SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.NOTIFY_RESTAURANT_EVENT), query, crypt, CompCallback, 300000 ) &&
					Run(null) )
				{
					m_comp_cb_func = cb_func;
					ret = true;
				}
			}

			return ret;
		}

		public ResNotifyRestaurantEvent GetResEvent()
		{
			return m_res;
		}

		//--------------------------------------------------------------------
		/// \~japanese
		/// @breif ウェブレスポンスデータ解析処理
		///
		/// @return -なし-
		///
		private void CompCallback()
		{
			try
			{
				// For any other status nothing is parsed, and m_nErrorCode keeps whatever value it
				// already has when the callback runs.
				if (m_nStatusCode == 200)
				{
					if ((m_pResponce != null) && (m_pResponce.Length > 0))
					{
						int Position = 0;
						int work = 0;
						char[] term = new char[1];

						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
						Position += sizeof(int);

						// A nonzero error code skips all payload parsing, so m_res keeps its
						// contents from earlier replies.
						if (m_nErrorCode == 0)
						{
							// 厨房利用イベント種別
							m_res.action = (RESTAURANT_EVENT_TYPE)IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// コスト
							m_res.cost = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 取得クレジット
							m_res.rich = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 取得フィーバーポイント
							m_res.fever = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 作成したレシピの製造Id
							m_res.recipe_id = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 作成したレシピのレベル
							m_res.recipe_level = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 作成したレシピのレベル（変更前）
							m_res.recipe_level_old = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// プレーヤーのレベル
							m_res.player_level = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// プレーヤーのレベル（変更前）
							m_res.player_level_old = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 特典の種類
							m_res.bonus_type = (NPC_BONUS_TYPE)IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 特典のパラメータ
							m_res.bonus_param = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 調理数
							Position += sizeof(int);
							// HP上がった
							work = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// Only positive values count as true; zero and negative values set
							// false.
							if (work > 0)
							{
								m_res.hp_max_up = true;
							}
							else
							{
								m_res.hp_max_up = false;
							}
							// フレンド上がった
							work = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							if (work > 0)
							{
								m_res.friend_max_up = true;
							}
							else
							{
								m_res.friend_max_up = false;
							}
							// 次のリブレの時刻
							m_res.next_revive = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// Exactly 50 remaining-food values follow, one per food ID in index
							// order.
							for( int i = 0; i < MAX_DISH_FOOD_NUMS; i++)
							{
								// 残材料数
								m_res.food_nums[i] = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
								Position += sizeof(int);
							}
							// 新規レシピ作成なら
							m_res.get_recipes_num = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// get_recipes is assigned only when the count is positive.
							if (m_res.get_recipes_num > 0)
							{
								m_res.get_recipes = new int[m_res.get_recipes_num];
								for (int i = 0; i < m_res.get_recipes_num; i++)
								{
									m_res.get_recipes[i] = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
									Position += sizeof(int);
								}
							}
							// レシピ調理経験値
							m_res.now_recipes_exp = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// 次のレシピ調理経験値
							m_res.next_recipes_exp = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
							Position += sizeof(int);
							// Everything from here on is optional: each block is read only if the
							// reply has bytes left, so shorter replies still parse.
							if (m_pResponce.Length > Position)
							{
								// 今回総獲得熱唱値（ExtBuffer）
								m_res.now_yell_point = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
								Position += sizeof(int);
								// 前回総獲得熱唱値（ExtBuffer）
								m_res.pre_yell_point = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
								Position += sizeof(int);
							}
							// Both counts are reset to 0 first so that a reply without this block
							// reports no entries.
							m_res.idol_yell_nums = 0;
							m_res.recommend_nums = 0;
							if (m_pResponce.Length > Position)
							{
								// アイドル毎情報（ExtBuffer）：要素数
								m_res.idol_yell_nums = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
								Position += sizeof(int);
								if (m_res.idol_yell_nums > 0)
								{
									m_res.idol_yell = new IdolYellInfo[m_res.idol_yell_nums];
									for (int i = 0; i < m_res.idol_yell_nums; i++)
									{
										m_res.idol_yell[i] = new IdolYellInfo();

										// アイドル毎情報（ExtBuffer）：対象アイドルID
										m_res.idol_yell[i].idol_id = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
										Position += sizeof(int);
										// アイドル毎情報（ExtBuffer）：今回熱唱値
										m_res.idol_yell[i].now_yell_point = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
										Position += sizeof(int);
										// アイドル毎情報（ExtBuffer）：前回熱唱値
										m_res.idol_yell[i].pre_yell_point = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
										Position += sizeof(int);
									}
								}
								// レシピ推奨最終結果（ExtBuffer）：要素数
								m_res.recommend_nums = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
								Position += sizeof(int);
								if (m_res.recommend_nums > 0)
								{
									m_res.recommend = new Restaurant.RecipeElement[m_res.recommend_nums];
									for (int i = 0; i < m_res.recommend_nums; i++)
									{
										m_res.recommend[i] = new Restaurant.RecipeElement();
										for (int flgs_th = 0; flgs_th < 4; flgs_th++)
										{
											// Mirrors the request's recommend encoding: four flag
											// words per recipe.
											m_res.recommend[i].flgs[flgs_th] = (uint)IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
											Position += sizeof(int);
										}
									}
								}
							}
							// Defaults to empty so that a reply without a comment does not keep
							// the previous one.
							m_res.recommend_comment	= string.Empty;
							if (m_pResponce.Length > Position)
							{
								// 厨房一言：文字列長
								work = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
								Position += sizeof(int);
								if (work > 0)
								{
									// term holds a single '\0' char, so TrimEnd strips trailing
									// NUL padding from the decoded UTF-8 text, and Position skips
									// the full work bytes.
									m_res.recommend_comment	= System.Text.Encoding.UTF8.GetString(m_pResponce, Position, work).TrimEnd(term);
									Position += work;
								}
							}
							// イベントポイント配布数
							m_res.event_point = 0;
							if (m_pResponce.Length > Position)
							{
								// event_point is read as int32 and cast to uint.
								m_res.event_point = (uint)IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
								Position += sizeof(int);
								// イベントに参加しないユーザーが存在し、ポイント配布無しの場合、以後の情報は無し
								if ((m_res.event_point > 0) && (m_pResponce.Length > Position))
								{
									for (int i = 0; i < 6; i++)
									{
										// Six ints follow, each narrowed to ushort when stored.
										m_res.idol_points[i] = (ushort)IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, Position));
										Position += sizeof(int);
									}
								}
							}
						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						// A 200 status with an empty or null body is reported through this fixed
						// error code.
						m_nErrorCode = 0xE000u;
					}
				}
			}
			catch (System.Exception e)
			{
				DebugUtil.LogError("error:" + e.Message);
				// Any exception during parsing, such as a read past the end of a short reply, is
				// logged and turned into error code 20.
				m_nErrorCode = 20u;
			}

			// The callback runs after every completion, success or failure, with the final error
			// code and the shared m_res.
			if (m_comp_cb_func != null)
			{
				m_comp_cb_func(m_nErrorCode, m_res);
			}
		}

		public bool StartNotifyAsync(string loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			// Builds a zero-filled 20-byte key and copies at most the first 20 ASCII bytes of the
			// string, e.g. an 8-character key fills bytes 0 to 7 and leaves 8 to 19 as zero.
			byte[] key = new byte[20];
			int len = loginkey.Length;
			if (len > 20) len = 20;
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, len);
			return StartNotifyAsync(key, crypt, cb_func);
		}
		public bool StartCreateAsync(string loginkey, int recipe_id, int unit, int nums, int food_id, int idol_id, bool crypt = false, CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int len = loginkey.Length;
			if (len > 20) len = 20;
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, len);
			return StartCreateAsync(key, recipe_id, unit, nums, food_id, idol_id, crypt, cb_func);
		}		
		public bool StartBonusAsync(string loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int len = loginkey.Length;
			if (len > 20) len = 20;
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, len);
			return StartBonusAsync(key, crypt, cb_func);
		}
		public bool StartLoginAsync(string loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int len = loginkey.Length;
			if (len > 20) len = 20;
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, len);
			return StartLoginAsync(key, crypt, cb_func);
		}		
		public bool StartAnotherBonusAsync(string loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int len = loginkey.Length;
			if (len > 20) len = 20;
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, len);
			return StartAnotherBonusAsync(key, crypt, cb_func);
		}
		
		//====================================================================
		// private
		//--------------------------------------------------------------------
		ResNotifyRestaurantEvent m_res = new ResNotifyRestaurantEvent();

		/// <summary>
		/// Indexed [FOOD_TYPE, food_id - 1]; AddFoodData adds to it and the "food" block serializes
		/// it row by row.
		/// </summary>
		int[,] m_nFoodStatus = new int[2, MAX_DISH_FOOD_NUMS];
		/// <summary>
		/// One row per idol slot: column 0 is the ID (0 = free), columns 1 to 4 are the counts; it
		/// is serialized row-major as the "idol" block.
		/// </summary>
		int[,] m_nIdolEatCount = new int[MAX_IDOL_NUMS, (int)IDOL_INFO.IDOL_INFO_NUM];
		/// <summary>
		/// Number of successful AddFoodData calls since the last reset.
		/// </summary>
		int m_nCount;
		int m_nVisitor;
		int m_nFever;
		System.Collections.Generic.List<IdolEatInfo> m_EatList = new System.Collections.Generic.List<IdolEatInfo>();
		System.Collections.Generic.List<Restaurant.RecipeElement> m_RecommendList = new System.Collections.Generic.List<Restaurant.RecipeElement>();
		/// <summary>
		/// Set by StartAsyncCore and read by CompCallback when the reply arrives.
		/// </summary>
		private CompCbFunc m_comp_cb_func;		
	};
}
