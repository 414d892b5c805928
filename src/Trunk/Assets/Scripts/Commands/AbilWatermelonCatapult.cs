/*
 * Launches the current projectile from the tower's launch point at the point the player targeted,
 * with no delay, then records the use and runs the base Execute.
 */
using UnityEngine;

public class AbilWatermelonCatapult : AbilCommand
{	
	public override void Execute()
	{
		if ( !m_caster )
		{
			return;
		}
		
		Tower tower					= m_caster.m_towerComponent;
		if (!tower)
		{
			return;
		}
		
		StartCoroutine( ProjectileUnit.FireAtPoint( m_caster, m_currentProjectile, tower.m_launchPointTransform, m_targetPoint, m_currentProjectileProps, (FixedPoint)0 ));
		
		DataCollection.Get().abilityUsageData[GameSystem.Get().m_currentDay - 1].watermelonFired += 1;
		
		base.Execute();
	}
}
