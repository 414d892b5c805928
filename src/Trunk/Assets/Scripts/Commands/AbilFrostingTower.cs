/*
 * Applies the current buff to every enemy within m_effectRadius plus the caster's inner radius,
 * plays a visual effect at the caster and records the use before the base Execute runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilFrostingTower : AbilCommand
{
	public FixedPoint							m_effectRadius;
	public VisualFX								m_visualFX;

	
	
	public override void Execute()
	{
		if ( !m_caster )
		{
			return;
		}

		FixedPoint totalRadius					= m_effectRadius + m_caster.InnerRadius();
		List<EnemyUnit> enemiesInRange			= UnitSystem.Get().EnemyUnitsInRangeOfPoint(m_caster.GetPosition(), totalRadius, true, true);
	
		// Go through each enemy in range
		for (int i = 0; i < enemiesInRange.Count; i++)
		{
			Buff.CreateBuff(m_currentBuffToApply, enemiesInRange[i], m_caster);
		}		

		VFXManager.Get().CreateAtPoint(m_visualFX, m_caster.GetPosition());
		
		DataCollection.Get().abilityUsageData[GameSystem.Get().m_currentDay - 1].frostingFired += 1;
		
		base.Execute();
	}
}
