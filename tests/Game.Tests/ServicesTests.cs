/*
 * Starts a local GameServer on a free loopback port and points the game at it through
 * UNITY_WWW_HOST. It then checks the map node's leaderboard rows and the splash screen's update
 * download. Each request completes in real time, so Until runs frames and sleeps between checks.
 * xUnit builds a new instance for each test and calls Dispose afterwards, which stops the server
 * and clears the variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.SceneManagement;
using Xunit;

// The splash screen's update and the map node's leaderboard, against the stand-in server on a free port.
public class ServicesTests : IDisposable
{
	/// <summary>
	/// Each entry is a name and a score separated by "|". ShowLeaderboard uses the name as both the
	/// id and the shown name.
	/// </summary>
	static readonly string[] s_others = { "Ann|1000", "Bob|800", "Cid|700", "Dee|650", "Eve|550", "Fay|500", "Gus|450", "Hal|400", "Ivy|200" };

	GameServer m_server;

	public void Dispose()
	{
		m_server?.Dispose();
		Environment.SetEnvironmentVariable("UNITY_WWW_HOST", null);
	}

	// Starts the stand-in server (or, with no scores file, points the game at a port nobody listens on).
	void Serve(string scoresFile, string buildZip = null)
	{
		// Binding port 0 lets the OS choose a free port, which is read back and released before
		// use.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		if (scoresFile != null)
			m_server = new GameServer(port, scoresFile, buildZip);
		// The variable is set even with no server, so the game's requests go to a port nobody
		// listens on.
		Environment.SetEnvironmentVariable("UNITY_WWW_HOST", "127.0.0.1:" + port);
	}

	// Frames run while the request completes in real time.
	static void Until(Func<bool> done)
	{
		// At most 100 tries of 0.05 seconds of frames plus a 20 ms sleep. A timeout does not fail
		// here, so the assertions that follow catch it.
		for (int i = 0; i < 100 && !done(); i++)
		{
			Boot.Run(0.05f);
			Thread.Sleep(20);
		}
	}

	// Opens Level01's popup on the world map with the player's score among the others; its rows as rank|name|score, * for the player.
	string ShowLeaderboard(int? playerScore)
	{
		Boot.Game();
		PlayerProgress.SetVictoryLevelForLevel("Tutorial02", 1, true);
		string scores = Path.GetTempFileName();
		File.WriteAllLines(scores, s_others.Select(s => "Level01|" + s.Split('|')[0] + "|" + s)
			.Append("Level01|" + PlayerProgress.GetUserID() + "|Me|" + playerScore));
		Serve(playerScore == null ? null : scores);
		Boot.Type("SplashScreenPanel.PlayButtonClicked");
		LeaderboardCache.QueryData(new List<string> { "Level01" }, true);
		Boot.Type("MapNode[Level01].NodeClicked");
		UILeaderboard leaderboard = WorldMapPanel.Get().m_mapNodePopupPanel.m_leaderboard;
		Until(() => !leaderboard.m_loadingLabel.m_visible);
		Assert.Equal(playerScore == null, leaderboard.m_errorLabel.m_visible);
		// Rows come out in child order as rank|name|score joined by ", ". A break row reads
		// "...||" and an empty row "||".
		return string.Join(", ", leaderboard.GetComponentsInChildren<LeaderboardEntry>().Select(e => e.m_rankLabel.GetText() + "|" + e.m_nameLabel.GetText()
			+ "|" + e.m_scoreLabel.GetText() + (e.m_localPlayerHighlight.m_visible ? "*" : string.Empty)));
	}

	[Fact]
	public void NodePopupShowsTheServedLeaderboardWithThePlayerBelowABreakAndPlays()
	{
		// At 350 the rows are the top four, the break, then the player with one row above and one
		// below.
		Assert.Equal("1|Ann|1000, 2|Chef Crumble|900, 3|Bob|800, 4|Cid|700, ...||, 8|Hal|400, 9|Me|350*, 10|Ivy|200", ShowLeaderboard(350));
		Boot.Type("MapNodePopupPanel.PlayButtonClicked");
		Assert.Equal("Level01", SceneManager.GetActiveScene().name);
	}

	[Theory]
	[InlineData(750, "1|Ann|1000, 2|Chef Crumble|900, 3|Bob|800, 4|Me|750*, 5|Cid|700, 6|Dee|650, 7|Sir Sprinkles|600, 8|Eve|550")]
	[InlineData(100, "1|Ann|1000, 2|Chef Crumble|900, 3|Bob|800, 4|Cid|700, ...||, 9|Ivy|200, 10|Me|100*, ||")]
	public void ThePlayerIsHighlightedInTheTopOrLastBelowTheBreak(int playerScore, string rows)
	{
		Assert.Equal(rows, ShowLeaderboard(playerScore));
	}

	[Fact]
	public void AServerThatIsDownShowsTheErrorLabel()
	{
		ShowLeaderboard(null);
		// Only the error label shows, and no entry row is visible.
		Assert.DoesNotContain(WorldMapPanel.Get().m_mapNodePopupPanel.m_leaderboard.GetComponentsInChildren<LeaderboardEntry>(), e => e.m_visible);
	}

	// A patcher from before the update in the game's folder; the served zip holds the new one.
	string OldPatcherAndNewZip()
	{
		// The old patcher and its data folder are written at the game's patcher paths.
		File.WriteAllText(GameConstants.C_PATCHER_EXE_FILE_WIN, "old");
		Directory.CreateDirectory(GameConstants.C_PATCHER_DATA_DIR_WIN);
		File.WriteAllText(GameConstants.C_PATCHER_DATA_DIR_WIN + "old.txt", "old");
		string folder = Path.Combine(Path.GetTempPath(), "patcher-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder + "/Patcher_Data");
		File.WriteAllText(folder + "/Patcher.exe", "new");
		File.WriteAllText(folder + "/Patcher_Data/data.txt", "new");
		// CreateFromDirectory leaves out the base folder, so Patcher.exe and Patcher_Data sit at
		// the root of the zip.
		System.IO.Compression.ZipFile.CreateFromDirectory(folder, folder + ".zip");
		return folder + ".zip";
	}

	[Fact]
	public void TheSplashDownloadReplacesThePatcherAndRecordsIt()
	{
		string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Boot.Game(RunMode.standalone, saveFolder);
		Serve(Path.GetTempFileName(), OldPatcherAndNewZip());
		SplashScreenPanel splash = SplashScreenPanel.Get();
		Assert.True(splash.m_updateAvailablePanel.m_visible);
		Boot.Type("SplashScreenPanel.DownloadButtonClicked");
		Until(() => splash.m_playButton.IsEnabled());

		Assert.Equal("new", File.ReadAllText(GameConstants.C_PATCHER_EXE_FILE_WIN));
		// old.txt is gone, so the data folder is replaced rather than merged, and the temp folder
		// is removed afterwards.
		Assert.Equal(new[] { "data.txt" }, Directory.GetFiles(GameConstants.C_PATCHER_DATA_DIR_WIN).Select(Path.GetFileName));
		Assert.False(Directory.Exists(GameConstants.C_TEMP_DIR));
		Assert.False(splash.m_downloadPanel.m_visible);
		// A reboot into the same save folder must not offer the update again.
		Boot.Game(RunMode.standalone, saveFolder);
		Assert.False(SplashScreenPanel.Get().m_updateAvailablePanel.m_visible);
	}

	[Theory]
	[InlineData(true, "Downloading failed...")]
	[InlineData(false, "Downloading files")]
	public void NoBuildOrNoServerShowsTheDownloadFailed(bool serverUp, string status)
	{
		Boot.Game();
		// With the server up, the scores file is empty and there is no zip, so the download fails.
		// With no server, the status stays at "Downloading files".
		Serve(serverUp ? Path.GetTempFileName() : null);
		SplashScreenPanel splash = SplashScreenPanel.Get();
		Boot.Type("SplashScreenPanel.DownloadButtonClicked");
		Until(() => splash.m_errorLabel.m_visible);

		Assert.EndsWith("Sorry, an error occurred!", splash.m_errorLabel.GetText());
		Assert.Equal(status, splash.m_statusLabel.GetText());
		// Neither failure records a downloaded release, so the stored value stays 0.
		Assert.Equal(0, GameSystem.Get().m_gameSettings.m_lastReleasePatcherDownloadedInt);
	}
}
