/*
 * Start fixes the range, either as a constant or as the distance along the facing to the last
 * pathable cell. Think is skipped unless the structure is active and the cooldown loop has passed.
 * It then filters the enemies in range and picks the farthest advanced. Firing starts
 * FireAtUnitMelee as a coroutine on this component with no delay. ResetCooldown then schedules the
 * next attack from the attack rate and the structure's attack-speed buffs.
 */
using System.Collections.Generic;
using UnityEngine;

// A structure's attack: fires its projectile at the farthest advanced enemy in range, on its own cooldown.
public class Tower : MonoBehaviour
{
	public FixedPoint m_range = 3;
	public bool m_rangeAffectedByPathing;		// Range runs along the facing to the last pathable cell
	public FixedPoint m_attacksPerSecond = 1;
	public ProjectileUnit m_projectile;
	public ProjectileProps m_projectileProps = new ProjectileProps();
	public Transform m_launchPointTransform;
	public bool m_rotationEnabled;
	public GameObject m_rangeIndicator;

	public FixedPoint m_currentRange { get; private set; }

	private StructureUnit m_structure;
	/// <summary>
	/// The game loop from which the next attack may fire; 0 means the tower is ready at once.
	/// </summary>
	private int m_nextAttackLoop;

	void Awake()
	{
		m_structure = GetComponent<StructureUnit>();
	}

	void Start()
	{
		UpdateRange();
	}

	public void UpdateRange()
	{
		if (m_rangeAffectedByPathing)
			m_currentRange = Util.DistanceToLastPathablePointAlongLine(m_structure.m_gridPosition, m_structure.m_facing);
		else
			m_currentRange = m_range;
	}

	public List<EnemyUnit> EnemiesInRange()
	{
		List<EnemyUnit> inRange = new List<EnemyUnit>();
		List<EnemyUnit> enemies = UnitSystem.Get().m_activeEnemyUnits;
		FVector2 center = m_structure.GetPosition();
		// The inner radius measures range from the structure's edge: range 3 on a 2x2 reaches 4
		// from its centre.
		FixedPoint reach = m_currentRange + m_structure.InnerRadius();

		for (int i = 0; i < enemies.Count; i++)
		{
			FVector2 offset = enemies[i].GetPosition() - center;
			if (m_rangeAffectedByPathing)
			{
				// Along the facing line, within half a cell of it
				FVector2 facing = m_structure.m_facing;
				// "along" is the dot product with the facing and "across" the cross product. With
				// facing (1,0) and offset (2,0.3), along is 2 and across is 0.3, so the enemy is
				// in the line.
				FixedPoint along = offset.x * facing.x + offset.y * facing.y;
				FixedPoint across = FixedPoint.Abs(offset.x * facing.y - offset.y * facing.x);
				if (along >= 0 && along <= reach && across <= 0.5f)
					inRange.Add(enemies[i]);
			}
			else if (offset.Magnitude() <= reach)
			{
				inRange.Add(enemies[i]);
			}
		}
		return inRange;
	}

	// Called each game loop by the structure.
	public void Think()
	{
		if (m_structure.m_state != StructureStates.active || GameSystem.Get().m_gameLoop < m_nextAttackLoop)
			return;

		List<EnemyUnit> targets = TargetFilters.CanHit(TargetFilters.NotInvulnerable(TargetFilters.AreAlive(EnemiesInRange())), m_projectileProps.m_hitsGround, m_projectileProps.m_hitsFlying);
		EnemyUnit target = TargetFilters.TargetFarthestAdvanced(targets);
		if (!target)
			return;

		if (m_rotationEnabled)
			SetDesiredRotation(360f - (float)Util.AngleBetweenPoints(m_structure.GetPosition(), target.GetPosition()));

		StartCoroutine(ProjectileUnit.FireAtUnitMelee(m_structure, m_projectile, target, m_projectileProps, (FixedPoint)0));
		ResetCooldown();
	}

	public void ResetCooldown()
	{
		// 2 attacks per second with a multiplier of 1 gives 0.5 seconds. Max(1, …) keeps the wait
		// at one game loop or more.
		FixedPoint cooldown = (FixedPoint)1 / (m_attacksPerSecond * m_structure.AttackSpeedMultiplier());
		m_nextAttackLoop = GameSystem.Get().m_gameLoop + Mathf.Max(1, cooldown.ToGameLoops());
	}

	public void SetDesiredRotation(float angle)
	{
		if (m_rotationEnabled)
			transform.localEulerAngles = new Vector3(0f, 0f, angle);
	}

	public void SetRangeIndicatorVisible(bool visible)
	{
		if (m_rangeIndicator)
			m_rangeIndicator.SetActive(visible);
	}

	public bool RangeIndicatorVisible()
	{
		return m_rangeIndicator && m_rangeIndicator.activeSelf;
	}
}
