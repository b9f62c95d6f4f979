/*
 * Shows a spinning icon while holding a lock on the shared InputManager, and hides it while
 * releasing that lock. Show and Hide are paired through m_isLocked, so repeated calls to either
 * lock or unlock at most once. While the object is active, the PackedSprite found in Start turns
 * on every fixed step.
 */
using UnityEngine;

public class AccessIcon : MonoBehaviour {
    /// <summary>
    /// 表示中の画像.
    /// </summary>
    private PackedSprite m_spImage = null;
	
    /// <summary>
    /// 入力ロック中フラグ.
    /// </summary>
    private bool m_isLocked = false;
	
    /// <summary>
    /// 入力マネージャ.
    /// </summary>
    private InputManager m_input = null;
	
    /// <summary>
    /// 表示状態であるか.
    /// </summary>
    public bool IsVisible { get { return gameObject.activeInHierarchy; } }
	
    /// <summary>
    /// 入力マネージャ.
    /// </summary>
    private InputManager InputMgr {
        get { 
            // The scene search by name runs only until a component has been cached; after that the
            // stored reference is returned.
            if (m_input == null) {
                m_input = GameObject.Find("InputManager").GetComponent<InputManager>();
            }
            return m_input;
        }
    }
	
    // ------------------------------------------------------------------------
    // Public Method
    // ------------------------------------------------------------------------
    /// <summary>
    /// 関連画像を描画させます.
    /// </summary>
    public void Show() {
        // 非アクティブの場合にスクリプトが不都合を起こすため、アクティブにしてからロックする.
        if (!gameObject.activeInHierarchy) {
            gameObject.SetActive(true);
        }
		
        // アクセスアイコンの入力を検知するため、一時的に入力ロック.
        if (!m_isLocked) {
            InputMgr.Lock();
            m_isLocked = true;
        }
    }
	
    /// <summary>
    /// 関連画像を非表示にさせます.
    /// </summary>
    public void Hide() {
        // 非表示にする.
        if (gameObject.activeInHierarchy) {
            gameObject.SetActive(false);
        }
		
        // ロック中ならロックを解除する.
        if (m_isLocked) {
            InputMgr.Unlock();
            m_isLocked = false;
        }
    }

    // ------------------------------------------------------------------------
    // Unity Event Method
    // ------------------------------------------------------------------------
    void Start () {
        m_spImage = GetComponentInChildren<PackedSprite>();
    }
	
    void FixedUpdate () {
        // Turns -2 degrees about local Z per fixed step, so at 50 fixed steps a second the icon
        // turns 100 degrees a second. The rotation stops while the object is inactive, because
        // FixedUpdate does not run then.
        m_spImage.transform.localRotation *= Quaternion.AngleAxis(-2, Vector3.forward);
    }
}
