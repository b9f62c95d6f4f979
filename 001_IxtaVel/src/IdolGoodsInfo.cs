/*
 * Fills one goods card from a Param object: name, text, stock count, rate, rarity badge, new mark,
 * mask, caution mark, icons from a 6-bit idol flag, and six support point numbers. Set stores the
 * Param so UpdateInfo can redraw the card later from the same data. The icon layout has three
 * cases, chosen from which flag bits are set. The last step decides whether the base panel or the
 * support panel is shown, based on the Param's delegate. Both card buttons forward taps to the
 * Param's handler with its arg.
 */
using UnityEngine;

public class IdolGoodsInfo : MonoBehaviour {

	public SimpleSprite Image {
		get { return m_img; }
	}

	/// <summary>
	/// InfoのWidth (テクスチャ自体の大きさ).
	/// </summary>
	public float Width {
		get { return m_width; }
	}

	/// <summary>
	/// InfoのHeight (テクスチャ自体の大きさ).
	/// </summary>
	public float Height {
		get { return m_height; }
	}

	/// <summary>
	/// These sizes are set in the inspector and returned as they are by Width and Height; they are
	/// never computed from the card's content.
	/// </summary>
	[SerializeField]
	float m_width;
	[SerializeField]
	float m_height;

	/// <summary>
	/// Pool of icon sprites, used in order from index 0. It needs at least as many entries as the
	/// most icons any branch draws, which is four. Sprites left over are reset at the end of Set.
	/// </summary>
	[SerializeField]
	PackedSprite[] m_icons_for_idol;

	[SerializeField]
	SimpleSprite m_img;

	[SerializeField]
	SpriteTextAdjuster m_name;
	[SerializeField]
	SpriteTextAdjuster m_text;

	[SerializeField]
	SpriteText m_num;
	[SerializeField]
	PackedSprite m_num_base;
	[SerializeField]
	UINumber m_unit_num;

	[SerializeField]
	GameObject m_rate_root;
	[SerializeField]
	UINumber m_rate;
	[SerializeField]
	UINumber m_rate_up;

	[SerializeField]
	PackedSprite m_rarity;

	[SerializeField]
	PackedSprite m_new;

	[SerializeField]
	UIButton m_btn;

	[SerializeField]
	UIButton m_mask;

	[SerializeField]
	PackedSprite m_caution;

	[SerializeField]
	GameObject m_baseInfo;

	[SerializeField]
	GameObject m_supportInfo;

	[SerializeField]
	UIButton m_supportInfoBtn;

	[SerializeField]
	FurnitureItemInfoMonitor m_itemInfoMonitor;

	/// <summary>
	/// The last Param passed to Set. Awake clears it, so UpdateInfo returns false until Set has run
	/// once.
	/// </summary>
	protected Param m_param = null;

	public void Set(Param param) {
		m_param = param;

		// Both panels start active here; the end of Set decides which one stays shown.
		m_baseInfo.SetActive(true);
		m_supportInfo.SetActive(true);

		//
		//============================
		//	テキスト系.
		//============================
		//
		m_name.Text = param.name;
		m_text.Text = param.text;

		if (m_num != null) {
			// A count of exactly 65535 shows text resource 9. Any other count is formatted with
			// text resource 8 as the pattern.
			if (param.num == 65535) {
				m_num.Text = TextResource.GetText(9);
			} else {
				m_num.Text = string.Format(TextResource.GetText(8), param.num);
			}
			SetFakeVisible(m_num, param.num_visible);
			SetFakeVisible(m_num_base, param.num_visible);
		}

		// The rate children are only written while the root is visible; a hidden root keeps its
		// older values.
		GameObjectUtil.SetFakeVisible(m_rate_root, param.rate_visible);
		if (param.rate_visible) {
			m_unit_num.SetValue(param.unit_num);
			// up_flag decides which of the two number widgets shows the rate; the other is hidden.
			if (param.up_flag) {
				m_rate_up.Value = param.rate;
				SetFakeVisible(m_rate, false);
				SetFakeVisible(m_rate_up, true);
			} else {
				m_rate.Value = param.rate;
				SetFakeVisible(m_rate, true);
				SetFakeVisible(m_rate_up, false);
			}
		}

		//
		//============================
		//	レアリティ
		//============================
		//
		m_rarity.gameObject.SetActive(true);
		// Each plain rarity and its plus variant share one badge animation. A value not listed
		// leaves the badge's current animation unchanged.
		switch ((Restaurant.RARITY)param.rarity) {
			case Restaurant.RARITY.NONE:
			case Restaurant.RARITY.NORMAL:
			case Restaurant.RARITY.NORMAL_PLUS:
				m_rarity.PlayAnim("N");
				break;
			case Restaurant.RARITY.RARE:
			case Restaurant.RARITY.RARE_PLUS:
				m_rarity.PlayAnim("R");
				break;
			case Restaurant.RARITY.S_RARE:
			case Restaurant.RARITY.S_RARE_PLUS:
				m_rarity.PlayAnim("SR");
				break;
			case Restaurant.RARITY.SS_RARE:
			case Restaurant.RARITY.SS_RARE_PLUS:
				m_rarity.PlayAnim("SSR");
				break;
			case Restaurant.RARITY.SSS_RARE:
			case Restaurant.RARITY.SSS_RARE_PLUS:
				m_rarity.PlayAnim("SSSR");
				break;
		}

		SetFakeVisible(m_new, param.new_flag);

		//
		//============================
		//	対応アイドルアイコン.
		//============================
		//
		int idol_flag_HikawaKoto				= 1 << 0;
		int idol_flag_IchiboshiAoi				= 1 << 1;
		int idol_flag_OtomachiFuka				= 1 << 2;
		int idol_flag_MurakamiSuzuko			= 1 << 3;
		int idol_flag_HashimotoKanna			= 1 << 4;
		int idol_flag_KawashimaMizuki			= 1 << 5;

		int idol_flag_s_MuramaMinami_KatohTamaki = idol_flag_MurakamiSuzuko | idol_flag_HashimotoKanna | idol_flag_KawashimaMizuki;
		int idol_flag_c_AobaSuzune_IsshikiOka = idol_flag_HikawaKoto | idol_flag_IchiboshiAoi | idol_flag_OtomachiFuka;

		int idol_flag_all = idol_flag_s_MuramaMinami_KatohTamaki | idol_flag_c_AobaSuzune_IsshikiOka;

		int idol_flag_bundle_num = 6;

		// Icons run leftward from x 0, each step moving by the last icon's width plus 4. A new row
		// moves up by the icon height plus 4.
		float icon_interval = 4.0f;
		float icon_x = 0.0f;
		float icon_y = 0.0f;

		PackedSprite icon = null;
		int icon_index = 0;

		// With all six bits set, only the two group icons are drawn: the first at x 0, the second
		// at minus its width plus 4.
		if ((param.idol_flag & idol_flag_all) == idol_flag_all) {		// アイドル全員.
			icon = SetIdolIcon(m_icons_for_idol[icon_index], "XIP", 0.0f, 0.0f);
			icon_index++;
			icon_x -= icon.width + icon_interval;
			icon = SetIdolIcon(m_icons_for_idol[icon_index], "3MJ", icon_x, 0.0f);
			icon_index++;
		}else if ((param.idol_flag & idol_flag_s_MuramaMinami_KatohTamaki) == idol_flag_s_MuramaMinami_KatohTamaki
			||	  (param.idol_flag & idol_flag_c_AobaSuzune_IsshikiOka) == idol_flag_c_AobaSuzune_IsshikiOka) {		// ユニットの対応.
			
			// Only one group can be complete here, since both would have taken the branch above.
			// The bits 0 to 2 group is checked first, and its bits are removed so that only the
			// other group's stray bits stay.
			int bundle_flag = param.idol_flag;

			if ((bundle_flag & idol_flag_c_AobaSuzune_IsshikiOka) == idol_flag_c_AobaSuzune_IsshikiOka) {
				icon = SetIdolIcon(m_icons_for_idol[icon_index], "3MJ", 0.0f, 0.0f);
				icon_index++;
				bundle_flag &= ~idol_flag_c_AobaSuzune_IsshikiOka;
			} else if ((bundle_flag & idol_flag_s_MuramaMinami_KatohTamaki) == idol_flag_s_MuramaMinami_KatohTamaki) { 
				icon = SetIdolIcon(m_icons_for_idol[icon_index], "XIP", 0.0f, 0.0f);
				icon_index++;
				bundle_flag &= ~idol_flag_s_MuramaMinami_KatohTamaki;
			}

			// icon is never null here, because one of the two group branches above has just run.
			icon_y += icon.height + icon_interval;

			// The leftover single bits, at most two, go on the row above the group icon, starting
			// at x 0.
			for (int i = 0; i < idol_flag_bundle_num; ++i) {
				if ((bundle_flag & (1 << i)) != 0) {
					icon = SetIdolIcon(m_icons_for_idol[icon_index], i + 1, icon_x, icon_y);
					icon_index++;
					icon_x -= icon.width + icon_interval;
				}
			}

		}else {
			// Neither group is complete, so at most four bits are set. For example, bits 0, 1 and
			// 3 give animations 1, 2 and 4 at x 0, -(w+4) and -2(w+4) on row 0.
			int bundle_num = 0;

			for (int i = 0; i < idol_flag_bundle_num; ++i) {
				if ((param.idol_flag & (1 << i)) != 0) {
					icon = SetIdolIcon(m_icons_for_idol[icon_index], i + 1, icon_x, icon_y);
					icon_index++;
					icon_x -= icon.width + icon_interval;
					bundle_num++;

					// 三つ以上なら改行.
					if (bundle_num == 3) {
						// After the third icon the next one wraps to x 0 on a higher row. With at
						// most four icons, a single wrap is enough.
						icon_x = 0.0f;
						icon_y += icon.height + icon_interval;
					}
				}
			}	
		}

		// 余った部分は非表示に.
		for (int i = icon_index; i < m_icons_for_idol.Length; ++i) {
			// ClearIdolIcon moves each unused sprite to the origin and plays animation 0.
			ClearIdolIcon(m_icons_for_idol[i]);
		}

		//
		//============================
		//	設置不可エフェクト.
		//============================
		//
		SetFakeVisible(m_mask, param.mask);

		if (m_caution != null) {
			m_caution.gameObject.SetActive(true);
			// The caution plays SHORT when the count is below unit_num (for example 2 < 3); an
			// equal or higher count plays SET.
			if (param.num < param.unit_num) {
				m_caution.PlayAnim("SHORT");
			} else {
				m_caution.PlayAnim("SET");
			}
		}

		if (m_supportInfoBtn != null) {
			// Both buttons call param.handler(param.arg) when the event matches
			// m_btn.whenToInvoke. The lambda captures this call's param, so a later Set installs a
			// fresh one.
			m_supportInfoBtn.SetInputDelegate(delegate(ref POINTER_INFO ptr) {
				if (ptr.evt == m_btn.whenToInvoke && param.handler != null) {
					param.handler(param.arg);
				}
			});
		}

		//
		//============================
		//	ボタン.
		//============================
		//
		if (m_btn != null) {
			m_btn.SetInputDelegate(delegate(ref POINTER_INFO ptr) {
				if (ptr.evt == m_btn.whenToInvoke && param.handler != null) {
					param.handler(param.arg);
				}
			});	
		}

		//
		//============================
		//	サポートポイントの情報
		//============================
		//
		if (param.m_arnIdolSupportPointInfo != null) {
			// Children Param1 to Param6 get entries 0 to 5, so the array must hold at least six
			// values.
			UINumber number = m_supportInfo.transform.FindChild("Param1").GetComponent<UINumber>();
			number.Value = param.m_arnIdolSupportPointInfo[0];

			number = m_supportInfo.transform.FindChild("Param2").GetComponent<UINumber>();
			number.Value = param.m_arnIdolSupportPointInfo[1];

			number = m_supportInfo.transform.FindChild("Param3").GetComponent<UINumber>();
			number.Value = param.m_arnIdolSupportPointInfo[2];

			number = m_supportInfo.transform.FindChild("Param4").GetComponent<UINumber>();
			number.Value = param.m_arnIdolSupportPointInfo[3];

			number = m_supportInfo.transform.FindChild("Param5").GetComponent<UINumber>();
			number.Value = param.m_arnIdolSupportPointInfo[4];

			number = m_supportInfo.transform.FindChild("Param6").GetComponent<UINumber>();
			number.Value = param.m_arnIdolSupportPointInfo[5];
		}

		if (m_itemInfoMonitor != null) {
			// The monitor receives the same delegate, so it can switch panels later without a new
			// Set.
			m_itemInfoMonitor.SetVisibleDelegate(param.m_delIsShowSupportInfo);
		}

		// The delegate is read once per Set. When it is missing, the base panel is shown.
		if (param.m_delIsShowSupportInfo != null) {
			if (param.m_delIsShowSupportInfo()) {
				m_baseInfo.SetActive(false);
				m_supportInfo.SetActive(true);
			}else {
				m_baseInfo.SetActive(true);
				m_supportInfo.SetActive(false);
			}
		}else {
			m_baseInfo.SetActive(true);
			m_supportInfo.SetActive(false);
		}
	}

	public bool UpdateInfo() {
		if (m_param != null) {
			// Redraws the card from the stored Param, for example after the support panel choice
			// has changed.
			Set(m_param);
			return true;
		}else {
			return false;
		}
	}

	/// <summary>
	/// The two overloads differ only in the animation key, a number or a label. Each returns the
	/// sprite so callers can read its width and height for the next position.
	/// </summary>
	private PackedSprite SetIdolIcon(PackedSprite sprite, int id, float x, float y) {
		sprite.transform.localPosition = new Vector3(x, y, 0.0f);
		sprite.PlayAnim(id);
		return sprite;
	}

	private PackedSprite SetIdolIcon(PackedSprite sprite, string label, float x, float y) {
		sprite.transform.localPosition = new Vector3(x, y, 0.0f);
		sprite.PlayAnim(label);
		return sprite;
	}

	private void ClearIdolIcon(PackedSprite sprite) {
		SetIdolIcon(sprite, 0, 0.0f, 0.0f);
	}

	/// <summary>
	/// Wrapper that tolerates null for optional widgets such as m_num_base or m_rate.
	/// </summary>
	private void SetFakeVisible(MonoBehaviour behaviour, bool visible) {
		if (behaviour == null) {
			return;
		}
		GameObjectUtil.SetFakeVisible(behaviour.gameObject, visible);
	}

	// Use this for initialization
	void Awake () {
		m_param = null;
	}
	
	// Update is called once per frame
	void Update () {

	}

	public class Param {
		public int tex_id;

		public string name;
		public string text;
		public int num;
		public bool num_visible;
		public int unit_num;
		public int rate;
		public bool rate_visible;
		public bool up_flag;
		public int rarity;
		public int idol_flag;
		public bool new_flag;

		public bool mask;
		public int[] m_arnIdolSupportPointInfo;
		public System.Func<bool> m_delIsShowSupportInfo;

		public System.Action<object> handler;
		public object arg;
	}
}
