/*
 * Drives the restaurant map camera from touch input. Start finds the InputManager and Map objects,
 * waits for the map to be ready, then sets up a MapCamera from the main camera's current view.
 * Update skips frames while paused or fading and otherwise calls onUpdate, which Awake sets to
 * updateOnTouch. The public camera methods fix the target height and need mapCamera, which exists
 * only after Start's wait ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// レストランタッチ操作クラス.
/// </summary>
public class RestaurantTouchPanel : MonoBehaviour
{
	private const bool targetingFace = false;

	//----------------------------------------------
	// 定数
	//----------------------------------------------
	private const float SIZE_MIN = 3f;			// 　矩形描画サイズ
	private const float SIZE_MAX = 6f;			// 　矩形描画サイズ

	/// <summary>
	/// updateTargetMove scales this by deltaTime, so it is a per-second cap: at 0.02 s per frame
	/// the camera moves at most 0.6 units.
	/// </summary>
	private const float CameraSpeedLimit = 30f;			// ﾀｰｹﾞｯﾄﾓｰﾄﾞ時のｶﾒﾗ移動制限速度

	//----------------------------------------------
	// 変数
	//---------------------------------------------
	private InputManager	m_InputManager;					// タッチ管理

	private IsometricMap	m_Map;

	private MapSystem.MapCamera mapCamera;

	private bool			m_bPause;

	//------------------------------
	// ターゲットポイント移動制限
	//-----------------------------
	private Vector3?		m_moveCameraTo;		// 移動後座標
	/// <summary>
	/// A non-null value means a return trip is pending: after the move ends, CheckTargetMoveTimer
	/// makes this point the new destination.
	/// </summary>
	private Vector3?		m_moveCameraFrom;	// 移動前座標
	private float			m_fMoveTimer;		// 移動タイマ

	//------------------------------
	// メソッド
	//------------------------------
	private System.Action onUpdate;
	private float TargetHeight { get { return 0.8f; } }

	/// <summary>
	/// 通常カメラを開始する.
	/// </summary>
	/// <param name="position">マップ座標</param>
	public void StartNormalCamera(Vector3 position)
	{
		// In debug builds only, logs a position whose rounded grid cell lies off the map, but the
		// camera still starts there.
		if (Debug.isDebugBuild) {
			int gz = MathUtil.FloatToNearestInt(position.z);
			int gx = MathUtil.FloatToNearestInt(position.x);
			if (gz < 0 || gz >= m_Map.NumGridsX || gx < 0 || gx >= m_Map.NumGridsY) {
				DebugUtil.LogError(string.Format("invalid position. ({0}, {1})", gz, gx));
			}
		}
		position.y = TargetHeight;
		mapCamera.Start(position, 5.3333335f);
	}

	/**
	 * 初期化関数
	 */
	void Awake()
	{
		// 初期化
		onUpdate = updateOnTouch;
	}

	/*!
	 * 開始処理
	 */
	System.Collections.IEnumerator Start ()
	{
		cameraInit();
		
		// inputManager を使用　
		GameObject		inputManager = GameObject.Find("InputManager");
		m_InputManager = inputManager.GetComponent<InputManager>();

		// IsometricManager を使用　
		GameObject		mapManager = GameObject.Find("Map");
		m_Map = mapManager.GetComponent<IsometricMap>();

		while (!m_Map.ReadyToUse) {
			yield return 0;
		}

		mapCamera = new MapSystem.MapCamera(m_Map);
		mapCamera.NearFarMargin = 16f;
		mapCamera.VirtualScreenAspect = UIAdjuster.Aspect;
		mapCamera.MinOrthographicSize = 3f;
		// These are the reciprocals of the UI height fractions: 1/0.375 ≈ 2.67 for the header and
		// 1/0.171875 ≈ 5.82 for the footer.
		mapCamera.HeaderAspect = 1.0f / 0.375f;	// iPhone で 1.0 上のUIが占める縦幅
		mapCamera.FooterAspect = 1.0f / 0.1718750f;	// iPhone で 1.0 下のUIが占める縦幅
		mapCamera.Start(Camera.main.transform.localPosition, Camera.main.orthographicSize);
	}
	
	/*!
	 * 毎フレーム呼び出し
	*/
	void Update ()
	{
		if (!m_Map.ReadyToUse) {
			return;
		}

		if (RestaurantManager.IsPaused){
			return ;
		}

		if (Fade.IsFading() || m_bPause) {
			return ;
		}
		
		onUpdate.Invoke();
	}
	
	public void Pause(bool enable)
	{
		m_bPause = enable;
	}

	public void ReturnToNormalCameraImmediately()
	{
		mapCamera.ReturnToNormalCameraImmediately();
	}

	public void SetCameraMoveTo(Vector3 moveto, float targetingTime)
	{
		moveto.y = TargetHeight;
		// Lerp gives 5.3333 + (3 − 5.3333) × 0.6 ≈ 3.93, a zoom 60% of the way from the normal
		// size toward 3.
		float orthoSize = Mathf.Lerp(5.3333335f, 3f, 0.6f);
		mapCamera.StartTargeting(moveto, orthoSize, targetingTime);
	}
	
	//-------------------------------
	// カメラ関係
	//-------------------------------
	/*!
	 * カメラ初期化
	 */
	private void cameraInit ()
	{
	}

	/*!
	 * カメラ解放
	 */
	private void cameraTerm ()
	{
	}
	
	private void updateOnTouch()
	{
		List<MapSystem.Touch> touches = new List<MapSystem.Touch>();
		// Touches are dropped while a pointer is over UI or input is locked. mapCamera still
		// updates, with an empty array and the mouse position.
		if (!m_InputManager.DidAnyPointerHitUI() && !m_InputManager.IsLocked()) {
	 		for (int i = 0; i < Input.touchCount; ++i) {
				Touch touch = Input.touches [i];
		        MapSystem.Touch t = new MapSystem.Touch(touch.position);
				t.phase = touch.phase;
				touches.Add(t);
			}
		}
		mapCamera.VirtualScreenAspect = UIAdjuster.Aspect;
		mapCamera.Update(touches.ToArray(), Input.mousePosition, 0f);
	}

	private void updateTargetMove(float deltaTime)
	{
		Vector3 rayTargetMousePos = new Vector3(Screen.width * 0.5f, Screen.height * 0.4f, 0.0f);//mapcamera側から対象とする座標であればどこでもよい
		Ray _rayTargetMousePos = Camera.main.ScreenPointToRay(rayTargetMousePos);
		// When direction.y <= 0, intersects the ray through the point at half width and 40% height
		// with the y = 0 plane, as origin + (−origin.y / direction.y) × direction.
		if (_rayTargetMousePos.direction.y <= 0.0f) {//交点取得
			float t = _rayTargetMousePos.direction.y;
			float t2 =  -_rayTargetMousePos.origin.y;
			Vector3 targetPoint = _rayTargetMousePos.origin + (t2 / t) * _rayTargetMousePos.direction;//交点
		
			// Needs m_moveCameraTo to be set. y is zeroed so only the horizontal gap counts: for
			// example, a 2-unit gap with a 0.6 limit is cut to 0.6.
			Vector3 toTagPos = m_moveCameraTo.Value - targetPoint;
			toTagPos.y = 0f;
			float speed = toTagPos.magnitude;
			float speedLimit = CameraSpeedLimit * deltaTime;
			if (speed > speedLimit) {
				toTagPos *= speedLimit / speed;
			} else {
				m_moveCameraTo = null;
				
				if (m_moveCameraFrom != null) {
					m_fMoveTimer = RestaurantWork.Instance.getNPCParamSimple(IxtaVel.NPC_PARAM_SIMPLE_KIND.NPSK_MESSAGE_DISPLAY_TIME) + 1.0f;
				}
			}
				
			Camera.main.transform.position += toTagPos;
		}
	}

	private bool CheckTargetMoveTimer()
	{
		if (m_moveCameraFrom == null) {
			return false;
		}
		m_fMoveTimer -= Time.deltaTime;

		// Fires once: the stored start point becomes the destination and is then cleared, so later
		// calls return false.
		if (m_fMoveTimer <= 0) {
			m_fMoveTimer = 0f;
			m_moveCameraTo = m_moveCameraFrom;
			m_moveCameraFrom = null;
			return true;
		}
		return false;
	}

	private static Vector3 IntersectionRayZXPlane(Ray ray)
	{
		Vector3 o = ray.origin;
		Vector3 p = ray.direction;
		// For example, origin y = 10 and direction y = −0.5 give t = 20, the point where the ray
		// reaches y = 0.
		float t = -o.y / p.y;	// y == 0.0 を出すのに必要なパラメタ t = -o.y / p.y
		return ray.GetPoint(t);
	}
}
