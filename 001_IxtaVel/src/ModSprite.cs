using UnityEngine;


/// <summary>
/// モジュール：Sprite
/// </summary>
public class ModSprite : ModuleBase {
	public class Param {
	    public int		tex_id;
	    public float	width;
	    public float	height;
	}

	TextureLoader		m_loader;
	TextureAttacher		m_attacher;

	UnityEngine.Vector2 m_tex_size;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(System.Object param) {
		Param param_ = param as Param;

		// The size is set before the load starts, since a texture already loaded is attached at
		// once; Width and Height come from the param and not from the texture.
		m_tex_size = new UnityEngine.Vector2(param_.width, param_.height);

		StartCoroutine(LoadAndAttach(param_.tex_id));

		Width = m_tex_size.x;
		Height = m_tex_size.y;
	}

	/// <summary>
	/// Releases the texture and detaches it if the module is destroyed, including partway through a
	/// load.
	/// </summary>
	void OnDestroy() {
		if (m_loader != null)
			m_loader.Unload();
		if (m_attacher != null)
			m_attacher.Detach();
	}

	private System.Collections.IEnumerator LoadAndAttach(int tex_id)
	{
		m_loader = new TextureLoader(ResourceMgr, tex_id);
		m_loader.Load();

		// Waits one frame per check until the load completes.
		while (!m_loader.IsDone)
			yield return 0;

		SimpleSprite image = transform.FindChild("Image").GetComponent<SimpleSprite>();
		m_attacher = new TextureAttacher(image);
		m_attacher.Attach(m_loader.Tex, m_tex_size, false);
	}
}
