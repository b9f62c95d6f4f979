/*
 * Posts an event id with four optional numeric parameters to the READ_EVENT URL. On success it
 * reads a fixed-size text field from the reply into m_info. The callback receives m_info by
 * reference together with the error code.
 */
using UnityEngine;
using System;
using System.Net;
using System.Text;

namespace IxtaVel
{
	public class ReqReadEvent : NetCore.HttpRequest {
	
		public delegate void CompCbFunc(uint error, ref ReadEventInfo info);
	
		private CompCbFunc 						m_comp_cb_func;
		/// <summary>
		/// Kept between requests; its text is only overwritten when a reply carries error code 0.
		/// </summary>
		private ReadEventInfo					m_info;

	
		public ReqReadEvent():base(){
		}
	
		public bool StartAsync (byte[] loginkey, uint evid, uint sk_result=0, uint sk_param1=0, uint sk_param2=0, uint sk_param3=0, bool crypt=false, CompCbFunc cb_func=null) {
			bool ret = false;
			if ( IsRun() == false ){
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				{
					// パラメータセット
					
					query.AddQueryParam("loginkey", loginkey,20);
					query.AddQueryParam("evid", evid);
					query.AddQueryParam("sk_result", sk_result);
					query.AddQueryParam("sk_param1", sk_param1);
					query.AddQueryParam("sk_param2", sk_param2);
					query.AddQueryParam("sk_param3", sk_param3);
				}
				if ( query.End() ){
					m_comp_cb_func = cb_func;
					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.READ_EVENT), query, crypt, CompCallback)){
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

							m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
							offset += 4;
							if(m_nErrorCode == 0){
								// The text fills exactly 256 bytes after the error code and is
								// decoded as UTF-8 with trailing NUL characters trimmed. A reply
								// shorter than 260 bytes throws and falls into the catch below.
								m_info.text = Encoding.UTF8.GetString(m_pResponce,offset,256).TrimEnd(line);
								offset += 256;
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
				m_comp_cb_func (m_nErrorCode, ref m_info);
			}
		}
	}
}
