/*
 * Requests the gacha history for one group over HTTP POST and decodes the reply into a reused
 * GachaLogList. The list holds log entries, recipe ids, history limits, rewards and raw dialog
 * bytes. StartAsync sends the 20-byte login key and the group number. CompCallback, registered
 * with the base HttpRequest, parses the big-endian reply and hands the error code and list to the
 * stored callback. The log entries and recipe list are required, while the limits, rewards and
 * dialog are read in that order only while bytes remain.
 */
using UnityEngine;
using NetCore;

namespace IxtaVel
{
	/// <summary>
	/// Filled from a 76-byte record: time, recipe_index and recipe_num as 4-byte ints, then a
	/// 64-byte UTF-8 name with trailing NULs trimmed.
	/// </summary>
	public class GachaLog
	{
		/// <summary>
		/// Read as a signed int and cast, so the bit pattern is kept; a wire value with the top bit
		/// set becomes a uint above 2147483647.
		/// </summary>
		public uint time;
		public int recipe_index;
		public int recipe_num;
		public string name;
	}
	
	public class GachaLogReward			// ★v30で追加
	{
		/// <summary>
		/// Each reward is four big-endian 4-byte ints, 16 bytes in all.
		/// </summary>
		public int type;
		public int id;
		public int num;		// 景品個数
		public int rare;
	}
	
	public class GachaLogList
	{
		public int nums = 0;							// 情報個数
		public GachaLog[] logs = null;					// 情報リスト
		public int recipe_list_num = 0;					// 当たり個数
		public int[] recipe_list = null;				// 当たりレシピ情報リスト
		
		// 以下、v30で追加したもの
		public int max_days = 0;
		public int max_nums = 0;
		public int reward_list_num = 0;
		public GachaLogReward[] reward_list = null;
		/// <summary>
		/// Holds the raw bytes from the reply, not decoded to text. It is null when the reply ends
		/// before this section and empty when its size is 0.
		/// </summary>
		public byte[] dialog;							// ダイアログ表示用html
	}

	public class ReqGetGachaLog : HttpRequest
	{
		// コールバック関数型
		public delegate void CompCbFunc(uint error, GachaLogList list);
		
		private CompCbFunc m_comp_cb_func = null;				// 終了コールバック関数
		/// <summary>
		/// Reused across requests and filled in place; the callback and GetGachaLog return this
		/// same object.
		/// </summary>
		private GachaLogList m_list = new GachaLogList();		// ガチャ履歴


		public ReqGetGachaLog()
		{
		}
		
		/// <summary>
		/// group is sent as a second query parameter after the login key. Returns false while a
		/// request is running or when the query, setup or Run fails.
		/// </summary>
		public bool StartAsync (byte[] loginkey, uint group, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;

			if(IsRun() == false)
			{
				HttpQuery query = new HttpQuery(1024);
				
				query.Start();
				query.AddQueryParam( "loginkey", loginkey, 20);
				query.AddQueryParam( "group", group);
				
				if(query.End() == true)
				{
					m_comp_cb_func = cb_func;
					if(SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_GACHA_LOG), query, crypt, new RequestCompCbFunc(CompCallback), 5*60*1000) == true)
					{
						if(Run() == true)
						{
							m_comp_cb_func = cb_func;

							ret = true;
						}
					}
				}
			}
			
			return ret;
		}
		
		public GachaLogList GetGachaLog()
		{
			return m_list;
		}
		
		// 件数がレスポンスの残りサイズに収まるか確認
		private int CheckCount(int count, int pos, int record_size)
		{
			// Using long prevents overflow in count * record_size. For example, 10 log entries
			// need 760 bytes after pos, or it throws. Counts of 0 or less pass.
			if((count > 0) && ((long)count * record_size > (long)m_pResponce.Length - pos))
			{
				throw new System.IndexOutOfRangeException("count exceeds response size");
			}
			return count;
		}

		/// <summary>
		/// Any exception, including a reply too short for the required sections, becomes error 20.
		/// The callback fires on every path.
		/// </summary>
		private void CompCallback()
		{
			try
			{
				if(m_nStatusCode == HttpStatesCode.STATUS_OK)
				{
					if((m_pResponce != null) && (m_pResponce.Length > 0))
					{
		   				int pos = 0;
		   				char[] trimChars = {(char)0};
		   				
		   				m_nErrorCode = (uint)(System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32(m_pResponce, pos)));
						pos += 4;

		   				if(m_nErrorCode == 0x00000000)		// no error
		   				{
		   					// 当たった情報
							m_list.nums = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
							pos += 4;
							// 76 bytes per log entry.
							CheckCount(m_list.nums, pos, 76);
							
							if(m_list.nums > 0)
							{
								m_list.logs = new GachaLog[m_list.nums];
								
								for(int i=0; i < m_list.nums; ++i)
								{
									m_list.logs[i] = new GachaLog();
									
									m_list.logs[i].time = (uint)System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.logs[i].recipe_index = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.logs[i].recipe_num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.logs[i].name = System.Text.Encoding.UTF8.GetString(m_pResponce, pos, 64).TrimEnd(trimChars);
									pos += 64;
								}
							}
					
							// 当たりリスト取る
							m_list.recipe_list_num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
							pos += 4;
							// The recipe list is read even when there are no log entries, so a
							// successful reply must include its count.
							CheckCount(m_list.recipe_list_num, pos, 4);
							
							if(m_list.recipe_list_num > 0)
							{
								m_list.recipe_list = new int[m_list.recipe_list_num];
								
								for(int i=0; i < m_list.recipe_list_num; ++i)
								{
									m_list.recipe_list[i] = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
								}
							}
							
							// レスポンスに最大履歴数を加えた★v30で追加
							if(m_pResponce.Length > pos)
							{
								// max_days and max_nums are read together once any byte remains,
								// so both 4-byte values must be present.
								m_list.max_days = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
				
								m_list.max_nums = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
							}
							
							// ★v30で追加
							m_list.reward_list_num = 0;
				
							if(m_pResponce.Length > pos)
							{
								m_list.reward_list_num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
								// 16 bytes per reward.
								CheckCount(m_list.reward_list_num, pos, 16);
								
								if(m_list.reward_list_num > 0)
								{
									m_list.reward_list = new GachaLogReward[m_list.reward_list_num];
									
									for(int i=0; i < m_list.reward_list_num; ++i)
									{
										m_list.reward_list[i] = new GachaLogReward();
										
										m_list.reward_list[i].type = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.reward_list[i].id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.reward_list[i].num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.reward_list[i].rare = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
									}
								}
							}
							
							// ★v30で追加 ダイアログ表示用html
							m_list.dialog = null;	
							if(m_pResponce.Length > pos)
							{
								int html_size = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
								// The dialog is length-prefixed, and a size of 0 yields an empty
								// array rather than null.
								CheckCount(html_size, pos, 1);
							
								m_list.dialog = new byte[html_size];
								
								for(int i=0; i < html_size; ++i)
								{
									m_list.dialog[i] = m_pResponce[pos++];
								}
							}
							
		   				}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
		   				// An OK status with an empty body is reported as 0xE000.
		   				m_nErrorCode = 0xE000;
					}
				}
			}
			catch (System.Exception e)
			{
				DebugUtil.LogError("error:" + e.Message);
		   		m_nErrorCode = 20;
			}
			
			// コールバック
			if(m_comp_cb_func != null)
			{
				m_comp_cb_func(m_nErrorCode, m_list);
			}		
		}


		// リクエストコール：ascii文字列を渡す事をサポートするようにする
		public bool StartAsync (string loginkey, uint group, bool crypt = false, CompCbFunc cb_func = null)
		{
			// The buffer is zero-filled, so a short key is padded with zero bytes and a long one
			// is cut to 20 ASCII bytes before the group is passed on.
			byte [] byte_loginkey = new byte[20];
			int len = loginkey.Length;
			if(len > 20)		// ちょっとした安全策（本来はあり得ない）
			{
				len = 20;
			}
			
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, byte_loginkey, 0, len);
			
			return StartAsync(byte_loginkey, group, crypt, cb_func);
		}

	}

}
