/*
 * Tells the server, through a POST to the RECEIVE_USER_PRESENT URL, which present to receive for
 * the given login key. Only the error code read from the reply is passed to the callback; no other
 * data is returned.
 */
using UnityEngine;
using System;
using System.Net;

namespace IxtaVel
{
	public class ReqReceiveUserPresent : NetCore.HttpRequest {
	
		public delegate void CompCbFunc(uint error);
	
		private CompCbFunc 				m_comp_cb_func;
	
		public ReqReceiveUserPresent():base(){
		}
	
		/// <summary>
		/// Returns false without sending anything while an earlier request on this instance is
		/// still running.
		/// </summary>
		public bool StartAsync (byte[] loginkey, uint present_id, bool crypt=false, CompCbFunc cb_func=null) {
			bool ret = false;
			if ( IsRun() == false ){
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				{
					// パラメータセット
					
					query.AddQueryParam("loginkey", loginkey,20);
					query.AddQueryParam("present_id", present_id);
				}
				if ( query.End() ){
					m_comp_cb_func = cb_func;
					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.RECEIVE_USER_PRESENT), query, crypt, CompCallback)){
						if (Run()){
							m_comp_cb_func = cb_func;
							ret = true;
						}
					}
				}
			}
			return ret;
		}
	
		//コールバックを受けてユーザーのコールバックを動作させる
		private void CompCallback()
		{
			try
			{
				do
				{
					if (m_nStatusCode == 200)
					{//受け取りデータがＯＫだったら
						if (m_pResponce != null && m_pResponce.Length > 0)
						{
							int offset = 0;
							char[] line = new char[1];
							
							// Only the first 4 bytes are read, as a big-endian error code, and
							// anything after them is ignored. A body of 1 to 3 bytes makes
							// BitConverter throw, which leads to the fixed catch code.
							m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							if(m_nErrorCode == 0){
							}
						}else{
							DebugUtil.LogError("response is 0!!");
							m_nErrorCode = 57344u;
						}
					}
				} while(false);
				
			}
			catch (Exception e) 
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20u;
			}
			
			if (m_comp_cb_func != null) {
				m_comp_cb_func (m_nErrorCode);
			}
		}
	}
}
