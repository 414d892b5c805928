/*
 * Sends stat values to Steam, pairing each list entry by index and using the enum member's name as
 * the stat name. It then commits them all with one StoreStats call.
 */
using System.Collections.Generic;
using Steamworks;

public enum AchievementStats
{
	STAT_STRAWBERRY_LEVELS_NO_TOUCHING,
	STAT_CARROT_LEVELS_NO_TOUCHING,
	STAT_PINEAPPLE_LEVELS_NO_TOUCHING
}

public static class SteamManager
{
	public static void SetMultipleStats(List<AchievementStats> stats, List<int> values)
	{
		for (int i = 0; i < stats.Count; i++)
			SteamUserStats.SetStat(stats[i].ToString(), values[i]);

		SteamUserStats.StoreStats();
	}
}
