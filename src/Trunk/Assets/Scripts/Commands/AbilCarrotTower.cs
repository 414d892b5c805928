/*
 * Fires a spread of homing projectiles from a tower at enemies inside a rectangle aimed at the
 * chosen point. CastStart fixes the aim angle and picks the enemies whose colliders overlap a
 * strip of width m_currentLineTargetingWidth running m_finalRange out from the caster, then stores
 * them in m_targets. If no enemy qualifies, the cast is cancelled before any cast time begins.
 * After the cast time, Execute filters that stored list again and launches
 * m_currentNumberOfMissiles projectiles in volleys. The missiles alternate between two mirrored
 * fans of launch angles and cycle through the targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilCarrotTower : AbilCommand 
{	
	/// <summary>
	/// Offsets from the aim angle that bound the fan of launch directions; Execute mirrors them
	/// across the aim, so both sides of the tower are used.
	/// </summary>
	public FixedPoint				m_sideRelativeStartAngle		= 0f;
	public FixedPoint				m_sideRelativeEndAngle			= 0f;
	public int						m_missilesFiredPerVolley		= 2;
	/// <summary>
	/// Distance from the caster of the intermediate point each projectile is launched toward before
	/// it goes on to its target unit.
	/// </summary>
	public FixedPoint 				m_initialTargetDistance 		= 16;
	/// <summary>
	/// Aim angle saved at CastStart so that Execute builds the fan around the same direction.
	/// </summary>
	private FixedPoint				m_targetingAngle				= 0;
	private List<EnemyUnit>			m_targets						= new List<EnemyUnit>();

	
	
	protected override void CastStart()
	{
		if ( !m_caster )
		{
			return;
		}
		
		m_targets.Clear();
		
		m_targetingAngle			= Util.AngleBetweenPoints( m_caster.GetPosition(), m_targetPoint );
		FixedPoint halfLineWidth	= m_currentLineTargetingWidth / 2;
		FVector2 point1				= Util.PointOnCircle( m_caster.GetPosition(), m_targetingAngle, m_finalRange );
		// Corners 1 and 2 sit half the width to either side of the caster, and corners 3 and 4 do
		// the same at the far end, so the four points trace the strip's outline in order.
		FVector2 corner1			= Util.PointOnCircle( m_caster.GetPosition(), m_targetingAngle - 90, halfLineWidth );
		FVector2 corner2			= Util.PointOnCircle( m_caster.GetPosition(), m_targetingAngle + 90, halfLineWidth );
		FVector2 corner3			= Util.PointOnCircle( point1, m_targetingAngle + 90, halfLineWidth );
		FVector2 corner4			= Util.PointOnCircle( point1, m_targetingAngle - 90, halfLineWidth );
		
		List<EnemyUnit> targets		= UnitSystem.Get().m_activeEnemyUnits;
		
		targets						= TargetFilters.AreAlive(targets);
		targets						= TargetFilters.NotInvulnerable(targets);
		targets						= TargetFilters.CanHit(targets, m_projectileProps.m_hitsGround, m_projectileProps.m_hitsFlying );
		
		// Filter out all the enemies that are not within the rectangle
		for ( int i = targets.Count - 1; i >= 0; i-- )
		{
			// The loop runs backwards, so removing an entry does not shift the entries still to be
			// checked and none is skipped.
			if ( Util.CircleIntersectsWithArbitraryBox
				(
					targets[i].GetPosition(),
					targets[i].m_circleCollider.m_radius,
					corner1,
					corner2,
					corner3,
					corner4
				)
			)
			{
				continue;
			}
				
			targets.Remove( targets[i] );
		}
		
		// With nothing in the strip the ability aborts: CastCancel returns the worker, and
		// base.CastStart is skipped, so no cast time or animation starts.
		if ( targets.Count == 0 )
		{
			Player	player		= Player.Get();
			AudioEngine.Play(player.m_errorSoundTowerActivation);
			m_caster.FlashNoTargetIcon();

			CastCancel();
			return;
		}
		m_targets = targets;
		base.CastStart();
	}		
	
	
	
	public override void Execute()
	{
		if ( !m_caster )
		{
			return;
		}
		
		Tower tower			= m_caster.m_towerComponent;
		if (!tower)
		{
			return;
		}

		// Targets may have died or become invulnerable during the cast time, so the stored list is
		// filtered again before firing.
		m_targets						= TargetFilters.AreAlive(m_targets);
		m_targets						= TargetFilters.NotInvulnerable(m_targets);
		m_targets						= TargetFilters.CanHit(m_targets, m_projectileProps.m_hitsGround, m_projectileProps.m_hitsFlying );
		m_targets						= TargetFilters.SortByFarthestAdvanced(m_targets);
		
		if (m_targets.Count == 0)
		{
			CastCancel();
			return;
		}	
		
		// Volleys round up: 5 missiles at 2 per volley give ceil(2.5) = 3 volleys, and the last
		// volley holds one missile.
		int numberOfVolleys		= Mathf.CeilToInt( (float)m_currentNumberOfMissiles / (float)m_missilesFiredPerVolley );
		
		FixedPoint negativeSideStart = Util.NormalizeAngle( m_targetingAngle + m_sideRelativeStartAngle);
		FixedPoint positiveSideStart = Util.NormalizeAngle( m_targetingAngle + m_sideRelativeEndAngle);
		// Angular step between volleys on each side. Example: aim 90, start offset 60, end offset
		// 20 and 2 volleys give one side 150 then 130, and the mirrored side 30 then 50.
		FixedPoint positiveTargetDiff = FixedPoint.Abs( (positiveSideStart - negativeSideStart) / numberOfVolleys );

		FixedPoint positiveSideEnd = Util.NormalizeAngle( m_targetingAngle - m_sideRelativeStartAngle);
		FixedPoint negativeSideEnd = Util.NormalizeAngle( m_targetingAngle - m_sideRelativeEndAngle);
		FixedPoint negativeTargetDiff = FixedPoint.Abs( (negativeSideEnd - positiveSideEnd) / numberOfVolleys );

		FixedPoint clampedAngle;
		int targetIdx							= 0;
		for ( int i = 0; i < m_currentNumberOfMissiles; i++ )
		{
			int volleyNumber					= i / m_missilesFiredPerVolley;
			// Even missile indices take the side that starts at aim plus the start offset and
			// steps toward the aim; odd indices take the mirror side and step the other way.
			if (i % 2 == 0)
			{
				clampedAngle					= Util.NormalizeAngle(negativeSideStart - positiveTargetDiff * volleyNumber);
			}
			else
			{
				clampedAngle					= Util.NormalizeAngle(positiveSideEnd + negativeTargetDiff * volleyNumber);
			}
			
			FVector2 targetPoint		= Util.PointOnCircle( m_caster.GetPosition(), clampedAngle, m_initialTargetDistance );
			
			// Each projectile waits its volley number times m_delayBetweenLaunches, so the
			// missiles of one volley launch together.
			StartCoroutine( ProjectileUnit.FireAtUnitMacross( m_caster, m_currentProjectile, tower.m_launchPointTransform, targetPoint, m_targets[targetIdx], m_currentProjectileProps, (FixedPoint)volleyNumber * m_delayBetweenLaunches ));
			
			// Targets are assigned round-robin over the sorted list: 5 missiles on 2 targets go to
			// targets 0, 1, 0, 1, 0.
			targetIdx++;
			if (targetIdx == m_targets.Count)
			{
				targetIdx = 0;
			}
		}
		// Usage statistics are indexed by day, with day 1 at index 0.
		DataCollection.Get().abilityUsageData[GameSystem.Get().m_currentDay - 1].carrotFired += 1;
		
		// base.Execute runs last; it starts the cooldown and completes the cast.
		base.Execute();
	}
}
