/*
 * Three request classes fetch per-user lists from the server: owned furniture, quests and quest
 * progress. Each one posts the loginkey through the inherited HttpRequest setup and registers its
 * private CompCallback, which the base request calls on completion with the inherited status code
 * and response bytes. The body is a big-endian binary stream: a 4-byte error code, a record count,
 * then records read with a running byte offset. Results go into one object created in the
 * constructor and reused by every later request. The optional delegate then receives the error
 * code and that object.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using IxtaVel;
using NetCore;
using Restaurant;

namespace IxtaVel
{
	public class ReqGetPossessionFurnitureList : HttpRequest
	{
		public delegate void CompCbFunc(uint error ,PossessionFurnitureList res);

		private CompCbFunc m_comp_cb_func;
		/// <summary>
		/// Created once and overwritten by each completed request; GetData returns this same
		/// instance, so its contents change when a later request finishes.
		/// </summary>
		private PossessionFurnitureList m_data;

		public ReqGetPossessionFurnitureList()
		{
			m_data = new PossessionFurnitureList();
		}

		/// <summary>
		/// Returns false without sending if this instance already has a request running, or if
		/// building the query, setting up the POST or starting it fails. Returns true only after
		/// Run succeeds. With a null cb_func the result is reachable only through GetData.
		/// </summary>
		public bool StartGetPossessionFurnitureListAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool bRet = false;

			if(IsRun() == false)
			{
				HttpQuery query = new HttpQuery();


				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20u);
				if(query.End() == true)
				{
					m_comp_cb_func = cb_func;

					if(SetupPostRequest(	ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_POSSESSION_FURNITURE_LIST),
											query,
											crypt,
											CompCallback, 300000
										) == true)
					{
						if(Run() == true)
						{
							m_comp_cb_func = cb_func;
							bRet = true;
						}
					}
				}
			}
			return(bRet);
		}

		public PossessionFurnitureList GetData() {
			return m_data;
		}

		/// <summary>
		/// Only an HTTP 200 with a non-empty body is parsed. An empty body sets FAIL, and any other
		/// status leaves m_nErrorCode as this method found it. Any exception while parsing, such as
		/// a read past the end of the buffer, is logged and becomes error code 20. The callback
		/// runs in every case, so it may receive a partly filled m_data together with a non-success
		/// code.
		/// </summary>
		private void CompCallback()
		{
			try
			{

				if(m_nStatusCode == 200)
				{
					if(m_pResponce != null && m_pResponce.Length > 0)
					{
						int idx = 0;
						// BitConverter reads in host order and NetworkToHostOrder flips the value,
						// so the wire format is big-endian; idx advances by each field's width.
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

						if(m_nErrorCode == (int)COMMON_ERROR_CODE.SUCCESS)
						{
							// Marshal.SizeOf of a uint is 4. The check that follows multiplies as
							// long so a huge count can't overflow int: total_num 3 needs 15 bytes
							// after this 8-byte header, and a shorter body throws before anything
							// is allocated.
							m_data.total_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += Marshal.SizeOf(m_data.total_num);
							// 1件あたり5バイト
							if ((long)m_data.total_num * 5 > m_pResponce.Length - idx) {
								throw new ArgumentOutOfRangeException("total_num");
							}
							if (m_data.total_num > 0) {
								m_data.list = new PossessionFurnitureData[m_data.total_num];
								for(int i = 0; i < (int)m_data.total_num; ++i) {
									m_data.list[i] = new PossessionFurnitureData();
									// idx advances by Marshal.SizeOf of each field, which matches
									// the 5-byte check only while item_id and stack stay 2-byte
									// types and buy_flag stays one byte.
									m_data.list [i].item_id = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += Marshal.SizeOf(m_data.list[i].item_id);
									m_data.list [i].stack = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += Marshal.SizeOf(m_data.list[i].stack);
									m_data.list [i].buy_flag = m_pResponce[idx];	idx += Marshal.SizeOf(m_data.list[i].buy_flag);

								}
							}
						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = (uint)COMMON_ERROR_CODE.FAIL;
					}
				}
			}
			catch(Exception e)
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}
			
			if(m_comp_cb_func != null)
			{
				m_comp_cb_func(m_nErrorCode, m_data);
			}
		}
	}


	public class ReqGetQuestList : HttpRequest
	{
		/// <summary>
		/// The list is passed by ref, so a handler's assignments to the parameter write through to
		/// m_list.
		/// </summary>
		public delegate void CompCbFunc(uint error, ref QuestInfoList list);
		private CompCbFunc m_comp_cb_func;
		private QuestInfoList m_list;


		public ReqGetQuestList()
		{
			m_list = new QuestInfoList();
		}

		public bool StartAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool bRet = false;

			if (IsRun() == false)
			{
				HttpQuery query = new HttpQuery();


				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20u);
				if (query.End() == true)
				{
					m_comp_cb_func = cb_func;

					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_QUEST_LIST_6),
						query,
						crypt,
						CompCallback, 300000
					) == true)
					{
						if (Run() == true)
						{
							m_comp_cb_func = cb_func;
							bRet = true;
						}
					}
				}
			}
			return (bRet);
		}

		public QuestInfoList GetQuestList()
		{
			return(m_list);
		}

		/// <summary>
		/// After the count come the fixed quest records with their reward lists, then a block of
		/// two shorts per quest, then an optional recipe-progress block. Each block is read for
		/// every quest before the next block starts, so entry i of each block belongs to quest i.
		/// </summary>
		private void CompCallback()
		{
			try
			{

				if (m_nStatusCode == 200)
				{
					if (m_pResponce != null && m_pResponce.Length > 0)
					{
						int idx = 0;
						char[] tmp = new char[1];

						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
						idx += 4;
						if (m_nErrorCode == (int)COMMON_ERROR_CODE.SUCCESS)
						{
							// The minimum of 31 is 11 bytes before the rewards, 16 bytes of
							// progress, icon and tab, and the 4 bytes per quest in the later
							// short-pair block. Rewards add 5 bytes each and aren't counted, so a
							// short body can still throw inside the loop.
							m_list.nums = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

							// 1件あたり最低31バイト
							if ((long)m_list.nums * 31 > m_pResponce.Length - idx)
							{
								throw new ArgumentOutOfRangeException("nums");
							}

							if(m_list.nums > 0)
							{
								m_list.infos = new QuestInfo[m_list.nums];

								for (int i = 0; i < m_list.nums; ++i)
								{
									m_list.infos[i].qid = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].type = m_pResponce[idx];	idx += 1;
									m_list.infos[i].limit = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].status = m_pResponce[idx];	idx += 1;
									m_list.infos[i].reward_num = m_pResponce[idx];	idx += 1;
									// reward_num is one byte, so there are at most 255 rewards,
									// each a 1-byte type followed by a 4-byte value.
									if(m_list.infos[i].reward_num > 0) {
										m_list.infos[i].reward_list = new QuestReward[m_list.infos[i].reward_num];
										for(int j = 0 ; j < m_list.infos[i].reward_num; ++j) {
											m_list.infos[i].reward_list[j].reward_type = m_pResponce[idx];	idx += 1;
											m_list.infos[i].reward_list[j].reward = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
										}
										// バージョンアップ対応
										m_list.infos[i].reward_type = m_list.infos[i].reward_list [0].reward_type;
										// The single reward_type and reward fields mirror the
										// first list entry. With reward_num 0, neither they nor
										// reward_list are set here.
										m_list.infos[i].reward = m_list.infos[i].reward_list [0].reward;
									}
									m_list.infos[i].progress_now = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].progress_end = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

									m_list.infos[i].icon = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].tab = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
								}

								for(int i = 0 ; i < m_list.nums ; ++i) {
									m_list.infos[i].all_num = (short)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].local_num = (short)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
								}

								// レシピ進捗情報
								if (m_pResponce.Length > (idx + (int)m_list.nums))
								{
									// This block is read only when more than nums bytes remain.
									// For each quest it holds a flag byte and, if the flag is
									// non-zero, a 4-byte count followed by that many (recipe_id,
									// count) pairs of 8 bytes. For a duplicate recipe id the
									// smallest count is kept: (7,5) then (7,3) stores 3, and (7,3)
									// then (7,5) also keeps 3.
									for (int i = 0; i < m_list.nums; ++i)
									{
										int recipe_from_db = m_pResponce[idx];
										m_list.infos[i].recipe_data.requireCook = (recipe_from_db != 0) ? true : false;
										++idx;

										// recipeProgress is created only for quests whose flag is
										// set; for the others this parse doesn't assign it.
										if (m_list.infos[i].recipe_data.requireCook == true)
										{
											// レシピ数分
											int num = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
											idx += 4;
											m_list.infos[i].recipe_data.recipeProgress = new Dictionary<int, int>();
											for (int r = 0; r < num; ++r)
											{
												int recipe_id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
												idx += 4;
												int count = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
												idx += 4;
												if (m_list.infos[i].recipe_data.recipeProgress.ContainsKey(recipe_id))
												{
													if (m_list.infos[i].recipe_data.recipeProgress[recipe_id] > count)
													{
														m_list.infos[i].recipe_data.recipeProgress[recipe_id] = count;
													}
												}
												else
												{
													m_list.infos[i].recipe_data.recipeProgress.Add(recipe_id, count);
												}
											}
										}
									}
								}
							}

						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = (uint)COMMON_ERROR_CODE.FAIL;
					}
				}
			}
			catch (Exception e)
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}

			if (m_comp_cb_func != null)
			{
				m_comp_cb_func(m_nErrorCode, ref m_list);
			}
		}
	}



	public class ReqGetQuestProgress : HttpRequest
	{
		public delegate void CompCbFunc(uint error, ref QuestProgressList list);
		private CompCbFunc m_comp_cb_func;
		private QuestProgressList m_list;


		public ReqGetQuestProgress()
		{
			m_list = new QuestProgressList();
		}

		public bool StartAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool bRet = false;

			if (IsRun() == false)
			{
				HttpQuery query = new HttpQuery();


				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20u);
				if (query.End() == true)
				{
					m_comp_cb_func = cb_func;

					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_QUEST_PROGRESS_6),
						query,
						crypt,
						CompCallback, 300000
					) == true)
					{
						if (Run() == true)
						{
							m_comp_cb_func = cb_func;
							bRet = true;
						}
					}
				}
			}
			return (bRet);
		}

		public QuestProgressList GetQuestProgress()
		{
			return(m_list);
		}

		private void CompCallback()
		{
			try
			{
				if (m_nStatusCode == 200)
				{
					if (m_pResponce != null && m_pResponce.Length > 0)
					{
						int idx = 0;

						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
						idx += 4;
						if (m_nErrorCode == (int)COMMON_ERROR_CODE.SUCCESS)
						{
							// Each record here is a fixed 16 bytes: qid, progress_now and
							// progress_end as 4-byte ints, then all_num and local_num as shorts.
							// The size check therefore covers the whole record block; nums 2 needs
							// 32 bytes after the count.
							m_list.nums = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
							
							// 1件あたり16バイト
							if ((long)m_list.nums * 16 > m_pResponce.Length - idx)
							{
								throw new ArgumentOutOfRangeException("nums");
							}

							if(m_list.nums > 0)
							{
								m_list.infos = new QuestProgress[m_list.nums];

								for (int i = 0; i < m_list.nums; ++i)
								{
									m_list.infos[i].qid = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].progress_now = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].progress_end = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

									m_list.infos[i].all_num = (short)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].local_num = (short)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
								}

								// レシピ進捗情報
								if (m_pResponce.Length > (idx + (int)m_list.nums))
								{
									// Same layout and smallest-count rule for duplicate recipe ids
									// as in the quest-list recipe block.
									for (int i = 0; i < m_list.nums; ++i)
									{
										int recipe_from_db = m_pResponce[idx];
										m_list.infos[i].recipe_data.requireCook = (recipe_from_db != 0) ? true : false;
										++idx;

										if (m_list.infos[i].recipe_data.requireCook == true)
										{
											// レシピ数分
											int num = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
											idx += 4;
											m_list.infos[i].recipe_data.recipeProgress = new Dictionary<int, int>();
											for (int r = 0; r < num; ++r)
											{
												int recipe_id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
												idx += 4;
												int count = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
												idx += 4;
												if (m_list.infos[i].recipe_data.recipeProgress.ContainsKey(recipe_id))
												{
													if (m_list.infos[i].recipe_data.recipeProgress[recipe_id] > count)
													{
														m_list.infos[i].recipe_data.recipeProgress[recipe_id] = count;
													}
												}
												else
												{
													m_list.infos[i].recipe_data.recipeProgress.Add(recipe_id, count);
												}
											}
										}
									}
								}
							}

						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = (uint)COMMON_ERROR_CODE.FAIL;
					}
				}
			}
			catch (Exception e)
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}

			if (m_comp_cb_func != null)
			{
				m_comp_cb_func(m_nErrorCode, ref m_list);
			}
		}
	}
}
