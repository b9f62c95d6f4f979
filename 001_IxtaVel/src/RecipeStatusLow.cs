/*
 * Shows a recipe's taste value and rarity. Awake caches the TasteNum number and the RarityBase
 * sprite, the setters skip either one if it is missing, and the rarity sprite plays the animation
 * named by MenuParams.
 */
using UnityEngine;

public class RecipeStatusLow : MonoBehaviour {
	UINumber m_delicious;
	PackedSprite m_rarity;
	
	void Awake() {
		m_delicious = transform.FindChild( "TasteNum" ).GetComponent<UINumber>();
		m_rarity = transform.FindChild( "RarityBase" ).GetComponent<PackedSprite>();
	}
	
	public UINumber Delicious {
		get {
			return m_delicious;
		}
	}
	
	public void SetDelicious( int delicous ) {
		if ( m_delicious != null ) {
			m_delicious.Value = delicous;
		}
	}

	public void SetRarity( Restaurant.RECIPE_RARELITY rarity ) {
		if ( m_rarity != null ) {
			m_rarity.PlayAnim( MenuParams.RecipeRarityLabel( rarity ) );
		}
	}
}
