/*
 * Sends the quest-end notification as a POST carrying a 20-byte login key, the quest id and an
 * action code, then decodes the binary reply into one ResNotifyStageQuestEnd kept for the life of
 * the request object. The string overload builds the 20-byte key and hands off to the byte
 * overload, which builds the query, registers CompCallback and starts the request. On completion
 * CompCallback reads big-endian 32-bit fields in a fixed order and fills optional trailing
 * sections only while bytes remain. It then passes the error code and the shared result object to
 * the caller's delegate.
 */
using UnityEngine;
using System;
using System.Net;
using System.Text;
using Stage;

namespace IxtaVel
{
	public class ReqNotifyStageQuestEnd : NetCore.HttpRequest
	{
		/// <summary>
		/// Receives the final error code and the same m_data instance that GetResStageQuestEnd
		/// returns; after a failure that object may still hold fields from an earlier or partly
		/// parsed reply.
		/// </summary>
		public delegate void CompCbFunc(uint error, ResNotifyStageQuestEnd res);

		private CompCbFunc						m_comp_cb_func = null;
		/// <summary>
		/// Created once and reused by every call, so each reply overwrites it in place; a caller
		/// holding the reference sees later replies too.
		/// </summary>
		private ResNotifyStageQuestEnd			m_data = new ResNotifyStageQuestEnd();

		public ReqNotifyStageQuestEnd() : base()
		{
		}

		/// <summary>
		/// Returns false without doing anything while a request is running; otherwise true only
		/// when the query closes, setup succeeds and Run starts.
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
					if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.NOTIFY_STAGE_QUEST_END), query, crypt, CompCallback, 300000))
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

		/// <summary>
		/// Returns the shared result object, which is only meaningful after CompCallback has run
		/// with a zero error code.
		/// </summary>
		public ResNotifyStageQuestEnd GetResStageQuestEnd()
		{
			return m_data;
		}

		/// <summary>
		/// A status other than 200 leaves m_nErrorCode unchanged. An empty body sets 57344, and any
		/// exception, such as BitConverter reading past the end of a short body, sets 20. The
		/// delegate is called afterwards in every case.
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

						// Each field is a 4-byte big-endian integer: NetworkToHostOrder converts
						// it to host order and the uint cast keeps its bits, so bytes 00 00 00 05
						// give 5. This first one is the server result, and a non-zero value skips
						// all further parsing.
						m_nErrorCode = ( uint )IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
						offset += 4;

						if(0 == m_nErrorCode)
						{
							// The fixed header of ids, genre rates, satisfy values, power values,
							// NPC values and the boss count moves the offset from 4 to 84 before
							// the first variable-length list.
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
							// Slot 0 is never written and stays zero, and slots 1 to 5 come from
							// the wire. Slot 6 gets 10000 as a default that the optional section
							// further down replaces when present.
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
							// Each boss entry is 8 bytes, so 2 entries move the offset from 84 to
							// 100.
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
							// Reset here so that a reply without the optional retry section does
							// not keep the previous reply's values in the shared m_data.
							m_data.use_item_box = false;
							m_data.retry_data = null;
							m_data.reward_nums = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							// Reward entries are 12 bytes each: kind, id and count.
							if(0 < m_data.reward_nums)
							{
								m_data.reward_data = new StageQuestRewardData[m_data.reward_nums];
								for(int i = 0;i < m_data.reward_nums;i++)
								{
									m_data.reward_data[i] = new StageQuestRewardData();
									m_data.reward_data[i].reward = (STAGE_QUEST_REWARD)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.reward_data[i].id = ( uint )IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									m_data.reward_data[i].num = ( uint )IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
								}
							}
							// From here on each section is optional and is read only when at least
							// one byte remains. A section that starts but is cut short throws,
							// which ends with error code 20.
							if(m_pResponce.Length > offset)
							{
								m_data.stage.genre_rate[6] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
								offset += 4;
							}
							if(m_pResponce.Length > offset)
							{
								// There are four taste entries of six integers each, 96 bytes in
								// all; taste_data and element_flgs are written in place and are
								// not allocated in this method.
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
							}
							// The retry block holds a jewel count and an item count, followed by 8
							// bytes per item.
							if(m_pResponce.Length > offset)
							{
								m_data.retry_data = new StageQuestRetryData();
								m_data.retry_data.jewel = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
								offset += 4;
								m_data.retry_data.item_nums = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
								offset += 4;
								if(0 < m_data.retry_data.item_nums)
								{
									m_data.retry_data.item_datas = new StageQuestRetryItem[m_data.retry_data.item_nums];
									for(int i = 0; i < m_data.retry_data.item_nums; i++)
									{
										m_data.retry_data.item_datas[i] = new StageQuestRetryItem();
										m_data.retry_data.item_datas[i].id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
										offset += 4;
										m_data.retry_data.item_datas[i].num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
										offset += 4;
									}
								}
								// Reads retry_wait, then steps over the next 4 bytes without
								// storing them.
								if(m_pResponce.Length > offset)
								{
									m_data.retry_data.retry_wait = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									offset += 4;
									offset += 4;
								}
								// Any non-zero value sets use_item_box; because the flag was
								// cleared above, it stays false when this field is absent.
								if(m_pResponce.Length > offset)
								{
									int use_item = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, offset ) );
									if(0 != use_item)
									{
										m_data.use_item_box = true;
									}
									offset += 1;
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
		/// ASCII-encodes the string and copies at most its first 20 bytes into a zeroed buffer, so
		/// an 8-character key fills bytes 0 to 7 and leaves 8 to 19 zero. A null string throws here
		/// before any request is made.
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
