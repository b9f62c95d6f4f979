/*
 * Base for UI modules: layout code reads Width and Height, Init takes each module's setup object,
 * and NotifyUIEvent passes events to the handler from SetModuleHandler.
 */
using System.Reflection;
using UnityEngine;

public class ModuleBase : MonoBehaviour {
    /// <summary>
    /// Found by object name on first use and cached in a static field shared by every module.
    /// </summary>
    protected static ResourceManager ResourceMgr {
        get {
            if (s_resource == null) {
                s_resource = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
            }
            return s_resource;
        }
    }
    private static ResourceManager s_resource;

    protected SoundPlayer Sound { 
        get {
            if (s_sound == null) {
                s_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
            }
            return s_sound;
        }
    }
    /// <summary>
    /// Cached per instance, so each module finds SoundPlayer by name on its own first use.
    /// </summary>
    private SoundPlayer s_sound;

    public float Width { get; protected set; }
    public float Height { get; protected set; }

    public void SetSize(float w, float h)
    {
        Width = w;
        Height = h;
    }


	public virtual void Init(object param)
    {
    }

    public virtual void SetModuleHandler(Module.Handler handler)
    {
        m_handler = handler;
    }

    protected Module.Handler m_handler;
    protected void NotifyUIEvent(UI_EVENT ui_event)
    {
        // Needs a handler set through SetModuleHandler first; with none set this call throws.
        m_handler(ui_event);
	}
}
