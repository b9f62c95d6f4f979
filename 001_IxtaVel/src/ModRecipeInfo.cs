/*
 * Fills a recipe panel from the recipe record held by RestaurantWork. It shows a frameless icon
 * under an image anchor, a NEW mark, the name, a multiple, and two status blocks created from
 * prefabs under their anchors. The module size comes from the base window in Awake and does not
 * depend on the recipe. After Init, the Set methods update single values; before Init, the status
 * setters do nothing.
 */
using UnityEngine;


/// <summary>
/// レシピ情報
/// </summary>
public class ModRecipeInfo : ModuleBase {
	public class Param {
		public int	recipe_id;
		public bool	new_flag;
	}

	private const float MARGIN_H = 32f;

	[SerializeField] private Object				m_prefabStatusUp;
	[SerializeField] private Object				m_prefabStatusLow;

	[SerializeField]	private UIBaseWindow		m_basebase;
	[SerializeField]	private SpriteTextAdjuster	m_recipe_name;
	[SerializeField]	private SpriteText			m_create_num;
	[SerializeField]	private PackedSprite		m_new_icon;
	[SerializeField]	private GameObject			m_anchor_image;
	[SerializeField]	private GameObject			m_anchor_status_up;
	[SerializeField]	private GameObject			m_anchor_status_low;

	private RecipeStatusUp							m_status_up;
	private RecipeStatusLow							m_status_low;

	public GameObject								Icon { get; private set; }

	/// <summary>
	/// 生成
	/// </summary>
	void Awake() {
		Width = m_basebase.width;
		// Adds a 32 margin above and below the window, so a window 300 high gives a Height of 364.
		Height = m_basebase.height + MARGIN_H * 2f;
	}

	public override void Init(System.Object param) {
		Param p = param as Param;

		var recipe = RestaurantWork.Instance.GetRecipeInfo(p.recipe_id);

		// レシピ画像生成
		ModIcon.Param m_param = new ModIcon.Param();
		m_param.tex_id = recipe.ui_tex_id;
		m_param.no_frame = true;

		var m = ModuleFactory.Create(Module.TYPE.ICON, m_param, m_anchor_image, null);
		Icon = m.gameObject;

		// NEW チェック
		m_new_icon.gameObject.SetActive(p.new_flag);

		// レシピ名
		m_recipe_name.Text = TextResource.GetRecipeName(recipe.id);

		// 倍数
		SetCreateNum(recipe.unit);

		// ステータス設定
		m_status_up = GameObjectUtil.Create<RecipeStatusUp>(m_anchor_status_up, m_prefabStatusUp);
		m_status_low = GameObjectUtil.Create<RecipeStatusLow>(m_anchor_status_low, m_prefabStatusLow);

		m_status_up.SetLevel(recipe.level);
		m_status_up.SetLevelMax(recipe.level_cap);
		// Price, cost and deliciousness are computed for the recipe's current level, not read
		// directly from the record.
		m_status_up.SetRich(RestaurantWork.Instance.CalcRecipePriceByLevel(recipe, recipe.level));
		m_status_up.SetStamina(RestaurantWork.Instance.CalcRecipeCostByLevel(recipe, recipe.level));
		m_status_low.SetDelicious(RestaurantWork.Instance.CalcRecipeDeliciousnessByLevel(recipe, recipe.level));
		m_status_low.SetRarity(recipe.rarelity);
	}


	/// <summary>
	/// 倍数設定
	/// </summary>
	public void SetCreateNum(int num) {
		if (m_create_num == null)
			return;
		// Text resource 10 is used as a format string with the multiple as its argument; nothing
		// is shown when no label is wired.
		m_create_num.Text = string.Format(TextResource.GetText(10u), num);
	}

	public void SetCost(int cost) {
		if (m_status_up != null) {
			m_status_up.SetStamina(cost);
		}
	}

	public void SetPrice(int price) {
		if (m_status_up != null) {
			m_status_up.SetRich(price);
		}
	}

	public void SetLevel(int level) {
		if (m_status_up != null) {
			m_status_up.SetLevel(level);
		}
	}

	public void SetDelicious(int delicious) {
		if (m_status_low != null) {
			m_status_low.SetDelicious(delicious);
		}
	}
}
