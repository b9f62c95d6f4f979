/*
 * Fetches the jewel shop catalogue and decodes it into JewelShopProductList, creating one
 * JewelShopProductData object per product. StartGetJewelShopProductListAsync posts the loginkey.
 * CompCallback parses the reply into m_data and passes the error code and list to the stored
 * callback. GetData returns that same instance, so a later request overwrites what earlier callers
 * hold.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// One 265-byte product record: id 4, tex_id 4, name 48, exp 204, price 4, stats 1.
	/// </summary>
	public class JewelShopProductData
	{
		public uint					id;				// 謎番号
		public uint					tex_id;			// テクスチャ共通番号
		public string				name;			// 名前
		public string				exp;			// 説明文
		public uint					price;			// 値段
		public SHOP_ITEM_STATS		stats;			// 状態
	}

	public class JewelShopProductList
	{
		public uint					total_num;		// 搭乗商品数
		public JewelShopProductData[]list;			// 商品リスト
	}

	public class ReqGetJewelShopProductList : NetCore.HttpRequest
	{		
		public delegate void	CompCbFunc( uint error, JewelShopProductList res );
		private CompCbFunc		m_comp_cb_func;
		
		private JewelShopProductList	m_data = new JewelShopProductList();
				
		public ReqGetJewelShopProductList()
		{
		}

		/// <summary>
		/// A busy instance returns false and keeps its earlier callback. Success needs the query,
		/// setup and Run to succeed.
		/// </summary>
		public bool StartGetJewelShopProductListAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
	    {
            bool    ret = false;
            if( !IsRun() ){
                NetCore.HttpQuery    query = new NetCore.HttpQuery( 1024 );
                query.Start( true );
                query.AddQueryParam( "loginkey", loginkey, KeyData.LOGIN_KEY_SIZE );
                if( query.End() ){
                	m_comp_cb_func = cb_func;
                    if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_JEWEL_SHOP_PRODUCT_LIST ), query, crypt, CompCallback, 300000 ) ){
                        if( Run() ){
                        	m_comp_cb_func = cb_func;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }
        
        public JewelShopProductList GetData()
        {
            return m_data;
        }

		/// <summary>
		/// Parses a 4-byte error code, a 4-byte unsigned count and count records; three products
		/// take 8 + 795 = 803 bytes. A nonzero error code skips the body, a non-200 status skips
		/// parsing altogether, and an empty body sets code 57344. Exceptions from short replies
		/// become code 20. The callback is invoked in every case where one is stored.
		/// </summary>
		private void CompCallback()
		{
			try {			
				// 200のときだけ成功としたいけどこのAPIではそうはいかないので、200とそれ以外で分岐する
				if( m_nStatusCode == (int)HTTP_STATUS_CODE.OK ){
					if( m_pResponce != null && m_pResponce.Length > 0 ){
						// 受信した順に中身を解析する
						int     p = 0;

						char[]  charTrimTarget = new char[1] { '\0' };

						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						p += Marshal.SizeOf( m_nErrorCode );
						if( m_nErrorCode == 0 ){
							m_data.total_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							p += Marshal.SizeOf( m_data.total_num );
							// With a count of zero, the list keeps its previous array while
							// total_num reads 0.
							if( m_data.total_num > 0 ){
								m_data.list = new JewelShopProductData[ m_data.total_num ];
								for( var i = 0; i < m_data.total_num; ++i ){
									m_data.list[i] = new JewelShopProductData();
									m_data.list[i].id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += Marshal.SizeOf( m_data.list[i].id );
									m_data.list[i].tex_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += Marshal.SizeOf( m_data.list[i].tex_id );
									m_data.list[i].name = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 48 ).TrimEnd( charTrimTarget );
									p += 48;
									m_data.list[i].exp = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 204 ).TrimEnd( charTrimTarget );
									p += 204;
									m_data.list[i].price = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += Marshal.SizeOf( m_data.list[i].price );
									// stats is a one-byte enum cast with no range check.
									m_data.list[i].stats = (SHOP_ITEM_STATS)m_pResponce[p];
									++p;
								}
							}
						}
					} else {
						DebugUtil.LogError( "response is 0!!" );
						m_nErrorCode = 57344;
					}
				}
			} catch( Exception e ) {
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20;
			}

			if( m_comp_cb_func != null ){
				m_comp_cb_func( m_nErrorCode, m_data );
			}
		}
	}
}
