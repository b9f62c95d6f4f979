/*
 * Draws a horizontal bar as a flat mesh whose length follows a progress value. Start builds a
 * one-pixel texture and a material from the Unlit/Transparent shader in m_color, derives the bar
 * width from the screen size, then calls CreateMesh, which installs the quad, sets the starting
 * scale and places the bar. Each frame, Update hides the renderer at zero progress and otherwise
 * stretches the x scale in proportion to progress, so the bar's length is driven entirely through
 * localScale.
 */
using UnityEngine;

/// <summary>
/// メッシュによる水平方向のプログレスバー
/// </summary>
[RequireComponent(typeof(MeshRenderer))] [RequireComponent(typeof(MeshFilter))]
public class ProgressBar : MonoBehaviour
{
	[SerializeField]
	private float m_fProgress;
	
	[SerializeField]
	private float m_fBarWidth;
	
	[SerializeField]
	private Color m_color;
	
	private Texture2D m_tex;
	
	[SerializeField]
	private bool m_base;
	
	[SerializeField]
	private Vector3 m_positionOffset;
	
	[SerializeField]
	private bool m_calcLocalPos = true;
	
	[SerializeField]
	private bool m_calcLocalPosY = true;
	
	[SerializeField]
	private bool m_calcBarWidth = true;
	
	[SerializeField]
	private float m_fBarHeight = 10.0f;

	private const float MAX_BAR_WIDTH = 512.0f;
	
	//=========================================================================
	/// <summary>プログレスバーの表示度を指定する</summary>
	/// <value>The progress.</value>
	public float Progress
	{
		get { return m_fProgress; }
		// The setter stores the value as given; only AddProgress clamps to [0, 1].
		set { m_fProgress = value; }
	}

	/// <summary>表示度に値を加算する</summary>
	/// <param name="add">追加する値</param>
	public void AddProgress(float add)
	{
		m_fProgress = Mathf.Clamp(m_fProgress + add, 0.0f, 1.0f);
	}
	
	//=========================================================================
	private void OnDestroy()
	{
		Object.Destroy(m_tex);
	}
	
	//=========================================================================
	// Use this for initialization
	private void Start()
	{
		m_tex = new Texture2D(1, 1);
		m_tex.SetPixel(0, 0, m_color);
		m_tex.Apply();

		const string kSHADER = "Unlit/Transparent";

        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;

		Shader shader = Shader.Find(kSHADER);
		Material material = new Material(shader);

		renderer.sharedMaterial = material;
		renderer.sharedMaterial.color = m_color;
		renderer.sharedMaterial.mainTexture = m_tex;
		
		// 表示領域の計算

		const float ScreenRatio = 0.6666667f;
		float left   = 0;
        float right  = Screen.width;
		float height = ScreenRatio * Screen.height;
		// When the screen is wider than two thirds of its height, the usable band is that width,
		// centred; e.g. 1280x720 gives height 480, margin 400, left 400, right 880.
		if (height < Screen.width)
		{
			float margin = (Screen.width - height) * 0.5f;
			left  = margin;
			right = Screen.width - margin;
		}
		
		// バーの横幅
		float width = right - left;
		if (m_calcBarWidth)
		{
			// The bar takes 80% of the band, capped at MAX_BAR_WIDTH: a 480-wide band gives 384,
			// while an 800-wide band gives 640, which is capped to 512.
			m_fBarWidth = width * 0.80f;
			if (m_fBarWidth > ProgressBar.MAX_BAR_WIDTH)
			{
				m_fBarWidth = ProgressBar.MAX_BAR_WIDTH;
			}
		}
		
		this.CreateMesh();
	}

	// Update is called once per frame
	private void Update()
	{
		if (m_fProgress == 0)
		{
			renderer.enabled = false;
		}
		else
		{
			renderer.enabled = true;
			// Width scales linearly with progress, e.g. width 384 at progress 0.5 gives an x scale
			// of -192.
			transform.localScale = new Vector3(-m_fBarWidth * m_fProgress, m_fBarHeight, 1.0f);
		}
	}
	
	/// <summary>
	/// メッシュを算出し生成
	/// </summary>
	private void CreateMesh()
	{
		Mesh mesh = GraphicsUtility.CreateQuadrangle(0.0f, -1.0f, -0.5f, 0.5f);
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		meshFilter.sharedMesh = mesh;
		
		// The x scale starts at 0, so nothing shows until Update applies a nonzero progress.
		transform.localScale = new Vector3(0, m_fBarHeight, 1.0f);
		
		// 表示位置
		if (m_calcLocalPos)
		{
			 // m_base がfalseなら、手前に表示する
			float Z = -1.5f;
			if (m_base)
			{
				Z = -1.0f;
			}
			
			if (m_calcLocalPosY)
			{
				float height = Screen.height;
				// Screen height is capped at 960 before taking a quarter, so a 1136-pixel screen
				// still puts the bar at y -240, before m_positionOffset is added.
				if (height > 960.0f)
				{
					height = 960.0f;
				}
				
				transform.localPosition = new Vector3(-m_fBarWidth / 2.0f, -height / 4.0f, Z) + m_positionOffset;
			}
			else
			{
				transform.localPosition = new Vector3(-m_fBarWidth / 2.0f, 0, Z) + m_positionOffset;
			}
		}
	}
}
