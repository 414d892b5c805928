/*
 * Drives the splash screen, world map, settings, almanac and debug panel by typed command lines
 * sent through Boot. It then checks panel state, the active scene, the audio mixer, Steam stats
 * and saved files. Most tests boot into a fresh temporary save folder and boot again into the same
 * folder to see what the save carries across a restart. Map is the shared entry point: it records
 * level wins and then presses Play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The world map, the settings, the almanac and the debug panel.
public class FrontEndTests
{
	/// <summary>
	/// Fails the test unless Boot.Type answers "ok", so a mistyped or refused command stops the
	/// test at the line that sent it.
	/// </summary>
	static void Click(string line)
	{
		Assert.Equal("ok", Boot.Type(line));
	}

	static string NewFolder()
	{
		// Builds a unique path under the temp folder from a GUID in its 32-digit "N" form. The
		// folder itself is not created here.
		return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	}

	static float Mixer(string parameter)
	{
		float value;
		// AudioMixer.GetFloat returns false for a parameter the mixer does not expose, and the
		// assertion turns that into a failure instead of a silent zero.
		Assert.True(AudioEngine.Get().m_masterMixer.GetFloat(parameter, out value));
		return value;
	}

	static string[] Shown(IEnumerable<UIControl> controls)
	{
		// Keeps only the controls visible in the hierarchy, in the order given, so assertions
		// check both which controls show and their order.
		return controls.Where(c => c.GetVisibleInHierarchy()).Select(c => c.name).ToArray();
	}

	// Boots to the world map with these levels won (victory level after each id).
	static WorldMapPanel Map(RunMode runMode, string saveFolder, params object[] won)
	{
		// The wins are recorded after the boot, so they go into the save of this boot.
		Boot.Game(runMode, saveFolder);
		PlayerProgress.SetVictoryLevelForLevel("Tutorial02", 1, true);
		// won is read in pairs of id then victory level: ("Level01", 2, "Level04", 1) records
		// Level01 at 2 and Level04 at 1. An odd count throws IndexOutOfRangeException, and a value
		// of the wrong type throws InvalidCastException.
		for (int i = 0; i < won.Length; i += 2)
			PlayerProgress.SetVictoryLevelForLevel((string)won[i], (int)won[i + 1], false);
		Click("SplashScreenPanel.PlayButtonClicked");
		Assert.Equal(Scenes.C_WORLD_MAP, SceneManager.GetActiveScene().name);
		return WorldMapPanel.Get();
	}

	[Fact]
	public void TheMapShowsItsTutorialOnTheFirstVisitAndANodesPopupPlaysTheLevel()
	{
		WorldMapPanel map = Map(RunMode.standalone, null);
		Assert.Equal(new[] { "Level01" }, Shown(map.m_mapNodes));
		Assert.Equal("This is the world map. Click a level.", map.m_tutorialPanel1.m_tutorialTextLabel.GetText());

		// Clicking the node opens its popup, hides the first tutorial panel and moves on to the
		// second, which asks for Play.
		Click("MapNode[Level01].NodeClicked");
		MapNodePopupPanel popup = map.m_mapNodePopupPanel;
		Assert.Equal("Wheat Fields", popup.m_levelNameLabel.GetText());
		Assert.Equal(new[] { "AntIcon", "BeetleIcon", "FlyIcon" }, popup.m_creepImages.Select(i => i.m_imageComponent.sprite.name));
		Assert.False(map.m_tutorialPanel1.m_visible);
		Assert.Equal("Press Play to start it.", map.m_tutorialPanel2.m_tutorialTextLabel.GetText());

		// A mouse-down on the map itself closes both the popup and the second tutorial panel.
		Click("WorldMapPanel.MouseDown");
		Assert.False(popup.m_visible);
		Assert.False(map.m_tutorialPanel2.m_visible);

		// The popup is opened again before Play because the mouse-down above closed it.
		Click("MapNode[Level01].NodeClicked");
		Click("MapNodePopupPanel.PlayButtonClicked");
		Assert.Equal("Level01", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void NodesCloudsStatsAndPopupsFollowProgressAndRunMode()
	{
		string folder = NewFolder();
		// These two wins reveal Level06 as well, and clear world 2's clouds but not world 3's.
		WorldMapPanel map = Map(RunMode.standalone, folder, "Level01", 2, "Level04", 1);
		Assert.Equal(new[] { "Level01", "Level04", "Level06" }, Shown(map.m_mapNodes));
		// Take(3) reads the first three entries of m_mapNodes whether they are shown or not, so
		// the expected sprites follow the list's order rather than the shown order.
		Assert.Equal(new[] { "NodeUntouched", "NodeWon", "NodeNotWon" }, map.m_mapNodes.Take(3).Select(n => n.m_image.m_imageComponent.sprite.name));
		Assert.False(map.m_world2Clouds.gameObject.activeSelf);
		Assert.True(map.m_world3Clouds.gameObject.activeSelf);
		int stat;
		Assert.True(SteamUserStats.GetStat("STAT_STRAWBERRY_LEVELS_NO_TOUCHING", out stat));
		Assert.Equal(1, stat);
		Assert.False(UISystem.Get().m_gameCompletePanel.m_visible);

		// The map's tutorial is seen once; the free demo hides the levels past its list and keeps the clouds
		Click("MapNode[Level01].NodeClicked");
		// This boot uses the same folder and adds no new wins, so the progress and the seen map
		// tutorial must come back from the save.
		map = Map(RunMode.freeDemo, folder);
		Assert.False(map.m_tutorialPanel1.m_visible);
		// The free demo hides Level06 even though it was reached, and keeps world 2 clouded.
		Assert.Equal(new[] { "Level01", "Level04" }, Shown(map.m_mapNodes));
		Assert.True(map.m_world2Clouds.gameObject.activeSelf);
		Assert.True(UISystem.Get().m_freeDemoCompletePanel.m_visible);

		// The end of the game is told once
		map = Map(RunMode.steam, folder, "Level06", 1, "Level07", 1, "Level08", 2);
		// With Level06, Level07 and Level08 also won, five nodes show and the game complete panel
		// opens on this boot.
		Assert.Equal(5, Shown(map.m_mapNodes).Length);
		Assert.True(UISystem.Get().m_gameCompletePanel.m_visible);
		Assert.True(SteamUserStats.GetStat("STAT_PINEAPPLE_LEVELS_NO_TOUCHING", out stat));
		Assert.Equal(1, stat);
		// A further boot into the same folder, with nothing new won, must not show the complete
		// panel again.
		Map(RunMode.steam, folder);
		Assert.False(UISystem.Get().m_gameCompletePanel.m_visible);
	}

	[Fact]
	public void VolumesReachTheMixerAndSurviveARestart()
	{
		string folder = NewFolder();
		Boot.Game(RunMode.standalone, folder);
		Click("SplashScreenPanel.SettingsButtonClicked");
		// The slider value and its change handler are sent as two separate lines, and the mixer is
		// read only after the handler. The expected -6.02 matches 20·log10(0.5) dB and is compared
		// to two decimal places.
		Click("UISlider[fxVolumeSlider].SetCurrentValue 0.5");
		Click("SettingsPanel.FXVolumeSliderValueChanged");
		Assert.Equal(-6.02f, Mixer("PlayerFXVolumeSetting"), 2);
		Click("SplashScreenPanel.SettingsButtonClicked");

		// Rebooting into the same folder must restore both the mixer value and the slider
		// position.
		Boot.Game(RunMode.standalone, folder);
		Assert.Equal(-6.02f, Mixer("PlayerFXVolumeSetting"), 2);
		Click("SplashScreenPanel.SettingsButtonClicked");
		Assert.Equal(0.5f, UISystem.Get().m_settingsPanel.m_fxVolumeSlider.GetCurrentValueFloat());
	}

	[Fact]
	public void MutesSilenceTheMixerAndApplySetsResolutionAndQuality()
	{
		string folder = NewFolder();
		Boot.Game(RunMode.standalone, folder);
		SettingsPanel settings = UISystem.Get().m_settingsPanel;
		Click("SplashScreenPanel.SettingsButtonClicked");
		// Unticking music sets its parameter to -80, and moving the slider while muted leaves it
		// there.
		Click("UICheckbox[musicOnCheckbox].SetChecked false");
		Click("SettingsPanel.MusicOnCheckboxValueChanged");
		Assert.Equal(-80f, Mixer("PlayerMusicVolumeSetting"));
		Click("UISlider[musicVolumeSlider].SetCurrentValue 0.1");
		Click("SettingsPanel.MusicVolumeSliderValueChanged");
		Assert.Equal(-80f, Mixer("PlayerMusicVolumeSetting"));
		// Ticking music back on applies the value set while muted: 0.1 gives -20, which matches
		// 20·log10(0.1).
		Click("UICheckbox[musicOnCheckbox].SetChecked true");
		Click("SettingsPanel.MusicOnCheckboxValueChanged");
		Assert.Equal(-20f, Mixer("PlayerMusicVolumeSetting"), 3);
		Click("UISlider[fxVolumeSlider].SetCurrentValue 0");
		Click("SettingsPanel.FXVolumeSliderValueChanged");
		Assert.Equal(-80f, Mixer("PlayerFXVolumeSetting"));

		// The dropdown changes only enable Apply. The screen size and quality level are read after
		// the Apply click and a tenth of a second of frames.
		Click("UIDropdown[resolutionsDropdown].SelectItem 1366x768");
		Click("SettingsPanel.ResolutionsDropdownValueChanged");
		Click("UIDropdown[qualityDropdown].SelectItem 1");
		Click("SettingsPanel.QualityDropdownValueChanged");
		Assert.True(settings.m_applyButton.IsEnabled());
		Click("SettingsPanel.ApplyButtonClick");
		Boot.Run(0.1f);
		Assert.Equal(1366, Screen.width);
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		// Outside a level, standalone mode keeps the restart and debug buttons hidden.
		Assert.False(settings.m_applyButton.IsEnabled());
		Assert.False(settings.m_restartLevelButton.m_visible);
		Assert.False(settings.m_debugButton.m_visible);

		// The reboot must keep quality level 1 and the music level, which also means music was
		// saved as on.
		Boot.Game(RunMode.standalone, folder);
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal(-20f, Mixer("PlayerMusicVolumeSetting"), 3);

		// On a phone only the sound settings show, and nothing quits
		Boot.Game(RunMode.eventDemo, null, true);
		settings = UISystem.Get().m_settingsPanel;
		Click("SplashScreenPanel.SettingsButtonClicked");
		// Of the five controls listed, only the FX slider and the demo reset button show.
		Assert.Equal(new[] { "fxVolumeSlider", "resetDemoButton" }, Shown(new UIControl[] { settings.m_fxVolumeSlider, settings.m_resolutionsDropdown, settings.m_applyButton, settings.m_resetDemoButton, settings.m_exitToDesktopButton }));
		Click("SettingsPanel.QuitButtonClicked");
		Assert.False(Application.quitRequested);
	}

	[Fact]
	public void SettingsInALevelPauseItRestartItAndReturnToTheMapWithAResumeSave()
	{
		string folder = NewFolder();
		Map(RunMode.standalone, folder);
		Click("MapNode[Level01].NodeClicked");
		Click("MapNodePopupPanel.PlayButtonClicked");
		Boot.Run(2f);
		Click("SettingsPanel.ToggleVisible");
		SettingsPanel settings = UISystem.Get().m_settingsPanel;
		// Opening Settings in a level pauses it: timeScale drops to 0 and the m_gameLoop counter
		// stays the same through a further second of frames.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(settings.m_restartLevelButton.m_visible && settings.m_returnToMapButton.m_visible);
		int loop = GameSystem.Get().m_gameLoop;
		Boot.Run(1f);
		Assert.Equal(loop, GameSystem.Get().m_gameLoop);

		// Restart unpauses the level and starts it over, so the loop counter falls below the value
		// taken while paused.
		Click("SettingsPanel.RestartLevelButtonClick");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameSystem.Get().m_gameLoop < loop);
		Click("SettingsPanel.ToggleVisible");
		Click("SettingsPanel.ReturnToMapButtonClick");
		Assert.Equal(Scenes.C_WORLD_MAP, SceneManager.GetActiveScene().name);
		Assert.Equal(1f, Time.timeScale);
		// Returning to the map writes the resume file into the save folder given to Map, holding
		// the level as JSON.
		Assert.Contains("\"level\":\"Level01\"", File.ReadAllText(Path.Combine(folder, GameConstants.C_RESUME_FILE)));

		// No return to the map in the event demo
		Boot.Game(RunMode.eventDemo);
		Click("SplashScreenPanel.PlayButtonClicked");
		Click("SettingsPanel.ToggleVisible");
		settings = UISystem.Get().m_settingsPanel;
		Assert.True(settings.m_restartLevelButton.m_visible);
		Assert.False(settings.m_returnToMapButton.m_visible);
	}

	[Fact]
	public void TheSpawnPreviewOpensTheAlmanacAtTheCreepAndPausesUntilClosed()
	{
		Boot.Game(RunMode.debug);
		Click("SplashScreenPanel.PlayButtonClicked");
		// The time scale is recorded before the preview, so closing the almanac is checked against
		// this value rather than against 1.
		float timeScale = Time.timeScale;
		AlmanacPanel almanac = UISystem.Get().m_almanacPanel;
		// The spawn preview pauses the game and opens the almanac on the creep spread of Ant and
		// Beetle. It marks the Beetle page as viewed and hides the tower side.
		Click("SpawnPreviewWave.SpawnPreviewWaveButtonClick");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Ant", almanac.m_creepPage1.m_nameLabel.GetText());
		Assert.Equal("Beetle", almanac.m_creepPage2.m_nameLabel.GetText());
		Assert.True(PlayerProgress.HasCreepPageBeenViewed("BeetlePage"));
		Assert.False(almanac.m_towerNameLabel.GetVisibleInHierarchy());

		Click("AlmanacPanel.PreviousPageButtonClicked");
		Assert.Equal("Carrot Tower", almanac.m_towerNameLabel.GetText());
		Assert.False(almanac.m_creepPanel.GetVisibleInHierarchy());
		Click("AlmanacPanel.CloseButtonClicked");
		Assert.Equal(timeScale, Time.timeScale);
	}

	[Fact]
	public void OnlyUnlockedPagesShowAndTheRadialMenuJumpsToItsTower()
	{
		// Past the last tower page with no creep page yet: an empty creep panel, and no next page
		Map(RunMode.standalone, null);
		// With only this tower page unlocked, one Next reaches a creep panel that has no unlocked
		// creep page to show.
		PlayerProgress.UnlockTowerPage("StrawberryShooterPage");
		Click("WorldMapPanel.AlmanacButtonClicked");
		Click("AlmanacPanel.NextPageButtonClicked");
		AlmanacPanel almanac = UISystem.Get().m_almanacPanel;
		Assert.True(almanac.m_creepPanel.GetVisibleInHierarchy());
		Assert.False(almanac.m_creepPage1.m_visible);
		Assert.False(almanac.m_nextPageButton.m_visible);

		// Only the tower the level shows is unlocked
		Boot.Level("Level01");
		Click("SpawnPreviewWave.SpawnPreviewWaveButtonClick");
		almanac = UISystem.Get().m_almanacPanel;
		Assert.Equal(new[] { "StrawberryShooterPage" }, almanac.m_towerPages.Select(p => p.name));
		Assert.Equal("Ant", almanac.m_creepPage1.m_nameLabel.GetText());

		Boot.Level("BalanceTest");
		almanac = UISystem.Get().m_almanacPanel;
		// In BalanceTest, cell 5 6 holds the rolling pin, so the radial menu opens the almanac on
		// that tower's page. Every name in Scenes.s_towerNames gets a page, in that order.
		Click("Player.ClickCell 5 6");
		Click("RadialMenu.AlmanacButtonClicked");
		Assert.Equal(Scenes.s_towerNames.Select(t => t + "Page"), almanac.m_towerPages.Select(p => p.name));
		Assert.Equal(new[] { "AntPage", "BeetlePage" }, almanac.m_creepPages.Select(p => p.name));
		Assert.Equal("Rolling Pin Trap", almanac.m_towerNameLabel.GetText());
		Assert.Equal("Varies", almanac.m_towerRangeValueLabel.GetText());
		Assert.False(almanac.m_mostEffectiveAgainstLabel.m_visible);		// Against bro-ants, not yet met

		// Two Next clicks reach Carrot Tower, and a third reaches the creep spread, whose second
		// page is the last, so Next hides.
		Click("AlmanacPanel.NextPageButtonClicked");
		Click("AlmanacPanel.NextPageButtonClicked");
		Assert.Equal("Carrot Tower", almanac.m_towerNameLabel.GetText());
		Click("AlmanacPanel.NextPageButtonClicked");
		Assert.Equal("Beetle", almanac.m_creepPage2.m_nameLabel.GetText());
		Assert.False(almanac.m_nextPageButton.m_visible);

		// Towers returns to the first tower page, which has no Previous. Creeps returns to the
		// only creep spread, which has no Next.
		Click("AlmanacPanel.TowersButtonClicked");
		Assert.Equal("Strawberry Shooter", almanac.m_towerNameLabel.GetText());
		Assert.True(almanac.m_mostEffectiveAgainstLabel.m_visible);
		Assert.False(almanac.m_previousPageButton.m_visible);
		Click("AlmanacPanel.CreepsButtonClicked");
		Assert.False(almanac.m_nextPageButton.m_visible);
	}

	[Fact]
	public void TheBalanceTestTurnsTheDebugSwitchesOnAndTheDebugMenusTurnThemOff()
	{
		Boot.Game(RunMode.debug);
		Click("SplashScreenPanel.PlayButtonClicked");
		DebugSettings debug = GameSystem.Get().m_debugSettings;
		DebugPanel panel = UISystem.Get().m_debugPanel;
		PathingLine debugPath = Level.Get().m_spawnPoints[0].m_debugPathingLine;
		// Debug mode's Play enters a level with all three switches on, and the panel checkbox
		// matches.
		Assert.True(debug.m_debugOverlaysEnabled && debug.m_unlimitedResources && debug.m_cakeInvulnerable);
		Assert.True(panel.m_unlimitedResourcesCheckbox.GetChecked());
		Assert.True(debugPath.gameObject.activeSelf);
		Assert.True(Player.Get().HasResources(new Resources(9, 999, 9)));

		Click("SettingsPanel.ToggleVisible");
		// The debug panel is opened from Settings, and Settings is then closed.
		Click("SettingsPanel.DebugButtonClick");
		Click("SettingsPanel.ToggleVisible");
		Assert.True(panel.GetVisibleInHierarchy());
		// The checkbox handlers take the resources back to the real stock and hide the spawn
		// point's debug path.
		Click("DebugPanel.UnlimitedResourcesCheckboxValueChanged false");
		Click("DebugPanel.DebugOverlaysCheckboxValueChanged false");
		Assert.False(panel.m_unlimitedResourcesCheckbox.GetChecked());
		Assert.False(Player.Get().HasResources(new Resources(9, 999, 9)));
		Assert.False(debugPath.gameObject.activeSelf);

		// Leaving the level puts back the switches it found
		Click("GameSystem.LoadLevel Level01 false true false false");
		// The invulnerable cake was never touched through the panel, so its reset here comes from
		// the load.
		Assert.False(debug.m_debugOverlaysEnabled || debug.m_unlimitedResources || debug.m_cakeInvulnerable);
	}
}
