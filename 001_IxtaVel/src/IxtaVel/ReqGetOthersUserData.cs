/*
 * Looks up another user's profile, by uid or by a string code, and decodes it into one
 * OthersUserData that is kept across requests. Both StartGetOthersUserDataAsync overloads send the
 * 20-byte login key plus either peer_uid or peer_fcode to the same URL and pass the same
 * CompCallback to SetupPostRequest. CompCallback reads a fixed-layout big-endian record and passes
 * the error code and m_data to the caller's callback.
 */
using System;
using System.Net;
using System.Text;
using System.Runtime.InteropServices;

using NetCore;


namespace IxtaVel
{
	/// <summary>
	/// The field order here differs from the wire order decoded in
	/// ReqGetOthersUserData.CompCallback.
	/// </summary>
	public class OthersUserData
	{
		public uint uid;
		public string user_name;
		public string shop_name;
		public uint open_date;
		public ushort level;
		public ushort friend_now;
		public ushort friend_max;
		public ushort last_eat_count;
		public string voltage_rank;
		public ushort favorite_recipe_id;
		public ushort last_recipe_id;
		public byte last_idol_id;
		public string comment_a;
		public string comment_c;
		public string comment_d;
		public ushort hair_id;
		public ushort head_id;
		public ushort body_id;
	}
	public class ReqGetOthersUserData : HttpRequest
	{
		public delegate  void CompCbFunc( uint error, OthersUserData res );
		private CompCbFunc m_comp_cb_func;
		private OthersUserData m_data = new OthersUserData();

		public ReqGetOthersUserData() : base(){
		}

		public bool StartGetOthersUserDataAsync( byte[] loginkey, uint peer_uid, bool crypt = false, CompCbFunc cb_func = null )
		{
			const uint LOGIN_QUERY_SIZE = 1024;
			
			bool ret = false;
			do{
				if( IsRun()== true ){
					break;
				}
				
				HttpQuery q = new HttpQuery(LOGIN_QUERY_SIZE);
				q.Start(true);
				// login 20バイト数固定。
				q.AddQueryParam("loginkey", loginkey, 20 );
				q.AddQueryParam("peer_uid", peer_uid );
				if(q.End()==false)
					break;
				
				m_comp_cb_func = cb_func;
				if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_OTHERS_USER_DATA ), q, crypt, CompCallback, 300000 ) == false )
					break;
				
				if( Run(null) == false )
					break;
				
				m_comp_cb_func = cb_func;
				ret = true;
			}while(false);
			
			return ret;
		}

		public bool StartGetOthersUserDataAsync( byte[] loginkey, string peer_fcode, bool crypt = false, CompCbFunc cb_func = null )
		{
			const uint LOGIN_QUERY_SIZE = 1024;
			
			bool ret = false;
			do{
				if( IsRun()== true ){
					break;
				}
				
				HttpQuery q = new HttpQuery(LOGIN_QUERY_SIZE);
				q.Start(true);
				// login 20バイト数固定。
				q.AddQueryParam("loginkey", loginkey, 20 );
				q.AddQueryParam("peer_fcode", peer_fcode );
				if(q.End()==false)
					break;
				
				m_comp_cb_func = cb_func;
				if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_OTHERS_USER_DATA ), q, crypt, CompCallback, 300000 ) == false )
					break;
				
				if( Run(null) == false )
					break;
				
				m_comp_cb_func = cb_func;
				ret = true;
			}while(false);
			
			return ret;
		}
		
		public OthersUserData GetData()
		{
			return m_data;
		}
		
		
		
		/// <summary>
		/// After the error code, the record is a fixed 379 bytes: uid 4, user name 32, shop name
		/// 64, open_date 4, five 2-byte values, one byte, four 64-byte strings, then four 2-byte
		/// ids. There is no length check up front, so a short reply throws from BitConverter or
		/// GetString and is reported as 20. A non-200 status leaves m_nErrorCode untouched, and the
		/// callback runs in every case.
		/// </summary>
		private void CompCallback()
		{
			try{
				// 通信自体の成功チェック
				if( m_nStatusCode == 200 ){
					if(m_pResponce!=null&&m_pResponce.Length>0){
						int br_p = 0;
						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
						br_p += sizeof(int);
						// trimChar holds one '\0', so each TrimEnd strips the NUL padding of a
						// fixed-width UTF-8 field.
						char[] trimChar = new char[1];
						if( m_nErrorCode == 0 ){
							m_data.uid = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
							// Marshal.SizeOf on the boxed field gives its unmanaged size (4 for
							// uint, 2 for ushort, 1 for byte), so the offset advances by the
							// field's width.
							br_p += Marshal.SizeOf(m_data.uid);
							m_data.user_name = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,32 ).TrimEnd(trimChar);
							br_p += 32;
							m_data.shop_name = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,64 ).TrimEnd(trimChar);
							br_p += 64;
							m_data.open_date = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.open_date);
							// 16-bit values are read as Int16, byte-swapped by the short overload
							// of NetworkToHostOrder, then cast to ushort; for example, bytes 0x01
							// 0x2C give 300.
							m_data.level = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.level);
							m_data.friend_now = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.friend_now);
							m_data.friend_max = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.friend_max);
							m_data.last_eat_count = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.last_eat_count);
							m_data.favorite_recipe_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.favorite_recipe_id);
							// last_idol_id is a single byte, so it is read directly without
							// byte-order conversion.
							m_data.last_idol_id = (byte)m_pResponce[br_p];
							br_p += Marshal.SizeOf(m_data.last_idol_id);
							m_data.comment_a = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,64 ).TrimEnd(trimChar);
							br_p += 64;
							m_data.comment_c = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,64 ).TrimEnd(trimChar);
							br_p += 64;
							m_data.comment_d = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,64 ).TrimEnd(trimChar);
							br_p += 64;
							// On the wire, voltage_rank comes after the three comments and
							// last_recipe_id comes after it, unlike their declaration order.
							m_data.voltage_rank = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,64 ).TrimEnd(trimChar);
							br_p += 64;
							m_data.last_recipe_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.last_recipe_id);
							m_data.hair_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.hair_id);
							m_data.head_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.head_id);
							m_data.body_id = (ushort)IPAddress.NetworkToHostOrder( BitConverter.ToInt16( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.body_id);
						}
						
					}else{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 18;
					}
					
				}
			}catch(Exception ex){
				DebugUtil.LogError("error:" + ex.Message );
				m_nErrorCode = 20;
			}
			if( m_comp_cb_func != null ) {
				m_comp_cb_func( m_nErrorCode, m_data );
			}
		}
		
	}
}
