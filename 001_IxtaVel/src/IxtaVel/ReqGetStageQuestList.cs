/*
 * Fetches the stage quest list from the server with a POST that carries a 20-byte login key, then
 * decodes the binary reply into one shared ResStageQuestList. The string overload of StartAsync
 * pads or cuts the key to 20 ASCII bytes and passes it to the byte overload. That overload builds
 * the query, registers CompCallback and starts the request. When the reply arrives, CompCallback
 * reads big-endian 4-byte integers from the response in order, fills m_list, and hands the error
 * code and that same list to the caller's callback.
 */
using UnityEngine;
using System;
using System.Net;
using NetCore;
using System.Text;
using System.Security.Cryptography;

namespace IxtaVel
{
    public class ReqGetStageQuestList : HttpRequest {
        
        /// <summary>
        /// Called once per completed request with the decoded error code, which is 0 on success,
        /// and the shared list object, which is filled in place.
        /// </summary>
        public delegate void CompCbFunc(uint error, ResStageQuestList list);

        private CompCbFunc m_comp_cb_func = null;

        /// <summary>
        /// Created once and never replaced, so each request overwrites the fields of this same
        /// object, and any reference a caller kept sees the new data.
        /// </summary>
        private ResStageQuestList m_list = new ResStageQuestList();

        public ReqGetStageQuestList()
            : base() { }

        /// <summary>
        /// Returns false without sending anything if a request is already running on this instance,
        /// if the query cannot be finished, or if setup or Run fails. A true result means
        /// CompCallback will later decode the reply.
        /// </summary>
        public bool StartAsync(byte[] loginkey, bool crypt = false,
                                        ReqGetStageQuestList.CompCbFunc cb_func = null)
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

            if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_STAGE_QUEST_LIST),
                query, crypt,
                CompCallback,
                300000)) {

                if (Run(null)) {
                    m_comp_cb_func = cb_func;
                    return true;
                }
            }
            return false;
        }

        public ResStageQuestList GetStageQuestList()
        {
            // Returns the shared list, which holds whatever the most recently decoded reply put
            // into it.
            return m_list;
        }

        /// <summary>
        /// Decodes m_pResponce only when the HTTP status is 200; for any other status m_nErrorCode
        /// is passed on untouched. The reply is a 4-byte error code, then, if that code is 0, a
        /// 4-byte quest count, fixed 32-byte quest records and optional trailing sections. The
        /// caller's callback runs on every path.
        /// </summary>
        private void CompCallback()
        {
            try {
                if (m_nStatusCode == 200) {
                    if((null != m_pResponce)
                        && (0 < m_pResponce.Length)) {
                        int p = 0;
                        uint buf;

                        // Each field is a 4-byte big-endian integer: BitConverter reads it in host
                        // order, NetworkToHostOrder swaps it, and p then moves forward by 4.
                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                        p += 4;
                        // A nonzero server error stops decoding here, and m_list keeps whatever an
                        // earlier reply left in it.
                        if (m_nErrorCode == 0) {
                            m_list.nums = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                            p += 4;

                            // A zero or negative count skips allocation, and every later per-quest
                            // loop then runs no times. With nums = 2 this base section ends at p =
                            // 8 + 2 × 32 = 72.
                            if (0 < m_list.nums) {
                                m_list.data = new Stage.StageQuestInfo[m_list.nums];

                                for(int i=0; i<m_list.nums; ++i) {
                                    m_list.data[i] = new Stage.StageQuestInfo();
                                    //要請ID
                                    m_list.data[i].quest_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    //ジャンル
                                    m_list.data[i].genre = (Stage.STAGE_GENRE)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    //必要レベル
                                    m_list.data[i].level = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    //受注回数
                                    m_list.data[i].order_cnt = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    //達成回数
                                    m_list.data[i].clear_cnt = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    //挑戦可能フラグ
                                    buf = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    // Any nonzero value counts as true, here and for the other
                                    // flags below.
                                    if (0 == buf) {
                                        m_list.data[i].exec_flg = false;
                                    } else {
                                        m_list.data[i].exec_flg = true;
                                    }
                                    //受注フラグ
                                    buf = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    if (0 == buf) {
                                        m_list.data[i].order_flg = false;
                                    } else {
                                        m_list.data[i].order_flg = true;
                                    }
                                    //STAGE_ID
                                    m_list.data[i].stage_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                }
                            }

                            // 達成フラグ取得
                            if (m_pResponce.Length > p) {
                                for (int i = 0; i < m_list.nums; ++i) {
                                    buf = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    if (0 == buf) {
                                        m_list.data[i].clear_flg = false;
                                    } else {
                                        m_list.data[i].clear_flg = true;
                                    }
                                    m_list.data[i].retry_wait = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                }
                            }

                            // 常設、イベントタブの取得
                            if (m_pResponce.Length > p) {
                                for (int i = 0; i < m_list.nums; ++i) {
                                    m_list.data[i].tab_type = (Stage.STAGE_QUEST_TAB_TYPE)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                }
                            }

                            // アイコンID、制限時間の取得
                            if (m_pResponce.Length > p) {
                                // Each 12-byte entry starts with 4 bytes that are skipped unread,
                                // then holds the icon id and the time limit, so two quests move p
                                // from 96 to 120.
                                for (int i = 0; i < m_list.nums; ++i) {
                                    //タブ非表示フラグ 空けとく
                                    p += 4;
                                    //アイコンID
                                    m_list.data[i].icon_id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    //制限時間
                                    m_list.data[i].time_limit = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                }
                            }

                            // 受注報酬の取得
                            if (m_pResponce.Length > p) {
                                for (int i = 0; i < m_list.nums; ++i) {
                                    //初回報酬数
                                    m_list.data[i].first_reward_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    if (0 < m_list.data[i].first_reward_num) {
                                        m_list.data[i].first_reward_data = new Stage.StageQuestRewardData[m_list.data[i].first_reward_num];

                                        for (int j = 0; j < m_list.data[i].first_reward_num; j++) {
                                            m_list.data[i].first_reward_data[j] = new Stage.StageQuestRewardData();
                                            //報酬種別
                                            m_list.data[i].first_reward_data[j].reward = (Stage.STAGE_QUEST_REWARD)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                            p += 4;
                                            //報酬ID
                                            m_list.data[i].first_reward_data[j].id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                            p += 4;
                                            //報酬数
                                            m_list.data[i].first_reward_data[j].num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                            p += 4;
                                        }
                                    }
                                    //2回目以降報酬数
                                    m_list.data[i].second_reward_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += 4;
                                    if (0 < m_list.data[i].second_reward_num) {
                                        m_list.data[i].second_reward_data = new Stage.StageQuestRewardData[m_list.data[i].second_reward_num];

                                        for (int k = 0; k < m_list.data[i].second_reward_num; k++) {
                                            m_list.data[i].second_reward_data[k] = new Stage.StageQuestRewardData();
                                            //報酬種別
                                            m_list.data[i].second_reward_data[k].reward = (Stage.STAGE_QUEST_REWARD)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                            p += 4;
                                            //報酬ID
                                            m_list.data[i].second_reward_data[k].id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                            p += 4;
                                            //報酬数
                                            m_list.data[i].second_reward_data[k].num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                            p += 4;
                                        }
                                    }
                                }

                            }
                        }
                        
                    }else{
                        // A 200 reply with an empty body is reported with the fixed code 57344
                        // instead of being decoded.
                        DebugUtil.LogError("response is 0!!");
                        m_nErrorCode = 57344;
                    }
                }
            } catch(Exception e) {
                DebugUtil.LogError("error:" + e.Message);
                // Any exception while decoding, including a read past the end of a short buffer,
                // is reported as code 20, and fields decoded before the failure stay in m_list.
                m_nErrorCode = 20;
            }

            // Reached on every path, including non-200 statuses and exceptions, so the caller
            // hears back once per completion.
            if (null != m_comp_cb_func) {
                m_comp_cb_func(m_nErrorCode, m_list);
            }
        }

        /// <summary>
        /// Copies at most 20 ASCII bytes into a zero-filled 20-byte buffer. An 8-character key
        /// fills bytes 0 to 7 and leaves 12 zero bytes, and a 25-character key is cut to its first
        /// 20. ASCII gives one byte per character, so the character count equals the byte count. A
        /// null key throws when Length is read.
        /// </summary>
        public bool StartAsync(string loginkey, bool crypt = false,
                        ReqGetStageQuestList.CompCbFunc cb_func = null)
        {
            byte[] bytes = new byte[20];
            int len = loginkey.Length;

            if (len > 20) {
                len = 20;
            }

            Array.Copy(System.Text.Encoding.GetEncoding("ascii").GetBytes(loginkey),
                        0, bytes, 0, len);

            return StartAsync(bytes, crypt, cb_func);
        }
    }
}
