/*
 * Shows an idol's face icon with a heart sprite, loading the face texture over several frames.
 * Init starts Setup and at once takes the module size from the heart sprite. Setup waits for Load,
 * which polls ResourceMgr and stores the handle only on success. Setup then gives the "IdolFace"
 * sprite a private material and sizes the sprite to the texture. OnDestroy releases the handle
 * through Unload and destroys that material.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// モウロク装飾物：アイドル顔
/// </summary>
public class ModIdolFace : ModuleBase {
	public class Param
	{
		public int idol_id;
	}

    /// <summary>
    /// A value of 0 means nothing is held, and Unload then skips the release.
    /// </summary>
    private int            m_loadHandle;
    private PackedSprite   heart;
    private Material       m_material;

    /// <summary>
	/// 初期化
	/// <summary>
	void Awake()
	{		
		heart      = transform.FindChild("HeartIcon").GetComponent<PackedSprite>();
	}

	/// <summary>
	/// 初期化
	/// <summary>
	public override void Init(object param)
	{		
		Param param0 = param as Param;
		
		// アイコン表示
		StartCoroutine(Setup(param0.idol_id));

        // モジュール幅、高さの設定
        Width  = heart.width;
        Height = heart.height;        
	}

	void OnDestroy()
	{
		Unload();
		if(m_material != null) {
			Material.Destroy(m_material);
			m_material = null;
		}
	}

	private IEnumerator Setup(int idol_id)
    {
		// アイドルロード
		yield return StartCoroutine(Load(idol_id));

		//-------------
		// 配置
		//-------------
		SimpleSprite idolFace   = transform.FindChild("IdolFace").GetComponent<SimpleSprite>();
		
		// The material is created only once per component and is reused if Setup runs again.
		if(m_material == null) {
			m_material = new Material(Shader.Find("Unlit/Transparent"));
		}
		idolFace.renderer.sharedMaterial			= m_material;
		Texture2D texture		= ResourceMgr.GetObject(IdolWork.GetFaceIconPath(idol_id)) as Texture2D;
		idolFace.renderer.sharedMaterial.mainTexture	= texture;
		// If no texture comes back from ResourceMgr, the face sprite is set up with zero size.
		if(texture == null) {
			idolFace.Setup(
				0,
				0,
				Vector2.zero,
				Vector2.zero
			);
		}
		else {
			// For example, a 128x128 texture gives Setup(128, 128, (0, 128), (128, 128)).
			idolFace.Setup(
				texture.width,
				texture.height,
				new Vector2(0, texture.height),
				new Vector2(texture.width, texture.height)
			);
		}
	}

	private IEnumerator Load(int idol_id) {
		var handle = ResourceMgr.Load(IdolWork.GetFaceIconPath(idol_id), true);
		while(ResourceMgr.IsDone(handle) == false) {
			yield return 0;
		}
		// On error the handle is not stored, so Unload will not release it; Setup still continues
		// after this point.
		if(ResourceMgr.IsError(handle)) {
			DebugUtil.LogError("ModIdolFace: failed load texture:" + IdolWork.GetFaceIconPath(idol_id));
			yield break;
		}
		m_loadHandle		= handle;
	}

	private void Unload() {
		if(m_loadHandle != 0) {
			ResourceMgr.Unload(m_loadHandle);
		}
	}
} // end of class
