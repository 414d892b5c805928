using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A projectile prefab and the coroutines that fire one: each waits its delay, flies at the prefab's speed, then deals its damage.
public class ProjectileUnit : Unit
{
	public FixedPoint m_speed = 8;				// Cells per second
	public FixedPoint m_attachTime = 0;			// A rolling pin stays this long against the structure that stopped it

	public static IEnumerator FireAtPoint(StructureUnit caster, ProjectileUnit projectile, Transform launchPoint, FVector2 targetPoint, ProjectileProps props, FixedPoint delay)
	{
		yield return WaitLoops(delay.ToGameLoops());

		FVector2 from = LaunchPosition(caster, launchPoint);
		ProjectileUnit shot = Launch(projectile, from);
		yield return WaitLoops(FlightLoops(projectile, FVector2.Distance(from, targetPoint)));

		// A rolling pin, which stays where it stops, hits all along the line it rolled; the rest hit where they land
		HitLine(projectile && projectile.m_attachTime > 0 ? from : targetPoint, targetPoint, props);
		if (shot)
		{
			shot.SetPosition(targetPoint);
			yield return shot.AttachBeyond(targetPoint, targetPoint - from);
		}
	}

	// Flies out to targetPoint, then turns onto the target.
	public static IEnumerator FireAtUnitMacross(StructureUnit caster, ProjectileUnit projectile, Transform launchPoint, FVector2 targetPoint, EnemyUnit target, ProjectileProps props, FixedPoint delay)
	{
		yield return WaitLoops(delay.ToGameLoops());

		FVector2 from = LaunchPosition(caster, launchPoint);
		ProjectileUnit shot = Launch(projectile, from);
		FixedPoint distance = FVector2.Distance(from, targetPoint) + FVector2.Distance(targetPoint, target.GetPosition());
		yield return WaitLoops(FlightLoops(projectile, distance));

		HitUnit(target, props);
		if (shot)
			shot.Remove();
	}

	public static IEnumerator FireAtUnitMelee(StructureUnit caster, ProjectileUnit projectile, EnemyUnit target, ProjectileProps props, FixedPoint delay)
	{
		yield return WaitLoops(delay.ToGameLoops());

		ProjectileUnit shot = Launch(projectile, caster.GetPosition());
		if (target)
			yield return WaitLoops(FlightLoops(projectile, FVector2.Distance(caster.GetPosition(), target.GetPosition())));

		HitUnit(target, props);
		if (shot)
			shot.Remove();
	}

	private static IEnumerator WaitLoops(int loops)
	{
		int endLoop = GameSystem.Get().m_gameLoop + loops;
		while (GameSystem.Get().m_gameLoop < endLoop)
			yield return null;
	}

	private static FVector2 LaunchPosition(StructureUnit caster, Transform launchPoint)
	{
		if (launchPoint)
			return new FVector2(launchPoint.position.x, launchPoint.position.y);
		return caster.GetPosition();
	}

	private static ProjectileUnit Launch(ProjectileUnit projectile, FVector2 from)
	{
		if (projectile == null)
			return null;
		ProjectileUnit shot = Instantiate(projectile);
		shot.SetPosition(from);
		return shot;
	}

	private static int FlightLoops(ProjectileUnit projectile, FixedPoint distance)
	{
		if (projectile == null || projectile.m_speed <= 0)
			return 0;
		return (distance / projectile.m_speed).ToGameLoops();
	}

	private static void HitUnit(EnemyUnit target, ProjectileProps props)
	{
		if (props.m_damageRadius > 0)
		{
			if (target)
				HitLine(target.GetPosition(), target.GetPosition(), props);
		}
		else if (target && target.m_currentHP > 0)
		{
			target.TakeDamage(props.DamageTo(target));
		}
	}

	private static void HitLine(FVector2 start, FVector2 end, ProjectileProps props)
	{
		if (props.m_damageRadius <= 0)
			return;

		List<EnemyUnit> targets = UnitSystem.Get().EnemyUnitsInRangeOfLine(start, end, props.m_damageRadius, props.m_hitsGround, props.m_hitsFlying);
		targets = TargetFilters.NotInvulnerable(targets);
		for (int i = 0; i < targets.Count; i++)
			targets[i].TakeDamage(props.DamageTo(targets[i]));
	}

	// Stays against the structure just past the point along the direction for m_attachTime, then goes.
	private IEnumerator AttachBeyond(FVector2 point, FVector2 direction)
	{
		StructureUnit structure = null;
		if (m_attachTime > 0)
		{
			FixedPoint length = direction.Magnitude();
			FVector2 beyond = length > 0 ? point + direction * (1 / length) : point;
			structure = UnitSystem.Get().StructureAtCell(new GridCoords((int)beyond.x, (int)beyond.y));
		}

		if (structure)
		{
			structure.m_rollingPinsAttachedToThisStructure.Add(this);
			yield return WaitLoops(m_attachTime.ToGameLoops());
			structure.m_rollingPinsAttachedToThisStructure.Remove(this);
		}
		Remove();
	}
}
