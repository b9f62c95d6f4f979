/*
 * Requests one stage's configuration for a login key and stage id, and decodes the binary reply
 * into a Stage.StageData held by ResGetStageData. Both StartAsync overloads end in the byte[] one,
 * which posts the query and registers CompCallback. The callback reads, in order: a fixed block of
 * big-endian 4-byte values, two counted lists of boss and NPC entries, and two optional tail
 * blocks read only if bytes remain. It then hands m_data and the error code to the caller's
 * delegate, and GetStageData returns the same m_data.
 */
using UnityEngine;
using System;
using System.Text;
using System.Net;
using NetCore;

namespace IxtaVel
{
	public class ResGetStageData
	{
		public	Stage.StageData	data;
	}

	public class ReqGetStageData : HttpRequest
	{
		public delegate void CompCbFunc( uint error, ResGetStageData res );
		private CompCbFunc m_comp_cb_func = null;
		/// <summary>
		/// Reused across requests. Each successful parse assigns a new StageData to its data field,
		/// so a StageData taken earlier is not changed by later replies.
		/// </summary>
		private ResGetStageData	m_data = new ResGetStageData();

		public ReqGetStageData()
		{
		}

		/// <summary>
		/// 非同期でリクエストを発行する
		/// </summary>
		/// <param name="loginkey">ログインキー</param>
		/// <param name="cb_func">通知コールバック</param>
		/// <returns>true：成功、false：失敗</returns>
		public bool	StartAsync( byte[] loginkey, uint stage_id = 0, bool crypt = false, CompCbFunc cb_func = null )
		{
			// Becomes true only when no request is running and building the query, setting up the
			// POST and Run all succeed.
			bool	bret = false;

			if( !IsRun() ){
				HttpQuery	query_ = new HttpQuery();
				query_.Start();
				query_.AddQueryParam( "loginkey", loginkey, 20 );
				query_.AddQueryParam( "stage_id", stage_id );
				if( query_.End() ){
					m_comp_cb_func = cb_func;

					if( SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_STAGE_DATA),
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

		public ResGetStageData GetStageData()
		{
			return m_data;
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

							// stage_id through flame_id are six 4-byte values at offsets 4 to 27,
							// right after the error code.
							m_data.data = new Stage.StageData();
							m_data.data.stage_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.genre = (Stage.STAGE_GENRE)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.level = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.icon_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.wall_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.flame_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);

							// The array has seven slots. Slots 1 to 5 come from the wire at
							// offsets 28 to 47, slot 6 is set further down, and slot 0 is not
							// written here.
							m_data.data.genre_rate = new uint[7];

							m_data.data.genre_rate[1] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.genre_rate[2] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.genre_rate[3] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.genre_rate[4] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.genre_rate[5] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							// satisfy_max through npc_rate are seven more 4-byte values at offsets
							// 48 to 75, and boss_info_num follows at 76.
							m_data.data.satisfy_max = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.satisfy_low = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.satisfy_hight = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.power_rate = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.power_start = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.power_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.npc_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.npc_rate = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);

							m_data.data.boss_info_num = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							// Boss entries are 8 bytes each, boss_id then appear_cnt. With
							// boss_info_num 2 they fill bytes 80 to 95, and npc_male_rate starts
							// at 96.
							if( m_data.data.boss_info_num > 0 ){

								m_data.data.boss_info = new Stage.StageBossAppearInfo[m_data.data.boss_info_num];

								for( int i = 0; i < m_data.data.boss_info_num; i++ ){
									m_data.data.boss_info[i] = new Stage.StageBossAppearInfo();
									m_data.data.boss_info[i].boss_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
									m_data.data.boss_info[i].appear_cnt = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
								}
							}

							m_data.data.npc_male_rate = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);
							m_data.data.npc_data_num  = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
							pos += sizeof(int);

							// NPC entries are 16 bytes each: sex, hair_id, face_id and body_id,
							// all 4-byte values.
							if( m_data.data.npc_data_num > 0 ){

								m_data.data.npc_data = new Stage.StageNPCData[m_data.data.npc_data_num];

								for( int i = 0; i < m_data.data.npc_data_num; i++ ){
									m_data.data.npc_data[i] = new Stage.StageNPCData();
									m_data.data.npc_data[i].sex = (Stage.NPC_SEX)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
									m_data.data.npc_data[i].hair_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
									m_data.data.npc_data[i].face_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
									m_data.data.npc_data[i].body_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
								}
							}

							//速度系比率はデフォルト１００％
							m_data.data.genre_rate[6] = 10000;

							// Read only if at least one byte remains after the NPC list. A tail of
							// 1 to 3 bytes makes BitConverter throw, and the reply ends as code
							// 20.
							if( m_pResponce.Length > pos ){
								m_data.data.genre_rate[6] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
								pos += sizeof(int);
							}

							// The taste block is four 24-byte entries, each taste_param, recipe_id
							// and four element flags, 96 bytes in all. This method writes into
							// taste_data and its element_flgs arrays without creating them, so
							// Stage.StageData must already provide them.
							if( m_pResponce.Length > pos ){
								for( int i = 0; i < 4; i++ ){
									m_data.data.taste_data[i].taste_param = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
									m_data.data.taste_data[i].recipe_id = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
									pos += sizeof(int);
									for( int j = 0; j < 4; j++ ){
										m_data.data.taste_data[i].element_flgs[j] = (uint)IPAddress.NetworkToHostOrder( BitConverter.ToInt32( m_pResponce, pos ));
										pos += sizeof(int);
									}						
								}
							}
						}
					}else{
						// A null or empty body is logged and reported as 0xE000, leaving
						// m_data.data as it was.
						DebugUtil.LogError ("response is 0!!");
						m_nErrorCode = 0xE000;
					}
				}
			}
			catch( Exception exp ){
				// Exceptions while decoding, such as reading past the end of a short body, are
				// logged and reported as code 20. Fields already assigned keep their values.
				DebugUtil.LogError ("error:" + exp.Message);
				m_nErrorCode = 20;
			}

			// The delegate runs on every path, including a non-200 status where no decoding
			// happens.
			if( m_comp_cb_func != null ){
				m_comp_cb_func( m_nErrorCode, m_data );
			}

			return;
		}
		
		/// <summary>
		/// 非同期でリクエストを発行する
		/// </summary>
		/// <param name="loginkey">ログインキー</param>
		/// <param name="cb_func">通知コールバック</param>
		/// <returns>true：成功、false：失敗</returns>
		public bool	StartAsync( string loginkey, uint stage_id = 0, bool crypt = false, CompCbFunc cb_func = null )
		{
			// Copies at most 20 ASCII bytes of the key into a zero-filled 20-byte array.
			// Characters past the 20th are dropped.
			byte[]	key = new byte[ 20 ];
			int		len = loginkey.Length;
			
			if( len > 20 ){
				len = 20;
			}
			
			Array.Copy( Encoding.GetEncoding("ascii").GetBytes( loginkey ), 0, key, 0, len );
			
			return StartAsync( key, stage_id, crypt, cb_func );
		}
	}

	//-------------------------------------------------
}
