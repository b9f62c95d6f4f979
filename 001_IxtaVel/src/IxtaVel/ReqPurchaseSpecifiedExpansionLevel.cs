/*
 * Posts a login key and an expansion level to the expansion-level purchase endpoint, then parses
 * the reply into a PurchaseSpecifiedExpansionLevel that holds one text field. The start method
 * follows the same pattern as the purchase requests: it refuses while a request is running, stores
 * the callback, and passes CompCallback to SetupPostRequest. The reused m_data keeps its previous
 * text when a reply fails.
 */
using System;
using NetCore;

namespace IxtaVel
{
	public class PurchaseSpecifiedExpansionLevel
	{
        public string	result_article;
	}


    public class ReqPurchaseSpecifiedExpansionLevel : HttpRequest
    {
		public delegate void CompCbFunc(uint error, PurchaseSpecifiedExpansionLevel res);
		private CompCbFunc m_comp_cb_func;

        private PurchaseSpecifiedExpansionLevel m_data = new PurchaseSpecifiedExpansionLevel();


        /// <summary>
        /// Returns true only if the query ends and both SetupPostRequest and Run succeed. Otherwise
        /// it returns false, and any callback stored before those calls stays set.
        /// </summary>
        public bool StartPurchaseSpecifiedExpansionLevelAsync(byte[] loginkey, uint expansion_level, bool crypt = false, CompCbFunc cb_func = null)
        {
			bool result = false;
			
			if(IsRun() == false){
				HttpQuery query = new HttpQuery(1024);
				query.Start(true);
                query.AddQueryParam("loginkey", loginkey, 20u);
                query.AddQueryParam("ex_level", expansion_level);
				
				if(query.End()){
					m_comp_cb_func = cb_func;
			        if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.PURCHASE_SPECIFIED_EXPANSION_LEVEL), query, crypt, CompCallback, 300000) && Run(null)) {
						m_comp_cb_func = cb_func;
						result = true;
					}
				}
			}
          
            return result;
        }


        public PurchaseSpecifiedExpansionLevel GetData() { 
		    return m_data; 
		}
        

        /// <summary>
        /// A status other than 200 leaves m_nErrorCode unchanged. An empty body sets 57344, an
        /// exception sets 20, and the callback then receives m_nErrorCode and m_data.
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

							
							// The text is a 768-byte zero-padded UTF-8 field at offset 4, so a
							// success body needs at least 772 bytes. Trailing zero characters are
							// trimmed.
							m_data.result_article = System.Text.Encoding.UTF8.GetString(m_pResponce, offset, 768).TrimEnd(trim_chars);
                            offset += 768;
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
