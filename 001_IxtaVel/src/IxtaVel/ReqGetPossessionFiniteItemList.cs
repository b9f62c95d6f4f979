/*
 * Fetches a list of item id and stack pairs and decodes it into one PossessionFiniteItemList that
 * is kept across requests. StartGetPossessionFiniteItemListAsync sends only the 20-byte login key
 * and passes CompCallback to SetupPostRequest. CompCallback reads a count and fixed 8-byte
 * entries, then passes the error code and m_data to the caller's callback.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

using NetCore;


namespace IxtaVel{
	public class PossessionFiniteItemData
	{
		public uint item_id;
		public uint stack;

	}
	public class PossessionFiniteItemList
	{
		public uint total_num;
		public PossessionFiniteItemData[] list;

	}
	public class ReqGetPossessionFiniteItemList : HttpRequest
	{

		public delegate  void CompCbFunc( uint error, PossessionFiniteItemList res );
		private CompCbFunc m_comp_cb_func;
		private PossessionFiniteItemList m_data = new PossessionFiniteItemList();

		public ReqGetPossessionFiniteItemList() : base(){
		}

		public bool StartGetPossessionFiniteItemListAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
		{
			const uint LOGIN_QUERY_SIZE = 1024;
			
			bool ret = false;
			do{
				if( IsRun() == true ){
					break;
				}
				
				HttpQuery q = new HttpQuery(LOGIN_QUERY_SIZE);
				q.Start(true);
				// login 20バイト数固定。
				q.AddQueryParam("loginkey", loginkey, 20 );
				if(q.End()==false)
					break;
				
				m_comp_cb_func = cb_func;
				if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_POSSESSION_FINITE_ITEM_LIST ), q, crypt, CompCallback, 300000 ) == false )
					break;
				
				if( Run(null) == false )
					break;
				
				m_comp_cb_func = cb_func;
				ret = true;
			}while(false);
			
			return ret;
		}

		public PossessionFiniteItemList GetData()
		{
			return m_data;
		}

		private void CompCallback()
		{
			
			// A non-200 status leaves m_nErrorCode untouched, and the callback runs in every case.
			try{
				// 通信自体の成功チェック
				if( m_nStatusCode == 200 ){
					if(m_pResponce!=null&&m_pResponce.Length>0){
						int br_p = 0;
						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
						br_p += sizeof(int);
						
						if( m_nErrorCode == 0 ){
							m_data.total_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
							br_p += Marshal.SizeOf(m_data.total_num);
							// Each entry is two 4-byte values, so the count may not exceed
							// remaining/8; with 24 bytes left, a count of 4 throws and is reported
							// as error code 20. The unsigned compare also rejects counts that
							// would be negative as int.
							if( m_data.total_num > (uint)(m_pResponce.Length - br_p) / 8 ){
								throw new Exception("item count out of range");
							}
							// With a count of 0 the list is not replaced, so total_num, not
							// list.Length, gives this response's size.
							if( m_data.total_num > 0 ){
								m_data.list = new PossessionFiniteItemData[m_data.total_num];
								for(int i=0; i<m_data.total_num; i++ ){
									m_data.list[i] = new PossessionFiniteItemData();
									m_data.list[i].item_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p += Marshal.SizeOf(m_data.list[i].item_id);
									m_data.list[i].stack = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, br_p ) );
									br_p += Marshal.SizeOf(m_data.list[i].stack);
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
				m_comp_cb_func( m_nErrorCode, m_data );
			}
			
		}
	}
}
