/*
 * Plays a fusion effect animation and closes itself. ShowFunc loads a base effect and any nonzero
 * extra effects, instantiates every loaded prefab under FbxAdjuster, and times playback by the
 * first effect's animation. Update then moves from PLAY to FADING on a tap, once less than a
 * second of the clip remains, or when it stops, and it calls Hide when the fade ends. Hide also
 * runs when the base effect is unknown or nothing could be instantiated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuGachaAnimationView : ViewBase {
	private enum STEP {
		READY,		// 初期化中
		PLAY,		// 再生＆入力待ち
		FADING,		// フェードアウト中
	}

	/// <summary>
	/// With a 3-second clip, the fade starts after 2 seconds.
	/// </summary>
	private const float FADE_OUT_START_TIME = 1f;		// アニメーション残り再生時間がこの秒数になったらフェードアウト開始する
	private const float FADE_OUT_TIME = 0.5f;			// フェードアウト時間

	private STEP m_step;
	private Animation m_anim;
	private float m_anim_timer;
	/// <summary>
	/// Every handle loaded is recorded at once, so Hide can unload even a partly finished load.
	/// </summary>
	private List<int> m_load_handles;
	private List<GameObject> m_efts;
	private SoundEffectPlayer m_player;
	private UIController m_uiController;

	private void Update() {
		switch(m_step) {
			case STEP.READY://------------------
				break;
			case STEP.PLAY://--------------------
				m_anim_timer -= Time.deltaTime;
				if(Input.GetMouseButtonDown(0) || m_anim_timer < FADE_OUT_START_TIME || !m_anim.isPlaying) {
					if(m_uiController != null) {
						m_uiController.FadeOut(FADE_OUT_TIME, UIFade.LAYER.MENU);
					}
					m_step = STEP.FADING;
				}
				break;
			case STEP.FADING://------------------
				// Without a UI controller there is no fade to wait for, so the view hides on the
				// next frame.
				if(m_uiController == null || !m_uiController.IsFading()) {
					Hide();
				}
				break;
		}
	}

	public void Show(SoundEffectPlayer player, UIController ui_controller, int base_eft_id, int[] add_eft_ids) {
		m_player = player;
		m_uiController = ui_controller;
		// READY keeps Update idle until ShowFunc has finished loading.
		m_step = STEP.READY;
		StartCoroutine(ShowFunc(base_eft_id, add_eft_ids));
	}

	private IEnumerator ShowFunc(int base_eft_id, int[] add_eft_ids) {
		m_load_handles = new List<int>();
		m_efts = new List<GameObject>();

		if(m_player != null) {
			m_player.PlayTrack(0);
		}

		// 合成エフェクト
		uint eft_crc = GameWork.GetEffectNameCrc(base_eft_id);
		// A crc of 0 means the id has no effect name, and the view closes at once.
		if(eft_crc == 0) {
			DebugUtil.LogError("MenuGachaAnimationView.ShowFunc: not found base effect:" + base_eft_id);
			Hide();
			yield break;
		}
		int handle_eft_base = ResourceMgr.Load(eft_crc, false);
		while(!ResourceMgr.IsDone(handle_eft_base))
			yield return 0;
		m_load_handles.Add(handle_eft_base);

		if(add_eft_ids != null) {
			foreach(int eft_id in add_eft_ids) {
				// Zero ids, and ids with no effect name, are skipped rather than aborting the
				// show.
				if(eft_id == 0) continue;
				uint crc = GameWork.GetEffectNameCrc(eft_id);
				if(crc == 0) continue;
				int handle = ResourceMgr.Load(crc, false);
				while(!ResourceMgr.IsDone(handle))
					yield return 0;
				m_load_handles.Add(handle);
			}
		}

		// FBXは全てのエフェクトの親
		GameObject adjuster = transform.FindChild("FbxAdjuster").gameObject;
		foreach(int handle in m_load_handles) {
			UnityEngine.Object prefab_eft = ResourceMgr.GetObject(handle);
			if(prefab_eft == null)
				continue;

			GameObject eft = (GameObject)Instantiate(prefab_eft);
			GameObjectUtil.Attatch(eft, adjuster, true);
			m_efts.Add(eft);
			eft.animation.Play();

			// The first effect instantiated drives the timing. The others play alongside it but
			// are not watched.
			if(m_anim == null)
				m_anim = eft.animation;
		}

		// m_anim stays null if no prefab loaded, so the view closes when no effect was created.
		if(m_anim == null) {
			Hide();
			yield break;
		}
		m_anim_timer = m_anim.clip.length;
		m_step = STEP.PLAY;
	}

	/// <summary>
	/// Stops any load still running, unloads every handle taken so far, and destroys every
	/// effect object that was created.
	/// </summary>
	public void Hide() {
		// Coroutines are stopped first so a running ShowFunc cannot add handles or effects after
		// they are released.
		StopAllCoroutines();

		if(m_load_handles != null) {
			foreach(int handle in m_load_handles) {
				ResourceMgr.Unload(handle);
			}
		}

		if(m_efts != null) {
			foreach(GameObject eft in m_efts) {
				if(eft != null)
					Destroy(eft);
			}
		}
		NotifyUIEvent(UI_EVENT.CLOSE);
	}
}
