/*
 * Requests the server's system settings with a POST that carries a 20-byte login key, and decodes
 * the binary reply into one SystemData object that this instance keeps and reuses.
 * StartGetSystemDataAsync builds the query, registers CompCallback and starts the request.
 * CompCallback then walks the response with a single offset p, reading big-endian integers section
 * by section, and finally hands the error code and the shared object to the caller's callback.
 * After the fixed header every section is optional: it is decoded only if bytes remain, and the
 * values it would supply are reset to defaults first.
 */
using UnityEngine;
using System;
using System.Net;
using NetCore;
using System.Text;
using System.Security.Cryptography;

namespace IxtaVel
{
    public class ReqGetSystemData : HttpRequest
    {
        /// <summary>
        /// Receives the error code, which is 0 on success, and the shared SystemData instance,
        /// which is updated in place.
        /// </summary>
        public delegate void CompCbFunc(uint error, SystemData res);

        private CompCbFunc m_comp_cb_func = null;

        /// <summary>
        /// Never reassigned, so successive requests overwrite this object's fields. Nested objects
        /// such as login_bonus, shop_level_data and action_data are replaced with new ones on each
        /// decoded reply.
        /// </summary>
        private SystemData m_data = new SystemData();

        public ReqGetSystemData() : base() { }

        /// <summary>
        /// Returns false without sending anything if a request is already running on this instance,
        /// if the query cannot be completed, or if setup or Run fails. The key is added with a
        /// length of 20.
        /// </summary>
        public bool StartGetSystemDataAsync(byte[] loginkey, bool crypt = false, ReqGetSystemData.CompCbFunc cb_func = null)
        {
            if (IsRun())
                return false;

            /*リクエストコマンドの作成*/
            HttpQuery query = new HttpQuery(1024);
            query.Start(true);
            query.AddQueryParam("loginkey", loginkey, 20);

            if (!query.End())
                return false;

            m_comp_cb_func = cb_func;

            if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_SYSTEM_DATA),
                query, crypt,
                CompCallback,
                300000))
            {
                if (Run(null))
                {
                    m_comp_cb_func = cb_func;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the shared object, which holds whatever the last decoded reply put into it.
        /// </summary>
        public SystemData GetData()
        {
            return m_data;
        }

        /// <summary>
        /// Decodes only on HTTP status 200; for other statuses m_nErrorCode passes through
        /// unchanged. A 200 reply starts with a 4-byte error code. When that code is 0, a fixed
        /// part follows, then optional sections in a fixed order, so a reply may stop after any
        /// section. A read past the end throws and becomes error code 20, and the callback runs on
        /// every path.
        /// </summary>
        private void CompCallback()
        {
            try
            {
                if (m_nStatusCode == 200)
                {
                    if ((null != m_pResponce)
                        && (0 < m_pResponce.Length))
                    {
                        int p = 0;
                        // A single NUL character, used with TrimEnd to strip the zero padding from
                        // fixed-width name fields.
                        char[] keys = new char[1] {'\0'};

                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                        // p is the read offset into the response and always moves forward by the
                        // byte size of the value just read.
                        p += sizeof(uint);
                        if (m_nErrorCode == 0)
                        {
                            // The only 2-byte field: it uses the Int16 overloads and moves p
                            // forward by 2, so p is 6 when the login bonus section begins.
                            m_data.ex_level_limit = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(m_pResponce, p));
                            p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.ex_level_limit);

                            // A fresh LoginBonusData with zero counts and null arrays is installed
                            // before the check, so a reply without this section carries no login
                            // bonus data over from an earlier request.
                            m_data.login_bonus = new LoginBonusData();
                            m_data.login_bonus.history_num = 0;
                            m_data.login_bonus.sheet_num = 0;
                            // Like most optional sections below, this one is entered when at least
                            // one byte remains, not only when the whole section fits. A section
                            // cut short throws and ends in error code 20.
                            if (m_pResponce.Length > p)
                            {
                                // Both counts come before any records: first all history records,
                                // then all sheets.
                                m_data.login_bonus.history_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.history_num);
                                m_data.login_bonus.sheet_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet_num);
                                // History records are 20 bytes each, holding five values. visible
                                // starts as true here and may be cleared by the visibility list
                                // that follows the sheets.
                                if (0 < m_data.login_bonus.history_num)
                                {
                                    m_data.login_bonus.history = new LoginBonusHistory[m_data.login_bonus.history_num];
                                    for (int i = 0; i < m_data.login_bonus.history_num; ++i)
                                    {
                                        m_data.login_bonus.history[i] = new LoginBonusHistory();
                                        m_data.login_bonus.history[i].visible = true;
                                        m_data.login_bonus.history[i].history_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.history[i].history_id);
                                        m_data.login_bonus.history[i].sheet_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.history[i].sheet_id);
                                        m_data.login_bonus.history[i].start_grid = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.history[i].start_grid);
                                        m_data.login_bonus.history[i].end_grid = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.history[i].end_grid);
                                        m_data.login_bonus.history[i].next_history = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.history[i].next_history);
                                    }
                                }
                                // Sheets nest three levels: a 16-byte sheet header, then
                                // grid_info_num grids of 12 bytes each, then item_num items of 136
                                // bytes each (four 4-byte values and a 120-byte name). One sheet
                                // holding one grid with two items takes 16 + 12 + 2 × 136 = 300
                                // bytes.
                                if (0 < m_data.login_bonus.sheet_num)
                                {
                                    m_data.login_bonus.sheet = new LoginBonusSheet[m_data.login_bonus.sheet_num];
                                    for (int j = 0; j < m_data.login_bonus.sheet_num; ++j)
                                    {
                                        m_data.login_bonus.sheet[j] = new LoginBonusSheet();
                                        m_data.login_bonus.sheet[j].sheet_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].sheet_id);
                                        m_data.login_bonus.sheet[j].grid_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid_num);
                                        m_data.login_bonus.sheet[j].sheet_tex_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].sheet_tex_id);
                                        m_data.login_bonus.sheet[j].grid_info_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid_info_num);
                                        if (0 < m_data.login_bonus.sheet[j].grid_info_num)
                                        {
                                            // The grid array is sized by grid_info_num; grid_num
                                            // is only stored. A count of 0 leaves the array null,
                                            // since LoginBonusSheet declares no initializer.
                                            m_data.login_bonus.sheet[j].grid = new LoginBonusGrid[m_data.login_bonus.sheet[j].grid_info_num];
                                            for (int k = 0; k < m_data.login_bonus.sheet[j].grid_info_num; ++k)
                                            {
                                                m_data.login_bonus.sheet[j].grid[k] = new LoginBonusGrid();
                                                m_data.login_bonus.sheet[j].grid[k].grid_number = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid[k].grid_number);
                                                m_data.login_bonus.sheet[j].grid[k].grid_tex_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid[k].grid_tex_id);
                                                m_data.login_bonus.sheet[j].grid[k].item_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid[k].item_num);
                                                if (0 < m_data.login_bonus.sheet[j].grid[k].item_num)
                                                {
                                                    m_data.login_bonus.sheet[j].grid[k].item = new LoginBonusItem[m_data.login_bonus.sheet[j].grid[k].item_num];
                                                    for (int l = 0; l < m_data.login_bonus.sheet[j].grid[k].item_num; ++l)
                                                    {
                                                        m_data.login_bonus.sheet[j].grid[k].item[l] = new LoginBonusItem();
                                                        m_data.login_bonus.sheet[j].grid[k].item[l].bonus_type = (LOGIN_BONUS_TYPE)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                                        p += sizeof(uint);
                                                        m_data.login_bonus.sheet[j].grid[k].item[l].bonus_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid[k].item[l].bonus_id);
                                                        m_data.login_bonus.sheet[j].grid[k].item[l].bonus_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid[k].item[l].bonus_num);
                                                        m_data.login_bonus.sheet[j].grid[k].item[l].icon_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.login_bonus.sheet[j].grid[k].item[l].icon_id);
                                                        // Names fill a fixed 120-byte UTF-8 field with
                                                        // trailing NUL characters trimmed. "Gold" followed
                                                        // by 116 zero bytes becomes "Gold", while zeros
                                                        // inside the text are kept.
                                                        m_data.login_bonus.sheet[j].grid[k].item[l].bonus_name = Encoding.UTF8.GetString(m_pResponce, p, 120).TrimEnd(keys);
                                                        p += 120;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Visibility flags follow all the sheets, one 4-byte value per
                                // history record in the same order. Only an explicit 0 hides a
                                // record; any other value leaves the default true. This pass
                                // indexes the history array built above, so it relies on
                                // history_num being unchanged since then.
                                if (0 < m_data.login_bonus.history_num)
                                {
                                    uint visible = 0;
                                    for (int i = 0; i < m_data.login_bonus.history_num; ++i)
                                    {
                                        visible = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(visible);
                                        if (0 == visible)
                                        {
                                            m_data.login_bonus.history[i].visible = false;
                                        }
                                    }
                                }
                            }
                            // Shop data is two parallel arrays of length num, all prices first and
                            // then all areas, so price[i] and area[i] belong together. With num =
                            // 3 the section takes 4 + 12 + 12 = 28 bytes, and a zero count leaves
                            // both arrays null.
                            m_data.shop_level_data = new ShopLevelData();
                            m_data.shop_level_data.num = 0;
                            if (m_pResponce.Length > p)
                            {
                                m_data.shop_level_data.num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.shop_level_data.num);
                                if (0 < m_data.shop_level_data.num)
                                {
                                    m_data.shop_level_data.price = new uint[m_data.shop_level_data.num];
                                    for (int i = 0; i < m_data.shop_level_data.num; ++i)
                                    {
                                        m_data.shop_level_data.price[i] = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.shop_level_data.price[i]);
                                    }
                                    m_data.shop_level_data.area = new uint[m_data.shop_level_data.num];
                                    for (int i = 0; i < m_data.shop_level_data.num; ++i)
                                    {
                                        m_data.shop_level_data.area[i] = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                        p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.shop_level_data.area[i]);
                                    }
                                }
                            }
                            // Each later value is set to its default before its check, so a reply
                            // that ends early leaves the default rather than a value from a
                            // previous request.
                            m_data.recipe_num_max = 0;
                            if (m_pResponce.Length > p)
                            {
                                m_data.recipe_num_max = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.recipe_num_max);
                            }
                            // The four costs are read together as one 16-byte group under a single
                            // check.
                            m_data.retry_ticket_cost = 0;
                            m_data.rapid_order_ticket_cost = 0;
                            m_data.retry_jewel_cost = 0;
                            m_data.rapid_order_jewel_cost = 0;
                            if (m_pResponce.Length > p)
                            {
                                m_data.retry_ticket_cost = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.retry_ticket_cost);
                                m_data.rapid_order_ticket_cost = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.rapid_order_ticket_cost);
                                m_data.retry_jewel_cost = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.retry_jewel_cost);
                                m_data.rapid_order_jewel_cost = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.rapid_order_jewel_cost);
                            }
                            //ここから特殊パラメータ
                            m_data.master_tap_interval = 300;
                            // From here the check is stricter: a value is read only if all 4 of
                            // its bytes remain, so a short tail leaves the default instead of
                            // throwing. master_tap_interval defaults to 300 when absent; the other
                            // values in this group default to 0.
                            if (m_pResponce.Length - p >= System.Runtime.InteropServices.Marshal.SizeOf(m_data.master_tap_interval))
                            {
                                m_data.master_tap_interval = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.master_tap_interval);
                            }
                            m_data.door_movable_flag = 0;
                            if (m_pResponce.Length - p >= System.Runtime.InteropServices.Marshal.SizeOf(m_data.door_movable_flag))
                            {
                                m_data.door_movable_flag = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.door_movable_flag);
                            }
                            m_data.enable_invite = 0;
                            if (m_pResponce.Length - p >= System.Runtime.InteropServices.Marshal.SizeOf(m_data.enable_invite))
                            {
                                m_data.enable_invite = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.enable_invite);
                            }
                            m_data.update_date_interval = 0;
                            if (m_pResponce.Length - p >= System.Runtime.InteropServices.Marshal.SizeOf(m_data.update_date_interval))
                            {
                                m_data.update_date_interval = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.update_date_interval);
                            }
                            m_data.remitting_permission_flag = 0;
                            if (m_pResponce.Length - p >= System.Runtime.InteropServices.Marshal.SizeOf(m_data.remitting_permission_flag))
                            {
                                m_data.remitting_permission_flag = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.remitting_permission_flag);
                            }
                            //追加パラメータ
                            //好きな物ゲージ増加量( 普通の料理 )
                            m_data.idol_meal_normal_point = 0;
                            m_data.idol_meal_like_point = 0;
                            m_data.idol_meal_favorite_point = 0;
                            m_data.idol_meal_recommend_point = 0;
                            // The four meal point values are read as one 16-byte group under a
                            // one-byte check, like the cost group.
                            if (m_pResponce.Length > p)
                            {
                                m_data.idol_meal_normal_point = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.idol_meal_normal_point);

                                m_data.idol_meal_like_point = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.idol_meal_like_point);

                                m_data.idol_meal_favorite_point = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.idol_meal_favorite_point);

                                m_data.idol_meal_recommend_point = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(m_data.idol_meal_recommend_point);
                            }

                            //ActionCtrlData
                            m_data.action_data = new Restaurant.ActionCtrlData();
                            // A new ActionCtrlData is installed before the check. When present,
                            // the section holds a count of variable-length action entries (each an
                            // id, a byte length and that many raw bytes), followed by a count of
                            // fixed 32-byte info records.
                            if (m_pResponce.Length > p)
                            {
                                //ActionData
                                uint data_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(data_num);
                                // A count of 0 adds nothing to dataList and moves straight on to
                                // the info count.
                                for (uint d = 0; d < data_num; ++d)
                                {
                                    Restaurant.ActionData ad = new Restaurant.ActionData();
                                    ad.action_id = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ad.action_id);
                                    // The declared length is used as-is to size and fill ad.bin. A
                                    // negative length, or one reaching past the buffer, throws and
                                    // ends the reply with error code 20. An entry with bin_size 10
                                    // occupies 4 + 4 + 10 = 18 bytes.
                                    int bin_size = (int)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(bin_size);
                                    ad.bin = new byte[bin_size];
                                    Array.Copy(m_pResponce, p, ad.bin, 0, bin_size);
                                    m_data.action_data.dataList.Add(ad);
                                    p += bin_size;
                                }

                                // The info count is read right after the last action entry with no
                                // check of its own, so once this section starts it must contain
                                // both lists.
                                data_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                p += System.Runtime.InteropServices.Marshal.SizeOf(data_num);
                                //ActionInfo
                                for (uint i = 0; i < data_num; ++i)
                                {
                                    Restaurant.ActionInfo ai = new Restaurant.ActionInfo();
                                    // Each info record is eight 4-byte values read in field order;
                                    // type is cast to the enum, and ctrl_flg and weight are cast
                                    // to unsigned.
                                    ai.id = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ai.id);
                                    ai.type = (Restaurant.ACTION_TYPE)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += sizeof(int);
                                    ai.target = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce,p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ai.target);
                                    ai.priority = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ai.priority);
                                    ai.action_id = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ai.action_id);
                                    ai.ctrl_flg = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ai.ctrl_flg);
                                    ai.weight = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ai.weight);
                                    ai.core = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += System.Runtime.InteropServices.Marshal.SizeOf(ai.core);
                                    m_data.action_data.infoList.Add(ai);
                                }
                            }
                        }
                    }
                    else
                    {
                        DebugUtil.LogError("response is 0!!");
                        // A 200 reply with an empty body is reported with the fixed code 57344,
                        // and m_data is left untouched.
                        m_nErrorCode = 57344;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtil.LogError("error:" + e.Message);
                // Any exception while decoding becomes code 20. Values decoded before the failure
                // remain in m_data, and nested objects may be partly filled.
                m_nErrorCode = 20;
            }

            // Runs on every path, so the caller is notified once per completion with the current
            // error code.
            if (null != m_comp_cb_func)
            {
                m_comp_cb_func(m_nErrorCode, m_data);
            }
        }
    }
}
