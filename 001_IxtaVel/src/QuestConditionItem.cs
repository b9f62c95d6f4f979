/*
 * Drives one quest-condition row. Awake caches the child widgets by name, and the setters fill in
 * the summary text, the count and its total, a progress bar sized by their ratio, a status icon
 * and a goal marker.
 */
using UnityEngine;

public class QuestConditionItem : MonoBehaviour {


	public enum STATUS {
		ONGOING,
		NEXT,
		COMPLETE,
		FAILURE,
	}

	PackedSprite m_bar;
	SpriteTextAdjuster m_summary;
	PackedSprite m_stat;
	PackedSprite m_comp;
	GameObject  m_mask;
	GameObject m_goal;
	
	UINumber m_num;
	UINumber m_denom;
	
	void Awake() {
		
		m_bar   = transform.FindChild( "Bar" ).GetComponent<PackedSprite>();
		m_summary   = transform.FindChild( "Summary" ).GetComponent<SpriteTextAdjuster>();
		m_stat   = transform.FindChild( "Status" ).GetComponent<PackedSprite>();
		m_comp   = transform.FindChild( "Comp" ).GetComponent<PackedSprite>();
		m_mask   = transform.FindChild( "Mask" ).gameObject;
		m_goal   = transform.FindChild( "Goal" ).gameObject;

		m_num   = transform.FindChild( "Num" ).GetComponent<UINumber>();
		m_denom   = transform.FindChild( "Denom" ).GetComponent<UINumber>();
	}
	
	public void SetSummary( string summary ) {
		if ( m_summary == null ) {
			return;
		}
		m_summary.Text = ( summary != null ) ? summary : string.Empty;
	}

	public void SetNums( int num, int denom ) {
		if ( m_num != null ) {
			m_num.SetValue( num );
		}
		if ( m_denom != null ) {
			m_denom.SetValue( denom );
		}

		// The bar's width is num/denom clamped to the range 0 to 1: 3 and 4 give 0.75, and 5 and 4
		// give 1.25, which shows as full.
		SetProgress( (float)num / denom);
	}

	public void SetStatus( STATUS stat ) {

		// COMPLETE swaps the status icon for the complete sprite and the mask; every other value
		// shows the status icon with a named animation. Only values outside the enum reach the
		// default branch, because COMPLETE is handled before the switch.
		if (stat == STATUS.COMPLETE) {
			GameObjectUtil.SetFakeVisible(m_stat.gameObject, false);
			GameObjectUtil.SetFakeVisible(m_comp.gameObject, true);
			GameObjectUtil.SetFakeVisible(m_mask, true);
		} else {
			GameObjectUtil.SetFakeVisible(m_stat.gameObject, true);
			GameObjectUtil.SetFakeVisible(m_comp.gameObject, false);
			GameObjectUtil.SetFakeVisible(m_mask, false);

			switch( stat ) {
			case STATUS.ONGOING:
				m_stat.PlayAnim( "Ongoing" );
				break;
			case STATUS.NEXT:
				m_stat.PlayAnim( "Next" );
				break;
			case STATUS.FAILURE:
				m_stat.PlayAnim( "Failure" );
				break;
			default:
				DebugUtil.LogError( "QuestConditionItem.SetStatus: unsupported status -> " + stat );
				break;
			}
		}
	}

	public void SetGoal( bool goal ) {
		if ( m_goal == null ) {
			return;
		}
		GameObjectUtil.SetFakeVisible(m_goal, goal);
	}
	
	void SetProgress( float progress_rate ) {
		if ( m_bar != null ) {
			m_bar.transform.localScale = new Vector3( Mathf.Clamp01( progress_rate ), 1f, 1f );
		}
	}
	
	
}
