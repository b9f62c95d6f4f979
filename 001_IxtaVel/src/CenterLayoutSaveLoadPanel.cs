/*
 * Drives the layout save/load panel of the lower screen. It places the slot buttons and decides,
 * per slot, whether the save, load, locked or unable button is visible. It also writes slot names,
 * marks the chosen slot, and turns taps and the hardware back button into UI_EVENT calls to the
 * registered handlers. Button positions read the static m_CenterLayoutSaveLoadPanelValiable, which
 * ShowLayoutEditSaveLoadLayoutPanelCenter creates on first use, so that call must come before the
 * position helpers. The handler dictionary exists only after Awake. Screen, input-blocking and
 * fade overlays are built from prefabs on first use and then reused.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 下画面の中央パート USW/USシーン部分のスクリプト.
/// </summary>
public class CenterLayoutSaveLoadPanel : MonoBehaviour
{
    /// <summary>
    /// レイアウトのセーブ、ロードに必要なExcelデータ
    /// <summary>
    public class CenterLayoutSaveLoadPanelValiable
    {
        /// <summary>
        /// These fields hold the layout values for the slot buttons: a base Y and a per-slot step,
        /// Y offsets for the current-layout and initial-layout buttons, and whether the
        /// current-layout button goes above slot 1 or below the last usable slot.
        /// </summary>
        public float fLayoutSaveLoadButtonPosBase;
        public float fLayoutSaveLoadButtonPosSize;
        public float fLayoutSaveLoadNowButtonTransPos;
        public float fLayoutSaveLoadInitButtonTransPos;
        public bool isLayoutSaveLoadNowButtonTransFirst;
        public bool isUseExplanationPanel;
        public CenterLayoutSaveLoadPanelValiable()
        {
            // With these defaults slot i sits at Y = 220 - 95 * i, so slot 1 is at 125 and slot 5
            // at -255.
            fLayoutSaveLoadButtonPosBase = 220;
            fLayoutSaveLoadButtonPosSize = 95;
            fLayoutSaveLoadNowButtonTransPos = 45;
            fLayoutSaveLoadInitButtonTransPos = 45;
            isLayoutSaveLoadNowButtonTransFirst = true;
            isUseExplanationPanel = false;
        }
    }

    /// <summary>
    /// Number of real slots. The show/hide loops run to twice this value, and every index above it
    /// is only ever hidden.
    /// </summary>
    public const int LAYOUT_SLOT_MAX = 5;
    public const string LAYOUT_SLOT_PASS = "LowerPanelManager/LytEditLayoutSaveLoadCenter/";
    /// <summary>
    /// Fixed X for every slot, locked and unable button. Hiding a save or load button also snaps
    /// its X back to this value.
    /// </summary>
    public const float SAVE_SLOT_BASIS_POS_X = -230.0f;

    [SerializeField] private UIPanelManager m_mainPanel = null;
    [SerializeField] private UIPanelManager m_itemPanel = null;
    [SerializeField] private UIPanel m_dragPanel = null;
	
    [SerializeField] private Object m_prefabNotificationMark = null;
    [SerializeField] protected Object m_prefabPopUp;
    [SerializeField] protected Object m_prefabScreen;
    [SerializeField] protected Object m_prefabFade;
    protected readonly Vector3 POPUP_LOCAL_POS = new Vector3(-31, -73, -0.21f);
    protected GameObject m_popupObj = null;
    protected GameObject m_screenObj = null;
    protected GameObject m_disableInputObj = null;
    protected GameObject m_fadeObj = null;
	
    private Dictionary<UIHandler, object> m_dictHandlers = null;
    private object m_arg = null;
    private UIController m_ctrl = null;
    /// <summary>
    /// Static, so all instances share one cached ResourceManager once any of them has asked for it.
    /// </summary>
    private static ResourceManager m_resource = null;
    private SoundPlayer m_sound = null;
    private InputManager m_InputManager = null;

	//固定ボタン位置用の変数
	public static CenterLayoutSaveLoadPanelValiable m_CenterLayoutSaveLoadPanelValiable;

    /// <summary>
    /// Cached on first use from the UIController on HUDCamera/Root. Update reads its IsVisible and
    /// skips back-button handling while that controller is showing.
    /// </summary>
    protected UIController Controller {
        get { 
            if (m_ctrl == null) {
                GameObject obj = GameObject.Find("HUDCamera/Root");
                m_ctrl = obj.GetComponent<UIController>();
            }
            return m_ctrl;
        }
    }

    protected static ResourceManager ResourceMgr {
        get { 
            if (m_resource == null) {
                m_resource = GameObject.Find("ResourceManager").GetComponent<ResourceManager>();
            }
            return m_resource;
        }
    }

    protected SoundPlayer Sound {
        get { 
            if (m_sound == null) {
                m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
            }
            return m_sound;
        }
    }

    protected InputManager InputMgr {
        get { 
            if (m_InputManager == null) {
                m_InputManager = GameObject.Find("InputManager").GetComponent<InputManager>();
            }
            return m_InputManager;
        }
    }
	
    // ------------------------------------------------------------------------
    // Public Method
    // ------------------------------------------------------------------------
    /// <summary>
    /// UIイベントハンドラを設定します.
    /// </summary>
    /// <param name="handler">Handler.</param>
    /// <param name="arg">Argument.</param>
    public void SetHandler(UIHandler handler, object arg) {
        // Clears every handler before adding, which leaves this one as the only listener.
        m_dictHandlers.Clear();
        m_dictHandlers.Add(handler, arg);
    }
	
    /// <summary>
    /// UIイベントハンドラを追加します.
    /// </summary>
    /// <param name="handler">Handler.</param>
    /// <param name="arg">Argument.</param>
    public void AddHandler(UIHandler handler, object arg) {
        // Dictionary.Add throws ArgumentException when the handler is already registered. None of
        // these three methods may run from inside a handler during NotifyListener, because
        // changing a dictionary while it is being enumerated throws.
        m_dictHandlers.Add(handler, arg);
    }
	
    /// <summary>
    /// UIイベントハンドラを削除します.
    /// </summary>
    /// <param name="handler">Handler.</param>
    public void RemoveHandler(UIHandler handler) {
        m_dictHandlers.Remove(handler);
    }

    /// <summary>
    /// セーブ,ロード画面を表示する
    /// ただし,カーソルは合わせません
    /// <summary>
    public void ShowLayoutEditSaveLoadLayoutPanelCenter(bool isSave,int SelectButton,bool isSelectButton, bool isNowLayout, int iUserUseNum)
    {
        // The layout values are created only when none exist yet. Values already set on the static
        // field, for example by an earlier panel, are kept and shared by every instance.
        if (m_CenterLayoutSaveLoadPanelValiable == null)
        {
	        // 表示位置定数の初期化
            m_CenterLayoutSaveLoadPanelValiable = new CenterLayoutSaveLoadPanelValiable();
        }

		// Hiding every slot button first resets them all. This method itself shows none of them,
		// so slots stay hidden until LayoutBtnShowUserUseNum or SetLayoutBtnBase runs. The
		// positioning below relies on the layout values created just above.
		HideAllBtn();
        m_mainPanel.BringIn("LytEditLayoutSaveLoadCenter");

        // ボタン位置計算
        SetAllButtonPos();
        // Only marks the selection. The caller's isSelectButton arrives as the isNotSelectSaveData
        // flag, so passing true leaves the slot unselected.
        SetSaveLoadBtnShow(isSave, SelectButton, isSelectButton, isNowLayout, iUserUseNum);
    }

    /// <summary>
    /// 全ボタンを所定の場所に移動させる
    /// <summary>
    public void SetAllButtonPos()
    {
		// For slots 1 to 5, the save, load, locked and unable buttons of a slot share one spot. X
		// is SAVE_SLOT_BASIS_POS_X, Y comes from GetLayoutButtonPos, and Z is kept. Every one of
		// these child names must exist under this transform.
		for (int i = 1; i <= LAYOUT_SLOT_MAX; i++) {
			// セーブ.
			Transform btnTransform = this.transform.FindChild(LAYOUT_SLOT_PASS + GetBtnLayoutName(i, true));
			Vector3 pos = btnTransform.localPosition;
			btnTransform.localPosition = new Vector3(SAVE_SLOT_BASIS_POS_X, GetLayoutButtonPos(i), pos.z);
						
			// ロード.
			btnTransform = this.transform.FindChild(LAYOUT_SLOT_PASS + GetBtnLayoutName(i, false));
			pos = btnTransform.localPosition;
			btnTransform.localPosition = new Vector3(SAVE_SLOT_BASIS_POS_X, GetLayoutButtonPos(i), pos.z);
            
			// 鍵.
			btnTransform = this.transform.FindChild("LowerPanelManager/LytEditLayoutSaveLoadCenter/BtnLayoutLocked" + i);
			pos = btnTransform.localPosition;
			btnTransform.localPosition = new Vector3(SAVE_SLOT_BASIS_POS_X, GetLayoutButtonPos(i), pos.z);
            
			// 解放条件ボタン
			btnTransform = this.transform.FindChild("LowerPanelManager/LytEditLayoutSaveLoadCenter/BtnLayoutUnable" + i);
			pos = btnTransform.localPosition;
			btnTransform.localPosition = new Vector3(SAVE_SLOT_BASIS_POS_X, GetLayoutButtonPos(i), pos.z);
		}
    }

    /// <summary>
    /// 選択状態の円表示.
    /// /// </summary>
    public void SetSelectLayoutBtnShow(int nSelectButton, bool isSave,bool isNotSelectSaveData, bool isNowLayoutBtn)
	{
        // The current-layout buttons are found by global name and only switched on; nothing here
        // switches them off.
        if(isNowLayoutBtn)
        {
            if(isSave)
            {
                UIRadioBtn sz = UnityEngine.GameObject.Find("BtnNowLayoutSave").GetComponentInChildren<UIRadioBtn>();
                sz.Value = true;
            }else
            {
                UIRadioBtn sz = UnityEngine.GameObject.Find("BtnNowLayoutLoad").GetComponentInChildren<UIRadioBtn>();
                sz.Value = true;
            }
        }else
        {
            UnityEngine.Transform nowTrans = this.transform.FindChild(LAYOUT_SLOT_PASS + GetBtnLayoutName(nSelectButton, isSave));
            UIRadioBtn sz = nowTrans.GetComponent<UIRadioBtn>();
            sz.Value = true;

            // With the flag set, the slot is turned on and then straight back off, so the call
            // ends with that slot unselected.
            if(isNotSelectSaveData)
            {
                sz.Value = false;
            }
        }
    }

    /// <summary>
    /// レイアウトのボタンを表示する.
    /// </summary>
    public void SetLayoutBtnBase(int nUserUseNum, bool[] isUseBtn, string[] layoutName, bool isSave)
    {
        // Order of work: per-slot visibility first, then names for the usable slots, then the
        // current-layout and initial-layout buttons for the chosen mode.
        LayoutBtnShowUserUseNum(nUserUseNum, isSave);

	    // レイアウトデータの名前を反映させる
	    SetLayoutNameBtnAll(nUserUseNum, isUseBtn, layoutName, isSave);

        // Save mode shows only the current-layout save button, placed by GetNowLayoutBtnPos. Load
        // mode shows the current-layout load button and the initial-layout button, which sits
        // below the last slot. Every button hidden here also has its label emptied.
        if(isSave)
        {
            UIRadioBtn ladoNow = UnityEngine.GameObject.Find("BtnNowLayoutLoad").GetComponentInChildren<UIRadioBtn>();
            ladoNow.Hide(true);
            SpriteTextAdjuster moji = ladoNow.transform.FindChild("TextNowLayoutLoad").GetComponent<SpriteTextAdjuster>();
            moji.Text = string.Empty;

            UIRadioBtn saveNow = UnityEngine.GameObject.Find("BtnNowLayoutSave").GetComponentInChildren<UIRadioBtn>();
            saveNow.Hide(false);
            UnityEngine.Vector3 pos = saveNow.transform.localPosition;
            saveNow.transform.localPosition = new UnityEngine.Vector3(pos.x, GetNowLayoutBtnPos(nUserUseNum), pos.z);
            SpriteTextAdjuster moji2 = saveNow.transform.FindChild("TextNowLayoutSave").GetComponent<SpriteTextAdjuster>();
            moji2.Text = TextResource.GetText(458769u);

            UIRadioBtn initlado = UnityEngine.GameObject.Find("BtnInitLayoutLoad").GetComponentInChildren<UIRadioBtn>();
            initlado.Hide(true);
            SpriteTextAdjuster moji3 = initlado.transform.FindChild("TextInitLayoutLoad").GetComponent<SpriteTextAdjuster>();
            moji3.Text = string.Empty;
        }else
        {
            UIRadioBtn saveNow = UnityEngine.GameObject.Find("BtnNowLayoutSave").GetComponentInChildren<UIRadioBtn>();
            saveNow.Hide(true);
            SpriteTextAdjuster moji = saveNow.transform.FindChild("TextNowLayoutSave").GetComponent<SpriteTextAdjuster>();
            moji.Text = string.Empty;

            UIRadioBtn ladoNow = UnityEngine.GameObject.Find("BtnNowLayoutLoad").GetComponentInChildren<UIRadioBtn>();
            ladoNow.Hide(false);
            UnityEngine.Vector3 pos1 = ladoNow.transform.localPosition;
            ladoNow.transform.localPosition = new UnityEngine.Vector3(pos1.x, GetNowLayoutBtnPos(nUserUseNum), pos1.z);
            SpriteTextAdjuster moji1 = ladoNow.transform.FindChild("TextNowLayoutLoad").GetComponent<SpriteTextAdjuster>();
            moji1.Text = TextResource.GetText(458769u);

            UIRadioBtn initlado = UnityEngine.GameObject.Find("BtnInitLayoutLoad").GetComponentInChildren<UIRadioBtn>();
            initlado.Hide(false);
            UnityEngine.Vector3 pos2 = initlado.transform.localPosition;
            initlado.transform.localPosition = new UnityEngine.Vector3(pos2.x, GetInitLayoutBtnPos(), pos2.z);
            SpriteTextAdjuster moji2 = initlado.transform.FindChild("TextInitLayoutLoad").GetComponent<SpriteTextAdjuster>();
            // This is the same text id that GetInitLayoutNameBtn returns, so that method reports
            // this label.
            moji2.Text = TextResource.GetText(458787u);
        }
    }

    /// <summary>
    /// メインレイヤーで使用できる数だけセーブかロードのボタンを表示する.
    /// </summary>
    public void LayoutBtnShowUserUseNum(int nUserUseNum, bool isSave)
    {
        // Example, nUserUseNum 3 in save mode: slots 1 to 3 show save buttons, slot 4 shows the
        // locked button, slot 5 shows the unable button, and indices 6 to 10 hide all four kinds.
        // In load mode, slots 1 to 3 show load buttons and the rest show nothing. In save mode,
        // nUserUseNum 5 or more leaves no locked button, while 0 makes slot 1 the locked one.
        for(int nLayoutLoop = 1; nLayoutLoop <= LAYOUT_SLOT_MAX*2; nLayoutLoop++)
        {
            if(nLayoutLoop > LAYOUT_SLOT_MAX)
            {
                HideLayoutSaveBtn(nLayoutLoop);
                HideLayoutLoadBtn(nLayoutLoop);
                HideLayoutLockedBtn(nLayoutLoop);
                HideLayoutUnableBtn(nLayoutLoop);
            }else if(isSave)
            {
                HideLayoutLoadBtn(nLayoutLoop);

                if(nLayoutLoop <= nUserUseNum)
                {
                    ShowLayoutSaveBtn(nLayoutLoop);
                    HideLayoutLockedBtn(nLayoutLoop);
                } else
                {
                    HideLayoutSaveBtn(nLayoutLoop);

                    // 選択番号がユーザーが使えるボタン数 + 1 なら強制的にアンロックボタンを表示させる
                    if (nLayoutLoop == (nUserUseNum + 1))
                    {
                        // アンロックボタンを表示
                        ShowLayoutLockedBtn(nLayoutLoop);
                        HideLayoutUnableBtn(nLayoutLoop);
                    } else
                    {
                        // アンロックボタンを非表示
                        HideLayoutLockedBtn(nLayoutLoop);
                        ShowLayoutUnableBtn(nLayoutLoop);
                    }
                }
            }else
            {
                HideLayoutSaveBtn(nLayoutLoop);
                HideLayoutLockedBtn(nLayoutLoop);
                HideLayoutUnableBtn(nLayoutLoop);

                if(nLayoutLoop <= nUserUseNum)
                {
                    ShowLayoutLoadBtn(nLayoutLoop);
                } else
                {
                    HideLayoutLoadBtn(nLayoutLoop);
                }
            }
        }
    }

    /// <summary>
    /// セーブボタン表示
    /// <summary>
    public void ShowLayoutSaveBtn(int nSelect)
    {
        // The null check covers a child that has no UIRadioBtn; the child itself must exist. The
        // object is activated before Hide(false) is applied.
        UIRadioBtn sz = this.transform.FindChild(LAYOUT_SLOT_PASS + GetBtnLayoutName(nSelect, true)).GetComponent<UIRadioBtn>();
        if(sz != null)
        {
            sz.gameObject.SetActive(true);
            sz.Hide(false);
        }
    }

    /// <summary>
    /// セーブボタン非表示
    /// <summary>
    public void HideLayoutSaveBtn(int nSelect)
    {
        // Hiding fully resets the button: selection is cleared, the button is hidden, X snaps back
        // to SAVE_SLOT_BASIS_POS_X, and the object is deactivated. A later Show therefore starts
        // unselected at the base X.
        UIRadioBtn sz = this.transform.FindChild(LAYOUT_SLOT_PASS + GetBtnLayoutName(nSelect, true)).GetComponent<UIRadioBtn>();
        if(sz != null)
        {
            sz.Value = false;
            sz.Hide(true);
            UnityEngine.Vector3 pos = sz.transform.localPosition;
            pos.x = SAVE_SLOT_BASIS_POS_X;
            sz.transform.localPosition = pos;
            sz.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ロードボタン表示
    /// <summary>
    public void ShowLayoutLoadBtn(int nSelect)
	{
        UIRadioBtn lado= this.transform.FindChild(LAYOUT_SLOT_PASS + GetBtnLayoutName(nSelect, false)).GetComponent<UIRadioBtn>();
		if(lado != null)
		{
			lado.gameObject.SetActive(true);
			lado.Hide(false);
		}
    }
		
    /// <summary>
    /// ロードボタン非表示
    /// <summary>
    public void HideLayoutLoadBtn(int nSelect)
	{	
        // Mirrors HideLayoutSaveBtn, using the load button name.
        UIRadioBtn lado = this.transform.FindChild(LAYOUT_SLOT_PASS + GetBtnLayoutName(nSelect, false)).GetComponent<UIRadioBtn>();
		if(lado != null)
		{
            lado.Value = false;
            lado.Hide(true);
            UnityEngine.Vector3 pos = lado.transform.localPosition;
            pos.x = SAVE_SLOT_BASIS_POS_X;
            lado.transform.localPosition = pos;
            lado.gameObject.SetActive(false);
		}
	}
	
    /// <summary>
    /// 解放ボタン表示
    /// <summary>
    public void ShowLayoutLockedBtn(int nSelect)
    {
        // Locked buttons are plain objects toggled only by activation. Unable buttons are toggled
        // the same way, except that hiding one also clears its input delegate.
        UnityEngine.GameObject lado = this.transform.FindChild("LowerPanelManager/LytEditLayoutSaveLoadCenter/BtnLayoutLocked" + nSelect).gameObject;
        if (lado != null)
        {
            lado.SetActive(true);
        }
    }
		
    /// <summary>
    /// 解放ボタン非表示
    /// <summary>
    public void HideLayoutLockedBtn(int nSelect)
    {	
        UnityEngine.GameObject lado = this.transform.FindChild("LowerPanelManager/LytEditLayoutSaveLoadCenter/BtnLayoutLocked" + nSelect).gameObject;
        if (lado != null)
        {
            lado.SetActive(false);
        }
    }

    /// <summary>
    /// 条件ボタン表示
    /// <summary>
    public void ShowLayoutUnableBtn(int nSelect)
    {
        UIButton lado = this.transform.FindChild("LowerPanelManager/LytEditLayoutSaveLoadCenter/BtnLayoutUnable" + nSelect).gameObject.GetComponent<UIButton>();
        if (lado != null)
        {
            lado.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 条件ボタン非表示
    /// <summary>
    public void HideLayoutUnableBtn(int nSelect)
    {
        UIButton lado = this.transform.FindChild("LowerPanelManager/LytEditLayoutSaveLoadCenter/BtnLayoutUnable" + nSelect).gameObject.GetComponent<UIButton>();
        if (lado != null)
        {
            // The input delegate is cleared on every hide, and ShowLayoutUnableBtn sets none back.
            // Any delegate a caller wants must be attached after showing.
            lado.SetInputDelegate(null);
            lado.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 全選択ボタンを非表示にする
    /// <summary>
    public void HideAllBtn()
    {
        // Walks all ten indices, the same range that LayoutBtnShowUserUseNum covers.
        for(int nLayoutLoop = 1; nLayoutLoop <= LAYOUT_SLOT_MAX*2; nLayoutLoop++)
        {
            HideLayoutSaveBtn(nLayoutLoop);
            HideLayoutLoadBtn(nLayoutLoop);
            HideLayoutLockedBtn(nLayoutLoop);
            HideLayoutUnableBtn(nLayoutLoop);
        }
    }

    /// <summary>
    /// 表示,非表示
    /// <summary>
    public void SetLayoutBtnHide(int SelectButton, bool isHide, bool isSave)
    {
        // Unlike the FindChild lookups, this method and the two name methods below search the
        // whole scene by object name. GameObject.Find only returns active objects, so the button
        // must be active for the lookup to succeed.
        UIRadioBtn radioBtn = UnityEngine.GameObject.Find(GetBtnLayoutName(SelectButton,isSave)).GetComponentInChildren<UIRadioBtn>();
        radioBtn.Hide(isHide);
        SpriteTextAdjuster moji = radioBtn.transform.FindChild(GetTextLayoutName(SelectButton,isSave)).GetComponent<SpriteTextAdjuster>();
        // Showing again does not restore the label; SetLayoutNameBtn has to write it again.
        if(isHide)
        {
            moji.Text = string.Empty;
        }
    }

    /// <summary>
    /// レイアウト名前変更
    /// </summary>
    public void SetLayoutNameBtnAll(int BtnNum, bool[] isUseBtn, string[] layoutName, bool isSave)
    {
        // isUseBtn and layoutName need at least BtnNum entries, indexed from 0 for slot 1.
        // Example: with BtnNum 2 and isUseBtn {true, false}, slot 1 gets layoutName[0] and slot 2
        // gets the default text with 2 appended.
        for(int nBtnLoop = 1; nBtnLoop <= BtnNum; nBtnLoop++)
        {
            if(isUseBtn[nBtnLoop-1] == true)
            {
                SetLayoutNameBtn(nBtnLoop, layoutName[nBtnLoop-1] ,isSave);
            }else
            {
                SetLayoutNameBtn(nBtnLoop, GetLayoutSaveDefaultName(nBtnLoop), isSave);
            }
        }
    }

    /// <summary>
    /// レイアウト名前変更
    /// <summary>
    public void SetLayoutNameBtn(int SelectButton, string layoutName, bool isSave)
    {
        UIRadioBtn radioBtn = UnityEngine.GameObject.Find(GetBtnLayoutName(SelectButton,isSave)).GetComponentInChildren<UIRadioBtn>();
        SpriteTextAdjuster moji = radioBtn.transform.FindChild(GetTextLayoutName(SelectButton,isSave)).GetComponent<SpriteTextAdjuster>();
        moji.Text = layoutName;
    }

    /// <summary>
    /// レイアウト名前取得
    /// <summary>
    public string GetLayoutNameBtn(int SelectButton, bool isSave)
    {
        UIRadioBtn radioBtn = UnityEngine.GameObject.Find(GetBtnLayoutName(SelectButton,isSave)).GetComponentInChildren<UIRadioBtn>();
        SpriteTextAdjuster moji = radioBtn.transform.FindChild(GetTextLayoutName(SelectButton,isSave)).GetComponent<SpriteTextAdjuster>();
        return moji.Text;
    }
    
    /// <summary>
    /// 初期レイアウトボタンが選択されているか
    /// </summary>
    public bool IsSelectedInitLayoutBtn()
    {
        UIRadioBtn ladoNow = UnityEngine.GameObject.Find("BtnInitLayoutLoad").GetComponentInChildren<UIRadioBtn>();
        // The initial-layout button is found by name in the scene and counts as selected only
        // while its radio value is true.
        if(ladoNow.Value == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 初期レイアウト名前取得
    /// <summary>
    public string GetInitLayoutNameBtn()
    {
        return TextResource.GetText(458787u);
    }

    /// <summary>
    /// レイアウトボタン名取得
    /// <summary>
    public string GetBtnLayoutName(int SelectButton, bool isSave)
    {
        // Example: slot 3 gives BtnLayout3 for save and BtnLayoutLoad3 for load. GetTextLayoutName
        // below follows the same pattern with TextLayout.
        string strName = string.Empty;
        if(isSave)
        {
            strName = "BtnLayout" + SelectButton;
        }else
        {
            strName = "BtnLayoutLoad" + SelectButton;
        }

        return strName;
    }

    /// <summary>
    /// レイアウトボタンのテキストオブジェクト名取得
    /// <summary>
    public string GetTextLayoutName(int SelectButton, bool isSave)
    {
        string strName = string.Empty;
        if(isSave)
        {
            strName = "TextLayout" + SelectButton;
        }else
        {
            strName = "TextLayoutLoad" + SelectButton;
        }

        return strName;
    }

    // ------------------------------------------------------------------------
    // レイアウト保存セーブファイル名取得
    // ------------------------------------------------------------------------
    private string GetLayoutSaveDefaultName(int isSaveLoadDataNum)
    {
        string strName = string.Empty;
        // The slot number is appended to the text resource string, so slot 4 gives that text
        // followed by 4.
        strName = (TextResource.GetText(458768u) + isSaveLoadDataNum);
        return strName;
    }

    // ------------------------------------------------------------------------
    // レイアウトボタン位置取得
    // ------------------------------------------------------------------------
    private float GetLayoutButtonPos(int iNum)
    {
        // Y = base - iNum * step. With the defaults, iNum 0 gives 220, 1 gives 125, 5 gives -255
        // and 6 gives -350. This reads the static layout values, so they must already exist.
        float fTrans = 0.0f;

        // 引数で受け取った番号から位置を取得
        fTrans = m_CenterLayoutSaveLoadPanelValiable.fLayoutSaveLoadButtonPosBase - (iNum * m_CenterLayoutSaveLoadPanelValiable.fLayoutSaveLoadButtonPosSize);
        return fTrans;
    }

    private float GetInitLayoutBtnPos()
    {
        float fTrans = 0.0f;

        float fYoubi = 0.0f;
        // The initial-layout button takes the spot of a sixth slot and then moves a further offset
        // down; with the defaults that is -350 - 45 = -395.
        fYoubi = GetLayoutButtonPos(LAYOUT_SLOT_MAX+1);

        fTrans = fYoubi - m_CenterLayoutSaveLoadPanelValiable.fLayoutSaveLoadInitButtonTransPos;

        return fTrans;
    }

    private float GetNowLayoutBtnPos(int isUserUseNum)
    {
        float fTrans = 0.0f;
        float fCalc = 0.0f;

        // With the default flag, the current-layout button sits at slot 0 plus the offset, 220 +
        // 45 = 265, which is above slot 1. Otherwise it follows the last usable slot: with 3
        // usable slots, slot 4 is at -160, plus 45 gives -115.
        if (m_CenterLayoutSaveLoadPanelValiable.isLayoutSaveLoadNowButtonTransFirst)
        {
            fCalc = GetLayoutButtonPos(0);
        }
        else
        {
            fCalc = GetLayoutButtonPos(isUserUseNum + 1);
        }

        fTrans = fCalc + m_CenterLayoutSaveLoadPanelValiable.fLayoutSaveLoadNowButtonTransPos;

        return fTrans;
    }

    /// <summary>
    /// レイアウトのセーブ　ロード用のボタン制御
    /// <summary>
    public void SetSaveLoadBtnShow(bool isLayoutSaveMode, int SelectButton, bool isNotSelectButton, bool isNowLayout, int iUserUseNum)
    {
        SetSelectLayoutBtnShow(SelectButton, isLayoutSaveMode, isNotSelectButton, isNowLayout);
    }

    /// <summary>
    /// 現在のパネルを隠す.
    /// </summary>
    public void HideCurrentPanel() {
        // The shared state is cleared before dismissing, so Update stops treating the back button
        // as a save/load cancel.
        LowerPanel.m_state = LowerPanel.STATE.NONE;
        m_mainPanel.Dismiss();
    }
	
    /// <summary>
    /// 戻るボタンを使用して、現在のパネルを隠して、前のパネルを表示する.
    /// </summary>
    public void ShowPrevPanel() {
        m_mainPanel.MoveBack();
    }
	 
    // ------------------------------------------------------------------------
    // Unity Event Method
    // ------------------------------------------------------------------------
    void Awake() {
        m_dictHandlers = new Dictionary<UIHandler, object>();
    }
	
    void Start() {
    }

    public void Update () {
        // The back button raises the cancel event only when every check passes: no UIController
        // showing, input not locked, menus not visible, input not being ignored, and the shared
        // state still set to the save/load state. Every other state is ignored.
        if (HardwareButton.OnPushBack()) {
            // 画面がサスペンドでない.
            if (Controller.IsVisible == false) {
                // 入力制限中でない.
                if (InputMgr.IsLocked() == false) {
                    // メニュー画面が出ていない.
                    if (RestaurantManager.Instance.Menus.IsVisible == false) {
                        // PD16-040 戻るはじけ対応
                        if (RestaurantManager.Instance.IsDisregardedInput) {
                            return;
                        }
                        switch (LowerPanel.m_state) {
                    case LowerPanel.STATE.LYT_EDIT_LAYOUT_SAVE_LOAD:
                                NotifyListener(UI_EVENT.TAP_LYT_EDIT_CANCEL_SAVE_LOAD);
                                break;
                        }
                    }
                }
            }
        }
    }
	
    protected void NotifyListener(UI_EVENT ui_event) {
        // Handlers run in dictionary order, each receiving this panel, the event and the argument
        // stored with it. A handler that throws stops the ones after it.
        foreach (KeyValuePair<UIHandler, object> handler in m_dictHandlers) {
            if (handler.Key != null) {
                handler.Key (this, ui_event, handler.Value);
            }
        }
    }

    // レイアウトボタンのタップ入力をハンドリングします
    private void OnTappedLytToLayout1() {
        // Each tap method notifies before playing the touch sound, so handlers run first. The ten
        // slot methods map directly to LAYOUT_1 through LAYOUT_10.
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_1);
        Sound.PlaySe("SE_SYS_TOUCH");
    }

    private void OnTappedLytToLayout2()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_2);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout3()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_3);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout4()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_4);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout5()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_5);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout6()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_6);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout7()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_7);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout8()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_8);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout9()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_9);
        Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    private void OnTappedLytToLayout10()
	{
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_LAYOUT_10);
        Sound.PlaySe("SE_SYS_TOUCH");
    }

    private void OnTappedLytToNowLayoutSave()
    {
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_NOW_LAYOUT_SAVE);
        Sound.PlaySe("SE_SYS_TOUCH");
    }

    private void OnTappedLytToNowLayoutLoad()
    {
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_NOW_LAYOUT_LOAD);
        Sound.PlaySe("SE_SYS_TOUCH");
    }

    private void OnTappedLytToInitLayoutLoad()
    {
        NotifyListener(UI_EVENT.TAP_LYT_EDIT_INIT_LAYOUT_LOAD);
        Sound.PlaySe("SE_SYS_TOUCH");
    }

    protected void OnTappedLockedLayoutSaveSlot() {
        this.NotifyListener(UI_EVENT.TAP_LYT_EDIT_LOCKED_LAYOUT_SAVE_SLOT);
        this.Sound.PlaySe("SE_SYS_TOUCH");
    }
	
    protected void OnTappedUnableLayoutSaveSlot() {
        this.NotifyListener(UI_EVENT.TAP_LYT_EDIT_UNABLE_LAYOUT_SAVE_SLOT);
        this.Sound.PlaySe("SE_SYS_TOUCH");
    }

    /// <summary>
    /// スクリーンの表示のON/OFF切り替え.
    /// </summary>
    /// <param name="isVisible">If set to <c>true</c> is visible.</param>
    public void SetScreenVisible(bool isVisible) 
    {
        if (isVisible) {
            this.ShowScreen();
        } else {
            this.HideScreen();
        }
    }

    /// <summary>
    /// スクリーンを表示する.
    /// </summary>
    public void ShowScreen() 
    {
        // The screen is created on first use and then reused. HideScreen also creates it when it
        // is absent, so hiding before any show still instantiates the overlay.
        if (this.m_screenObj == null) {
            this.InstantiateScreen();
        }
        this.m_screenObj.GetComponent<CenterPanelScreen>().Show(CenterPanelScreen.LAYER.LAYOUT, true, false);
    }

    /// <summary>
    /// スクリーンを非表示にする.
    /// </summary>
    public void HideScreen() 
    {
        if (this.m_screenObj == null) {
            this.InstantiateScreen();
        }
        this.m_screenObj.GetComponent<CenterPanelScreen>().Hide(CenterPanelScreen.LAYER.LAYOUT);
    }

    /// <summary>
    /// スクリーンをインスタンス化する.
    /// </summary>
    protected void InstantiateScreen() 
    {
        // X and Y get scale 1 / AdjustScale and Z stays 1; for example, AdjustScale 2 gives local
        // scale 0.5. The overlay is placed at the panel origin with no rotation.
        float adjustScale = UIAdjuster.AdjustScale;
        
        // インスタンス化.
        this.m_screenObj = Instantiate(this.m_prefabScreen) as GameObject;
        // 親に設定.
        this.m_screenObj.transform.parent = this.transform;
        this.m_screenObj.transform.localPosition = Vector3.zero;
        this.m_screenObj.transform.localRotation = Quaternion.identity;
        this.m_screenObj.transform.localScale    = new Vector3(1.0f / adjustScale, 1.0f / adjustScale, 1.0f);
        // タップスルー防止用にPickerでBoxColliderを捉えるので.
        this.m_screenObj.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// セーブ・ロードボタンの操作を無効にする.
    /// </summary>
    public void DisableInput()
    {
        // The input-blocking overlay is a second instance of the screen prefab, kept apart from
        // m_screenObj and shown on the DISABLE_INPUT layer, so the two overlays are toggled
        // separately.
        if (this.m_disableInputObj == null) {
            this.InstantiateDisableInputScreen();
        }
        this.m_disableInputObj.GetComponent<CenterPanelScreen>().Show(CenterPanelScreen.LAYER.DISABLE_INPUT, false, true);
    }

    /// <summary>
    /// セーブ・ロードボタンの操作を有効にする.
    /// </summary>
    public void EnableInput()
    {
        if (this.m_disableInputObj == null) {
            this.InstantiateDisableInputScreen();
        }
        this.m_disableInputObj.GetComponent<CenterPanelScreen>().Hide(CenterPanelScreen.LAYER.DISABLE_INPUT);
    }

    /// <summary>
    /// セーブ・ロードボタンの操作を無効スクリーンをインスタンス化する.
    /// </summary>
    protected void InstantiateDisableInputScreen()
    {
        float adjustScale = UIAdjuster.AdjustScale;
        
        // インスタンス化.
        m_disableInputObj = Instantiate(this.m_prefabScreen) as GameObject;
        // 親に設定.
        m_disableInputObj.transform.parent = this.transform;
        m_disableInputObj.transform.localPosition = Vector3.zero;
        m_disableInputObj.transform.localRotation = Quaternion.identity;
        m_disableInputObj.transform.localScale    = new Vector3(1.0f / adjustScale, 1.0f / adjustScale, 1.0f);
        // タップスルー防止用にPickerでBoxColliderを捉えるので.
        m_disableInputObj.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// セーブ・ロードパネルをフェードアウトさせる.
    /// </summary>
    /// <param name="fSec">秒数.</param>
    public void FadeOut(float fSec)
    {
        if (m_fadeObj == null)
        {
            InstantiateFade();
        }
        // Both fades use the LAYOUT layer and black; FadeIn defaults to 0 seconds.
        m_fadeObj.GetComponent<UIFade>().FadeOut(fSec, UIFade.LAYER.LAYOUT, FadeObject.Type.Black);
    }

    /// <summary>
    /// セーブ・ロードパネルをフェードインさせる.
    /// </summary>
    /// <param name="fSec">秒数.</param>
    public void FadeIn(float fSec = 0.0f)
    {
        if (m_fadeObj == null)
        {
            InstantiateFade();
        }
        m_fadeObj.GetComponent<UIFade>().FadeIn(fSec, UIFade.LAYER.LAYOUT, FadeObject.Type.Black);
    }

    /// <summary>
    /// フェードをインスタンス化・初期化する.
    /// </summary>
    protected void InstantiateFade()
    {
        // Built like the screen overlays, but no BoxCollider is added.
        float adjustScale = UIAdjuster.AdjustScale;
        
        // インスタンス化.
        m_fadeObj = Instantiate(m_prefabFade) as GameObject; ;
        // 親に設定.
        m_fadeObj.transform.parent = this.transform;
        m_fadeObj.transform.localPosition = Vector3.zero;
        m_fadeObj.transform.localRotation = Quaternion.identity;
        m_fadeObj.transform.localScale    = new Vector3(1.0f / adjustScale, 1.0f / adjustScale, 1.0f);
    }

    /// <summary>
    /// フェード中であるか.
    /// </summary>
    public bool IsFading()
    {
        // Asking whether a fade is running also creates the fade object if it does not exist yet.
        if (m_fadeObj == null)
        {
            InstantiateFade();
        }
        return m_fadeObj.GetComponent<UIFade>().IsFading;
    }
}
