/*
 * Draws a background plane behind the scene. Awake gives it its own material with a low render
 * queue and pushes it back along local z, and LateUpdate scales it to the main camera's
 * orthographic height every frame. On the first Update after Start, SetTexture picks the texture.
 * The name "none" builds a one-pixel texture of m_bgColor at once. Any other name, or DEFAULT_BG
 * when the name is empty, is loaded through the ResourceManager and polled each frame until it is
 * done. IsReady reports when that process has finished, and UpdateTexture releases the texture and
 * clears the flags so the next Update picks again.
 */
using UnityEngine;

/// <summary>
/// パレットゲーム専用の動的背景生成.<br/>
/// （パレットゲーム以外では UnitBg 使用）
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BackgroundRenderer : UnitPlaneController
{
    /// <summary>テクスチャが未設定の時にチョイスされる疑似テクスチャ.</summary>
    private const string DEFAULT_BG =  "Textures/Restaurant_BG_001";

    /// <summary>
    /// 背景テクスチャ名.
    /// </summary>
    [SerializeField]
    public string m_TextureName;

    /// <summary>
    /// 背景画像読み込み前の背景色.
    /// </summary>
    [SerializeField]
    public Color m_bgColor;

    /// <summary>リソースマネージャへの参照.</summary>
    private ResourceManager m_resourceManager;

    /// <summary>生成されたテクスチャ.</summary>
    private Texture2D m_Texture = null;

    /// <summary>リソースマネージャから取得したハンドル.</summary>
    private int m_nHandle = 0;

    /// <summary>
    /// テクスチャの生成フラグ.<br/>
    /// trueならば、テクスチャの生成は終了している.
    /// </summary>
    private bool m_bReady = false;

    /// <summary>テクスチャのプロパティセットフラグ.</summary>
    private bool m_bSetTex = false;

    /// <summary>
    /// 非同期読込が終わっているかをチェックする
    /// </summary>
    public bool IsReady()
    {
        return m_bReady;
    }

    /// <summary>
    /// 背景描画を有効化/無効化する.
    /// </summary>
    /// <param name="enable">背景描画ON：true OFF：false</param>
    public void Enable(bool enable)
    {
        renderer.enabled = enable;
    }

    /// <summary>
    /// 背景の色を変更する.
    /// </summary>
    /// <param name="color">色</param>
    public void SetColor(Color color)
    {
        // Only read when SetTexture builds the one-pixel texture, so the new color shows only once
        // SetTexture runs again, for example after UpdateTexture.
        m_bgColor = color;
    }

	/// <summary>
	/// 初期化.
	/// </summary>
    private void Awake()
    {
		// 描画をカスタマイズする
		renderer.sharedMaterial = new Material( Shader.Find("Custom/UnlitTextureZWriteOff"));
		// 描画キューを背景として指定
	    renderer.sharedMaterial.renderQueue = 1000;
		// パレットは背景とキャラクターだけで成立するので、手前を 2D レイヤーが来るように後方に配置する
		float layerLocalZ_rq_back = 16f;
	    // Queue 1000 comes before Unity's opaque geometry queue (2000), so this plane is drawn
	    // first; the local z of 16 keeps it behind content placed nearer.
	    transform.localPosition = new Vector3(0f,0f,layerLocalZ_rq_back);
    }

    /// <summary>
    /// 初期処理.
    /// </summary>
    protected override void Start()
    {
        base.Start();	// 継承元の初期化

        // Start runs before the first Update, so the manager is found before SetTexture needs it;
        // the lookup expects a scene object named ResourceManager.
        m_resourceManager = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
        m_Texture = null;
    }
    
    /// <summary>
    /// フレーム更新.
    /// </summary>
    private void Update()
    {
        if (!m_bSetTex)
        {
            SetTexture();
            m_bSetTex = true;
        }

        if (m_bReady)
            return;

        // Zero here means Load returned no handle, and nothing more is tried until UpdateTexture
        // resets the flags.
        if (m_nHandle == 0)
            return;

        if (m_resourceManager.IsDone(m_nHandle) == false)
            return;

        if (m_Texture == null)
        {
            // テクチャの取得
	        m_Texture = (Texture2D)m_resourceManager.GetObject(m_nHandle);
            // If the object is not yet a texture, m_bReady stays false and the fetch is tried
            // again next frame.
            if (m_Texture == null)
                return;

            renderer.sharedMaterial.mainTexture = m_Texture;
        }

        m_bReady = true;
    }

    /// <summary>
    /// 背景のスケール調整.
    /// </summary>
    private void LateUpdate()
    {
		// An orthographic view is 2 × orthographicSize units tall, so size 5 gives a 10 by 10
		// scale.
		float backSize = 2f * Camera.main.orthographicSize;
		transform.localScale = new Vector3(backSize,backSize,1f);
    }

	/// <summary>
	/// 初期化処理で使った生成物を削除する
	/// </summary>
	private void OnDestroy()
	{
		ReleaseTexture();
	}

    /// <summary>
    /// 背景へのテクスチャ設定.
    /// </summary>
    private void SetTexture()
    {
        if (m_TextureName == "none")
        {
            m_Texture = new Texture2D(1, 1);
            m_Texture.SetPixel(0, 0, m_bgColor);
            m_Texture.Apply();
            
            renderer.sharedMaterial.mainTexture = m_Texture;
            
            m_bReady = true;
        }
        else
        {
            if( string.IsNullOrEmpty(m_TextureName) )
            {
                m_TextureName = DEFAULT_BG;
            }
            
            m_nHandle = m_resourceManager.Load( m_TextureName, true );
            if( m_nHandle == 0 )
            {
                return;
            }
        }
    }

    /// <summary>
    /// テクスチャのリリース.
    /// </summary>
    private void ReleaseTexture()
    {
        // A texture obtained through a handle is given back with Unload; only the one-pixel
        // texture made in SetTexture is destroyed here.
        if( m_nHandle != 0 )
        {
            m_resourceManager.Unload( m_nHandle );
        }
        else if( m_Texture != null )
        {
            Destroy(m_Texture);
        }

        m_nHandle = 0;
        m_Texture = null;
        m_bReady = false;
        // Clearing m_bSetTex makes the next Update call SetTexture again with whatever name and
        // color are set by then.
        m_bSetTex = false;
    }

    /// <summary>
    /// 指定色でテクスチャの更新.
    /// </summary>
    /// <param name="bgColor">背景色.</param>
    /// <param name="texName">仮テクスチャ名.</param>
    public void UpdateTexture( Color bgColor, string texName="none" )
    {
        ReleaseTexture();
        m_bgColor = bgColor;
        m_TextureName = texName;
    }
}
