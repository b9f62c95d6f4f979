/*
 * Reserves an item-shop exchange by posting the login key, sku_id and type 1 to
 * EXCHANGE_ITEM_SHOP_PRODUCT, the URL id that the confirm request shares with type 2. The returned
 * article text is stored in one ExchangeItemShopProductReserve, which GetData returns. A new
 * request is refused while one is running. CompCallback decodes the reply, records m_nErrorCode
 * and then calls the caller's callback.
 */
namespace IxtaVel
{
	public class ExchangeItemShopProductReserve
	{
		public string result_article;
	}

	
	public class ReqExchangeItemShopProductReserve : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ExchangeItemShopProductReserve res );

		private CompCbFunc		m_comp_cb_func;
		private ExchangeItemShopProductReserve m_data;

				
	// Public Methods.
		
		public				ReqExchangeItemShopProductReserve()						{ m_data = new ExchangeItemShopProductReserve(); }

		/// @brief	ショップ交換予約
		/// @param	id	sku_id				：ショップでの商品ID（購入するアイテムのID）
		public bool			StartExchangeItemShopProductReserveAsync(byte[] loginkey, uint id, bool crypt=false, CompCbFunc cb_func=null)
		{
			// Returns true only when nothing was running and the query, the request setup and Run
			// all succeeded.
			bool ret = false;
			if (!this.IsRun())
			{
				var	id_cp = ReqUrlTable.URL_ID.EXCHANGE_ITEM_SHOP_PRODUCT;
				var	query = new NetCore.HttpQuery((uint)(1*1024));
				query.Start(true);
				query.AddQueryParam( "loginkey", loginkey, (uint)20 );
				// sku_id is the only item-specific value sent, so the type value alone tells this
				// call apart from the confirm call on the shared URL.
				query.AddQueryParam( "sku_id", id );
				query.AddQueryParam( "type", (uint)1 );//予約
				if (query.End())
				{
					m_comp_cb_func = cb_func;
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


		public ExchangeItemShopProductReserve GetData()							{ return m_data; }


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
	                
						// The error code comes first as 4 big-endian bytes. On 0, the 768-byte
						// UTF-8 article follows with its trailing '\0' characters trimmed. Any
						// shorter reply throws, giving 20.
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
