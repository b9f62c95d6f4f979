///////////////////////////////////////////////////////////////////////////////
/// アイドルグッズ情報
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;
using System.Collections;

/// <summary>
/// アイドルグッズ情報
/// </summary>
public class ModIdolGoodsInfo : ModuleBase {
    /// <summary>
    /// Most fields are copied one to one into IdolGoodsInfo.Param. no_margin only changes the
    /// height reported here.
    /// </summary>
    public class Param {
		public int tex_id;
		public string name;
		public string text;
		public int rarity;
		public int idol_flag;
		public int rate;
		public int unit_num;
		public int num;
		public bool num_visible;
		public bool new_flag;
		public bool up_flag;
		public bool no_margin;
    }

	//////////////////////////////////////////////////////////////////
	// アクセサ
	//////////////////////////////////////////////////////////////////

    public GameObject Icon				{get; private set;}

	private const float MARGIN_H		= 32;

    /// <summary>
    /// This is the child view that does the display. Awake reads its size and Image, so it must be
    /// assigned in the inspector.
    /// </summary>
    [SerializeField] private IdolGoodsInfo m_info;

	//----------------------- アイコン画像用領域画像読込 -----------------------
	private TextureLoader	m_loader;
	private TextureAttacher	m_attacher;

	/// <summary>
	/// 初期化
	/// <summary>
	void Awake()
	{		
        // The reported height adds MARGIN_H above and below the view. For example, a view height
        // of 150 reports 214.
        this.Width  = m_info.Width;
        this.Height = m_info.Height + MARGIN_H*2;
		Icon = m_info.Image.gameObject;
	}

	/// <summary>
	/// 初期化
	/// <summary>
	public override void Init(object param)
	{		
		Param param0  = param as Param;

		var item_info = new IdolGoodsInfo.Param();
		item_info.idol_flag = param0.idol_flag;
		item_info.name = param0.name;
		item_info.new_flag = param0.new_flag;
		item_info.num  = param0.num;
		item_info.num_visible = param0.num_visible;
		item_info.rarity = param0.rarity;
		item_info.rate  = param0.rate;
		// The rate is always shown, whatever the caller passes.
		item_info.rate_visible = true;
		item_info.text  = param0.text;
		item_info.tex_id = param0.tex_id;
		item_info.up_flag = param0.up_flag;
		item_info.unit_num = param0.unit_num;
		m_info.Set(item_info);

		// With no_margin, both margins are dropped and the view's own height is reported.
		if(param0.no_margin) {
			Height      = m_info.Height;
		}
		
        // Loading starts after the view has been filled. The texture reaches m_info.Image once the
        // loader is done.
        StartCoroutine(LoadAndAttach(param0.tex_id));
	}

    void OnDestroy()
    {
    	if(m_loader != null) {
			m_loader.Unload();
		}
		
		if(m_attacher != null) {
			m_attacher.Detach();
		}
	}

	private IEnumerator LoadAndAttach(int tex_id)
	{
		m_loader = new TextureLoader(ResourceMgr, tex_id);
		m_loader.Load();
		
		// テクスチャがロード完了するまで待つ
		while(m_loader.IsDone == false)
		{
			yield return 0;
		}

		m_attacher = new TextureAttacher(m_info.Image);
		m_attacher.Attach(m_loader.Tex, UIParams.DefaultIconSize);
	}	
}
