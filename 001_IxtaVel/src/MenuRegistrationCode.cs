/*
 * Lets the player type a registration code into three text fields and sends the joined code to the
 * server. Show sets up and reveals the input panel. The Next handler locks the menu and runs a
 * coroutine that issues the request and waits for it. On success the callback stores the server's
 * message, which then appears in an OK dialog while the BGM list is flagged as updated. m_lock
 * blocks repeated Next and Back taps until the result dialog is dismissed or the user cancels.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using IxtaVel;
using NetCore;


/// <summary>
/// 登録コード入力メニュー
/// </summary>
public class MenuRegistrationCode : MenuBase
{
	/*====================================================
	 * メンバ参照
	 *==================================================*/
	[SerializeField]	private MonoBehaviour	m_input = null;


	/*====================================================
	 * メンバ変数
	 *==================================================*/
	/// <summary>登録成功時のサーバーメッセージ</summary>
	private string	m_response	= null;


	/// <summary>処理排他用</summary>
	private bool					m_lock			= false;


	// ========================================
	// public function
	// ========================================
	/// <summary>
	/// メニュー表示処理
	/// </summary>
	public void Show() 
	{
		// すでに表示されていたら何もしない
		if ( gameObject.activeInHierarchy ) {
			// Calling Show while the menu is already visible keeps the current input instead of
			// resetting it.
			return;
		}

		// 初期化
		Setup();

		// 表示
		gameObject.SetActive( true );

		ShowInput();

		// 初期化
		ClearInput();
	}


	/// <summary>
	/// メニュー非表示処理
	/// </summary>
	public override void Hide()
	{
		gameObject.SetActive( false );
	}


	// ========================================
	// private function
	// ========================================
	/// <summary>
	/// 初期化処理
	/// </summary>
	private	void Setup()
	{
		// 入力欄処理
		SetupInput();
	}

	/// <summary>
	/// 入力欄処理
	/// </summary>
	private	void SetupInput()
	{
		// 親
		if ( m_input == null ) {
			// The input panel is looked up by child name only when it was not assigned in the
			// inspector.
			m_input = transform.FindChild( "Input" ).GetComponent<MonoBehaviour>();
		}

		// 説明テキスト
		SpriteText text = m_input.transform.FindChild( "Text" ).GetComponent<SpriteText>();
		text.Text = TextResource.GetText( TextData.ID.MENU_OTHERS_CERTIFICATE_DESCRIPTION );

		// 初期化
		ClearInput();
	}

	/// <summary>
	/// 入力欄表示
	/// </summary>
	private void	ShowInput()
	{
		m_input.gameObject.SetActive(true);
	}


	/// <summary>
	/// 入力欄非表示
	/// </summary>
	private void	HideInput()
	{
		m_input.gameObject.SetActive(false);
	}


	// ========================================
	// event
	// ========================================
	/// <summary>
	/// [入力欄]Nextボタン押下時
	/// </summary>
	private void	OnTappedInputNext()
	{
		// A second tap while a request is running, or a tap while the menu is hidden, is ignored.
		if ( m_lock || !gameObject.activeInHierarchy ) {
			return;
		}
		m_lock = true;

		StartCoroutine( InputNextFunc() );
	}

	/// <summary>
	/// [入力欄]Backボタン押下時
	/// </summary>
	private void	OnTappedInputBack()
	{
		// Back is refused while a request is in flight, so the menu cannot hide while the
		// coroutine is still waiting.
		if ( m_lock ) {
			return;
		}

		Hide();
	}


	// ========================================
	// coroutine
	// ========================================
	/// <summary>
	/// 入力欄Nextボタン押下時の処理
	/// </summary>
	private IEnumerator InputNextFunc()
	{
		// 登録コード
		UITextField field0 = m_input.transform.FindChild( "TextField0" ).GetComponent<UITextField>();
		UITextField field1 = m_input.transform.FindChild( "TextField1" ).GetComponent<UITextField>();
		UITextField field2 = m_input.transform.FindChild( "TextField2" ).GetComponent<UITextField>();
		StringBuilder builder = new StringBuilder();
		// The three parts are joined with no separator; for example, fields ABCD, EFGH and IJKL
		// give ABCDEFGHIJKL.
		builder.Append( field0.Content );
		builder.Append( field1.Content );
		builder.Append( field2.Content );

		// 通信処理(登録コード送信)
		yield return StartCoroutine( RequestRegistrationCode( builder.ToString() ) );

		// Failure is read from HttpRequestManager's shared error state rather than from the
		// callback; when there is no error, m_response holds the message set by
		// RegistrationCodeCbFunc.
		if ( HttpRequestManager.IsError() ) {
			// エラー
			DebugUtil.LogWarning( string.Format( "MenuRegistrationCode ErrorCode: 0x{0:x8}", HttpRequestManager.GetErrorCode() ) );
			uint error = HttpRequestManager.GetErrorCode();
			
			HttpRequestManager.ClearError();

			// A user cancel unlocks without showing a dialog and leaves the entered code in place
			// for another try.
			if ( error == (uint)HTTP_ERROR.ERROR_USER_CANCEL ) {
				// キャンセル扱い
				m_lock = false;
			}
			else {
				bool fatal = NetworkManager.IsFatalError( error );
				
				// 特定エラー以外はリスタート
				if ( error == (uint)HTTP_ERROR.ERROR_CERTIFICATE_REGISTERED_CODE ||
					 error == (uint)HTTP_ERROR.ERROR_CERTIFICATE_BEFOREHAND_CODE ||
					 error == (uint)HTTP_ERROR.ERROR_CERTIFICATE_NEXT_CODE ||
					 error == (uint)HTTP_ERROR.ERROR_CERTIFICATE_BEFORE_CODE ||
					 error == (uint)HTTP_ERROR.ERROR_CERTIFICATE_END_CODE ||
					 error == (uint)HTTP_ERROR.ERROR_CERTIFICATE_WRONG_CODE ||
					 error == (uint)HTTP_ERROR.ERROR_CERTIFICATE_WRONG_COUNT )
				{
					// The listed certificate code errors are always shown as non-fatal, so the
					// player can correct the code instead of restarting.
					fatal = false;
				}

				// fatal is passed again as the dialog argument so ErrorDialogHandler can read it
				// back.
				Controller.ShowErrorDialog( (HTTP_ERROR)error, fatal, ErrorDialogHandler, fatal );
			}
		}
		else {
			// 完了ダイアログ表示
			Controller.ShowDialogOK( Dialog.TYPE.NORMAL, m_response, ConfirmDialogHandler, null, Dialog.ALIGN.DEFAULT );
			
			// BGMリストが更新された通知
			RestaurantWork.Instance.BGMListUpdateFlag = true;
			
			// 初期化
			ClearInput();
		}
	}

	/// <summary>
	/// 登録コード送信リクエスト処理
	/// </summary>
	private IEnumerator RequestRegistrationCode( string code )
	{
		// リクエスト設定
		RequestData request = new RequestData( RequestData.TYPE.CERT_REGISTRY_CODE );
		// The code is the request's only parameter.
		object[] param = new object[1];
		param[0] = code;
		request.SetParam( param );
		request.SetCallback( new ReqCertRegistryCode.CompCbFunc( RegistrationCodeCbFunc ) );
		HttpRequestManager.AddRequest( request );
	
		// リクエスト開始待ち
		while ( !HttpRequestManager.IsStarted( request.ID ) ) {
			// The loop waits for the request to start before checking IsBusy, so the wait cannot
			// end before the queued request has begun; IsBusy is not tied to this request's ID.
			yield return 0;
		}
		
		// リクエストビジー待ち
		while ( HttpRequestManager.IsBusy() ) {
			yield return 0;
		}
	}


	// ========================================
	// callback
	// ========================================
	/// <summary>
	/// 登録コードレスポンスコールバック
	/// </summary>
	private void RegistrationCodeCbFunc( uint error, ResCertRegistryCode res ) {
		// m_response is updated only when the error is zero; on failure it keeps its previous
		// value.
		if ( error == 0 ) {
			m_response = res.message;
			DebugUtil.Log(res.message);
		}
	}


	// ========================================
	// function
	// ========================================
	/// <summary>
	/// 入力クリア
	/// </summary>
	private void	ClearInput()
	{
		// 入力欄
		UITextField[] fields = m_input.GetComponentsInChildren<UITextField>();
		// Every UITextField under the panel is emptied, not only the three fields that are read.
		foreach ( UITextField field in fields ) {
			field.Text = string.Empty;
		}
	}


	// ========================================
	// dialog event
	// ========================================
	/// <summary>
	/// OK,NGダイアログコールバック
	/// </summary>
	private void	ConfirmDialogHandler( System.Object sender, UI_EVENT ui_event, object arg  )
	{
		switch ( ui_event ) {
		case UI_EVENT.TAP_OK:	// OKボタン
			// Dismissing the success dialog is what unlocks Next and Back.
			m_lock = false;
			break;
		}
	}

	/// <summary>
	/// エラーダイアログコールバック
	/// </summary>
	private void	ErrorDialogHandler( System.Object sender, UI_EVENT ui_event, object arg  )
	{
		bool fatal = (bool)arg;

		switch ( ui_event ) {
		case UI_EVENT.TAP_OK:	// OKボタン
			// A fatal error reboots; in either case the lock is released.
			if ( fatal ) {
				RestaurantManager.Instance.Reboot();
			}
			m_lock = false;
			break;
		}
	}
}
