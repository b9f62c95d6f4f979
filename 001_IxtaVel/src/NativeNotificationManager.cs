/*
 * Registers an Android device for push notifications with the game server and schedules a local
 * "HP fully recovered" notification while the app is in the background. Each native plugin call
 * goes through Call, which invokes a method on the current Unity activity. A public static
 * StartCommunication sets the phase to INIT. FixedUpdate then runs Init, which sets POLLING, and
 * the next tick starts the Pooling coroutine. That coroutine polls native registration flags once
 * per POLLING_INTERVAL until registration ends, then queues the registration ID with
 * HttpRequestManager. Pause and quit reserve the HP notification, while Awake and resume cancel
 * it.
 */
using MsgPack;
using System;
using System.Collections;
using System.Collections.Generic;
using IxtaVel;
using UnityEngine;

public class NativeNotificationManager : MonoBehaviour
{
	/// <summary>
	/// Sequence of the selectable notification types, leaving out the NUM count entry.
	/// </summary>
	public static readonly PUSH_NOTIFICATION_TYPE[] PushNotificationTypeOrder = new PUSH_NOTIFICATION_TYPE[]
	{
		PUSH_NOTIFICATION_TYPE.NOTIFICATION,
		PUSH_NOTIFICATION_TYPE.HP_RECOVER,
	};

	private const float POOLING_INTERVAL = 1f;

	// GCMフラグビット
	private enum GCM_FLAG_BIT
	{
		/// <summary>
		/// Bit masks read from the int returned by the native myplugin_getGCMFlag; each Is...GCM
		/// method tests one bit of m_nGCMFlag.
		/// </summary>
		VALID_GCM			= (1 << 0),
		REGISTER_FINISHED	= (1 << 1),
		REGISTER_SUCCEED	= (1 << 2),
		APP_UPDATED			= (1 << 3),
		ID_UPDATED			= (1 << 4),
	}
	
	// プッシュ通知効果種別
	public enum PUSH_NOTIFICATION_TYPE
	{
		NOTIFICATION,
		HP_RECOVER,

		/// <summary>
		/// Count of real types, not a selectable type itself.
		/// </summary>
		NUM,
	}

	// プッシュ通知効果選択状態更新コールバック
	public delegate void SendPushNotificationFlagsCallback ( uint error );

	// シングルトン
	public static	NativeNotificationManager	s_Instance						= null;

	// フェーズ
	private enum NOTIFICATION_PHASE
	{
		IDLE,
		INIT,
		POLLING,
		WAIT_POLLING,
		WAIT_COMMUNICATE,
	}

	// 登録ID
	private string	m_registrationID;
	/// <summary>
	/// Starts as the ID saved in UserData and is replaced by the native plugin's stored ID when the
	/// plugin reports APP_UPDATED.
	/// </summary>
	private string	m_oldRegistrationID;

	// GCM
	private int		m_nGCMFlag;

	// 状態
	private bool						m_isSent;
	/// <summary>
	/// Drives FixedUpdate; Pooling and the request callbacks reset it to IDLE so work is not
	/// restarted every physics tick.
	/// </summary>
	private NOTIFICATION_PHASE			m_phase;
	private uint						m_uAPFullRecoverTime;
	private bool						m_isDownloadedUserData;
	
	// Call
	private void Call ( string name, params object[] args )
	{
		// The current activity is fetched fresh on every call, and both Java handles are disposed
		// right after the call returns.
		using ( var unityPlayer = new AndroidJavaClass ( "com.unity3d.player.UnityPlayer" ) )
		{
			using ( var activity = unityPlayer.GetStatic<AndroidJavaObject> ( "currentActivity" ) )
			{
				activity.Call ( name, args );
			}
		}
	}

	private Type Call<Type> ( string name, params object[] args )
	{
		Type value;
		using ( var unityPlayer = new AndroidJavaClass ( "com.unity3d.player.UnityPlayer" ) )
		{
			using ( var activity = unityPlayer.GetStatic<AndroidJavaObject> ( "currentActivity" ) )
			{
				value = activity.Call<Type> ( name, args );
			}
		}
		return value;
	}

	// GCM初期登録
	private void InitGCM ()
	{
		// GCM登録IDの取得
		m_registrationID = string.Empty;
		// The current ID stays empty until SendRegistrationID asks the plugin for it; the saved ID
		// is kept so a changed ID can be reported.
		m_oldRegistrationID = UserData.GetRegistrationID ();

		// GCM状態の取得
		m_nGCMFlag = (int)GCM_FLAG_BIT.VALID_GCM;
	}

	// 登録IDの取得
	private string GetRegistrationID ()
	{
		return Call<string> ( "myplugin_getRegistrationID" );
	}

	// 保存されている前回の登録IDの取得
	private string GetOldRegistrationID ()
	{
		return Call<string> ( "myplugin_getOldRegistrationID" );
	}
	
	// GCM状態の更新
	private void UpdateGCMFlag ()
	{
		// Replaces the whole flag word, including the VALID_GCM bit set by InitGCM.
		m_nGCMFlag = (int)Call<int> ( "myplugin_getGCMFlag" );
	}

	// GCM有効かどうか
	private bool IsValidGCM ()
	{
		return ( ( m_nGCMFlag & (int)GCM_FLAG_BIT.VALID_GCM ) != 0 );
	}

	// GCM登録が終完了しているかどうか
	private bool IsRegisterFinishedGCM ()
	{
		return ( ( m_nGCMFlag & (int)GCM_FLAG_BIT.REGISTER_FINISHED ) != 0 );
	}

	// GCM登録が成功しているかどうか
	private bool IsRegisterSucceedGCM ()
	{
		return ( ( m_nGCMFlag & (int)GCM_FLAG_BIT.REGISTER_SUCCEED ) != 0 );
	}

	// アプリが更新されたかどうか
	private bool IsAppUpdatedGCM ()
	{
		return ( ( m_nGCMFlag & (int)GCM_FLAG_BIT.APP_UPDATED ) != 0 );
	}

	// 登録IDが更新されたかどうか
	private bool IsIDUpdatedGCM ()
	{
		return ( ( m_nGCMFlag & (int)GCM_FLAG_BIT.ID_UPDATED ) != 0 );
	}

	// USERIDと登録IDをサーバ通信に渡す
	private IEnumerator SendRegistrationID ()
	{
		// 送るデータの作成
		Hashtable ht = new Hashtable ();

		Dictionary<string, object> dic = new Dictionary<string, object> ();
		dic.Add ( "uid", UserData.GetUserID () );

		// 登録IDの取得
		m_registrationID = GetRegistrationID ();

		dic.Add ( "registration_id", m_registrationID );

		// An old ID is sent when the app was updated, using the plugin's saved ID, or when the
		// current ID differs from the one in UserData. An empty or null old ID is never sent.
		if ( IsAppUpdatedGCM () )
		{
			// 前回の保存IDの取得
			m_oldRegistrationID = GetOldRegistrationID ();

			if ( !string.IsNullOrEmpty ( m_oldRegistrationID ) )
			{
				dic.Add ( "old_registration_id", m_oldRegistrationID );
			}
		}
		else if ( !m_registrationID.Equals ( m_oldRegistrationID ) )
		{
			if ( !string.IsNullOrEmpty ( m_oldRegistrationID ) )
			{
				dic.Add ( "old_registration_id", m_oldRegistrationID );
			}
		}

		// The user ID and registration IDs are packed with MsgPack under the key 9473u.
		ht[9473u] = dic;

		// バイナリ化
		BoxingPacker packer = new BoxingPacker ();
		byte[] buf = packer.Pack ( ht );

		// サーバ通信リクエスト
		RequestData request = new RequestData ( RequestData.TYPE.COMMUNICATE );
		request.SetParam ( buf, buf.Length );
		request.SetCallback ( delegate ( uint error, ResCommunicateData res )
		{
			DebugUtil.Log ( "Set GCM Registration ID: error = " + error );

			// Errors are cleared here so a failed registration does not stay in
			// HttpRequestManager's error state.
			if ( HttpRequestManager.IsError () )
			{
				// リトライエラーは無視
				HttpRequestManager.ClearError ();
			}

			m_phase = NOTIFICATION_PHASE.IDLE;
		});

		// AddRequest returns false while the manager cannot take the request, so the coroutine
		// retries once per frame until it is queued.
		while ( !HttpRequestManager.AddRequest ( request ) )
		{
			yield return 0;
		}
	}

	// 登録IDの保存
	private void SaveRegistrationID ()
	{
		UserData.SetRegistrationID ( m_registrationID );
	}

	// 登録IDの読み込み
	private string LoadRegistrationID ()
	{
		return UserData.GetRegistrationID ();
	}

	// Awake
	private void Awake ()
	{
		// Static wrappers reach the component only through this reference and do nothing once
		// OnDestroy clears it.
		s_Instance = this;

		// 現在のフェーズ
		m_phase = NOTIFICATION_PHASE.IDLE;

		// ログ
		DebugUtil.Log ( "NativeNotificationManager Awake" );

		// 初期値設定
		m_isDownloadedUserData = false;

		// HP回復完了時刻通知のキャンセル
		CancelHPFullRecoverNotification ();
	}

	// FixedUpdate
	private void FixedUpdate ()
	{
		switch ( m_phase )
		{
			case NOTIFICATION_PHASE.IDLE:
				
				break;
				
			case NOTIFICATION_PHASE.INIT:

				Init ();
				break;
				
			case NOTIFICATION_PHASE.POLLING:
				
				// Pooling sets the phase back to IDLE on its first step, so only one coroutine is
				// started from this state.
				StartCoroutine ( Pooling () );
				break;
			
			case NOTIFICATION_PHASE.WAIT_COMMUNICATE:
				
				break;
		}
	}

	// OnDestroy
	private void OnDestroy ()
	{
		s_Instance = null;
		
		DebugUtil.Log ( "NativeNotificationManager OnDestroy" );
	}

	// OnApplicationQuit
	private void OnApplicationQuit ()
	{
		DebugUtil.Log ( "NativeNotificationManager OnApplicationQuit" );
		
		// HP回復通知が有効ならHP回復完了時刻通知の予約
		if ( IsValidNotificationType ( PUSH_NOTIFICATION_TYPE.HP_RECOVER ) )
		{
			ReserveHPFullRecoverNotification ();
		}
	}

	// OnApplicationPause
	private void OnApplicationPause ( bool pause )
	{
		DebugUtil.Log ( "NativeNotificationManager OnApplicationPause" );
		
		if ( pause )
		{
			// HP回復通知が有効ならHP回復完了時刻通知の予約
			if ( IsValidNotificationType ( PUSH_NOTIFICATION_TYPE.HP_RECOVER ) )
			{
				ReserveHPFullRecoverNotification ();
			}
		}
		else
		{
			// HP回復完了時刻通知のキャンセル
			CancelHPFullRecoverNotification ();
		}
	}

	// サーバ通信開始
	public static void StartCommunication ()
	{
		if ( s_Instance != null )
		{
			s_Instance.startCommunication ();
		}
	}

	private void startCommunication ()
	{
		// Registration runs at most once per component lifetime. Later calls only return the phase
		// to IDLE.
		if ( !m_isSent )
		{
			m_isSent = true;
			m_phase = NOTIFICATION_PHASE.INIT;

			DebugUtil.Log ( "NativeNotificationManager startCommunication" );
		}
		else
		{
			m_phase = NOTIFICATION_PHASE.IDLE;
		}
	}
	
	// イニシャライズ
	private void Init ()
	{
		// ログ
		DebugUtil.Log ( "NativeNotificationManager Init" );

		// GCM初期化
		InitGCM ();

		// ポーリング開始
		m_phase = NOTIFICATION_PHASE.POLLING;
	}

	// ポーリング
	private IEnumerator Pooling ()
	{
		// 多重防止
		m_phase = NOTIFICATION_PHASE.IDLE;

		// While the flags report valid but unfinished, the loop waits POLLING_INTERVAL and asks
		// again, with no attempt limit. It ends on the first invalid, failed or succeeded state.
		while ( true )
		{
			// フラグの更新
			UpdateFlag ();

			// 有効ならば
			if ( IsValid () )
			{
				// 登録完了したかどうか
				if ( IsRegisterFinished () )
				{
					// 登録できてたら
					if ( IsRegisterSucceed () )
					{
						// サーバ通信送信
						m_phase = NOTIFICATION_PHASE.WAIT_COMMUNICATE;
						// The loop waits until the registration request has been queued before it
						// ends.
						yield return StartCoroutine ( StartRequest () );

						// ポーリング終了
						break;
					}
					else
					{
						// ログ
						DebugUtil.LogWarning ( "NativeNotificationManager Failed" );

						// ポーリング終了
						m_phase = NOTIFICATION_PHASE.IDLE;
						break;
					}
				}
			}
			else
			{
				// ログ
				DebugUtil.LogWarning ( "NativeNotificationManager Invalid" );

				// ポーリング終了
				m_phase = NOTIFICATION_PHASE.IDLE;
				break;
			}

			// 更新間隔だけ待つ
			yield return new WaitForSeconds ( POOLING_INTERVAL );
		}
	}

	// フラグの更新
	private void UpdateFlag ()
	{
		// GCM
		UpdateGCMFlag ();
	}

	// 有効かどうか
	private bool IsValid ()
	{
		return IsValidGCM ();
	}

	// 登録完了したかどうか
	private bool IsRegisterFinished ()
	{
		return IsRegisterFinishedGCM ();
	}

	// 登録できたかどうか
	private bool IsRegisterSucceed ()
	{
		return IsRegisterSucceedGCM ();
	}

	// サーバ通信開始リクエスト
	private IEnumerator StartRequest ()
	{
		// ログ
		DebugUtil.Log ( "NativeNotificationManager StartRequest" );

		// USERIDと登録IDをサーバ通信に渡す
		yield return StartCoroutine ( SendRegistrationID () );
	}
	
	// 指定したプッシュ通知効果保持しているかどうか
	public static bool IsValidNotificationType ( PUSH_NOTIFICATION_TYPE eType )
	{
		int nFlags = UserData.GetPushNotificationFlags ();
		
		DebugUtil.Log ( "IsValidNotificationType type = " + eType + " flags = " + nFlags );
		
		// The bit position is the enum value. For example, flags 2 (binary 10) enables HP_RECOVER
		// but not NOTIFICATION.
		if ( ( nFlags & ( 1 << (int)eType ) ) != 0 )
		{
			return true;
		}

		return false;
	}
	
	// プッシュ通知効果選択状態の更新
	public static bool StartSendPushNotificationFlags ( int nFlags, SendPushNotificationFlagsCallback callback )
	{
		// Without an instance this returns false and the callback is never invoked.
		if ( s_Instance != null )
		{
			s_Instance.startSendPushNotificationFlags ( nFlags, callback );
			return true;
		}

		return false;
	}

	private void startSendPushNotificationFlags ( int nFlags, SendPushNotificationFlagsCallback callback )
	{
		StartCoroutine ( SendPushNotificationFlags ( nFlags, callback ) );
	}

	private IEnumerator SendPushNotificationFlags ( int nFlags, SendPushNotificationFlagsCallback callback )
	{
		// 送るデータの作成
		Hashtable ht = new Hashtable ();

		Dictionary<string, object> dic = new Dictionary<string, object> ();
		dic.Add ( "uid", UserData.GetUserID () );
		dic.Add ( "push_notification_flags", nFlags );
		// Packed like the registration request, but under key 9474u; the callback receives the
		// server error code.
		ht[9474u] = dic;

		// バイナリ化
		BoxingPacker packer = new BoxingPacker ();
		byte[] buf = packer.Pack ( ht );

		// サーバ通信リクエスト
		RequestData request = new RequestData ( RequestData.TYPE.COMMUNICATE );
		request.SetParam ( buf, buf.Length );
		request.SetCallback ( delegate ( uint error, ResCommunicateData res )
		{
			DebugUtil.Log ( "Send Push Notification : error = " + error );

			if ( callback != null )
			{
				callback ( error );
			}
		});

		while ( !HttpRequestManager.AddRequest ( request ) )
		{
			yield return 0;
		}
		
		yield return 0;
	}

	// AP全開時刻の更新
	public static void SetAPFullRecoverTime ( uint uNextAutoRecoverTime, int nCurrentAP, int nFullAP )
	{
		if ( s_Instance != null )
		{
			// No deficit, or a zero recovery amount per tick, stores 0. Example: full 100 and
			// current 70 give a diff of 30; with 2 points per tick, uTurn is 15, so the result is
			// the next recovery time plus 15 intervals.
			int nAPDiff = ( nFullAP - nCurrentAP );
			
			if ( nAPDiff > 0 )
			{
				// 自動回復値：nAPDiffを自動回復するまでの時間
				if ( UserData.GetHpAutoRecoveryPoint () > 0 )
				{
					uint uTurn = (uint)nAPDiff / UserData.GetHpAutoRecoveryPoint ();
					uint uFullAPTime = uNextAutoRecoverTime + ( uTurn * UserData.GetAutoRecoveryIntervalSec () );
		
					s_Instance.setAPFullRecoverTime ( uFullAPTime );
				}
				else
				{
					s_Instance.setAPFullRecoverTime ( 0 );	
				}
			}
			else
			{
				s_Instance.setAPFullRecoverTime ( 0 );
			}
		}
	}

	// AP全開時刻の更新
	private void setAPFullRecoverTime ( uint uAPFullRecoverTime )
	{
		m_uAPFullRecoverTime = uAPFullRecoverTime;
	}

	// ユーザーデータダウンロード済み
	public static void SetIsDownloadedUserData ( bool isDownloaded )
	{
		if ( s_Instance != null )
		{
			s_Instance.setIsDownloadedUserData ( isDownloaded );
		}
	}

	// ユーザーデータダウンロード済み
	private void setIsDownloadedUserData ( bool isDownloaded )
	{
		m_isDownloadedUserData = isDownloaded;
	}

	// HP回復完了時刻通知の予約
	private void ReserveHPFullRecoverNotification ()
	{
		// ログ
		DebugUtil.Log ( "ReserveHPFullRecoverNotification" );

		// 有効ならば
		if ( IsValidNotificationType ( PUSH_NOTIFICATION_TYPE.HP_RECOVER ) )
		{
			uint reserveTime = 0;

			// ユーザーデータダウンロード済みならば、
			if ( m_isDownloadedUserData )
			{
				int nCurrentAP		= UserData.GetAP ();
				int nFullAP			= UserData.GetMaxAP ();
				int nRemainAP		= ( nFullAP - nCurrentAP );
				
				if ( nRemainAP > 0 )
				{
					// 自動回復値：nRemainAPを自動回復するまでの時間
					uint uAutoRecoveryPoint = UserData.GetHpAutoRecoveryPoint ();
					uint uAutoRecoveryIntervalSec = UserData.GetAutoRecoveryIntervalSec ();
					
					if (  uAutoRecoveryPoint > 0 && uAutoRecoveryIntervalSec > 0 )
					{
						// The next auto-recovery time already covers the first tick, so one point
						// is subtracted before dividing. Example: 5 missing AP at 2 per tick gives
						// (5-1)/2 = 2, so full recovery is the next recovery time plus 2
						// intervals, which covers 2+2+2 ≥ 5.
						uint uTurn = (uint)( nRemainAP - 1 ) / uAutoRecoveryPoint;
						reserveTime = UserData.GetNextAutoRecoveryTime () + ( uTurn * uAutoRecoveryIntervalSec );
					}
				}
			}
			else
			{
				reserveTime = UserData.GetHPFullRecoverTime ();
			}
		
			// ログ
			DebugUtil.Log ( "ReserveHPFullRecoverNotification reserveTime = " + reserveTime );
		
			// A time of 0 means nothing is scheduled. A time that is not later than now is cleared
			// from UserData instead of being reserved.
			if ( reserveTime > 0 )
			{
				if ( reserveTime > TimeUtil.GetNowTime () )
				{
					// AP全開時刻の保存
					UserData.SetHPFullRecoverTime ( reserveTime );

					// HP回復完了時刻通知の予約
					Call ( "myplugin_ReserveLocalNotification", 1, (long)reserveTime, TextResource.GetText ( 24 ), TextResource.GetText ( 25 ) );
				}
				else
				{
					// 過去時刻ならばクリア
					UserData.SetHPFullRecoverTime ( 0 );
				}
			}
		}
	}

	// HP回復完了時刻通知のキャンセル
	private void CancelHPFullRecoverNotification ()
	{
		// ログ
		DebugUtil.Log ( "CancelHPFullRecoverNotification" );

		// HP回復完了時刻通知のキャンセル
		Call ( "myplugin_CancelLocalNotification", 1 );
	}

	// プッシュ通知種類名の取得
	public static string GetPushNotificationTypeName ( PUSH_NOTIFICATION_TYPE eType )
	{
		// NUM and any other value fall through to an empty string.
		switch ( eType )
		{
			case PUSH_NOTIFICATION_TYPE.NOTIFICATION:	return TextResource.GetText ( 524318 );
			case PUSH_NOTIFICATION_TYPE.HP_RECOVER:		return TextResource.GetText ( 524319 );
		}

		return string.Empty;
	}
}
