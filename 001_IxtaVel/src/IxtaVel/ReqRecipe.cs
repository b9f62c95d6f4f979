/*
 * Fetches the player's recipe table and decodes it into a RecipeInfoList. A start call posts the
 * loginkey; the string overload first packs it into 20 bytes. The base HttpRequest then invokes
 * CompCallback with the status code and response bytes. The big-endian body holds a recipe block
 * and a level block, followed by rarity, element-flag and special-flag blocks that are read only
 * while bytes remain, so a shorter body leaves those parts unset. The same list object is reused
 * on every call and handed to the callback even after an error.
 */
using System;
using System.Text;
using System.Net;
using IxtaVel;
using NetCore;
using Restaurant;

//------------------------------------------------------
// 料理レシピ： ゲストがレストランでゲームで調理を行うため、
//              調理を行う調理器で必要な情報の受け渡し
//------------------------------------------------------

namespace IxtaVel
{
    /// <summary>
    /// Each array pairs with the count read just before it, and the parser allocates an array only
    /// when its count is positive.
    /// </summary>
    public class RecipeInfoList
    {
        public int nums;
        public Restaurant.RecipeInfo[] infos;

        //追加 2016.05.11
        public int level_nums;
        public Restaurant.RecipeLevelInfo[] level_info;

		//追加 2016.11.07
		public int rarelity_nums;
		public Restaurant.RecipeRarelityInfo[] rarelity_info;
    }

    public class ReqGetRecipeList : HttpRequest
    {
        /// <summary>
        /// A level byte with this value marks a recipe the player doesn't know yet. Such an entry
        /// gets known = false and level 0 instead of 255.
        /// </summary>
        private const int ILLEGAL_RECIPE_LEVEL = 255;

        public delegate void CompCbFunc(uint error, RecipeInfoList list);

        private CompCbFunc m_comp_cb_func;
        private RecipeInfoList m_list;

        public ReqGetRecipeList()
        {
            m_list = new RecipeInfoList();
        }

        /// <summary>
        /// Refuses to start while a request is already running on this instance. Returns true only
        /// after the POST is set up and Run succeeds.
        /// </summary>
        public bool StartAsync(byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
        {
            bool bRet = false;

            if (IsRun() == false)
            {
                HttpQuery query = new HttpQuery();

                query.Start(true);
                query.AddQueryParam("loginkey", loginkey, 20u);
                if (query.End() == true)
                {
                    m_comp_cb_func = cb_func;

                    if (SetupPostRequest( ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_NEW_RECIPE_LIST),
                                            query,
                                            crypt,
                                            CompCallback, 300000
                                        ) == true)
                    {
                        if (Run() == true)
                        {
                            m_comp_cb_func = cb_func;
                            bRet = true;
                        }
                    }
                }
            }
            return (bRet);
        }


        public RecipeInfoList GetRecipeList()
        {
            return(m_list);
        }


        /// <summary>
        /// The parse order is the error code, then the recipe count and 98-byte records, then the
        /// level count and 20-byte records, then the optional blocks. Any exception, including a
        /// read past the buffer end, sets error 20, and the callback still runs with whatever was
        /// filled in.
        /// </summary>
        private void CompCallback()
        {
            try
            {
                if (m_nStatusCode == 200)
                {
                    if (m_pResponce != null && m_pResponce.Length > 0)
                    {
						int idx = 0;
                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));
                        idx += 4;

                        if (m_nErrorCode == (int)COMMON_ERROR_CODE.SUCCESS)
                        {
							// 98 is six one-byte, six 2-byte and twenty 4-byte fields (6 + 12 +
							// 80). The product is taken as long so a huge count can't overflow.
							m_list.nums = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
							// 1件あたり98バイト
							if ((long)m_list.nums * 98 > m_pResponce.Length - idx)
							{
								throw new ArgumentOutOfRangeException("nums");
							}
                            if(m_list.nums > 0)
                            {
								m_list.infos = new RecipeInfo[m_list.nums];

								int recipe_from_db;

								for (int i = 0; i < m_list.nums; ++i)
								{
									m_list.infos[i] = new RecipeInfo();
									m_list.infos[i].id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									// The enum fields are cast straight from single bytes, so a
									// byte that matches no enum member still comes through as that
									// number.
									m_list.infos[i].genre = (RECIPE_GENRE)(m_pResponce[idx]);idx += 1;
									m_list.infos[i].sub_genre = (int)(m_pResponce[idx]);idx += 1;
									// 料理を知っているかどうかの判定
									// 食材レベルが下記数値の場合は未知料理となる
									m_list.infos[i].level = (int)m_pResponce[idx];
									if (m_list.infos[i].level == ILLEGAL_RECIPE_LEVEL)
									{
										// 未知料理として扱う
										m_list.infos[i].known = false;
										m_list.infos[i].level = 0;
									}
									else
									{
										// 既知料理
										m_list.infos[i].known = true;
									}

									idx += 1;
									m_list.infos[i].cookware = (RECIPE_COOKWARE)(m_pResponce[idx]);idx += 1;
									m_list.infos[i].cookaction = (RECIPE_COOKACTION)(m_pResponce[idx]);idx += 1;
									// The 2-byte fields are read as signed shorts before widening,
									// so wire values above 32767 come out negative.
									m_list.infos[i].price = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].cost = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].revive = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].unit = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].eat_rate = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].limit_level = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, idx));idx += 2;
									m_list.infos[i].limit_quest = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].limit_rich = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].like_flg = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].dislike_flg = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									recipe_from_db = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									// new_flg is true only for a known recipe whose value here is
									// 0. A known recipe with a non-zero value, or any unknown
									// recipe, gets false.
									if (recipe_from_db == 0)
									{
										// 未開放だったら未開放フラグ
										if (m_list.infos[i].known == true)
										{
											m_list.infos[i].new_flg = true;
										}
										else
										{
											m_list.infos[i].new_flg = false;
										}
									}
									else
									{
										// 開放済みならfalse
										m_list.infos[i].new_flg = false;
									}
									m_list.infos[i].tex_id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].ui_tex_id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].get_date = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].gain_exp = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].now_exp = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].next_exp = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

									m_list.infos[i].favorite_flg = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

									m_list.infos[i].abhor_flg = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

									m_list.infos[i].rarelity = (RECIPE_RARELITY)(m_pResponce[idx]);idx += 1;

									m_list.infos[i].composition_bonus = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].icon_tex_id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].nums = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									m_list.infos[i].delicious = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;

									// レベルタイプ
									m_list.infos[i].level_type = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
									// レベルの上限
									m_list.infos[i].level_cap = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
								}
							}

							// 料理レベル
							m_list.level_nums = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx += 4;
							// 1件あたり20バイト
							if ((long)m_list.level_nums * 20 > m_pResponce.Length - idx)
							{
								throw new ArgumentOutOfRangeException("level_nums");
							}
                            // The level count is read even when nums is 0, so the body must always
                            // carry it. Each entry is five 4-byte ints; level_nums 3 needs 60
                            // bytes.
                            if(m_list.level_nums > 0)
                            {
								m_list.level_info = new RecipeLevelInfo[m_list.level_nums];
                                for (int i = 0; i < m_list.level_nums; ++i)
                                {
									m_list.level_info[i] = new RecipeLevelInfo();
									m_list.level_info[i].level_type = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx+=4;
									m_list.level_info[i].level = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx+=4;
									m_list.level_info[i].rich_rate = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx+=4;
									m_list.level_info[i].cost_rate = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx+=4;
									m_list.level_info[i].delicious_rate = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx));idx+=4;
								}
                            }

							// Each remaining block is read only if any byte remains past idx, so a
							// body that ends after the level block leaves rarity, element and
							// special flags unset.
							if (m_pResponce.Length > idx)
							{
								// レアリティ
								m_list.rarelity_nums = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx)); idx += 4;
								// 1件あたり24バイト
								if ((long)m_list.rarelity_nums * 24 > m_pResponce.Length - idx)
								{
									throw new ArgumentOutOfRangeException("rarelity_nums");
								}
								if (m_list.rarelity_nums > 0)
								{
									m_list.rarelity_info = new RecipeRarelityInfo[m_list.rarelity_nums];
									for (int i = 0; i < m_list.rarelity_nums; ++i)
									{
										m_list.rarelity_info[i] = new RecipeRarelityInfo();
										m_list.rarelity_info[i].rarelity = (RECIPE_RARELITY)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx)); idx += 4;
										m_list.rarelity_info[i].rare_value = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx)); idx += 4;
										m_list.rarelity_info[i].rare_param = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx)); idx += 4;
										// Two 4-byte values between rare_param and texture_id are
										// skipped without being stored; the 24-byte check counts
										// them.
										idx += 4;
										idx += 4;
										m_list.rarelity_info[i].texture_id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx)); idx += 4;
									}
								}
							}

							// 属性情報
							if (m_pResponce.Length > idx)
							{
								// Element flags arrive as nums × ELEMENT_MAX ints in recipe order,
								// and each one is copied into both element_flgs and element.flgs.
								// These arrays aren't created here. No size check precedes this
								// block, so a short block throws and ends as error 20.
								for (int i = 0; i < m_list.nums; ++i)
								{
									for (int j = 0; j < (int)MATERIAL_ELEMENT.ELEMENT_MAX; ++j)
									{
										m_list.infos[i].element_flgs[j] = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx)); idx += 4;
										m_list.infos[i].element.flgs[j] = m_list.infos[i].element_flgs[j];
									}
								}
							}

							// 特別レシピフラグ
							if (m_pResponce.Length > idx)
							{
								// One 4-byte special flag per recipe, in the same order as the
								// recipe block.
								for (int i = 0; i < m_list.nums; ++i)
								{
									m_list.infos[i].sp_made_flg = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, idx)); idx += 4;
								}
							}
						}
                    }
                    else
                    {
                        DebugUtil.LogError( "response is 0!!");
                        m_nErrorCode = (uint)COMMON_ERROR_CODE.FAIL;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtil.LogError( "error:" + e.Message);
                m_nErrorCode = 20; 
            }

            if (m_comp_cb_func != null)
            {
                // m_list is passed whether or not parsing succeeded, so only the error code tells
                // whether its contents are complete.
                m_comp_cb_func(m_nErrorCode, m_list);
            }
        }

        /// <summary>
        /// Packs a string key into a zero-filled 20-byte buffer by ASCII-encoding it and copying up
        /// to 20 bytes. An 8-character key fills 8 bytes and leaves 12 zeros; a 25-character key is
        /// cut to its first 20. A null key throws at the Length read.
        /// </summary>
        public bool StartAsync(string loginkey, bool crypt = false, CompCbFunc cb_func = null)
        {
            byte[] key = new byte[20];
            int len = loginkey.Length;
            if (len > 20)
            {
                len = 20;
            }
            Array.Copy(Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, key, 0, len);
            return (StartAsync(key, crypt, cb_func));
        }
    }
}
