/*
 * Confirms an item-shop exchange by posting the login key with type 2 to
 * EXCHANGE_ITEM_SHOP_PRODUCT, the same URL id the reserve request uses with type 1. The reply's
 * article text is stored in one ExchangeItemShopProductConfirm, which GetData returns. The request
 * starts only when none is running. CompCallback decodes the reply, sets m_nErrorCode and calls
 * the caller's callback.
 */
namespace IxtaVel
{
	public class ExchangeItemShopProductConfirm
	{
		public string result_article;
	}

	
	public class ReqExchangeItemShopProductConfirm : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ExchangeItemShopProductConfirm res );

		private CompCbFunc		m_comp_cb_func;
		private ExchangeItemShopProductConfirm m_data;

				
	// Public Methods.
		
		public				ReqExchangeItemShopProductConfirm()						{ m_data = new ExchangeItemShopProductConfirm(); }

		/// <summary>
		/// Sends only loginkey and type, with no sku_id.
		/// </summary>
		public bool			StartExchangeItemShopProductConfirmAsync(byte[] loginkey, bool crypt=false, CompCbFunc cb_func=null)
		{
			bool ret = false;
			if (!this.IsRun())
			{
				var	id_cp = ReqUrlTable.URL_ID.EXCHANGE_ITEM_SHOP_PRODUCT;
				var	query = new NetCore.HttpQuery((uint)(1*1024));
				query.Start(true);
				query.AddQueryParam( "loginkey", loginkey, (uint)20 );
				query.AddQueryParam( "type", (uint)2 );//確定
				if (query.End())
				{
					m_comp_cb_func = cb_func;
					// 300000 is the same value the other requests write as 5*60*1000.
					if (
						this.SetupPostRequest( ReqUrlTable.Ref(id_cp), query, crypt, CompCallback, 300000*(int)1 )&&
						this.Run( null )
					)
					{
						m_comp_cb_func = cb_func;
						ret = true;
					}
				}
			}
			return ret;
		}


		public ExchangeItemShopProductConfirm GetData()							{ return m_data; }


		private void		CompCallback()
	    {
	        try 
	        {
	            if (m_nStatusCode == 200)
	            {
	                if (m_pResponce != null && m_pResponce.Length > 0)
	                {
						int	pt = 0;
						char[]	trim_chars_rep = new char[1];
	                
						// A 4-byte big-endian error code precedes a fixed 768-byte UTF-8 article
						// that is present only on code 0 and has its NUL padding trimmed. A reply
						// under 772 bytes throws, and the catch reports 20.
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));										pt += sizeof(int);

						if (m_nErrorCode == 0)
						{
							m_data.result_article	= System.Text.Encoding.UTF8.GetString( m_pResponce, pt, 768 ).TrimEnd(trim_chars_rep);
							pt += 768;
						}
	                }
	                else
	                {
	                    DebugUtil.LogError("response is 0!!");
	                    m_nErrorCode = 57344u;
	                }
	            }
	        }
	        catch (System.Exception e)
	        {
	            DebugUtil.LogError("error:" + e.Message);
	            m_nErrorCode = 20u;
	        }
					
			if (m_comp_cb_func != null) m_comp_cb_func( m_nErrorCode, m_data );
	    }
	};
}
