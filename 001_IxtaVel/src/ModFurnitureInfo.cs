///////////////////////////////////////////////////////////////////////////////
/// 管理画面　家具情報
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;

/// <summary>
/// 家具情報
/// </summary>
public class ModFurnitureInfo : ModuleBase {
    /// <summary>
    /// furniture_id selects the entry in RestaurantWork, and rare is passed only to the lower
    /// status panel.
    /// </summary>
    public class Param {
        public int furniture_id;
		public Restaurant.RECIPE_RARELITY rare;
    }

	//////////////////////////////////////////////////////////////////
	// アクセサ
	//////////////////////////////////////////////////////////////////
	public GameObject Icon				{get; private set;}

	//////////////////////////////////////////////////////////////////
	// 変数
	//////////////////////////////////////////////////////////////////
	[SerializeField] Object			m_prefabStatusUp;
	/// <summary>
	/// Both prefabs are instantiated under their anchor objects in Init.
	/// </summary>
	[SerializeField] Object			m_prefabStatusLow;
	
	UIBaseWindow					m_basebase;

	SpriteTextAdjuster				m_recipe_name;
	SpriteText						m_create_num;

	/// <summary>
	/// Both panels stay null until Init creates them. The setters check for null, so calls made
	/// before Init are ignored.
	/// </summary>
	RecipeStatusUp 					m_status_up;	// ランク・体力消費・金額
	RecipeStatusLow					m_status_low;	// 美味しさ

	GameObject						m_anchor_image;
	GameObject						m_anchor_status_up;
	GameObject						m_anchor_status_low;

	private const float MARGIN_H	= 32;

	/// <summary>
	/// 初期化
	/// <summary>
	void Awake() {
		m_basebase			= transform.FindChild("BaseBase").GetComponent<UIBaseWindow>();
		m_create_num		= transform.FindChild("CreateNum").GetComponent<SpriteText>();
		m_recipe_name		= transform.FindChild("Name").GetComponent<SpriteTextAdjuster>();

		m_anchor_image			= transform.FindChild("AnchorImage").gameObject;
		m_anchor_status_up		= transform.FindChild("AnchorStatusUp").gameObject;
		m_anchor_status_low		= transform.FindChild("AnchorStatusLow").gameObject;

        // The size is fixed in Awake from the base window, with MARGIN_H added above and below.
        // For example, a base height of 200 reports 264.
        Width  = m_basebase.width;
        Height = m_basebase.height + MARGIN_H*2;		
	}

	/// <summary>
	/// 初期化
	/// <summary>
	public override void Init(object param) {
		var param0			= param as Param;

		// The looked-up record supplies ui_tex_id for the icon and id for the displayed name.
		var recipeInfo			= RestaurantWork.Instance.GetFurnitureInfo(param0.furniture_id);

		var param2 				= new ModIcon.Param();
		param2.tex_id			= recipeInfo.ui_tex_id;
		param2.no_frame			= true;

		// The icon is created frameless under AnchorImage, and Icon exposes its GameObject to
		// callers.
		var icon				= ModuleFactory.Create(Module.TYPE.ICON, param2, m_anchor_image) as ModuleBase;
        Icon 					= icon.gameObject;

		m_recipe_name.Text		= TextResource.GetFurnitureName(recipeInfo.id);

		// Only the lower panel receives a value here. Level, stamina cost and price reach the
		// upper panel later through SetLevel, SetCost and SetPrice.
		m_status_up				= GameObjectUtil.Create<RecipeStatusUp>(m_anchor_status_up, m_prefabStatusUp);
		m_status_low			= GameObjectUtil.Create<RecipeStatusLow>(m_anchor_status_low, m_prefabStatusLow);
		m_status_low.SetRarity(param0.rare);
	}

	/// <summary>
	/// 作れる個数を設定
	/// <summary>
	public void SetCreateNum(int num) {
		if(m_create_num == null) {
			return;
		}
		
		// Text resource 10 is used as a format string, with num as its first argument.
		m_create_num.Text	= string.Format(TextResource.GetText(10), num);
	}

	/// <summary>
	/// コスト（体力消費）を設定
	/// <summary>
	public void SetCost(int cost) {
		if(m_status_up != null) {
			m_status_up.SetStamina(cost);
		}
	}

	/// <summary>
	/// 価格
	/// <summary>
	public void SetPrice(int price) {
		if(m_status_up != null) {
			m_status_up.SetRich(price);
		}
	}

	/// <summary>
	/// レベル
	/// <summary>
	public void SetLevel(int level) {
		if(m_status_up != null) {
			m_status_up.SetLevel(level);
		}
	}

	/// <summary>
	/// 美味しさ
	/// <summary>
	public void SetDelicious(int delicious) {
		if(m_status_low != null) {
			m_status_low.SetDelicious(delicious);
		}
	}
}
