/*
 * Wraps a child UIButton as a module: Init sets its label and takes the module size from the
 * button, and OnTapped plays a touch sound then forwards the stored event.
 */
using UnityEngine;

public class ModTextBtn : ModuleBase {
    public class Param {
        public string text;
        public UI_EVENT call_event;
    }

    private UIButton m_textBtn;
    UI_EVENT m_call_event;

    void Awake()
    {
        m_textBtn = GetComponentInChildren<UIButton>();
    }

    public override void Init(object param)
    {
        Param p = param as Param;

        m_call_event = p.call_event;

        m_textBtn.Text = p.text;

        Width = m_textBtn.width;
        Height = m_textBtn.height;
    }

    void OnTapped()
    {
        Sound.PlaySe("SE_SYS_TOUCH", 0f);
        NotifyUIEvent(m_call_event);
    }
}
