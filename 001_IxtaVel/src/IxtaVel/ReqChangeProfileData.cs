/*
 * Updates one profile text field per request: the user name, the shop name or one of four
 * comments. Each public method checks the text length, then builds a query of the login key plus
 * exactly one named field and posts it to the same CHANGE_PROFILE_DATA endpoint. The four comment
 * methods differ only in the field key they give StartChangeCommentAsync. One instance runs one
 * request at a time, since all methods share m_comp_cb_func and the IsRun check. CompCallback
 * decodes the 4-byte big-endian status and passes it to the delegate.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System;
using NetCore;

namespace IxtaVel
{
   public class ReqChangeProfileData : HttpRequest
   {
        public delegate void CompCbFunc(uint error);

        CompCbFunc			m_comp_cb_func;
        
        public ReqChangeProfileData()
        {
            
        }

        /// <summary>
        /// Returns false without a callback when a request is already running, the name is out of
        /// range, or the query, setup or start fails.
        /// </summary>
        public bool StartChangeUserNameAsync(byte[] loginkey
            , string user_name
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                // Length counts UTF-16 code units, and 1 to 32 pass: a 32-character name is sent,
                // while a 33-character one returns false. A null name throws here. The check sits
                // inside the IsRun branch, so while a request runs, false is returned before it is
                // reached.
                if (user_name.Length == 0 || 32 < user_name.Length)
                {
                    return false;
                }
                
                var	query = new HttpQuery();

                query.Start();
                query.AddQueryParam("loginkey", loginkey, (uint)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE);
                query.AddQueryParam("user_name", user_name);
                if (query.End())
                {
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CHANGE_PROFILE_DATA), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
                    {
                        m_comp_cb_func = cb_func;
                        ret = true;
                    }
                }
            }

            return ret;
        }

        public bool StartChangeShopNameAsync(byte[] loginkey
            , string shop_name
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                // The allowed range is 1 to 64 characters; an empty name or a 65-character one
                // returns false and sends no request.
                if (shop_name.Length == 0 || 64 < shop_name.Length)
                {
                    return false;
                }

                var query = new HttpQuery();

                query.Start();
                query.AddQueryParam("loginkey", loginkey, (uint)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE);
                query.AddQueryParam("shop_name", shop_name);
                if (query.End())
                {
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CHANGE_PROFILE_DATA), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
                    {
                        m_comp_cb_func = cb_func;
                        ret = true;
                    }
                }
            }

            return ret;
        }

        public bool StartChangeHelloCommentAsync(byte[] loginkey
            , string comment
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            // The hello comment goes in field comment_a.
            return StartChangeCommentAsync(loginkey, "comment_a", comment, crypt, cb_func);
        }

        public bool StartChangeEatCommentAsync(byte[] loginkey
            , string comment
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            // The eat comment goes in field comment_b.
            return StartChangeCommentAsync(loginkey, "comment_b", comment, crypt, cb_func);
        }

        public bool StartChangeWelComeCommentAsync(byte[] loginkey
            , string comment
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            // The welcome comment goes in field comment_c.
            return StartChangeCommentAsync(loginkey, "comment_c", comment, crypt, cb_func);
        }

        public bool StartChangeGoodbyeCommentAsync(byte[] loginkey
            , string comment
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            // The goodbye comment goes in field comment_d.
            return StartChangeCommentAsync(loginkey, "comment_d", comment, crypt, cb_func);
        }

        /// <summary>
        /// Shared body of the four comment setters: key names the field, and the same length rule
        /// applies to every comment.
        /// </summary>
        private bool StartChangeCommentAsync(byte[] loginkey
            , string key
            , string comment
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                // A 64-character comment is sent, a 65-character one returns false, and a null
                // comment throws here.
                if (comment.Length == 0 || 64 < comment.Length)
                {
                    return false;
                }

                var query = new HttpQuery();

                query.Start();
                query.AddQueryParam("loginkey", loginkey, (uint)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE);
                // Only this one comment field goes with the login key, so the other profile fields
                // are left out of the request.
                query.AddQueryParam(key, comment);
                if (query.End())
                {
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CHANGE_PROFILE_DATA), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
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

                        // Only this leading code is read; a reply of fewer than 4 bytes throws and
                        // becomes EXCEPTION_ERROR.
                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;

                        if (m_nErrorCode == (uint)HTTP_ERROR.OK)
                        {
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

            // Runs on every path; a non-200 status leaves m_nErrorCode as it was before the
            // callback.
            if (m_comp_cb_func != null)
            {
                m_comp_cb_func(m_nErrorCode);
            }
        }
    }
}
