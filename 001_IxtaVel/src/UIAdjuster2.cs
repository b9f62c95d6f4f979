using UnityEngine;

// シーン上に配置されているUI系オブジェクトの調整をするスクリプト。
// シーン上に配置する必要があります。またシーンの最初のフレームで
// オブジェクトのスケール調整をしています。
// カメラのsize及びx座標を変更したら再度実行してください。
// 解像度ごとの調整をしたい場合は別途実装してください。
[ExecuteInEditMode()]
public class UIAdjuster2 : MonoBehaviour {
	private float m_defaultOrthoSize = 0;
	// Use this for initialization
	void Start () {
		// The default size is taken from the current camera, so the ratio is always 1 and the
		// scale starts at 1.
		m_defaultOrthoSize = Camera.main.orthographicSize;
		float scaleOffset = m_defaultOrthoSize/Camera.main.orthographicSize;
		this.transform.localScale = new Vector3(1/scaleOffset, 1/scaleOffset, 1);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
