/*
 * Drives a HUD gauge that swaps between a face panel and a reputation panel, and also flips the
 * fever face and the reputation icon. IdolBringIn, BossBringIn, ChangeState, BackState and the
 * dismiss calls only enqueue a Request. Update starts at most one request per frame, and only
 * while m_isPlayingAnim is false, so each panel transition finishes before the next one begins. A
 * bring-in loads the face texture through ResourceManager in a coroutine and then brings in the
 * face panel, whose transition callbacks start the state-sprite pulse and release the queue. Fever
 * and reputation changes skip the queue and use ReverseAnim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Gauge : MonoBehaviour {
	[SerializeField]
	private UIPanel m_uiPanelFace;
	[SerializeField]
	private UIPanel m_uiPanelReputation;
	[SerializeField]
	private PackedSprite m_heroineFace;
	[SerializeField]
	private Animation m_effectFever;
	[SerializeField]
	private GaugeShopName m_shopName;
	[SerializeField]
	private GaugeRecoverCount m_recoverCount;
	[SerializeField]
	private Object m_prefabEffectIdolComing;
	[SerializeField]
	private Object m_prefabEffectIdolEntry;
	[SerializeField]
	private Object m_prefabEffectReputationChange;

	private SimpleSprite m_spFaceIcon;
	private PackedSprite m_spFaceBase;
	private PackedSprite m_spState;
	private PackedSprite m_spReputaiton;
	private ResourceManager m_resourceManager;
	/// <summary>
	/// Zero means no face texture is held; any other handle is unloaded before the next load and in
	/// OnDestroy.
	/// </summary>
	private int m_loadHandleFaceIcon = 0;
	private SoundPlayer m_sound;

	/// <summary>
	/// Changed only by StartFeverAnim and EndFeverAnim, which use it to ignore repeated calls with
	/// the same value.
	/// </summary>
	public bool IsFever { get; set; }

	/// <summary>
	/// Phase of the state-sprite pulse, cycling 0, 1, 2, with each phase lasting m_scaleAnimMaxTime
	/// seconds.
	/// </summary>
	private int m_scaleAnimCounter = 0;
	private float m_scaleAnimCurTime = 0.0f;
	private float m_scaleAnimMaxTime = 0.5f;
	public enum ANIM_STATE : int
	{
		NOT_PLAY,
		PLAY,
		STOP,
	}
	/// <summary>
	/// PLAY runs the pulse; STOP lets it run until phase 0, where it becomes NOT_PLAY.
	/// </summary>
	private ANIM_STATE m_scaleAnimState = ANIM_STATE.NOT_PLAY;
	private ANIM_STATE m_changeAnimState = ANIM_STATE.NOT_PLAY;
	
	/// <summary>
	/// While true, queued requests wait; it is cleared by the face panel's EndTransition, by
	/// ReverseAnim's end callback, or when the reputation panel has returned.
	/// </summary>
	private bool m_isPlayingAnim = false;
	/// <summary>
	/// True from a bring-in until the reputation panel is back; while true, ChangeReputation sets
	/// the icon without animating it.
	/// </summary>
	private bool m_isVisible = false;

	private float m_changeAnimMaxTime = 0.25f;
	private const float FeverAnimMaxTime = 0.25f;

	private const float ReputationAnimMaxTime = 0.25f;

	public enum STATE : int
	{
		COMING = 0,
		ENTRY,
	};
	
	protected SoundPlayer Sound
	{
		get
		{
			if (m_sound == null)
			{
				m_sound = GameObject.Find ("SoundPlayer").GetComponent<SoundPlayer> ();
			}
			return m_sound;
		}
	}


	/// <summary>
	/// One queued gauge command; only the fields its type uses are filled, and eff_coming is set
	/// only by IdolBringIn.
	/// </summary>
	private class Request
	{
		public enum TYPE : int
		{
			NONE = 0,
			BRINGIN,
			DISMISS,
			CHANGESTATE,
			BACKSTATE,
		};
		public TYPE type { get; set; }
		public STATE state { get; set; }
		public string icon_path { get; set; }
		public Color base_col { get; set; }
		public Object eff_coming { get; set; }
	}
	private Queue<Request> m_reqQueue;

	public void IdolBringIn(int idol_id)
	{
		Request req = new Request();
		req.type = Request.TYPE.BRINGIN;
		req.eff_coming = m_prefabEffectIdolComing;
		PrepareIdolBringIn(req, idol_id);
		m_reqQueue.Enqueue(req);
	}

	public void ChangeState(STATE state)
	{
		Request req = new Request();
		req.type = Request.TYPE.CHANGESTATE;
		req.state = state;
		m_reqQueue.Enqueue(req);
	}

	/// <summary>
	/// Unlike ChangeState, this brings the face panel in again with the idol's icon and the given
	/// state, without the coming effect.
	/// </summary>
	public void BackState(STATE state, int idol_id)
	{
		Request req = new Request();
		req.type = Request.TYPE.BACKSTATE;
		req.state = state;
		PrepareIdolBringIn(req, idol_id);
		m_reqQueue.Enqueue(req);
	}

	public void IdolDismiss()
	{
		Request req = new Request();
		req.type = Request.TYPE.DISMISS;
		m_reqQueue.Enqueue(req);
	}

	public void BossBringIn()
	{
		Request req = new Request();
		req.type = Request.TYPE.BRINGIN;
		req.icon_path = "UI/Textures/gauge_boss_01";
		req.base_col = Color.white;
		m_reqQueue.Enqueue(req);
	}

	public void BossDismiss()
	{
		IdolDismiss();
	}

	/// <summary>
	/// Base color is the idol's image_color only when info exists and its cid is nonzero; otherwise
	/// it is white.
	/// </summary>
	private void PrepareIdolBringIn(Request req, int idol_id)
	{
		req.icon_path = IdolWork.GetFaceIconPath(idol_id);
		Idol.IdolInfo info = IdolWork.GetIdolInfo(idol_id);
		if(info != null && info.cid != 0)
		{
			req.base_col = info.image_color;
		}
		else
		{
			req.base_col = Color.white;
		}
	}

	public void SetShopName(string shop_name)
	{
		m_shopName.SetName(shop_name);
	}

	public void SetFever(bool fever)
	{
		if(fever)
		{
			StartFeverAnim();
		}
		else
		{
			EndFeverAnim();
		}
	}

	public void SetVisibleRecoverCount(bool visible)
	{
		if(m_recoverCount != null)
		{
			m_recoverCount.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// Maps the five Restaurant levels to LEVEL0..LEVEL4; any other value logs an error and passes
	/// NONE on.
	/// </summary>
	public void SetReputation(Restaurant.Reputation reputation, bool need_anim)
	{
		REPUTATION rep = REPUTATION.NONE;
		switch(reputation)
		{
		case Restaurant.Reputation.Poor: rep = REPUTATION.LEVEL0; break;
		case Restaurant.Reputation.Average: rep = REPUTATION.LEVEL1; break;
		case Restaurant.Reputation.Good: rep = REPUTATION.LEVEL2; break;
		case Restaurant.Reputation.VeryGood: rep = REPUTATION.LEVEL3; break;
		case Restaurant.Reputation.Excellent: rep = REPUTATION.LEVEL4; break;
		default:
			DebugUtil.LogError("Gauge: unsupported reputation level -> " + reputation);
			break;
		}
		ChangeReputation(rep, need_anim);
	}

	void Awake()
	{
		// Created in Awake so requests sent from other objects' Start methods have a queue to go
		// into.
		m_reqQueue = new Queue<Request>();
	}

	// Use this for initialization
	void Start () {
		m_resourceManager = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
		m_spFaceIcon = m_uiPanelFace.transform.FindChild("GaugeIdolFace").GetComponent<SimpleSprite>();
		m_spFaceBase = m_uiPanelFace.transform.FindChild("GaugeIdolBase").GetComponent<PackedSprite>();
		m_spState = m_uiPanelFace.transform.FindChild("GaugeIdolState").GetComponent<PackedSprite>();
		m_spReputaiton = m_uiPanelReputation.transform.FindChild("Icon").GetComponent<PackedSprite>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!m_isPlayingAnim && m_reqQueue.Count > 0)
		{
			Request req = m_reqQueue.Dequeue();
			switch(req.type)
			{
			case Request.TYPE.BRINGIN:
				// Set before the reputation panel leaves, so no other request starts until the
				// face panel's EndTransition clears it.
				m_isPlayingAnim = true;
				m_isVisible = true;
				m_uiPanelReputation.Dismiss();
				// The face load starts only after the reputation panel's dismiss transition ends,
				// and is skipped if this object was destroyed meanwhile.
				m_uiPanelReputation.AddTempTransitionDelegate((panel, transition) =>{
					if(this.gameObject)
						StartCoroutine(LoadAndBringInFaceGauge(req.icon_path, req.base_col, STATE.COMING, req.eff_coming));
				});
				break;
			case Request.TYPE.DISMISS:
				// Asks the pulse to stop at its next phase 0; the coroutine waits for that before
				// dismissing.
				StopScaleAnim();
				StartCoroutine(AnimStopAndDismissFaceGauge());
				break;
			case Request.TYPE.CHANGESTATE:
				PlayChangeAnim(req.state, req.eff_coming);
				break;
			case Request.TYPE.BACKSTATE:
				m_isPlayingAnim = true;
				m_isVisible = true;
				m_uiPanelReputation.Dismiss();
				m_uiPanelReputation.AddTempTransitionDelegate((panel, transition) =>{
					if(this.gameObject)
						StartCoroutine(LoadAndBringInFaceGauge(req.icon_path, req.base_col, req.state, null));
				});
				break;
			default:
				DebugUtil.LogError("Gauge: unkonwn request type -> " + req.type);
				break;
			}
		}

		if(m_scaleAnimState != ANIM_STATE.NOT_PLAY)
		{
			UpdateScaleAnim();
		}
	}

	IEnumerator LoadAndBringInFaceGauge(string faceIconPath, Color baseCol, STATE state, Object prefabEffect)
	{
		// Releases the previous face icon first, so only one handle is held at a time.
		if(m_loadHandleFaceIcon != 0)
			m_resourceManager.Unload(m_loadHandleFaceIcon);
		m_loadHandleFaceIcon = m_resourceManager.Load(faceIconPath, true);
		while(!m_resourceManager.IsDone(m_loadHandleFaceIcon))
		{
			yield return 0;
		}

		//!< faceIcon と  TextureがNullの場合には　シェーダー
		if( m_spFaceIcon.renderer.sharedMaterial == null )
		{
			m_spFaceIcon.renderer.sharedMaterial = new Material(Shader.Find ("Unlit/Transparent"));
		}

		if(!m_resourceManager.IsError(m_loadHandleFaceIcon))
		{
			Texture2D texture = m_resourceManager.GetObject(m_loadHandleFaceIcon) as Texture2D;
			m_spFaceIcon.renderer.sharedMaterial.mainTexture = texture;
			if(texture != null)
			{
				m_spFaceIcon.Setup(texture.width, texture.height, new Vector2(0, texture.height), new Vector2(texture.width, texture.height));
			}
			else
			{
				// A load that yields no Texture2D leaves the face sprite at zero size, as a failed
				// load does.
				m_spFaceIcon.Setup(0, 0, Vector2.zero, Vector2.zero);
			}
		}
		else
		{
			DebugUtil.LogError("Gauge: failed load texture:" + faceIconPath);
			m_spFaceIcon.Setup(0, 0, Vector2.zero, Vector2.zero);
		}

		m_spFaceBase.SetColor(baseCol);

		m_uiPanelFace.BringIn();
		ResetScaleAnim();
		// When the bring-in transition ends, the pulse starts first and then m_isPlayingAnim is
		// cleared so the next request can run.
		m_uiPanelFace.AddTempTransitionDelegate(PlayScaleAnimDelegate);
		m_uiPanelFace.AddTempTransitionDelegate(EndTransition);

		switch(state)
		{
		case STATE.COMING:
			m_spState.PlayAnim("Coming");
			break;
		case STATE.ENTRY:
			{ 
				m_spState.PlayAnim("Entry");
			}
			break;
		}

		// Only IdolBringIn requests carry an effect; it and its sound come 0.25 s after the
		// bring-in starts.
		if(prefabEffect != null)
		{
			yield return new WaitForSeconds(0.25f);
			this.PutEffect(gameObject, prefabEffect);
			Sound.PlaySe("SE_JIN_KURU");
		}
	}
	
	private void PutEffect(GameObject parent, Object prefabEffect)
	{
		if(prefabEffect != null)
		{
			GameObject effect = Instantiate(prefabEffect) as GameObject;
			GameObjectUtil.Attatch(effect, parent);
		}
	}

	private void EndTransition(UIPanelBase panel, EZTransition transition)
	{
		m_isPlayingAnim = false;
	}

	IEnumerator AnimStopAndDismissFaceGauge()
	{
		// This runs inside StartCoroutine before the first yield, so Update cannot start another
		// request in the meantime.
		m_isPlayingAnim = true;
		while(m_scaleAnimState != ANIM_STATE.NOT_PLAY)
		{
			yield return 1;
		}
		m_uiPanelFace.Dismiss();
		m_uiPanelFace.AddTempTransitionDelegate((panel, transtion) =>
		                                        {
			if(m_uiPanelReputation)
			{
				m_uiPanelReputation.BringIn();
				// Shows the latest stored reputation as the panel returns.
				SetReputationTexture(m_reputation);
				m_uiPanelReputation.AddTempTransitionDelegate((p, t) =>
				                                             {
					// Only after the reputation panel has fully returned does the gauge count as
					// hidden and accept the next request.
					m_isVisible = false;
					m_isPlayingAnim = false;
				});
			}
		});
	}

	void OnDestroy()
	{
		if(m_loadHandleFaceIcon != 0)
			m_resourceManager.Unload(m_loadHandleFaceIcon);
	}


	private void PlayScaleAnim()
	{
		m_scaleAnimState = ANIM_STATE.PLAY;
	}
	private void StopScaleAnim()
	{
		m_scaleAnimState = ANIM_STATE.STOP;
	}

	/// <summary>
	/// Each phase lasts m_scaleAnimMaxTime, and overshoot carries over: 0.52 s with a 0.5 s phase
	/// leaves 0.02 s and moves to the next phase, wrapping from 2 back to 0.
	/// </summary>
	private void UpdateScaleAnim()
	{
		m_scaleAnimCurTime += Time.deltaTime;
		if(m_scaleAnimCurTime > m_scaleAnimMaxTime)
		{
			m_scaleAnimCurTime -= m_scaleAnimMaxTime;
			m_scaleAnimCounter++;
			if(m_scaleAnimCounter >= 3)
			{
				m_scaleAnimCounter = 0;
			}
		}
		float scale = 1.0f;
		// Phase 0 holds scale 1 and is the only point where STOP takes effect, so a swell is never
		// cut off partway.
		if(m_scaleAnimCounter == 0)
		{
			if(m_scaleAnimState == ANIM_STATE.STOP)
			{
				m_scaleAnimState = ANIM_STATE.NOT_PLAY;
				ResetScaleAnim();
			}
		}
		else
		{
			// Phases 1 and 2 each swell once as 1 + (1 - rate) * rate, e.g. 1.25 at rate 0.5, and
			// return to 1 at both ends.
			float rate = m_scaleAnimCurTime / m_scaleAnimMaxTime;
			scale = 1.0f + (1.0f - rate) * rate;
		}
		m_spState.transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	private void ResetScaleAnim()
	{
		m_scaleAnimCurTime = 0.0f;
		m_scaleAnimCounter = 0;
		m_spState.transform.localScale = Vector3.one;
	}

	private void PlayScaleAnimDelegate(UIPanelBase panel, EZTransition transition)
	{
		PlayScaleAnim();
	}

	private void PlayChangeAnim(STATE state, Object prefabEffect)
	{
		// Resets the panel scale before the flip and holds the queue until the flip's end
		// callback.
		m_uiPanelFace.transform.localScale = Vector3.one;
		m_isPlayingAnim = true;
		StartCoroutine(ReverseAnim(m_changeAnimMaxTime, 
		                           m_uiPanelFace.transform, 
		                           delegate{
			switch(state)
			{
			case STATE.COMING:
				m_spState.PlayAnim("Coming");
				break;
			case STATE.ENTRY:
				m_spState.PlayAnim("Entry");
				break;
			}
			if (prefabEffect != null) {
				this.PutEffect (gameObject, prefabEffect);
			}
			Sound.PlaySe("SE_JIN_KURU");
		}, delegate{
			m_isPlayingAnim = false;
		}));
	}

	private void StartFeverAnim()
	{
		// Ignores repeat calls, so the flip and sound play only on a real change into fever.
		if(IsFever == true)
			return;
		IsFever = true;
		StartCoroutine(ReverseAnim(FeverAnimMaxTime, m_heroineFace.transform, delegate{
				m_heroineFace.PlayAnim("Smile");
				m_effectFever.gameObject.SetActive(true);
				m_effectFever.Play();
				Sound.PlaySe("SE_SYS_FIBER");
			}, null));
	}

	private void EndFeverAnim()
	{
		if(IsFever == false)
			return;
		IsFever = false;
		StartCoroutine(ReverseAnim(FeverAnimMaxTime, m_heroineFace.transform, delegate{
				m_heroineFace.PlayAnim("Normal");
				m_effectFever.gameObject.SetActive(false);
				m_effectFever.Stop();
			}, null));

	}

	private enum REPUTATION : int
	{
		NONE = 0,
		LEVEL0,
		LEVEL1,
		LEVEL2,
		LEVEL3,
		LEVEL4,
	};
	private REPUTATION m_reputation = REPUTATION.NONE;
	private void ChangeReputation(REPUTATION rep, bool need_anim)
	{
		// An unchanged level does nothing, so no flip or effect replays.
		if(m_reputation == rep)
			return;
		// Relies on enum order: a rise such as LEVEL1 to LEVEL2 gets the effect and sound, while a
		// drop only flips.
		bool need_effect = (rep > m_reputation);
		m_reputation = rep;
		// Looked up here too because this can be called before Start has run.
		if(m_spReputaiton == null)
			m_spReputaiton = m_uiPanelReputation.transform.FindChild("Icon").GetComponent<PackedSprite>();

		// With no animation wanted, or while the face is shown and the reputation panel is away,
		// the icon is set directly.
		if(need_anim == false || m_isVisible == true)
		{
			SetReputationTexture(rep);
			return;
		}

		StartCoroutine(ReverseAnim(ReputationAnimMaxTime, m_uiPanelReputation.transform, delegate{
				SetReputationTexture(rep);
				if(need_effect)
				{
					this.PutEffect(gameObject, m_prefabEffectReputationChange);
					Sound.PlaySe("SE_JIN_KURU");
				}
			}, null));
	}

	private void SetReputationTexture(REPUTATION rep)
	{
		// Defaults to Rep0, so NONE or an unknown value still plays Rep0 after the error is
		// logged.
		string icon_path = "Rep0";
		switch(rep)
		{
		case REPUTATION.LEVEL0: icon_path = "Rep0"; break;
		case REPUTATION.LEVEL1: icon_path = "Rep1"; break;
		case REPUTATION.LEVEL2: icon_path = "Rep2"; break;
		case REPUTATION.LEVEL3: icon_path = "Rep3"; break;
		case REPUTATION.LEVEL4: icon_path = "Rep4"; break;
		case REPUTATION.NONE:
		default:
			DebugUtil.LogError("Gauge: unknown reputation -> " + rep);
			break;
		}
		m_spReputaiton.PlayAnim(icon_path);
	}

	/// <summary>
	/// Flips trans horizontally over max_time. The x scale falls from 1 to 0.01, then turn runs,
	/// then it rises back to 1 and end runs. With a null transform or zero time it returns at once
	/// and neither callback runs. E.g. with max_time 0.25 the half is 0.125, and at 0.0625 s the x
	/// scale is 0.5.
	/// </summary>
	private IEnumerator ReverseAnim(float max_time, Transform trans, System.Action turn, System.Action end)
	{
		if(trans == null || max_time == 0.0f)
			yield break;

		float cur_time = 0.0f;
		float half_time = 0.5f * max_time;
		float t = 0.0f;
		trans.localScale = Vector3.one;
		while(cur_time < half_time)
		{
			t = 1.0f - (cur_time / half_time);
			t = Mathf.Clamp(t, 0.01f, 1.0f);
			trans.localScale = new Vector3(t, 1.0f, 1.0f);
			yield return 0;
			cur_time += Time.deltaTime;
		}

		if(turn != null)
		{
			turn();
		}
		// Carries the first half's overshoot into the second half, so the total stays near
		// max_time.
		cur_time -= half_time;
		while(cur_time < half_time)
		{
			t = cur_time / half_time;
			t = Mathf.Clamp(t, 0.01f, 1.0f);
			trans.localScale = new Vector3(t, 1.0f, 1.0f);
			yield return 0;
			cur_time += Time.deltaTime;
		}
		// Ends at exactly full scale, since the last frame may leave it short of 1.
		trans.localScale = Vector3.one;
		if(end != null)
		{
			end();
		}
	}
}
