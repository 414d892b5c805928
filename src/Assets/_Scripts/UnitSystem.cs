/*
 * Keeps a registry of live units, reached through Get, which returns null until Awake has run.
 * Register files a unit under all units and, by its runtime type, under enemies or structures, and
 * returns the next tag counting up from 1; Clear does not reset that counter. Unregister removes
 * the unit from all three lists.
 */
using System.Collections.Generic;
using UnityEngine;

// Keeps the units of the level being played; units register themselves when they wake.
public class UnitSystem : MonoBehaviour
{
	public StructureUnit m_wallUnit;					// The wall prefab
	public List<SwarmPattern> m_swarmPatterns = new List<SwarmPattern>();

	public List<Unit> m_activeUnits = new List<Unit>();
	public List<EnemyUnit> m_activeEnemyUnits = new List<EnemyUnit>();
	public List<StructureUnit> m_activeStructureUnits = new List<StructureUnit>();
	public StructureUnit m_cakeUnit;					// Null until the cake is placed

	private static UnitSystem m_instance;
	private int m_nextTag = 1;

	public static UnitSystem Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	public int Register(Unit unit)
	{
		m_activeUnits.Add(unit);
		if (unit is EnemyUnit)
			m_activeEnemyUnits.Add((EnemyUnit)unit);
		if (unit is StructureUnit)
			m_activeStructureUnits.Add((StructureUnit)unit);
		return m_nextTag++;
	}

	public void Unregister(Unit unit)
	{
		m_activeUnits.Remove(unit);
		// For a unit of the other kind the cast gives null, which Register never adds to these
		// lists, so that Remove does nothing.
		m_activeEnemyUnits.Remove(unit as EnemyUnit);
		m_activeStructureUnits.Remove(unit as StructureUnit);
	}

	public void Clear()
	{
		m_activeUnits.Clear();
		m_activeEnemyUnits.Clear();
		m_activeStructureUnits.Clear();
		m_cakeUnit = null;
	}

	// Called each game loop.
	public void Think()
	{
		// The copy lets units register or unregister while thinking. The Contains check skips a
		// unit unregistered earlier in the same pass, and the bool test skips a destroyed one.
		List<Unit> units = new List<Unit>(m_activeUnits);
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i] && m_activeUnits.Contains(units[i]))
				units[i].Think();
		}
	}

	public List<EnemyUnit> EnemyUnitsInRangeOfPoint(FVector2 point, FixedPoint radius, bool hitsGround, bool hitsFlying)
	{
		return EnemyUnitsInRangeOfLine(point, point, radius, hitsGround, hitsFlying);
	}

	// The enemies within radius of the line from start to end.
	public List<EnemyUnit> EnemyUnitsInRangeOfLine(FVector2 start, FVector2 end, FixedPoint radius, bool hitsGround, bool hitsFlying)
	{
		FVector2 line = end - start;
		FixedPoint lengthSquared = line.x * line.x + line.y * line.y;
		List<EnemyUnit> inRange = new List<EnemyUnit>();
		for (int i = 0; i < m_activeEnemyUnits.Count; i++)
		{
			EnemyUnit enemy = m_activeEnemyUnits[i];
			FVector2 offset = enemy.GetPosition() - start;
			// Example: start (0,0), end (10,0), radius 2, and an enemy at (4,3) with collider
			// radius 1. Then along is 0.4 and the closest point is (4,0), at distance 3, which
			// equals reach 3, so the enemy counts. A point query has lengthSquared 0, so along is
			// 0.
			FixedPoint along = lengthSquared > 0 ? FixedPoint.Min(1, FixedPoint.Max(0, (offset.x * line.x + offset.y * line.y) / lengthSquared)) : (FixedPoint)0;
			FixedPoint reach = radius + (enemy.m_circleCollider ? enemy.m_circleCollider.m_radius : (FixedPoint)0);
			if (FVector2.Distance(start + line * along, enemy.GetPosition()) <= reach)
				inRange.Add(enemy);
		}
		return TargetFilters.CanHit(inRange, hitsGround, hitsFlying);
	}

	public StructureUnit StructureUnitWithTag(int tag)
	{
		return m_activeStructureUnits.Find(s => s.m_tag == tag);
	}

	// Structures placed of the prefab's kind.
	public int StructureCount(StructureUnit prefab)
	{
		// Distinct prefabs that share a display name are counted together.
		return m_activeStructureUnits.FindAll(s => s.m_displayName == prefab.m_displayName).Count;
	}

	// The structure taking the cell, if any.
	public StructureUnit StructureAtCell(GridCoords cell)
	{
		// Gives the first match, or null; structures that are off the grid never match.
		return m_activeStructureUnits.Find(s => s.m_onGrid && s.OccupiesCell(cell));
	}

	public SwarmPattern SwarmPatternFromId(string id)
	{
		return m_swarmPatterns.Find(p => p.m_id == id);
	}
}
