/*
 * Runs the lower-screen panel for saving and loading layouts. Awake creates the handler table and
 * hides the two mode-switch buttons. Showing or hiding the panel goes through the main
 * UIPanelManager and also updates the shared LowerPanel.m_state. Button taps and the hardware back
 * button become UI_EVENT values, which are passed to every registered handler together with the
 * argument it was registered with. Scene objects (controller, resource manager, sound, input) are
 * found by GameObject name on first use and then cached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class LowerLayoutSaveLoadPanel : MonoBehaviour
{
    /// <summary>
    /// Prefix for child paths under this transform; a button name is appended to it, e.g.
    /// BUTTON_PASS + "BtnSaveLayout".
    /// </summary>
    public const string BUTTON_PASS = "LowerPanelManager/LytEditLayoutSaveLoad/";

    // variables
    [SerializeField]
    private UIPanelManager m_mainPanel;

    [SerializeField]
    private UIPanelManager m_itemPanel;

    [SerializeField]
    private UIPanel m_dragPanel;

    [SerializeField]
    UnityEngine.Object m_prefabNotificationMark;

    // -------------------------------------------------
    // Listener Module
    // -------------------------------------------------
    private Dictionary<UIHandler, object> m_dictHandlers;

    // ui events send-args
    private object m_arg;

    /// <summary>
    /// Drops every registered handler, then registers only this one.
    /// </summary>
    public void SetHandler(UIHandler handler, object arg)
    {
        m_dictHandlers.Clear();
        m_dictHandlers.Add(handler, arg);
    }

    public void AddHandler(UIHandler handler, object arg)
    {
        // Dictionary.Add throws ArgumentException if this handler is already registered;
        // SetHandler or RemoveHandler must come first in that case.
        m_dictHandlers.Add(handler, arg);
    }

    public void RemoveHandler(UIHandler handler)
    {
        // Removing a handler that is not registered does nothing.
        m_dictHandlers.Remove(handler);
    }

    // -------------------------------------------------

    protected UIController Controller
    {
        get
        {
            // if cashe data
            if (m_ctrl == null)
            {
                // Found once by path and cached in m_ctrl; if no object exists at that path,
                // GetComponent is called on null and throws.
                GameObject controllerObject = GameObject.Find(
                    "HUDCamera/Root");
                m_ctrl = controllerObject.GetComponent<UIController>();
            }

            return m_ctrl;
        }
    }

    /// <summary>
    /// Static, so the cached ResourceManager is shared by every instance of this panel.
    /// </summary>
    protected static ResourceManager ResourceMgr
    {
        get
        {
            // if cashe data
            if (m_resource == null)
            {
                m_resource = GameObject.Find("ResourceManager")
                    .GetComponent<ResourceManager>();
            }

            return m_resource;
        }
    }

    protected SoundPlayer Sound
    {
        get
        {
            // if cashe data
            if (m_sound == null)
            {
                m_sound = GameObject.Find("SoundPlayer")
                    .GetComponent<SoundPlayer>();
            }

            return m_sound;
        }
    }

    protected InputManager InputMgr
    {
        get
        {
            // if cashe data
            if (m_InputManager == null)
            {
                m_InputManager = GameObject.Find("InputManager")
                    .GetComponent<InputManager>();
            }
            return m_InputManager;
        }
    }


    // ---------------------------------------------
    // Basic Behaviour
    // ---------------------------------------------

    void Awake()
    {
        // Created in Awake, so SetHandler, AddHandler and NotifyListener throw if they are called
        // before this object has awakened.
        m_dictHandlers = new Dictionary<UIHandler, object>();        

        // エディトモードへボタン
        GameObject changeToLoadButtonObject =
            transform.FindChild(LowerLayoutSaveLoadPanel.BUTTON_PASS + "BtnChangeToSave"
            ).gameObject;
        if (changeToLoadButtonObject != null)
        {
            // Both mode-switch buttons start hidden.
            changeToLoadButtonObject.SetActive(false);
        }
        // ロードモードへボタン
        GameObject changeToSaveButtonObject =
            transform.FindChild(LowerLayoutSaveLoadPanel.BUTTON_PASS + "BtnChangeToLoad"
            ).gameObject;
        if (changeToSaveButtonObject != null)
        {
            changeToSaveButtonObject.SetActive(false);
        }
    }

	// Use this for initialization
	void Start () 
    {
    }
    
    // Update is called once per frame
    public void Update () 
    {
        // The back button does something only when the controller UI, the input lock, the
        // restaurant menus and the disregard-input flag are all inactive.
        if (HardwareButton.OnPushBack()
            && Controller.IsVisible == false
            && InputMgr.IsLocked() == false
            && RestaurantManager.Instance.Menus.IsVisible == false
            && RestaurantManager.Instance.IsDisregardedInput == false)
        {
            switch (LowerPanel.m_state)
            {
            case LowerPanel.STATE.LYT_EDIT_LAYOUT_SAVE_LOAD:
                // Unlike a cancel tap, the back button only notifies: it neither hides the panel
                // nor plays a sound.
                NotifyListener(UI_EVENT.TAP_LYT_EDIT_CANCEL_SAVE_LOAD);
                break;
            }
        }
    }

    protected void NotifyListener(UI_EVENT ui_event)
    {
        // A handler that calls AddHandler, SetHandler or RemoveHandler while this loop runs
        // changes the dictionary during enumeration, which throws InvalidOperationException.
        foreach (KeyValuePair<UIHandler, object> pair in m_dictHandlers)
        {
            if (pair.Key != null)
            {
                pair.Key(this, ui_event, pair.Value);
            }
        }
    }

    // ---------------------------------------------
    //  Panel Group
    // ---------------------------------------------

    // パネルを表示する
    public void ShowLayoutEditSaveLoadLayoutPanel(bool isSave)
    {
        // The state is set before the panel is brought in, so Update's back-button check sees this
        // panel as active.
        LowerPanel.m_state = LowerPanel.STATE.LYT_EDIT_LAYOUT_SAVE_LOAD;

        m_mainPanel.BringIn("LytEditLayoutSaveLoad");

        SetSaveLoadBtnShow(isSave);
    }

    public void SetSaveLoadBtnShow(bool isLayoutSaveMode)
    {
    }

    // 現在のパネルを非表示にする
    public void HideCurrentPanel()
    {
        // Resetting to NONE stops Update from turning later back presses into cancel events.
        LowerPanel.m_state = LowerPanel.STATE.NONE;

        m_mainPanel.Dismiss();
    }

    // 一つ前のパネルを開く
    public void ShowPrevPanel()
    {
        m_mainPanel.MoveBack();
    }

    public void ShowLayoutSaveButton()
    {
        // The button is looked up by path on every call and is not cached.
        GameObject button = this.transform.FindChild(
            LowerLayoutSaveLoadPanel.BUTTON_PASS + "BtnSaveLayout"
        ).gameObject;
        if (button != null)
        {
            button.SetActive(true);
        }
    }

    public void HideLayoutSaveButton()
    {
        GameObject button = this.transform.FindChild(
            LowerLayoutSaveLoadPanel.BUTTON_PASS + "BtnSaveLayout"
        ).gameObject;
        if (button != null)
        {
            button.SetActive(false);
        }
    }

    public void ShowLayoutLoadButton()
    {
        GameObject button = this.transform.FindChild(
            LowerLayoutSaveLoadPanel.BUTTON_PASS + "BtnLoadLayout"
        ).gameObject;
        if (button != null)
        {
            button.SetActive(true);
        }
    }

    public void HideLayoutLoadButton()
    {
        GameObject button = this.transform.FindChild(
            LowerLayoutSaveLoadPanel.BUTTON_PASS + "BtnLoadLayout"
        ).gameObject;
        if (button != null)
        {
            button.SetActive(false);
        }
    }
    
    // --------------------------------------------------------
    // Change State
    // --------------------------------------------------------    

    private UIController m_ctrl;
    private static ResourceManager m_resource;
    private SoundPlayer m_sound;
    private InputManager m_InputManager;
    /// <summary>
    /// The cancel tap hides the panel before it notifies listeners, so handlers already see the
    /// state as NONE.
    /// </summary>
    private void OnTappedLytToCancelSaveLoad()
    {
        HideCurrentPanel();

        NotifyListener(UI_EVENT.TAP_LYT_EDIT_CANCEL_SAVE_LOAD);

        Sound.PlaySe("SE_SYS_TOUCH", 0f);
    }

    private void OnTappedLytToChangeToLoad()
    {
        // Switching mode only notifies and plays the touch sound; the panel stays open.
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_CHANGE_TO_LOAD);

        Sound.PlaySe("SE_SYS_TOUCH", 0f);
    }

    private void OnTappedLytToChangeToSave()
    {
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_CHANGE_TO_SAVE);

        Sound.PlaySe("SE_SYS_TOUCH", 0f);
    }

    //レイアウトロードボタンにタップしたときの処理
    private void OnTappedLytToLoadLayout()
    {
        // The load and save taps notify without playing the touch sound.
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LOAD_LAYOUT);
    }

    //レイアウトセーブボタンにタップしたときの処理
    private void OnTappedLytToSaveLayout()
    {
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_SAVE_LAYOUT);
    }
}
