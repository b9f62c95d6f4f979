/*
 * Turns a texture path or a numeric texture id into a CRC key, loads the texture through
 * ResourceManager under that key, and exposes completion and the loaded Texture2D. Calls go in the
 * order construct, Load, poll IsDone, read Tex, then Unload. A handle of 0 means nothing is
 * loaded, and IsDone and Unload treat it as finished.
 */
using UnityEngine;

//--------------------------------------------------
// ========================================
// Usage:
//
// TextureLoader loader = new TextureLoader(GameManager.Resource, int idtex);
// or
// TextureLoader loader = new TextureLoader(GameManager.Resource, string tex_path);
// 〜
// loader.Load();
// while ( !loader.IsDone )
//   yield return null;
// doSomething(loader.Tex);
// if ( unloadIfNeeded)
//   loader.Unload();
//
// もしくは
//
// 〜
// loader.Load();
// while ( !loader.IsDone )
//   yield return null;
// dosomething()
//
// loader.Unload();
//
public class TextureLoader
{
	private ResourceManager m_resource = null;
	private int m_load_handle = 0;
	private string m_tex_path = null;
	private uint m_tex_crc = 0;

	public TextureLoader(ResourceManager resource_manager, int tex_id)
	{
		Init(resource_manager, tex_id);
	}

	public TextureLoader(ResourceManager resource_manager, string tex_path)
	{
		Init(resource_manager, tex_path);
	}

	public TextureLoader(ResourceManager resource_manager, object locator) {
		Init(resource_manager, locator);
	}

	void Init(ResourceManager resource_manager, object locator) {
		m_resource = resource_manager;
		// A path keeps only its file name without the extension; for example, "ui/icon.png"
		// becomes ManagedTexturePath + "icon" before its CRC is taken. Any other locator is
		// unboxed as int, so a value of another type throws InvalidCastException.
		if ( locator is string )
		{
			// アセットバンドルで管理されているテクスチャパスを構築し、そのCRCを算出する
			string fabTexPath = ResourceManager.ManagedTexturePath + System.IO.Path.GetFileNameWithoutExtension((string)locator);
			
			m_tex_crc = (uint)StringCRC.Calc(fabTexPath);
		}
		else
		{
			int tex_id = (int)locator;
			m_tex_crc = GameWork.GetTextureNameCrc(tex_id);
		}
	}

	public bool Load() {
		// A CRC of 0 counts as no texture, and Load then returns false without a request.
		if ( m_resource == null || m_tex_crc == 0 )
			return false;
		
		m_load_handle = m_resource.Load(m_tex_crc, true);
		return (m_load_handle != 0);
	}

	public void Unload() {
		if ( m_resource == null )
			return;
		if ( m_load_handle != 0 )
			m_resource.Unload(m_load_handle);
		
		// Clearing the handle makes a second Unload do nothing and makes IsDone report true.
		m_load_handle = 0;
	}

	public bool IsDone {
		get {
			// No handle counts as done, so a polling loop after a failed Load ends at once.
			if ( m_resource == null || m_load_handle == 0 )
				return true;

			return m_resource.IsDone(m_load_handle);
		}
	}

    public Texture2D Tex {
        get {
            if ( m_resource == null )
                return null;
        
            // The "as" cast yields null when the loaded object is not a Texture2D.
            return m_resource.GetObject(m_load_handle) as Texture2D;
        }
    }
}
