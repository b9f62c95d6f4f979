/*
 * Opens an in-app web view through WebViewKiwi and, while it is shown, drains command messages
 * from the page every frame: sound play and stop, volume, external browser, a recommendation list,
 * and close or invite-code flags. A close request from the page is acted on at the start of the
 * next poll, which closes the view. When the native side reports closing through OnResponse, the
 * stored callback receives a bit-flag status built from the recorded flags.
 */
using UnityEngine;
using System.Globalization;

public class WebViewBehaviour : MonoBehaviour 
{
	public delegate void CloseCallback(uint returnCode);
		
	/// <summary>
	/// Bit flags: ENTER_INVITECODE_AND_CLOSE is 1 | 2 = 3, the value getStatusCode returns when
	/// both happened.
	/// </summary>
	public enum STATUS
	{
		NONE 					= 0,
		CLOSE_FROM_HTML 		= 0x00000001,
		ENTER_INVITECODE 		= 0x00000002,
		ENTER_INVITECODE_AND_CLOSE = (CLOSE_FROM_HTML | ENTER_INVITECODE),
	}
	
	/// <summary>
	/// Compared with the close callback's return code by UserAuth.
	/// </summary>
	public enum RETURN_TYPE
	{
		SWIPE_RIGHT,
		CLOSE_BUTTON,
	}
	
	private CloseCallback m_Callback = null;	
	private SoundPlayer m_Sound = null;
	
	private bool m_isClosed = false;
	private bool m_isVisible = false;
	private bool m_isClosedFromHtml = false;
	private bool m_isEnterInviteCode = false;
	
	void Start () 
	{
		m_Callback 			= null;
		m_isClosed 			= false;
		m_isVisible 		= false;
		m_isClosedFromHtml 	= false;
		// Found by GameObject name; every sound command in pollMessage goes through it.
		m_Sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
	}
	
	void Update () 
	{	
		if ( m_isVisible ) 
		{
			pollMessage();
		}
	}
	
	private void pollMessage()
	{
		string message = null;

		// m_isClosed is set by a close message in an earlier poll, so the view closes one frame
		// after the request; clearing m_isVisible here stops polling once this call ends.
		if ( m_isClosed && m_isVisible )
		{
			m_isVisible		 	= false;
			m_isClosedFromHtml	= true;
			WebViewKiwi.CloseWebView();
		}
		
		// Per-call guards: each sound kind plays or stops at most once per poll, even when several
		// messages ask for it; volume commands have no guard, so the last one wins.
		bool bSEPlayed 		= false;
		bool bBGMPlayed 	= false;
		bool bVoicePlayed 	= false;
		bool bEnvPlayed 	= false;
		bool bBGMStopped 	= false;
		bool bVoiceStopped 	= false;
		bool bEnvStopped 	= false;
		
		do
		{
			// Loops until the queue is empty, so every message waiting this frame is handled.
			message = WebViewKiwi.PollWebViewMessage();
			
			if ( message != null )
			{
				// A message is a slash-separated token list such as SE/click/0.5/BGM/title/1.0;
				// each case moves index past its command and arguments, here by 3 and then 3, and
				// a command missing its arguments skips only its own token.
				string[] messageParams = message.Split('/');
					
				for ( int index = 0; index < messageParams.Length; )
				{
					switch ( messageParams[ index ] )
					{
						case "CLOSE":
							m_isClosed = true;
							++index;
						break;
						case "ENTER_INVITECODE":
							m_isEnterInviteCode = true;
							++index;							
						break;
						case "ENTER_INVITECODE_AND_CLOSE":
							m_isClosed			= true;
							m_isEnterInviteCode = true;							
							++index
;											
						break;
						case "BROWSER":
						{
							if( index + 1 < messageParams.Length )
							{
								// The URL has to arrive percent-encoded, since a raw slash would
								// split it into tokens; it is decoded as ASCII.
								string link			= StringUtil.UrlDecode( messageParams[ index + 1 ] , System.Text.Encoding.ASCII );
								WebViewKiwi.OpenBrowser( link );
								index += 2;
							}
							else
							{
								++index;
							}
						}
						break;
						case "SE":
						case "SE_HREF":
						{
							if ( index + 2 < messageParams.Length ) 
							{
								if ( !bSEPlayed )
								{
									string file			= messageParams[ index + 1 ];
									// float.Parse uses the invariant culture and throws on text it
									// cannot read. That exception ends this poll call before the
									// rest of the queued messages are handled.
									float vol 			= float.Parse( messageParams[ index + 2 ], CultureInfo.InvariantCulture );
									m_Sound.PlaySe( file , vol);
									bSEPlayed			= true;
								}
								
								// Arguments are consumed even when the guard skips playback, which
								// keeps later tokens aligned.
								index += 3;
							}
							else
							{
								++index;
							}
						}
						break;
						case "BGM":
						case "BGM_HREF":
						{
							if ( index + 2 < messageParams.Length ) 
							{
								if ( !bBGMPlayed )
								{
									string file			= messageParams[ index + 1 ];
									float fade 			= float.Parse( messageParams[ index + 2 ], CultureInfo.InvariantCulture );
									m_Sound.PlayBgm( file , fade , true );
									bBGMPlayed			= true;
								}
								
								index += 3;
							}
							else
							{
								++index;
							}
						}
						break;
						case "VOICE":
						case "VOICE_HREF":
						{
							if ( index + 1 < messageParams.Length )
							{
								if ( !bVoicePlayed )
								{
									// The current voice is stopped before the new one starts.
									m_Sound.StopVoice();
									string file			= messageParams[ index + 1 ];
									m_Sound.PlayVoice( file );
									bVoicePlayed		= true;
								}
							
								index += 2;
							}
							else
							{
								++index;
							}
						}
						break;
						case "ENV":
						case "ENV_HREF":
						{
							if ( index + 2 < messageParams.Length ) 
							{
								if ( !bEnvPlayed )
								{
									string file			= messageParams[ index + 1 ];
									float fade 			= float.Parse( messageParams[ index + 2 ], CultureInfo.InvariantCulture );
									m_Sound.PlayEnv( file , fade );
									bEnvPlayed			= true;
								}
								
								index += 3;
							}
							else
							{
								++index;
							}
						}
						break;						
						case "BGMSTOP":
						case "BGMSTOP_HREF":
						{
							if ( index + 1 < messageParams.Length )
							{
								if ( !bBGMStopped )
								{
									float fade			= float.Parse( messageParams[ index + 1 ], CultureInfo.InvariantCulture );
									m_Sound.StopBgm( fade );
									bBGMStopped = true;
								}
								
								index += 2;
							}
							else
							{
								++index;
							}
						}
						break;
						case "VOICESTOP":
						case "VOICESTOP_HREF":
						{
						
							// Takes no arguments, so only its own token is consumed.
							if ( !bVoiceStopped )
							{
								m_Sound.StopVoice();
								bVoiceStopped = true;
							}
						
							++index;
						}
						break;
						case "ENVSTOP":
						case "ENVSTOP_HREF":
						{
							if ( index + 1 < messageParams.Length )
							{
								if ( !bEnvStopped )
								{
									float fade			= float.Parse( messageParams[ index + 1 ], CultureInfo.InvariantCulture );
									m_Sound.StopEnv( fade );
									bEnvStopped			= true;
								}
								
								index += 2;
							}
							else
							{
								++index;
							}
						}
						break;	
						case "BGMVOLUME":
						case "BGMVOLUME_HREF":
						{
							if ( index + 1 < messageParams.Length )
							{
								float value = float.Parse( messageParams[ index + 1 ], CultureInfo.InvariantCulture );
								m_Sound.SetBgmVolume( value );
								index += 2;
							}
							else
							{
								++index;
							}
						}
						break;
						case "ENVVOLUME":
						case "ENVVOLUME_HREF":
						{
							if ( index + 1 < messageParams.Length )
							{
								float value = float.Parse( messageParams[ index + 1 ], CultureInfo.InvariantCulture );
								m_Sound.SetEnvVolume( value );
								index += 2;
							}
							else
							{
								++index;
							}
						}
						break;
						case "VOICEVOLUME":
						case "VOICEVOLUME_HREF":
						{
							if ( index + 1 < messageParams.Length )
							{
								float value = float.Parse( messageParams[ index + 1 ], CultureInfo.InvariantCulture );
								m_Sound.SetVoiceVolume( value );
								index += 2;
							}
							else
							{
								++index;
							}
						}
						break;
						case "RECOMMEND":
							// When ApplilinkNetwork is busy the request is dropped, not retried.
							if( !ApplilinkNetwork.IsBusy() )
							{
								ApplilinkNetwork.OpenRecommendList( ApplilinkNetwork.AdLocation.AL_LINK );
							}
							++index;
						break;
						// Unknown tokens are skipped one at a time, so parsing resumes at the next
						// recognised command.
						default:
							++index;
						break;
				    }
				}
			}
		}
		while ( message != null );
	}
	
	public void OpenURL( string url , WebViewBehaviour.CloseCallback callback = null)
	{
		// One page at a time: a second call while one is shown is ignored with a warning, and its
		// callback is not stored.
		if ( m_isVisible )
		{
			DebugUtil.LogWarning("WebView is already opened!");
			return;
		}
		
		// All flags are reset so status from an earlier page does not carry into this one.
		m_isClosed 			= false;
		m_isVisible 		= true;
		m_Callback 			= callback;
		m_isClosedFromHtml 	= false;
		m_isEnterInviteCode = false;	
		
		WebViewKiwi.SetButtonVisibility( true , true , false );
		
		// Passes this GameObject's name and the method name so that responses can be delivered to
		// OnResponse by name.
		WebViewKiwi.OpenWebView( url , name , "OnResponse" ); 		
	}
	
	private void OnResponse( string response ) 
	{		
		bool isClosed = false;
		
		// Each platform reports closing in its own format: Android sends a numeric status code
		// that int.Parse reads, and iOS (and any other player) sends a word.
		if ( Application.platform == RuntimePlatform.Android )
		{
			int status = int.Parse( response );
			
			if ( status == Kiwi.BROWSER_RESULT_CLOSE 		|| 
				 status == Kiwi.BROWSER_RESULT_LOGIN_NG 	||
				 status == Kiwi.BROWSER_RESULT_LOGIN_OK 	||
				 status == Kiwi.BROWSER_RESULT_LOGIN_OK_USERTYPE_CHANGED )
			{
				isClosed = true;
			}
		}
		else
		{
			if ( response == "SuccessfulLogin" || response == "FailedLogin" )
			{
				isClosed = true;
			}
			else if ( response == "Disappear" )
			{
				// Disappear counts as a close only when a page-initiated close has already set
				// m_isClosed.
				isClosed = m_isClosed;
			}
		}

		if ( isClosed )
		{
			// The callback runs before the flags change, so it still sees m_isVisible as true, and
			// an OpenURL call made from inside it is rejected.
			if ( m_Callback != null )
			{
				m_Callback( getStatusCode() );
			}
			
			m_isClosed 	= true;
			m_isVisible = false;
		}
		
	}
	
	/// <summary>
	/// m_isClosedFromHtml is set only in pollMessage; for example, after ENTER_INVITECODE_AND_CLOSE
	/// both flags are set and 3 is returned.
	/// </summary>
	private uint getStatusCode()
	{
		if ( m_isClosedFromHtml )
		{
			if ( m_isEnterInviteCode )
			{
				return (uint) STATUS.ENTER_INVITECODE_AND_CLOSE;
			}
			
			return (uint) STATUS.CLOSE_FROM_HTML;
		}
		
		if ( m_isEnterInviteCode )
		{
			return (uint) STATUS.ENTER_INVITECODE;
		}
		
		return (uint) STATUS.NONE;
	}
}
