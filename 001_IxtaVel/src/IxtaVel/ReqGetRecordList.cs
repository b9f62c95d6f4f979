/*
 * Requests a list of records, each an id with a new flag, for a login key and user id, and decodes
 * the binary reply into a ResGetRecordList. Every StartAsync and StartOwnAsync overload ends in
 * the byte[] StartAsync, which posts the query and registers CompCallback. On completion, the
 * callback fills the shared m_res and hands it, with the error code, to the caller's delegate.
 * GetRecordList returns that same object, so its contents change whenever a later reply is parsed.
 */
using UnityEngine;
using System;
using System.Text;
using System.Net;
using NetCore;

/*
 * 周辺プレイヤーからの挑戦状リスト取得リクエスト
 */

namespace IxtaVel
{
	/// <summary>
	/// One decoded record. new_flg is true when the flag byte on the wire is 0 and false for any
	/// other value.
	/// </summary>
	public class RecordInfo
	{
		/*4 バイト	挑戦状ID	挑戦状のID	4 バイトの符号無整数*/
		/*挑戦人	1 バイト	なし・ありフラグ	0 :あり、 1：なし*/
		public	bool	new_flg; 
		public	int		id;
	  
	}

	public class ResGetRecordList
	{
		/*挑戦状の数	Le 4 バイト	受信する挑戦状の数である。
		 * 1 回の取得件数には上限があり、上限を超える場合は最新n件を返却する。
		 * (La x Le) 4 バイトずつ	－	挑戦状ID	挑戦状のIDである。*/
		public	int				nums;
		public	RecordInfo[]	infos;
	}
	
	public class ReqGetRecordList : HttpRequest
	{
		public delegate void CompCbFunc( uint error, ResGetRecordList res );
		private CompCbFunc m_comp_cb_func = null;
		private ResGetRecordList m_res = new ResGetRecordList();

		public ReqGetRecordList()
		{
		}

		/// <summary>
		/// 非同期でリクエストを発行する
		/// </summary>
		/// <param name="loginkey">ログインキー</param>
		/// <param name="uid">ユーザID</param>
		/// <param name="cb_func">通知コールバック</param>
		/// <returns>true：成功、false：失敗</returns>
		public bool	StartAsync( byte[] loginkey, int uid, bool crypt = false, CompCbFunc cb_func = null )
		{
			bool	bret = false;

			if( !IsRun() ){
				HttpQuery	query_ = new HttpQuery();
				query_.Start();
				query_.AddQueryParam( "loginkey", loginkey, 20 );
				query_.AddQueryParam( "uid", (uint)uid );
				if( query_.End() ){
					m_comp_cb_func = cb_func;

					if( SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_RECORD_LIST),
						query_, crypt, new RequestCompCbFunc(this.CompCallback))){
						if( Run() ){
							m_comp_cb_func = cb_func;
							bret = true;
						}
					}
				}
			}

			return bret;
		}

		public bool	StartOwnAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
		{
			// Sends uid 0 in place of a user id.
			return StartAsync( loginkey, 0, crypt, cb_func );	
		}

		public ResGetRecordList GetRecordList()
		{
			return m_res;
		}

		private void	CompCallback()
		{
			try{
				if( m_nStatusCode == 200 ){
					if(( m_pResponce != null ) && (m_pResponce.Length > 0 )){
						int	pos = 0;
						int	buf = 0;

						// The first 4 bytes hold a big-endian error code, and record data is read
						// only when that code is 0.
						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
						pos += sizeof(int);
						if( m_nErrorCode == 0 ){
							m_res.nums = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);

							if( m_res.nums > 0 ){
								m_res.infos = new RecordInfo[ m_res.nums ];

								// Records are 5 bytes each, a 4-byte id and then 1 flag byte,
								// starting at offset 8. With nums 3, the last record ends at byte
								// 22.
								for( int i = 0; i < m_res.nums; i++ ){
									m_res.infos[i] = new RecordInfo();
									m_res.infos[i].id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
									buf = (int)m_pResponce[pos];
									pos++;
									if( buf == 0 ){
										m_res.infos[i].new_flg = true;
									}else{
										m_res.infos[i].new_flg = false;
									}
								}
							}
						}
					}else{
						DebugUtil.LogError ("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			}
			catch( Exception exp ){
				// Decoding errors land here, for example a body shorter than nums records would
				// need. Fields already read keep their values, and the caller still receives
				// m_res.
				DebugUtil.LogError ("error:" + exp.Message);
				m_nErrorCode = 20;
			}

			// Runs on every path, including a non-200 status, where no decoding happens and
			// m_nErrorCode is passed on as this method found it.
			if( m_comp_cb_func != null ){
				m_comp_cb_func(m_nErrorCode, m_res);
			}

			return;
		}
		
		/// <summary>
		/// 非同期でリクエストを発行する
		/// </summary>
		/// <param name="loginkey">ログインキー</param>
		/// <param name="uid">ユーザID</param>
		/// <param name="cb_func">通知コールバック</param>
		/// <returns>true：成功、false：失敗</returns>
		public bool	StartAsync( string loginkey, int uid, bool crypt = false, CompCbFunc cb_func = null )
		{
			// Copies at most 20 ASCII bytes into a zero-filled 20-byte key. So "abc" becomes 3
			// bytes followed by 17 zero bytes, and longer keys are cut at 20.
			byte[]	key = new byte[ 20 ];
			int		len = loginkey.Length;
			
			if( len > 20 ){
				len = 20;
			}
			
			Array.Copy( Encoding.GetEncoding("ascii").GetBytes( loginkey ), 0, key, 0, len );
			
			return StartAsync( key, uid, crypt, cb_func );
		}

		public bool	StartOwnAsync( string loginkey, bool crypt = false, CompCbFunc cb_func = null )
		{
			return StartAsync( loginkey, 0, crypt, cb_func );	
		}
		
		
	}

	//-------------------------------------------------
}
