/*
 * Uploads a layout as a POST to the PUT_LAYOUT URL and decodes the binary reply into a
 * ResPutLayoutData. The string overloads turn the login key into 20 bytes and forward to the byte
 * overloads. The byte overloads build the query and start the request only when none is running on
 * this instance. When the request finishes, CompCallback reads a big-endian error code and the
 * action lists into the shared m_res, then hands both to the stored callback.
 */
using UnityEngine;
using System;
using System.Net;
using System.Text;

namespace IxtaVel
{
	public class ReqPutLayoutData : NetCore.HttpRequest {
	
		public delegate void CompCbFunc(uint error, ResPutLayoutData res);
	
		private CompCbFunc 						m_comp_cb_func;
		/// <summary>
		/// Created once and reused for every request on this instance. Each decoded reply replaces
		/// its action_data, and this same object reaches both the callback and GetResLayoutData.
		/// </summary>
		private ResPutLayoutData				m_res =new ResPutLayoutData();
	
	
		public ReqPutLayoutData():base(){
		}
	
		/// <summary>
		/// Returns true only when query building, POST setup and Run all succeed; otherwise nothing
		/// is sent. The key is sent as exactly 20 bytes, size tells how many layout bytes go out,
		/// and this overload always sends a chair count of 1.
		/// </summary>
		public bool StartAsync (byte[] loginkey,byte[] layout,int size, bool crypt=false, CompCbFunc cb_func=null) {
			bool ret = false;
			if ( IsRun() == false ){
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024*10);
				query.Start(true);
				{
					// パラメータセット

					query.AddQueryParam("loginkey", loginkey,20);
					query.AddQueryParam("layout", layout,(uint)size);
					query.AddQueryParam("size", (uint)size);
					query.AddQueryParam("chairs", 1);
				}
				if ( query.End() ){
					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PUT_LAYOUT), query, crypt, CompCallback)){
						if (Run()){
							m_comp_cb_func = cb_func;
							ret = true;
						}
					}
				}
			}
			return ret;
		}
	//チェア情報付き
		public bool StartAsync (byte[] loginkey,byte[] layout,int size, int valid_chairs ,bool crypt=false, CompCbFunc cb_func=null) {
			// Same request as above, but valid_chairs is sent as the chair count.
			bool ret = false;
			if ( IsRun() == false ){
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024*10);
				query.Start(true);
				{
					// パラメータセット
					
					query.AddQueryParam("loginkey", loginkey,20);
					query.AddQueryParam("layout", layout,(uint)size);
					query.AddQueryParam("size", (uint)size);
					query.AddQueryParam("chairs", (uint)valid_chairs);
				}
				if ( query.End() ){
					m_comp_cb_func = cb_func;
					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PUT_LAYOUT), query, crypt, CompCallback)){
						if (Run()){
							m_comp_cb_func = cb_func;
							ret = true;
						}
					}
				}
			}
			return ret;
		}


		//---------------------------------------------------------------
	
	//受け取ったレスポンスデータを使いやすいように変形させる
		public ResPutLayoutData GetResLayoutData()
		{
			return m_res;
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
									// The reply opens with a 4-byte big-endian error code,
									// converted to host order. The rest of the reply is parsed
									// even when this code is non-zero.
									m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
									offset += 4;

									//---ツッコミウィンドウの情報
									m_res.action_data = new Restaurant.ActionCtrlData();

									// Action lists are read only when more than 4 bytes follow the
									// error code. An 8-byte reply, for example, leaves action_data
									// as a new object with nothing added.
									if (m_pResponce.Length-offset >4)
									{
										// Each ActionData record is an id, a byte length and that
										// many bytes, so a record holding 3 data bytes moves
										// offset by 4 + 4 + 3 = 11.
										uint data_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset) );
										offset += 4;
										for(uint i=0; i< data_num; i++){
											Restaurant.ActionData temp_data = new Restaurant.ActionData();
											temp_data.action_id = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
											offset += 4;
											int data_size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
											offset += 4;
											temp_data.bin = new byte[data_size];
					
											Array.Copy(m_pResponce, offset, temp_data.bin, 0, data_size);
											m_res.action_data.dataList.Add(temp_data);
											offset += data_size;
										}

										// A second count follows the ActionData records. It is
										// followed by that many ActionInfo records of eight 4-byte
										// fields, 32 bytes each.
										data_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
										offset += 4;

										for(uint i=0; i< data_num;i++){
											Restaurant.ActionInfo info = new Restaurant.ActionInfo();
											info.id = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset += 4;
											info.type = (Restaurant.ACTION_TYPE)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset += 4;
											info.target = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset += 4;
											info.priority = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset += 4;
											info.action_id = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset += 4;
											info.ctrl_flg = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset += 4;
											info.weight = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset += 4;
											info.core = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,offset));
											offset+=4;
							
											m_res.action_data.infoList.Add(info);
										}
									}


					 	}else{
					 		DebugUtil.LogError("response is 0!!");
					 		// Only a 200 status with a missing or empty body gets this fixed code.
					 		// For other statuses the error code is not touched here.
					 		m_nErrorCode = 57344u;
					 	}
					}
				} while(false);

			}
			catch (Exception e) 
			{
					// A reply shorter than its counts and lengths claim makes BitConverter or
					// Array.Copy throw. The error becomes a fixed code, and entries added before
					// the failure stay in m_res.
					DebugUtil.LogError("error:" + e.Message);
					m_nErrorCode = 20u;
			}
	
			if (m_comp_cb_func != null) {
					m_comp_cb_func (m_nErrorCode, m_res);
			}
		}
	//OverLoad
	//loginKEY側初期化、引き渡し
		public bool StartAsync(string loginkey,byte[] layout,int size, bool crypt=false, CompCbFunc cb_func=null) {
			// The new array is zero-filled, so a short key is padded with zeros: an 8-character
			// key fills bytes 0 to 7 and leaves 8 to 19 at zero. A null key throws at Length.
			byte[] loginKeyByte = new byte[20]; 
			int loginKeyLen=loginkey.Length;
			//文字列長が規定値を超えていたら超え分切り捨て
			if(loginKeyLen > 20) loginKeyLen = 20;
			{
				// ASCII yields one byte per character, so copying loginKeyLen bytes takes at most
				// the first 20 characters.
				Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey),0,loginKeyByte,0,loginKeyLen);//元データ、元データスタートポインタ、ターゲット、ターゲットスタートポインタ、長さ
				return StartAsync (loginKeyByte, layout,  size,  crypt, cb_func);
			}
		}
	//OverLoad
	//loginKEY側初期化、引き渡し
	//チェア情報付き
		public bool StartAsync(string loginkey,byte[] layout,int size, int valid_chairs ,bool crypt=false, CompCbFunc cb_func=null) {
			byte[] loginKeyByte = new byte[20]; 
			int loginKeyLen=loginkey.Length;
			//文字列長が規定値を超えていたら超え分切り捨て
			if(loginKeyLen > 20) loginKeyLen = 20;
			{
				Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey),0,loginKeyByte,0,loginKeyLen);//元データ、元データスタートポインタ、ターゲット、ターゲットスタートポインタ、長さ
				return StartAsync (loginKeyByte, layout,  size,  valid_chairs, crypt, cb_func);
			}
		}
	}
}
