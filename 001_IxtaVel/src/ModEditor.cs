///////////////////////////////////////////////////////////////////////////////
///　モウロク装飾物
///　エディタウィンドウ
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;


/// <summary>
/// モウロク装飾物：エディタウィンドウ
/// </summary>
public class ModEditor : ModuleBase
{
	/// <summary>
	/// width and height size both the text field and the base window, and edit_param configures the
	/// text field.
	/// </summary>
	public class Param
	{
		public float     width;
		public float     height;
		public EditorParam edit_param;
	}

	/// <summary>
	/// HEIGHT_MARGIN is added only to the reported module height. ICON_INNER is the gap between the
	/// icon and the window's right edge. FIELD_INNER is the total width taken off the text field.
	/// </summary>
	private const float HEIGHT_MARGIN = 32;
	private const float ICON_INNER  = 8;
	private const float FIELD_INNER = 32;
	
	private UITextField m_textField;

    //-------------------------------------------------------------------
    
	public string Content{get{return m_textField.Content;}}
	
    /// <summary>
	/// 初期化
	/// <summary>
	void Awake()
	{		
		m_textField = GetComponentInChildren<UITextField>();
	}

	/// <summary>
	/// 初期化
	/// <summary>
	public override void Init(object param)
	{		
        Param param0 = param as Param;

		param0.edit_param.SetTo(m_textField);
		// The field's x is (-width + FIELD_INNER) / 2 and its width is width - FIELD_INNER. For
		// example, width 400 gives x = -184 and a field 368 wide; y and z are kept.
		m_textField.transform.localPosition = new Vector3((-param0.width + FIELD_INNER)*0.5f, m_textField.transform.localPosition.y, m_textField.transform.localPosition.z);
		
		m_textField.SetSize(param0.width-FIELD_INNER, param0.height);
		
		UIBaseWindow base_window = GetComponentInChildren<UIBaseWindow>();
		base_window.SetSize(param0.width, param0.height);
		
		PackedSprite icon_tex = transform.FindChild("EditIcon").GetComponent<PackedSprite>();
		// The icon's x is half the window width, minus half the icon width, minus ICON_INNER. For
		// example, a 400-wide window and a 48-wide icon give 200 - 24 - 8 = 168.
		icon_tex.transform.localPosition = new Vector3(base_window.width*0.5f - icon_tex.width*0.5f - ICON_INNER, icon_tex.transform.localPosition.y, icon_tex.transform.localPosition.z);
        
		Width  = param0.width;
		// For example, height 300 reports a module Height of 332.
		Height = param0.height + HEIGHT_MARGIN;
	}
} // end of class
