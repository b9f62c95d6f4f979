/*
 * Sends a version check and decodes the reply. StartGetSystemVersionAsync posts the client version
 * string as the cver parameter. When the request completes, CompCallback parses the big-endian
 * binary reply into one SystemVersion object that every call reuses. It then hands the error code
 * and that object to the caller's callback. GetData returns the same object, so its contents
 * reflect the most recent parse.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// バージョンチェック
	/// </summary>
	public class ReqGetSystemVersion : NetCore.HttpRequest
	{
		/// <summary>
		/// 完了通知コールバック
		/// </summary>
		/// <param name="error">エラーコード</param>
		/// <param name="res">取得したバージョン情報</param>
		public delegate void CompCbFunc(uint error, SystemVersion res);

		private ReqGetSystemVersion.CompCbFunc m_comp_cb_func;

		private SystemVersion m_data = new SystemVersion();

		/// <summary>
		/// 非同期で開始
		/// </summary>
		/// <returns></returns>
		public bool StartGetSystemVersionAsync(string version, bool crypt = false, ReqGetSystemVersion.CompCbFunc cb_func = null)
		{
			bool result = false;
			// When base.IsRun() reports true, no query is built, nothing is sent and false is
			// returned.
			if (!base.IsRun())
			{
				NetCore.HttpQuery httpQuery = new NetCore.HttpQuery(1024u);
				httpQuery.Start(true);
				httpQuery.AddQueryParam("cver", version);
				if (httpQuery.End())
				{
					this.m_comp_cb_func = cb_func;
					if (base.SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_SYSTEM_VERSION), httpQuery, crypt, new NetCore.HttpRequest.RequestCompCbFunc(this.CompCallback), 300000))
					{
						if (base.Run(null))
						{
							this.m_comp_cb_func = cb_func;
							result = true;
						}
					}
				}
			}
			return result;
		}

		public SystemVersion GetData()
		{
			return this.m_data;
		}

		/// <summary>
		/// 非同期完了通知コールバック
		/// </summary>
		private void CompCallback()
		{
			try
			{
				if (this.m_nStatusCode == 200)
				{
					if (this.m_pResponce != null && this.m_pResponce.Length > 0)
					{
						int nPos = 0;

						// Reply layout is a 4-byte big-endian error code, then, only when it is 0,
						// two 4-byte big-endian versions; e.g. 00 00 00 00 | 00 00 00 07 | 00 00
						// 00 06 gives now 7 and available 6.
						this.m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
						nPos += 4;

						if (m_nErrorCode == 0)
						{
							this.m_data.now_client_version = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
							nPos += Marshal.SizeOf(m_data.now_client_version);

							
							this.m_data.available_client_version = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.m_pResponce, nPos));
							nPos += Marshal.SizeOf(m_data.available_client_version);
						}
					}
					else
					{
						DebugUtil.LogError("response is 0!!");
						this.m_nErrorCode = 57344u;
					}
				}
			}
			catch (Exception ex)
			{
				DebugUtil.LogError("error:" + ex.Message);
				this.m_nErrorCode = 20u;
			}
			// Reached on every path, including a non-200 status where this method leaves
			// m_nErrorCode as it was; fields of m_data not rewritten keep their earlier values.
			if (this.m_comp_cb_func != null)
			{
				this.m_comp_cb_func(this.m_nErrorCode, this.m_data);
			}
		}

	}
}
