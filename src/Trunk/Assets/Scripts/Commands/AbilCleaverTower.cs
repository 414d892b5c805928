/*
 * Tower ability that strikes one enemy in range with a melee projectile, optionally applies a buff
 * and turns the tower to face it. It refuses to start, or to report itself ready, while no enemy
 * is in range.
 */
using UnityEngine;

public class AbilCleaverTower : AbilCommand
{	
	protected override void CastStart()
	{
		// The null test comes first, so m_caster is never dereferenced when it is missing. Both
		// failures play the error sound and cancel, which returns the worker.
		if ( !m_caster || m_caster.m_towerComponent.EnemiesInRange().Count == 0)
		{
			Player	player		= Player.Get();
			AudioEngine.Play(player.m_errorSoundTowerActivation);
			if ( m_caster )
			{
				m_caster.FlashNoTargetIcon();
			}

			CastCancel();
			return;
		}
		
		
		base.CastStart();
	}		
	
	
	
	public override void Execute()
	{
		if ( !m_caster )
		{
			return;
		}
		
		Tower tower			= m_caster.m_towerComponent;
		
		// Enemies in range are narrowed by TargetHighestHP and then by TargetFarthestAdvanced; a
		// null result skips the strike.
		EnemyUnit target	= TargetFilters.TargetFarthestAdvanced(TargetFilters.TargetHighestHP( tower.EnemiesInRange() ));
		
		if ( target )
		{
			// fire projectile
			StartCoroutine( ProjectileUnit.FireAtUnitMelee( m_caster, m_currentProjectile, target, m_currentProjectileProps, (FixedPoint)0 ));
			
			if (m_currentBuffToApply != null)
			{
				Buff.CreateBuff(m_currentBuffToApply, target, m_caster);
			}
			
			// Rotate to face the target
			if ( tower.m_rotationEnabled == true )
			{
				FixedPoint angleToTarget		= Util.AngleBetweenPoints( m_caster.GetPosition(), target.GetPosition());
				// Converts the computed angle into the tower's rotation by subtracting it from
				// 360, so 90 becomes 270.
				tower.SetDesiredRotation(360f - (float)angleToTarget);
			}
		}
		
		// The fire animation, the cooldown reset and the usage count run even when no target was
		// found.
		AnimationSystem.TriggerAnim( m_caster.m_animator, AnimTriggers.fire );			
		
		tower.ResetCooldown();
		
		DataCollection.Get().abilityUsageData[GameSystem.Get().m_currentDay - 1].cleaverFired += 1;
		
		base.Execute();
	}
	
	
	
	public override bool AbilityReadyToUse()
	{
		return base.AbilityReadyToUse() && m_caster.m_towerComponent.EnemiesInRange().Count > 0;
	}
}
