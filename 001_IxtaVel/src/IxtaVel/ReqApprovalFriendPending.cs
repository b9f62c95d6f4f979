/*
 * Posts an approval of a pending friend request from peer_uid, identified by the login key, and
 * reports only a status code. StartApprovalFriendPendingAsync builds the query, keeps the delegate
 * and starts the request. When the request finishes, the base class calls CompCallback, which
 * reads the 4-byte big-endian code from the reply and passes it to the delegate.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System;
using NetCore;

namespace IxtaVel
{
   public class ReqApprovalFriendPending : HttpRequest
   {
        public delegate void CompCbFunc(uint error);

        CompCbFunc			m_comp_cb_func;
        
        public ReqApprovalFriendPending()
        {
            
        }

        /// <summary>
        /// Returns false without any callback when a request is already running or the query, setup
        /// or start fails.
        /// </summary>
        public bool StartApprovalFriendPendingAsync(byte[] loginkey
            , uint peer_uid
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                var	query = new HttpQuery();

                query.Start();
                query.AddQueryParam("loginkey", loginkey, (uint)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE);
                query.AddQueryParam("peer_uid", peer_uid);
                if (query.End())
                {
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.APPOROVAL_FRIEND_PENDING), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
                    {
                        m_comp_cb_func = cb_func;
                        ret = true;
                    }
                }
            }

            return ret;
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

                        // Only the leading status is read. A reply of one to three bytes makes
                        // BitConverter throw, and the catch turns that into EXCEPTION_ERROR.
                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;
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

            // Called after the try on every path. For a non-200 status, the code passed on is
            // whatever m_nErrorCode already held.
            if (m_comp_cb_func != null)
            {
                m_comp_cb_func(m_nErrorCode);
            }
        }
    }
}
