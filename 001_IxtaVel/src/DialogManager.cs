/*
 * Queues modal popups and shows them one at a time on the UI controller's DIALOG layer; a separate
 * system yes/no popup on the SYSTEM layer skips the queue. Each public Show method builds a
 * Message and enqueues it. The Message holds either an array of module build configs (title, text
 * box, content, buttons) or a typed parameter object; some methods return a handle based on the
 * Message's hash code. LateUpdate is the only consumer: it forwards the hardware back button,
 * destroys the current system or normal view once that view reports IsDestroyable, and only then
 * dequeues the next message, turning it into a view through the private ShowDialog(Message). The
 * queue is created in Awake, so Awake must run before any Show call. The UIController, SoundPlayer
 * and InputManager are found by scene object name on first use and cached.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
	/// <summary>
	/// Looked up by scene path on first use and then cached. GameObject.Find returns null when
	/// nothing matches, and GetComponent would then throw. Unity's overloaded == null also treats a
	/// destroyed object as null, so a destroyed controller is looked up again on the next access.
	/// </summary>
	protected UIController Controller {
		get {
			if (m_ctrl == null) {
				var go = GameObject.Find ("HUDCamera/Root");
				m_ctrl = go.GetComponent<UIController> ();
			}
			return m_ctrl;
		}
	}

    /// <summary>
    /// Uses the same lazy lookup as Controller. It is read only when ShowDialog(Message) plays a
    /// message's sound label.
    /// </summary>
    private SoundPlayer Sound
    {
        get
        {
            if (m_sound == null)
            {
                this.m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
            }
            return m_sound;
        }
    }

	/// <summary>
	/// Consulted only by LateUpdate, where a locked input manager stops the hardware back button
	/// from reaching any dialog.
	/// </summary>
	protected InputManager InputMgr {
		get {
			if (m_InputManager == null) {
				m_InputManager = GameObject.Find("InputManager").GetComponent<InputManager>();	
			}
			return m_InputManager;
		}
	}
    
    /// <summary>
    /// Layout sizes passed to the module params below. The ShowDialog overload that takes a dialog
    /// type starts from the normal 390 by 334 text box and overrides it for butler, no-button and
    /// large dialogs; the large size is applied last, so it wins.
    /// </summary>
    private const float TEXT_BOX_NORMAL_WIDTH = 390.0f;
    private const float TEXT_BOX_NORMAL_HEIGHT = 334.0f;
    private const float TEXT_BOX_MARGIN = 15.0f;
    private const float TEXT_BOX_LARGE_WIDTH = 424.0f;
    private const float TEXT_BOX_LARGE_HEIGHT = 564.0f;
    private const float TEXT_BOX_NOBUTTON_HEIGHT = 380.0f;
    private const float TEXT_BOX_BUTLER_WIDTH = 390.0f;
    private const float TEXT_BOX_BUTLER_HEIGHT = 178.0f;
	private const float TEXT_BOX_MULTIBUTTON_WIDTH = 424.0f;
    private const float TEXT_BOX_MULTIBUTTON_HEIGHT = 320.0f;
    private const float BUTTON_NORMAL_WIDTH = 390.0f;
    private const float BUTTON_LARGE_WIDTH = 426.0f;
    /// <summary>
    /// Height used for the COOK_AGAIN and CLEAR_COUNTER buttons in ShowDialogTouchCounter; every
    /// other button passes 0 through MakeBuildConfigButton.
    /// </summary>
    private const float BUTTON_CLEAR_COUNTER_HEIGHT = 90.0f;
    private const float EVENTPOPUP_TEXT_BOX_WIDTH = 390.0f;
    private const float EVENTPOPUP_TEXT_BOX_HEIGHT = 150.0f;
    private const float PLAYER_TEXT_BOX_WIDTH = 390.0f;
    private const float PLAYER_TEXT_BOX_HEIGHT = 74.0f;
    private const float LOGINBONUS_TEXT_BOX_WIDTH = 410.0f;
    private const float LOGINBONUS_TEXT_BOX_HEIGHT = 120.0f;
    private const float EDITOR_TEXT_WIDTH = 380.0f;
    private const float EDITOR_INPUT_WIDTH = 390.0f;
    private const float EDITOR_INPUT_HEIGHT = 70.0f;

    /// <summary>
    /// Creates a new GameObject named DialogManager under prnt and adds this component to it.
    /// Callers enqueue their requests on the returned instance.
    /// </summary>
    public static DialogManager Create(GameObject prnt)
    {
        GameObject go = new GameObject("DialogManager");
        GameObjectUtil.Attatch(go, prnt, false);
        return go.AddComponent<DialogManager>();
    }

    /// <summary>
    /// True from the moment a message is queued until its view is destroyed. The queue count covers
    /// messages not yet shown, and m_visible stays set while a normal dialog is on screen. The
    /// system dialog is not counted here; IsSystemBusy reports it.
    /// </summary>
    public bool IsBusy
    {
        get
        {
            return m_visible || m_msgQueue.Count > 0;
        }
    }

    /// <summary>
    /// True from ShowSystemDialogYesNo until LateUpdate destroys that view after it reports
    /// IsDestroyable.
    /// </summary>
    public bool IsSystemBusy
    {
        get
        {
            return m_curDlgSys != null;
        }
    }

    /// <summary>
    /// The queue exists only after Awake runs. The Show methods, IsBusy, LateUpdate and
    /// ClearMessageQueue all dereference it.
    /// </summary>
    void Awake()
    {
        this.m_msgQueue = new Queue<Message>();
    }

    /// <summary>
    /// Unity runs this after every Update of the frame, so a dialog queued during Update can be
    /// shown in the same frame. The steps run in a fixed order, and each early return blocks the
    /// steps after it. A system view that is still alive stops both the teardown of the normal
    /// dialog and any dequeue. A normal view that is still alive stops the dequeue, which keeps at
    /// most one normal dialog on screen.
    /// </summary>
    void LateUpdate()
    {
        // The back button goes to the system dialog when one exists, otherwise to the normal
        // dialog. Nothing is forwarded while InputMgr reports a lock or when no view is up.
        if (HardwareButton.OnPushBack() && !this.InputMgr.IsLocked())
        {
            DialogView v = m_curDlgSys != null ? m_curDlgSys : m_curDlg;
            if (v != null)
            {
                v.OnPushBack();
            }
        }
        

        // Destroying the system view here does not return, so the normal-dialog checks below still
        // run in the same frame.
        if (this.m_curDlgSys != null)
        {
            if (!this.m_curDlgSys.IsDestroyable)
            {
                return;
            }
            UnityEngine.Object.Destroy(this.m_curDlgSys.gameObject);
            this.m_curDlgSys = null;
            this.Controller.SetVisibleScreen(UIScreen.LAYER.SYSTEM, false);
        }
        if (this.m_curDlg != null)
        {
            if (!this.m_curDlg.IsDestroyable)
            {
                return;
            }
            // Clearing m_curDlgMsg as well means a handle for the destroyed message no longer
            // matches in HideDialog.
            UnityEngine.Object.Destroy(this.m_curDlg.gameObject);
            this.m_curDlg = null;
            this.m_curDlgMsg = null;
            this.m_visible = false;
            this.Controller.SetVisibleScreen(UIScreen.LAYER.DIALOG, this.m_visible);
        }
        // Reached only when m_curDlg is null, so at most one message is dequeued per frame. If
        // ShowDialog(msg) returns null, the message is still recorded in m_curDlgMsg but nothing
        // becomes visible, and the next frame moves on to the following message.
        if (this.m_msgQueue.Count > 0)
        {
            Message msg = this.m_msgQueue.Dequeue();
            this.m_curDlgMsg = msg;
            this.m_curDlg = this.ShowDialog(msg);
            if (this.m_curDlg != null)
            {
                this.m_visible = true;
                this.Controller.SetVisibleScreen(UIScreen.LAYER.DIALOG, this.m_visible);
            }
            return;
        }
    }

    /// <summary>
    /// Queues a VIEW_LAYOUT message whose param is the raw byte array later handed to
    /// DialogViewLyt.Show. The message has no back event, no sound and no scale animation, and no
    /// handle is returned.
    /// </summary>
    public void ShowDialog( byte[] bytes, UIHandler handler, object arg )
    {
        UI_EVENT back_event = UI_EVENT.NONE;
        string se_label = null;
        bool anim = false;
        Message msg = new Message(bytes, Message.TYPE.VIEW_LAYOUT, handler, arg, back_event, se_label);
        msg.anim = anim;
        this.m_msgQueue.Enqueue(msg);
    }

    /// <summary>
    /// Shows a yes/no popup right away on the SYSTEM layer instead of queueing it. Any existing
    /// system view is hidden and destroyed immediately, so only the latest one survives; the normal
    /// dialog and the queue are left untouched. TAP_NO is passed as the view's back event.
    /// </summary>
    public void ShowSystemDialogYesNo(string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT)
    {
        if (this.m_curDlgSys != null)
        {
            this.m_curDlgSys.Hide();
            UnityEngine.Object.Destroy(this.m_curDlgSys.gameObject);
        }
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.NORMAL));
        ModuleFrame.BuildConfig text_build = new ModuleFrame.BuildConfig();
        ModTextBox.Param text_param = new ModTextBox.Param();
        text_param.width = TEXT_BOX_NORMAL_WIDTH;
        text_param.height = TEXT_BOX_NORMAL_HEIGHT;
        text_param.margin = TEXT_BOX_MARGIN;
        text_param.text = text;
        text_param.align = DialogAlignToTextBoxAlign(align);
        text_build.type = Module.TYPE.DLG_TEXT_BOX;
        text_build.param = text_param;
        builds.Add(text_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.YES_NO, BUTTON_NORMAL_WIDTH));

        var dlg_view = this.Controller.CreateSystemDialogView<CustomDialogView>();
        dlg_view.SetUIHandler(handler, arg);
        dlg_view.Show(builds.ToArray(), UI_EVENT.TAP_NO);
        this.m_curDlgSys = dlg_view;
        this.Controller.SetVisibleScreen(UIScreen.LAYER.SYSTEM, true);
    }

    /// <summary>
    /// ダイアログを表示する
    /// </summary>
    public Dialog.Handle ShowDialogYesNo(Dialog.TYPE type, string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT)
    {
        return ShowDialog(type, Dialog.BUTTON_TYPE.YESNO, align, text, handler, arg );
    }

    /// <summary>
    /// Shorthand for the generic ShowDialog with an OK button, so the back event becomes TAP_OK.
    /// </summary>
    public Dialog.Handle ShowDialogOK(Dialog.TYPE type, string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT)
    {
        return ShowDialog(type, Dialog.BUTTON_TYPE.OK, align, text, handler, arg );
    }

    /// <summary>
    /// The NO_BUTTON type gives a 380-high text box, and the NONE button set maps the back event to
    /// TAP_CLOSE.
    /// </summary>
    public Dialog.Handle ShowDialogNoButton(string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT)
    {
        return ShowDialog(Dialog.TYPE.NO_BUTTON, Dialog.BUTTON_TYPE.NONE, align, text, handler, arg );
    }

    /// <summary>
    /// Hides the visible normal dialog only when its message's hash code equals handle.hash. A
    /// message still waiting in the queue, or one already destroyed, does not match, and then the
    /// call does nothing. It only calls Hide; LateUpdate destroys the view once it reports
    /// IsDestroyable.
    /// </summary>
    public void HideDialog(Dialog.Handle handle)
    {
        if (this.m_curDlg != null)
        {
            if (m_curDlgMsg.GetHashCode() == handle.hash)
            {
                this.m_curDlg.Hide();
                return;
            }
        }
    }

    /// <summary>
    /// Builds exactly the same yes/no dialog as ShowDialogYesNo.
    /// </summary>
    public Dialog.Handle ShowConfirmPurchaseDialog(Dialog.TYPE type, string text, UIHandler handler, object arg, Dialog.ALIGN align = Dialog.ALIGN.DEFAULT)
    {
        return ShowDialog(type, Dialog.BUTTON_TYPE.YESNO, align, text, handler, arg );
    }

    /// <summary>
    /// Composes the title, the text box, an optional butler face and the button row, in that order,
    /// then enqueues a CUSTOM message. Example: TYPE.LARGE with YESNO gives a LARGE title, a 424 by
    /// 564 text box with outbar on, a 426-wide YES_NO button and back event TAP_NO. The returned
    /// handle holds the hash code of the queued Message, which HideDialog compares against.
    /// </summary>
    public Dialog.Handle ShowDialog(Dialog.TYPE dialog_type, Dialog.BUTTON_TYPE btn_type, Dialog.ALIGN align ,
        string text, UIHandler handler, object arg)
    {
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        bool is_butler_msg = (dialog_type == Dialog.TYPE.BUTLER_INFO || dialog_type == Dialog.TYPE.BUTLER_WARN);
        bool is_large = (dialog_type == Dialog.TYPE.LARGE);
        ModDialogTitle.TITLE_TYPE title_type;
        // NONE, NORMAL, NO_BUTTON and any unlisted type all get the normal title.
        switch (dialog_type) {
        case Dialog.TYPE.NONE:
        case Dialog.TYPE.NORMAL:
        case Dialog.TYPE.NO_BUTTON:
            title_type = ModDialogTitle.TITLE_TYPE.NORMAL;break;
        case Dialog.TYPE.BUTLER_INFO:
            title_type = ModDialogTitle.TITLE_TYPE.INFORMATION;break;
        case Dialog.TYPE.BUTLER_WARN:
            title_type = ModDialogTitle.TITLE_TYPE.CAUTION;break;
        case Dialog.TYPE.LARGE:
            title_type = ModDialogTitle.TITLE_TYPE.LARGE;break;
        default:
            title_type = ModDialogTitle.TITLE_TYPE.NORMAL;break;
        }
        builds.Add(ModuleFrame.MakeBuildConfigTitle(title_type));
        var text_build = new ModuleFrame.BuildConfig();
        var text_param = new ModTextBox.Param();
        text_param.width = TEXT_BOX_NORMAL_WIDTH;
        text_param.height = TEXT_BOX_NORMAL_HEIGHT;
        // Butler types shrink the height to 178 and draw a balloon. NO_BUTTON grows the height to
        // 380. LARGE then overrides width and height to 424 by 564. Every other type keeps 390 by
        // 334.
        if (is_butler_msg)
        {
            text_param.height = TEXT_BOX_BUTLER_HEIGHT;
            text_param.balloon = true;
        }
        else if (dialog_type == Dialog.TYPE.NO_BUTTON)
        {
            text_param.height = TEXT_BOX_NOBUTTON_HEIGHT;
        }
        if (is_large)
        {
            text_param.width = TEXT_BOX_LARGE_WIDTH;
            text_param.height = TEXT_BOX_LARGE_HEIGHT;
        }
        text_param.margin = TEXT_BOX_MARGIN;
        text_param.text = text;
        text_param.align = DialogAlignToTextBoxAlign(align);
		text_param.outbar = is_large;
        text_build.type = Module.TYPE.DLG_TEXT_BOX;
        text_build.param = text_param;
        builds.Add(text_build);
        // The butler face module is added only for the two butler types, and it sits between the
        // text box and the buttons.
        if (is_butler_msg)
        {
            var pos_build = new ModuleFrame.BuildConfig();
            pos_build.type = Module.TYPE.BUTLER_FACE;
            builds.Add(pos_build);
        }
        // CLOSE stays as the back event only for an unlisted button type, and that case also
        // renders no buttons.
        UI_EVENT back_event = UI_EVENT.CLOSE;
        float button_width = BUTTON_NORMAL_WIDTH;
        if (is_large)
        {
            button_width = BUTTON_LARGE_WIDTH;
        }
        ModDialogBtn.BUTTON_TYPE mod_btn_type;
        switch (btn_type) {
        case Dialog.BUTTON_TYPE.OK:
            mod_btn_type = ModDialogBtn.BUTTON_TYPE.OK;
            back_event = UI_EVENT.TAP_OK;
            break;
        case Dialog.BUTTON_TYPE.YESNO:
            mod_btn_type = ModDialogBtn.BUTTON_TYPE.YES_NO;
            back_event = UI_EVENT.TAP_NO;
            break;
        case Dialog.BUTTON_TYPE.NONE:
            mod_btn_type = ModDialogBtn.BUTTON_TYPE.NONE;
            back_event = UI_EVENT.TAP_CLOSE;
            break;
        default:
            mod_btn_type = ModDialogBtn.BUTTON_TYPE.NONE;
            break;
        }
        builds.Add(MakeBuildConfigButton(mod_btn_type, button_width));
        // The back event derived from the button type is stored in the message; no sound label is
        // given.
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, handler, arg, back_event);
        this.m_msgQueue.Enqueue(msg);
        // Message does not override GetHashCode, so this is the object's default hash.
        return new Dialog.Handle(){
            hash = msg.GetHashCode()
        };
    }
    /// <summary>
    /// Converts the HTTP error to its numeric value to fetch the message text, then shows it as a
    /// normal OK dialog whose back event is TAP_OK.
    /// </summary>
    public Dialog.Handle ShowErrorDialog( NetCore.HTTP_ERROR error, bool is_fatal, UIHandler handler, object arg )
    {
        string text = NetworkManager.GetErrorMessage( (uint)error, is_fatal, false );
        return ShowDialogOK(Dialog.TYPE.NORMAL, text, handler, arg);
    }

    /// <summary>
    /// Builds the level-up popup: title, a smiling heroine module, and a centered 390 by 74 text
    /// box whose text is a text resource formatted with player_level as the only argument, then an
    /// OK button. Its sound label is played when the view is shown, not when the message is queued.
    /// </summary>
    public void ShowDialogPlayerLevelUp(int player_level, UIHandler handler, object arg)
    {
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.LEVELUP));
        ModuleFrame.BuildConfig face_build = new ModuleFrame.BuildConfig();
        face_build.type = Module.TYPE.HEROINE_SMILE;
        builds.Add(face_build);
        ModuleFrame.BuildConfig text_build = new ModuleFrame.BuildConfig();
        ModTextBox.Param text_param = new ModTextBox.Param();
        text_param.width = PLAYER_TEXT_BOX_WIDTH;
        text_param.height = PLAYER_TEXT_BOX_HEIGHT;
        text_param.margin = TEXT_BOX_MARGIN;
        text_param.text = string.Format(TextResource.GetText(131075u), player_level);
        text_param.align = ModTextBox.ALIGN.CENTER;
        text_build.type = Module.TYPE.DLG_TEXT_BOX;
        text_build.param = text_param;
        builds.Add(text_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
            handler, arg, UI_EVENT.TAP_OK, "SE_JIN_LVUP");
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogGetItem(uint item_id, int num, UIHandler handler, object arg)
    {
        // When the item has no info, or its id is 0, nothing is queued and the handler is never
        // handed to a view.
        Item.ItemInfo info = ItemWork.GetItemInfo(item_id);
        if(info == null || info.id == 0)
        {
            return;
        }
        ShowDialogIcon((int)info.tex_id, num, info.name, handler, arg);
    }

    public void ShowDialogGetRich(int rich, UIHandler handler, object arg)
    {
        ShowDialogIcon(UIParams.RICH_ICON_TEXID, 
            rich, TextResource.GetText(15u),
            handler, arg);
    }

    public void ShowDialogGetJewel(int jewel, UIHandler handler, object arg)
    {
        ShowDialogIcon(UIParams.JEWEL_ICON_TEXID, 
            jewel, TextResource.GetText(16u),
            handler, arg);
    }

    public void ShowDialogGetFurniture(int furniture_id, int num, UIHandler handler, object arg)
    {
        // The furniture info supplies only the ui texture id; the name comes from the text
        // resources by id.
        Restaurant.FurnitureInfo info = RestaurantWork.Instance.GetFurnitureInfo(furniture_id);
        ShowDialogIcon(info.ui_tex_id, 
            num, TextResource.GetFurnitureName(furniture_id),
            handler, arg);
    }

    /// <summary>
    /// Shared by the item, rich, jewel, furniture and bgm helpers. It builds a GET_ITEM title, one
    /// get-item module with texture, count and label, and an OK button, and it uses the get sound.
    /// </summary>
    public void ShowDialogIcon(int tex_id, int num, string text, UIHandler handler, object arg)
    {
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.GET_ITEM));
        ModuleFrame.BuildConfig get_item = new ModuleFrame.BuildConfig();
        ModDialogGetItem.Param get_item_param = new ModDialogGetItem.Param();
        get_item_param.tex_id = tex_id;
        get_item_param.num = num;
        get_item_param.text = text;
        get_item.type = Module.TYPE.DLG_GET_ITEM;
        get_item.param = get_item_param;
        builds.Add(get_item);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
                                  handler, arg, UI_EVENT.TAP_OK, "SE_JIN_RE_GET");
        this.m_msgQueue.Enqueue(msg);
    }

    /// <summary>
    /// Builds the login bonus popup: the bonus info module, then a fixed, centered 410 by 120 text
    /// box whose text comes from the text resources, then an OK button.
    /// </summary>
    public void ShowDialogLoginBonus(int tex_id, int num, string text, UIHandler handler, object arg)
    {
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.LOGIN_BONUS));
        ModuleFrame.BuildConfig loginbonus_info = new ModuleFrame.BuildConfig();
        ModDialogLoginBonusInfo.Param loginbonus_param = new ModDialogLoginBonusInfo.Param();
        loginbonus_param.tex_id = tex_id;
        loginbonus_param.num = num;
        loginbonus_param.text = text;
        loginbonus_info.type = Module.TYPE.DLG_LOGINBONUS_INFO;
        loginbonus_info.param = loginbonus_param;
        builds.Add(loginbonus_info);
        ModuleFrame.BuildConfig text_build = new ModuleFrame.BuildConfig();
        ModTextBox.Param text_param = new ModTextBox.Param();
        text_param.width = LOGINBONUS_TEXT_BOX_WIDTH;
        text_param.height = LOGINBONUS_TEXT_BOX_HEIGHT;
        text_param.margin = TEXT_BOX_MARGIN;
        text_param.text = TextResource.GetText(851970u);
        text_param.align = ModTextBox.ALIGN.CENTER;
        text_build.type = Module.TYPE.DLG_TEXT_BOX;
        text_build.param = text_param;
        builds.Add(text_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, "SE_JIN_RE_GET");
        this.m_msgQueue.Enqueue(msg);
    }
    /// <summary>
    /// Works like ShowDialogIcon, but title becomes the module label and text goes into an extra
    /// 410 by 120 text box.
    /// </summary>
    public void ShowDialogGachaAddition(int tex_id, int num, string title, string text, UIHandler handler, object arg)
    {
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.GET_ITEM));
        ModuleFrame.BuildConfig get_item = new ModuleFrame.BuildConfig();
        ModDialogGetItem.Param get_item_param = new ModDialogGetItem.Param();
        get_item_param.tex_id = tex_id;
        get_item_param.num = num;
        get_item_param.text = title;
        get_item.type = Module.TYPE.DLG_GET_ITEM;
        get_item.param = get_item_param;
        builds.Add(get_item);
        ModuleFrame.BuildConfig text_build = new ModuleFrame.BuildConfig();
        ModTextBox.Param text_param = new ModTextBox.Param();
        text_param.width = LOGINBONUS_TEXT_BOX_WIDTH;
        text_param.height = LOGINBONUS_TEXT_BOX_HEIGHT;
        text_param.margin = TEXT_BOX_MARGIN;
        text_param.text = text;
        text_param.align = ModTextBox.ALIGN.CENTER;
        text_build.type = Module.TYPE.DLG_TEXT_BOX;
        text_build.param = text_param;
        builds.Add(text_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, "SE_JIN_RE_GET");
        // anim is not a constructor argument, so it has to be set after construction. Every other
        // message keeps the default false, and ShowDialog(Message) adds the scale-in animation
        // only when anim is true.
        msg.anim = true;
		this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogGetRecipe(int recipe_id, int num, UIHandler handler, object arg)
    {
        // Builds the recipe popup: the recipe open info module, which gets only the id and count,
        // and an OK button.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.GET_RECIPE));
        ModuleFrame.BuildConfig recipe_open_info = new ModuleFrame.BuildConfig();
        ModDialogGetRecipe.Param recipe_open_param = new ModDialogGetRecipe.Param();
        recipe_open_param.recipe_id = recipe_id;
        recipe_open_param.num = num;
        recipe_open_info.type = Module.TYPE.DLG_RECIPE_OPEN_INFO;
        recipe_open_info.param = recipe_open_param;
        builds.Add(recipe_open_info);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, "SE_JIN_RE_GET");
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogGetBgm(int bgm_id, UIHandler handler, object arg)
    {
        // The count shown is always 1, next to the bgm icon and the bgm's name.
        ShowDialogIcon(UIParams.BGM_ICON_TEXID, 
            1, TextResource.GetBgmName(bgm_id),
            handler, arg);
    }

    public void ShowDialogRecipeLevelUp(int recipe_id, UIHandler handler, object arg)
    {
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.RECIPE_LEVELUP));
        ModuleFrame.BuildConfig recipe_levelup_info = new ModuleFrame.BuildConfig();
        ModDialogRecipeLevelUpInfo.Param recipe_levelup_param = new ModDialogRecipeLevelUpInfo.Param();
        recipe_levelup_param.recipe_id = recipe_id;
        recipe_levelup_info.type = Module.TYPE.DLG_RECIPE_LEVELUP_INFO;
        recipe_levelup_info.param = recipe_levelup_param;
        builds.Add(recipe_levelup_info);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, "SE_JIN_RE_LVUP");
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogTouchCounter(int recipe_id, int stack_num, UIHandler handler, object arg)
    {
        // This popup has no sound. Three button rows are stacked: COOK_AGAIN and CLEAR_COUNTER at
        // height 90, then OK at the default height 0. The back event is TAP_OK.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.NORMAL));
        ModuleFrame.BuildConfig served_recipe_info = new ModuleFrame.BuildConfig();
        ModDialogServedRecipeInfo.Param served_recipe_param = new ModDialogServedRecipeInfo.Param();
        served_recipe_param.recipe_id = recipe_id;
        served_recipe_param.stack_num = stack_num;
        served_recipe_info.type = Module.TYPE.DLG_SERVED_RECIPE_INFO;
        served_recipe_info.param = served_recipe_param;
        builds.Add(served_recipe_info);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.COOK_AGAIN, BUTTON_NORMAL_WIDTH, BUTTON_CLEAR_COUNTER_HEIGHT));
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.CLEAR_COUNTER, BUTTON_NORMAL_WIDTH, BUTTON_CLEAR_COUNTER_HEIGHT));
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogMultiButton(MultiButtonParam[] param, UIHandler handler, object arg)
    {
        // Passes null text, which selects the compact layout with no text box.
        ShowDialogMultiButton(null, Dialog.ALIGN.DEFAULT, param, handler, arg);
    }

    public void ShowDialogMultiButton(string text, Dialog.ALIGN align, MultiButtonParam[] param, UIHandler handler, object arg)
    {
		// A non-null text switches to the large layout: LARGE title, a 424 by 320 text box with
		// outbar, and a 426-wide OK button. Null text keeps the normal title and a 390-wide button
		// and leaves out the text box. The MultiButtonParam array itself becomes the multi-button
		// module's param.
		bool is_large = (text != null);
        ModDialogTitle.TITLE_TYPE titleType = ModDialogTitle.TITLE_TYPE.NORMAL;
		float button_width = BUTTON_NORMAL_WIDTH;
		if (is_large)
		{
			titleType = ModDialogTitle.TITLE_TYPE.LARGE;
            button_width = BUTTON_LARGE_WIDTH;
		}
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(titleType));
		if (is_large)
		{
            var text_build = new ModuleFrame.BuildConfig();
            var text_param = new ModTextBox.Param();
            text_param.width = TEXT_BOX_MULTIBUTTON_WIDTH;
            text_param.height = TEXT_BOX_MULTIBUTTON_HEIGHT;
            text_param.margin = TEXT_BOX_MARGIN;
            text_param.text = text;
            text_param.align = DialogAlignToTextBoxAlign(align);
            text_param.outbar = true;
            text_build.type = Module.TYPE.DLG_TEXT_BOX;
            text_build.param = text_param;
            builds.Add(text_build);
		}
        ModuleFrame.BuildConfig multi_button_build = new ModuleFrame.BuildConfig();
        multi_button_build.type = Module.TYPE.MULTI_BUTTON;
        multi_button_build.param = param;
        builds.Add(multi_button_build);

        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, button_width));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogPopEvent(int idol_id, UIHandler handler, object arg)
    {
        // If no idol info exists, the text box stays empty but the popup is still queued. The back
        // event is TAP_LATER, which pairs with the NOW_LATER buttons.
        Idol.IdolInfo info = IdolWork.GetIdolInfo(idol_id);
        string text = string.Empty;
        if(info != null)
        {
            text = string.Format(TextResource.GetText(196609u), 
                                    info.full_name);
        }
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.INFORMATION));
        ModuleFrame.BuildConfig text_build = new ModuleFrame.BuildConfig();
        ModTextBox.Param text_param = new ModTextBox.Param();
        text_param.width = EVENTPOPUP_TEXT_BOX_WIDTH;
        text_param.height = EVENTPOPUP_TEXT_BOX_HEIGHT;
        text_param.margin = TEXT_BOX_MARGIN;
        text_param.text = text;
        text_param.align = ModTextBox.ALIGN.CENTER;
        text_param.balloon = true;
        text_build.type = Module.TYPE.DLG_TEXT_BOX;
        text_build.param = text_param;
        builds.Add(text_build);
        ModuleFrame.BuildConfig face_build = new ModuleFrame.BuildConfig();
        ModIdolFace.Param face_param = new ModIdolFace.Param();
        face_param.idol_id = idol_id;
        face_build.type = Module.TYPE.IDOL_FACE;
        face_build.param = face_param;
        builds.Add(face_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.NOW_LATER, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_LATER, null);
        this.m_msgQueue.Enqueue(msg);
    }
    
    public void ShowDialogFurnitureOpen(int furniture_id, UIHandler handler, object arg)
    {
        // Builds the furniture-open popup with the furniture info module, an OK button and its own
        // get sound.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.OPEN_FURNITURE));
        ModuleFrame.BuildConfig furniture_info_build = new ModuleFrame.BuildConfig();
        ModDialogFurnitureInfo.Param furniture_info__param = new ModDialogFurnitureInfo.Param();
        furniture_info__param.furniture_id = furniture_id;
        furniture_info_build.type = Module.TYPE.DLG_FURNITURE_INFO;
        furniture_info_build.param = furniture_info__param;
        builds.Add(furniture_info_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, "SE_JIN_KAGU_GET");
        this.m_msgQueue.Enqueue(msg);

    }
    public void ShowDialogQuestResult(string name, string detail, bool success, ModDialogTitle.TITLE_TYPE titleType,
        UIHandler handler, object arg)
    {
        // The sound follows success: the OK label on success, the NG label on failure. detail is
        // shown through the butler message module, placed below the quest text box.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(titleType));
        var quest_text_box_build = new ModuleFrame.BuildConfig();
        var quest_text_box_param = new ModDialogQuestTextBox.Param();
        quest_text_box_param.title = name;
        quest_text_box_param.success = success;
        quest_text_box_build.type = Module.TYPE.DLG_QUEST_TEXT_BOX;
        quest_text_box_build.param = quest_text_box_param;
        builds.Add(quest_text_box_build);
        ModuleFrame.BuildConfig msg_build = new ModuleFrame.BuildConfig();
        ModDialogButlerMessage.Param msg_param = new ModDialogButlerMessage.Param();
        msg_param.msg = detail;
        msg_build.type = Module.TYPE.DLG_BUTLER_MESSAGE;
        msg_build.param = msg_param;
        builds.Add(msg_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM,
                                  handler, arg, UI_EVENT.TAP_OK, (!success) ? "SE_JIN_QUE_NG" : "SE_JIN_QUE_OK");
        this.m_msgQueue.Enqueue(msg);
    }
    
    public void ShowDialogQuestResult(int quest_id, bool success, 
                                      UIHandler handler, object arg)
    {
        // Derives the title, name and detail from quest_id and success, picking one of two text
        // resources for detail, then delegates to the overload above.
        var titleType = (success) ? ModDialogTitle.TITLE_TYPE.QUEST_SUCCESS : ModDialogTitle.TITLE_TYPE.QUEST_FAILURE;
        string name = TextResource.GetQuestName(quest_id);
        string detail = (!success) ? TextResource.GetText(131074u) : TextResource.GetText(131073u);
        this.ShowDialogQuestResult(name, detail, success,
            titleType, handler, arg);
    }
    public void ShowDialogEditor(string text, EditorParam param, UIHandler handler, object arg)
    {
        // Builds a single-prompt input: a 380-wide text, a 390 by 70 editor carrying param, and
        // YES/NO buttons with the back event mapped to TAP_NO.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.NORMAL));
        ModuleFrame.BuildConfig text_build = new ModuleFrame.BuildConfig();
        ModText.Param text_param = new ModText.Param();
        text_param.width = EDITOR_TEXT_WIDTH;
        text_param.text = text;
        text_build.type = Module.TYPE.TEXT;
        text_build.param = text_param;
        builds.Add(text_build);
        ModuleFrame.BuildConfig editor_build = new ModuleFrame.BuildConfig();
        ModEditor.Param editor_param = new ModEditor.Param();
        editor_param.edit_param = param;
        editor_param.width = EDITOR_INPUT_WIDTH;
        editor_param.height = EDITOR_INPUT_HEIGHT;
        editor_build.type = Module.TYPE.EDITOR;
        editor_build.param = editor_param;
        builds.Add(editor_build);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.YES_NO, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_NO, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogEditor(string text_before, string text_after, EditorParam param, UIHandler handler, object arg)
    {
        // Same as the overload above, but with a second text placed after the editor, so the order
        // is text_before, editor, text_after.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.NORMAL));

        ModuleFrame.BuildConfig text_build_0 = new ModuleFrame.BuildConfig();
        ModText.Param text_param_0 = new ModText.Param();
        text_param_0.width = EDITOR_TEXT_WIDTH;
        text_param_0.text = text_before;
        text_build_0.type = Module.TYPE.TEXT;
        text_build_0.param = text_param_0;
        builds.Add(text_build_0);

        ModuleFrame.BuildConfig editor_build = new ModuleFrame.BuildConfig();
        ModEditor.Param editor_param = new ModEditor.Param();
        editor_param.edit_param = param;
        editor_param.width = EDITOR_INPUT_WIDTH;
        editor_param.height = EDITOR_INPUT_HEIGHT;
        editor_build.type = Module.TYPE.EDITOR;
        editor_build.param = editor_param;
        builds.Add(editor_build);

        ModuleFrame.BuildConfig text_build_1 = new ModuleFrame.BuildConfig();
        ModText.Param text_param_1 = new ModText.Param();
        text_param_1.width = EDITOR_TEXT_WIDTH;
        text_param_1.text = text_after;
        text_build_1.type = Module.TYPE.TEXT;
        text_build_1.param = text_param_1;
        builds.Add(text_build_1);

        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.YES_NO, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM,
            handler, arg, UI_EVENT.TAP_NO, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogInputBirthDate(string text, DateTime default_date, Dialog.ALIGN align, UIHandler handler, object arg)
    {
        // Queued as an INPUT_BIRTHDATE message holding a parameter object rather than modules. The
        // constructor defaults leave it with no back event and no sound, and the alignment is
        // converted to the text box enum before queueing.
        DialogInputBirthDate.Param param = new DialogInputBirthDate.Param();
        param.text = text;
		param.default_date = default_date;
        param.align = DialogAlignToTextBoxAlign(align);
        Message msg = new Message(param, Message.TYPE.INPUT_BIRTHDATE, handler, arg);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogRecipeDetails(int recipe_id, bool new_flag, UIHandler handler, object arg)
    {
        // Builds a detail popup with the recipe info module and an OK button; it has no sound.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.NORMAL));
        ModuleFrame.BuildConfig recipe_info = new ModuleFrame.BuildConfig();
        ModRecipeInfo.Param copy_recipe_param = new ModRecipeInfo.Param();
        copy_recipe_param.recipe_id = recipe_id;
        copy_recipe_param.new_flag = new_flag;
        recipe_info.type = Module.TYPE.RECIPE_INFO;
        recipe_info.param = copy_recipe_param;
        builds.Add(recipe_info);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogFurnitureDetails(int furniture_id, Restaurant.RECIPE_RARELITY rare, 
                                        UIHandler handler, object arg)
    {
        // Builds a furniture detail popup with the furniture info module and an OK button; rare is
        // passed through unchanged.
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.NORMAL));
        ModuleFrame.BuildConfig food_info = new ModuleFrame.BuildConfig();
        ModFurnitureInfo.Param furniture_info_param = new ModFurnitureInfo.Param();
        furniture_info_param.furniture_id = furniture_id;
        furniture_info_param.rare = rare;
        food_info.type = Module.TYPE.FURNITURE_INFO;
        food_info.param = furniture_info_param;
        builds.Add(food_info);
        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
						          handler, arg, UI_EVENT.TAP_OK, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogIdolGoodsDetails(int furniture_id, bool new_flag, UIHandler handler, object arg)
    {
        // Rarity comes from GetRarity called with 2 and the id. That rarity then selects the
        // exchange cost, stored in rate, and the exchange rate, stored in unit_num. up_flag is
        // always false here.
        var info = RestaurantWork.Instance.GetFurnitureInfo(furniture_id);
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.NORMAL));
        var icon_build = new ModuleFrame.BuildConfig();
        var icon_param = new ModIdolGoodsInfo.Param();
        icon_param.name = TextResource.GetFurnitureName(furniture_id);
        icon_param.text = TextResource.GetFurnitureDescription(furniture_id);
        icon_param.tex_id = info.ui_tex_id;
        icon_param.idol_flag = info.idol_element;
		icon_param.rarity = RestaurantWork.Instance.GetRarity(2, furniture_id);
		icon_param.rate = (int)RestaurantWork.Instance.GetExchangeCost(icon_param.rarity);
		icon_param.unit_num = (int)RestaurantWork.Instance.GetExchangeRate(icon_param.rarity);
        icon_param.up_flag = false;
        icon_param.new_flag = new_flag;
        icon_build.type = Module.TYPE.IDOL_GOODS_INFO;
        icon_build.param = icon_param;
        builds.Add(icon_build);

        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.OK, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.CUSTOM, 
                                    handler, arg, UI_EVENT.TAP_OK, null);
        this.m_msgQueue.Enqueue(msg);
    }

    /**
     * クエストのポップアップ
     */
    public void ShowQuestPopDialog(int quest_id, UIHandler handler, object arg)
    {
        // Only the quest id travels in the message, and QuestPopDialogView.Show receives just that
        // id.
        QuestPopDialogView.Param dialog_param = new QuestPopDialogView.Param();
        dialog_param.quest_id = quest_id;
        Message msg = new Message(dialog_param, Message.TYPE.QUEST_POP, 
						          handler, arg, UI_EVENT.NONE, null);
        this.m_msgQueue.Enqueue(msg);
    }
    /**
     * ステージクエストのポップアップ
     */
	public void ShowStageQuestPopDialog(MenuStageQuestDetailsView.TYPE type, uint questId, UIHandler handler, object arg)
	{
		// ShowDialog(Message) casts this param back to MenuStageQuestDetailsView.Param when it
		// builds the view.
		MenuStageQuestDetailsView.Param dialog_param = new MenuStageQuestDetailsView.Param();
		dialog_param.type = type;
		dialog_param.questId = questId;
		Message msg = new Message(dialog_param, Message.TYPE.STAGE_QUEST_POP, 
								  handler, arg, UI_EVENT.NONE, null);
		this.m_msgQueue.Enqueue(msg);
	}
    /**
     * クエスト中ウィンドウ
     */
    public void ShowDialogQuestConditions(QuestConditionsView.Param param, UIHandler handler, object arg)
    {
        // The caller's parameter object is queued as is and handed to the view when it is shown.
        Message msg = new Message(param, Message.TYPE.QUEST_CONDITIONS, 
						          handler, arg, UI_EVENT.NONE, null);
        this.m_msgQueue.Enqueue(msg);
    }
    /**
     * 限定クエスト結果表示
     */
    public void ShowDialogChallengeQuestResult(uint questId, string tips, bool success, bool with_effect, UIHandler handler,
        object arg)
    {
        // When with_effect is false, a sound is chosen here: the GOOD label for success, NG
        // otherwise. With the effect, no label is set, so ShowDialog(Message) plays nothing. The
        // title is looked up among the boss quest names, with questId narrowed to int.
        var dialog_param = new ChallengeQuestResultDialogView.Param();
		dialog_param.title = TextResource.GetBossQuestName((int)questId);
		dialog_param.tips = tips;
		dialog_param.success = success;
        dialog_param.with_effect = with_effect;
        string se_label = null;
        if (!with_effect)
        {
            se_label = (!success) ? "SE_JIN_QUE_NG" : "SE_GA_BANG_GOOD";
        }
        Message msg = new Message(dialog_param, Message.TYPE.CHALLENGE_QUEST_RESULT, 
						          handler, arg, UI_EVENT.NONE, se_label);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogChallengeQuestDetails(DialogChallengeQuestDetails.Param param, UIHandler handler, object arg)
    {
        // Queued unchanged. Like the challenge result, this view is built from a prefab that
        // ShowDialog(Message) loads by resource path.
        Message msg = new Message(param, Message.TYPE.CHALLENGE_QUEST_DETAILS,
                                  handler, arg, UI_EVENT.NONE, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowDialogExchange(int furniture_id,UIHandler handler, object arg)
    {
        // Builds the exchange popup: an idol goods module showing the owned count, an exchange
        // module whose limits depend on how many pieces are placed, and EXCHANGE_CANCEL buttons.
        // The EXCHANGE message type routes it to ExchangeDialogView, and the back event is TAP_NO.
        var info = RestaurantWork.Instance.GetFurnitureInfo(furniture_id);
        var data = RestaurantWork.Instance.GetFurnitureData(furniture_id);
        List<ModuleFrame.BuildConfig> builds = new List<ModuleFrame.BuildConfig>();
        builds.Add(ModuleFrame.MakeBuildConfigTitle(ModDialogTitle.TITLE_TYPE.EXCHANGE));
		var icon_build = new ModuleFrame.BuildConfig();
		var icon_param = new ModIdolGoodsInfo.Param();
		icon_param.name = TextResource.GetFurnitureName(furniture_id);
		icon_param.text = TextResource.GetFurnitureDescription(furniture_id);
		icon_param.tex_id = info.ui_tex_id;
		icon_param.idol_flag = info.idol_element;
		icon_param.num = (int)data.num;
		icon_param.num_visible = true;
		icon_param.rarity = RestaurantWork.Instance.GetRarity(2, furniture_id);
		icon_param.rate = (int)RestaurantWork.Instance.GetExchangeCost(icon_param.rarity);
		icon_param.unit_num = (int)RestaurantWork.Instance.GetExchangeRate(icon_param.rarity);
		icon_param.up_flag = false;
        icon_param.no_margin = true;
		icon_build.param = icon_param;
		icon_build.type = Module.TYPE.IDOL_GOODS_INFO;
		builds.Add(icon_build);

        var exchange_build = new ModuleFrame.BuildConfig();
        var exchange_param = new ModDialogExchange.Param();
        // Computes the same rarity as above again, this time for the exchange module's cost and
        // rate.
        int rarity = RestaurantWork.Instance.GetRarity(2, furniture_id);
		exchange_param.unit_rate = (int)RestaurantWork.Instance.GetExchangeCost(rarity);
		exchange_param.unit_num = (int)RestaurantWork.Instance.GetExchangeRate(rarity);
        // rem_num is the owned count minus the number currently placed.
        int put_num = RestaurantManager.Instance.GetNumFurniture(info.id);
		int rem_num = (int)data.num - put_num;
		// For infinity furniture, max_num is 1 only when unit_num is 1 and none is placed,
		// otherwise 0, and put_num is reduced to 0 or 1.
		if( info.infinity )
		{
			exchange_param.max_num = exchange_param.unit_num == 1 ? (put_num > 0 ? 0 : 1) : 0;
			exchange_param.put_num = put_num <= 0 ? 0 : 1;
		}
		else
		{
			// Rounds the remainder down to a whole multiple of unit_num and yields 0 when unit_num
			// is 0. Example: owning 10 with 3 placed gives rem_num 7; with unit_num 3, 7 / 3 is 2,
			// so max_num is 6. Integer division truncates toward zero, so a rem_num of -4 gives
			// -3.
			exchange_param.max_num = 
				exchange_param.unit_num == 0 ? 0 :
					((rem_num) / (exchange_param.unit_num)) * exchange_param.unit_num;
			exchange_param.put_num = put_num;
		}
		exchange_build.param = exchange_param;
        exchange_build.type = Module.TYPE.DLG_EXCHANGE;
        builds.Add(exchange_build);

        builds.Add(MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE.EXCHANGE_CANCEL, BUTTON_NORMAL_WIDTH));
        Message msg = new Message(builds.ToArray(), Message.TYPE.EXCHANGE,
            handler, arg, UI_EVENT.TAP_NO, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowRecipeSortMenuPopDialog(UIHandler handler, object arg)
    {
        // The sort-menu and support-point popups carry no param; ShowDialog(Message) sets up those
        // views entirely by itself.
        Message msg = new Message(null, Message.TYPE.RECIPE_SORT_MENU,
            handler, arg, UI_EVENT.NONE, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowLayoutSortMenuPopDialog(UIHandler handler, object arg)
    {
        Message msg = new Message(null, Message.TYPE.LAYOUT_SORT_MENU,
            handler, arg, UI_EVENT.NONE, null);
        this.m_msgQueue.Enqueue(msg);
    }

    public void ShowIdolGoodsSortMenuPopDialog(UIHandler handler, object arg) {
        Message msg = new Message(null, Message.TYPE.IDOL_GOODS_SORT_MENU,
            handler, arg, UI_EVENT.NONE, null);
        this.m_msgQueue.Enqueue(msg);
    }
    
    public void ShowIdolSupportPointDetailPopDialog(UIHandler handler, object arg) {
        Message msg = new Message(null, Message.TYPE.IDOL_SUPPORT_POINT_DETAIL,
            handler, arg, UI_EVENT.NONE, null);
        this.m_msgQueue.Enqueue(msg);
    }
    
    
    
    /**
     * ポップアップを表示する
     */
    DialogView ShowDialog( Message msg )
    {
        // Creates the view that matches msg.type through the controller, passes it the handler and
        // argument, then shows it with the param. A param read with as becomes null on a type
        // mismatch, while a direct cast throws InvalidCastException. For an unsupported type the
        // method logs an error and returns null.
        DialogView v = null;
        switch ( msg.type )
        {
        case Message.TYPE.CUSTOM:
            var dialog = this.Controller.CreateDialogView<CustomDialogView>();
            dialog.SetUIHandler( msg.handler, msg.arg );
            dialog.Show( msg.param as ModuleFrame.BuildConfig[], msg.back_event );
            // Only CUSTOM messages honor anim: the scale-in panel is added to the new view and
            // started right away.
            if(msg.anim){
                var panel = AddScaleAnimation(dialog.gameObject);
                panel.BringIn();
            }
            v = dialog;
            break;
        case Message.TYPE.INPUT_BIRTHDATE:
            var dlg_input_birthdate = this.Controller.CreateDialogView<DialogInputBirthDate>();
            dlg_input_birthdate.SetUIHandler( msg.handler, msg.arg );
            dlg_input_birthdate.Show( msg.param as DialogInputBirthDate.Param );
            v = dlg_input_birthdate;
            break;
        case Message.TYPE.QUEST_POP:
            var quest_pop = this.Controller.CreateDialogView<QuestPopDialogView>();
            var quest_pop_param = msg.param as QuestPopDialogView.Param;
            quest_pop.SetUIHandler(msg.handler, msg.arg);
            quest_pop.Show(quest_pop_param.quest_id);
            v = quest_pop;
            break;
	    case Message.TYPE.STAGE_QUEST_POP:
		    var stage_quest_pop = this.Controller.CreateDialogView<StageQuestPopDialogView>();
		    stage_quest_pop.SetUIHandler(msg.handler, msg.arg);
		    stage_quest_pop.Show((MenuStageQuestDetailsView.Param)msg.param);
		    v = stage_quest_pop;
		    break;
        case Message.TYPE.QUEST_CONDITIONS:
	        var dialog_quest_conditions = this.Controller.CreateDialogView<QuestConditionsDialogView>();
	        dialog_quest_conditions.SetUIHandler(msg.handler, msg.arg);
	        dialog_quest_conditions.Show((QuestConditionsView.Param)msg.param);
	        v = dialog_quest_conditions;
	        break;
        case Message.TYPE.CHALLENGE_QUEST_RESULT:
            // The two challenge quest views are built from prefabs loaded with Resources.Load by
            // path and passed to CreateDialogView.
            var dialog_quest_result = this.Controller.CreateDialogView<ChallengeQuestResultDialogView>
                (UnityEngine.Resources.Load("UI/Dialog/ChallengeQuestResultDialogView"));
            dialog_quest_result.SetUIHandler(msg.handler, msg.arg);
            dialog_quest_result.Show((ChallengeQuestResultDialogView.Param)msg.param);
            v = dialog_quest_result;
            break;
        case Message.TYPE.CHALLENGE_QUEST_DETAILS:
            var dialog_challenge_quest_details = this.Controller.CreateDialogView<DialogChallengeQuestDetails>
                (UnityEngine.Resources.Load("UI/Dialog/DialogChallengeQuestDetails"));
            dialog_challenge_quest_details.SetUIHandler(msg.handler, msg.arg);
            dialog_challenge_quest_details.Show((DialogChallengeQuestDetails.Param)msg.param);
            v = dialog_challenge_quest_details;
            break;
        case Message.TYPE.VIEW_LAYOUT:
            var dialog_lyt = this.Controller.CreateDialogView<DialogViewLyt>();
            dialog_lyt.SetUIHandler(msg.handler, msg.arg);
            dialog_lyt.Show((byte[])msg.param);
            v = dialog_lyt;
            break;
        case Message.TYPE.EXCHANGE:
            var exchange_dialog = this.Controller.CreateDialogView<ExchangeDialogView>();
            exchange_dialog.SetUIHandler(msg.handler, msg.arg);
            exchange_dialog.Show(msg.param as ModuleFrame.BuildConfig[], msg.back_event);
            v = exchange_dialog;
            break;
        case Message.TYPE.RECIPE_SORT_MENU:
            var recipe_sort_pop = this.Controller.CreateDialogView<RecipeSortMenuPopDialogView>();
            recipe_sort_pop.SetUIHandler(msg.handler, msg.arg);
            recipe_sort_pop.Show();
            v = recipe_sort_pop;
            break;
        case Message.TYPE.LAYOUT_SORT_MENU:
            // The layout and idol goods sort menus share LayoutSortMenuPopDialogView and differ
            // only in the type passed to Show.
            var layout_sort_pop = this.Controller.CreateDialogView<LayoutSortMenuPopDialogView>();
            layout_sort_pop.SetUIHandler(msg.handler, msg.arg);
            layout_sort_pop.Show(MenuLayoutSortSelectView.TYPE.LAYOUT);
            v = layout_sort_pop;
            break;
        case Message.TYPE.IDOL_GOODS_SORT_MENU:
            var idol_sort_pop = this.Controller.CreateDialogView<LayoutSortMenuPopDialogView>();
            idol_sort_pop.SetUIHandler(msg.handler, msg.arg);
            idol_sort_pop.Show(MenuLayoutSortSelectView.TYPE.IDOL_GOODS);
            v = idol_sort_pop;
            break;
        case Message.TYPE.IDOL_SUPPORT_POINT_DETAIL:
            var sp_detail_pop = this.Controller.CreateDialogView<IdolSupportPointDetailPopDialogView>();
            sp_detail_pop.SetUIHandler(msg.handler, msg.arg);
            sp_detail_pop.Show();
            v = sp_detail_pop;
            break;
        default:
            DebugUtil.LogError("DialogManager: unsupported menu type ->" + msg.type);
            break;
        }
        // Reached after the default case, or if view creation returned null; LateUpdate then
        // leaves m_curDlg null.
        if (v == null)
        {
            DebugUtil.LogError("DialogManager: failed to show dialog.");
            return null;
        }
        // The sound plays only once a view exists, so a message dropped above stays silent.
        if (!string.IsNullOrEmpty(msg.se_label))
        {
            this.Sound.PlaySe(msg.se_label, 0f);
        }

        return v;
    }

    /// <summary>
    /// A queued request. Depending on type, param holds a BuildConfig array, a typed parameter
    /// object, a byte array or null, and ShowDialog(Message) uses type to pick the view.
    /// </summary>
    private class Message
    {
        public enum TYPE
        {
            CUSTOM,
            VIEW_LAYOUT,
            INPUT_BIRTHDATE,
            QUEST_POP,
	        STAGE_QUEST_POP,
            QUEST_CONDITIONS,
            CHALLENGE_QUEST_RESULT,
            CHALLENGE_QUEST_DETAILS,
            EXCHANGE,
            RECIPE_SORT_MENU,
            LAYOUT_SORT_MENU,
            IDOL_GOODS_SORT_MENU,
            IDOL_SUPPORT_POINT_DETAIL
        }
        public object param;
        public TYPE type;
        public UIHandler handler;
        public object arg;
        /// <summary>
        /// Handed only to CUSTOM and EXCHANGE views; the other view types never receive it.
        /// </summary>
        public UI_EVENT back_event;
        /// <summary>
        /// Sound label played when the view is created; null or empty means no sound.
        /// </summary>
        public string se_label;
        /// <summary>
        /// Read only for CUSTOM messages; it is false unless set after construction.
        /// </summary>
        public bool anim;
        public Message(object param, TYPE type, UIHandler handler, object arg, 
                       UI_EVENT back_event = UI_EVENT.NONE, string se_label = null)
        {
            this.param = param;
            this.type = type;
            this.handler = handler;
            this.arg = arg;
            this.back_event = back_event;
            this.se_label = se_label;
        }
    }

    static ModuleFrame.BuildConfig MakeBuildConfigButton(ModDialogBtn.BUTTON_TYPE btn_type, float width = BUTTON_NORMAL_WIDTH, float height = 0.0f)
    {
        // Forwards to ModuleFrame, with a default width of 390 and a default height of 0.
        return ModuleFrame.MakeBuildConfigButton(btn_type, width, height);
    }

    static ModTextBox.ALIGN DialogAlignToTextBoxAlign(Dialog.ALIGN dialog_align)
    {
        // Maps each Dialog alignment to its text box counterpart; any unlisted value falls back to
        // DEFAULT.
        ModTextBox.ALIGN align = ModTextBox.ALIGN.DEFAULT;
        switch (dialog_align)
        {
        case Dialog.ALIGN.DEFAULT:
            align = ModTextBox.ALIGN.DEFAULT;break;
        case Dialog.ALIGN.CENTER:
            align = ModTextBox.ALIGN.CENTER;break;
        case Dialog.ALIGN.LEFT:
            align = ModTextBox.ALIGN.LEFT;break;
        case Dialog.ALIGN.RIGHT:
            align = ModTextBox.ALIGN.RIGHT;break;
        default:
            align = ModTextBox.ALIGN.DEFAULT;break;
        }
        return align;
    }
    
    /**
	 * 汎用アニメーション
	 */
	static UIPanel AddScaleAnimation( GameObject go )
	{
		// Adds a UIPanel to the dialog object and appends a scale element to its first transition.
		// The element grows the dialog from zero to full size over 0.8 seconds with BackOut easing
		// and no delay. The caller starts it with BringIn.
		UIPanel panel = go.AddComponent<UIPanel>();
		AnimParams param = panel.transitions.list[0].AddElement( EZAnimation.ANIM_TYPE.Scale );
		param.delay = 0.0f;
		param.duration = 0.8f;
		param.easing = EZAnimation.EASING_TYPE.BackOut;
		param.mode = EZAnimation.ANIM_MODE.FromTo;
		param.vec = Vector3.zero;
		param.vec2 = Vector3.one;
		return panel;
	}

	/// <summary>
	/// Drops only pending messages. The dialog already on screen and the system dialog stay, and
	/// the handlers of dropped messages are never handed to a view.
	/// </summary>
	public void ClearMessageQueue()
	{
		m_msgQueue.Clear();
	}

    /// <summary>
    /// Requests waiting in first-in, first-out order: the Show methods fill it and LateUpdate
    /// drains it, one message per frame at most.
    /// </summary>
    private Queue<Message> m_msgQueue;
    /// <summary>
    /// The normal dialog on screen, or null. m_curDlgMsg is the message it was built from, and it
    /// is the only message HideDialog can match.
    /// </summary>
    private DialogView m_curDlg;
    /// <summary>
    /// The system yes/no view, kept apart from the queue and torn down first in LateUpdate.
    /// </summary>
    private DialogView m_curDlgSys;
    private Message m_curDlgMsg;
    /// <summary>
    /// Tracks whether the DIALOG layer was made visible for m_curDlg, and feeds IsBusy.
    /// </summary>
    private bool m_visible;
    private UIController m_ctrl;
    private SoundPlayer m_sound;
	InputManager m_InputManager = null;
}
