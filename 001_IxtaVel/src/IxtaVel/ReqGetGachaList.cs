/*
 * Requests the gacha list over HTTP POST and decodes the binary reply into a GachaInfoList that
 * also carries jewel balances, layout entries, tab entries and per-tab odds flags. StartAsync
 * sends a 20-byte login key, and the string overload packs an ASCII key into one. CompCallback,
 * registered with the base HttpRequest, parses the reply and passes the error code and list to the
 * stored callback. The reply begins with a big-endian status word and a required fixed section.
 * Later sections are read one after another only while bytes remain, so a shorter reply leaves
 * them at their reset values.
 */
using UnityEngine;
using NetCore;

namespace IxtaVel
{
	// ガチャ情報
	public class GachaInfo
	{
		/// <summary>
		/// Filled from one 101-byte record in this order: two 4-byte ints, a 64-byte UTF-8 name,
		/// seven more 4-byte ints and a flag byte.
		/// </summary>
		public int id;
		public int tab_id;
		/// <summary>
		/// Only trailing NUL characters are trimmed, so a NUL in the middle is kept along with
		/// whatever follows it.
		/// </summary>
		public string name;
		public int use_jewel;
		public int use_item;
		public int have_item;
		public int item_id;
		public int tex_id;
		public int bg_tex_id;
		public int remain_nums;
		/// <summary>
		/// True only when the record's byte is exactly 1.
		/// </summary>
		public bool free;
	}
	
	// ガチャガチャ用レイアウト情報
	public class GachaLayoutInfo
	{
		/// <summary>
		/// Decoded from a 22-byte record: a 4-byte id, a type byte, four 16-bit values, a size
		/// byte, a 4-byte value, then colour and anchor bytes.
		/// </summary>
		public int id;
		public GACHA_LAYOUT_TYPE type;
		/// <summary>
		/// Position and dimensions are read as signed 16-bit values and widened to int, so they
		/// range from -32768 to 32767.
		/// </summary>
		public int pos_x;
		public int pos_y;
		public int width;
		public int height;
		public int size;
		public int value;
		public byte col_r;
		public byte col_g;
		public byte col_b;
		public byte anchor;
	}
	
	// ガチャガチャ用タブ情報
	public class GachaTabInfo
	{
		/// <summary>
		/// Each tab comes from three big-endian 4-byte ints, 12 bytes in all.
		/// </summary>
		public int tab_id;
		public int group_id;
		public int tex_id;
	}

	// ガチャ一覧
	public class GachaInfoList
	{
		public int nums = 0;							// 情報個数
		public GachaInfo[] infos = null;				// 情報リスト
		public string comment;							// コメント
		public int have_jewel = 0;						// 所持宝石数
		public int have_jewel_free = 0;					// 所持宝石数（買った分の宝石）
		/// <summary>
		/// Set from a single byte, and only 1 gives true.
		/// </summary>
		public bool disp_odds_f = false;
		
		// 追加表示情報
		public int yell_point = 0;
		/// <summary>
		/// Length of layout_infos when greater than 0, and 0 when the reply ends before the layout
		/// section.
		/// </summary>
		public int layout_num = 0;
		public GachaLayoutInfo[] layout_infos = null;
		public int tab_num = 0;							// タブ数
		public GachaTabInfo[] tab_infos = null;			// タブ情報リスト
		public int tab_layout_num = 0;					// タブによって変わるレイアウト数
		public GachaLayoutInfo[] tab_layout_infos = null;	// タブによって変わるレイアウト情報リスト
		/// <summary>
		/// Empty string when the reply ends before this 128-byte field.
		/// </summary>
		public string empty_comment;
		/// <summary>
		/// Number of entries in disp_tab_odds_infos, one byte each on the wire. It is 0, with a
		/// null array, when the section is absent.
		/// </summary>
		public int disp_tab_odds_num;
		public bool[] disp_tab_odds_infos;
	}


	public class ReqGetGachaList : HttpRequest
	{
		// コールバック関数型
		public delegate void CompCbFunc(uint error, GachaInfoList list);
		
		private CompCbFunc m_comp_cb_func = null;				// 終了コールバック関数
		/// <summary>
		/// Reused across requests and filled in place; GetGachaList and the callback both return
		/// this same object.
		/// </summary>
		private GachaInfoList m_list = new GachaInfoList();		// ガチャ一覧


		public ReqGetGachaList()
		{
		}
		
		/// <summary>
		/// Returns false while IsRun reports a request in flight, or when the query, setup or Run
		/// fails. The callback is kept once the query is finished, even if setup or Run then fails.
		/// </summary>
		public bool StartAsync (byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			bool ret = false;

			if(IsRun() == false)
			{
				HttpQuery query = new HttpQuery(1024);
				
				query.Start();
				query.AddQueryParam( "loginkey", loginkey, 20);
				if(query.End() == true)
				{
					m_comp_cb_func = cb_func;
					if(SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_GACHA_LIST), query, crypt, new RequestCompCbFunc(CompCallback), 5*60*1000) == true)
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
		
		public GachaInfoList GetGachaList()
		{
			return m_list;
		}
		
		// 件数がレスポンスの残りサイズに収まるか確認
		private int CheckCount(int count, int pos, int record_size)
		{
			// Using long keeps count * record_size from overflowing int. For example, 1000 layout
			// entries of 22 bytes need 22000 bytes, and if fewer remain it throws, which
			// CompCallback turns into error 20. Counts of 0 or less pass.
			if((count > 0) && ((long)count * record_size > (long)m_pResponce.Length - pos))
			{
				throw new System.IndexOutOfRangeException("count exceeds response size");
			}
			return count;
		}

		/// <summary>
		/// Decoding is positional: pos walks the buffer, and each section starts where the previous
		/// one ended, so the sections must be read in this order. Any exception, including a read
		/// past the end of the fixed section, becomes error 20. The callback fires on every path
		/// with the partly filled list.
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
		   				int temp;
		   				// Used to strip the zero padding from the fixed-width UTF-8 strings below.
		   				char[] trimChars = {(char)0};
		   				
						m_nErrorCode = (uint)(System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32(m_pResponce, pos)));
						pos += 4;

		   				if(m_nErrorCode == 0)		// no error
		   				{
		   					// ガチャ情報
							m_list.nums = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
							pos += 4;
							// 101 bytes per gacha record, matching the fields read in the loop.
							CheckCount(m_list.nums, pos, 101);
							
							if(m_list.nums > 0)
							{
								m_list.infos = new GachaInfo[m_list.nums];
								
								
								for(int i=0; i < m_list.nums; ++i)
								{
									m_list.infos[i] = new GachaInfo();
									
									m_list.infos[i].id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].tab_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].name = System.Text.Encoding.UTF8.GetString(m_pResponce, pos, 64).TrimEnd(trimChars);
									pos += 64;
									
									m_list.infos[i].use_jewel = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].use_item = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].have_item = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].item_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].tex_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].bg_tex_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].remain_nums = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
				   					temp = m_pResponce[pos++];
									if(temp == 1)
									{
										m_list.infos[i].free = true;
									}
									else
									{
										m_list.infos[i].free = false;
									}
								}
							}
							
							// The comment, jewel counts, odds flag and yell point are read
							// unconditionally, even when nums is 0. A successful reply must
							// contain them, or decoding fails with error 20.
							m_list.comment = System.Text.Encoding.UTF8.GetString(m_pResponce, pos, 128).TrimEnd(trimChars);
							pos += 128;
							
							m_list.have_jewel = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
							pos += 4;
							
							m_list.have_jewel_free = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
							pos += 4;
							
		   					temp = m_pResponce[pos++];
							if(temp == 1)
							{
								m_list.disp_odds_f = true;
							}
							else
							{
								m_list.disp_odds_f = false;
							}		

							m_list.yell_point = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
							pos += 4;
							
							// Each optional section resets its count first and is read only if
							// unread bytes remain. For example, a reply that ends right after the
							// tab list leaves tab_layout_num 0, empty_comment empty and the odds
							// flags null.
							m_list.layout_num = 0;
				
							if(m_pResponce.Length > pos)
							{
								// レイアウト数
								m_list.layout_num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
								// 22 bytes per layout entry: id 4, type 1, four shorts 8, size 1,
								// value 4, then colour and anchor 4.
								CheckCount(m_list.layout_num, pos, 22);
				
								if(m_list.layout_num > 0)
								{
									// 情報格納
									m_list.layout_infos = new GachaLayoutInfo[m_list.layout_num];
									
							
									for(int i=0; i < m_list.layout_num; ++i)
									{
										m_list.layout_infos[i] = new GachaLayoutInfo();
										
										m_list.layout_infos[i].id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.layout_infos[i].type = (GACHA_LAYOUT_TYPE)(m_pResponce[pos++]);
										
										m_list.layout_infos[i].pos_x = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.layout_infos[i].pos_y = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.layout_infos[i].width = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.layout_infos[i].height = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.layout_infos[i].size = m_pResponce[pos++];
										m_list.layout_infos[i].value = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.layout_infos[i].col_r = m_pResponce[pos++];
										m_list.layout_infos[i].col_g = m_pResponce[pos++];
										m_list.layout_infos[i].col_b = m_pResponce[pos++];
										m_list.layout_infos[i].anchor = m_pResponce[pos++];
										
									}
								}
							}
							
							
							// v30で追加
							// ガチャ中のタブリスト
													
							m_list.tab_num = 0;
				
							if(m_pResponce.Length > pos)
							{
								// タブ数
								m_list.tab_num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
								// 12 bytes per tab: tab id, group id and texture id.
								CheckCount(m_list.tab_num, pos, 12);
								
								if(m_list.tab_num > 0)
								{
									// タブ情報格納
									m_list.tab_infos = new GachaTabInfo[m_list.tab_num];
									
							
									for(int i=0; i < m_list.tab_num; ++i)
									{
										m_list.tab_infos[i] = new GachaTabInfo();
										
										m_list.tab_infos[i].tab_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.tab_infos[i].group_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.tab_infos[i].tex_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
									}
								}
							}
							
							
							
							m_list.tab_layout_num = 0;
				
							if(m_pResponce.Length > pos)
							{
								// レイアウト数
								m_list.tab_layout_num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
								// Same 22-byte layout format as the first list, stored separately
								// in tab_layout_infos.
								CheckCount(m_list.tab_layout_num, pos, 22);
				
								if(m_list.tab_layout_num > 0)
								{
									// 情報格納
									m_list.tab_layout_infos = new GachaLayoutInfo[m_list.tab_layout_num];
									
							
									for(int i=0; i < m_list.tab_layout_num; ++i)
									{
										m_list.tab_layout_infos[i] = new GachaLayoutInfo();
										
										m_list.tab_layout_infos[i].id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.tab_layout_infos[i].type = (GACHA_LAYOUT_TYPE)(m_pResponce[pos++]);
										
										m_list.tab_layout_infos[i].pos_x = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.tab_layout_infos[i].pos_y = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.tab_layout_infos[i].width = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.tab_layout_infos[i].height = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
										pos += 2;
										m_list.tab_layout_infos[i].size = m_pResponce[pos++];
										m_list.tab_layout_infos[i].value = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
										m_list.tab_layout_infos[i].col_r = m_pResponce[pos++];
										m_list.tab_layout_infos[i].col_g = m_pResponce[pos++];
										m_list.tab_layout_infos[i].col_b = m_pResponce[pos++];
										m_list.tab_layout_infos[i].anchor = m_pResponce[pos++];
										
									}
								}
							}
							
							
							m_list.empty_comment = string.Empty;
							// Once any byte remains, a full 128 bytes are decoded. A reply with
							// fewer bytes left throws and ends as error 20.
							if(m_pResponce.Length > pos)
							{
								// メッセージ情報
								m_list.empty_comment = System.Text.Encoding.UTF8.GetString(m_pResponce, pos, 128).TrimEnd(trimChars);
								pos += 128;
							}
							
							m_list.disp_tab_odds_num = 0;
							m_list.disp_tab_odds_infos = null;
							if(m_pResponce.Length > pos)
							{
								// One byte per flag follows, and only a byte of 1 counts as true.
								m_list.disp_tab_odds_num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
								pos += 4;
								CheckCount(m_list.disp_tab_odds_num, pos, 1);
								
								if(m_list.disp_tab_odds_num > 0)
								{
									// 情報格納
									m_list.disp_tab_odds_infos = new bool[m_list.disp_tab_odds_num];
						
									for(int i=0; i < m_list.disp_tab_odds_num; ++i)
									{
										temp = m_pResponce[pos++];
										if(temp == 1)
										{
											m_list.disp_tab_odds_infos[i] = true;
										}
										else
										{
											m_list.disp_tab_odds_infos[i] = false;
										}
									}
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
			
			if(m_comp_cb_func != null)
			{
				m_comp_cb_func(m_nErrorCode, m_list);
			}		
		}	


		// リクエストコール：ascii文字列を渡す事をサポートするようにする
		public bool StartAsync (string loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			// The buffer is zero-filled, so shorter keys are padded with zeros and longer ones are
			// cut to 20 characters. Each character is ASCII-encoded to one byte.
			byte [] byte_loginkey = new byte[20];
			int len = loginkey.Length;
			if(len > 20)		// ちょっとした安全策（本来はあり得ない）
			{
				len = 20;
			}
			
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, byte_loginkey, 0, len);
			
			return StartAsync(byte_loginkey, crypt, cb_func);
		}

	}

}
