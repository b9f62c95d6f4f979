/*
 * Posts a packed Google store receipt with an error code, error text, platform, OS version and log
 * to the Google confirm endpoint, then parses the reply into a PurchaseGoogleStoreConfirm. The
 * start method builds a query in a 4096-byte buffer, larger than the App Store confirm uses, and
 * passes CompCallback to SetupPostRequest. CompCallback decodes the reply into m_data, which is
 * reused, and always reports through the stored callback.
 */
using System;
using NetCore;

namespace IxtaVel
{
	public class PurchaseGoogleStoreConfirm
	{
        public string name;
	}

    public class ReqPurchaseGoogleStoreConfirm : HttpRequest
    {
		public delegate void CompCbFunc(uint error, PurchaseGoogleStoreConfirm res);
		private CompCbFunc m_comp_cb_func;

        /* response結果 */
        private PurchaseGoogleStoreConfirm m_data = new PurchaseGoogleStoreConfirm();

		/// <summary>
		/// Returns false if a request is still running, the receipt packs to null, the query fails
		/// to end, or setup or Run fails. Otherwise the request is in flight and true is returned.
		/// </summary>
		public bool StartPurchaseGoogleStoreConfirmAsync(byte[] loginkey, PurchaseGoogleStoreReceiptData receipt, int errorCode, string errorString, byte[] log = null, bool	crypt = false, CompCbFunc cb_func = null)
        {
            bool	result = false;

            if (IsRun() == false) {
                byte[] receiptData = receipt.getPackData();

                if (receiptData == null) {
                    return false;
                }

                HttpQuery	query = new HttpQuery(4096);
				query.Start(true);
                query.AddQueryParam("loginkey", loginkey, 20u);
                query.AddQueryParam("receipt", receiptData, receipt.getPackSize());
                query.AddQueryParam("error", (uint)errorCode);
                query.AddQueryParam("errorstr", errorString);
                query.AddQueryParam("platform", DeviceType.Platform);
                query.AddQueryParam("osver", DeviceInfo.GetOSVersionString());
                query.AddQueryParam("log", log, (uint)log.Length);

				if(query.End()){

					m_comp_cb_func = cb_func;
				
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PURCHASE_GOOGLE_STORE_CONFIRM), query, crypt, CompCallback, 300000) && Run(null)) {
						m_comp_cb_func = cb_func;
						result = true;
					}    
		        }
            }

            return result;
        }

		public PurchaseGoogleStoreConfirm GetData() { 
		    return m_data; 
		}

			
        /// <summary>
        /// A non-200 status leaves m_nErrorCode unchanged. An empty body sets 57344, any exception
        /// sets 20, and the callback then receives m_nErrorCode and m_data.
        /// </summary>
        private void CompCallback()
        {
            try {
                if (m_nStatusCode == 200) {
                    if (null != m_pResponce && m_pResponce.Length > 0) {
                        int offset = 0;

                        char[] trim_chars = {(char)0x00};

                        /* エラーコード */
                        m_nErrorCode = (uint)(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset)));
                        offset += sizeof(int);

                        if (m_nErrorCode == 0) {
                            // The name is a 48-byte zero-padded field at offset 4, so success
                            // needs 52 bytes. A failed reply leaves the previous name in the
                            // reused m_data.
                            m_data.name = System.Text.Encoding.UTF8.GetString(m_pResponce, offset, 48).TrimEnd(trim_chars);
                            offset += 48;
                        }
                    } else {
                        DebugUtil.LogError("response is 0!!");
                        m_nErrorCode = 57344;
                    }
                }
            } catch (Exception e) {
                DebugUtil.LogError("error:" + e.Message);

                m_nErrorCode = 20;
            }

			if (m_comp_cb_func != null) {
			    m_comp_cb_func(m_nErrorCode, m_data);
   		    }
        }
    }
}
