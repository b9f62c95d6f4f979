/*
 * Downloads the tables used to price and score composition power-ups, four lists for level,
 * rarity, number and genre, and decodes them into one ResCompositionInfoList. Both StartAsync
 * overloads end in the byte[] version, which posts the 20-byte login key and registers
 * CompCallback; the string one pads or truncates the key first. CompCallback reads the error code
 * and then each section in a fixed order, a count followed by its records, with one running index,
 * so the sections must appear in the buffer in exactly this sequence. The shared m_list goes to
 * the delegate and is also returned by GetCompositionInfoList.
 */
using System;
namespace IxtaVel {
	public class ResCompositionInfoList {
		public int level_nums;
		public Composition.PowerUpLevelInfo[] level_info;
		public int rarelity_nums;
		public Composition.PowerUpRarelityInfo[] rarelity_info;
		public int numbers_nums;
		public Composition.PowerUpNumbersInfo[] numbers_info;
		public int genre_nums;
		public Composition.PowerUpGenreInfo[] genre_info;
	}
	public class ReqGetCompositionInfo : NetCore.HttpRequest {
		// 完了コールバック
		public delegate void CompCbFunc(uint error, ResCompositionInfoList list);
		private CompCbFunc m_comp_cb_func;
		/// <summary>
		/// One instance refilled per response; arrays whose count comes back as zero keep their
		/// earlier contents.
		/// </summary>
		private ResCompositionInfoList m_list = new ResCompositionInfoList();

		/// <summary>
		/// Returns false when a request is already running or setup or Run fails, and true once the
		/// request has started.
		/// </summary>
		public bool StartAsync(	byte[] loginkey, 
		                       	bool crypt = false, 
		                       	CompCbFunc cb_func = null)
		{
			bool bRes = false;
			if(!IsRun()) {
				NetCore.HttpQuery http_query = new NetCore.HttpQuery(1024);
				http_query.Start();
				http_query.AddQueryParam("loginkey", loginkey, 20);
				if(http_query.End()) {
					m_comp_cb_func = cb_func;
					if(SetupPostRequest(	ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_COMPOSITION_INFO), 
					                    	http_query, crypt, 
					                    	CompCallback, 
		                                	300000))
		            {
						if(Run()) {
							m_comp_cb_func = cb_func;
							bRes = true;
						}
					}
				}
			}
			return bRes;
		}
		public ResCompositionInfoList GetCompositionInfoList()
		{
			return m_list;
		}
		// 通信終了コールバック関数
		private void CompCallback()
		{
			// A truncated response makes a read throw; the catch sets error code 20 and the
			// callback still runs.
			try {
				if(m_nStatusCode == 200) {	// HTTPは正常終了
					if(m_pResponce != null && m_pResponce.Length > 0) {
						int index = 0;
						// エラーコード
						m_nErrorCode = (uint)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
						index += 4;
						// The four sections are parsed only when the server error code is 0.
						if(m_nErrorCode == 0) {
							// リンク代レベル情報
							m_list.level_nums 	= System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							index += 4;
							// A zero or negative count skips allocation, but the index has already
							// moved past the count so the next section still lines up.
							if(m_list.level_nums > 0) {
								m_list.level_info = new Composition.PowerUpLevelInfo[m_list.level_nums];
								for (int i = 0; i < m_list.level_nums; i++) {
									m_list.level_info[i] = new Composition.PowerUpLevelInfo();
									
									m_list.level_info[i].level		= System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									m_list.level_info[i].rich_cost  = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
								}
							}
							// リンク代レア度情報
							m_list.rarelity_nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							index += 4;
							if(m_list.rarelity_nums > 0) {
								m_list.rarelity_info = new Composition.PowerUpRarelityInfo[m_list.rarelity_nums];
								for (int i = 0; i < m_list.rarelity_nums; i++) {
									m_list.rarelity_info[i] = new Composition.PowerUpRarelityInfo();
									
									// Casting an int to an enum accepts any value, so an id
									// outside Restaurant.RECIPE_RARELITY is stored as is.
									m_list.rarelity_info[i].rarelity	= (Restaurant.RECIPE_RARELITY)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									m_list.rarelity_info[i].rich_cost   = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									m_list.rarelity_info[i].gain_exp	= System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
								}
							}
							// リンク代番号情報
							m_list.numbers_nums = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							index += 4;
							if(m_list.numbers_nums > 0) {
								m_list.numbers_info = new Composition.PowerUpNumbersInfo[m_list.numbers_nums];
								for (int i = 0; i < m_list.numbers_nums; i++) {
									m_list.numbers_info[i] = new Composition.PowerUpNumbersInfo();
									
									m_list.numbers_info[i].numbers	= System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									m_list.numbers_info[i].rich_rate = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									// These 4 bytes must still be stepped over, or the genre
									// section would be read 4 bytes early for every numbers
									// record.
									index += 4;	// 予約分
								}
							}
							// リンク代ジャンル情報
							m_list.genre_nums 	= System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
							index += 4;
							if(m_list.genre_nums > 0) {
								m_list.genre_info = new Composition.PowerUpGenreInfo[m_list.genre_nums];
								for (int i = 0; i < m_list.genre_nums; i++) {
									m_list.genre_info[i] = new Composition.PowerUpGenreInfo();
									
									// Both genre ids are cast straight to Restaurant.RECIPE_GENRE,
									// so values outside the enum are kept unchanged.
									m_list.genre_info[i].base_genre	= (Restaurant.RECIPE_GENRE)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									m_list.genre_info[i].add_genre  = (Restaurant.RECIPE_GENRE)System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
									m_list.genre_info[i].bonus_exp	= System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index));
									index += 4;
								}
							}
						}
					} else {
						DebugUtil.LogError("response is 0!!");
						m_nErrorCode = 0xE000;		//サーバから受け取ったレスポンスのデータが不正
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("error:"+e.Message);
				m_nErrorCode = 20;
			}
			// The delegate gets m_list even on failure, so it must check the error code first.
			if(m_comp_cb_func != null) {
				m_comp_cb_func(
					m_nErrorCode,
					m_list
					);
			}
		}
		/// <summary>
		/// Copies at most 20 ASCII characters into a zeroed 20-byte key; shorter keys are padded
		/// with zero bytes before delegating.
		/// </summary>
		public bool StartAsync(	string loginkey, 
		                       	bool crypt = false, 
		                       	CompCbFunc cb_func = null)
		{
			byte[] key = new byte[20];
			int copylen = loginkey.Length;
			if(copylen > 20)
			{
				copylen = 20;
			}
			System.Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, copylen);
			
			return StartAsync( 	key, 
			                  	crypt, 
			                  	cb_func
			                  	);
		}
	}
}
