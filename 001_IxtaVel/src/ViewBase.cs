/*
 * Base behaviour for views: it looks up the scene's ResourceManager and SoundPlayer objects by
 * name on first use and caches them. It stores a handler and an argument through SetUIHandler, and
 * NotifyUIEvent later passes both back along with the view.
 */
using UnityEngine;

public class ViewBase : MonoBehaviour
{
    static private ResourceManager	s_resource;		//	リソース管理オブジェクト.
	private SoundPlayer s_sound;					//	サウンドプレイヤー.
	protected UIHandler m_handler;
	protected object m_arg;


	//---------------------------------------------------------------
	/** リソース管理オブジェクト取得. */
	protected static ResourceManager	ResourceMgr
	{
		get
		{
			// The cache is static, so the first view to look it up fills it for every view.
			if(s_resource == null)
			{
				s_resource	= GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
			}
			return s_resource;
		}
	}

	/** サウンド管理オブジェクト取得. */
	protected SoundPlayer Sound
	{
		get
		{
			if( s_sound == null )
			{
				s_sound	= GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}
			return s_sound;
		}
	}

	//---------------------------------------------------------------
	public virtual void SetUIHandler(UIHandler handler, object arg = null)
	{
		m_handler = handler;
		m_arg = arg;
		
	}

	//---------------------------------------------------------------
	/** UIイベント発生. */
	public void NotifyUIEvent(UI_EVENT ui_event)
	{
		// Events raised before SetUIHandler, or after a null handler is set, are dropped.
		if (m_handler == null)
		{
			return;
		}

		m_handler(this, ui_event, m_arg);
	}
}
