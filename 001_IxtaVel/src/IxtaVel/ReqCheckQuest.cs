/*
 * Sends the login key in a POST request and decodes the binary reply into one CheckQuestList,
 * which the request object keeps and reuses across calls. StartAsync builds the query and hands
 * CompCallback to SetupPostRequest as the completion handler. CompCallback reads the reply front
 * to back with one running offset: successful, failed and open quests first, then an optional
 * stage-quest section, per-quest counts and recipe progress. Every integer is big-endian and goes
 * through IPAddress.NetworkToHostOrder, so bytes 00 00 00 02 read as 2. If a callback was given,
 * it receives the error code and the list whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace IxtaVel {
	public class ReqCheckQuest : NetCore.HttpRequest {
		/// <summary>
		/// The list is passed by ref, so the callee may replace m_list itself, and CheckQuestList()
		/// then returns the replacement.
		/// </summary>
		public delegate void CompCbFunc(uint error, ref CheckQuestList list);
		private CompCbFunc m_comp_cb_func = null;
		/// <summary>
		/// Created once and overwritten by each reply. Arrays are replaced only when their count is
		/// positive, so a zero count leaves the previous array in place; the count, not the array
		/// length, tells how many entries are current.
		/// </summary>
		private CheckQuestList m_list = new CheckQuestList();
		public ReqCheckQuest() {}

		public bool StartAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null) {
			bool res = false;
			// If a request is already running, this returns false without building a query or
			// storing the callback.
			if (!IsRun()) {
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				// The key is added with a length of 20, so callers pass a 20-byte buffer.
				query.AddQueryParam("loginkey", loginkey, 20);
				if (query.End()) {
					m_comp_cb_func = cb_func;
					// res becomes true only when the query was finished, the request was set up
					// and Run accepted it.
					if (this.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CHECK_QUEST_6), query, crypt, new RequestCompCbFunc(CompCallback), 300000) && this.Run()) {
						m_comp_cb_func = cb_func;
						res = true;
					}
				}
			}
			return res;
		}

		public CheckQuestList CheckQuestList() {
			return m_list;
		}

		/// <summary>
		/// Runs as the completion handler. A status other than 200 skips parsing, and the callback
		/// receives m_nErrorCode unchanged. An empty body gives 0xE000. Any exception, such as
		/// BitConverter reading past the end of a truncated reply, is logged and gives 20, leaving
		/// m_list filled up to the point of failure.
		/// </summary>
		private void CompCallback() {
			try {
				if (m_nStatusCode == 200) {
					if (m_pResponce != null && 0 < m_pResponce.Length) {
						int offset = 0;
						// Fixed-width text fields are padded with zero bytes, and trimming only
						// NUL removes that padding, so "abc" followed by 61 zero bytes becomes
						// "abc".
						char[] crlf = {'\0'};
						// The first four bytes are the server's error code. The quest data after
						// it is read only when the code is 0; a nonzero code is passed on as it
						// came.
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
						if (m_nErrorCode == 0) {
                            //成功
                            m_list.success_nums = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
							// Each success record takes 70 + 5n bytes for n rewards: a 4-byte id,
							// a 64-byte name, a 1-byte reward count, n rewards of one type byte
							// plus a 4-byte value, and a type byte. With two rewards that is 80
							// bytes.
							if (0 < m_list.success_nums) {
								m_list.success = new SuccessQuest[m_list.success_nums];
								for (int i = 0; i < m_list.success_nums; i ++) {
									m_list.success[i].qid = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
									m_list.success[i].reward_name = Encoding.UTF8.GetString(m_pResponce, offset, 64).TrimEnd(crlf);	offset += 64;
									// The reward count is a single byte, so a quest holds at most
									// 255 rewards.
									m_list.success[i].reward_num = m_pResponce[offset];	offset ++;
									if (0 < m_list.success[i].reward_num) {
										m_list.success[i].reward_list = new QuestReward[m_list.success[i].reward_num];
										for (int r = 0; r < m_list.success[i].reward_num; r ++) {
											m_list.success[i].reward_list[r].reward_type = m_pResponce[offset];	++ offset;
											m_list.success[i].reward_list[r].reward = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
										}
										// The first reward is also copied into the quest's own
										// reward_type and reward. With a reward count of 0, these
										// two fields are not assigned here.
										m_list.success[i].reward_type = m_list.success[i].reward_list[0].reward_type;
										m_list.success[i].reward = m_list.success[i].reward_list[0].reward;
									}
									m_list.success[i].type = m_pResponce[offset];	offset ++;
								}
							}
							//失敗
							m_list.failure_nums = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
							// Each failure record is 5 bytes: a 4-byte id and a type byte.
							if (0 < m_list.failure_nums) {
								m_list.failure = new FailureQuest[m_list.failure_nums];
								for (int i = 0; i < m_list.failure_nums; i ++) {
									m_list.failure[i].qid = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
									m_list.failure[i].type = m_pResponce[offset];	offset ++;
								}
							}
							//進行中
							m_list.open_nums = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
							// Each open record takes 90 + 5n bytes: the same 70 + 5n layout as a
							// success record, followed by five 4-byte values for progress_now,
							// progress_end, limit, icon and tab.
							if (0 < m_list.open_nums) {
								m_list.open = new OpenQuest[m_list.open_nums];
								for (int i = 0; i < m_list.open_nums; i ++) {
									m_list.open[i].qid = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
									m_list.open[i].reward_name = Encoding.UTF8.GetString(m_pResponce, offset, 64).TrimEnd(crlf);	offset += 64;
									m_list.open[i].reward_num = m_pResponce[offset];	offset ++;
									if (0 < m_list.open[i].reward_num) {
										m_list.open[i].reward_list = new QuestReward[m_list.open[i].reward_num];
										for (int r = 0; r < m_list.open[i].reward_num; r ++) {
											m_list.open[i].reward_list[r].reward_type = m_pResponce[offset];	++ offset;
											m_list.open[i].reward_list[r].reward = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
										}
										m_list.open[i].reward_type = m_list.open[i].reward_list[0].reward_type;
										m_list.open[i].reward = m_list.open[i].reward_list[0].reward;
									}
									m_list.open[i].type = m_pResponce[offset];	offset ++;
									m_list.open[i].progress_now = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
									m_list.open[i].progress_end = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
									// Zeroed here because these counts arrive only later, after
									// the stage-quest data; if that block is absent they stay 0.
									m_list.open[i].all_num = 0;
									m_list.open[i].local_num = 0;
									m_list.open[i].limit = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
									m_list.open[i].icon = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset)); offset += 4;
									m_list.open[i].tab = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset)); offset += 4;
								}
							}

                            // ステージクエスト情報
                            m_list.stage_quest.happen_nums = 0;
                            m_list.stage_quest.end_quest_id = 0;

                            // Bytes left after the open list mean the reply carries the
                            // stage-quest section. Everything from here to the recipe data is read
                            // only in that case.
                            if (m_pResponce.Length > offset)
                            {
                                m_list.stage_quest.new_quest_id = 0;
                                m_list.stage_quest.quest_info = new Stage.StageQuestInfo();
                                m_list.stage_quest.quest_info.quest_id = 0;
                                m_list.stage_quest.happen_nums = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                offset += 4;
                                if (m_list.stage_quest.happen_nums > 0)
                                {
                                    m_list.stage_quest.happen_info = new Stage.StageQuestInfo[m_list.stage_quest.happen_nums];

                                    // Each happen record is 40 + 12(a + b) bytes for a first
                                    // rewards and b second rewards: nine 4-byte fields (one of
                                    // them skipped), a 4-byte second-reward count, and 12 bytes
                                    // (type, id, num) per reward. One first and two second rewards
                                    // make 76 bytes.
                                    for (int i = 0; i < m_list.stage_quest.happen_nums; ++i)
                                    {
                                        m_list.stage_quest.happen_info[i] = new Stage.StageQuestInfo();
                                        m_list.stage_quest.happen_info[i].quest_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;
                                        m_list.stage_quest.happen_info[i].genre = (Stage.STAGE_GENRE)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;
                                        m_list.stage_quest.happen_info[i].level = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;
                                        m_list.stage_quest.happen_info[i].stage_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;
                                        m_list.stage_quest.happen_info[i].tab_type = (Stage.STAGE_QUEST_TAB_TYPE)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
										offset += 4; // 未使用
                                        offset += 4;
                                        m_list.stage_quest.happen_info[i].icon_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;
										m_list.stage_quest.happen_info[i].order_cnt = 0;	// クライアント側で初期化
										m_list.stage_quest.happen_info[i].clear_cnt = 0;	// クライアント側で初期化
										m_list.stage_quest.happen_info[i].exec_flg = false;	// クライアント側で初期化
                                        m_list.stage_quest.happen_info[i].order_flg = false;// クライアント側で初期化
                                        m_list.stage_quest.happen_info[i].clear_flg = false;// クライアント側で初期化
                                        m_list.stage_quest.happen_info[i].retry_wait = 0;	// クライアント側で初期化
                                        m_list.stage_quest.happen_info[i].time_limit = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;
                                        m_list.stage_quest.happen_info[i].first_reward_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;
                                        
                                        if (m_list.stage_quest.happen_info[i].first_reward_num > 0)
                                        {
                                            m_list.stage_quest.happen_info[i].first_reward_data 
                                                = new Stage.StageQuestRewardData[m_list.stage_quest.happen_info[i].first_reward_num];

                                            for (int j = 0; j < m_list.stage_quest.happen_info[i].first_reward_num; ++j)
                                            {
                                                m_list.stage_quest.happen_info[i].first_reward_data[j] = new Stage.StageQuestRewardData();
                                                m_list.stage_quest.happen_info[i].first_reward_data[j].reward 
                                                    = (Stage.STAGE_QUEST_REWARD)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                                offset += 4;
                                                m_list.stage_quest.happen_info[i].first_reward_data[j].id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                                offset += 4;
                                                m_list.stage_quest.happen_info[i].first_reward_data[j].num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                                offset += 4;
                                            }
                                        }

                                        m_list.stage_quest.happen_info[i].second_reward_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                        offset += 4;

                                        if (m_list.stage_quest.happen_info[i].second_reward_num > 0)
                                        {
                                            m_list.stage_quest.happen_info[i].second_reward_data 
                                                = new Stage.StageQuestRewardData[m_list.stage_quest.happen_info[i].second_reward_num];

                                            for (int j = 0; j < m_list.stage_quest.happen_info[i].second_reward_num; ++j)
                                            {
                                                m_list.stage_quest.happen_info[i].second_reward_data[j] = new Stage.StageQuestRewardData();
                                                m_list.stage_quest.happen_info[i].second_reward_data[j].reward 
                                                    = (Stage.STAGE_QUEST_REWARD)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                                offset += 4;
                                                m_list.stage_quest.happen_info[i].second_reward_data[j].id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                                offset += 4;
                                                m_list.stage_quest.happen_info[i].second_reward_data[j].num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                                offset += 4;
                                            }
                                        }
                                    }
                                }

                                // These three 4-byte values always follow the happen list, even
                                // when happen_nums is 0.
                                m_list.stage_quest.end_quest_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                offset += 4;

                                m_list.stage_quest.time_limit = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                offset += 4;
                                m_list.stage_quest.remain_time = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
                                offset += 4;

								//数量を取得
								for(int i = 0; i < m_list.open_nums; i++)
								{
									// Each open quest gets two big-endian 16-bit values, 4 bytes
									// per quest, in the same order as the open list. Three open
									// quests make this block 12 bytes.
									m_list.open[i].all_num = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, offset));
									offset += 2;
									m_list.open[i].local_num = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, offset));
									offset += 2;
								}
                            }
                            // Requires at least open_nums + 1 bytes left, since each open quest
                            // contributes at least a flag byte; for example, 3 open quests need 4
                            // or more remaining. If the stage-quest branch was skipped, no bytes
                            // remain, so this block is skipped too.
                            if (m_pResponce.Length > offset + m_list.open_nums && m_list.open_nums > 0)
							{
								for(int i = 0; i < m_list.open_nums; ++i)
								{
									int requireCook = m_pResponce[offset];
									// Any nonzero byte counts as true. When it is false, the
									// quest's recipeProgress is not reassigned.
									m_list.open[i].recipe_data.requireCook = (requireCook == 0) ? false : true;
									++offset;
									if(m_list.open[i].recipe_data.requireCook)
									{
										// A count of zero or less reads no pairs and leaves an
										// empty dictionary.
										int progressDataCount = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
										offset += 4;
										m_list.open[i].recipe_data.recipeProgress = new Dictionary<int, int>();
										for(int j = 0; j < progressDataCount; ++j)
										{
											int page = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
											offset += 4;
											int data = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
											offset += 4;

											// A page listed more than once keeps its smallest
											// value: pairs (1, 5) then (1, 3) leave page 1 at 3,
											// and (1, 3) then (1, 5) also leave 3.
											if (m_list.open[i].recipe_data.recipeProgress.ContainsKey(page))
											{
												if (m_list.open[i].recipe_data.recipeProgress[page] > data)
												{
													m_list.open[i].recipe_data.recipeProgress[page] = data;
												}
											}
											else
											{
												m_list.open[i].recipe_data.recipeProgress.Add(page, data);
											}
										}
									}
								}
							}
                        }
					} else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}
			// Reached after success and after each failure path, so a given callback learns the
			// outcome either way.
			if (m_comp_cb_func != null) {
				m_comp_cb_func(m_nErrorCode, ref m_list);
			}
		}
	}
}
