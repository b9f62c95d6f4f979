/*
 * Builds a framed text panel whose text shows inline or, when too tall, moves into a scroll list.
 * Init sizes the window and SpriteText from a Param, creates a scroll list inset by the margin,
 * applies alignment, then assigns Text. The Text setter measures the wrapped height and either
 * shows the inline SpriteText or hides it and puts a prefab copy into the list. SetAlignment and
 * ConvertAlign turn an ALIGN value into an alignment, anchor and x offset for both copies. With
 * balloon set, the window, text and list move up and the reported Height grows.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public class ModTextBox : ModuleBase {
    public enum ALIGN {
        DEFAULT,
        CENTER,
        LEFT,
        RIGHT,
    }


    /// <summary>
    /// Layout input for Init: width and height are the outer box size, margin is taken off every
    /// side for the text and list, and char_size goes to the SpriteText.
    /// </summary>
    public class Param {
        public string text;
        public ALIGN align;
        public float width;
        public float height;
        public float margin;
        public bool balloon;   // 吹き出しありか？(wab/w955_tip_05
        public bool outbar;    // スクロールバーを表示枠に沿わせて外に出すか
        public float char_size = 27f;
    }

    /// <summary>
    /// Passed as the scroll list space: positive when outbar is set, negative otherwise.
    /// </summary>
    const float SCROLLBAR_SHIFT_X = 22f;
    const float BALLOON_SHIFT_Y = 8f;

    /// <summary>
    /// Instantiated by SetTextInList for text that overflows; it needs a child named Text holding a
    /// SpriteText.
    /// </summary>
    [SerializeField]
    UnityEngine.Object m_prefabText = null;

    ALIGN m_align;
    SpriteText m_spText;
    UIScrollList m_scrollList;

    public override void Init(object param)
    {
        // If param is not a Param, p is null and the next line throws a NullReferenceException.
        Param p = param as Param;
        m_align = p.align;

        ModScrollList.Param scroll_param = new ModScrollList.Param();
        // The list area is the box minus margin on both sides, e.g. width 400 and margin 20 give
        // 360.
        scroll_param.width = p.width - p.margin * 2f;
        scroll_param.height = p.height - p.margin * 2f;
        if (p.outbar) {
            scroll_param.space = SCROLLBAR_SHIFT_X;
        }
        else {
            scroll_param.space = -SCROLLBAR_SHIFT_X;
        }
        ModScrollList mod_scroll = ModuleFactory.Create(
            Module.TYPE.SCROLL_LIST,
            scroll_param,
            gameObject,
            null) as ModScrollList;
        m_scrollList = mod_scroll.ScrollList;

        UIBaseWindow window = GetComponentInChildren<UIBaseWindow>();
        window.SetSize(p.width, p.height);
        m_spText = GetComponentInChildren<SpriteText>();
        // Wrapping width equals the list width, so the line count measured by Text also holds
        // inside the list.
        m_spText.maxWidth = p.width - p.margin * 2f;
        m_spText.SetCharacterSize(p.char_size);
        SetAlignment(m_spText, p.align);

        // Runs after size, character size and alignment are set, because the setter measures the
        // wrapped height with them and tests it against the list's viewable height.
        Text = p.text;

        Width = p.width;
        Height = p.height;

        // 吹き出し有りか?
        PackedSprite ps = this.transform.FindChild("Balloon").GetComponent<PackedSprite>();
        // Example: BALLOON_SHIFT_Y 8 and a balloon 40 high give shift 28; window, text and list
        // are set to y 14, the balloon to 14 minus half the window height minus 8, and Height
        // grows by 28.
        if (p.balloon) {
            float shift = BALLOON_SHIFT_Y + ps.height * 0.5f;
            window.transform.localPosition = new Vector3(   // ウィンドウを上にずらす
                window.transform.localPosition.x,
                shift * 0.5f,
                window.transform.localPosition.z);
            // テキストの中央を補正してシフトした分と同じだけ移動させる
            m_spText.transform.localPosition = new Vector3(
                m_spText.transform.localPosition.x,
                window.transform.localPosition.y,
                m_spText.transform.localPosition.z);
            // テキストの中央を補正してシフトした分と同じだけ移動させる
            mod_scroll.transform.localPosition = new Vector3(
                mod_scroll.transform.localPosition.x,
                window.transform.localPosition.y,
                mod_scroll.transform.localPosition.z);
            // ウィンドウの高さを足して整列させる
            ps.transform.localPosition = new Vector3(
                ps.transform.localPosition.x,
                window.transform.localPosition.y  - window.height*0.5f - BALLOON_SHIFT_Y,
                ps.transform.localPosition.z);
            // 高さが変わったので加算
            Height += shift;
        }
        else {
            // The Balloon child is looked up in both branches, so the prefab needs it; without a
            // balloon Height stays p.height.
            ps.gameObject.SetActive(false); // 非表示
        }
    }

    public string Text
    {
        get {
            if (m_spText == null) return null;
            return m_spText.text;
        }
        set {
            if (m_spText == null) return;
            // Null or empty text blanks the SpriteText, clears any list item from earlier text
            // and returns early.
            if (string.IsNullOrEmpty(value)) {
                m_spText.Text = string.Empty;
                m_scrollList.ClearList(true);
                return;
            }
            m_spText.Text = value;

            // テキスト全体の高さ
            int count = m_spText.GetDisplayLineCount();
            // Gap between lines is line span minus character size. Example: size 27, span 33 and 3
            // lines give 27*3 + 6*2 = 93.
            float line = (m_spText.LineSpan - m_spText.characterSize);
            float height = ((m_spText.characterSize * count) + (line * (count - 1)));

            // スクロールリストに追加するかどうか
            if (height > m_scrollList.viewableArea.y) {
                m_spText.Hide(true);    // 一時的に非表示に
                // The inline SpriteText keeps the text while hidden, so the getter still returns
                // it.
                SetTextInList(value);
            }
            else {  // 表示域に収まるならリストを空にしてそのまま表示
                // Removes a copy left by an earlier overflowing text before the inline text shows
                // again.
                m_scrollList.ClearList(true);
                m_spText.Hide(false);
            }
        }
    }

    // スクロールリストにテキストを追加
    void SetTextInList(string text)
    {
        // Clearing first keeps the list to one text item across repeated calls.
        m_scrollList.ClearList(true);
        var go = Instantiate(m_prefabText, new Vector3(0f, 0f, -0.02f), Quaternion.identity) as GameObject;
        var spString = go.transform.FindChild("Text").GetComponent<SpriteText>();
        // Copies wrapping width and character size so the copy wraps like the measured inline
        // text; SetAlignment then sets its anchor and x offset.
        spString.SetAlignment(m_spText.alignment);
        spString.maxWidth = m_spText.maxWidth;
        spString.SetCharacterSize(m_spText.characterSize);
        SetAlignment(spString, m_align);
        if (string.IsNullOrEmpty(text)) {
            spString.Text = string.Empty;
        }
        else {
            spString.Text = text;
        }
        m_scrollList.AddItem(go);
        m_scrollList.RepositionItems();
    }

    /// <summary>
    /// LEFT and RIGHT move the text by half its maxWidth so the aligned edge meets the area edge:
    /// maxWidth 360 gives x -180 or 180. CENTER, DEFAULT and any maxWidth of 0 or less give x 0.
    /// </summary>
    void SetAlignment(SpriteText spText, ALIGN align)
    {
        if (spText == null) return;
        float shift = 0f;
        switch (align) {
            case ALIGN.DEFAULT:
            case ALIGN.CENTER:
                spText.SetAlignment(SpriteText.Alignment_Type.Center);
                spText.SetAnchor(ConvertAlign(spText.anchor, align));
                break;
            case ALIGN.LEFT:
                spText.SetAlignment(SpriteText.Alignment_Type.Left);
                spText.SetAnchor(ConvertAlign(spText.anchor, align));
                if (spText.maxWidth > 0f) {
                    shift = -spText.maxWidth * 0.5f;
                    spText.SetAnchor(ConvertAlign(spText.anchor, align));
                }
                break;
            case ALIGN.RIGHT:
                spText.SetAlignment(SpriteText.Alignment_Type.Right);
                // Forcing the middle row first means ConvertAlign then keeps Middle_Right, so
                // right-aligned text always ends on the middle row.
                spText.SetAnchor(SpriteText.Anchor_Pos.Middle_Right);
                if (spText.maxWidth > 0f) {
                    shift = spText.maxWidth * 0.5f;
                    spText.SetAnchor(ConvertAlign(spText.anchor, align));
                }
                break;
        }

        spText.transform.localPosition = new Vector3(
            shift,
            spText.transform.localPosition.y,
            spText.transform.localPosition.z);
    }

    /// <summary>
    /// Keeps the row of prev_anchor and takes the column from align, e.g. Upper_Right with LEFT
    /// gives Upper_Left. Anchors outside the nine listed end at Middle_Center.
    /// </summary>
    SpriteText.Anchor_Pos ConvertAlign(SpriteText.Anchor_Pos prev_anchor, ALIGN align)
    {
        SpriteText.Anchor_Pos anchor = prev_anchor;
        switch (anchor) {
            case SpriteText.Anchor_Pos.Lower_Left:
            case SpriteText.Anchor_Pos.Lower_Center:
            case SpriteText.Anchor_Pos.Lower_Right:
                switch (align) {
                    case ALIGN.DEFAULT:
                    case ALIGN.CENTER:
                        return SpriteText.Anchor_Pos.Lower_Center;
                    case ALIGN.LEFT:
                        return SpriteText.Anchor_Pos.Lower_Left;
                    case ALIGN.RIGHT:
                        return SpriteText.Anchor_Pos.Lower_Right;
                }
                break;
            case SpriteText.Anchor_Pos.Middle_Left:
            case SpriteText.Anchor_Pos.Middle_Center:
            case SpriteText.Anchor_Pos.Middle_Right:
                switch (align) {
                    case ALIGN.DEFAULT:
                    case ALIGN.CENTER:
                        return SpriteText.Anchor_Pos.Middle_Center;
                    case ALIGN.LEFT:
                        return SpriteText.Anchor_Pos.Middle_Left;
                    case ALIGN.RIGHT:
                        return SpriteText.Anchor_Pos.Middle_Right;
                }
                break;
            case SpriteText.Anchor_Pos.Upper_Left:
            case SpriteText.Anchor_Pos.Upper_Center:
            case SpriteText.Anchor_Pos.Upper_Right:
                switch (align) {
                    case ALIGN.DEFAULT:
                    case ALIGN.CENTER:
                        return SpriteText.Anchor_Pos.Upper_Center;
                    case ALIGN.LEFT:
                        return SpriteText.Anchor_Pos.Upper_Left;
                    case ALIGN.RIGHT:
                        return SpriteText.Anchor_Pos.Upper_Right;
                }
                break;
        }

        return SpriteText.Anchor_Pos.Middle_Center;
	}

    void OnEnable()
    {
        if (m_scrollList != null) {
            // Refreshes the list camera each time the component is enabled, once Init has created
            // the list.
            m_scrollList.UpdateCamera();
        }
    }
}
