/*
 * Posts a binary payload with the login key and decodes the reply as a size-prefixed MessagePack
 * map. StartAsync sends the payload. CompCallback keeps both the raw bytes and the unpacked table
 * in one ResCommunicateData, which is reused across calls and handed to the callback.
 */
using System.Collections.Generic;
using System.Net;
using System;
using MsgPack;

namespace IxtaVel {
	/// <summary>
	/// data holds the raw reply payload and tbl its unpacked map. Both keep earlier values when a
	/// reply carries no payload.
	/// </summary>
	public class ResCommunicateData {
		public Dictionary<object,object> tbl;
		public byte[] data;
	}

	public class ReqCommunicate : NetCore.HttpRequest {
		public delegate void CompCbFunc(uint error, ResCommunicateData res);
		ReqCommunicate.CompCbFunc m_comp_cb_func=null;
		ResCommunicateData m_res = new ResCommunicateData();

		public ReqCommunicate() {
			
		}

		public bool StartAsync(byte[] loginkey, byte[] data , int size, bool crypt=false, CompCbFunc cb_func = null) {
			bool res = false;
			if (!IsRun()) {
				NetCore.HttpQuery query = new NetCore.HttpQuery(2048);
				query.Start(true);
				query.AddQueryParam("loginkey", loginkey, 20);
				query.AddQueryParam("data", data, (uint)size);
				// true.ToString() yields "True", so this parameter is sent as that text.
				query.AddQueryParam("use_php",true.ToString());
				if (query.End() == true) {
					m_comp_cb_func = cb_func;
					if (this.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.COMMUNICATE), query, crypt, new RequestCompCbFunc(CompCallback), 300000) && this.Run()) {
						m_comp_cb_func = cb_func;
						res = true;
					}
				}
			}
			return res;
		}
	
		private void CompCallback() {
			try {
				if (m_nStatusCode == 200) {
					if (m_pResponce != null && 0 < m_pResponce.Length) {
						int offset = 0;
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
						if (m_nErrorCode == 0) {
							// After the error code comes a 4-byte payload length; for example, 00
							// 00 00 10 means 16 payload bytes follow. A length of zero or less
							// skips copying and unpacking.
							int data_size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset));	offset += 4;
							if (0 < data_size) {
								m_res.data = new byte[data_size];
								Array.Copy(m_pResponce, offset, m_res.data, 0, data_size);

								BoxingPacker pk = new BoxingPacker();
								// The cast expects the payload to unpack to a
								// Dictionary<object,object>. A non-null top-level value of any
								// other type throws InvalidCastException, and the catch reports
								// 20.
								m_res.tbl = (Dictionary<object,object>)pk.Unpack(m_res.data);
								offset += data_size;
							}
						}

					} else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError(e);
				m_nErrorCode = 20;
			}
			if (m_comp_cb_func != null) {
				m_comp_cb_func(m_nErrorCode, m_res);
			}
		}
	}
}
