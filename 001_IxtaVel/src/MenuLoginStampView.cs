/*
 * Plays a login-stamp sequence over a list of sheets. Show stores the SheetInfo list and starts a
 * coroutine that first loads the textures and the stamp effect prefab, then runs a state machine
 * that moves forward at most one step per frame. For each sheet it builds slot objects in a
 * five-wide grid, may bring the panel in, waits, plays one stamp effect for each new stamp, may
 * dismiss the panel, and then goes to the next sheet. A tap is recorded for one frame only and
 * skips waits or completes transitions and effects. m_attachedObjs and m_resHandles record
 * materials and load handles for Hide to release; Show creates these lists, so it must run before
 * Hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuLoginStampView : ViewBase
{
	/// <summary>
	/// Slots at index 30 or above are skipped, both when slots are built and when stamps are
	/// played.
	/// </summary>
	private const int MAX_SLOTS_IN_SHEET = 30;		// スロットは最大三十個(週毎)
	/// <summary>
	/// A slot texture id of 0 makes StartSheetStep use the default slot prefab instead of an icon.
	/// </summary>
	public const uint DEFAULT_SLOT_TEX_ID = 0;		// 0だとデフォルトで
	/// <summary>
	/// Grid origin and cell size used by GetPos.
	/// </summary>
	private const int BASE_X = -170;
	private const int BASE_Y = 170;
	private const int BASE_W = 85;
	private const int BASE_H = 85;
	private const float ICON_TEX_W = 80;
	private const float ICON_TEX_H = 80;
	private const int NUM_SLOTS_IN_ROW = 5;
	/// <summary>
	/// Seconds the sheet stays on screen before stamping starts, unless the user taps.
	/// </summary>
	private const float VIEWING_SET = 1.0f;
	/// <summary>
	/// Delay between two stamp effects.
	/// </summary>
	private const float WAIT_SEC = 0.2f;		// n秒ごとに判子エフェクト
	// Inspector 設定
	[SerializeField] private Object m_prefabEffectRoot;	// 各エフェクト共通のルートオブジェクト
	[SerializeField] private Object m_prefabDefaultSlot;	// まだ登録されていないキャラクター人数分の枠線
	[SerializeField] private Object m_prefabStampSlot;		// 判子押す用
	// 実行時設定
	public class SheetInfo
	{
		public uint SheetTexId;					// 枠テクスチャ
		public int NumSlots;					// 枠数(最大30)
		public uint[] SlotTexIds;				// 枠内に埋め込むテクスチャの一覧
		/// <summary>
		/// AfterStamps minus BeforeStamps gives the number of stamp effects to play for this sheet.
		/// </summary>
		public int BeforeStamps;				// stampに既に押されてある数
		public int AfterStamps;					// この期間の終了までにスタンプがある数
		public bool NeedShowing;				// 登場する必要があるか
		public bool NeedHiding;					// 退場する必要があるか
	}
	/// <summary>
	/// Normal order is START_SHEET, INIT_SHOW, optional SHOWING, WAIT_VIEWING, then INIT_EFF and
	/// DELAY_EFF repeating until WAIT_EFF, then INIT_HIDE, optional HIDING, END_SHEET, and back to
	/// START_SHEET or on to TERM.
	/// </summary>
	private enum STEP {
		START_SHEET,	// 判子シート開始
		INIT_SHOW,		// 判子シートの皿部分表示開始
		SHOWING,		// 判子シートの皿部分表示中
		INIT_EFF,		// エフェクト初期化
		WAIT_VIEWING,
		DELAY_EFF,
		WAIT_EFF,
		INIT_HIDE,		// 判子シートの皿部分退場開始
		HIDING,			// 判子シートの皿部分退場中
		END_SHEET,		// 判子シート終了
		TERM,
	};
	private STEP m_step;
	private int m_curSheetIdx;
	private UIPanel m_panel;
	// 判子エフェクト用
	private int m_numEffs;
	private int m_showEffs;
	private List<Animation> m_anims;
    /// <summary>
    /// One timestamp shared by the showing, viewing and effect-delay steps; each step resets it
    /// before it is read again.
    /// </summary>
    private float m_startSec;		// 画面がもう一度タッチされたら次へ
	// リソース
	private Dictionary<uint, Texture2D> m_bgTextures;	// 背景テクスチャ(通常「皿」)
	private Dictionary<uint, Texture2D> m_iconTexrues;	// 枠に埋め込まれるアイコンテクスチャ
	private Object m_effectPrefab;							// プレハブ
	private List<GameObject> m_objsInSheet;				// シート中のオブジェクト
	private List<GameObject> m_attachedObjs;				// テクスチャを割り当てられたオブジェクト
	/// <summary>
	/// Every load handle, failed ones included, is kept here for Hide to unload.
	/// </summary>
	private List<int> m_resHandles;
	// その他
	private bool m_tapped;
	private List<SheetInfo> m_sheetInfos;					// 判子シートを見せる対象の情報
	private UIController m_ctrl;
	//----------------------------------------------------------------------
	//	get/set
	//----------------------------------------------------------------------
	protected UIController Controller{
		get{
			if( m_ctrl == null ) {
				// The controller is found by hierarchy path on first access and cached after that.
				var obj = GameObject.Find("HUDCamera/Root"); 
				m_ctrl = obj.GetComponent<UIController>();
			}	
			return m_ctrl;
		}
	}

	//----------------------------------------------------------------------
	//	ユーザ操作
	//----------------------------------------------------------------------
	public void Show(List<SheetInfo> sheets)
	{
		// Each call resets playback state and creates new tracking lists, so a new Show starts
		// again from the first sheet.
		m_step = STEP.START_SHEET;
		m_curSheetIdx = 0;
		m_tapped = false;
		m_attachedObjs = new List<GameObject>();
		m_resHandles = new List<int>();
		m_sheetInfos = sheets;
		gameObject.SetActive(true);
		StartCoroutine(EvalProduction());
	}

	public void Hide()
	{
		// Does nothing when the view is already inactive.
		if( !gameObject.activeInHierarchy ) return;
		// ボタンが押せないようにする
        var closebtn = transform.FindChild("Panel/BtnClose").GetComponent<MeshRenderer>();
        closebtn.enabled = false;
		// 通常ありえないはずだが、もしオブジェクトが残っていたら掃除
		if( m_objsInSheet != null ) {
			ClearGameObjects(m_objsInSheet);
		}
		foreach(var obj in m_attachedObjs) {
			DetachImage(obj);
		}
		m_attachedObjs.Clear();
		foreach(var handle in m_resHandles) {
			if( handle != 0 ) {
				ResourceMgr.Unload(handle);
			}
		}
		m_resHandles.Clear();
		gameObject.SetActive(false);
	}

	private IEnumerator EvalProduction()
	{
		yield return StartCoroutine(LoadResources());
		bool finish = false;
		while( !finish) {
			// The tap is sampled once per frame before the current step runs; the reset after the
			// switch limits its effect to that one step.
			if( Input.GetMouseButtonDown(0) ) {
				m_tapped = true;
			}
			switch( m_step )
			{
			default:
				DebugUtil.LogError("invalid step: " + m_step);
				break;
			case STEP.START_SHEET:
				StartSheetStep();
				break;
			case STEP.INIT_SHOW:
				InitShowStep();
				break;
			case STEP.SHOWING:
				ShowingStep();
				break;
			case STEP.INIT_EFF:
				InitEffStep();
				break;
			case STEP.WAIT_VIEWING:
				WaitViewingStep();
				break;
			case STEP.DELAY_EFF:
				DelayEffStep();
				break;
			case STEP.WAIT_EFF:
				WaitEffStep();
				break;
			case STEP.INIT_HIDE:
				InitHideStep();
				break;
			case STEP.HIDING:
				HidingStep();
				break;
			case STEP.END_SHEET:
				EndSheetStep();
				break;
			case STEP.TERM:
				TermStep();
				finish = true;
				break;
			}
			m_tapped = false;
			// Each step runs in its own frame, so every state change costs at least one frame.
			yield return 0;
		}
	}

	private IEnumerator LoadResources()
	{
		// テクスチャ
		m_bgTextures = new Dictionary<uint, Texture2D>();
		m_iconTexrues = new Dictionary<uint, Texture2D>();
		for (int i = 0; i < m_sheetInfos.Count; i++) {
			SheetInfo info = m_sheetInfos[i];
			// Id 0 means the sheet has no background. A failed background load only logs, which
			// leaves no dictionary entry, so StartSheetStep skips the background.
			if( info.SheetTexId != 0 ) {
				uint crc = GameWork.GetTextureNameCrc((int)info.SheetTexId);
				var handle = ResourceMgr.Load(crc, true);
				while( !ResourceMgr.IsDone(handle) ) {
					yield return 0;
				}
				m_resHandles.Add(handle);
				if( ResourceMgr.IsError(handle) )
				{
					DebugUtil.LogError("failed load texture id: " + (int)info.SheetTexId);
				}
				else
				{
					m_bgTextures[info.SheetTexId] = (Texture2D)ResourceMgr.GetObject(handle);
				}
			}
			for (int j = 0; j < info.NumSlots; j++) {
				uint texId = info.SlotTexIds[j];
				if( texId == 0 ) {
					continue;
				}
				uint iconCrc = GameWork.GetTextureNameCrc((int)texId);
				// Icons are keyed by texture id, so an icon shared by several slots or sheets is
				// loaded once.
				if( m_iconTexrues.ContainsKey(texId) ) {
					continue;
				}
				var handle = ResourceMgr.Load(iconCrc, true);
				while( !ResourceMgr.IsDone(handle) ) {
					yield return 0;
				}
				m_resHandles.Add(handle);
				if( ResourceMgr.IsError(handle) )
				{
					DebugUtil.LogError("failed load texture id: " + (int)texId);
					// A failed icon load ends loading early, so later icons and the effect prefab
					// are not loaded; EvalProduction still goes on to the state machine.
					yield break;
				}
				m_iconTexrues[texId] = (Texture2D)ResourceMgr.GetObject(handle);
			}
		}
		// エフェクト用プレハブ
		string prefabPath = "Effects/login_stamp_push_001";
		{
			var handle = ResourceMgr.Load(prefabPath, false);
			while( !ResourceMgr.IsDone(handle) ) {
				yield return 0;
			}
			m_resHandles.Add(handle);
			if( ResourceMgr.IsError(handle) )
			{
				DebugUtil.LogError("failed load prefab: " + prefabPath);
				yield break;
			}
			m_effectPrefab = ResourceMgr.GetObject(handle);
		}
	}

	private void StartSheetStep()
	{
		var info = m_sheetInfos[m_curSheetIdx];
		// Example: BeforeStamps 3 and AfterStamps 5 give 2 effects to play.
		m_numEffs = info.AfterStamps - info.BeforeStamps;
		m_showEffs = 0;
		m_panel = GetComponentInChildren<UIPanel>();
		m_anims = new List<Animation>();
		// The list is kept across sheets and is emptied only in EndSheetStep when the sheet is
		// dismissed.
		if( m_objsInSheet == null ) m_objsInSheet = new List<GameObject>();
		// ボタンを押せるようにする
        var closebtn = transform.FindChild("Panel/BtnClose").GetComponent<MeshRenderer>();
        closebtn.enabled = true;
		// 背景テクスチャ割り当て
		if( m_bgTextures.ContainsKey(info.SheetTexId) ) 
		{
			var go = transform.Find("Panel/BG").gameObject;
			this.AttachImage(go, m_bgTextures[info.SheetTexId], true);
		}
		// 各枠生成
		for (int i = 0; i < info.NumSlots; i++) 
		{
			if( i >= MAX_SLOTS_IN_SHEET ) {
				continue;
			}
			GameObject go = null;
			// Indices 0 through BeforeStamps inclusive get an already-stamped slot; with
			// BeforeStamps 3, slots 0 to 3 are stamped.
			if( i <= info.BeforeStamps ) 
			{
				go = (GameObject)Object.Instantiate(m_prefabStampSlot);
			} 
			else if( info.SlotTexIds[i] == 0 ) 
			{
				go = (GameObject)Object.Instantiate(m_prefabDefaultSlot);
			} 
			else 
			{
				// 通常枠
				if( !m_iconTexrues.ContainsKey(info.SlotTexIds[i]) )
				{
					// A slot whose icon did not load gets no object at all.
					continue;
				}
				go = (GameObject)Instantiate(Resources.Load("UI/Menu/StampIcon"));
				this.AttachImage(go, m_iconTexrues[info.SlotTexIds[i]], false);
			}
			go.transform.parent = m_panel.transform;
			// Slots are offset by -0.03 in z from the effect roots, which GetPos places at z 0.
			go.transform.localPosition = GetPos(i) + new Vector3(0, 0, -0.03f);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			m_objsInSheet.Add(go);
		}
		m_step = STEP.INIT_SHOW;
	}

	private void InitShowStep()
	{
		var info = m_sheetInfos[m_curSheetIdx];
		// Without a bring-in animation, the viewing timer starts at once.
		if( !info.NeedShowing ) 
		{
			m_startSec = Time.time;
			m_step = STEP.WAIT_VIEWING;
		} 
		else 
		{
			// 初回を登場させる必要があるのでパネルを登場させる
			m_panel.BringIn();
			m_step = STEP.SHOWING;
		}
	}

	private void ShowingStep()
	{
		// A tap completes the bring-in, but the step still waits until IsTransitioning is false.
		if( m_tapped ) {
			m_panel.BringInImmediate();
		}
		if( m_panel.IsTransitioning ) {
			return;
		}
		m_startSec = Time.time;
		m_step = STEP.WAIT_VIEWING;
	}

	private void WaitViewingStep()
	{
		// Moves on after a tap or once VIEWING_SET seconds have passed.
		if( !(m_tapped || Time.time - m_startSec >= VIEWING_SET) ) {
			return;
		}
		m_step = STEP.INIT_EFF;
	}

	private void InitEffStep()
	{
		var info = m_sheetInfos[m_curSheetIdx];
		// All new stamps have been played, so wait for the animations to end.
		if( m_showEffs >= m_numEffs ) {
			m_step = STEP.WAIT_EFF;
			return;
		}
		// Effects continue right after the existing stamps: with BeforeStamps 3 and m_showEffs 0,
		// the first effect goes to slot 4.
		int i = info.BeforeStamps + 1 + m_showEffs;
		if( i >= MAX_SLOTS_IN_SHEET ) {
			m_step = STEP.WAIT_EFF;
			return;
		}
		// エフェクトのルート
		var go = (GameObject)Object.Instantiate(m_prefabEffectRoot);
		go.transform.parent = m_panel.transform;
		go.transform.localPosition = GetPos(i);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// エフェクトのテクスチャのグループ
		var adjuster = go.transform.Find("Adjuster").gameObject;
		// テクスチャのオブジェクト
		var effGO = (GameObject)Object.Instantiate(m_effectPrefab);
		effGO.transform.parent = adjuster.transform;
		effGO.transform.localPosition = Vector3.zero;
		effGO.transform.localRotation = Quaternion.identity;
		effGO.transform.localScale = Vector3.one;
		// アニメーション
		var anim = effGO.GetComponentInChildren<Animation>();
		// The effect root goes into m_objsInSheet, so it is destroyed together with the slots.
		m_objsInSheet.Add(go);
		anim.Play();
		m_anims.Add(anim);
		Sound.PlaySe("SE_SYS_STAMP");	// 決定的な判子の音
		m_startSec = Time.time;
		m_step = STEP.DELAY_EFF;
		m_showEffs ++;
	}

	private void DelayEffStep()
	{
		// A tap completes the animations so far and goes straight to the next stamp, skipping the
		// WAIT_SEC delay.
		if( m_tapped ) {
			ForceFinishAllEffect();
			m_step = STEP.INIT_EFF;
			return;
		}
		if( Time.time - m_startSec < WAIT_SEC ) {
			return;
		}
		m_step = STEP.INIT_EFF;
	}

	private void WaitEffStep()
	{
		if( m_tapped ) {
			ForceFinishAllEffect();
		}
		// Only the most recently started animation is checked; with zero effects the sheet moves
		// on at once.
		if( m_anims.Count > 0 && m_anims[m_anims.Count - 1].isPlaying ) {
			return;
		}
		m_step = STEP.INIT_HIDE;
	}

	private void ForceFinishAllEffect()
	{
		foreach(var anim in m_anims) {
			foreach(AnimationState state in anim) {
				// Setting each state's time to its length sends the clip to its end.
				state.time = state.length;
			}
		}
	}

	private void InitHideStep()
	{
		var info = m_sheetInfos[m_curSheetIdx];
		// Without a dismiss, this sheet's objects stay on screen, and the next sheet adds its own
		// to them.
		if( !info.NeedHiding ) {
			m_step = STEP.END_SHEET;
			return;
		}
		m_panel.Dismiss();
		m_step = STEP.HIDING;
	}

	private void HidingStep()
	{
		if( m_tapped ) {
			m_panel.DismissImmediate();
		}
		if( m_panel.IsTransitioning ) {
			return;
		}
		m_step = STEP.END_SHEET;
	}

	private void EndSheetStep()
	{
		var info = m_sheetInfos[m_curSheetIdx];
		// Objects and materials are freed only for dismissed sheets; otherwise they remain until a
		// later dismissed sheet or Hide.
		if( info.NeedHiding ) {
			// テクスチャの解除
			ClearGameObjects(m_objsInSheet);
			foreach(var obj in m_attachedObjs) {
				DetachImage(obj);
			}
			m_attachedObjs.Clear();
		}
		m_curSheetIdx ++;
		if( m_curSheetIdx < m_sheetInfos.Count ) {
			m_step = STEP.START_SHEET;
		} else {
			m_step = STEP.TERM;
		}
	}

	/// <summary>
	/// Nothing happens at the end; the view stays active until Hide is called.
	/// </summary>
	private void TermStep()
	{

	}


	//----------------------------------------------------------------------
	//	Method
	//----------------------------------------------------------------------
	private void AttachImage(GameObject go, Texture2D texture, bool keepDefaultSize)
	{
		var sprite = go.GetComponentInChildren<SimpleSprite>();
		// A new material is created when the object has none; DetachImage destroys it later.
		if( sprite.renderer.sharedMaterial == null ) {
			sprite.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		}
		sprite.renderer.sharedMaterial.mainTexture = texture;
		if( texture != null ) {
			float w, h;
			if( keepDefaultSize ) {
				w = texture.width;
				h = texture.height;
			} else {
				w = ICON_TEX_W;
				h = ICON_TEX_H;
			}
			// With keepDefaultSize, as for the background, the sprite uses the texture's pixel
			// size; icons are drawn at 80x80.
			sprite.Setup(w, h, new Vector2(0, texture.height), new Vector2(texture.width, texture.height));
		} else {
			sprite.Setup(0, 0, Vector2.zero, Vector2.zero);
		}
		// Records the object so that DetachImage runs on it during cleanup.
		m_attachedObjs.Add(go);
	}

	private void DetachImage(GameObject go)
	{
		var sprite = go.GetComponentInChildren<SimpleSprite>();
		sprite.SetSize(0, 0);
		if( sprite.renderer.sharedMaterial != null ) {
			GameObject.Destroy(sprite.renderer.sharedMaterial);
		}
	}

	private Vector3 GetPos(int i)
	{
		// Row-major grid with five columns; for i = 7, column 2 gives x = -170 + 170 = 0, and row
		// 1 gives y = 170 - 85 = 85.
		return new Vector3(BASE_X + (i % NUM_SLOTS_IN_ROW) * BASE_W, BASE_Y - (i / NUM_SLOTS_IN_ROW) * BASE_H, 0);
	}

	private void ClearGameObjects(List<GameObject> gos)
	{
		foreach(var obj in gos) {
			Object.Destroy(obj);
		}
		gos.Clear();
	}

	//----------------------------------------------------------------------
	//	Message
	//----------------------------------------------------------------------
	public void OnTappedClose() {
		Sound.PlaySe("SE_SYS_TOUCH");
		// Closing only raises the CLOSE event; this method does not call Hide.
		NotifyUIEvent(UI_EVENT.CLOSE);
	}
}
