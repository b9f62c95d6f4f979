/*
 * Fetches a list of notices, sending the 20-byte login key and an important flag of 1 or 0, and
 * decodes the reply into a ResGetNotifyInfoList that is kept across requests. StartAsync passes
 * CompCallback to SetupPostRequest; the string overload pads the key first. CompCallback reads a
 * count followed by fixed-size rows and passes the error code and m_res to the caller's callback.
 */
using System;
using System.Net;
using System.Text;

using NetCore;


namespace IxtaVel{
	//####################################################
	public class NotifyInfo
	{
		/// <summary>
		/// Field positions of one INFO_LIST row, in the order of the fields below.
		/// </summary>
		public enum ResultIndex
		{
			ID, TITLE, STAMP, ALL_ANNOUNCE, NEW_FLG, IMPORTAT, COLOR, R, G, B, DISP_DEL_BTN, NUM
		}

		public int id;
		public string title;
		public int stamp;
		public bool all_announce;
		public bool new_flg;
		public bool important;
		public bool color;
		public byte r;
		public byte g;
		public byte b;
		public bool disp_del_btn;
	}


	//####################################################
	public class ResGetNotifyInfoList
	{
		/// <summary>
		/// nums is the row count of the latest response. infos is replaced only when nums is
		/// positive, so nums, not infos.Length, says how many rows that response carried.
		/// </summary>
		public int nums;
		public NotifyInfo[] infos;
	}

	//####################################################
	public class ReqGetNotifyInfoList : HttpRequest{
		public delegate void CompCbFunc( uint error, ResGetNotifyInfoList res );
		private CompCbFunc m_comp_cb_func;
		private ResGetNotifyInfoList m_res = new ResGetNotifyInfoList();

		//****************************************************
		public ReqGetNotifyInfoList() : base(){
		}

		//****************************************************
		public bool StartAsync( byte[] loginkey, bool important, bool crypt = false, CompCbFunc cb_func = null )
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
				// important
				if(important){
					q.AddQueryParam("important", (uint)1 );
				}else{
					q.AddQueryParam("important", (uint)0 );
				}
				if(q.End()==false)
					break;
				
				m_comp_cb_func = cb_func;
				if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_NOTIFY_INFO_LIST ), q, crypt, CompCallback, 300000 ) == false )
					break;
				
				if( Run(null) == false )
					break;
				
				m_comp_cb_func = cb_func;
				ret = true;
			}while(false);
			
			return ret;
		}

		//****************************************************
		public ResGetNotifyInfoList GetNotifyInfoList()
		{
			return m_res;
		}
		
		//****************************************************
		private void CompCallback()
		{
			// Integers are 4-byte big-endian. A read past the end or a failed count check throws
			// and becomes error code 20, while a non-200 status leaves m_nErrorCode untouched. The
			// callback runs in every case.
			try{
				// 通信自体の成功チェック
				if( m_nStatusCode == 200 ){
					if(m_pResponce!=null&&m_pResponce.Length>0){
						int br_p = 0;
						int tempVal = 0;
						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
						br_p += sizeof(int);
						char[] trimChar = new char[1];
						if( m_nErrorCode == 0 ){
							m_res.nums = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
							br_p += sizeof(int);

							// Each row is 146 bytes: id 4, title 128, stamp 4, announce 4, then
							// six single bytes. With 300 bytes after the count, at most 2 rows
							// pass; a negative count passes this check and is skipped by the next
							// one.
							if( m_res.nums > (m_pResponce.Length - br_p) / 146 ){
								throw new Exception("info count out of range");
							}
							if(m_res.nums>0){
								m_res.infos = new NotifyInfo[m_res.nums];

								for( int i = 0; i < m_res.nums; ++i ){
									m_res.infos[i] = new NotifyInfo();
									m_res.infos[i].id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p += sizeof(int);
									
									// The title is a fixed 128-byte UTF-8 field, and its trailing
									// '\0' padding is trimmed by the single-NUL trimChar.
									m_res.infos[i].title = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,128 ).TrimEnd(trimChar);
									br_p += 128;

									m_res.infos[i].stamp = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p += sizeof(int);

									tempVal = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p += sizeof(int);
									// The sense is inverted: a stored 0 means all_announce is
									// true.
									if(tempVal == 0){
										m_res.infos[i].all_announce = true;
									}else{
										m_res.infos[i].all_announce = false;
									}

									tempVal = (int)m_pResponce[br_p];
									br_p += sizeof(byte);
									// This flag is also inverted: byte 1 clears new_flg, and any
									// other value sets it.
									if(tempVal == 1){
										m_res.infos[i].new_flg = false;
									}else{
										m_res.infos[i].new_flg = true;
									}
									tempVal = (int)m_pResponce[br_p];
									br_p += sizeof(byte);
									// important and color are true only for byte 1.
									if(tempVal == 1){
										m_res.infos[i].important = true;
									}else{
										m_res.infos[i].important = false;
									}
									tempVal = (int)m_pResponce[br_p];
									br_p += sizeof(byte);
									if(tempVal == 1){
										m_res.infos[i].color = true;
									}else{
										m_res.infos[i].color = false;
									}
									// The last three bytes are the colour components, copied as
									// raw bytes.
									m_res.infos[i].r = m_pResponce[br_p];
									br_p += sizeof(byte);
									m_res.infos[i].g = m_pResponce[br_p];
									br_p += sizeof(byte);
									m_res.infos[i].b = m_pResponce[br_p];
									br_p += sizeof(byte);
								}

							}
						}
						
					}else{
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 57344;
					}
					
				}
			}catch(Exception ex){
				DebugUtil.LogError("error:" + ex.Message );
				m_nErrorCode = 20;
			}
			if( m_comp_cb_func != null ) {
				m_comp_cb_func( m_nErrorCode, m_res );
			}
		}
		//****************************************************
		public bool StartAsync( string loginkey, bool important, bool crypt = false, CompCbFunc cb_func = null )
		{
			byte[] login_byte = new byte[20];
			int sizeLogin = loginkey.Length;
			
			if(sizeLogin > 20){
				sizeLogin = 20;
			}
			
			Array.Copy( System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, login_byte, 0, sizeLogin );
			
			return StartAsync(login_byte, important, crypt, cb_func);
		}
	}
}
