/*
 * Requests a purchase ticket from the App Store reserve endpoint and parses the reply into a
 * PurchaseAppStoreReserve that holds a 20-byte ticket and a 64-byte store product id. Both start
 * methods share the endpoint, the stored callback and CompCallback: one sends the caller's sku id,
 * and the restore variant sends a fixed constant instead. Either returns false while a request is
 * still running.
 */
using System;
using NetCore;

namespace IxtaVel
{
	public class PurchaseAppStoreReserve
	{
		public byte[]	reserve_ticket_id;
		public byte[]	store_product_id;
	}

    public class ReqPurchaseAppStoreReserve : HttpRequest
    {
		public delegate void CompCbFunc(uint error, PurchaseAppStoreReserve res);
		private CompCbFunc m_comp_cb_func;

        /* response結果 */
        private PurchaseAppStoreReserve m_data = new PurchaseAppStoreReserve();

		/// <summary>
		/// Returns true only if the query ends and both SetupPostRequest and Run succeed. The
		/// callback is stored before those calls and stays set if they fail.
		/// </summary>
		public bool StartPurchaseAppStoreReserveAsync(byte[] loginkey, uint id, bool	crypt = false, CompCbFunc cb_func = null)
        {
            bool	result = false;

            if (IsRun() == false) {
                HttpQuery	query = new HttpQuery(1024);
				query.Start(true);
                query.AddQueryParam("loginkey", loginkey, 20u);
				query.AddQueryParam("sku_id", id);

				if(query.End()){
					m_comp_cb_func = cb_func;
			        if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PURCHASE_APP_STORE_RESERVE), query, crypt, CompCallback, 300000) && Run(null)) {
						m_comp_cb_func = cb_func;
						result = true;
					}
		        }
            }

            return result;
        }
		
		public bool StartPurchaseAppStoreRestoreReserveAsync(byte[] loginkey, bool	crypt = false, CompCbFunc cb_func = null)
        {
            bool	result = false;

            if (IsRun() == false) {
                HttpQuery	query = new HttpQuery(1024);
				query.Start(true);
                query.AddQueryParam("loginkey", loginkey, 20u);
				// Same request as the method above, but with a fixed sku_id constant in place of a
				// caller-supplied id.
				query.AddQueryParam("sku_id", 268435440u);

				if(query.End()){
					m_comp_cb_func = cb_func;
			        if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PURCHASE_APP_STORE_RESERVE), query, crypt, CompCallback, 300000) && Run(null)) {
						m_comp_cb_func = cb_func;
						result = true;
					}
		        }
            }

            return result;
        }

		public PurchaseAppStoreReserve GetData() { 
		    return m_data; 
		}

			
        /// <summary>
        /// A non-200 status leaves m_nErrorCode untouched. An empty body sets 57344, an exception
        /// such as a short body sets 20, and the stored callback always runs.
        /// </summary>
        private void CompCallback()
        {
            try {
                if (m_nStatusCode == 200) {
                    if (null != m_pResponce && m_pResponce.Length > 0) {
                        int offset = 0;

                        /* エラーコード */
                        m_nErrorCode = (uint)(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset)));
                        offset += sizeof(int);

                        if (m_nErrorCode == 0) {
								// The ticket is read at offset 4 and the product id at offset 24,
								// so a success body needs 88 bytes. New arrays are made on each
								// success, so arrays returned earlier are not overwritten, and the
								// ticket's 20-byte length matches the ticket slot that the receipt
								// classes pack.
								m_data.reserve_ticket_id = new byte[20];
								Array.Copy(m_pResponce, offset, m_data.reserve_ticket_id, 0, 20);
								offset += 20;

								m_data.store_product_id = new byte[64];
								Array.Copy(m_pResponce, offset, m_data.store_product_id, 0, 64);
								offset += 64;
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
