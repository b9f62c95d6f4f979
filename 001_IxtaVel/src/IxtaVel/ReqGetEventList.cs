/*
 * Requests the event list for a login key and decodes the binary reply. StartAsync builds a POST
 * query and hands it, with CompCallback, to the HttpRequest base. When the request ends,
 * CompCallback parses the big-endian reply into m_list and passes the error code and m_list to the
 * caller's callback. GetEventList returns that same m_list, so it shows the last reply parsed.
 */
using System;
using System.Net;
using System.Text;
using NetCore;
using UnityEngine;

namespace IxtaVel
{
    public class ReqGetEventList : HttpRequest
    {
        public delegate void CompCbFunc(uint error, ref EventInfoList list);

        private CompCbFunc m_comp_cb_func = null;
        
        private EventInfoList m_list;

        /// <summary>
        /// Returns false, sending nothing, while a request is running or if the query, setup or Run
        /// fails.
        /// </summary>
        public bool StartAsync(Byte[] loginkey, bool crypt = false, CompCbFunc cb_func = null)
        {
            var isSucess = false;

            if (!IsRun())
            {
                var query = new HttpQuery(1024);
                query.Start(true);
                
                query.AddQueryParam("loginkey", loginkey, 20);

                if (query.End())
                {
                    m_comp_cb_func = cb_func;

                    if(SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.GET_EVENT_LIST), query, crypt, CompCallback, 300000) && Run())
                    {
                        m_comp_cb_func = cb_func;
                        
                        isSucess = true;
                    }
                }
            }

            return isSucess;
        }

        public EventInfoList GetEventList()
        {
            return m_list;
        }
        
        /// <summary>
        /// Reply layout: a 4-byte error code, then on 0 a 4-byte count and that many 150-byte
        /// records (4-byte id, 128-byte name, 16-byte script, 1-byte cid, 1-byte count), with
        /// integers big-endian.
        /// </summary>
        void CompCallback()
        {
            try
            {
                if (m_nStatusCode == (int) System.Net.HttpStatusCode.OK)
                {
                    if (m_pResponce != null && m_pResponce.Length > 0)
                    {
                        int p = 0;
                        
                        char[] del = new char[] {'\0'};
                        
                        // BitConverter reads in host order, so NetworkToHostOrder swaps the
                        // big-endian wire value.
                        m_nErrorCode = (uint) IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                        p += sizeof(int);

                        if (m_nErrorCode == 0)
                        {
                            m_list.nums = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                            p += sizeof(int);

                            // With a 308-byte reply, p is 8 and (308 - 8) / 150 = 2, so a count of
                            // 3 throws and the catch reports INVALID_DATA_RECVED.
                            if (m_list.nums > (m_pResponce.Length - p) / (sizeof(int) + 128 + 16 + 1 + 1))
                            {
                                throw new ArgumentOutOfRangeException("nums");
                            }

                            // A count of zero or below keeps infos from any earlier reply.
                            if (m_list.nums > 0)
                            {
                                m_list.infos = new EventInfo[m_list.nums];
                                
                                for (int i = 0; i < m_list.nums; ++i)
                                {
                                    m_list.infos[i].id    = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, p));
                                    p += sizeof(int);

                                    m_list.infos[i].name = Encoding.UTF8.GetString(m_pResponce, p, 128);
                                    // Trims the NUL padding of the fixed-width field.
                                    m_list.infos[i].name = m_list.infos[i].name.TrimEnd(del);
                                    p += 128;

                                    m_list.infos[i].script = Encoding.UTF8.GetString(m_pResponce, p, 16);
                                    m_list.infos[i].script = m_list.infos[i].script.TrimEnd(del);
                                    p += 16;

                                    m_list.infos[i].cid = m_pResponce[p];
                                    p += 1;

                                    m_list.infos[i].count = m_pResponce[p];
                                    p += 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        DebugUtil.LogError("response is 0!!");
                        m_nErrorCode = (uint)SERVER_ERR.DIRECT_STRING_COUNT_SHORT;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtil.LogError("error:" + e.Message);
                // Any exception during parsing becomes this code, and infos may then be only
                // partly filled.
                m_nErrorCode = (uint)SERVER_ERR.INVALID_DATA_RECVED;
            }

            // Runs on every path, also for a non-OK status, where m_nErrorCode is left unchanged
            // here.
            if (m_comp_cb_func != null)
            {
                m_comp_cb_func(m_nErrorCode, ref m_list);
            }
        }
    }
}
