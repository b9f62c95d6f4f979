/*
 * Requests a purchase ticket from the Kiwi reserve endpoint for one sku id and decodes the reply
 * into a PurchaseKiwiStoreReserve. Beyond the ticket and product id that the other reserve replies
 * carry, this reply adds a name and a price. CompCallback sets m_nErrorCode, fills m_data on
 * success, and always reports through the stored callback.
 */
using System;
using NetCore;

namespace IxtaVel
{
	public class PurchaseKiwiStoreReserve
	{
		public byte[]	reserve_ticket_id;
		public byte[]	store_product_id;
		public string	name;
		public uint		price;
	}

    public class ReqPurchaseKiwiStoreReserve : HttpRequest
    {
		public delegate void CompCbFunc(uint error, PurchaseKiwiStoreReserve res);
		private CompCbFunc m_comp_cb_func;

        /* response結果 */
        private PurchaseKiwiStoreReserve m_data = new PurchaseKiwiStoreReserve();

		/// <summary>
		/// Returns false if a request is still running, the query fails to end, or setup or Run
		/// fails. The callback stays stored in each of those cases.
		/// </summary>
		public bool StartPurchaseKiwiStoreReserveAsync(byte[] loginkey, uint id, bool crypt = false, CompCbFunc cb_func = null)
        {
            bool	result = false;

            if (IsRun() == false) {
                HttpQuery	query = new HttpQuery(1024);
				query.Start(true);
                query.AddQueryParam("loginkey", loginkey, 20u);
				query.AddQueryParam("sku_id", id);

				if(query.End()){
					m_comp_cb_func = cb_func;
			        if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PURCHASE_KIWI_STORE_RESERVE), query, crypt, CompCallback, 300000) && Run(null)) {
						m_comp_cb_func = cb_func;
						result = true;
					}
		        }
            }

            return result;
        }

		public PurchaseKiwiStoreReserve GetData() { 
		    return m_data; 
		}

			
        /// <summary>
        /// A non-200 status leaves m_nErrorCode as it was. An empty body sets 57344, and any
        /// exception sets 20.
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
							// Fields are read at offsets 4 (ticket), 24 (product id), 88 (48-byte
							// name) and 136 (price), so a success body needs 140 bytes.
							m_data.reserve_ticket_id = new byte[20];
							Array.Copy(m_pResponce, offset, m_data.reserve_ticket_id, 0, 20);
							offset += 20;
							
							m_data.store_product_id = new byte[64];
							Array.Copy(m_pResponce, offset, m_data.store_product_id, 0, 64);
							offset += 64;
				
							m_data.name = System.Text.Encoding.UTF8.GetString(m_pResponce, offset, 48).TrimEnd(trim_chars);
							offset += 48;
							
							// The price is a big-endian 4-byte value: bytes 00 00 01 F4 give 500.
							// Marshal.SizeOf of a uint is 4, which advances the offset to 140.
							m_data.price = (uint)(System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, offset)));
		        			offset += System.Runtime.InteropServices.Marshal.SizeOf(m_data.price);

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
