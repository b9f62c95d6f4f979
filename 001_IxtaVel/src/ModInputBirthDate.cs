/*
 * Collects a birth date through three numeric text fields placed on a dialog base. Init fills the
 * fields from default_date through one reused EditorParam: the year allows 4 characters, the month
 * and day 2, and all use the number keyboard. It then creates a DLG_BASE module under this object
 * at the given size. Year, Month and Day parse the current field text and return 0 when the field
 * is missing or the text is not an integer.
 */
using UnityEngine;

/// <summary>
/// 生年月日入力
/// </summary>
public class ModInputBirthDate : ModuleBase {
	public class Param
	{
		public System.DateTime default_date;
		/// <summary>
		/// width and height default to 424 and 120, so a caller that only sets default_date gets
		/// the base size.
		/// </summary>
		public float width  = BASE_WIDTH;
		public float height = BASE_HEIGHT;
	}

	private const float BASE_WIDTH  = 424;
	private const float BASE_HEIGHT = 120;

	private UITextField m_year;
	private UITextField m_month;
	private UITextField m_day;

	/// <summary>
	/// 年
	/// </summary>
	public int Year{get{return ParseNumber(m_year);}}

	/// <summary>
	/// 月
	/// </summary>
	public int Month{get{return ParseNumber(m_month);}}

	/// <summary>
	/// 日
	/// </summary>
	public int Day{get{return ParseNumber(m_day);}}

	/// <summary>
	/// 数値を解析
	/// </summary>
	private int ParseNumber(UITextField field)
	{
		if(field == null){return 0;}
		int n = 0;
		// For example, "07" parses to 7, while "" or "ab" returns 0.
		if(int.TryParse(field.Text, out n)) {
			return n;
		}
		return 0;
	}

	//---------------------------------
	// 初期化
	//---------------------------------
	void Awake()
	{
		m_year	= transform.FindChild("TextFieldYear").GetComponent<UITextField>();
		m_month	= transform.FindChild("TextFieldMonth").GetComponent<UITextField>();
		m_day	= transform.FindChild("TextFieldDay").GetComponent<UITextField>();
	}

	public override void Init(object param)
    {
		Param param0 = param as Param;

		EditorParam edit_param = new EditorParam();
		edit_param.default_text = param0.default_date.Year.ToString();
		edit_param.max_length   = 4;
		edit_param.keyboard_type= Dialog.KEYBOARD_TYPE.NUMBER;
		edit_param.SetTo(m_year);
		
		// The same EditorParam is reused, so keyboard_type stays NUMBER and only the text and
		// length change. The day field keeps the length of 2 set for the month.
		edit_param.default_text = param0.default_date.Month.ToString();
		edit_param.max_length   = 2;
		edit_param.SetTo(m_month);

		edit_param.default_text = param0.default_date.Day.ToString();
		edit_param.SetTo(m_day);

		var param2				= new ModDialogBase.Param();
        param2.color            = ModDialogBase.InfoColor;
		param2.width			= param0.width;
		param2.height			= param0.height;
        // The dialog base is created as a child of this object at the same size as the module.
        ModuleFactory.Create(Module.TYPE.DLG_BASE, param2, this.gameObject);
        
		Width 	= param0.width;
		Height	= param0.height;
    }

}
