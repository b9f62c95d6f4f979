/*
 * Sends an add-event POST carrying the login key and an event id, then decodes the binary reply
 * into a reused EventUserInfo. StartAsync builds the query, stores the completion delegate and
 * starts the request. The base class later calls CompCallback, which reads big-endian integers and
 * single bytes from m_pResponce and hands the error code and the record to the delegate.
 * GetEventUserInfo returns that same object, so its values are those of the last successful parse.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System;
using NetCore;

namespace IxtaVel
{
   public class ReqAddEvent : HttpRequest
   {
        public delegate void CompCbFunc(uint error, ref EventUserInfo info);

        CompCbFunc			m_comp_cb_func;

		EventUserInfo       m_user = new EventUserInfo();
        
        public ReqAddEvent()
        {
            
        }

        /// <summary>
        /// Returns false, and never calls cb_func, when a request is already running, the query
        /// cannot be closed, or setup or start fails. True means CompCallback will run later.
        /// </summary>
        public bool StartAsync(byte[] loginkey, uint evid, bool crypt = false, CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                var	query = new HttpQuery();

                query.Start();
                query.AddQueryParam("loginkey", loginkey, (uint)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE);
                query.AddQueryParam("evid", evid);
                if (query.End())
                {
                    // Stored before the request starts so that CompCallback finds the delegate
                    // however soon completion fires.
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.ADD_EVENT), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
                    {
                        m_comp_cb_func = cb_func;
                        ret = true;
                    }
                }
            }

            return ret;
        }

       public EventUserInfo GetEventUserInfo()
       {
           return m_user;
       }

        void CompCallback()
        {
            try
            {
                if (m_nStatusCode == 200)
                {
                    if (m_pResponce != null && m_pResponce.Length > 0)
                    {
                        var index = 0;
                        var trim_chars = new char[] { (char)0x00 };

                        // The reply opens with a 4-byte error code in network byte order, so bytes
                        // 00 00 00 01 become 1 on any host.
                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;

                        // On OK the record follows as 15 bytes: friendship (4), three one-byte
                        // parameters, then the timer (4). A shorter reply throws partway, leaving
                        // the earlier fields updated, and ends as EXCEPTION_ERROR.
                        if (m_nErrorCode == (uint)HTTP_ERROR.OK)
                        {
                            m_user.friendship = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;
                            m_user.sk_param1 = m_pResponce[index++];
                            m_user.sk_param2 = m_pResponce[index++];
                            m_user.sk_param3 = m_pResponce[index++];
                            m_user.sk_timer = IPAddress.NetworkToHostOrder( BitConverter.ToInt32(m_pResponce, index)); index += 4;
                        }
                    }
                    else
                    {
                        DebugUtil.LogError("response is 0!!");
                        m_nErrorCode = (uint)HTTP_ERROR.INTERNAL_RESPONSE_IS_ZERO;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtil.LogError("error:" + e.Message);
                m_nErrorCode = (uint)HTTP_ERROR.EXCEPTION_ERROR;
            }

            // Runs on every path. For a non-200 status, m_nErrorCode keeps whatever value it
            // already held. Passing by ref lets the delegate replace what m_user holds.
            if (m_comp_cb_func != null)
            {
                m_comp_cb_func(m_nErrorCode, ref m_user);
            }
        }
    }
}
