/*
 * Runs a screen that plays background music, waits for the background to be ready, fades in, then
 * opens a web page and drives the sound player from messages that page sends until it asks to
 * close. Update advances a one-way step machine. The native web view calls OnWebViewResponse by
 * name, and pollMessage drains queued page messages while idle. Both paths stop all sound, switch
 * to FADE_OUT and start the fade-out. m_isClosed passes a close request from pollMessage to the
 * next poll and to OnWebViewResponse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class IdolTVMain : MonoBehaviour
{
	// 内部データ

	enum STEP
	{
		WAIT_BG,
		FADE_IN,
		IDLE,
		FADE_OUT,
		END
	}

	STEP m_eStep;

	SoundPlayer m_Sound;
	BackgroundRenderer m_BgRenderer;
	/// <summary>
	/// Set by the CLOSE and ENTER_INVITECODE_AND_CLOSE page commands, and never cleared in this
	/// class.
	/// </summary>
	bool m_isClosed;

	void Start()
	{
		// Both objects must exist under these exact names; otherwise GetComponent is called on
		// null and Start throws.
		m_Sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
		m_BgRenderer = GameObject.Find("Background").GetComponent<BackgroundRenderer>();
		m_eStep = STEP.WAIT_BG;
		// Bgm.
		m_Sound.PlayBgm("BGM_04", 0f, true);
	}

	void Update()
	{
		switch(m_eStep)
		{
		case STEP.WAIT_BG:
			// Polled every frame, so the fade-in waits until the background reports ready.
			if (m_BgRenderer.IsReady())
			{
				Fade.FadeIn();
				m_eStep = STEP.FADE_IN;
			}
			break;
		case STEP.FADE_IN:
			if (!Fade.IsFading())
			{
				// ゲームジョイで強制ログインモードだと、地図面を操作出来ないので、完全ログイン状態にしてURLを開く
				WebViewKiwi.SetButtonVisibility(true, true);
				// The URL is built from a table entry, the user's login key and whether the
				// CompletedLogin flag is set.
				string url = StringUtil.CreateTokiChUrl(
                    IxtaVel.ReqUrlTable.Ref( IxtaVel.ReqUrlTable.URL_ID.GET_WEB_IDOLTV ),
                    UserData.GetLoginKeyString(),
                    ApplilinkNetwork.IsValid( ApplilinkNetwork.Flags.CompletedLogin ) );
				DebugUtil.Log("IdolTV:"+url);
				// The reply is routed by this object's name and the method-name string, so
				// renaming either breaks the callback.
				WebViewKiwi.OpenWebView(url, this.name, "OnWebViewResponse");
				m_eStep = STEP.IDLE;
			}
			break;
		case STEP.IDLE:
			// Webから閉じるが来てあがるまでは、本体の同時終了を許さない
			// A close command seen on one poll is carried out at the top of pollMessage on the
			// next one.
			pollMessage();
			break;
		case STEP.FADE_OUT:
			if (!Fade.IsFading())
			{
				// 復帰先によって切り替え
				GameObject obj = GameObject.Find("SceneManager");
				SceneManager sceneManager = (obj != null) ? obj.GetComponent<SceneManager>() : null;
				if (sceneManager != null)
				{
					sceneManager.StartRestaurant();
				}
				else
				{
					StartCoroutine(loadScene());
				}
				// Moving to END makes the return branch run only once.
				m_eStep = STEP.END;
			}
			break;
		case STEP.END:
			break;
		}
	}

	// コールバック：webview表示終了
	void OnWebViewResponse(string response)
	{
		DebugUtil.Log("OnWebViewResponse : " + response);

		bool bEnd = false;

		// 終了通知がiOSとAndroidで違うので、ここでアジャストする
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// On iOS the reply is a numeric result code; int.Parse throws on any non-numeric text.
			int n = int.Parse(response);
			if (n == Kiwi.BROWSER_RESULT_CLOSE ||
				n == Kiwi.BROWSER_RESULT_LOGIN_NG ||
				n == Kiwi.BROWSER_RESULT_LOGIN_OK||
                n == Kiwi.BROWSER_RESULT_LOGIN_OK_USERTYPE_CHANGED)
			{
				bEnd = true;
			}
		}
		else
		{
			// On other platforms login success or failure always ends the screen, and "Disappear"
			// ends it only after the page has already sent a close command.
			if (response == "SuccessfulLogin" || response == "FailedLogin")
			{
				bEnd = true;
			}
			else if (response == "Disappear")
			{
				// 特定条件のWebView閉じるは、WebViewの同時終了を許さない
				bEnd = m_isClosed;
			}
		}

		// 終了
		if (bEnd)
		{
			m_Sound.StopAll();
			m_eStep = STEP.FADE_OUT;
			Fade.FadeOut();
		}
	}

	// Webからの情報を吸い出す
	void pollMessage()
	{
		string msg = null;
		// A close flagged on an earlier poll is carried out here; after this Update stops calling
		// pollMessage because the step is FADE_OUT.
		if (m_isClosed)
		{
			WebViewKiwi.CloseWebView();
			m_Sound.StopAll();
			m_eStep = STEP.FADE_OUT;
			Fade.FadeOut();
		}

		// These flags make each sound command act at most once per poll, even if queued messages
		// repeat it; repeats still consume their arguments, and volume commands have no flag, so
		// the last one wins.
		bool saySe = false;
		bool sayBgm = false;
		bool sayVoice = false;
		bool sayEnv = false;
		bool sayBgmStop = false;
		bool sayVoiceStop = false;
		bool sayEnvStop = false;
		// Keeps reading until the queue returns null, so every pending message is handled in one
		// frame.
		do
		{
			msg = WebViewKiwi.PollWebViewMessage();
			if (msg != null)
			{
				// A message is a slash-separated token list of commands followed by their
				// arguments; "SE/a/0.5/VOICE/b" splits into 5 tokens, SE moves i from 0 to 3 and
				// VOICE from 3 to 5.
				string [] splitarray = msg.Split('/');
				int i = 0;
				while (i < splitarray.Length)
				{
					string cmd = splitarray[i];
					switch (cmd)
					{
					// Only flags the close; the web view is closed at the start of the next poll.
					case "CLOSE":
						// 閉じる
						m_isClosed = true;
						i += 1;
						break;
					// Consumed with no action.
					case "ENTER_INVITECODE":
						i += 1;
						break;
					case "ENTER_INVITECODE_AND_CLOSE":
						// 招待コード入力と同時に閉じるコマンド
						m_isClosed = true;
						i += 1;
						break;
					case "BROWSER":
						// ブラウザを開く
						if ((i + 1) < splitarray.Length)
						{
							string url = StringUtil.UrlDecode(splitarray[i + 1], System.Text.Encoding.ASCII);				
							WebViewKiwi.OpenBrowser(url);
							i += 2;
						}
						else
						{
							i += 1;
						}
						break;
					case "SE":
					case "SE_HREF":
						// Two argument tokens are needed; for "SE/x" the test 2 < 2 fails, only
						// "SE" is skipped, and "x" then falls to default.
						if ((i + 2) < splitarray.Length)
						{
							if (!saySe)
							{
								string voice = splitarray[i + 1];
								// float.Parse reads the invariant culture and throws on malformed
								// input, which aborts the rest of this poll.
								float interval = float.Parse(splitarray[i + 2], CultureInfo.InvariantCulture);
								m_Sound.PlaySe(voice, interval);					
								saySe = true;
							}				
							i += 3;
						}
						else
						{
							i += 1;
						}
						break;
					case "BGM":
					case "BGM_HREF":
						if ((i + 2) < splitarray.Length)
						{
							if (!sayBgm)
							{
								string voice = splitarray[i + 1];
								float interval = float.Parse(splitarray[i + 2], CultureInfo.InvariantCulture);
								m_Sound.PlayBgm(voice, interval, true);					
								sayBgm = true;
							}				
							i += 3;
						}
						else
						{
							i += 1;
						}
						break;
					case "VOICE":
					case "VOICE_HREF":
						// Stops any current voice before playing the new one.
						if ((i + 1) < splitarray.Length)
						{
							if (!sayVoice)
							{
								m_Sound.StopVoice();
								string voice = splitarray[i + 1];
								m_Sound.PlayVoice(voice);					
								sayVoice = true;
							}				
							i += 2;
						}
						else
						{
							i += 1;
						}
						break;
					case "ENV":
					case "ENV_HREF":
						if ((i + 2) < splitarray.Length)
						{
							if (!sayEnv)
							{
								string env = splitarray[i + 1];
								float interval = float.Parse(splitarray[i + 2], CultureInfo.InvariantCulture);
								m_Sound.PlayEnv(env, interval);					
								sayEnv = true;
							}				
							i += 3;
						}
						else
						{
							i += 1;
						}
						break;
					case "BGMSTOP":
					case "BGMSTOP_HREF":
						if ((i + 1) < splitarray.Length)
						{
							if (!sayBgmStop)
							{
								float interval = float.Parse(splitarray[i + 1], CultureInfo.InvariantCulture);
								m_Sound.StopBgm(interval);					
								sayBgmStop = true;
							}				
							i += 2;
						}
						else
						{
							i += 1;
						}
						break;
					case "VOICESTOP":
					case "VOICESTOP_HREF":
						// Takes no argument token.
						if (!sayVoiceStop)
						{
							m_Sound.StopVoice();
							sayVoiceStop = true;
						}				
						i += 1;
						break;
					case "ENVSTOP":
					case "ENVSTOP_HREF":
						if ((i + 1) < splitarray.Length)
						{
							if (!sayEnvStop)
							{
								float interval = float.Parse(splitarray[i + 1], CultureInfo.InvariantCulture);
								m_Sound.StopEnv(interval);					
								sayEnvStop = true;
							}				
							i += 2;
						}
						else
						{
							i += 1;
						}
						break;
					// Applied every time it appears, with no once-per-poll guard.
					case "BGMVOLUME":
					case "BGMVOLUME_HREF":
						if ((i + 1) < splitarray.Length)
						{
							float vol = float.Parse(splitarray[i + 1], CultureInfo.InvariantCulture);
							m_Sound.SetBgmVolume(vol);					
							i += 2;
						}
						else
						{
							i += 1;
						}
						break;
					case "ENVVOLUME":
					case "ENVVOLUME_HREF":
						if ((i + 1) < splitarray.Length)
						{
							float vol = float.Parse(splitarray[i + 1], CultureInfo.InvariantCulture);
							m_Sound.SetEnvVolume(vol);					
							i += 2;
						}
						else
						{
							i += 1;
						}
						break;
					case "VOICEVOLUME":
					case "VOICEVOLUME_HREF":
						if ((i + 1) < splitarray.Length)
						{
							float vol = float.Parse(splitarray[i + 1], CultureInfo.InvariantCulture);
							m_Sound.SetVoiceVolume(vol);					
							i += 2;
						}
						else
						{
							i += 1;
						}
						break;
					case "RECOMMEND":
						{
							// Dropped without retry while the network layer is busy.
							if( false == ApplilinkNetwork.IsBusy() )
							{
								ApplilinkNetwork.OpenRecommendList( ApplilinkNetwork.AdLocation.Story );
							}
							i++;
						}
						break;
					// Unknown tokens, including stray arguments, are skipped one at a time.
					default:
						i += 1;
						break;
					}
				}
			}
		}
		while (msg != null);
	}

	// シーンロード
	IEnumerator loadScene()
	{
		// The coroutine ends once the asynchronous load completes.
		yield return Application.LoadLevelAsync("Restaurant");
	}
}
