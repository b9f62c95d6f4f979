/*
 * Fetches a list of recommended items for a login key over HTTP POST and decodes the binary reply
 * into m_list. StartAsync builds the query and registers CompCallback as the completion handler.
 * When the request completes, CompCallback parses the big-endian body and passes the error code
 * and the list to the caller's delegate. GetRecommendItem reads the same m_list afterwards.
 */
using UnityEngine;
using System;
using System.Net;
using NetCore;

namespace IxtaVel
{
	public class ReqGetRecommendItem : HttpRequest
	{
		public delegate void CompCbFunc( uint error, ref RecommendItemList list );
		private CompCbFunc m_comp_cb_func = null;

		private RecommendItemList	m_list;

		public ReqGetRecommendItem()
		{
		}

		/// <summary>
		/// Returns true only when no request is already running and building the query, setting up
		/// the POST and Run all succeed.
		/// </summary>
		public bool StartAsync( byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null )
		{
			bool	bret = false;

			if( !IsRun() ){
				HttpQuery	query_ = new HttpQuery();
				query_.Start();
				query_.AddQueryParam( "loginkey", loginkey, 20 );
				if( query_.End() ){
					m_comp_cb_func = cb_func;

					if( SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_RECOMMEND_ITEM),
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

		public RecommendItemList GetRecommendItem()
		{
			return m_list;
		}

		private void	CompCallback()
		{
			try{
				if( m_nStatusCode == 200 ){
					if(( m_pResponce != null ) && (m_pResponce.Length > 0 )){
						int	pos = 0;

						m_nErrorCode = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
						pos += sizeof(int);
						if( m_nErrorCode == 0 ){

							m_list.nums = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);

							if( m_list.nums > 0 ){
								m_list.infos = new RecommendItem[ m_list.nums ];

								// Each entry takes 5 bytes: a 1-byte item_type, then a 4-byte
								// big-endian item_id. With nums 2, the entries span bytes 8 to 17.
								for( int i = 0; i < m_list.nums; i++ ){

									m_list.infos[i].item_type = m_pResponce[pos];
									pos++;
									m_list.infos[i].item_id = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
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
				DebugUtil.LogError ("error:" + exp.Message);
				m_nErrorCode = 20;
			}

			if( m_comp_cb_func != null ){
				m_comp_cb_func( m_nErrorCode, ref m_list );
			}

			return;
		}
	}

	//-------------------------------------------------
}
