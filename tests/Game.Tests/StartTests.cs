/*
 * Boots the game and drives it through typed commands, then checks the active scene after Play.
 * The first test uses its own save folder, so a second boot can read the tutorial result saved
 * after the first. The theory checks the level that each run mode loads.
 */
using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

// The boot reaches the splash screen, and Play goes where the run mode and the tutorial's progress say.
public class StartTests
{
	[Fact]
	public void PlayGoesToTheTutorialThenOnASecondRunToTheWorldMap()
	{
		// A new folder per run means the first boot starts with no saved tutorial progress, so
		// Play opens the tutorial.
		string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Boot.Game(RunMode.standalone, saveFolder);
		Assert.Equal(Scenes.C_SPLASH, SceneManager.GetActiveScene().name);
		SplashScreenPanel splash = SplashScreenPanel.Get();
		Assert.Equal("1.0.0", splash.m_versionLabel.GetText());
		Assert.True(splash.m_updateAvailablePanel.m_visible);
		Boot.Type("SplashScreenPanel.SettingsButtonClicked");
		Assert.True(UISystem.Get().m_settingsPanel.GetVisibleInHierarchy());
		// The settings panel is hidden again before Play is clicked.
		Boot.Type("SettingsPanel.SetVisible false");

		Boot.Type("SplashScreenPanel.PlayButtonClicked");
		Assert.Equal("Tutorial02", SceneManager.GetActiveScene().name);
		// The tutorial is marked as won. The second boot then reads this from the same save
		// folder, and Play skips to the world map.
		PlayerProgress.SetVictoryLevelForLevel("Tutorial02", 1, true);

		Boot.Game(RunMode.standalone, saveFolder);
		Boot.Type("SplashScreenPanel.PlayButtonClicked");
		Assert.Equal(Scenes.C_WORLD_MAP, SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Each case pairs a run mode with the scene that Play must load. No save folder is passed, so
	/// saved progress does not decide the level here.
	/// </summary>
	[Theory]
	[InlineData(RunMode.eventDemo, "Level01")]
	[InlineData(RunMode.stageDemo, "Level01")]
	[InlineData(RunMode.debug, "BalanceTest")]
	[InlineData(RunMode.freeDemo, "Tutorial02")]
	public void PlayLoadsTheRunModesLevel(RunMode runMode, string levelID)
	{
		Boot.Game(runMode);
		Boot.Type("SplashScreenPanel.PlayButtonClicked");
		Assert.Equal(levelID, SceneManager.GetActiveScene().name);
		Assert.True(GameSystem.Get().m_levelLoaded);
	}
}
