/*
 * Drives one Live2D model on a textured quad for a scenario interpreter. Static handlers
 * registered on ScenarioCore route commands to the registered component, and those commands change
 * character and fashion ids, distance level, motions or fade state. Each frame Update ticks the
 * resource-info and resource managers, runs one step of a state machine, then applies face lock-on
 * and motion and draws. A model is loaded through WaitLoadable, WaitLoad, WaitReqDraw and
 * Wait1stDraw into Idle, with Showing, Translation and Hiding as side paths started by Show,
 * SetDistanceLv and Hide. Distance levels select per-model scale and offset entries that
 * SetTexMatrix folds into a model-to-view matrix, and the touch-field methods reuse the same
 * placement to map model vertices to screen space.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using live2d;
using live2d.framework;

/// <summary>
/// Acts as the worker that command handlers hand to ScenarioCore through SetRetValWorker, so the
/// core can then query IsBlockInterpret and GetRetValue on it.
/// </summary>
public class L2dModelController : MonoBehaviour, IScenarioWorker
{
	/// <summary>
	/// Key under which GetRegisteredInstance registers this component with ScenarioCore.
	/// </summary>
	public static string SCENARIO_WORKER_KEY = "L2dModelController"; 

	/// <summary>
	/// Update dispatches one step method per state. IsBlockInterpret blocks in every state except
	/// Invisible, Idle and Translation, so a new state needs an entry in both switches.
	/// </summary>
	private enum State
	{
		Invisible,
		WaitLoadable,
		WaitLoad,
		WaitReqDraw,
		Wait1stDraw,
		Showing,
		Idle,
		Translation,
		Hiding,
	}
	
	/// <summary>
	/// Stays false until Init runs, and Update does nothing while it is false.
	/// </summary>
	private bool m_active;
	/// <summary>
	/// Init sets both ids to -1, and Show does nothing while m_charaId is not positive, so SetModel
	/// must come first.
	/// </summary>
	private int m_charaId;
	private int m_fashionId;
	
	[SerializeField]
	private GameObject m_plane;
	private MeshFilter m_meshFilter;
	
	private State m_state;
	private Live2DModelUnity m_model;
	private L2dMotion m_motion;
	private bool m_pausing;
	private L2dModelResInfo m_modelResInfo;
	/// <summary>
	/// Target level of the current or last placement. During Translation m_oldDistanceLv holds the
	/// level being left.
	/// </summary>
	private L2dDefinition.DistanceLv m_distanceLv;
	private L2dDefinition.DistanceLv m_oldDistanceLv;
	private float m_startTransSec;
	private float m_transSec;
	/// <summary>
	/// Last inputs given to SetTexMatrix through a lerp, kept so GetTouchFieldVerticesST can
	/// rebuild the same placement mid-transition.
	/// </summary>
	private L2dDefinition.DistanceLv m_savedDistLvA;
	private L2dDefinition.DistanceLv m_savedDistLvB;
	private float m_savedDistWeight;
	private float m_startFadeInSec;
	private float m_startFadeOutSec;
	private L2dModelResources m_resources;
	/// <summary>
	/// Maps a character id to the fashion id once picked for a random category. Later random
	/// requests for that character reuse it until Init clears the map.
	/// </summary>
	private Dictionary<int,int> m_hasReqRandom = new Dictionary<int, int>();	// ランダム要求したときの値を何となく覚えておく

	// モデルをスクリーン座標系に変換する行列
	private L2DMatrix44 m_mdl2ViewMtx = new L2DMatrix44();
	// タッチ領域の頂点座標の配列流用バッファ
	private float[] m_pointsOfParts = new float[20];

	private bool m_lockingOn;
	/// <summary>
	/// The ramp counts frames, not seconds. With FACE_ANGLE_ACCEL 0.01 the weight after n frames is
	/// 0.01*n(n+1)/2: 0.91 at frame 13 and clamped to 1 at frame 14. Decay at
	/// FACE_ANGLE_DEC_VELOCITY takes 20 frames from 1 down to 0.
	/// </summary>
	private float m_faceAngleWeight; // 0 ~ 1.0f
	private float m_faceAngleVelocity;
	private const float FACE_ANGLE_ACCEL = 0.01f;
	private const float FACE_ANGLE_DEC_VELOCITY = 0.05f;
	/// <summary>
	/// Lock-on target in the same screen-pixel space as m_startEyeCenter.
	/// </summary>
	private Vector2 m_lockonTgt;
	private Vector2 m_startEyeCenter;
	private Vector2 m_lockonVelocity;

#region MonoBehaviors

	/// <summary>
	/// Caches the quad's MeshFilter and hides the quad until Show enables its renderer.
	/// </summary>
	protected virtual void Start()
	{
		m_meshFilter = (MeshFilter)m_plane.GetComponent("MeshFilter");
		m_plane.renderer.enabled = false;
	}
	
	/// <summary>
	/// The managers are updated before the state step so the step sees this frame's load progress.
	/// A null m_modelResInfo also stops all work before Init and after Term.
	/// </summary>
	protected virtual void Update()
	{
		if(!m_active) return;
		
		if(m_modelResInfo == null) return;
		m_modelResInfo.Update();
		
		if(m_resources == null) return;
		m_resources.Update();
		
		if(m_motion != null){
			m_motion.CheckLoad();
		}
		
		switch(m_state)
		{
		default:
			DebugUtil.LogError("Invalid state: " + m_state);
			break;
		case State.Invisible:			InvisibleStep();			break;
		case State.WaitLoadable:		WaitLoadableStep();			break;
		case State.WaitLoad:			WaitLoadStep();				break;
		case State.WaitReqDraw:			WaitReqDrawStep();			break;
		case State.Wait1stDraw:			Wait1stDrawStep();			break;
		case State.Showing:				ShowingStep();				break;
		case State.Idle:				IdleStep();					break;
		case State.Translation:			TranslationStep();			break;
		case State.Hiding:				HidingStep();				break;
		}
		
		// Without a model, lock-on, motion and drawing are skipped, because all of them read
		// m_model.
		if(m_model == null) return;
		
		// The lock-on angle is handed to m_motion before m_motion.Update runs, so it takes effect
		// in the same frame.
		UpdateFaceLockon();
		
		if(m_motion != null){
			m_motion.Update(m_model);
		}
		
		Draw();
	}
	
	protected virtual void OnApplicationPause(bool pause)
	{
		m_pausing = pause;
	}
	
#endregion

#region State steps
	
	// なにも表示してないステート = 未初期化
	private void InvisibleStep()
	{
	}
	
	// 今回要求されたモデルのロードを開始してよいタイミングを待つステート
	// ロードできそうになったらロードを開始してWaitLoadに移行する
	// 既にそのモデルが読み込み済みならWaitLoadに移行
	private void WaitLoadableStep()
	{
		// Err_Reject leaves the state unchanged, so the load is retried next frame. Err_NoRes
		// switches to the default fashion and retries with it next frame, so a missing fashion 5
		// becomes fashion 1. Any other result moves on to WaitLoad.
		L2dModelResource rsc = m_resources.GetResource(m_charaId, m_fashionId);
		if(rsc == null){
			L2dModelResources.LoadResult result = m_resources.Load(m_charaId, m_fashionId, m_modelResInfo.GetEntry(m_charaId, m_fashionId));
			if(result == L2dModelResources.LoadResult.Err_Reject) return;
			if(result == L2dModelResources.LoadResult.Err_NoRes){
				m_fashionId = GetDefaultFashionId();
				return;
			}
		}
		else if(rsc.IsUnuse()){
			// アンロードは遅延ロード可能なので、アンロード直後であれば再度使う
			rsc.UnuseToReady();
		}
		
		m_state = State.WaitLoad;
		return;
	}
	
	// モデル情報のロードを待つステート
	// モデルの読み込みが終了したらモデル等の初期化を実施してWaitReqDrawに移行する
	private void WaitLoadStep()
	{
		// Waits until the resource reports ready, then checks it for failure, binds its model,
		// places it at the current distance level and rebinds the motion object to it.
		L2dModelResource rsc = m_resources.GetResource(m_charaId, m_fashionId);
		if(rsc == null){
			DebugUtil.LogError("Resource must be exist!");
			m_state = State.Invisible;
			return;
		}
		
		// 読み込み微妙に終了するタイミングがずれるので毎フレーム待機しないとダメ
		// 返却直後はLoadingになっていない
		if(!rsc.IsReady()) return;
		
		string modelName = L2dDefinition.Constants.GetModelName(rsc.CharaId);
		string modelDir = "Live2d/Models/" + modelName + '/';

		// Failure is only tested once the resource is ready, because before that the flag is not
		// final.
		if(rsc.IsInvalid()){
			DebugUtil.LogError("change state Invisible because resource setup is failed.");
			m_state = State.Invisible;
			return;
		}
		
		m_model = rsc.Model;
		
		// Equal levels with weight 0 make GetTouchFieldVerticesST read m_distanceLv's config
		// directly instead of lerping.
		SaveLerpDistParam(m_distanceLv, m_distanceLv, 0);
		L2dModelConf.PosInfo posInfo = rsc.ModelConf.posInfo[(int)m_distanceLv];
		SetTexMatrix(posInfo.scale, posInfo.ofsX, posInfo.ofsY);
		
		// The motion object is released from the previous model before it is bound to the new one.
		m_motion.TermByModel();
		m_motion.InitByModel(modelDir, rsc.CharaId, rsc.FashionId, m_model);

		m_state = State.WaitReqDraw;
	}
	
	// モデル描画要求を待つステート
	// Wait1stDrawに移行する
	private void WaitReqDrawStep()
	{
		// This step and Wait1stDrawStep each use up exactly one frame, and IsBlockInterpret blocks
		// for both.
		m_state = State.Wait1stDraw;
	}
	
	// 1稼働分だけ待つことで、m_xxxがゲームスレッド側で初期化されるのを待つ
	// その後モデル不可視でIdleに移行する
	private void Wait1stDrawStep()
	{
		m_state = State.Idle;
	}
	
	// フェードインしているステート
	// フェードイン終了したらアイドル状態に移行する
	private void ShowingStep()
	{
		// The fade lasts 0.25 s, so 0.1 s after Show alpha is 0.4. When skipping, fadeSec is 0 and
		// any elapsed time gives an infinite ratio, which the >= 1 check clamps so the fade ends
		// at once.
		float fadeSec = !ScenarioCore.GetInstance().Skipping ? 0.25f : 0;
		float alpha = (Time.time - m_startFadeInSec) / fadeSec;
		if(alpha >= 1){
			alpha = 1;
			m_state = State.Idle;
		}
		// The first vertex colour is the base, so RGB is kept and only alpha changes.
		Color col = m_meshFilter.sharedMesh.colors[0];
		col.a = alpha;
		SetVerticesColor(col);
	}
	
	// モデルを常に描画している状態
	// 移動・フェードアウト・モデル・モーション変更などのイベントが発生したら適切なステートに移動させる	
	private void IdleStep()
	{
	}
	
	// モデルが移動中のステート
	// 完了したらアイドルに戻す
	private void TranslationStep()
	{
		// t is the elapsed fraction. With transSec 0.5 and 0.25 s elapsed, t is 0.5 and the
		// placement sits halfway between the two levels' configs.
		float t = (Time.time - m_startTransSec) / m_transSec;
		if(t >= 1){
			t = 1;
			m_state = State.Idle;
		}
		
		L2dDefinition.DistanceLv srcLv = m_oldDistanceLv;
		L2dDefinition.DistanceLv dstLv = m_distanceLv;
		SetDistanceLvWithWeight(srcLv, dstLv, t);
	}
	
	// モデルをフェードアウト中のステート
	private void HidingStep()
	{
		// If the resource has gone, the quad is hidden at once instead of fading.
		L2dModelResource rsc = m_resources.GetResource(m_charaId, m_fashionId);
		if(rsc == null){
			m_plane.renderer.enabled = false;
			m_state = State.Invisible;
			return;
		}

		// フェードアウト
		float fadeSec = !ScenarioCore.GetInstance().Skipping ? 0.25f : 0;
		// alpha here is the elapsed fraction, and the vertex alpha written is 1 minus it.
		float alpha = (Time.time - m_startFadeOutSec) / fadeSec;
		if(alpha >= 1){
			alpha = 1;
		}
		Color col = m_meshFilter.sharedMesh.colors[0];
		col.a = 1 - alpha;
		SetVerticesColor(col);

		
		// アンロードはロード中は出来ないので、ロード中は終了を待つ
		// ロード=読み込み微妙に終了するタイミングがずれるので毎フレーム待機しないとダメ
		if(!rsc.IsLoading() && alpha >= 1){
			m_plane.renderer.enabled = false;
			rsc.Unuse();
			m_state = State.Invisible;
		}
	}
	
#endregion

#region private methods

	/// <summary>
	/// Writes one colour to the quad's four vertex colours. A mesh with a different colour count is
	/// logged and left unchanged. Mesh.colors returns a copy, so a new array is assigned back, and
	/// as a sharedMesh the change reaches every renderer using it.
	/// </summary>
	public void SetVerticesColor(Color col)
	{
		int numVert = 4;
		if(m_meshFilter.sharedMesh.colors.Length != numVert){
			DebugUtil.LogError("Not equal num vertices: " + m_meshFilter.sharedMesh.colors.Length);
			return;
		}
		
		Color[] colors = new Color[numVert];
		for(int i=0; i<numVert; ++i){
			colors[i] = col;
		}
		m_meshFilter.sharedMesh.colors = colors;
	}
	
	public void SetFaceAngle(Vector2 angle, float weight)
	{
		m_motion.SetFaceAngle(angle, weight);
	}
	
	public void UnsetFaceAngle()
	{
		m_motion.UnsetFaceAngle();
	}
	
	public Vector2 GetFaceAngle()
	{
		return m_motion.GetFaceAngle(m_model);
	}
	
	/// <summary>
	/// Resets the ramp and spring velocity, then records the screen-space centre of the Eye touch
	/// field as the origin for target offsets. If the model has no Eye field, the previous centre
	/// stays in place.
	/// </summary>
	public void StartFaceLockon()
	{
		m_lockingOn = true;
		m_faceAngleWeight = 0;
		m_faceAngleVelocity = 0;
		m_lockonVelocity = new Vector2();
		
		var eyeFieldVerticesOrthCam = GetTouchFieldVerticesPointOnOrthoCam(L2dDefinition.TouchFieldKind.Eye);
		if(eyeFieldVerticesOrthCam == null) return;
		float sumX = 0, sumY = 0;
		for(int i=0; i<eyeFieldVerticesOrthCam.Length; ++i){
			Vector3 vec = Camera.main.WorldToScreenPoint(eyeFieldVerticesOrthCam[i]);
			sumX += vec.x;
			sumY += vec.y;
		}
		m_startEyeCenter = new Vector2(sumX / eyeFieldVerticesOrthCam.Length, sumY / eyeFieldVerticesOrthCam.Length);
	}
	
	public void SetFaceLockonTarget(Vector2 target)
	{
		m_lockonTgt = target;
	}
	
	/// <summary>
	/// A spring toward the target that fades in by weight. Offsets are divided by half the screen
	/// width: on an 800-pixel-wide screen, a target 200 pixels right of the eye centre gives x 0.5.
	/// Velocity gains dist*100*dt and is then damped by 0.00001^dt, about 0.825 per frame at 60
	/// fps, before cur is integrated and clamped to [-1,1].
	/// </summary>
	private void UpdateFaceLockon()
	{
		if(m_lockingOn){
			m_faceAngleVelocity += FACE_ANGLE_ACCEL;
			m_faceAngleWeight += m_faceAngleVelocity;
			if(m_faceAngleWeight > 1.0f) m_faceAngleWeight = 1.0f;
		}
		else{
			m_faceAngleVelocity = 0;
			m_faceAngleWeight -= FACE_ANGLE_DEC_VELOCITY;
			if(m_faceAngleWeight < 0) m_faceAngleWeight = 0;
		}
		
		// At weight 0 the face angle is left as EndFaceLockon unset it.
		if(m_faceAngleWeight <= 0) return;
		
		Vector2 tgt = new Vector2(m_lockonTgt.x, m_lockonTgt.y);
		
		Vector2 cur = GetFaceAngle();
		tgt -= m_startEyeCenter;
		tgt /= Screen.width * 0.5f;
		Vector2 dist = tgt - cur;
		float dt = Time.deltaTime;
		m_lockonVelocity += dist * 100 * dt; // 加速
		m_lockonVelocity *= Mathf.Pow(0.00001f, dt); // 減速
		
		cur += m_lockonVelocity * dt;
		cur.x = Mathf.Clamp(cur.x, -1, 1);
		cur.y = Mathf.Clamp(cur.y, -1, 1);
		
		SetFaceAngle(cur, m_faceAngleWeight);
	}
	
	/// <summary>
	/// UnsetFaceAngle runs once here, but UpdateFaceLockon keeps setting the angle with a shrinking
	/// weight until the weight reaches 0.
	/// </summary>
	public void EndFaceLockon()
	{
		m_lockingOn = false;
		UnsetFaceAngle();
	}
	
#endregion
	
	/// <summary>
	/// Runs from the scenario first-init handler. It builds fresh motion, resource-info and
	/// resource managers, gives the resources this component, and starts Invisible at the Far
	/// level.
	/// </summary>
	private void Init()
	{
		Live2D.init();
		m_active = true;
		m_charaId = -1;
		m_fashionId = -1;
		m_hasReqRandom.Clear();
		
		m_state = State.Invisible;
		m_model = null;
		m_motion = new L2dMotion();
		m_motion.Init();
		m_pausing = false;
		
		m_modelResInfo = new L2dModelResInfo();
		m_modelResInfo.Init();
		
		m_distanceLv = L2dDefinition.DistanceLv.Far;
		m_oldDistanceLv = m_distanceLv;
		m_startTransSec = 0;
		m_transSec = 0;
		m_startFadeInSec = 0;
		m_startFadeOutSec = 0;
		
		m_resources = new L2dModelResources();
		m_resources.Init(this);
	}
	
	/// <summary>
	/// Live2D is disposed first, then the helpers. If a model was bound, the quad's alpha is
	/// zeroed. m_active is left set, but the null m_modelResInfo makes Update return early.
	/// </summary>
	private void Term()
	{
		live2d.Live2D.dispose();

		if(m_modelResInfo != null){
			m_modelResInfo.Term();
			m_modelResInfo = null;
		}
		
		if(m_motion != null){
			m_motion.Term();
			m_motion = null;
		}
		if(m_model != null){
			SetVerticesColor(new Color(1,1,1,0));
			m_model = null;
		}
		
		if(m_resources != null){
			m_resources.Term();
			m_resources = null;
		}

		m_state = State.Invisible;
	}
	
	#region Draw models
	
	/// <summary>
	/// The model matrix is this object's localToWorld transform combined with the model-to-view
	/// matrix built by SetTexMatrix. update and draw run only while the quad's renderer is enabled.
	/// </summary>
	private void Draw()
	{
		if(!m_plane.renderer.enabled) return;
		
		if(m_model == null) return;
		
		// モデルをスクリーン座標系に変換する行列をかける
		m_model.setMatrix(m_mdl2ViewMtx.getMatrix4x4() * transform.localToWorldMatrix);

		m_model.update();
		m_model.draw();
	}
	#endregion
	
	#region Public interfaces
	
	/// <summary>
	/// Without a loaded model and config, only the level is recorded, and WaitLoadStep applies it
	/// later. A transSec of 0 or less places the model at once and sets Idle, which also ends any
	/// fade or transition in progress. Otherwise a Translation starts from the previous target
	/// level, not from the interpolated position.
	/// </summary>
	public void SetDistanceLv(L2dDefinition.DistanceLv distanceLv, float transSec)
	{
		L2dModelResource rsc = m_resources.GetResource(m_charaId, m_fashionId);
		if(m_model == null || rsc == null || rsc.ModelConf == null){
			m_distanceLv = distanceLv;
			return;
		}
		
		if(transSec <= 0){
			m_distanceLv = distanceLv;
			L2dModelConf.PosInfo posInfo = rsc.ModelConf.posInfo[(int)m_distanceLv];
			SaveLerpDistParam(distanceLv, distanceLv, 0);
			SetTexMatrix(posInfo.scale, posInfo.ofsX, posInfo.ofsY);
			m_state = State.Idle;
		}
		else{
			m_oldDistanceLv = m_distanceLv;
			m_distanceLv = distanceLv;
			m_startTransSec = Time.time;
			m_transSec = transSec;
			m_state = State.Translation;
		}
	}
	public L2dDefinition.DistanceLv GetDistanceLv(){ return m_distanceLv; }
	public bool IsFinishSetDistanceLv(){ return m_state != State.Translation; }

	/// <summary>
	/// Steps are capped at Num-1 upward and at 0 downward, and a capped call does nothing.
	/// </summary>
	public void IncDistanceLv(float sec)
	{
		if(m_distanceLv >= L2dDefinition.DistanceLv.Num-1) return;
		SetDistanceLv(m_distanceLv + 1, sec);
	}

	public void DecDistanceLv(float sec)
	{
		if(m_distanceLv <= 0) return;
		SetDistanceLv(m_distanceLv - 1, sec);
	}

	/// <summary>
	/// Lerps scale and offsets between two levels' configs. With scales 1.0 and 2.0 and weight
	/// 0.25, the scale is 1.25. Without a resource the identity placement (1, 0, 0) is returned.
	/// </summary>
	private void GetLerpPosInfo(L2dDefinition.DistanceLv a, L2dDefinition.DistanceLv b, float weight, out float scale, out float ofsX, out float ofsY)
	{
		scale = 1;
		ofsX = 0;
		ofsY = 0;
		
		L2dModelResource rsc = m_resources.GetResource(m_charaId, m_fashionId);
		if(rsc == null){
			DebugUtil.LogError("L2dModelResource is null");
			return;
		}
		
		L2dModelConf.PosInfo[] posInfo = rsc.ModelConf.posInfo;

		scale = Mathf.Lerp(posInfo[(int)a].scale, posInfo[(int)b].scale, weight);
		ofsX = Mathf.Lerp(posInfo[(int)a].ofsX, posInfo[(int)b].ofsX, weight);
		ofsY = Mathf.Lerp(posInfo[(int)a].ofsY, posInfo[(int)b].ofsY, weight);
	}
	
	private void SaveLerpDistParam(L2dDefinition.DistanceLv a, L2dDefinition.DistanceLv b, float weight)
	{
		m_savedDistLvA = a;
		m_savedDistLvB = b;
		m_savedDistWeight = weight;
	}
	
	public void SetDistanceLvWithWeight(L2dDefinition.DistanceLv srcDistLv, L2dDefinition.DistanceLv dstDistLv, float weight)
	{
		float scale, ofsX, ofsY;
		GetLerpPosInfo(srcDistLv, dstDistLv, weight, out scale, out ofsX, out ofsY);
		SaveLerpDistParam(srcDistLv, dstDistLv, weight);
		SetTexMatrix(scale, ofsX, ofsY);
	}
	
	/// <summary>
	/// Fits the canvas into the quad's aspect ratio. For a 1000x2000 canvas on a 2:1 quad, the quad
	/// is relatively wider, so height scale 0.001 maps the canvas height to 2 units. Width scale is
	/// 2/1000*0.5*1/2 = 0.0005 and x offset is -0.25, so x spans -0.25..0.25 and y runs from 1 down
	/// to -1.
	/// </summary>
	public void SetTexMatrix(float scale, float ofsX, float ofsY)
	{
		if(m_model == null) return;
		
		// 決め打ちで書かずにカメラの逆行列から計算する
		float mapWidthScale = transform.localScale.x;
		float mapHeightScale = transform.localScale.y;
		float canvasWidth = m_model.getCanvasWidth();
		float canvasHeight = m_model.getCanvasHeight();
		float mdl2AspectRatio = canvasWidth / canvasHeight;
		float mdlWidthScale;
		float mdlHeightScale;
		float mdlOfsX;
		float mdlOfsY;
		
		if(mapWidthScale / mapHeightScale > canvasWidth / canvasHeight){
			mdlWidthScale = 2f / canvasWidth * mdl2AspectRatio * mapHeightScale / mapWidthScale;
			mdlHeightScale = 2f / canvasHeight;
			mdlOfsX = 0.5f * canvasWidth * -mdlWidthScale;
			mdlOfsY = 1;
		}else{
			mdlWidthScale = 2f / canvasWidth;
			mdlHeightScale = 2f / canvasHeight / mdl2AspectRatio * mapWidthScale / mapHeightScale;
			mdlOfsX = -1;
			mdlOfsY = 0.5f * canvasHeight * mdlHeightScale;
		}
		
		// MultiplyVector ignores translation, so vec.y is the inverse projection's y scale. For an
		// orthographic camera that equals orthographicSize, the half height in world units. The
		// camera is looked up by name on every call.
		Matrix4x4 projInv = GameObject.Find("L2dCamera").camera.projectionMatrix.inverse;
		Vector3 vec = new Vector3(1, 1, 1);
		vec = projInv.MultiplyVector(vec);
		float screenSc = vec.y * 2 / 2; // ココが1 = 画面の上下を定義
		
		
		// Scale multiplies the fit offsets as well, so zoom stays centred, while the configured
		// offsets are scaled only by screenSc.
		scale = scale * screenSc;
		mdlWidthScale *= scale;
		mdlHeightScale *= scale;
		mdlOfsX *= scale;
		mdlOfsY *= scale;
		
		
		// Y scale is negated so canvas y, which grows downward, becomes upward in view space. The
		// last four values carry the translation.
		float[] mat = {
			mdlWidthScale,  0.0f,                  0.0f, 0.0f, // X表示
			0.0f,         - mdlHeightScale,        0.0f, 0.0f, // Y表示
			0.0f,           0.0f,             - 1.0f,    0.0f, // Z表示は固定っぽい
			mdlOfsX + ofsX * screenSc, mdlOfsY + ofsY * screenSc, 0.0f, 1.0f // X, Y, Z, ctrl
		};
		m_mdl2ViewMtx.setMatrix(mat);
	}
	
	#endregion
	
	#region モーション系

	// モーション・表情関連はL2dMotionプロキシに投げているだけ
	// 主にゲームスレッド向けコードに分かりやすく書いているだけ
	
	public void LoadMotion(int motionId){
		string modelName = L2dDefinition.Constants.GetModelName(m_charaId);
		string modelDir = "Live2d/Models/" + modelName + '/';
		m_motion.LoadMotion(modelDir, m_charaId, motionId);
	}
	
	public void SetIdleMotion(int motionId)
	{
		string modelName = L2dDefinition.Constants.GetModelName(m_charaId);
		string modelDir = "Live2d/Models/" + modelName + '/';
		m_motion.SetIdleMotion(modelDir, m_charaId, motionId, m_model);
	}
	
	public int GetIdleMotion()
	{
		return m_motion.GetIdleMotion();
	}
	
	public void SetOneShotMotion(int motionId)
	{
		string modelName = L2dDefinition.Constants.GetModelName(m_charaId);
		string modelDir = "Live2d/Models/" + modelName + '/';
		m_motion.SetOneShotMotion(modelDir, m_charaId, motionId, m_model, this);
	}
	
	public void SetEyeExpression(string exp)
	{
		m_motion.SetEyeExpression(exp, m_model);
	}
	
	public string GetEyeExpression()
	{
		return m_motion.GetEyeExpression();
	}
	
	public void SetMouthExpression(string exp)
	{
		m_motion.SetMouthExpression(exp, m_model);
	}
	
	public string GetMouthExpression()
	{
		return m_motion.GetMouthExpression();
	}
	
	public void SetEyeOpen(float eyeOpen)
	{
		m_motion.SetEyeOpen(eyeOpen);
	}
	
	public float GetEyeOpen()
	{
		return m_motion.GetEyeOpen();
	}
	
	public void SetCheekBrush(float cheekBrush)
	{
		m_motion.SetCheekBrush(cheekBrush);
	}
	
	public float GetCheekBrush()
	{
		return m_motion.GetCheekBrush();
	}
	
	public void SetMouthOpen(float mouthOpen)
	{
		m_motion.SetMouthOpen(mouthOpen);
	}
	
	public float GetMouthOpen()
	{
		return m_motion.GetMouthOpen();
	}
	
	/// <summary>
	/// Only Idle counts as shown, so this is false during fade-in, translation and fade-out.
	/// </summary>
	public bool IsShow()
	{
		return m_state == State.Idle;
	}

	#endregion
	
	#region タッチエリア(見に行ってからtransformをキャラの相対位置から固定のものに変える場合は要書き換え)
	/// <summary>
	/// Looks up the draw data by label and returns null if it is absent. Otherwise it pairs the
	/// flat x,y array of canvas-space points into vectors, and an odd trailing value is dropped by
	/// the integer division.
	/// </summary>
	public Vector2[] GetTouchFieldVertices(L2dDefinition.TouchFieldKind kind)
	{
		// コンテンツから呼び出されるので、現在はタッチ領域のローディングが完了しているか確認できない
		
		string labelName = L2dDefinition.Constants.TOUCH_FIELD_LABELS[(int)kind];
		int idx = m_model.getDrawDataIndex(labelName);
		if(idx < 0) return null;
		
		float[] points = m_model.getTransformedPoints(idx);
		int numPoint = points.Length / 2;
		Vector2[] pts = new Vector2[numPoint];
		for(int i=0; i<pts.Length; ++i){
			pts[i].x = points[i * 2];
			pts[i].y = points[i * 2 + 1];
		}
		return pts;
	}
	
	// GetTouchFieldVerticesの結果をスクリーン座標系変換した結果を返す
	public Vector2[] GetTouchFieldVerticesST(L2dDefinition.TouchFieldKind kind)
	{
		// Maps canvas points to 0..1 using the placement SetTexMatrix used. With a 1000x2000
		// canvas, scale 1 and offsets 0, x 500 maps to 0.5, x 1000 to 0.75, and y 0..2000 maps to
		// 0..1. ofsY is subtracted because the drawn matrix flips y.
		float canvasWidth = m_model.getCanvasWidth();
		float canvasHeight = m_model.getCanvasHeight();
		float mdl2AspectRatio = canvasWidth / canvasHeight;

		L2dModelResource rsc = m_resources.GetResource(m_charaId, m_fashionId);
		if(rsc == null){
			DebugUtil.LogError("L2dModelResource is null");
			return null;
		}
		
		float scale = 1;
		float ofsX = 0;
		float ofsY = 0;
		// The saved lerp is used only mid-transition. Otherwise the current level's config
		// applies.
		if(m_savedDistWeight > 0 && m_savedDistLvA != m_savedDistLvB){
			GetLerpPosInfo(m_savedDistLvA, m_savedDistLvB, m_savedDistWeight, out scale, out ofsX, out ofsY);
		}
		else{
			L2dModelConf.PosInfo posInfo = rsc.ModelConf.posInfo[(int)m_distanceLv];
			scale = posInfo.scale;
			ofsX = posInfo.ofsX;
			ofsY = posInfo.ofsY;
		}
		
		Vector2[] touchField = GetTouchFieldVertices(kind);
		if(touchField == null) return null;
		
		// canvasの縦横比を元に正規化したクリッピングを、scale,ofsX,ofsYの情報を元に行う
		for(int i=0; i<touchField.Length; ++i){
			touchField[i].x = ((touchField[i].x / canvasWidth * 2 - 1) * scale * mdl2AspectRatio + ofsX + 1) * 0.5f;
			touchField[i].y = ((touchField[i].y / canvasHeight * 2 - 1) * scale - ofsY + 1) * 0.5f;
		}
		return touchField;
	}

	// GetTouchFieldVerticesSTで内部変換した座標を正射影カメラのタッチレコグナイザ用に変換したもの
	public Vector2[] GetTouchFieldVerticesPointOnOrthoCam(L2dDefinition.TouchFieldKind kind)
	{
		Vector2[] touchField = GetTouchFieldVerticesST(kind);
		if(touchField == null){
			return null;
		}
		
		// x and y are both scaled by the half height, and y is flipped. With orthographicSize 5, x
		// 0.5 becomes 0, y 0 becomes 5 and y 1 becomes -5.
		float halfScreenHeight = Camera.main.orthographicSize; // 画面縦サイズの半分

		// Main Cameraは正射影しているので、画面の矩形に合わせて座標を変換する
		for(int i=0; i<touchField.Length; ++i){
			touchField[i].x = touchField[i].x * halfScreenHeight * 2 - halfScreenHeight;
			touchField[i].y = (touchField[i].y * halfScreenHeight * 2 - halfScreenHeight) * -1;
		}
		
		return touchField;
	}
	#endregion

	/// <summary>
	/// Skipped when a resource for the pair already exists. The load result is not checked, so a
	/// rejected request is simply dropped.
	/// </summary>
	public void PreLoadModel(int charaId, int fashionId){
		if(m_resources.GetResource(charaId, fashionId) != null) return;
		
		// 仕様的には何人分でもロードできるが、実質的に実装が1人分なのでそれ以上要求されても拒否する
		m_resources.Load(charaId, fashionId, m_modelResInfo.GetEntry(charaId, fashionId));
	}
	
	/// <summary>
	/// A random-category id resolves to one fashion per character, picked once and remembered. A
	/// picked id without an entry falls back to 1. Any other id without an entry also becomes the
	/// default, 1.
	/// </summary>
	private int FixFashionId(int charaId, int srcFashionId)
	{
		int category = L2dDefinition.Constants.GetRandomFashionCategory(srcFashionId);
		if(category != -1){
			if(!m_hasReqRandom.ContainsKey(charaId)){
				// 要求されているランダム生成の種類(コード上ではカテゴリと称している)が存在する場合は、その中から無作為に1つ出現させる
				L2dModelResInfo.Entry[] entriesInCategory = m_modelResInfo.GetEntriesInCategory(charaId, (L2dDefinition.FashionCategory)category);
				int chosenFashionId = entriesInCategory[UnityEngine.Random.Range(0,entriesInCategory.Length)].fashionId;
				if(m_modelResInfo.GetEntry(charaId, chosenFashionId) == null){
					chosenFashionId = 1; // 仕様は通常服に固定
				}
				m_hasReqRandom[charaId] = chosenFashionId;
			}
			return m_hasReqRandom[charaId];
		}

		// 未定義のIDが来た場合は、無条件で通常服に変更する
		if(m_modelResInfo.GetEntry(charaId, srcFashionId) == null) return GetDefaultFashionId();
		return srcFashionId;
	}

	public L2dModelResInfo ModelResInfo
	{
		get { return m_modelResInfo; }
	}
	
	private int GetDefaultFashionId()
	{
		return 1;
	}

	// 必要最低限だけ取ってきた
	public L2dDefinition.DistanceLv DistanceLv
	{
		get { return m_distanceLv; }
	}
	public int CharaId
	{
		get { return m_charaId; }
	}
	public int FashionId
	{
		get { return m_fashionId; }
	}

	#region 外部公開系

	/// <summary>
	/// Subscribes the static handlers, and DetachWorkerClass removes the same pair.
	/// </summary>
	public static void AttachWorkerClass(ScenarioCore core)
	{
		core.FirstInitHandler += ScenarioFirstInitHandler;
		core.EventHandler += ScenarioEventHandler;
	}
	
	public static void DetachWorkerClass(ScenarioCore core)
	{
		core.FirstInitHandler -= ScenarioFirstInitHandler;
		core.EventHandler -= ScenarioEventHandler;
	}

	/// <summary>
	/// Factory passed to RegisterWorker. It finds the component on the GameObject named
	/// "L2dModelController".
	/// </summary>
	static private IScenarioWorker GetInstance()
	{
		return GameObject.Find("L2dModelController").GetComponent<L2dModelController>();
	}

	public static L2dModelController GetRegisteredInstance()
	{
		return (L2dModelController)ScenarioCore.GetInstance().RegisterWorker(SCENARIO_WORKER_KEY, GetInstance);
	}
	static void ScenarioFirstInitHandler (ScenarioCore core)
	{
		GetRegisteredInstance().Init();
	}

	/// <summary>
	/// Each command resolves the registered instance and calls the matching object[] overload, and
	/// the returned worker is handed to the core. Commands not listed leave proc null, so no return
	/// worker is set.
	/// </summary>
	static void ScenarioEventHandler(ScenarioCore core, ScenarioDefinition.Command command, object[] args )
	{
		IScenarioWorker proc = null;
		switch(command){
		case ScenarioDefinition.Command.PreLoadModel:			proc = GetRegisteredInstance().PreLoadModel(args); break;
		case ScenarioDefinition.Command.SetModel:				proc = GetRegisteredInstance().SetModel(args); break;
		case ScenarioDefinition.Command.ShowModel:				proc = GetRegisteredInstance().Show(args); break;
		case ScenarioDefinition.Command.HideModel:				proc = GetRegisteredInstance().Hide(args); break;
		case ScenarioDefinition.Command.SetIdleMotion:			proc = GetRegisteredInstance().SetIdleMotion(args); break;
		case ScenarioDefinition.Command.SetOneShotMotion:		proc = GetRegisteredInstance().SetOneShotMotion(args); break;
		case ScenarioDefinition.Command.SetEyeExpression:		proc = GetRegisteredInstance().SetEyeExpression(args); break;
		case ScenarioDefinition.Command.SetMouthExpression:		proc = GetRegisteredInstance().SetMouthExpression(args); break;
		case ScenarioDefinition.Command.SetEyeOpen:				proc = GetRegisteredInstance().SetEyeOpen(args); break;
		case ScenarioDefinition.Command.SetCheekBrush:			proc = GetRegisteredInstance().SetCheekBrush(args); break;
		case ScenarioDefinition.Command.SetDistanceLv:			proc = GetRegisteredInstance().SetDistanceLv(args); break;
		}
		if(proc != null){
			core.SetRetValWorker(proc);
			return;
		}
	}

	/// <summary>
	/// Initialisation happens in ScenarioFirstInitHandler instead.
	/// </summary>
	public void InitAsScenarioWorker(ScenarioCore core)
	{
	}

	public void TermAsScenarioWorker()
	{
		Term();
	}

	/// <summary>
	/// Blocks the interpreter while model info loads, during the loading, fade and one-frame wait
	/// states, and while an idle or one-shot motion is loading.
	/// </summary>
	public bool IsBlockInterpret()
	{
		// モデルなどを使用したフレームは処理を止めるようにする
		if(m_modelResInfo.IsLoading()) return true;
		
		// update内のステートと対応する
		switch(m_state){
		case L2dModelController.State.WaitLoadable: return true;
		case L2dModelController.State.WaitLoad: return true;
		case L2dModelController.State.WaitReqDraw: return true;
		case L2dModelController.State.Wait1stDraw: return true;
		case L2dModelController.State.Showing: return true;
		case L2dModelController.State.Hiding: return true;
		default:
			break;
		}
		
		// 読み込みがIdle・1Shot共に完了したら、解放待ちのタイミングずれ以外停止しなくていいはず
		if(m_motion.IsLoadingIdle()) return true;
		if(m_motion.IsLoadingOneShot()) return true;

		return false;
	}
	
	public object GetRetValue()
	{
		return null;
	}
	
	#endregion
	#region シナリオ向けイベント口
	
	/// <summary>
	/// A conversion or fashion-fixing failure is logged and falls back to ids 0 and 0, which are
	/// still preloaded.
	/// </summary>
	public IScenarioWorker PreLoadModel(object[] args)
	{
		int charaId;
		int fashionId;
		try{
			charaId = (int)Convert.ChangeType(args[0], typeof(int));
			fashionId = (int)Convert.ChangeType(args[1], typeof(int));
			fashionId = FixFashionId(charaId, fashionId);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
			charaId = 0;
			fashionId = 0;
		}
		PreLoadModel(charaId, fashionId);
		return this;
	}

	/// <summary>
	/// There is no try block here, so conversion errors reach the caller. When the resolved
	/// resource is already in use, only the ids change. Otherwise the placement goes to Far at
	/// once, expressions and motion are reset, and the state is set to WaitLoadable, overriding the
	/// Idle that SetDistanceLv may have set.
	/// </summary>
	public IScenarioWorker SetModel(object[] args)
	{
		int charaId = (int)Convert.ChangeType(args[0], typeof(int));
		int fashionId = (int)Convert.ChangeType(args[1], typeof(int));
		fashionId = FixFashionId(charaId, fashionId);
		m_charaId = charaId;
		m_fashionId = fashionId;
		
		L2dModelResource rsc = m_resources.GetResource(charaId, fashionId);
		if(rsc != null){
			// キャッシュが効いてる場合はモデルがready steteになっていることが保証されているので、待機状態に遷移させない
			if(rsc.IsUse()) return this;
		}

		SetDistanceLv(L2dDefinition.DistanceLv.Far, 0);
		m_motion.ResetExpression();
		m_motion.ResetMotion();
		m_state = State.WaitLoadable;

		return this;
	}
	
	/// <summary>
	/// Returns without effect if no character is set, no resource exists, the resource is already
	/// in use or Use refuses it. Otherwise it starts the fade-in from alpha 0 with the renderer on.
	/// </summary>
	public IScenarioWorker Show(object[] args)
	{
		if(m_charaId <= 0) return this;
		
		L2dModelResource rsc = m_resources.GetResource(m_charaId, m_fashionId);
		if(rsc == null) return this;
		if(rsc.IsUse()) return this;
			
		if(!rsc.Use()) return this; // 使用件数制限に詰まっている
			
		m_startFadeInSec = Time.time;
		m_state = State.Showing;
		SetVerticesColor(new Color(1, 1, 1, 0));
		m_plane.renderer.enabled = true;

		return this;
	}
	/// <summary>
	/// Only needs a bound model. HidingStep performs the fade and releases the resource.
	/// </summary>
	public IScenarioWorker Hide(object[] args)
	{
		if(m_model == null) return this;
		
		// フェードアウトするだけで表示非表示は切り離せるはず
		m_startFadeOutSec = Time.time;
		
		m_state = State.Hiding;

		return this;
	}
	
	public IScenarioWorker SetIdleMotion(object[] args)
	{
		try{
			int motionId = (int)Convert.ChangeType(args[0], typeof(int));
			SetIdleMotion(motionId);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}
		return this;
	}
	
	public IScenarioWorker SetOneShotMotion(object[] args)
	{
		try{
			int motionId = (int)Convert.ChangeType(args[0], typeof(int)); // 面倒くさいので直接代入
			SetOneShotMotion(motionId);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}
		return this;
	}
	
	public IScenarioWorker SetEyeExpression(object[] args)
	{
		try{
			string exp = (string)Convert.ChangeType(args[0], typeof(string)); // 面倒くさいので直接代入
			SetEyeExpression(exp);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}
		return this;
	}
	
	public IScenarioWorker SetMouthExpression(object[] args)
	{
		try{
			string exp = (string)Convert.ChangeType(args[0], typeof(string)); // 面倒くさいので直接代入
			SetMouthExpression(exp);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}
		return this;
	}

	public IScenarioWorker SetEyeOpen(object[] args)
	{
		try{
			float eyeOpen = (float)Convert.ChangeType(args[0], typeof(float)); // 面倒くさいので直接代入
			SetEyeOpen(eyeOpen);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}
		return this;
	}
	
	public IScenarioWorker SetCheekBrush(object[] args)
	{
		try{
			float eyeOpen = (float)Convert.ChangeType(args[0], typeof(float)); // 面倒くさいので直接代入
			SetCheekBrush(eyeOpen);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}
		return this;
	}

	public IScenarioWorker SetDistanceLv(object[] args)
	{
		try{
			L2dDefinition.DistanceLv distanceLv = (L2dDefinition.DistanceLv)(int)Convert.ChangeType(args[0], typeof(int)); // 面倒くさいので直接代入
			// With one argument sec becomes -1, which SetDistanceLv treats as an immediate change.
			float sec = args.Length < 2 ? -1 : (float)Convert.ChangeType(args[1], typeof(float));
			SetDistanceLv(distanceLv, sec);
		}
		catch(Exception e){
			DebugUtil.LogError(e.Message);
			DebugUtil.LogError(e.StackTrace);
		}
		return this;
	}
		
	#endregion
}
