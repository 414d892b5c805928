/*
 * Tower.Think chains these in the order AreAlive, NotInvulnerable, CanHit and then
 * TargetFarthestAdvanced. The later filters read fields of each entry, so they rely on AreAlive
 * having run first.
 */
using System.Collections.Generic;

// Filters over enemy lists; each returns a new list.
public static class TargetFilters
{
	public static List<EnemyUnit> AreAlive(List<EnemyUnit> targets)
	{
		// Also drops entries that Unity treats as destroyed, not only those at 0 HP.
		return targets.FindAll(t => t && t.m_currentHP > 0);
	}

	public static List<EnemyUnit> NotInvulnerable(List<EnemyUnit> targets)
	{
		return targets.FindAll(t => !t.m_invulnerable);
	}

	public static List<EnemyUnit> CanHit(List<EnemyUnit> targets, bool hitsGround, bool hitsFlying)
	{
		return targets.FindAll(t => t.m_flying ? hitsFlying : hitsGround);
	}

	public static List<EnemyUnit> SortByFarthestAdvanced(List<EnemyUnit> targets)
	{
		List<EnemyUnit> sorted = new List<EnemyUnit>(targets);
		// Compares the raw fixed-point values in reverse, giving a descending order: the most
		// travelled comes first.
		sorted.Sort((a, b) => b.m_distanceTravelled.m_raw.CompareTo(a.m_distanceTravelled.m_raw));
		return sorted;
	}

	// Those tied at the highest HP.
	public static List<EnemyUnit> TargetHighestHP(List<EnemyUnit> targets)
	{
		// An empty list leaves highest at int.MinValue, and FindAll then returns an empty list.
		int highest = int.MinValue;
		for (int i = 0; i < targets.Count; i++)
			highest = System.Math.Max(highest, targets[i].m_currentHP);
		return targets.FindAll(t => t.m_currentHP == highest);
	}

	// The one farthest advanced, or null.
	public static EnemyUnit TargetFarthestAdvanced(List<EnemyUnit> targets)
	{
		List<EnemyUnit> sorted = SortByFarthestAdvanced(targets);
		return sorted.Count > 0 ? sorted[0] : null;
	}
}
