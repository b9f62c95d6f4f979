/*
 * Saves a layout under a numbered slot and a name by POSTing to the PUT_LAYOUT_SAVE_LOAD URL. It
 * decodes the reply's action lists into a ResPutLayoutDataSaveLoad. StartAsync builds the query
 * and starts it only if no request is running on this instance. CompCallback later fills the
 * shared m_res and passes it with the error code to the stored callback.
 */
using UnityEngine;
using System;
using System.Net;

namespace IxtaVel
{
	public class ResPutLayoutDataSaveLoad
	{
		/// <summary>
		/// Stays null until the first 200 reply with a non-empty body. A callback after an earlier
		/// failure can therefore see null here.
		/// </summary>
		public Restaurant.ActionCtrlData 						action_data;
	}

	public class ReqPutLayoutDataSaveLoad : NetCore.HttpRequest {

		public delegate void CompCbFunc(uint error, ResPutLayoutDataSaveLoad res);

		private CompCbFunc 							m_comp_cb_func;
		private ResPutLayoutDataSaveLoad			m_res = new ResPutLayoutDataSaveLoad();


		public ReqPutLayoutDataSaveLoad():base(){
		}

		/// <summary>
		/// iLayoutDataSelectNum is cast to uint for layout_id, so a negative number wraps; for
		/// example, -1 is sent as 4294967295. This overload fixes the chair count at 1.
		/// </summary>
		public bool StartAsync (byte[] loginkey, int iLayoutDataSelectNum, string layoutName, byte[] layout, int size, bool crypt=false, CompCbFunc cb_func=null) {
			bool ret = false;
			if ( IsRun() == false ){
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024*10);
				query.Start(true);
				{
					// パラメータセット

					query.AddQueryParam("loginkey", loginkey,20);
					query.AddQueryParam("layout_id", (uint)iLayoutDataSelectNum);		//No.指定
					query.AddQueryParam("layout_name", layoutName);
					query.AddQueryParam("layout", layout,(uint)size);
					query.AddQueryParam("size", (uint)size);
					query.AddQueryParam("chairs", 1);
				}
				if ( query.End() ){
					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PUT_LAYOUT_SAVE_LOAD), query, crypt, CompCallback)){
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
		public bool StartAsync (byte[] loginkey, int iLayoutDataSelectNum, string layoutName, byte[] layout, int size, int valid_chairs, bool crypt=false, CompCbFunc cb_func=null) {
			// Same request with valid_chairs sent as the chair count.
			bool ret = false;
			if ( IsRun() == false ){
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024*10);
				query.Start(true);
				{
					// パラメータセット

					query.AddQueryParam("loginkey", loginkey,20);
					query.AddQueryParam("layout_id", (uint)iLayoutDataSelectNum);		//No.指定
					query.AddQueryParam("layout_name", layoutName);
					query.AddQueryParam("layout", layout,(uint)size);
					query.AddQueryParam("size", (uint)size);
					query.AddQueryParam("chairs", (uint)valid_chairs);
				}
				if ( query.End() ){
					m_comp_cb_func = cb_func;
					if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PUT_LAYOUT_SAVE_LOAD), query, crypt, CompCallback)){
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
		public ResPutLayoutDataSaveLoad GetResLayoutDataSaveLoad()
		{
			// Returns the object shared with the callback; a later reply on this instance changes
			// its content.
			return m_res;
		}



		//コールバックを受けてユーザーのコールバックを動作させる
		private void CompCallback()
		{
			try
			{
				if (m_nStatusCode == 200)
				{//受け取りデータがＯＫだったら
					if (m_pResponce != null && m_pResponce.Length > 0)
					{
						int offset = 0;
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset));
						offset += 4;

						//---ツッコミウィンドウの情報
						m_res.action_data = new Restaurant.ActionCtrlData();

						// More than 4 bytes must follow the error code. An 8-byte reply, even one
						// carrying a zero count, skips both lists.
						if (m_pResponce.Length-offset >4)
						{
							uint data_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, offset) );
							offset += 4;
							for(uint i=0; i< data_num; i++){
								Restaurant.ActionData temp_data = new Restaurant.ActionData();
								temp_data.action_id = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
								offset += 4;
								int data_size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));
								offset += 4;
								// data_size comes straight from the reply. A negative value makes
								// this allocation throw, and the catch below turns that into a
								// fixed error code.
								temp_data.bin = new byte[data_size];

								Array.Copy(m_pResponce, offset, temp_data.bin, 0, data_size);
								m_res.action_data.dataList.Add(temp_data);
								offset += data_size;
							}

							// Offset now sits after the last ActionData record. Two records of 5
							// and 0 bytes, for example, leave it at 8 + 13 + 8 = 29.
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
						// Reached only for a 200 status whose body is missing or empty.
						m_nErrorCode = 57344u;
					}
				}
			}
			catch (Exception e)
			{
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20u;
			}

			// Runs on success and on failure alike, so callers must check the error code before
			// using m_res.
			if (m_comp_cb_func != null) {
				m_comp_cb_func (m_nErrorCode, m_res);
			}
		}
	}
}
