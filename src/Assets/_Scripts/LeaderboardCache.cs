using System.Collections.Generic;
using System.IO;
using ProtoClasses;

// The levels' leaderboards as the server last answered.
public static class LeaderboardCache
{
	private static Dictionary<string, LeaderboardDataProto> s_data = new Dictionary<string, LeaderboardDataProto>();

	// Asks the server for each level not yet cached (every level when force is set).
	public static void QueryData(List<string> levelIDs, bool force)
	{
		List<string> toQuery = new List<string>();
		for (int i = 0; i < levelIDs.Count; i++)
		{
			if (!force && s_data.ContainsKey(levelIDs[i]))
				continue;

			LeaderboardDataProto data = new LeaderboardDataProto();
			data.waitingOnQuery = true;
			s_data[levelIDs[i]] = data;
			toQuery.Add(levelIDs[i]);
		}

		if (toQuery.Count > 0)
			DataQuerySystem.Get().QueryLeaderboards(toQuery);
	}

	// The server's text: the local player's rank (-1 when absent), then one name|score line per score, best first.
	public static void ParseAndStoreData(string levelName, string data)
	{
		LeaderboardDataProto proto = new LeaderboardDataProto();
		s_data[levelName] = proto;

		if (data.StartsWith("ERROR|"))
		{
			proto.queryError = true;
			return;
		}

		using (StringReader reader = new StringReader(data))
		{
			int rank;
			proto.localPlayerRank = int.TryParse(reader.ReadLine(), out rank) ? rank : -1;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				int separator = line.LastIndexOf('|');
				int score;
				if (separator < 0 || !int.TryParse(line.Substring(separator + 1), out score))
					continue;
				proto.names.Add(line.Substring(0, separator));
				proto.scores.Add(score);
			}
		}
	}

	public static LeaderboardDataProto GetDataForLevel(string levelID)
	{
		LeaderboardDataProto data;
		return s_data.TryGetValue(levelID, out data) ? data : new LeaderboardDataProto();
	}
}
