using UnityEngine;

public class AbilRollingPinTrap : AbilCommand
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
		
		// This command is different from normal Tower Commands because it targets the direction he is facing.
		FixedPoint dist				= Util.DistanceToLastPathablePointAlongLine( m_caster.m_gridPosition, m_caster.m_facing );
		
		// The projectile lands where the last pathable cell lies along the facing, so no
		// player-chosen target is used.
		FVector2 targetPoint	= m_caster.GetPosition();
		targetPoint						+= m_caster.m_facing * dist;
		
		StartCoroutine( ProjectileUnit.FireAtPoint( m_caster, m_currentProjectile, tower.m_launchPointTransform, targetPoint, m_currentProjectileProps, (FixedPoint)0 ));
		
		DataCollection.Get().abilityUsageData[GameSystem.Get().m_currentDay - 1].rollingPinFired += 1;
		base.Execute();
	}
}
