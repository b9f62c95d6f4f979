/*
 * A touch field that records a Failed result on its field when built; a touch plays the Eff004
 * particle effect at the mark's x and y with z fixed at 0, and its target is FbxEff001.
 */
using UnityEngine;

public class BadTouchField : LimitedTouchField
{
	public BadTouchField(SkinshipCore core, TouchGroup touchGrp, TouchField field, float keepSec)
		: base(core, touchGrp, field, keepSec)
	{
		m_field.SetResult(SkinshipDefinition.TouchResult.Failed);
	}

	protected override void OnStart()
	{
	}

	protected override void OnTouched()
	{
		GameObject eff = Core.Backstage.Eff004;
		eff.transform.position = new Vector3(m_field.Mark.transform.position.x, m_field.Mark.transform.position.y, 0);
		eff.GetComponent<ParticleSystem>().Play();
	}

	protected override void OnTimeUp()
	{
	}

	protected override GameObject GetTarget()
	{
		return Core.Backstage.FbxEff001;
	}
}
