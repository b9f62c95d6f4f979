/*
 * Holds the price, cost, level and max-level number widgets found by child name in Awake, exposes
 * them as properties and fills them through null-guarded setters.
 */
using UnityEngine;

public class RecipeStatusUp : MonoBehaviour {
	UINumber m_level;
	UINumber m_level_max;
	UINumber m_rich;
	UINumber m_stamina;
	
	void Awake() {
		m_rich = transform.FindChild( "PriceNum" ).GetComponent<UINumber>();
		m_stamina = transform.FindChild( "CostNum" ).GetComponent<UINumber>();
		m_level = transform.FindChild( "Level" ).GetComponent<UINumber>();
		m_level_max = transform.FindChild( "LevelMax" ).GetComponent<UINumber>();
	}
	
	public UINumber Level {
		get {
			return m_level;
		}
	}
	
	public UINumber Stamina {
		get {
			return m_stamina;
		}
	}
	
	public UINumber Rich {
		get {
			return m_rich;
		}
	}
	
	public void SetStamina( int stamina ) {
		if ( m_stamina != null ) {
			// Stamina is shown negated, so a cost of 5 displays as -5.
			m_stamina.Value = -stamina;
		}
	}
	
	public void SetRich( int rich ) {
		if ( m_rich != null ) {
			m_rich.Value = rich;
		}
	}
	
	public void SetLevel( int level ) {
		if ( m_level != null ) {
			m_level.Value = level;
		}
	}
	
	public void SetLevelMax( uint level_max ) {
		if ( m_level_max != null ) {
			// The max level goes through the unsigned setter because it arrives as a uint.
			m_level_max.SetUnsignedValue( level_max );
		}
	}
	
}
