/*
 * Fetches the item shop catalogue and decodes it into ItemShopProductList, with one
 * ItemShopProductData object per product. StartGetItemShopProductListAsync posts only the
 * loginkey. CompCallback parses m_pResponce and passes the error code and list object to the
 * stored callback, not by ref. GetData returns the same m_data instance the callback received.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// Holds one decoded 267-byte product record. The enum fields are cast straight from single
	/// bytes without range checks, so unknown values pass through as undeclared enum values.
	/// </summary>
	public class ItemShopProductData
	{
		public uint						id;				// 謎番号
		public uint						tex_id;			// テクスチャ共通番号
		public string					name;			// 名前
		public string					exp;			// 説明文
		public ITEM_SHOP_PRODUCT_TAB	tab;			// 表示タブ
		public SHOP_BUY_TYPE			type;			// 購入通貨タイプ
		public uint						money;			// 消費数
		public SHOP_ITEM_STATS			stats;			// 状態
	}

	public class ItemShopProductList
	{
		public uint					total_num;		// 搭乗商品数
		public ItemShopProductData[]list;			// 商品リスト
	}

	public class ReqGetItemShopProductList : NetCore.HttpRequest
	{		
		public delegate void	CompCbFunc( uint error, ItemShopProductList res );
		private CompCbFunc		m_comp_cb_func;
		
		private ItemShopProductList	m_data = new ItemShopProductList();
				
		public ReqGetItemShopProductList()
		{
		}

		/// <summary>
		/// Returns false while a request is running; otherwise it returns true only when the query,
		/// setup and Run all succeed.
		/// </summary>
		public bool StartGetItemShopProductListAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
	    {
            bool    ret = false;
            if( !IsRun() ){
                NetCore.HttpQuery    query = new NetCore.HttpQuery( 1024 );
                query.Start( true );
                query.AddQueryParam( "loginkey", loginkey, KeyData.LOGIN_KEY_SIZE );
                if( query.End() ){
                	m_comp_cb_func = cb_func;
                    if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_ITEM_SHOP_PRODUCT_LIST ), query, crypt, CompCallback, 300000 ) ){
                        if( Run() ){
                        	m_comp_cb_func = cb_func;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }
        
        public ItemShopProductList GetData()
        {
            return m_data;
        }

		/// <summary>
		/// The reply is a 4-byte error code and 4-byte unsigned count, then per product: id 4,
		/// tex_id 4, name 48, exp 204, tab 1, type 1, money 4, stats 1, for 267 bytes. Two products
		/// need 8 + 534 = 542 bytes. Integers are big-endian, and strings lose their trailing NULs.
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
							// The count is read as unsigned, so a wire value with the top bit set
							// becomes a very large count. Any exception from the resulting
							// allocation or reads is caught and reported as code 20.
							m_data.total_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							p += Marshal.SizeOf( m_data.total_num );
							if( m_data.total_num > 0 ){
								m_data.list = new ItemShopProductData[ m_data.total_num ];
								for( var i = 0; i < m_data.total_num; ++i ){
									// Each element is a class, so it is constructed before its
									// fields are written.
									m_data.list[i] = new ItemShopProductData();
									m_data.list[i].id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += Marshal.SizeOf( m_data.list[i].id );
									m_data.list[i].tex_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += Marshal.SizeOf( m_data.list[i].tex_id );
									m_data.list[i].name = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 48 ).TrimEnd( charTrimTarget );
									p += 48;
									m_data.list[i].exp = System.Text.Encoding.UTF8.GetString( m_pResponce, p, 204 ).TrimEnd( charTrimTarget );
									p += 204;
									m_data.list[i].tab = (ITEM_SHOP_PRODUCT_TAB)m_pResponce[p];
									++p;
									m_data.list[i].type = (SHOP_BUY_TYPE)m_pResponce[p];
									++p;
									m_data.list[i].money = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += Marshal.SizeOf( m_data.list[i].money );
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
