/*
 * Packs the caller's furniture id and count pairs into a binary ex_data parameter, posts it with
 * the login key to EXCHANGE_FURNITURE_RESERVE, and decodes the reply into totals plus one
 * ResExchangeFurnitureData row per item. ReqExchangeFurnitureData holds the pairs going out. All
 * reply data lands in a single ExchangeFurnitureReserve that CompCallback refills and GetData
 * returns. Nothing is sent while a request is already running on this object.
 */
namespace IxtaVel
{
	/// <summary>
	/// A furniture id and count pair, read by StartExchangeFurnitureReserveAsync when it builds
	/// ex_data.
	/// </summary>
	public class ReqExchangeFurnitureData
	{
		protected ushort			_furniture_id;
		protected ushort			_num;

        public				ReqExchangeFurnitureData( ushort furniture_id, ushort num )
        { 
			 _furniture_id = furniture_id;
			 _num = num;
        }
		public ushort		getFurnitureId()										{ return _furniture_id; }					
        public ushort		getNum()												{ return _num; }					

	};
	
	public class ResExchangeFurnitureData
	{
		public ushort		furniture_id;			// 家具のID
		public ushort		num;					// 個数
		public uint 		price;					// 価格
		public SHOP_BUY_TYPE 		type;			// 金額・ジュエルの別
	};
	public class ExchangeFurnitureReserve
	{
		public uint			total_rich;				// 費用
		public uint			total_jewel;			// 費用（ジュエル）
		public uint			total_num;												// 個数
		public ResExchangeFurnitureData[]	list;
	};
	
	public class ReqExchangeFurnitureReserve : NetCore.HttpRequest
	{
		public delegate void CompCbFunc(uint error, ExchangeFurnitureReserve res );

		private CompCbFunc		m_comp_cb_func;
		private ExchangeFurnitureReserve m_data;

				
	// Public Methods.
		
		public				ReqExchangeFurnitureReserve()						{ m_data = new ExchangeFurnitureReserve(); }

		/// <summary>
		/// A null ex_list throws on the Count read. An empty one sends total 0 with a zero-length
		/// ex_data.
		/// </summary>
		public bool			StartExchangeFurnitureReserveAsync(  byte[] loginkey, System.Collections.Generic.List<ReqExchangeFurnitureData> ex_list, bool crypt=false, CompCbFunc cb_func=null )
		{
			bool ret = false;
			if (!this.IsRun())
			{
				var	id_cp = ReqUrlTable.URL_ID.EXCHANGE_FURNITURE_RESERVE; 
				var	query = new NetCore.HttpQuery((uint)(1*1024));
				
				query.Start(true);
				query.AddQueryParam( "loginkey", loginkey, (uint)20 );
				query.AddQueryParam( "total", (uint)(ex_list.Count) );

				// Four bytes per pair, the id then the count, each big-endian 16-bit, so id 7 with
				// count 2 becomes 00 07 00 02. Casting to short preserves the bits of values above
				// 32767.
				uint ex_data_size = (uint)(ex_list.Count*sizeof(ushort)*2);
				byte[] ex_data_array = new byte[ex_data_size];
				int idx = 0;
				byte[] num2byte = new byte[sizeof(ushort)];
				foreach(ReqExchangeFurnitureData val in ex_list) {
					num2byte = System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((short)(val.getFurnitureId())));
					ex_data_array[idx] = num2byte[0];
					ex_data_array[idx+1] = num2byte[1];
					idx += sizeof(ushort);
					
					num2byte = System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder((short)(val.getNum())));
					ex_data_array[idx] = num2byte[0];
					ex_data_array[idx+1] = num2byte[1];
					idx += sizeof(ushort);
				}
				
				query.AddQueryParam( "ex_data", ex_data_array, (uint)ex_data_size);
				if (query.End())
				{
					m_comp_cb_func = cb_func;

					if (this.SetupPostRequest( ReqUrlTable.Ref(id_cp), query, crypt, CompCallback, (int)(5*60*1000) ) && 
						this.Run(null)
					)
					{
						m_comp_cb_func = cb_func;
						ret = true;
					}
				}
			}
			
			return ret;
		}
		public ExchangeFurnitureReserve GetData()							{ return m_data; }
		
		private void		CompCallback()
		{
		    try 
		    {
				if (m_nStatusCode == 200)
				{
					if (m_pResponce != null && m_pResponce.Length > 0)
					{
						int	pt = 0;
						
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));											pt += sizeof(int);

						if (m_nErrorCode == 0)
						{
							// total_rich, total_jewel and total_num follow the error code, so the
							// rows start at offset 16.
							m_data.total_rich = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));												pt += sizeof(int);
							m_data.total_jewel = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));												pt += sizeof(int);
							m_data.total_num = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));													pt += sizeof(int);

							// When total_num is 0, list is not replaced and keeps its earlier
							// value (null on a fresh object).
							if (m_data.total_num > 0)
							{
								m_data.list = new ResExchangeFurnitureData[m_data.total_num];
								// A row is 9 bytes: a 2-byte id, a 2-byte count, a 4-byte price
								// and a 1-byte type; 2 rows therefore end at offset 34. A
								// truncated reply throws and becomes error 20.
								for (int i = 0; i < m_data.total_num; i++)
								{
									m_data.list[i] = new ResExchangeFurnitureData();
									m_data.list[i].furniture_id = (ushort)System.Net.IPAddress.NetworkToHostOrder((short)System.BitConverter.ToInt16( m_pResponce, pt ));
									pt += sizeof(ushort);
									m_data.list[i].num = (ushort)System.Net.IPAddress.NetworkToHostOrder((short)System.BitConverter.ToInt16( m_pResponce, pt ));
									pt += sizeof(ushort);
									m_data.list[i].price = (uint)System.Net.IPAddress.NetworkToHostOrder((int)System.BitConverter.ToInt32( m_pResponce, pt ));
									pt += sizeof(uint);
									m_data.list[i].type		 = (SHOP_BUY_TYPE)m_pResponce[pt];																					pt += sizeof(byte);
								}
							}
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
