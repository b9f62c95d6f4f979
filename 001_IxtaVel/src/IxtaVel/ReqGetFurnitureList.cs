/*
 * Fetches a furniture catalogue over HTTP POST and decodes the binary reply into one reused
 * FurnitureInfoList. A caller starts the request with StartAsync, passing either a 20-byte login
 * key or an ASCII string that is packed into one. The base HttpRequest then invokes CompCallback,
 * which reads a 4-byte status word, then fixed 52-byte records, then two optional per-item tail
 * blocks, with every multi-byte integer in big-endian order. The error code and list reach the
 * caller through the stored callback, and the same list object can also be read through
 * GetFurnitureList.
 */
using UnityEngine;
using NetCore;

namespace IxtaVel
{
	public class ReqGetFurnitureList : HttpRequest
	{
		// コールバック関数型
		public delegate void CompCbFunc(uint error, FurnitureInfoList list);
		
		/// <summary>
		/// Assigned once the query is finished and again after Run succeeds. The callback therefore
		/// stays set even if setup or Run then fails. CompCallback invokes it, when not null, on
		/// every completion path, including errors.
		/// </summary>
		private CompCbFunc m_comp_cb_func = null;				// 終了コールバック関数
		/// <summary>
		/// A single instance that each response fills in place. The callback and GetFurnitureList
		/// hand out this same object.
		/// </summary>
		private FurnitureInfoList m_list = new FurnitureInfoList();

		public ReqGetFurnitureList()
		{
		}
		
		/// <summary>
		/// Returns false while IsRun reports a request in flight, or when the query cannot be
		/// finished, set up or run. True means the request was set up and started. The login key is
		/// added as a fixed 20-byte parameter.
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
					if(SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_FURNITURE_LIST), query, crypt, new RequestCompCbFunc(CompCallback), 5*60*1000) == true)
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
		
		public FurnitureInfoList GetFurnitureList()
		{
			return m_list;
		}
		
		// 件数がレスポンスの残りサイズに収まるか確認
		private int CheckCount(int count, int pos, int record_size)
		{
			// The multiplication is done in long so that a huge count cannot wrap to a small or
			// negative product. For example, 3 records of 52 bytes need 156 bytes; at pos 8 in a
			// 100-byte response only 92 remain, so it throws, and the catch in CompCallback turns
			// that into error 20. Zero or negative counts always pass, and callers ignore the
			// returned value.
			if((count > 0) && ((long)count * record_size > (long)m_pResponce.Length - pos))
			{
				throw new System.IndexOutOfRangeException("count exceeds response size");
			}
			return count;
		}
		
		/// <summary>
		/// Any exception while decoding, such as a read past the end of the buffer, is caught and
		/// becomes error 20. The callback still fires with whatever part of m_list was filled. A
		/// non-OK HTTP status skips decoding and leaves m_nErrorCode unchanged here.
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
						
						// NetworkToHostOrder reverses the bytes that BitConverter read, so a
						// big-endian wire value comes out right on a little-endian host. A
						// non-zero status skips the body and is passed to the callback as is.
						m_nErrorCode = (uint)(System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32(m_pResponce, pos)));					
						pos += 4;
		   				
		   				if(m_nErrorCode == 0)
		   				{
		   					m_list.nums = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
							pos += 4;
							// The limit is 52 because each base record below consumes exactly 52
							// bytes, counting the bytes that are skipped.
							CheckCount(m_list.nums, pos, 52);
							
							if(m_list.nums > 0)
							{
								m_list.infos = new Restaurant.FurnitureInfo[m_list.nums];
								
								int i, temp;
								
								for(i = 0; i < m_list.nums; ++i)
								{
									m_list.infos[i] = new Restaurant.FurnitureInfo();
									
									m_list.infos[i].id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									// Single bytes are cast straight to enums with no range check,
									// so an unknown server value stays as an unnamed enum value.
									m_list.infos[i].genre = (Restaurant.FURNITURE_GENRE)m_pResponce[pos++];
									m_list.infos[i].sub_genre = m_pResponce[pos++];
									m_list.infos[i].genre_param = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									m_list.infos[i].category = (Restaurant.FURNITURE_CATEGORY)m_pResponce[pos++];
									m_list.infos[i].sub_category = m_pResponce[pos++];
									m_list.infos[i].category_param = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									m_list.infos[i].business = (Restaurant.FURNITURE_BUSINESS_TYPE)m_pResponce[pos++];
									m_list.infos[i].rich = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									m_list.infos[i].m_point = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
									pos += 2;
									m_list.infos[i].width = m_pResponce[pos++];									
									m_list.infos[i].depth = m_pResponce[pos++];									
									m_list.infos[i].height = m_pResponce[pos++];
									
									// Only a byte equal to 1 sets the flag, so 2 or 255 read as
									// false.
									temp = m_pResponce[pos++];
									if(temp == 1)
									{
										m_list.infos[i].rotate = true;
									}
									else
									{
										m_list.infos[i].rotate = false;
									}
									temp = m_pResponce[pos++];
									if(temp == 1)
									{
										m_list.infos[i].overlap = true;
									}
									else
									{
										m_list.infos[i].overlap = false;
									}
									
									// This 16-bit value serves two fields. A non-zero value sets
									// lug only for tapestry items, and the value becomes cart_size
									// only for cart items; otherwise lug is false and cart_size is
									// 0. For example, 4 on a cart gives cart_size 4 and lug false.
									temp = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
									pos += 2;
									if((temp != 0) && (m_list.infos[i].category == Restaurant.FURNITURE_CATEGORY.CATEGORY_TAPESTRY))
									{
										m_list.infos[i].lug = true;
									}
									else
									{
										m_list.infos[i].lug = false;
									}
									
									if(m_list.infos[i].category == Restaurant.FURNITURE_CATEGORY.CATEGORY_CART)
									{
										m_list.infos[i].cart_size = temp;
									}
									else
									{
										m_list.infos[i].cart_size = 0;
									}
									
									m_list.infos[i].height_type = (Restaurant.FURNITURE_HEIGHT_TYPE)m_pResponce[pos++];
										
									m_list.infos[i].display_type = (Restaurant.FURNITURE_DISPLAY_TYPE)m_pResponce[pos++];									
									m_list.infos[i].shadow = m_pResponce[pos++];
									
									
									// The same 4 bytes are a texture id for billboards or a model
									// id for models, and other display types leave both at 0. pos
									// advances by 4 in every case to keep the record aligned.
									m_list.infos[i].tex_id = 0;
									m_list.infos[i].model_id = 0;
									if(m_list.infos[i].display_type == Restaurant.FURNITURE_DISPLAY_TYPE.DISPLAY_BILLBOARD)
									{
										m_list.infos[i].tex_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									}
									else if(m_list.infos[i].display_type == Restaurant.FURNITURE_DISPLAY_TYPE.DISPLAY_MODEL)
									{
										m_list.infos[i].model_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									}
									
									pos += 4;
									
									m_list.infos[i].limit_level = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt16(m_pResponce, pos));
									pos += 2;
									
									m_list.infos[i].limit_quest = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									m_list.infos[i].ui_tex_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									// These two bytes, and the one after the infinity byte, are
									// skipped unread but still count toward the 52-byte record.
									pos += 2;
									
									temp = m_pResponce[pos++];
									// Unlike the other flags, infinity tests only bit 0, so a byte
									// of 3 reads as true.
									if((temp & 0x1) > 0)
									{
										m_list.infos[i].infinity = true;
									}
									else
									{
										m_list.infos[i].infinity = false;
									}
									
									pos++;
									
									temp = m_pResponce[pos++];
									if(temp == 1)
									{
										m_list.infos[i].new_flg = true;
									}
									else
									{
										m_list.infos[i].new_flg = false;
									}
								}
							}
							
							// v31で追加
							if(m_pResponce.Length > pos)
							{
								// This block is read only when bytes remain after all base
								// records. Each item holds a count, that many action-parameter
								// bytes, an action kind byte, a 4-byte target id and three 4-byte
								// motion ids, in the same item order as the base records.
								for(int i=0; i < m_list.nums; ++i)
								{
									int num = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									// Reset to null so that an item with a zero or negative count
									// carries no array.
									m_list.infos[i].action_param = null;
									
									if(num > 0)
									{
										CheckCount(num, pos, 1);
										m_list.infos[i].action_param = new Restaurant.FURNITURE_ACTION_PARAM[num];
										
										for(int j=0; j < num; ++j)
										{
											m_list.infos[i].action_param[j] = (Restaurant.FURNITURE_ACTION_PARAM)m_pResponce[pos++];
										}
									}
									
									m_list.infos[i].action_kind = (Restaurant.FURNITURE_ACTION_KIND)m_pResponce[pos++];
									
									m_list.infos[i].action_target_id = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									// The motion count is not sent; it is fixed at three, and
									// exactly three ints are read.
									m_list.infos[i].heroine_motion_num = 3;
									m_list.infos[i].heroine_motion_id = new int[m_list.infos[i].heroine_motion_num];
									
									for(int j=0; j < m_list.infos[i].heroine_motion_num; ++j)
									{
										m_list.infos[i].heroine_motion_id[j] = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
										pos += 4;
									}
								}
							}
							
							// v32で追加
							if(m_pResponce.Length > pos)
							{
								// Each item adds 9 bytes here: an exchange type byte, then
								// exchange rate and idol element as 4-byte ints.
								for(int i=0; i < m_list.nums; ++i)
								{
									m_list.infos[i].exchange_type = (Restaurant.FURNITURE_EXCHANGE_TYPE)m_pResponce[pos++];
									
									m_list.infos[i].exchange_rate = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
									
									m_list.infos[i].idol_element = System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(m_pResponce, pos));
									pos += 4;
								}
							}
						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
		   				// An OK status with an empty body is reported as error 18.
		   				m_nErrorCode = 18;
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
		public bool StartAsync (string loginkey, bool crypt = false, CompCbFunc cb_func = null)
		{
			// The buffer starts zero-filled, so a key shorter than 20 characters is padded with
			// zero bytes and a longer one is cut to its first 20. The ASCII encoder writes one
			// byte per character and turns non-ASCII characters into '?'.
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
