// Stand-in for Steamworks.NET's SteamUserStats (not Steam): stats are kept in this process's memory.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		static readonly Dictionary<string, int> s_stats = new Dictionary<string, int>();

		public static bool SetStat(string name, int data) { s_stats[name] = data; return true; }

		public static bool GetStat(string name, out int data) { return s_stats.TryGetValue(name, out data); }

		public static bool StoreStats() { return true; }
	}
}
