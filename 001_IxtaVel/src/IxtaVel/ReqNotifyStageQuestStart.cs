/*
 * Sends the quest-start notification (login key, quest id and action) and decodes the reply into
 * one reused ResNotifyStageQuestStart holding the stage, its bosses and the clear conditions. The
 * two-argument byte overload supplies STAGE_QUEST_ACTION_ORDER, and the string overload builds a
 * 20-byte key; both lead to the full byte overload, which starts the POST with CompCallback as
 * completion. CompCallback walks the body with one running offset: stage header, boss list,
 * condition list, then a second per-boss pass that adds more boss fields. Optional genre and taste
 * sections that also cover every boss follow, and the caller's delegate is called last.
 */
using UnityEngine;
using System;
using System.Net;
using System.Text;
using Stage;

namespace IxtaVel
{
	/// <summary>
	/// Reply payload. boss_nums and cond_nums hold the counts read from the wire, and boss_data and
	/// cond_data are null when those counts are zero.
	/// </summary>
	public class ResNotifyStageQuestStart
	{
		public StageData					stage;
		public uint							boss_nums;
		public StageBossData[]				boss_data;
		public uint							cond_nums;
		public StageQuestClearCond[]		cond_data;
	}

	public class ReqNotifyStageQuestStart : NetCore.HttpRequest
	{
		/// <summary>
		/// Called with the final error code and the shared m_data, whether parsing finished,
		/// stopped at a non-zero server code or failed partway.
		/// </summary>
		public delegate void CompCbFunc(uint error, ResNotifyStageQuestStart res);

		private CompCbFunc						m_comp_cb_func = null;
		/// <summary>
		/// A single instance for the life of the request object; every reply is decoded into it,
		/// and GetResStageQuestStart returns this same reference.
		/// </summary>
		private ResNotifyStageQuestStart		m_data = new ResNotifyStageQuestStart();

		public ReqNotifyStageQuestStart() : base()
		{
		}

		/// <summary>
		/// Shorthand that always sends STAGE_QUEST_ACTION_ORDER as the action.
		/// </summary>
		public bool StartAsync(byte[] loginkey, uint quest_id, bool crypt = false, CompCbFunc cb_func = null)
		{
			return StartAsync(loginkey, quest_id, Stage.STAGE_QUEST_ACTION.STAGE_QUEST_ACTION_ORDER, crypt, cb_func);
		}

		/// <summary>
		/// Returns false without doing anything while a request is running; otherwise true only if
		/// the query closes, setup succeeds and Run starts.
		/// </summary>
		public bool StartAsync(byte[] loginkey, uint quest_id, Stage.STAGE_QUEST_ACTION action, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;
			if(false == IsRun())
			{
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				query.AddQueryParam("loginkey" , loginkey, 20);
				query.AddQueryParam("quest_id",  quest_id);
				query.AddQueryParam("action",  (uint)action);
				if(true == query.End())
				{
					this.m_comp_cb_func = cb_func;
					// The delegate is stored before setup and stored again once Run succeeds, both
					// times with the same value.
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.NOTIFY_STAGE_QUEST_START), query, crypt, CompCallback, 300000))
					{
						if(Run())
						{
							this.m_comp_cb_func = cb_func;
							ret = true;
						}
					}
				}
			}
			return ret;
		}

		public ResNotifyStageQuestStart GetResStageQuestStart()
		{
			return m_data;
		}

		/// <summary>
		/// If the status is not 200, nothing is parsed and m_nErrorCode stays unchanged. An empty
		/// body gives 57344, and any exception, including a read past the buffer's end, gives 20.
		/// The delegate is invoked afterwards in each case.
		/// </summary>
		private void CompCallback()
		{
			try
			{
				if(200 == m_nStatusCode)
				{
					if(null != m_pResponce && 0 < m_pResponce.Length)
					{
						int offset = 0;

						// Every field is a big-endian 32-bit integer. This leading one is the
						// server result, and only zero lets parsing continue.
						m_nErrorCode = ( uint )IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
						offset += 4;

						if(0 == m_nErrorCode)
						{
							// A new StageData is built for each reply; its header through
							// boss_info_num ends at offset 84.
							m_data.stage = new StageData();
							m_data.stage.stage_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.genre = (STAGE_GENRE)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.level = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.icon_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.wall_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.flame_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							// Index 0 stays zero and 1 to 5 are read. Index 6 defaults to 10000
							// until the optional section after the second boss pass overwrites it.
							m_data.stage.genre_rate = new uint[7];
							m_data.stage.genre_rate[1] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.genre_rate[2] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.genre_rate[3] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.genre_rate[4] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.genre_rate[5] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.genre_rate[6] = 10000;
							m_data.stage.satisfy_max = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.satisfy_low = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.satisfy_hight = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.power_rate = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.power_start = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.power_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.npc_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.npc_rate = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.boss_info_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							// Each boss appearance entry is 8 bytes: boss id and appear count.
							if(0 < m_data.stage.boss_info_num)
							{
								m_data.stage.boss_info = new StageBossAppearInfo[m_data.stage.boss_info_num];
								for(int i = 0;i < m_data.stage.boss_info_num;i++)
								{
									m_data.stage.boss_info[i] = new StageBossAppearInfo();
									m_data.stage.boss_info[i].boss_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.stage.boss_info[i].appear_cnt = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
								}
							}
							m_data.stage.npc_male_rate = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							m_data.stage.npc_data_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							// Each NPC entry is 16 bytes: sex, hair, face and body.
							if(0 < m_data.stage.npc_data_num)
							{
								m_data.stage.npc_data = new StageNPCData[m_data.stage.npc_data_num];
								for(int i = 0;i < m_data.stage.npc_data_num;i++)
								{
									m_data.stage.npc_data[i] = new StageNPCData();
									m_data.stage.npc_data[i].sex = (NPC_SEX)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.stage.npc_data[i].hair_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.stage.npc_data[i].face_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.stage.npc_data[i].body_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
								}
							}
							// Each boss record here is 14 integers, or 56 bytes: id, five genre
							// rates, three satisfy values, eat count, idol, hair, face and body.
							// With 2 bosses the list spans 112 bytes after the count.
							m_data.boss_nums = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							// Cleared first so that a reply with zero bosses does not keep the
							// previous reply's array.
							m_data.boss_data = null;
							if(0 < m_data.boss_nums)
							{
								m_data.boss_data = new StageBossData[m_data.boss_nums];
								for(int i = 0;i < m_data.boss_nums;i++)
								{
									m_data.boss_data[i] = new StageBossData();
									m_data.boss_data[i].boss_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].genre_rate = new uint[7];
									m_data.boss_data[i].genre_rate[1] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].genre_rate[2] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].genre_rate[3] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].genre_rate[4] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].genre_rate[5] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].genre_rate[6] = 10000;
									m_data.boss_data[i].satisfy_max = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].satisfy_low = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].satisfy_hight = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].eat_count = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].idol_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].hair_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].face_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.boss_data[i].body_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
								}
							}
							m_data.cond_nums = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							// Cleared for the same reason as boss_data; each condition that
							// follows is 20 bytes: code, three params and validate_flg.
							m_data.cond_data = null;
							if(0 < m_data.cond_nums)
							{
								m_data.cond_data = new StageQuestClearCond[m_data.cond_nums];
								for(int i = 0;i < m_data.cond_nums;i++)
								{
									m_data.cond_data[i] = new StageQuestClearCond();
									m_data.cond_data[i].condition = (SRAGE_QUEST_CONDITION)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.cond_data[i].param00 = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.cond_data[i].param01 = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.cond_data[i].param02 = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.cond_data[i].validate_flg = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
								}
							}
							// A second pass over the same bosses in the same order, placed after
							// the condition list, so the boss_data entries must already exist from
							// the first pass. Each entry takes 28 bytes: sex, message_id and
							// boredom_rate are stored, and the last 16 bytes are stepped over
							// unread.
							if(0 < m_data.boss_nums)
							{
								for(int i = 0;i < m_data.boss_nums;i++)
								{
									m_data.boss_data[i].sex = (NPC_SEX)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.boss_data[i].message_id = ( uint )IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.boss_data[i].boredom_rate = ( uint )IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									offset += 4;
									offset += 4;
									offset += 4;
									offset += 4;
								}
							}
							// This section is read only if bytes remain: one stage value, then one
							// value per boss in boss_data order, so with 3 bosses it is 16 bytes.
							if(m_pResponce.Length > offset)
							{
								m_data.stage.genre_rate[6] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
								offset += 4;
								// With zero bosses boss_data is null, but the loop body never
								// runs, so the array is not touched.
								for(int i = 0;i < m_data.boss_nums;i++)
								{
									m_data.boss_data[i].genre_rate[6] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
								}
							}
							// The optional taste section is 96 bytes for the stage (four entries
							// of taste_param, recipe_id and four flags), then another 96 per boss;
							// with 2 bosses it totals 288 bytes. These arrays are filled in place
							// and are not allocated here.
							if(m_pResponce.Length > offset)
							{
								for(int i = 0; i < 4; i++)
								{
									m_data.stage.taste_data[i].taste_param = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									m_data.stage.taste_data[i].recipe_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;
									for(int j = 0; j < 4; j++)
									{
										m_data.stage.taste_data[i].element_flgs[j] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
										offset += 4;
									}
								}
								if(0 < m_data.boss_nums)
								{
									for(int i = 0;i < m_data.boss_nums;i++)
									{
										for(int j = 0; j < 4; j++)
										{
											m_data.boss_data[i].taste_data[j].taste_param = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
											offset += 4;
											m_data.boss_data[i].taste_data[j].recipe_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
											offset += 4;
											for(int k = 0; k < 4; k++)
											{
												m_data.boss_data[i].taste_data[j].element_flgs[k] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
												offset += 4;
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
						m_nErrorCode  = 57344;
					}
				}
			}
			catch ( Exception e ) 
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}

			if( null != m_comp_cb_func )
			{
				m_comp_cb_func(m_nErrorCode, m_data);
			}
		}

		/// <summary>
		/// Copies at most 20 ASCII-encoded bytes into a zeroed 20-byte buffer, so a shorter key is
		/// followed by zeros; a null string throws before any request starts.
		/// </summary>
		public bool StartAsync(string loginkey, uint quest_id, Stage.STAGE_QUEST_ACTION action, bool crypt = false, CompCbFunc cb_func = null)
		{
			byte[] login_key = new byte[20];
			int nLen = loginkey.Length;
			if(nLen > 20)
			{
				nLen = 20;
			}
			Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey),0 ,login_key,0,nLen);
			return StartAsync(login_key, quest_id, action, crypt, cb_func);
		}

	}

}
