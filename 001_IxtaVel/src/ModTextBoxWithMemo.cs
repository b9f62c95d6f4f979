/*
 * Builds a text panel with a memo strip above its text area. Init insets the window by
 * windowMargin, insets the scroll list and SpriteText further by listMargin, and takes memoMargin
 * plus two fixed memo heights out of the list height. The memo child moves to the top and the text
 * and list move down, while the window keeps its position. Text that is taller than the list's
 * viewable height is hidden inline and shown as a prefab copy in the list, with the alignment
 * methods applied to both.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public class ModTextBoxWithMemo : ModuleBase {
    public enum ALIGN {
        DEFAULT,
        CENTER,
        LEFT,
        RIGHT,
    }

    /// <summary>
    /// Margins apply on both sides of each axis: windowMargin insets the window, listMargin then
    /// insets list and text, memoMargin pads the memo strip vertically. scrollbar_shift becomes the
    /// scroll list space unchanged.
    /// </summary>
    public class Param {
        public string text;
        public ALIGN align;
        public float width;
        public float height;
        public Vector2 memoMargin;
        public Vector2 listMargin;
        public Vector2 windowMargin;
        public float scrollbar_shift;
        public float char_size = 27f;
    }

    /// <summary>
    /// Both fixed heights come out of the list height; the memo is centered using MEMO_HEIGHT only.
    /// </summary>
    const float MEMO_HEIGHT = 26f;
    const float MEMO_LINE_HEIGHT = 26f;

    [SerializeField]
    UnityEngine.Object m_prefabText = null;

    ALIGN m_align;
    SpriteText m_spText;
    UIScrollList m_scrollList;

    public override void Init(object param)
    {
        // A param of another type leaves p null and throws on the next line.
        Param p = param as Param;
        m_align = p.align;

        ModScrollList.Param scroll_param = new ModScrollList.Param();
        // Example: width 500, listMargin.x 10 and windowMargin.x 20 give 500 - 20 - 40 = 440.
        scroll_param.width = p.width - p.listMargin.x * 2f - p.windowMargin.x * 2f;
        // Example: height 400, listMargin.y 10, windowMargin.y 20 and memoMargin.y 5 give 400 - 20
        // - 40 - 10 - 26 - 26 = 278.
        scroll_param.height = p.height - p.listMargin.y * 2f - p.windowMargin.y * 2f - p.memoMargin.y * 2f - MEMO_HEIGHT - MEMO_LINE_HEIGHT;
        scroll_param.space = p.scrollbar_shift;
        ModScrollList mod_scroll = ModuleFactory.Create(
            Module.TYPE.SCROLL_LIST,
            scroll_param,
            gameObject,
            null) as ModScrollList;
        m_scrollList = mod_scroll.ScrollList;

        UIBaseWindow window = GetComponentInChildren<UIBaseWindow>();
        // The window is the outer size minus windowMargin only, so list and memo sit inside it.
        window.SetSize(p.width - p.windowMargin.x * 2f, p.height - p.windowMargin.y * 2f);
        m_spText = GetComponentInChildren<SpriteText>();
        // Matches the list width so the measured line count also holds in the list.
        m_spText.maxWidth = p.width - p.listMargin.x * 2f - p.windowMargin.x * 2f;
        m_spText.SetCharacterSize(p.char_size);
        SetAlignment(m_spText, p.align);

        // Assigned once the list exists and the text is sized, since the setter measures against
        // the list's viewable height.
        Text = p.text;

        Width = p.width;
        // Width and Height report the full size including windowMargin; the memo adds nothing to
        // them.
        Height = p.height;

        // メモ補正
        float shiftMemoY = p.height / 2f - MEMO_HEIGHT * 0.5f - p.windowMargin.y - p.memoMargin.y;
        // ウィンドウ・テキスト・スクロールリスト補正
        float layoutHeight = p.height - MEMO_HEIGHT - MEMO_LINE_HEIGHT;
        // With height 400, windowMargin.y 20 and memoMargin.y 5 the memo goes to 200 - 13 - 20 - 5
        // = 162. layoutHeight is 348, so text and list go to the window's y minus 26, half of the
        // two memo heights; a window at y 0 puts them at -26.
        float shiftWindowY = (window.transform.localPosition.y*2 - p.height + layoutHeight) / 2f;

        // The prefab needs a child named Memo; without it the next line throws.
        var memo = base.transform.FindChild("Memo");
        memo.localPosition = new Vector3(
            memo.localPosition.x,
            shiftMemoY,
            memo.localPosition.z);

        m_spText.transform.localPosition = new Vector3(
            m_spText.transform.localPosition.x,
            shiftWindowY,
            m_spText.transform.localPosition.z);

        // The list takes the same y as the text so the copy and the inline text stand at one
        // height.
        mod_scroll.transform.localPosition = new Vector3(
            mod_scroll.transform.localPosition.x,
            shiftWindowY,
            mod_scroll.transform.localPosition.z);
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
            // Example: size 27, span 31 and 4 lines give gap 4 and height 27*4 + 4*3 = 120; a
            // viewable height of 100 sends the text to the list.
            float line = (m_spText.LineSpan - m_spText.characterSize);
            float height = ((m_spText.characterSize * count) + (line * (count - 1)));

            // スクロールリストに追加するかどうか
            if (height > m_scrollList.viewableArea.y) {
                m_spText.Hide(true);    // 一時的に非表示に
                SetTextInList(value);
            }
            else {  // 表示域に収まるならリストを空にしてそのまま表示
                m_scrollList.ClearList(true);
                m_spText.Hide(false);
            }
        }
    }

    // スクロールリストにテキストを追加
    void SetTextInList(string text)
    {
        // Clearing first leaves at most one text item in the list.
        m_scrollList.ClearList(true);
        var go = Instantiate(m_prefabText, new Vector3(0f, 0f, -0.02f), Quaternion.identity) as GameObject;
        var spString = go.transform.FindChild("Text").GetComponent<SpriteText>();
        spString.SetAlignment(m_spText.alignment);
        spString.maxWidth = m_spText.maxWidth;
        spString.SetCharacterSize(m_spText.characterSize);
        // The alignment type copied above is set again here from m_align, together with the anchor
        // and x offset.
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
    /// Example with maxWidth 440: LEFT puts x at -220 with a left anchor, RIGHT at 220 with
    /// Middle_Right, CENTER at 0; y and z are kept.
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
    /// The row comes from prev_anchor and only the column follows align, e.g. Lower_Center with
    /// RIGHT gives Lower_Right; other anchors give Middle_Center.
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
        // Skipped until Init has created the list; afterwards each enable refreshes its camera.
        if (m_scrollList != null) {
            m_scrollList.UpdateCamera();
        }
    }
}
