/*
 * Tracks the first screen touch and decides whether it began inside a four-corner area, then
 * reports that touch as a trigger, a hold or a release. QueryTouch is meant to run once per frame
 * with the area's corners. Each frame it converts the touch to world space. Only a touch that
 * begins inside the area sets m_touchStart; the hold and release events can fire only after that.
 * All three events are cleared at the end of every QueryTouch call, so listeners must subscribe
 * again before each call.
 */
using UnityEngine;

public class SkinshipCollider {
	public delegate void OnTouchTriggerDelegate(SkinshipCollider collider);	
	public event OnTouchTriggerDelegate OnTouchTriggerHandler;

	public delegate void OnTouchHoldDelegate(SkinshipCollider collider);
	public event OnTouchHoldDelegate OnTouchHoldHandler;

	public delegate void OnTouchReleaseDelegate(SkinshipCollider collider);
	public event OnTouchReleaseDelegate OnTouchReleaseHandler;
	
	public Vector2 Position {
		get {
			return new Vector2(m_latestTouchPos.x, m_latestTouchPos.y);
		}
	}
	
	//--------------------------------------------------------------------
	// public.
	//--------------------------------------------------------------------
	
	// init.
	public void Init() {
		m_touchStart = false;
	}
	
	// query touch.
	public void QueryTouch(Vector2[] points) {
		// update latest touch position.
		if (Input.touchCount >0 ) {
			Touch t = Input.GetTouch(0);
			// Only touch 0 is read. It is projected at near-clip depth, and the stored z is
			// dropped wherever the position is used as a Vector2.
			m_latestTouchPos = Camera.main.ScreenToWorldPoint(new Vector3(t.position.x, t.position.y, Camera.main.nearClipPlane));
		}
		// check now trigger.
		if (!m_touchStart) {
			if (Input.touchCount > 0) {
				// tap check.
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					OnTouch_Trigger((Vector2)m_latestTouchPos, points);
				}
			}
		}
		else {
			// check now released.
			if (Input.touchCount <= 0) { 
				OnTouch_Release((Vector2)m_latestTouchPos, points);
			}
			// touch continue.
			else {
				// Hold fires on every frame the finger stays down after a trigger, even if it has
				// slid outside the area.
				OnTouch_Press((Vector2)m_latestTouchPos, points);
			}
		}

		// clear delegate.
		OnTouchTriggerHandler = null;
		OnTouchHoldHandler = null;
		OnTouchReleaseHandler = null;
	}
	
	//--------------------------------------------------------------------
	// privates.
	//--------------------------------------------------------------------
	
	private bool m_touchStart;
	private Vector3 m_latestTouchPos;

	// on Touch Trigger.
	private void OnTouch_Trigger(Vector2 touchPos, Vector2[] points) {
		// check contains.
		bool is_contain = Contains(touchPos, points);
		if (is_contain) {
			// touch action.
			m_touchStart = true;

			// call trigger delegation.
			if (OnTouchTriggerHandler != null) {
				OnTouchTriggerHandler(this);
			}
		}
	}

	// on Touch press.
	private void OnTouch_Press(Vector2 touchPos, Vector2[] points) {
		// call touch delegation.
		if (OnTouchHoldHandler != null) {
			OnTouchHoldHandler(this);
		}
	}
	
	// on Touch Release.
	private void OnTouch_Release(Vector2 touchPos, Vector2[] points) {
		// call release delegation.
		if (OnTouchReleaseHandler != null) {
			OnTouchReleaseHandler(this);
		}

		m_touchStart = false;
	}

	// containment determination.
	public bool Contains(Vector2 touchPos, Vector2[] points) {
		// Any other corner count is logged and treated as outside.
		if (points.Length != 4) {
			DebugUtil.LogError("Invalid num points: " + points.Length);
			return false;
		}
		
		bool inside = true;   //内外判定が確定しない場合の初期値をtrueにしておく
		// A point is inside a convex quad when it lies on the same side of every edge. Example:
		// for the square (0,0),(1,0),(1,1),(0,1), the point (0.5,0.5) gives 0.5 for both pre and
		// the first edge. The point (2,0.5) gives pre 2, but the edge (1,0)->(1,1) gives -1, so it
		// is rejected.
		float pre = CrossProductsZ(points[0] - points[3], touchPos - points[3]);  //始点-終点、始点-判定点の二つのベクトルの外積のz成分
		
		for(int i = 0; i < (4 - 1); i++){
			//残りの全ての点に対して同様に二つのベクトルを作成、外積のz成分が全て同符号なら収まってるはず
			float next = CrossProductsZ(points[i+1] - points[i], touchPos - points[i]);
			
			// Each edge is compared with the closing edge, not with the previous one. A zero
			// product, from a point on an edge line, never rejects the point.
			if(pre * next < 0){   //外積の値が異なればループを抜ける
				inside = false;
				break;
			}
		}
		
		return inside;
	}	

	// z calculate.
	private float CrossProductsZ(Vector2 vec0, Vector2 vec1) {
		return vec0.x * vec1.y - vec0.y * vec1.x;
	}
}
