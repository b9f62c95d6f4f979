/*
 * Fetches the message text of one notice by id and stores it in a ResGetNotifyInfoData that is
 * kept across requests. StartAsync sends the 20-byte login key and the id as a POST and passes
 * CompCallback to SetupPostRequest; the string overload pads the key to 20 bytes first.
 * CompCallback decodes the reply and passes the error code and m_res to the caller's callback.
 */
using System;
using System.Net;
using System.Text;

using NetCore;


namespace IxtaVel{
	//####################################################
	public class ResGetNotifyInfoData
	{
		public string message;
		public byte[] chunk;
	}

	//****************************************************
	public class ReqGetNotifyInfoData : HttpRequest{
		public delegate void CompCbFunc( uint error, ResGetNotifyInfoData res );
		private CompCbFunc m_comp_cb_func;
		private ResGetNotifyInfoData m_res = new ResGetNotifyInfoData();

		//****************************************************
		public ReqGetNotifyInfoData() : base(){
		}

		//****************************************************
		public bool StartAsync( byte[] loginkey, int id, bool crypt = false, CompCbFunc cb_func = null )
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
				// id
				q.AddQueryParam("id", (uint)id );
				if(q.End()==false)
					break;
				
				m_comp_cb_func = cb_func;
				if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_NOTIFY_INFO_DATA ), q, crypt, CompCallback, 300000 ) == false )
					break;
				
				if( Run(null) == false )
					break;
				
				m_comp_cb_func = cb_func;
				ret = true;
			}while(false);
			
			return ret;
		}

		//****************************************************
		public ResGetNotifyInfoData GetNotifyInfoData()
		{
			return m_res;
		}
		
		//****************************************************
		private void CompCallback()
		{
			// A non-200 status leaves m_nErrorCode untouched, a short buffer makes the reads throw
			// (reported as error code 20), and the callback runs in every case.
			try{
				// 通信自体の成功チェック
				if( m_nStatusCode == 200 ){
					if(m_pResponce!=null&&m_pResponce.Length>0){
						int br_p = 0;
						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
						br_p += sizeof(int);
						char[] trimChar = new char[1];
						if( m_nErrorCode == 0 ){
							// The message is a fixed 3072-byte UTF-8 field after the error code,
							// so a reply shorter than 3076 bytes throws. trimChar is a single
							// '\0', so TrimEnd removes the NUL padding.
							m_res.message = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,3072 ).TrimEnd(trimChar);
							br_p += 3072;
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
		public bool StartAsync( string loginkey, int id, bool crypt = false, CompCbFunc cb_func = null )
		{
			// Keys longer than 20 characters are cut to 20; shorter ones are zero-padded.
			byte[] login_byte = new byte[20];
			int sizeLogin = loginkey.Length;
			
			if(sizeLogin > 20){
				sizeLogin = 20;
			}
			
			Array.Copy( System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, login_byte, 0, sizeLogin );
			
			return StartAsync(login_byte, id, crypt, cb_func);
		}
	}
}
