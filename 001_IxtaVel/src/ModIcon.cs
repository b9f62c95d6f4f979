///////////////////////////////////////////////////////////////////////////////
///　モウロク装飾物
/// 　アイコン
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;

/// <summary>
/// モウロク装飾物：アイコン
/// </summary>
public class ModIcon : ModuleBase {
	/// <summary>
	/// tex_id selects the texture to load, and no_frame removes the "ImageBase" frame after its
	/// size is read.
	/// </summary>
	public class Param
	{
		public int tex_id;
		public bool no_frame;
	}

	/// <summary>
	/// Both objects are created inside the coroutine and stay null until it reaches them; OnDestroy
	/// checks each one for null.
	/// </summary>
	private TextureLoader m_loader;
	private TextureAttacher m_attacher;

    public override void Init(object param) {
        Param param0 = param as Param;
        
        // Loading runs over later frames, so Init returns before the texture is attached.
        StartCoroutine(LoadAndAttach(param0.tex_id));
        
        UIBaseWindow window = transform.FindChild("ImageBase").GetComponent<UIBaseWindow>();
        
        // The size is read before the frame may be destroyed, so a frameless icon still reports
        // the framed size.
        this.Width  = window.width;
        this.Height = window.height;

        // 枠なし指定なら枠を削除
        if(param0.no_frame)
        {
            Object.DestroyImmediate(window.gameObject);
        }
    }
    
    void OnDestroy()
    {
    	if(m_loader != null)
    	{
			m_loader.Unload();
		}
		
		if(m_attacher != null)
		{
			m_attacher.Detach();
		}
	}
	
	private IEnumerator LoadAndAttach(int tex_id)
	{
		m_loader = new TextureLoader(ResourceMgr, tex_id);
		m_loader.Load();
		
		// テクスチャがロード完了するまで待つ
		while(m_loader.IsDone == false)
		{
			// The coroutine yields once per frame until the loader reports that it is done.
			yield return 0;
		}

		SimpleSprite image = transform.FindChild("Image").GetComponent<SimpleSprite>();
		
		m_attacher = new TextureAttacher(image);
		// The loaded texture is attached to the "Image" sprite at the default icon size.
		m_attacher.Attach(m_loader.Tex, UIParams.DefaultIconSize);
	}	
}
