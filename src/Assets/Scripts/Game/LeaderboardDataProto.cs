using System.Collections.Generic;

namespace ProtoClasses
{
	// One level's leaderboard as LeaderboardCache holds it; scores best first.
	public class LeaderboardDataProto
	{
		public bool waitingOnQuery;
		public bool queryError;
		public int localPlayerRank = -1;		// 0-based index into names and scores, -1 when absent
		public List<string> names = new List<string>();
		public List<int> scores = new List<int>();
	}
}
