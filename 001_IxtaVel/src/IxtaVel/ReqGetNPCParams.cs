/*
 * Requests NPC tuning values with the login key and decodes them into one NPCParams that is kept
 * across requests. The byte-array StartAsync builds and starts the POST and passes CompCallback to
 * SetupPostRequest; the string overload only packs the key into 20 bytes first. CompCallback reads
 * big-endian 4-byte integers in a fixed order, fills the arrays, and passes the error code and
 * m_param to the caller's callback.
 */
using System;
using System.Net;

using NetCore;
namespace IxtaVel
{
	//####################################################
	public class NPCParams
	{

		/// <summary>
		/// These sizes must match the loops in CompCallback: 13 pairs, 10 rates, 5 costs and 36
		/// params.
		/// </summary>
		public int[,] data = new int[13,2];
		public int[] rate = new int[ 10 ];
		public int[] cost = new int[ 5 ];
		public int[] param = new int[ 36 ];

	}

	//####################################################
	public class ReqGetNPCParams : HttpRequest
	{
		public delegate void CompCbFunc( uint error, NPCParams param );
		private CompCbFunc m_comp_cb_func;
		private NPCParams m_param = new NPCParams();
		

		//****************************************************
		public ReqGetNPCParams() : base(){
		}

		//****************************************************
		public bool StartAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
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
				if(q.End()==false)
					break;
				
				m_comp_cb_func = cb_func;
				if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_NPC_PARAM ), q, crypt, CompCallback, 300000 ) == false )
				  	break;
				
				if( Run(null) == false )
					break;
				
				m_comp_cb_func = cb_func;
				ret = true;
			}while(false);
			
			return ret;
		}
		
		//****************************************************
		public NPCParams GetNPCParams()
		{
			return m_param;
		}
		
		//****************************************************
		private void CompCallback()
		{
			// A non-200 status leaves m_nErrorCode untouched, a read past the end throws and is
			// reported as 20, and the callback runs in every case.
			try{

				// 通信自体の成功チェック
				if( m_nStatusCode == 200 ){
					if(m_pResponce!=null&&m_pResponce.Length>0){
						int br_p = 0;
						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
						br_p += sizeof(int);
						
						if( m_nErrorCode == 0 ){

							// Wire order is not array order: data rows, rate[0..8], cost[0..4],
							// param[0..4], rate[9], then param[5..10]. That is 52 integers, 208
							// bytes after the error code, and all of them must be present.
							for( int i=0; i < 13; ++i ){
								m_param.data[i,0] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
								br_p+=4;
								m_param.data[i,1] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
								br_p+=4;
							}
							for( int i=0; i < 9; ++i ){
								m_param.rate[i] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
								br_p+=4;
							}
							for( int i=0; i < 5; ++i ){
								m_param.cost[i] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
								br_p+=4;
							}
							for( int i=0; i < 5; ++i ){
								m_param.param[i] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
								br_p+=4;
							}
							m_param.rate[9] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
							br_p+=4;
							for( int i=5; i < 11; ++i ){
								m_param.param[i] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
								br_p+=4;
							}
							// param[11..32] default to 10000 and are overwritten only if bytes
							// remain. Once any byte remains, the full 22-integer (88-byte) block
							// is read, and a shorter tail throws and is reported as 20.
							for( int i=11; i < 33; ++i ){
								m_param.param[i] = 10000;
							}
							if( m_pResponce.Length > br_p ){
								for( int i=11; i < 33; ++i ){
									m_param.param[i] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p+=4;
								}
							}
							// The last three params follow the same rule with a 12-byte block, so
							// responses that end earlier still decode, using the defaults.
							for( int i=33; i < 36; ++i ){
								m_param.param[i] = 10000;
							}
							if( m_pResponce.Length > br_p ){
								for( int i=33; i < 36; ++i ){
									m_param.param[i] = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p+=4;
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
				m_comp_cb_func( m_nErrorCode, m_param );
			}
		}
		//****************************************************
		public bool StartAsync( string loginkey, bool crypt = false, CompCbFunc cb_func = null )
		{
			// Copies at most 20 ASCII bytes of the key into a zero-filled 20-byte buffer; for
			// example, a 5-character key becomes 5 bytes followed by 15 zeros.
			byte[] login_byte = new byte[20];
			int sizeLogin = loginkey.Length;

			if(sizeLogin > 20){
				sizeLogin = 20;
			}
			
			Array.Copy( System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, login_byte, 0, sizeLogin );
			
			return StartAsync(login_byte, crypt, cb_func);
		}
		
	}
	
}
