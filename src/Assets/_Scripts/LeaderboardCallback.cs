// Receives a level's leaderboard text, or "ERROR|" and the error.
public delegate void LeaderboardCallback(string levelName, string data);
