/*
 * Fetches saved layout slots from the server and decodes them into one ResGetLayoutDataSaveLoad
 * that is kept across requests. StartAsync builds a POST query with the 20-byte login key and a
 * uid, passes CompCallback to SetupPostRequest, and starts the request with Run.
 * StartMyLayoutSaveLoadAsync makes the same call with uid 0. CompCallback walks the big-endian
 * response with a running offset, fills m_res, and hands the error code and m_res to the caller's
 * callback. GetLayoutDataSaveLoad returns that same m_res instance.
 */
using System;
using System.Net;
using System.Text;

using NetCore;


namespace IxtaVel{
	public class ReqGetLayoutDataSaveLoad : HttpRequest{

		public delegate  void CompCbFunc( uint error, ResGetLayoutDataSaveLoad layout );
		private CompCbFunc m_comp_cb_func;
		private ResGetLayoutDataSaveLoad m_res = new ResGetLayoutDataSaveLoad();
		
		public ReqGetLayoutDataSaveLoad() : base(){
		}

		/// <summary>
		/// Returns false without sending when a request is already running, or when building,
		/// setting up or starting the request fails; the do/while(false) block lets each check
		/// leave with break. A true return means the request was set up with CompCallback and
		/// started.
		/// </summary>
		public bool StartAsync( byte[] loginkey, int uid, bool crypt = false, CompCbFunc cb_func = null )
		{
			const uint LOGIN_QUERY_SIZE = 10240;
			
			bool ret = false;
			do{
				if( IsRun()== true ){
					
					break;
				}
				
				HttpQuery q = new HttpQuery(LOGIN_QUERY_SIZE);
				q.Start(true);
				// login 20バイト数固定。
				q.AddQueryParam("loginkey", loginkey, 20 );
				// uid
				q.AddQueryParam("uid", (uint)uid );
				if(q.End()==false)
					break;
				
				m_comp_cb_func = cb_func;
				if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_LAYOUT_SAVE_LOAD ), q, crypt, CompCallback, 300000 ) == false )
					break;
				
				if( Run(null) == false )
					break;
				
				m_comp_cb_func = cb_func;
				ret = true;
			}while(false);
			
			return ret;
		}

		public bool StartMyLayoutSaveLoadAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null ){

			return StartAsync (loginkey, 0, crypt, cb_func);
		}
		
		public ResGetLayoutDataSaveLoad GetLayoutDataSaveLoad()
		{
			return m_res;
		}
		
		
		/// <summary>
		/// Every integer is a 4-byte big-endian value turned around with NetworkToHostOrder. A read
		/// past the end of the buffer, or a failed range check below, throws and is reported as
		/// error code 20. A non-200 status skips decoding and leaves m_nErrorCode as the base class
		/// holds it. The caller's callback runs in every case.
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
						
						if( m_nErrorCode == 0 ){

							// Fresh slot arrays replace the previous response's data, and the loop
							// below reads exactly ten slots in order.
							m_res.isLayoutData = new bool[10];
							m_res.layoutName = new string[10];
							m_res.layoutData = new ResGetLayoutData[10];
							m_res.iLayoutUserUseNum = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
							br_p += sizeof(int);

							char[] trimChar = new char[1];
							for (int i = 0; i < 10; i++) {

								m_res.layoutData[i] = new ResGetLayoutData();
								int getSaveDataNum = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
								br_p += sizeof(int);

								// A zero count marks an empty slot: layoutName[i] stays null and
								// layoutData[i] stays a blank ResGetLayoutData.
								if(getSaveDataNum == 0){
									m_res.isLayoutData[i] = false;

								}else{
									m_res.isLayoutData[i] = true;
									// The name is a fixed 64-byte UTF-8 field; trimChar holds a
									// single '\0', so TrimEnd strips the NUL padding.
									m_res.layoutName[i] = System.Text.Encoding.UTF8.GetString( m_pResponce,br_p,64 ).TrimEnd(trimChar);
									br_p += 64;

									m_res.layoutData[i].size = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p += sizeof(int);

									// Rejects sizes that are negative or larger than what remains;
									// for example, size 100 with 80 bytes left throws before
									// allocating.
									if( m_res.layoutData[i].size < 0 || m_res.layoutData[i].size > m_pResponce.Length - br_p ){
										throw new Exception("layout size out of range");
									}
									m_res.layoutData[i].layout = new byte[m_res.layoutData[i].size];
									
									Array.Copy( m_pResponce, br_p, m_res.layoutData[i].layout, 0, m_res.layoutData[i].size );
									br_p += m_res.layoutData[i].size;

									m_res.layoutData[i].stage_id = 0;
									// stage_id is read only when at least 4 bytes remain;
									// otherwise it stays 0.
									if(m_pResponce.Length - br_p >= 4){
										m_res.layoutData[i].stage_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
										br_p += sizeof(int);
									}

									m_res.layoutData[i].action_data = new Restaurant.ActionCtrlData();
									// Action data is read only when more than 4 bytes remain. Each
									// action entry has an 8-byte header (id and size), so the
									// count may not exceed remaining/8: with 40 bytes left, at
									// most 5 actions pass.
									if(m_pResponce.Length - br_p > 4){
										
										uint total_action = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
										br_p += sizeof(int);
										if( total_action > (uint)(m_pResponce.Length - br_p) / 8 ){
											throw new Exception("action count out of range");
										}
										
										for( uint j=0; j < total_action;++j ){
											Restaurant.ActionData ad = new Restaurant.ActionData();
											ad.action_id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p += sizeof(int);
											int size = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p += sizeof(int);
											if( size < 0 || size > m_pResponce.Length - br_p ){
												throw new Exception("action size out of range");
											}
											ad.bin = new byte[size];
											Array.Copy( m_pResponce, br_p, ad.bin, 0, size );
											
											m_res.layoutData[i].action_data.dataList.Add(ad);
											br_p += size;
										}
										total_action = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
										br_p += sizeof(int);
										// Each info record is eight 4-byte fields, 32 bytes, hence
										// the remaining/32 bound.
										if( total_action > (uint)(m_pResponce.Length - br_p) / 32 ){
											throw new Exception("action info count out of range");
										}
										
										for( uint j=0; j < total_action;++j ){
											Restaurant.ActionInfo ai = new Restaurant.ActionInfo();
											ai.id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											ai.type = (Restaurant.ACTION_TYPE)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											ai.target = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											ai.priority = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											ai.action_id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											ai.ctrl_flg = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											ai.weight = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											ai.core = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
											br_p+=4;
											
											m_res.layoutData[i].action_data.infoList.Add(ai);
										}
									}
									
									
								}

							}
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
				m_comp_cb_func( m_nErrorCode, m_res );
			}
		}
	}
}
