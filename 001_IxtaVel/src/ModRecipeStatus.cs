/*
 * Shows a recipe's level, level cap, price, stamina, deliciousness and rarity in two status
 * blocks, created from prefabs under the AnchorUp and AnchorLow children. The module has a fixed
 * size of 343 by 62. After Init, each setter compares the new value with the one on display. For
 * an improvement, it attaches a one-shot effect to that value before updating it.
 */
using UnityEngine;


/// <summary>
/// レシピ画面 ステータス表示パート
/// </summary>
public class ModRecipeStatus : ModuleBase {
	public class Param {
		public int level;
		public uint level_max;
		public int rich;
		public int stamina;
		public int delicious;
		public Restaurant.RECIPE_RARELITY rarity;
	}

	private const float WIDTH = 343f;
	private const float HEIGHT = 62f;

	[SerializeField] private Object				m_prefabUp;
	[SerializeField] private Object				m_prefabLow;
	[SerializeField] private Object				m_prefabEffect;

	private RecipeStatusUp						m_up;
	private RecipeStatusLow						m_low;

	/// <summary>
	/// セットアップ
	/// </summary>
	public override void Init(System.Object param) {
		Param p = param as Param;

		GameObject anchor_up = transform.FindChild("AnchorUp").gameObject;
		GameObject anchor_low = transform.FindChild("AnchorLow").gameObject;

		m_up = GameObjectUtil.Create<RecipeStatusUp>(anchor_up, m_prefabUp);
		m_low = GameObjectUtil.Create<RecipeStatusLow>(anchor_low, m_prefabLow);

		m_up.SetLevel(p.level);
		m_up.SetLevelMax(p.level_max);
		m_up.SetStamina(p.stamina);
		m_up.SetRich(p.rich);
		m_low.SetDelicious(p.delicious);
		m_low.SetRarity(p.rarity);

		Width = WIDTH;
		Height = HEIGHT;
	}

	/// <summary>
	/// スタミナ設定
	/// </summary>
	public void SetStamina(int stamina) {
		// Setters do nothing until Init has created the blocks.
		if (m_up == null)
			return;

		// Lower stamina counts as an improvement, unlike the other values. The comparison must run
		// before SetStamina replaces the value it reads.
		if (stamina < m_up.Stamina.Value) {
			PutEffect(m_up.Stamina.gameObject);
		}
		m_up.SetStamina(stamina);
	}

	/// <summary>
	/// リッチ設定
	/// </summary>
	public void SetRich(int rich) {
		if (m_up == null)
			return;

		if (rich > m_up.Rich.Value) {
			PutEffect(m_up.Rich.gameObject);
		}
		m_up.SetRich(rich);
	}

	/// <summary>
	/// レベル設定
	/// </summary>
	public void SetLevel(int level) {
		if (m_up == null)
			return;

		if (level > m_up.Level.Value) {
			PutEffect(m_up.Level.gameObject);
		}

		m_up.SetLevel(level);
	}

	/// <summary>
	/// おいしさ設定
	/// </summary>
	public void SetDelicious(int delicous) {
		if (m_low == null)
			return;

		if (delicous > m_low.Delicious.Value) {
			PutEffect(m_low.Delicious.gameObject);
		}
		m_low.SetDelicious(delicous);
	}

	/// <summary>
	/// レリティ設定
	/// </summary>
	public void SetRarity(Restaurant.RECIPE_RARELITY rarity) {
		// A rarity change never shows the effect.
		if (m_low == null)
			return;

		m_low.SetRarity(rarity);
	}

	/// <summary>
	/// 上昇エフェクト表示
	/// </summary>
	/// <param name="prnt">Prnt.</param>
	private void PutEffect(GameObject prnt) {
		// Position, scale and a half turn around y are set before the effect is attached to the
		// value's object; OneShotEffect is added last.
		GameObject effect = Instantiate(m_prefabEffect) as GameObject;
		effect.transform.localPosition = new Vector3(0f, 0f, -0.03f);
		effect.transform.localScale = new Vector3(300f, 300f, 300f);
		effect.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		GameObjectUtil.Attatch(effect, prnt, true);

		effect.AddComponent<OneShotEffect>();
	}
}
