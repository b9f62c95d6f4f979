/*
 * Authenticates the client and receives its login key. Three public entry points differ only in
 * the account mode and the credentials they pass to the private StartAsync. StartAsync builds a
 * query of mode, credentials, a device code, client version and identifiers, with no login key,
 * since the reply supplies one. CompCallback decodes the fixed-width reply into m_auth, a single
 * AuthData reused across calls, and hands it to the delegate; GetAuthData returns the same object.
 * Fields are overwritten only when the reply is OK, so after a failure they keep earlier values.
 */
using UnityEngine;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System;
using NetCore;

namespace IxtaVel
{
    /// <summary>
    /// Result of a successful authentication. plus_pass and fcode have trailing NULs removed,
    /// login_key is exactly LOGIN_KEY_SIZE bytes, and reward_uid is set only when the reply carries
    /// its optional trailer.
    /// </summary>
    public class AuthData
    {
	    public byte[]       login_key;
	    public string	    plus_pass;
	    public string	    fcode;
        public string       reward_uid;	// ログボ用引継ぎID
    }

    public class ReqAuth : HttpRequest
   {
        public delegate void CompCbFunc(uint error, AuthData res);

        CompCbFunc			m_comp_cb_func;

		AuthData	        m_auth = new AuthData();
        
        public ReqAuth()
        {
            
        }

        /// <summary>
        /// 認証（アカウントに紐づくログインキー新規作成）
        /// </summary>
		public bool StartCreateAuthAsync(
              string client_ver
			, string kiwi_uuid = ""
			, string serial_id = "" 
			, bool crypt = false
			, CompCbFunc cb_func = null)
        {
            // Uses NEW_REG mode with an empty LPP id and password; kiwi_uuid and serial_id default
            // to empty strings.
            return StartAsync(
                AcTblMode.NEW_REG,
                client_ver,
                string.Empty,   // lppid, pswd ニューゲームからからはLPPが作られるため不要
                string.Empty,
                kiwi_uuid,
                serial_id,
                crypt,
                cb_func
                );
        }

        /// <summary>
         /// 認証（アカウントに紐づくログインキー式つのげーむから引き継ぎ認証）
        /// </summary>
		public bool StartContinueAuthAsync(
              string client_ver
			, string plus_pass
			, string security_code
			, string kiwi_uuid = "" 
			, string serial_id = "" 
			, bool crypt = false
			, CompCbFunc cb_func = null)
        {
            // Uses LPP_ID mode, carrying over an account with its plus pass and security code.
            return StartAsync(
                AcTblMode.LPP_ID,
                client_ver,
                plus_pass,
                security_code,
                kiwi_uuid,
                serial_id,
                crypt,
                cb_func
                );
        }

        /// <summary>
        /// 認証（１つのげーむガチャ、イベント等でログイン）
        /// </summary>
		public bool StartUseAuthAsync(
              string client_ver
			, string plus_pass
			, string security_code
			, string kiwi_uuid
			, string serial_id
			, bool crypt = false
			, CompCbFunc cb_func = null)
        {
            // Uses NEW_GAME mode; unlike the other two entry points, kiwi_uuid and serial_id must
            // be given.
            return StartAsync(
                AcTblMode.NEW_GAME,
                client_ver,
                plus_pass,
                security_code,
                kiwi_uuid,
                serial_id,
                crypt,
                cb_func
                );
        }

        /// <summary>
        /// Returns false without a callback when a request is already running or the query, setup
        /// or start fails.
        /// </summary>
        private bool StartAsync(
             AcTblMode mode
		    ,string client_ver
            ,string plus_pass
			,string security_code
			,string kiwi_uuid
			,string serial_id
            ,bool crypt = false
            ,CompCbFunc cb_func = null)
        {
            var	ret = false;

            if (!this.IsRun())
            {
                var	query = new HttpQuery();

                query.Start(false);

                query.AddQueryParam("mode", (uint)mode);

                var lppid_text = plus_pass;
                query.AddQueryParam("lpp_id", lppid_text);

                var pswd_text = security_code;
                query.AddQueryParam("pswd", pswd_text);

                // Maps the index from DeviceType.CheckType to a server device code by position:
                // index 0 sends ANDROID and index 4 sends WINDOWS_64_DX11, so the table order must
                // follow that index.
                var dev_list = new uint[] { (uint)ACDeviceType.ANDROID, (uint)ACDeviceType.ANDROID_KINDLE, (uint)ACDeviceType.IOS_IPHONE, (uint)ACDeviceType.IOS_IPAD,
		                                    (uint)ACDeviceType.WINDOWS_64_DX11, (uint)ACDeviceType.WINDOWS_64_DX12, (uint)ACDeviceType.WINDOWS_VULKAN };
                var dtype = (int)DeviceType.CheckType();
                // An index of 7 or more lies beyond the table and sends device_id 0.
                if(dtype < dev_list.Length)
                {
                    query.AddQueryParam("device_id", dev_list[dtype]);
                }                
                else
                {
                    query.AddQueryParam("device_id", 0u);
                }

                query.AddQueryParam("cver", client_ver);

                query.AddQueryParam("kiwi_uuid", kiwi_uuid);

                query.AddQueryParam("serial_id", serial_id);

                if (query.End())
                {
                    m_comp_cb_func = cb_func;
                    if (SetupPostRequest(ReqUrlTable.Ref(ReqUrlTable.URL_ID.AUTH), query, crypt, CompCallback, Common.kNetRequestTimeout) && Run())
                    {
                        m_comp_cb_func = cb_func;
                        ret = true;
                    }
                }
            }

            return ret;
        }

        public AuthData GetAuthData()
        {
            return m_auth;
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

                        // A 4-byte big-endian error code; the rest of the reply is parsed only
                        // when it is OK.
                        m_nErrorCode = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;

                        if (m_nErrorCode == (uint)HTTP_ERROR.OK)
                        {
						    // Each string is a fixed-width field of its size plus one terminator
						    // byte, and TrimEnd strips the NUL padding, so a 3-character pass
						    // stored in the field yields just those 3 characters.
						    m_auth.plus_pass = Encoding.UTF8.GetString(m_pResponce, index, (int)(NCCONSTANTS.PLUS_PASS_RECEPT_NSIZE+1)).TrimEnd(trim_chars); index += (int)(NCCONSTANTS.PLUS_PASS_RECEPT_NSIZE+1);
						    m_auth.fcode = Encoding.UTF8.GetString(m_pResponce, index, (int)(NCCONSTANTS.URL_F_CODE_SIZE+1)).TrimEnd(trim_chars); index += (int)(NCCONSTANTS.URL_F_CODE_SIZE+1);

                            // A fresh array is allocated each time, so a caller holding the
                            // previous key keeps its own copy.
                            m_auth.login_key = new byte[(int)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE];
						    Array.Copy(m_pResponce, index, m_auth.login_key, 0, (int)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE); index += (int)NCCONSTANTS.LOGIN_KEY_SETUP_ID.LOGIN_KEY_SIZE;

                            // A count is followed by that many entries, each a 4-byte uid plus a
                            // name field of NAME_VLEN+1 bytes. index must step past every entry
                            // before the optional trailer can be reached. A count larger than the
                            // buffer holds ends in the catch as EXCEPTION_ERROR.
                            var friend_req_num = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;
                            if (friend_req_num > 0)
                            {
                                for (var i = 0; i < friend_req_num; i++)
                                {
							        uint uid = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index)); index += 4;
                                    string name = Encoding.UTF8.GetString(m_pResponce, index, (int)(NC_KPREFIX_USER.NCKDATAKEY_USR_NAME.NCKDATAKEY_USR_NAME_VLEN+1)).TrimEnd(trim_chars); index += (int)(NC_KPREFIX_USER.NCKDATAKEY_USR_NAME.NCKDATAKEY_USR_NAME_VLEN+1);
                                }
                            }

                            //ログボ追記データ
                            {
                                // The trailer is read only if more than 4 bytes remain after the
                                // friend list. Exactly 4 remaining bytes (a length with no text)
                                // are skipped, and reward_uid then keeps its earlier value.
                                if ((int)(m_pResponce.Length - index) > 4)
                                {
                                    var reward_uid_length = (int)(IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_pResponce, index))); index += 4;
                                    // The length counts bytes, not characters, so a length of 6
                                    // reads the next 6 bytes as UTF-8. A length running past the
                                    // end of the buffer throws and becomes EXCEPTION_ERROR.
                                    if (reward_uid_length > 0)
                                    {
                                        m_auth.reward_uid = Encoding.UTF8.GetString(m_pResponce, index, reward_uid_length);
                                        index += (int)(reward_uid_length);
                                    }
                                }
                            }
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

            // Runs on every path. For a non-200 status, m_nErrorCode is not set here and m_auth is
            // passed as it is.
            if (m_comp_cb_func != null)
            {
                m_comp_cb_func(m_nErrorCode, m_auth);
            }
        }
    }
}
