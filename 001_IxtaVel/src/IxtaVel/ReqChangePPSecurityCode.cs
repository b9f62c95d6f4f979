/*
 * Changes the account's security code, sent as the pswd field with the login key, and reports only
 * a status code. StartChangePPSecurityCodeAsync builds the query, stores the delegate and starts
 * the POST. CompCallback, run by the base class when the request finishes, decodes the leading
 * 4-byte big-endian code and hands it to the delegate.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using System;
using NetCore;

namespace IxtaVel
{
   public class ReqChangePPSecurityCode : HttpRequest
   {
        public delegate void CompCbFunc(uint error);

        CompCbFunc			m_comp_cb_func;
        
        public ReqChangePPSecurityCode()
        {
            
        }

        /// <summary>
        /// The new code is passed on as given. Returns false without a callback when a request is
        /// already running or the query, setup or start fails.
        /// </summary>
        public bool StartChangePPSecurityCodeAsync(byte[] loginkey
            , string new_security_code
            , bool crypt = false
            , CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                var	query = new HttpQuery();

                query.Start();
                query.AddQueryParam("loginkey", loginkey, (uint)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE);
                query.AddQueryParam("pswd", new_security_code);
                if (query.End())
                {
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CHANGE_PP_SECURITY_CODE), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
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

                        // Bytes 00 00 00 03 decode to 3; a reply of one to three bytes throws and
                        // ends as EXCEPTION_ERROR.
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

            // Runs on every path; for a non-200 status, m_nErrorCode is not set here.
            if (m_comp_cb_func != null)
            {
                m_comp_cb_func(m_nErrorCode);
            }
        }
    }
}
