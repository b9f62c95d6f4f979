/*
 * Loads a texture through the scene's ResourceManager and shows it on this object's mesh once
 * loading finishes. Start requests the load. Update polls until the load is done, then builds a
 * quad the size of the texture in pixels and shifts it left by half its width. The renderer then
 * becomes visible. OnDestroy unloads the texture again.
 */
using UnityEngine;

public class Copyright : MonoBehaviour
{
	#region constant
	// 開発コードネーム用のテクスチャファイルを追加
	private const string COPYRIGHT_TEX = "Textures/Managed/copyright_ktg";
	#endregion

	#region member
	private	ResourceManager	resMgr;
	private	Texture2D			tex;
	private	int					handle;
	#endregion

	#region property
	/// <summary>
	/// Looks up the scene object named "ResourceManager" on first use; if it is absent, the value
	/// stays null and the lookup is retried on the next access.
	/// </summary>
	private ResourceManager ResMgr
	{
		get
		{
			if (resMgr == null)
			{
				GameObject manager = GameObject.Find("ResourceManager");
				if (manager)
				{
					resMgr = GameObject.Find("ResourceManager").GetComponent<ResourceManager>() as ResourceManager;
				}
			}
			return resMgr;
		}
	}
	/// <summary>
	/// Update stops polling once this is true.
	/// </summary>
	public bool IsReady {get; set;}
	#endregion

	private void Awake()
	{
		Mesh mesh = this.GetComponent<MeshFilter>().mesh;
		mesh.name = "CopyrightMesh";

		// The renderer stays hidden until Update has a texture, so the quad is not drawn
		// untextured.
		renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		renderer.sharedMaterial.renderQueue = 2001;
		renderer.enabled		   = false;
	}

	void Start()
	{
		if (ResMgr != null)
		{
			handle = ResMgr.Load(COPYRIGHT_TEX, true);
		}

		// A handle of 0, which also results when ResMgr is missing, stops Update before it polls.
		if (handle == 0)
		{
			DebugUtil.LogError(COPYRIGHT_TEX + " is not found!");
		}
	}

	void Update()
	{
		if (ResMgr == null)	return;

		if (IsReady)		return;
		if (handle == 0)	return;
		if (ResMgr.IsDone(COPYRIGHT_TEX) == false)	return;

		IsReady = true;

		tex = ResMgr.GetObject(COPYRIGHT_TEX) as Texture2D;

		if (tex == null)
		{
			DebugUtil.LogError(COPYRIGHT_TEX + " : Load failed.");
			return;
		}

		renderer.sharedMaterial.mainTexture = tex;

		UpdateMesh();

		// 画像幅の半分だけずらす
		var pos	= transform.localPosition;
		// Integer division: a 301-pixel-wide texture shifts the object by 150.
		pos.x	-= tex.width / 2;
		transform.localPosition = pos;

		renderer.enabled = true;
	}

	private void UpdateMesh()
	{
		var vertices	= new Vector3[4];
		var uv				= new Vector2[4];

		DebugUtil.Log(tex.width + ", " + tex.height);

		// Vertices are in pixels with the origin at the bottom-left, so a 256x64 texture gives a
		// quad 256 wide and 64 tall.
		vertices[0] = new Vector3(  0      , 0          );
		vertices[1] = new Vector3(  0      , tex.height );
		vertices[2] = new Vector3(  tex.width   , 0          );
		vertices[3] = new Vector3(  tex.width   , tex.height );

		uv[0]				= new Vector2(  0, 0  );
		uv[1]				= new Vector2(  0, 1  );
		uv[2]				= new Vector2(  1, 0  );
		uv[3]				= new Vector2(  1, 1  );

		var mesh = GetComponent<MeshFilter>().mesh;

		mesh.Clear();

		mesh.vertices	= vertices;
		mesh.uv				= uv;
		// The two triangles share the 1-2 edge and together cover the quad.
		mesh.triangles	= new int[] { 
			0, 1, 2, 
			2, 1, 3 
		};

		mesh.RecalculateBounds();
		mesh.Optimize();
	}

	void OnDestroy()
	{
		if (ResMgr != null)
		{
			ResMgr.Unload(COPYRIGHT_TEX);
		}
	}
}
