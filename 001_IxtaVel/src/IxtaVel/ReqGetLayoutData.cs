/*
 * Downloads a user's layout by uid and decodes the reply into a reused ResGetLayoutData. That
 * object holds raw layout bytes, an optional stage id and optional action tables. The byte-array
 * and string overloads of StartAsync post loginkey and uid, and the StartMyLayoutAsync variants
 * pass uid 0. The string forms first pack the key into a fixed-size byte buffer. CompCallback
 * parses the reply and passes the error code and m_res to the stored callback, and GetLayoutData
 * returns the same object.
 */
using System;
using System.Net;
using UnityEngine;

namespace IxtaVel
{
	/// <summary>
	/// Filled by ReqGetLayoutData; size equals layout.Length after a successful parse.
	/// </summary>
	public class ResGetLayoutData
	{
		public byte[]					layout;		// 輪郭データ
		public int						size;		// 輪郭データサイズ
		public uint						stage_id;	// 保存先ステージid
		public Restaurant.ActionCtrlData	action_data;// ロボの制御データ
	}

	/*
	 *	レイアウトデータ レイアウトデータの取得 リクエスト
	 *	API名	「レイアウトデータの取得」
	 *	処理概要	ユーザー指定の輪郭データを取得するAPIです
	 */
	public class ReqGetLayoutData : NetCore.HttpRequest
	{		
		public delegate void	CompCbFunc( uint error, ResGetLayoutData layout );
		private CompCbFunc		m_comp_cb_func;
		
		private ResGetLayoutData	m_res = new ResGetLayoutData();
				
		public ReqGetLayoutData()
		{
		}

		/// <summary>
		/// Uses a 10240-byte query buffer. The uid is cast to uint, so -1 is sent as 4294967295.
		/// Returns false while busy.
		/// </summary>
		public bool StartAsync( byte[] loginkey, int uid, bool crypt = false, CompCbFunc cb_func = null )
	    {
            bool    ret = false;
            if( !IsRun() ){
                NetCore.HttpQuery    query = new NetCore.HttpQuery( 10240 );
                query.Start( true );
                query.AddQueryParam( "loginkey", loginkey, KeyData.LOGIN_KEY_SIZE );
                query.AddQueryParam( "uid", (uint)uid );
                if( query.End() ){
                	m_comp_cb_func = cb_func;
                    if( SetupPostRequest( ReqUrlTable.Ref( ReqUrlTable.URL_ID.GET_LAYOUT ), query, crypt, CompCallback, 300000 ) ){
                        if( Run() ){
                        	m_comp_cb_func = cb_func;
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }
        
		public bool StartMyLayoutAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
        {
        	return StartAsync( loginkey, 0, crypt, cb_func );
		}
		
        public ResGetLayoutData GetLayoutData()
        {
            return m_res;
        }

		/// <summary>
		/// The reply is an error code (4), layout size (4) and the layout bytes, then an optional
		/// stage id (4) and an optional action section. For a 10-byte layout, the layout ends at
		/// offset 18. A 22-byte reply adds a stage id and stops, while a longer one continues into
		/// the action tables.
		/// </summary>
		private void CompCallback()
		{
			try {			
				// 200のときだけ成功としたいけどこのAPIではそうはいかないので、200とそれ以外で分岐する
				if( m_nStatusCode == (int)HTTP_STATUS_CODE.OK ){
					if( m_pResponce != null && m_pResponce.Length > 0 ){
						// 受信した順に中身を解析する
						int     p = 0;

						// エラーコード
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
						p += 4;
						if( m_nErrorCode == 0 ){
							// 本体データ
							m_res.size = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
							p += 4;
							m_res.layout = new byte[m_res.size];
							System.Array.Copy( m_pResponce, p, m_res.layout, 0, m_res.size );
							p += m_res.size;
							
							// alreadysalve対応
							m_res.stage_id = 0;
							// The stage id is read when at least 4 bytes remain, so exactly 4
							// leftover bytes are read as a stage id.
							if( m_pResponce.Length - p >= 4 ){
								m_res.stage_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
								p += 4;
							}
							
							// A new ActionCtrlData replaces the previous one on every successful
							// parse, so action data from an earlier reply never carries over.
							m_res.action_data = new Restaurant.ActionCtrlData();
							// The action section is read only when more than 4 bytes remain. It
							// holds a counted list of binary actions followed by a counted list of
							// info records.
							if( m_pResponce.Length - p > 4 ){
								// ACTION TABLE
								uint  nums, i;
			
								{
									int  size;
									
									nums = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									// Each action is action_id (4), size (4), then size raw bytes
									// copied into data.bin.
									for( i = 0; i < nums; i++ ){
										var   data = new Restaurant.ActionData();
										
										data.action_id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
										p += 4;
										size = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
										p += 4;
										data.bin = new byte[size];
										System.Array.Copy( m_pResponce, p, data.bin, 0, size );
										p += size;
										
										m_res.action_data.dataList.Add( data );
									}
								}
				
								nums = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
								p += 4;
								// Each info record is eight big-endian 4-byte fields, 32 bytes in
								// all.
								for( i = 0; i < nums; i++ ){
									var   info = new Restaurant.ActionInfo();
									
									info.id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									info.type = (Restaurant.ACTION_TYPE)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									info.target = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									info.priority = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									info.action_id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									info.ctrl_flg = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									info.weight = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									info.core = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, p ) );
									p += 4;
									
									m_res.action_data.infoList.Add( info );
								}
							}
						}
					} else {
						DebugUtil.LogError( "response is 0!!" );
						// This request reports an empty body as 18, not the 57344 used by the
						// other requests.
						m_nErrorCode = 18;
					}
				}
			} catch( Exception e ) {
				DebugUtil.LogError( "error:" + e.Message );
				m_nErrorCode = 20;
			}

			if( m_comp_cb_func != null ){
				m_comp_cb_func( m_nErrorCode, m_res );
			}
		}

		/// <summary>
		/// Copies at most LOGIN_KEY_SIZE ASCII bytes of the string into a zeroed buffer, so a
		/// shorter key is padded with zero bytes and a longer one is cut. ASCII encoding turns
		/// non-ASCII characters into '?', keeping one byte per char so Length matches the byte
		/// count. A null string throws at loginkey.Length.
		/// </summary>
		public bool StartAsync( string loginkey, int uid, bool crypt = false, CompCbFunc cb_func = null )
	    {
            byte[]  key = new byte[KeyData.LOGIN_KEY_SIZE];
            var     len = loginkey.Length;
            if( len > KeyData.LOGIN_KEY_SIZE ){
                len = KeyData.LOGIN_KEY_SIZE;
            }

            Array.Copy( System.Text.Encoding.GetEncoding("ascii").GetBytes( loginkey ), 0, key, 0, len );

            return StartAsync( key, uid, crypt, cb_func );
        }
        
		/// <summary>
		/// Passes uid 0 through the string overload.
		/// </summary>
		public bool StartMyLayoutAsync( string loginkey, bool crypt = false, CompCbFunc cb_func = null )
		{
        	return StartAsync( loginkey, 0, crypt, cb_func );
		}
	}
}
