/*
 * Sets up a recipe icon from a rarity, a count, a new flag and a display TYPE. The rarity picks
 * one animation name that both the base and rarity sprites play. The TYPE picks which overlays
 * show: plus mark, count with multiply sign, or mask. Parts are hidden and shown by scaling their
 * GameObjects to zero or one through GameObjectUtil rather than by deactivating them.
 */
using UnityEngine;

public class RecipeIconButton : MonoBehaviour {
	
	[SerializeField] private PackedSprite m_base;
	[SerializeField] private PackedSprite m_rarity;
	[SerializeField] private UINumber m_num;
	[SerializeField] private PackedSprite m_mult;
	[SerializeField] private PackedSprite m_mask;
	[SerializeField] private PackedSprite m_new_icon;
	[SerializeField] private PackedSprite m_remove;

	public enum TYPE {
		ADD, //追加(+マーク)
		SELECT, //選択状態(X. 0だったらマスク)
		GACHA_RESULT,
	};
	
	/// <summary>
	/// Each "_PLUS" tier shares its base tier's animation, so RARELITY_RARE_PLUS plays "R". An
	/// unsupported rarity only logs an error, and icon_type keeps its starting value "N".
	/// </summary>
	public void SetRecipe(Restaurant.RECIPE_RARELITY rarity, int num, bool new_flag, TYPE type) {
		//アイコンの種類
		string icon_type = "N";
		switch (rarity) {
		case Restaurant.RECIPE_RARELITY.RARELITY_NONE:
		case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL:
		case Restaurant.RECIPE_RARELITY.RARELITY_NORMAL_PLUS:
			icon_type = "N";
			break;
		case Restaurant.RECIPE_RARELITY.RARELITY_RARE:
		case Restaurant.RECIPE_RARELITY.RARELITY_RARE_PLUS:
            icon_type = "R";
			break;
		case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE:
		case Restaurant.RECIPE_RARELITY.RARELITY_S_RARE_PLUS:
			icon_type = "SR";
			break;
		case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE:
		case Restaurant.RECIPE_RARELITY.RARELITY_SS_RARE_PLUS:
			icon_type = "SSR";
			break;
		case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE:
		case Restaurant.RECIPE_RARELITY.RARELITY_SSS_RARE_PLUS:
			icon_type = "SSSR";
			break;
		default:
			DebugUtil.LogError("RecipeIconButton: unsupported rarity -> " + rarity);
			break;
		}
		// Both sprites play the same name, so each must have the animations N, R, SR, SSR and
		// SSSR.
		m_rarity.PlayAnim(icon_type);
		m_base.PlayAnim(icon_type);

		//newフラグ
		if(new_flag) {
			// The new badge is set on every call, so reusing an icon clears a badge left over from
			// an earlier setup.
			ScaleOne(m_new_icon);
		}
		else {
			ScaleZero(m_new_icon);
		}

		switch (type) {
		case TYPE.ADD:
			//+
			ScaleOne(m_remove);
			//X個の表示なし
			ScaleZero(m_num);
			//マスク表示なし
			ScaleZero(m_mask);
			//Xマーク整数表示なし
			ScaleZero(m_mult);
			break;
		case TYPE.SELECT:
			//+表示なし
			ScaleZero(m_remove);
			//X個の表示Xマーク整数表示
			if(num < 1) {
				ScaleZero(m_num);
				ScaleZero(m_mult);
				ScaleOne(m_mask);
			}
			else {
				ScaleOne(m_mult);
				ScaleOne(m_num);
				// The value is set before Width is read below, so the sign is positioned against
				// the digits just set. The sign goes to the number's x minus its width, keeping
				// its own y and z.
				m_num.SetValue(num);
				m_mult.transform.localPosition = new Vector3(
					m_num.transform.localPosition.x - m_num.Width,
					m_mult.transform.localPosition.y,
					m_mult.transform.localPosition.z);
				//マスク表示なし
				ScaleZero(m_mask);
			}
			break;
		case TYPE.GACHA_RESULT:
			//+表示なし
			ScaleZero(m_remove);
			//X個の表示なし
			ScaleZero(m_num);
			//マスク表示なし
			ScaleZero(m_mask);
			//Xマーク整数表示なし
			ScaleZero(m_mult);
			break;
		default:
			// Any other TYPE value leaves the overlays as an earlier call left them.
			break;
		}
	}

	private void ScaleZero(MonoBehaviour behaviour) {
		GameObjectUtil.ScaleZero(behaviour.gameObject);
	}

	private void ScaleOne(MonoBehaviour behaviour) {
		GameObjectUtil.ScaleOne(behaviour.gameObject);
	}
}
