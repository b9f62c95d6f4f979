/*
 * Posts a gacha draw request with the login key and decodes the reply as a size-prefixed
 * MessagePack map. The reply is kept in one ResDrawGacha that is handed to the callback and
 * returned by GetData. CompCallback fills only its raw data and unpacked table.
 */
using System.Collections.Generic;
using System.Net;
using System;
using MsgPack;

namespace IxtaVel {
	/// <summary>
	/// Holds one draw result. Besides data and tbl, it declares counts, recipe id arrays, effect
	/// ids and a sound id, which CompCallback does not assign.
	/// </summary>
	public class ResDrawGacha
	{
		public Dictionary<object,object> tbl;
		public byte[] data;
		public int num;// 引いた回数
		public int[] recipe_id;// 抽選結果0 0-999
		public int present_num;// 引いた回数
		public int[] present_recipe_id;// 抽選結果0 0-999
		public int effect_base;// 演出表示対象
		public int effect_add1;// 演出表示対象
		public int effect_add2;// 演出表示対象
		public int effect_last;// 演出表示対象
		public int se;// 演出に使用するSEのID
	}

	public class ReqDrawGacha : NetCore.HttpRequest {
		public delegate void CompCbFunc(uint error, ResDrawGacha data);
		ReqDrawGacha.CompCbFunc m_comp_cb_func=null;
		ResDrawGacha m_data = new ResDrawGacha();


		public ReqDrawGacha() {

		}

		public bool StartAsync(byte[] loginkey, uint gacha_id = 0, bool crypt=false, CompCbFunc cb_func = null) {
			bool res = false;
			if (!IsRun()) {
				NetCore.HttpQuery query = new NetCore.HttpQuery(1024);
				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20);
				if (query.End() == true) {
					m_comp_cb_func = cb_func;
					if (this.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.DRAW_GACHA), query, crypt, new RequestCompCbFunc(CompCallback), 300000) && this.Run()) {
						m_comp_cb_func = cb_func;
						res = true;
					}
				}
			}
			return res;
		}

		public ResDrawGacha GetData(){
			return m_data;
		}
	
		private void CompCallback() {
			try {
				if (m_nStatusCode == 200) {
					if (m_pResponce != null && 0 < m_pResponce.Length) {
						int offset = 0;

						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
						if (m_nErrorCode == 0) {
							// Same layout as the communicate reply: a 4-byte big-endian length,
							// then that many bytes of MessagePack data. A length of 0 or less
							// leaves data and tbl as they were.
							int data_size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
							if (0 < data_size) {
								m_data.data = new byte[data_size];
								Array.Copy(m_pResponce, offset, m_data.data, 0, data_size);

								CustomBoxingPacker pk = new CustomBoxingPacker();
								// Unpacked with CustomBoxingPacker. A non-null top-level value
								// that is not a Dictionary<object,object> makes the cast throw,
								// and the catch sets error 20.
								m_data.tbl = (Dictionary<object,object>)pk.Unpack(m_data.data);
							}
						}
						
					} else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:" + e.Message);
				m_nErrorCode = 20;
			}
			// Called after success and after every failure path, always with the same m_data
			// object.
			if (m_comp_cb_func != null) {
				m_comp_cb_func(m_nErrorCode, m_data);
			}
		}
	}
}
