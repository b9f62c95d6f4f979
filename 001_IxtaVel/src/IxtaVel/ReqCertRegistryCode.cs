/*
 * Submits a registry code with the login key and receives a text message in reply. The string
 * overload of StartAsync pads or cuts the key into a fixed-size byte array and calls the byte[]
 * overload, which builds the query and starts the request. CompCallback decodes the status and, on
 * OK, the message into m_res, a ResCertRegistryCode reused across calls and also returned by
 * GetCertResult.
 */
using UnityEngine;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System;
using NetCore;

namespace IxtaVel
{
    public class ResCertRegistryCode
    {
	    public string       message;
    }

   public class ReqCertRegistryCode : HttpRequest
   {
        public delegate void CompCbFunc(uint error, ResCertRegistryCode res);

        CompCbFunc			m_comp_cb_func;

		ResCertRegistryCode	m_res = new ResCertRegistryCode();
        
        public ReqCertRegistryCode()
        {
            
        }

        /// <summary>
        /// Returns false without a callback when a request is already running or the query, setup
        /// or start fails.
        /// </summary>
        public bool StartAsync(byte[] loginkey, string code, bool crypt = false, CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                var	query = new HttpQuery();

                query.Start();
                query.AddQueryParam("loginkey", loginkey, (uint)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE);
                query.AddQueryParam("code", code);
                if (query.End())
                {
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.CERT_REGISTRY_CODE), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
                    {
                        m_comp_cb_func = cb_func;
                        ret = true;
                    }
                }
            }

            return ret;
        }

        public ResCertRegistryCode GetCertResult()
        {
            return m_res;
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
                        var trim_chars = new char[]{(char)0x00};

                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;

                        if (m_nErrorCode == (uint)HTTP_ERROR.OK)
                        {
						    // The message is a fixed field of twice NOTIFY_MESSAGE_VLEN bytes,
						    // decoded as UTF-8 with trailing NUL padding trimmed. A reply shorter
						    // than 4 bytes plus that field throws and becomes EXCEPTION_ERROR.
						    m_res.message = Encoding.UTF8.GetString(m_pResponce, index, (int)(NC_CERT_REGISTRY_CODE.NC_CERT_REGISTRY_CODE_NOTIFY_MESSAGE_VLEN * 2)).TrimEnd(trim_chars); index += (int)NC_CERT_REGISTRY_CODE.NC_CERT_REGISTRY_CODE_NOTIFY_MESSAGE_VLEN;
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

            // Runs on every path. After a failure, m_res.message keeps the text of the last OK
            // reply.
            if (m_comp_cb_func != null)
            {
                m_comp_cb_func(m_nErrorCode, m_res);
            }
        }

	    //両方対応する
	    public bool StartAsync(string loginkey, string code, bool crypt = false, CompCbFunc cb_func = null)
        {
		    // A new array starts zeroed, so a key shorter than LOGIN_KEY_SIZE is padded with zero
		    // bytes.
		    byte[] login_key = new byte[(int)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE];
		    // At most LOGIN_KEY_SIZE characters are copied, so a longer key is cut at that size. A
		    // null loginkey throws here, before any request is made.
		    var num = (int)loginkey.Length < (int)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE ? (int)loginkey.Length : (int)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE;
            // The ASCII encoder turns each non-ASCII character into '?'.
            Array.Copy(Encoding.GetEncoding("ascii").GetBytes(loginkey), 0, login_key, 0, num);

            return StartAsync(login_key, code, crypt, cb_func);
        }
    }
}
