/*
 * Runs one HTTP GET or POST at a time on a worker thread, with an option to pack the POST into an
 * encrypted, possibly zlib-compressed multipart body and to undo the same steps on a flagged
 * response. A Setup method parses the URL, builds the user agent and moves the status to
 * WORK_SETUPED. The ThreadPoolManager overrides then start the send, and a chain of async
 * callbacks (request stream, write, response, chunked reads) advances m_status from thread-pool
 * threads while ExecThread keeps returning true. Reaching WORK_COMP or WORK_ERROR ends ExecThread,
 * after which ExitThread fires the completion callback and drops the per-request buffers. A
 * registered wait aborts the request when an async step runs past the timeout, HTTP status codes
 * are folded into the program's error codes, and SSLValidation supplies the certificate callbacks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Security;
using UnityEngine;

namespace NetCore
{
	/// <summary>
	/// Instance fields are shared by the calling thread, the worker thread and thread-pool
	/// callbacks. m_status is the one value they all read to decide what happens next, and a new
	/// request can be set up only once IsWorking is false.
	/// </summary>
	public class HttpRequest : ThreadPoolManager
	{
		public delegate void RequestCompCbFunc();
		/// <summary>
		/// Invoked once from ExitThread and then cleared, so each request must pass its own
		/// callback.
		/// </summary>
		private RequestCompCbFunc	m_comp_cb_func;			// リクエスト完了時のコールバック関数

		private HttpQuery 			m_query;				// クエリ
		/// <summary>
		/// Built by CreateCryptQuery only for encrypted POSTs; HttpRequestCbFunc writes it instead
		/// of m_query when m_bCrypt and m_bPost are both set.
		/// </summary>
		private HttpQuery			m_crypt_query;			// 暗号用クエリ
		private HttpWebRequest		m_webreq;				// 通信用リクエスト
		/// <summary>
		/// Written by callbacks on thread-pool threads and read by ExecThread and the Is* queries.
		/// Every transition goes through ChangeWorkStatus except the one in ClearError.
		/// </summary>
		private WORK_STATUS			m_status;				// 通信状態

		private bool				m_bPost;				// POST/GET
		private string				m_url;					// URL
		private string				m_scheme;				// スキーム(http/https)
		private string				m_host;					// ホスト名
		private uint				m_nPort;				// ポート番号
		/// <summary>
		/// Holds the path plus, for GET, the appended query string. Only the encrypted POST header
		/// uses it; the request itself is sent to m_url.
		/// </summary>
		private string				m_path;					// パス
		private string				m_user_agent;			// エージェント

		/// <summary>
		/// Kept between requests: once set, later encrypted POSTs reuse it until SetupCryptInfo
		/// changes it.
		/// </summary>
		private string				m_sCryptKey;			// 暗号用キー
		private int					m_nCryptId;				// 暗号用ID
		private bool				m_bCrypt;				// 暗号化するか否か

		/// <summary>
		/// Raw response header values. Any non-empty value, not a particular one, triggers
		/// decryption or decompression in HttpReadCbFunc.
		/// </summary>
		private string				m_sResCrypt;			// レスポンスの : 暗号処理されたか否か
		private string				m_sResGZComp;			// レスポンスの : gz圧縮されているか否か

		private int 				m_nTimeout;				// 通信タイムアウト(ms)
		/// <summary>
		/// Scaled so that 10000 means done. UpdateProgress caps it at 9999, and only ExitThread
		/// sets the full value after a successful finish.
		/// </summary>
		private int					m_nProgress;			// 進捗度(％=nProg/10000)
		/// <summary>
		/// Starts at 1 so the progress division never divides by zero before the response header
		/// replaces it. A server value of -1 for an unknown length yields negative progress, which
		/// UpdateProgress ignores.
		/// </summary>
		private int					m_nContentLength;		// 受信予定長

		/// <summary>
		/// Used for two things: the size of each read chunk, and the encrypted-body size above
		/// which the request is compressed first.
		/// </summary>
		private const int			m_gz_comp_size = 1024;	// gz圧縮サイズ
		private const int			m_nProgressFinish = 10000;		// 完了ステータス

		protected byte[]      		m_pResponce;			// レスポンス
		protected int         		m_nStatusCode;			// ステータスコード
		protected uint  			m_nErrorCode;			// エラーコード

		/// <summary>
		/// Accumulates response chunks until the stream ends; its bytes then become m_pResponce.
		/// </summary>
		private MemoryStream		m_reqData;				// リクエスト格納
		private byte[]				m_buffData;				// リクエストバッファ

		private int					m_nConnectionStatus;	// 通信状態

		// タイムアウト関連
		private RegisteredWaitHandle	m_waitHandle;

		// ソケットのバインド先決定用
		private static BindIPEndPoint	s_bindIPEndPoint;

		// HttpRequest用ステータス
		private enum WORK_STATUS
		{
			/// <summary>
			/// Normal order is NONE, SETUPED, SEND, then REQUEST and SENDING for a POST body, then
			/// RECV and RECVING, ending in COMP or ERROR. NONE, COMP, ERROR and CANCEL count as
			/// idle in IsWorking.
			/// </summary>
			WORK_NONE = 0,
			WORK_SETUPED,
			WORK_SEND,			// GetRequestStream
			WORK_REQUEST,
			WORK_SENDING,
			WORK_RECV,			// GetResponse
			WORK_RECVING,
			WORK_CANCEL,
			WORK_COMP,
			WORK_ERROR,
		}
		public HttpRequest() : base()
		{
			// Empty strings rather than null let SetupPostRequest test m_sCryptKey.Length before
			// any key has been set.
			m_sCryptKey = string.Empty;
			m_url = string.Empty;
			m_scheme = string.Empty;
			m_host = string.Empty;
			m_path = string.Empty;
			m_user_agent = string.Empty;
		}

		// ------------------------------------------------------------------------
		// エージェント一覧
		public static readonly List<string>		m_agent = new List<string> { 
		    "Android",
		    "iPhone",
		    "iPad",
		    "Editor",
		    "Windows",
		    "MacOS",
		    "Other", 
		};

		// ------------------------------------------------------------------------
		// リクエストセットアップ(モバイル端末専用、GET)
		//	url		: 送受信先URL
		//	query	: Query
		//	cb_func	: リクエスト完了後のコールバック関数
		//	timeout	: タイムアウト(ms)
		// return	: true(成功), false(失敗)
		public bool SetupGetRequest(
			string url,						// URL
			HttpQuery query,				// Query
			RequestCompCbFunc cb_func = null,	// リクエスト完了時のコールバック
			int timeout = 1000 * 5 * 60		// タイムアウト(ms)
		)
		{
			// Refuses to overwrite state while a previous request's callbacks may still be writing
			// to the same fields.
			if( IsWorking() == true ) {
				DebugUtil.Log("now working! state : "+m_status);
				return false;
			}

			// A GET carries its parameters in the URL as text, so a multipart (binary) query is
			// rejected.
			if( query.IsMultipart() == true ) {
				DebugUtil.Log("get request not use binary!");
				return false;
			}

			// URLのパース
			if( ParseUrl(url) == false ) {
				return false;
			}

			// GETパラメータをURLに付加
			if( query.GetParamNums() > 0 ) {
				// The encoded query bytes are decoded as UTF-8 and appended after '?'. For
				// example, path /api with query a=1 becomes /api?a=1, both in m_path and in m_url,
				// which is what WebRequest.Create receives.
				m_path = m_path+"?"+Encoding.UTF8.GetString(query.GetQuery(), 0, (int)query.GetQuerySize());
				m_url = url+"?"+Encoding.UTF8.GetString(query.GetQuery(), 0, (int)query.GetQuerySize());
			} else {
				m_url = url;
			}

			// Also takes a snapshot of the connection status, which SendHttpRequestCore checks
			// later instead of querying again.
			SetUserAgent();
			ChangeWorkStatus(WORK_STATUS.WORK_SETUPED);
			m_comp_cb_func = cb_func;
			m_query = query;
			m_bPost = false;
			m_bCrypt = false;
			m_nTimeout = timeout;
			// Clears the results of any previous request, so GetResponce, GetStatusCode,
			// GetErrorCode and GetProgress reflect only this one.
			m_nProgress = 0;
			m_nContentLength = 1;
			m_pResponce = null;
			m_nStatusCode = 0;
			m_nErrorCode = 0;

			return true;
		}

		// ------------------------------------------------------------------------
		// リクエストセットアップ(モバイル端末専用、POST可能)
		//	url		: 送受信先URL
		//	query	: Query
		//	crypt	: クエリを暗号化するか否か(デフォルトはfalse)
		//	cb_func	: リクエスト完了後のコールバック関数
		//	timeout	: タイムアウト(ms)
		// return	: true(成功), false(失敗)
		public bool SetupPostRequest(
			string url,						// URL
			HttpQuery query,				// Query
			bool crypt = false,				// Q : 暗号化するか否か
			RequestCompCbFunc cb_func = null,	// リクエスト完了時のコールバック
			int timeout = 1000 * 5 * 60		// タイムアウト(ms)
	    )
		{
			if( IsWorking() == true ) {
				DebugUtil.Log("now working! state : "+m_status);
				return false;
			}

			// URLのパース
			if( ParseUrl(url) == false ) {
				return false;
			}

			// 暗号用キーを使うなら
			if( crypt == true ) {
				// With no key configured, the built-in key is installed with crypt id 1 through
				// SetupCryptInfo, and a failure there aborts the setup.
				if( m_sCryptKey.Length == 0 ) {
					if( SetupCryptInfo("CRYPT_KEY_PLACEHOLDER_0000000000", 1) == false ) {
						return false;
					}
				} else if( m_sCryptKey.Length != 16 && m_sCryptKey.Length != 24 && m_sCryptKey.Length != 32 ) {
					DebugUtil.Log("error : illegal crypt key size! key sizes are only 16/24/32 bytes!");
					return false;
				}
			}
			SetUserAgent();
			ChangeWorkStatus(WORK_STATUS.WORK_SETUPED);
			m_comp_cb_func = cb_func;
			// Unlike GET, the URL is kept as given; POST parameters travel in the body.
			m_url = url;
			m_query = query;
			m_bPost = true;
			m_bCrypt = crypt;
			m_nTimeout = timeout;
			m_nProgress = 0;
			m_nContentLength = 1;
			m_pResponce = null;
			m_nStatusCode = 0;
			m_nErrorCode = 0;

			return true;
		}

		// ------------------------------------------------------------------------
		// 暗号用情報セットアップ
		//	key	: 暗号用キー(16/24/32 bytes, ASCII)
		//	id	: IDキー	
		// return	: true(成功), false(失敗)
		public bool SetupCryptInfo(string key, int id)
		{
			if( IsWorking() == true ) {
				DebugUtil.Log("now working! state : "+m_status);
				return false;
			}

			// Length is counted in characters. With ASCII text that equals the byte count, so 16,
			// 24 and 32 give 128, 192 and 256-bit keys.
			if( key.Length != 16 && key.Length != 24 && key.Length != 32 ) {
				DebugUtil.Log("crypt key size error! key sizes are only 16/24/32 bytes!");
				return false;
			}

			// Stored without further checks and kept for later requests; the id is sent in the
			// Crypt request header.
			m_sCryptKey = key;
			m_nCryptId = id;

			return true;
		}

		// ------------------------------------------------------------------------
		// 暗号用情報セットアップ
		//	key	: 暗号用キー(16/24/32 bytes, ASCII)
		//	id	: IDキー	
		// return	: true(成功), false(失敗)
		public bool SetupCryptInfo(byte[] key, int id)
		{
			// ASCII decoding keeps one character per byte, so the length rule applies to the byte
			// count; bytes above 127 decode as '?'.
			return SetupCryptInfo(System.Text.Encoding.ASCII.GetString(key), id);
		}

		// ------------------------------------------------------------------------
		// リクエストが作業中かを得る
		// return	: true(作業中), false(非作業)
		public bool IsWorking()
		{
			// CANCEL counts as idle, so a new setup is allowed right after CancelHttpRequest even
			// if the aborted callbacks have not run yet.
			if( m_status != WORK_STATUS.WORK_NONE &&
				m_status != WORK_STATUS.WORK_COMP &&
				m_status != WORK_STATUS.WORK_ERROR &&
				m_status != WORK_STATUS.WORK_CANCEL ) 
			{
				return true;
			}
			return false;
		}

		// ------------------------------------------------------------------------
		// リクエストが成功したかを得る
		// return	: true(成功), false(失敗か作業中)
		public bool IsComp()
		{
			// Also requires IsRun() to return false, so COMP alone, set from a callback, is not
			// enough.
			if( m_status == WORK_STATUS.WORK_COMP && IsRun() == false ) {
				return true;
			}
			return false;
		}

		// ------------------------------------------------------------------------
		// リクエストが失敗したかを得る
		// return	: true(失敗), false(成功か作業中)
		public bool IsError()
		{
			// Like IsComp, this also waits for IsRun() to be false.
			if( m_status == WORK_STATUS.WORK_ERROR && IsRun() == false ) {
				return true;
			}
			return false;
		}

		// ------------------------------------------------------------------------
		// エラー状態をクリアにする
		public void ClearError()
		{
			// Only ERROR is reset to NONE. COMP and CANCEL already count as idle, so setup works
			// from them without clearing.
			if( m_status == WORK_STATUS.WORK_ERROR ) {
				m_status = WORK_STATUS.WORK_NONE;
			}
		}
		
		// ------------------------------------------------------------------------
		// 通信中断
		// return	: true(中断完了), false(まだ中断してない)
		public bool CancelHttpRequest()
		{
			if( IsWorking() == true ) {
				if( m_webreq != null ) {
					// Abort makes the pending End* call in the active callback throw. Its handler
					// may already have set WORK_ERROR by the time control returns here, and the
					// second IsWorking check keeps that ERROR instead of overwriting it with
					// CANCEL.
					m_webreq.Abort();
					if( IsWorking() == true ) {
						ChangeWorkStatus(WORK_STATUS.WORK_CANCEL);
					}
					// True means an abort was issued, not that the callbacks have finished.
					return true;
				} else {
					DebugUtil.Log("abort failed.... because web request not found...");
				}
			} else {
				DebugUtil.Log("abort failed.... because not working...");
			}
			return false;
		}
		
		// ------------------------------------------------------------------------
		// ステータスコードを得る
		// return	: ステータスコード
		public int GetStatusCode()
		{
			return m_nStatusCode;
		}
		
		// ------------------------------------------------------------------------
		// レスポンスを得る
		// return	: レスポンス（成功した場合のみ）
		public byte[] GetResponce()
		{
			return m_pResponce;
		}
		
		// ------------------------------------------------------------------------
		// エラーコードを得る
		// return	: エラーコード（失敗した場合のみ）
		public uint GetErrorCode()
		{
			return m_nErrorCode;
		}
		
		// ------------------------------------------------------------------------
		// エラーコード上書き
		// error	: エラーコード
		public void SetErrorCode(uint error)
		{
			m_nErrorCode = error;
		}
		
		// ------------------------------------------------------------------------
		// 進捗度を得る
		// return	: 進捗度（0=0％, 0.5=50％）
		public float GetProgress()
		{
			// Example: m_nProgress 5000 gives 0.5. Values stay below 1.0 until ExitThread records
			// a successful finish.
			return (float)m_nProgress/(float)m_nProgressFinish;
		}

		// ------------------------------------------------------------------------
		// スレッド初期化処理
		// return	: true(成功), false(失敗)
		// override	: ThreadPoolManager
		protected override bool InitThread()
		{
			// Only a freshly set-up request may start; a second start, or a start without Setup,
			// fails here.
			if( m_status != WORK_STATUS.WORK_SETUPED ) {
				DebugUtil.Log("start http failed... because now working or not setup.");
				return false;
			}
			DebugUtil.Log("start http!");
			ChangeWorkStatus(WORK_STATUS.WORK_SEND);
			// References from the previous run are cleared before SendHttpRequestCore creates new
			// ones.
			m_webreq = null;
			m_waitHandle = null;
			return true;
		}

		
		// ------------------------------------------------------------------------
		// スレッド実行処理
		// return	: false(実行を抜ける)
		// override	: ThreadPoolManager
		protected override bool ExecThread()
		{
			// Only WORK_SEND does work here. The in-flight states return true while thread-pool
			// callbacks advance m_status, and COMP or ERROR return false to leave execution.
			// SendHttpRequestCore always moves the status out of SEND, so it runs once per
			// request.
			bool ret = true;
			switch( m_status )
			{
			case WORK_STATUS.WORK_SEND:
				// 送信
				SendHttpRequestCore();
				break;
			case WORK_STATUS.WORK_REQUEST:
			case WORK_STATUS.WORK_SENDING:
			case WORK_STATUS.WORK_RECV:
			case WORK_STATUS.WORK_RECVING:
			// CANCEL keeps execution going; it ends when the aborted request's callback handler
			// sets ERROR.
			case WORK_STATUS.WORK_CANCEL:
				break;
			case WORK_STATUS.WORK_COMP:
				// 完了
				DebugUtil.Log("comp http !");
				ret = false;
				break;
			case WORK_STATUS.WORK_ERROR:
				// 完了
				DebugUtil.Log("error hapened...orz");
				ret = false;
				break;
			// Any other state (NONE or SETUPED) is treated as invalid and reset to NONE.
			default:
				DebugUtil.Log("illegal thread status..."+m_status);
				ChangeWorkStatus(WORK_STATUS.WORK_NONE);
				ret = false;
				break;
			}
			return ret;
		}
		
		// ------------------------------------------------------------------------
		// スレッド終了時処理
		// override	: ThreadPoolManager
		protected override void ExitThread()
		{
			// The callback runs before the buffers are dropped, and m_pResponce and the status
			// code are kept, so it can read the result.
			if( m_comp_cb_func != null ) {
				m_comp_cb_func();
				m_comp_cb_func = null;
			}
			m_query = null;
			m_crypt_query = null;
			m_webreq = null;
			m_reqData = null;
			m_buffData = null;

			// Only success lifts progress to the full 10000; on error it stays at the last partial
			// value.
			if( m_status == WORK_STATUS.WORK_COMP ) {
				m_nProgress = m_nProgressFinish;
			}

			// Removes the pending timeout wait for this request if TimeoutCallback has not already
			// done so.
			if( m_waitHandle != null ) {
				m_waitHandle?.Unregister(null);	// the wait callback may clear it meanwhile
				m_waitHandle = null;
			}
		}
		
		// ------------------------------------------------------------------------
		// ステータスを変更する
		private void ChangeWorkStatus(WORK_STATUS status)
		{
			DebugUtil.Log("change status "+m_status+"=>"+status );
			m_status = status;
		}

		// ------------------------------------------------------------------------
		// 進捗を更新する
		private void UpdateProgress(int progress)
		{
			// Negative values come from an unknown content length (-1) and are ignored.
			if( progress < 0 ) {
				return;
			}
			// Progress only grows, and it is clamped to 9999 so it never reads as complete before
			// ExitThread. For example, 12000 from a short Content-Length ends at 9999.
			if( m_nProgress < progress ) {
				m_nProgress = progress;
			}
			if( m_nProgress >= m_nProgressFinish ) {
				m_nProgress = m_nProgressFinish-1;
			}
		}
	
		// ------------------------------------------------------------------------
		// URLのパース
		private bool ParseUrl(string url)
		{
			// Splits on "://" and accepts only exactly two parts, so a missing scheme or a second
			// "://" is rejected.
			string[] separators = { "://" };
			string[] str = url.Split(separators, StringSplitOptions.None);

			if( str.Length != 2 ) {
				DebugUtil.Log("illegal url : "+url);
				return false;
			}

			m_scheme = str[0];

			// Default ports follow the scheme and are overwritten if the authority names a port.
			if( m_scheme == "http" ) {
				m_nPort = 80;
			} else if( m_scheme == "https" ) {
				// https通信用にポート修正
				m_nPort = 443;
			} else {
				DebugUtil.Log("illegal scheme : "+url);
				return false;
			}

			int port_pos = str[1].IndexOf(':');	// ポート位置
			int path_pos = str[1].IndexOf('/');	// パス位置

			// An authority starting with ':' or '/' has no host and is rejected.
			if( port_pos == 0 || path_pos == 0 ) {
				DebugUtil.Log("illegal url : "+url);
				return false;
			}

			// スキーム、ホスト、ポート、パスに分解
			try {
				if( port_pos > 0 ) {
					m_host = str[1].Substring(0, port_pos);
					if( path_pos > 0 ) {
						m_nPort = (uint)int.Parse(str[1].Substring(port_pos+1, path_pos-(port_pos+1)));
						m_path = str[1].Substring(path_pos);
					} else {
						m_path = "/";
						m_nPort = (uint)int.Parse(str[1].Substring(port_pos+1));
					}
				} else {
					if( path_pos > 0 ) {
						m_host = str[1].Substring(0, path_pos);
						m_path = str[1].Substring(path_pos);
					} else {
						m_path = "/";
						m_host = str[1];
					}
				}
			} catch( Exception e ) {
				DebugUtil.Log(e.Message);
				return false;
			}

			return true;
		}

		// 時間切れ判定コールバック
		private void TimeoutCallback(object state, bool timedOut)
		{
			// timedOut is true when the wait expired before the async step signalled. Aborting the
			// request makes its pending callback throw, and with no HTTP status yet,
			// SetErrorCodeCore keeps the SEND or RECIEVE code passed by that handler.
			if (timedOut) {
				HttpWebRequest request = state as HttpWebRequest;
				DebugUtil.LogWarning("happen client timeout!");
				if (request != null)
					request.Abort();
				// The wait was registered to fire once, so the handle is unregistered on both
				// paths; ExitThread does the same if this callback has not.
				if (m_waitHandle != null) {
					DebugUtil.Log("Timeout:Unregister Handle");
					m_waitHandle?.Unregister(null);
					m_waitHandle = null;
				}
			} else {
				if (m_waitHandle != null) {
					DebugUtil.Log("Signaled:Unregister Handle");
					m_waitHandle?.Unregister(null);
					m_waitHandle = null;
				}
			}
		}

		// ------------------------------------------------------------------------
		// エージェント情報を作成
		private void SetUserAgent()
		{
			// m_agent is indexed by the DeviceType.TYPE value, so its order has to follow that
			// enum. Values at or beyond Nums fall back to "Unknown".
			DeviceType.TYPE device_type = DeviceType.CheckType();

			if( (int)device_type < (int)DeviceType.TYPE.Nums ) {
				m_user_agent = m_agent[(int)device_type]+" "+DeviceInfo.GetOSVersionString();	// OS種別と名称取得(例：iPhone iOS5.0.1)
				m_user_agent += "("+DeviceInfo.GetBrandName()+":"+DeviceInfo.GetModelName()+")";	// ベンダと製品名を付け足す(例：iPhone iOS5.0.1(Apple:iPhone4S))
			} else {
				// agent情報が取得できない場合はUnknownにしておく
				m_user_agent = "Unknown";
			}

			// ネット利用可否を取得
			m_nConnectionStatus = ConnectionStatus.GetStatus();
		}

		// ------------------------------------------------------------------------
		// リクエスト送信処理
		private void SendHttpRequestCore()
		{
			try {
				DebugUtil.Log("start [SendHttpRequestCore]");

				// ネット利用不可ならエラー
				if( m_nConnectionStatus == ConnectionStatus.NONE ) {
					DebugUtil.Log("connection status is 0");
					SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_ENV_NONE);
					ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
					return;
				}

				// ServerCertificateValidationCallback is a process-wide static, so this replaces
				// the validator for every HttpWebRequest in the program with one that accepts only
				// certificates with no policy errors.
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(new SSLValidation().CertValidCbFunc);

				// リクエスト生成
				m_webreq = (HttpWebRequest)WebRequest.Create(m_url);

				// エージェント情報をセット
				m_webreq.UserAgent = m_user_agent;

				// ソケット通信インタフェース
				ServicePoint	sp = m_webreq.ServicePoint;
				// The bind delegate is created once and shared by all instances. It binds the
				// local socket to the any-address of the remote end's address family with port 0,
				// letting the system pick the port, so IPv6 endpoints get an IPv6 socket.
				if( s_bindIPEndPoint == null ) {
					s_bindIPEndPoint = delegate (
						ServicePoint		segmentServicePoint, 
						IPEndPoint			remoteEndPoint, 
						int					retryCount) {
						
						// 6ならIPv6で
						// 2ならIPv4で
						if( remoteEndPoint.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ) {
							return new IPEndPoint(IPAddress.IPv6Any, 0);
						} else {
							return new IPEndPoint(IPAddress.Any, 0);
						}
					};
				}
				sp.BindIPEndPointDelegate = s_bindIPEndPoint;

				IAsyncResult result;
				if( m_bPost == true ) {
					// POSTの場合
					m_webreq.Method = "POST";
					if( m_bCrypt == true ) {
						// 暗号化
						m_webreq.Headers.Add("Crypt", m_nCryptId.ToString());
						if( CreateCryptQuery() == false ) {
							DebugUtil.Log("create crypt query failed...orz");
							SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CRYPT_URIERY);
							ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
							return;
						}
						// The HTTP layer sees only the outer multipart wrapper; the inner request
						// line, headers and body are inside the encrypted CRYPTDATA part.
						m_webreq.ContentType = "multipart/form-data; boundary="+m_crypt_query.GetBoundary();
						m_webreq.ContentLength = (long)m_crypt_query.GetQuerySize();
						DebugUtil.Log("exec crypt http async get request stream.");
						// The status is changed before the Begin call because the callback may run
						// on another thread at once and set a later status, which an assignment
						// made afterwards would overwrite.
						ChangeWorkStatus(WORK_STATUS.WORK_REQUEST);
						result = m_webreq.BeginGetRequestStream(new AsyncCallback(HttpRequestCbFunc), m_webreq);
						// 微妙な額だけWaitを入れないとHttpWebRequest.Abortした際にException発生することがある(Unity側も未対応)
						Thread.Sleep(16);
						// The wait fires once after m_nTimeout ms unless the async step signals
						// first, in which case TimeoutCallback aborts m_webreq.
						m_waitHandle = ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, m_webreq, m_nTimeout, true);
						return;
					} else {
						// 通常
						if( m_query.IsMultipart() == true ) {
							m_webreq.ContentType = "multipart/form-data; boundary="+m_query.GetBoundary();
						} else {
							m_webreq.ContentType = "application/x-www-form-urlencoded";
						}
						m_webreq.ContentLength = (long)m_query.GetQuerySize();
						// A POST with an empty body skips the request stream and falls through to
						// BeginGetResponse like a GET.
						if( m_query.GetQuerySize() != 0 ) {
							DebugUtil.Log("exec http async get request stream.");
							ChangeWorkStatus(WORK_STATUS.WORK_REQUEST);
							result = m_webreq.BeginGetRequestStream(new AsyncCallback(HttpRequestCbFunc), m_webreq);
							// 微妙な額だけWaitを入れないとHttpWebRequest.Abortした際にException発生することがある(Unity側も未対応)
							Thread.Sleep(16);
							m_waitHandle = ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, m_webreq, m_nTimeout, true);
							return;
						}
					}
				} else {
					// GETの場合
					m_webreq.Method = "GET";
					m_webreq.ContentType = "application/x-www-form-urlencoded";
					m_webreq.SendChunked = false;
				}

				DebugUtil.Log("exec http async request.");
				// GET and empty POST go straight to the response. Each later step registers its
				// own timeout, so m_nTimeout limits each async step, not the whole exchange.
				ChangeWorkStatus(WORK_STATUS.WORK_RECV);
				result = m_webreq.BeginGetResponse(new AsyncCallback(HttpResponseCbFunc), m_webreq);
				// 微妙な額だけWaitを入れないとHttpWebRequest.Abortした際にException発生することがある(Unity側も未対応)
				Thread.Sleep(16);
				m_waitHandle = ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, m_webreq, m_nTimeout, true);
				DebugUtil.Log("http async request success!");
				
			} catch( Exception e ) {DebugUtil.Log(e.Message);
				DebugUtil.Log("send async request failed...");
				// Failures while creating or starting the request are reported as a send error;
				// m_nStatusCode is still 0 here, so this code is kept as is.
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_SEND);	// 送信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
				return;
			}
			DebugUtil.Log("send async request success!");
		}

		// ------------------------------------------------------------------------
		// HTTPリクエストストリーム取得コールバック
		private void HttpRequestCbFunc(IAsyncResult ar)
		{
			// AsyncState is the same m_webreq passed to BeginGetRequestStream.
			HttpWebRequest webreq = (HttpWebRequest)ar.AsyncState;
			Stream stream = null;
			try
			{
				// 書き込み
				stream = webreq.EndGetRequestStream(ar);
				DebugUtil.Log("exec http async write request.");
				// The whole body goes out in one BeginWrite of GetQuerySize bytes, the same count
				// that was set as ContentLength.
				ChangeWorkStatus(WORK_STATUS.WORK_SENDING);
				if( m_bCrypt == true && m_bPost == true ) {
					// 暗号化リクエスト
					stream.BeginWrite(m_crypt_query.GetQuery(), 0, (int)m_crypt_query.GetQuerySize(), HttpWriteCbFunc, stream);
				} else {
					stream.BeginWrite(m_query.GetQuery(), 0, (int)m_query.GetQuerySize(), HttpWriteCbFunc, stream);
				}

			} catch (WebException E) {
				DebugUtil.Log("write async failed...");
				DebugUtil.LogWarning(@"http error! code["+m_nStatusCode+"] status["+E.Status+"] msg["+E.Message+"]");
				if( stream != null ) {
					stream.Close();
				}
				// No response exists at this stage, so m_nStatusCode stays 0 and the SEND code is
				// recorded.
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_SEND);	// 送信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			} catch (Exception E) {
				DebugUtil.LogWarning(@"ReqCb:http error! msg["+E.Message+"] type["+E.GetType()+"] source ["+E.Source+"]");
				if( stream != null ) {
					stream.Close();
				}
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_SEND);	// 送信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			}
		}
		
		// ------------------------------------------------------------------------
		// HTTP書き込みコールバック
		private void HttpWriteCbFunc(IAsyncResult ar)
		{
			Stream stream = (Stream)ar.AsyncState;
			HttpWebResponse webres = null;
			try
			{
				// 書き込みの終了
				stream.EndWrite(ar);
				// Closing the request stream completes the body before the response is requested.
				stream.Close();
				DebugUtil.Log("write async complete!");

				// 読み込み開始
				ChangeWorkStatus(WORK_STATUS.WORK_RECV);
				// A fresh timeout wait covers the response step.
				IAsyncResult result = m_webreq.BeginGetResponse (new AsyncCallback (HttpResponseCbFunc), m_webreq);
				m_waitHandle = ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, m_webreq, m_nTimeout, true);
			} catch (WebException E) {
				DebugUtil.Log("write async failed...");
				webres = (HttpWebResponse)E.Response;
				if( webres != null ) {
					m_nStatusCode = (int)webres.StatusCode;
				}
				DebugUtil.LogWarning(@"http error! code["+m_nStatusCode+"] status["+E.Status+"] msg["+E.Message+"]");
				if( stream != null ) {
					stream.Close();
				}
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_SEND);	// 送信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			} catch (Exception E) {
				DebugUtil.LogWarning(@"WriteCb : http error! msg["+E.Message+"] type["+E.GetType()+"] source ["+E.Source+"]");
				if( stream != null ) {
					stream.Close();
				}
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_SEND);	// 送信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			}
		}
		
		// ------------------------------------------------------------------------
		// HTTPレスポンスコールバック
		private void HttpResponseCbFunc(IAsyncResult ar)
		{
			HttpWebRequest webreq = (HttpWebRequest)ar.AsyncState;
			HttpWebResponse webres = null;
			Stream stream = null;
			try
			{
				webres = (HttpWebResponse)webreq.EndGetResponse(ar);

				m_sResCrypt = null;
				// Header values are read before the body so that HttpReadCbFunc knows at the end
				// whether to decrypt and decompress; both null and empty are treated as off.
				m_sResCrypt = webres.GetResponseHeader("Crypt");
				m_sResGZComp = null;
				m_sResGZComp = webres.GetResponseHeader("GZComp");

				// ステータスコードを得る
				m_nStatusCode = (int)webres.StatusCode;
				// ContentLength is -1 when the server sends none, which makes later progress
				// negative, so it is ignored.
				m_nContentLength = (int)webres.ContentLength;
				
				stream = webres.GetResponseStream();

				m_reqData = new MemoryStream();
				// One 1024-byte buffer is reused for every read; each chunk is copied into
				// m_reqData before the next BeginRead overwrites it.
				m_buffData = new byte[m_gz_comp_size];
				ChangeWorkStatus(WORK_STATUS.WORK_RECVING);
				stream.BeginRead(m_buffData, 0, m_buffData.Length, HttpReadCbFunc, stream);
			} catch (WebException E) {
				// 4xx and 5xx responses arrive as a WebException with the response attached, so
				// the status code is taken from it before SetErrorCodeCore maps it.
				webres = (HttpWebResponse)E.Response;
				if( webres != null ) {
					m_nStatusCode = (int)webres.StatusCode;
					webres.Close();
				}
				DebugUtil.LogWarning("http error! code["+m_nStatusCode+"] status["+E.Status+"] msg["+E.Message+"]");
				if (stream != null) {
					stream.Close();
				}
				if( m_reqData != null ) {
					m_reqData.Close();
				}
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_RECIEVE);	// 受信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			} catch (Exception E) {
				DebugUtil.LogWarning(@"ResCb : http error! msg["+E.Message+"] type["+E.GetType()+"] source ["+E.Source+"]");
				if (stream != null) {
					stream.Close();
				}
				if( m_reqData != null ) {
					m_reqData.Close();
				}
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_RECIEVE);	// 受信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			}
		}
		
		// ------------------------------------------------------------------------
		// HTTP読み込みコールバック
		private void HttpReadCbFunc(IAsyncResult ar)
		{
			HttpWebResponse webres = null;
			Stream stream = (Stream)ar.AsyncState;
			try {
				// EndRead returning 0 marks the end of the body. Any positive count is appended,
				// and another read is started from this callback.
				int read_size = stream.EndRead(ar);
				if (read_size > 0) {
					m_reqData.Write(m_buffData, 0, read_size);		// 格納
					// Example: with Content-Length 4096, after 2048 bytes prog is 10000 * 0.5 =
					// 5000.
					int prog = (int)(m_nProgressFinish*((float)m_reqData.Length/(float)m_nContentLength));
					UpdateProgress(prog);
					stream.BeginRead(m_buffData, 0, m_buffData.Length, HttpReadCbFunc, stream);
				} else {
					// データコピー
					m_pResponce = m_reqData.ToArray();
					stream.Close();
					m_reqData.Close();

					// 暗号化されているか
					if( m_sResCrypt != null && m_sResCrypt.Length > 0 ) {
						DebugUtil.Log("recv crypt response! headder : "+m_sResCrypt);
						DecryptResponse();
					}
					// 圧縮されているか
					if( m_sResGZComp != null && m_sResGZComp.Length > 0 ) {
						DebugUtil.Log("recv gz compress response! headder : "+m_sResGZComp);
						DebugUtil.Log("before size : "+m_pResponce.Length);
						// If Decompress returns null, the still-compressed bytes are kept as the
						// response.
						byte[] tmp = Zlib.Decompress(m_pResponce);
						if( tmp != null ) {
							m_pResponce = null;
							m_pResponce = tmp;
						}
						tmp = null;
						DebugUtil.Log("after size : "+m_pResponce.Length);
					}

					DebugUtil.Log("recv async complete!");
					UpdateProgress(m_nProgressFinish);
					// COMP is set last, so ExecThread ends only after m_pResponce holds the final
					// bytes.
					ChangeWorkStatus(WORK_STATUS.WORK_COMP);
				}
			} catch (WebException E) {
				// Same handling as in the response handler: a status from the attached response
				// overrides the RECIEVE code.
				webres = (HttpWebResponse)E.Response;
				if( webres != null ) {
					m_nStatusCode = (int)webres.StatusCode;
				}
				DebugUtil.LogWarning(@"http error! code["+m_nStatusCode+"] status["+E.Status+"] msg["+E.Message+"]");
				if (stream != null) {
					stream.Close();
				}
				if( m_reqData != null ) {
					m_reqData.Close();
				}
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_RECIEVE);	// 受信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			} catch (Exception E) {
				DebugUtil.LogWarning(@"ReadCb : http error! msg["+E.Message+"] type["+E.GetType()+"] source ["+E.Source+"]");
				if (stream != null) {
					stream.Close();
				}
				if( m_reqData != null ) {
					m_reqData.Close();
				}
				SetErrorCodeCore((uint)ErrorCode.ERROR_CODE.ERROR_CONNECTION_RECIEVE);	// 受信エラー
				ChangeWorkStatus(WORK_STATUS.WORK_ERROR);
			}
		}

		// ------------------------------------------------------------------------
		// 暗号用ステータスクエリを作る
		private bool CreateCryptQuery()
		{
			// 16bit区切りで計算、デフォルトだと128bytes足りない
			int buff_size = (int)((m_query.GetQuerySize()+m_url.Length+128+15) & ~15);
			// buff_size rounds query size + URL length + 128 up to a multiple of 16. For example,
			// a 100-byte query and a 40-character URL give 283 & ~15 = 272.
			int data_size = 0;
			int crypt_size = 0;
			byte[] buff = new byte[buff_size];
			string header = string.Empty;
			// A plain request line and headers are placed in front of the body, so path, host,
			// content type and length travel inside the encrypted data.
			if( m_query.IsMultipart() == true ) {
				header = "POST "+
						m_path+" HTTP/1.0"+"\r\n"+
						"Host: "+m_host+"\r\n"+
						"Content-Type: multipart/form-data; boundary="+m_query.GetBoundary()+"\r\n"+
						"Content-Length: "+m_query.GetQuerySize()+"\r\n"+
						"\r\n"+
						"\r\n"
						;
			} else {
				header = "POST "+
						m_path+" HTTP/1.0"+"\r\n"+
						"Host: "+m_host+"\r\n"+
						"Content-Type: application/x-www-form-urlencoded"+"\r\n"+
						"Content-Length: "+m_query.GetQuerySize()+"\r\n"+
						"\r\n"+
						"\r\n"
						;
			}
			System.Text.Encoding				enc = System.Text.Encoding.ASCII;
			byte[] header_bin = enc.GetBytes(header);

			// header.Length is used as the byte count, which holds because ASCII encodes one byte
			// per character.
			System.Buffer.BlockCopy(header_bin, 0, buff, 0, header.Length);
			data_size = header.Length;
			System.Buffer.BlockCopy(m_query.GetQuery(), 0, buff, data_size, (int)m_query.GetQuerySize());
			data_size += (int)m_query.GetQuerySize();

			// 16bitアライメント
			crypt_size = (data_size + 15) & ~15;
			DebugUtil.Log("buff size : "+buff_size);
			DebugUtil.Log("data size : "+data_size);
			DebugUtil.Log("crypt size : "+crypt_size);

			// GZ圧縮
			if( crypt_size > m_gz_comp_size ) {
				byte[] gz_comp = Zlib.Compress( buff );
				crypt_size = (gz_comp.Length + 15) & ~15;
				buff_size = crypt_size;
				buff = null;
				buff = new byte[buff_size];
				System.Buffer.BlockCopy(gz_comp, 0, buff, 0, gz_comp.Length);
				m_webreq.Headers.Add("GZComp", "On");
				DebugUtil.Log("comp size : "+gz_comp.Length);
				DebugUtil.Log("new crypt size : "+crypt_size);
				DebugUtil.Log("new buff size : "+buff_size);
				gz_comp = null;
			}

			Camellia cam = new Camellia();
			// block_nums is crypt_size divided by the cipher's block size; each block is encrypted
			// in place, written back over itself.
			int block_nums = crypt_size/cam.GetBlockSize();
			cam.Init(true, m_sCryptKey);

			// 暗号化開始
			DebugUtil.Log("start encrypt!");
			for( int i = 0; i < block_nums; i++ ) {
				cam.ProcessBlock(buff, cam.GetBlockSize()*i, buff, cam.GetBlockSize()*i);
			}
			DebugUtil.Log("end encrypt!");

			// クエリパラメータ作成
			m_crypt_query = new HttpQuery((uint)buff_size+256);	// 16bit区切りで計算、デフォルトだと128bytes足りない
			m_crypt_query.Start(true);
			m_crypt_query.AddQueryParam("CRYPTDATA", buff, (uint)crypt_size);
			if( m_crypt_query.End() == true ) {
				DebugUtil.Log("query params:"+m_crypt_query.GetParamNums());
				DebugUtil.Log("query size:"+m_crypt_query.GetQuerySize());
			} else {
				return false;
			}

			return true;
		}
		
		// ------------------------------------------------------------------------
		// デクリプト処理
		private void DecryptResponse()
		{
			Camellia cam = new Camellia();
			// Only whole blocks are decrypted in place; any trailing bytes shorter than a block
			// are left as received.
			int block_nums = m_pResponce.Length/cam.GetBlockSize();
			cam.Init(false, m_sCryptKey);

			// 復号開始
			DebugUtil.Log("start decrypt!");
			for( int i = 0; i < block_nums; i++ ) {
				cam.ProcessBlock(m_pResponce, cam.GetBlockSize()*i, m_pResponce, cam.GetBlockSize()*i);
			}
			DebugUtil.Log("end decrypt!");
		}

		// ------------------------------------------------------------------------
		// エラーコード決定
		private void SetErrorCodeCore(uint error)
		{
			// The HTTP status is checked first, and the error argument is used only when no status
			// was received (0). Other codes fall into ranges: for example, 502 maps to
			// ERROR_GATEWAY, 503 to ERROR_TOO_MANY, 501 to ERROR_INTERNAL_OTHER and 418 to
			// ERROR_REQUEST_OTHER.
			switch( m_nStatusCode )
			{
			case (int)HttpStatusCode.BadRequest:		// 不正なリクエスト
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_REQUEST;
				break;
			case (int)HttpStatusCode.Unauthorized:		// 認証エラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_NOT_LOGIN;
				break;
			case (int)HttpStatusCode.Forbidden:			// 禁止
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_FORBIDDEN;
				break;
			case (int)HttpStatusCode.NotFound:			// 404エラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_NOT_FOUND;
				break;
			case (int)HttpStatusCode.MethodNotAllowed:	// 認めないぜエラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_NOT_ALLOW;
				break;
			case (int)HttpStatusCode.RequestTimeout:	// サーバ側タイムアウトエラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_TIMEOUT;
				break;
			case (int)HttpStatusCode.InternalServerError:	// 内部エラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_INTERNAL;
				break;
			case (int)HttpStatusCode.BadGateway:		// 中間ノードのエラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_GATEWAY;
				break;
			case (int)HttpStatusCode.ServiceUnavailable:	// サービス拒否エラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_TOO_MANY;
				break;
			case (int)HttpStatusCode.GatewayTimeout:	// 中間ノードのタイムアウトエラー
				m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_GATEWAY_TIMEOUT;
				break;
			default:
				// ステータスコードが0ならまだ何もエラーが発生していない（タイムアウトなどのエラー）
				if( m_nStatusCode == 0 ) {
					m_nErrorCode = (uint)error;
				} else if( m_nStatusCode >= (int)HttpStatusCode.InternalServerError ) {
					m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_INTERNAL_OTHER;
				} else if( m_nStatusCode >= (int)HttpStatusCode.BadRequest ) {
					m_nErrorCode = (uint)ErrorCode.ERROR_CODE.ERROR_REQUEST_OTHER;
				} else {
					// Below 400 the status is added to the base code, so a 302 gives
					// ERROR_BADSTATUS_OTHER + 302.
					m_nErrorCode = (uint)(ErrorCode.ERROR_CODE.ERROR_BADSTATUS_OTHER+m_nStatusCode);
				}
				break;
			}
		}
	}

	// ------------------------------------------------------------------------
	// SSL
	public class SSLValidation
	{
		public SSLValidation()
		{
		}
		
		/// <summary>
		/// Accepts a certificate only when sslPolicyErrors is None; any error is logged and the
		/// certificate is rejected.
		/// </summary>
		public bool CertValidCbFunc(
			System.Object sender,
			System.Security.Cryptography.X509Certificates.X509Certificate certificate,
			System.Security.Cryptography.X509Certificates.X509Chain chain,
			System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			bool ret = false;

			switch( sslPolicyErrors ) {
			case System.Net.Security.SslPolicyErrors.None:
				ret = true;
				break;
			default:
				DebugUtil.Log("ssl error:"+sslPolicyErrors);
				break;
			}
			return ret;
		}

		// 警告付きで無視
		public bool CertIgnoneCbFunc(
			System.Object sender,
			System.Security.Cryptography.X509Certificates.X509Certificate certificate,
			System.Security.Cryptography.X509Certificates.X509Chain chain,
			System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			// Accepts a certificate with exactly one of the chain, name-mismatch or not-available
			// errors after logging it. SslPolicyErrors is a flags value, so a combination of two
			// errors falls to default and is rejected.
			bool ret = false;
			
			switch( sslPolicyErrors ) {
			case System.Net.Security.SslPolicyErrors.None:
				ret = true;
				break;
			case System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors:
			case System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch:
			case System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable:
				DebugUtil.Log("ssl error:"+sslPolicyErrors);
				DebugUtil.Log("subject:"+certificate.Subject);
				DebugUtil.Log("issuer:"+certificate.Issuer);
				ret = true;
				break;
			default:
				DebugUtil.Log("ssl error:"+sslPolicyErrors);
				break;
			}
			return ret;
		}
	}
}
