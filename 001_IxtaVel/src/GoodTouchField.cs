/*
 * A touch field that records Succeed on its field when built, plays Eff002 at the mark when
 * touched, plays Eff004 there on time-up if a mark still exists, and targets FbxEff000.
 */
using UnityEngine;

public class GoodTouchField : LimitedTouchField
{
	public GoodTouchField(SkinshipCore core, TouchGroup touchGrp, TouchField field, float keepSec)
		:base(core, touchGrp, field, keepSec)
	{
		m_field.SetResult(SkinshipDefinition.TouchResult.Succeed);
	}

	protected override void OnStart()
	{
	}

	protected override void OnTouched()
	{
		GameObject eff = Core.Backstage.Eff002;
		eff.transform.position = new Vector3(m_field.Mark.transform.position.x, m_field.Mark.transform.position.y, 0);
		eff.GetComponent<ParticleSystem>().Play();

		// The heart sound is skipped only when NumSuccceeds equals Norm - 1; with a Norm of 5 it
		// is silent at a count of 4 and plays for any other count.
		if (m_touchGrp.NumSuccceeds != m_touchGrp.Norm - 1) {
			Core.Backstage.Sound.PlaySe("SE_SK_NORM_L_HEART", 0.0f);
		}
	}

	protected override void OnTimeUp()
	{
		GameObject eff = Core.Backstage.Eff004;
		if(m_field.Mark != null){
			eff.transform.position = new Vector3(m_field.Mark.transform.position.x, m_field.Mark.transform.position.y, 0);
			eff.GetComponent<ParticleSystem>().Play();
		}
	}

	protected override GameObject GetTarget()
	{
		return Core.Backstage.FbxEff000;
	}
}
