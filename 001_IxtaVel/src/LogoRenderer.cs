/*
 * Shows a boot logo as a textured quad in front of the main camera. Start builds the quad, gives
 * it a 2:3 shape sized from the screen, and asks the shared ResourceManager to load the texture.
 * Update polls that load each frame until it can put the texture on the material. IsReady and
 * Enable are what the boot scene's logo sequence calls.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class LogoRenderer : MonoBehaviour
{
	private const string DEFAULT_BG		= "Textures/Managed/bootlogo_ktg";

// --- 変数 ---
	private string m_TextureName;
	
	private ResourceManager m_resourceManager;	//	リソースマネージャ

    private Texture2D m_Texture;	            //	テクスチャ
	private int m_nHandle;		                //	リソースハンドル
	private bool m_bReady;		                //	準備完了

	// --- 関数 ---
    void ReplaceVertices()
    {
        Mesh quad = GraphicsUtility.CreateUnitQuadrangle();

        MeshFilter filter = (MeshFilter) (GetComponent("MeshFilter"));
        filter.sharedMesh = quad;
        filter.sharedMesh.name = "ReplacedMesh";
    }

	void Awake()
	{
        renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
	    // Queue 2001 draws the logo just after Unity's default Geometry queue of 2000.
	    renderer.sharedMaterial.renderQueue = 2001;   
	}
	
	//	初期化
	void Start()
	{
        ReplaceVertices();

		float width = Camera.main.orthographicSize * 2f;	//	カメラの縦幅を取得

  		//	表示サイズを調整
		float logicalHeight = 2f / 3f * Screen.height;		//	論理的な高さは画面高さの2/3
		float logicalWidth = Screen.width;		//	論理的な幅は画面幅
		// Example with orthographic size 1: a 1920×1080 screen gives a logical height of 720,
		// which is below 1920, so width is 2 × 720/1080 ≈ 1.33 and height 2, the full camera
		// height. A 1080×1920 screen keeps a logical width of 1080, giving 1.125 by about 1.69.
		if (logicalHeight < Screen.width) {
			logicalWidth = logicalHeight;
		}
		width *= logicalWidth / Screen.height;

        float scaleY = width / 2f * 3f;
        this.transform.localScale = new Vector3(width,scaleY, 1);
		
		//	リソースマネージャ取得
		m_resourceManager = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
		
		//	テクスチャ削除
		m_Texture = null;
		
		//	テクスチャ読み込みの開始
		if(string.IsNullOrEmpty(m_TextureName))
			m_TextureName = DEFAULT_BG;
        m_nHandle = m_resourceManager.Load(m_TextureName, true);
		// A zero handle means the load was not started. Update then returns early every frame and
		// IsReady never becomes true.
		if (m_nHandle == 0)
		{	//	読み込み失敗
			return;
		}
	}
	
	//	テクスチャの更新
	void Update()
	{
		if(m_bReady == true)
		{	//	テクスチャ準備完了
			return;
		}
		if (m_nHandle == 0)
		{	//	ハンドル取得失敗
			return;
		}
	// --- テクスチャ転送 ------------------
		if (m_resourceManager.IsDone(m_TextureName) == false)
		{	//	テクスチャ読み込み未完了
			return;
		}
		//	転送完了
		m_bReady = true;
		
		//	テクスチャ取得
		m_Texture = (Texture2D)m_resourceManager.GetObject(m_TextureName);
		if(m_Texture == null)
		{	//	テクスチャ取得失敗
			return;
		}
		
		//	マテリアルにテクスチャ転送
		renderer.sharedMaterial.mainTexture = m_Texture;	
	}
	
	//	描画前作業
	void LateUpdate()
	{
		// --- 深度調整 ------------------
		//	カメラのニアクリップとファークリップの中間にロゴテクスチャを置く
		float z_value = Mathf.Lerp(Camera.main.nearClipPlane, Camera.main.farClipPlane, 0.5f);
		// Repeated every frame, so the quad follows any change to the main camera's clip planes.
		transform.localPosition = new Vector3(0, 0, z_value);
	}
	
	//	破棄
	void OnDestroy()
	{
		// --- テクスチャ削除 ------------
		m_resourceManager.Unload(m_TextureName);
	}

	//	準備完了フラグ
	public bool IsReady()
	{
		return(m_bReady);
	}
	
	//	表示フラグの変更
	public void Enable(bool enable)
	{	//	描画ON/OFF
		renderer.enabled = enable;
	}
}
