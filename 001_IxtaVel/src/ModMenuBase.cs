///////////////////////////////////////////////////////////////////
// メニュー装飾物
///////////////////////////////////////////////////////////////////

using UnityEngine;

/// <summary>
/// モウロクの装飾物
/// メニューベース
/// </summary>
public class ModMenuBase : ModuleBase {

	public class Param
	{
		public float width;
		public float height;
        /// <summary>
        /// Callers that leave color unset get BaseColor.
        /// </summary>
        public Color color = ModMenuBase.BaseColor;
	}

    public static readonly Color BaseColor = new Color32(247, 247, 215, 255);   // メニューベース色


    private UIBaseWindow                 m_base_window;
    
    /// <summary>
    /// The window lookup happens in Init rather than here, so SetColor does nothing before Init has
    /// run.
    /// </summary>
    void Awake() {
        
    }

    public override void Init(object param) {
        Param param0      = param as Param; 

        m_base_window     = GetComponentInChildren<UIBaseWindow>();
        m_base_window.SetSize(param0.width, param0.height);
        m_base_window.SetColor(param0.color);

        // The size is read back from the window after SetSize rather than copied from the
        // parameter.
        this.Width    = m_base_window.width;
        this.Height   = m_base_window.height;
    }

    /// <summary>
    /// 色を設定
    /// </summary>
    public void SetColor(Color color) {
        if(m_base_window != null) {
            m_base_window.SetColor(color);
        }
    }
}
