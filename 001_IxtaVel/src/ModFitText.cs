///////////////////////////////////////////////////////////////////////////////
///　モウロク装飾物
/// 　テキスト
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;


/// <summary>
/// モウロク装飾物：文章テキスト
/// </summary>
public class ModFitText : ModuleBase
{
	public class Param
	{
		public string text;		
		public float width;
	}

	/// <summary>
	/// The text adjuster is limited to a maximum width, and the module height is read from it after
	/// the text is set.
	/// </summary>
	private SpriteTextAdjuster m_spText;
    //-------------------------------------------------------------------
    
    /// <summary>
	/// 初期化
	/// <summary>
	void Awake()
	{		
		m_spText = GetComponentInChildren<SpriteTextAdjuster>();
	}

	/// <summary>
	/// 初期化
	/// <summary>
	public override void Init(object param)
	{		
		Param param0 = param as Param;
		
		// The maximum width is set before the text, so the height read afterwards reflects
		// wrapping at the requested width.
		m_spText.SetMaxWidth(param0.width);
		
		// スプライトテキストの更新
		m_spText.Text = param0.text;
		
		// モジュール幅、高さの設定
		Width  = param0.width;
		Height = m_spText.Height;		
	}
} // end of class
