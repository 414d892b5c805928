/*
 * Tests of the day and night cycle: nights, waves, victory levels, the preview, victory and survey
 * panels, the speed toggle, the camera, and fixed point and path rules. Each test boots a level
 * and places the cake. It then starts nights by typed or direct clicks and ends them with
 * Play.Night or Play.WinLevel. It reads the outcome from GameSystem, PlayerProgress and UISystem
 * panels. AWaveSpawns… steps Host.RunFrame one game loop at a time so it can record the loop each
 * creep appears on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The level's days and nights, its end, and what the player sees of them.
public class DayNightTests
{
	[Fact]
	public void NightsSpawnTheirWavesCreepsWalkToTheCakeAndDaysPayFlour()
	{
		// Level04's first spawn point has three nights, and the level starts with 40 flour.
		Level level = Boot.Level("Level04");
		GameSystem gameSystem = GameSystem.Get();
		Assert.Equal(3, level.m_spawnPoints[0].m_spawnNights.Count);
		Assert.Equal(40, Player.Get().m_resources.gold);

		StructureUnit cake = Play.PlaceCake();
		// The ready button starts the night at once, and two creeps must be out a tenth of a
		// second later.
		Boot.Type("ReadyDefendButton.Click");
		Assert.False(gameSystem.m_isDay);
		Boot.Run(0.1f);
		Assert.Equal(2, UnitSystem.Get().m_activeEnemyUnits.Count);

		// Creeps must reach and hurt the cake during the night. The following day is day 2 and
		// pays 25 flour, 40 to 65.
		Play.Night(false);
		Assert.True(cake.m_currentHP < cake.m_maxHP);
		Assert.True(gameSystem.m_cakeTouched);
		Assert.Equal(2, gameSystem.m_currentDay);
		Assert.Equal(65, Player.Get().m_resources.gold);

		// The cake was touched, so the win gives victory level 1, and that level is saved for
		// Level04.
		Play.WinLevel();
		Assert.Equal(1, gameSystem.m_victoryLevel);
		Assert.Equal(1, PlayerProgress.GetVictoryLevelForLevel("Level04"));
		Assert.True(UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy());
	}

	[Fact]
	public void AWaveSpawnsItsCountSpawnDelayApartThenWaitsItsWaveDelay()
	{
		Level level = Boot.Level("Level07");
		SpawnNight night = new SpawnNight();
		// The first wave spawns at loops 1, 5 and 9, four apart. Its wave delay of 8 puts the next
		// spawn at 9 + 8 = 17.
		night.m_waves.Add(new SpawnWave { m_count = 3, m_spawnDelayLoops = 4, m_waveDelayLoops = 8, m_swarmPattern = "Ants" });
		night.m_waves.Add(new SpawnWave { m_count = 0, m_spawnDelayLoops = 1, m_waveDelayLoops = 1, m_swarmPattern = "Ants" });
		// The empty middle wave adds no time, so this wave also starts at 17 and spawns again at
		// 17 + 2 = 19. Each of its spawns shows two entries at the same loop, since the list holds
		// one entry per new creep.
		night.m_waves.Add(new SpawnWave { m_count = 2, m_spawnDelayLoops = 2, m_waveDelayLoops = 0, m_swarmPattern = "AntsAndBeetles" });
		level.UpdateSpawnPointData(0, new List<SpawnNight> { night });
		Play.PlaceCake();

		UISystem.Get().m_readyDefendButton.Click();
		int start = GameSystem.Get().m_gameLoop;
		List<int> spawnLoops = new List<int>();
		int creeps = 0;
		for (int i = 0; i < 40; i++)
		{
			// Each frame lasts exactly one game loop's time, so the loop counter can be read after
			// every step.
			Host.RunFrame(1f / GameConstants.C_GAME_LOOPS_PER_SECOND);
			int spawned = UnitSystem.Get().m_activeUnits.OfType<EnemyUnit>().Count();
			// Creeps counted since the last frame each get that frame's loop, which is how several
			// creeps share one entry value.
			for (; creeps < spawned; creeps++)
				spawnLoops.Add(GameSystem.Get().m_gameLoop - start);
		}
		Assert.Equal(new[] { 1, 5, 9, 17, 17, 19, 19 }, spawnLoops);
		Assert.True(level.m_spawnPoints[0].m_nightFinished);
	}

	[Fact]
	public void TheVictoryLevelIsTwoUntouchedAndZeroWhenTheCakeFalls()
	{
		// An untouched cake gives the maximum victory level, which is 2 in saved progress.
		Boot.Level("Level07");
		Play.PlaceCake();
		Play.WinLevel();
		Assert.Equal(GameConstants.C_MAX_VIC_LEVEL, GameSystem.Get().m_victoryLevel);
		Assert.Equal(2, PlayerProgress.GetVictoryLevelForLevel("Level07"));

		// A cake at 1 HP falls during the night. This ends the level as a defeat with victory
		// level 0, and 0 is saved.
		Play.Load("Level08");
		Play.PlaceCake().m_currentHP = 1;
		Play.Night(false);
		Assert.True(GameSystem.Get().m_levelEnded);
		Assert.Equal(0, GameSystem.Get().m_victoryLevel);
		Assert.Equal("Defeat...", UISystem.Get().m_victoryDefeatPanel.m_victoryDefeatLabel.GetText());
		Assert.Equal(0, PlayerProgress.GetVictoryLevelForLevel("Level08"));
	}

	[Fact]
	public void TheInvulnerableCakeNeverFalls()
	{
		Boot.Level("Level08");
		// With the debug invulnerability on, the same night leaves the level running and the cake
		// at 1 HP.
		UISystem.Get().m_debugPanel.CakeInvulnerableCheckboxValueChanged(true);
		StructureUnit cake = Play.PlaceCake();
		cake.m_currentHP = 1;
		Play.Night(false);
		Assert.False(GameSystem.Get().m_levelEnded);
		Assert.Equal(1, cake.m_currentHP);
	}

	[Fact]
	public void TheSpawnPreviewCountsTheComingNightDownAndOpensTheAlmanac()
	{
		Boot.Level("Level04");
		SpawnPreviewPanel preview = UISystem.Get().m_spawnPreviewPanel;
		// Before the first night, the preview shows night 1 of 3 with a wave of 6 ants marked as a
		// new creep.
		Assert.Equal("Night 1/3", preview.m_waveCountLabel.GetText());
		SpawnPreviewWave ants = preview.m_wavesControl.GetComponentInChildren<SpawnPreviewWave>();
		Assert.Equal(6, ants.m_count);
		Assert.True(ants.m_newCreepImage.m_visible);

		Play.PlaceCake();
		Play.Place("StrawberryShooter", 3, 6);
		Boot.Type("ReadyDefendButton.Click");
		Boot.Run(0.1f);
		// Two ants have spawned a tenth of a second into the night, so the wave's count drops from
		// 6 to 4.
		Assert.Equal(4, ants.m_count);

		// Clicking the wave opens the almanac on the Ant and clears the new-creep mark.
		ants.SpawnPreviewWaveButtonClick();
		AlmanacPanel almanac = UISystem.Get().m_almanacPanel;
		Assert.True(almanac.GetVisibleInHierarchy());
		Assert.Equal("Ant", almanac.m_creepPage1.m_nameLabel.GetText());
		Assert.False(ants.m_newCreepImage.m_visible);
		Boot.Run(0.1f);
		// The wave control is read again after a frame, and its count must still be 4.
		Assert.Equal(4, preview.m_wavesControl.GetComponentInChildren<SpawnPreviewWave>().m_count);

		preview.ToggleAllWavesPanel();
		Assert.True(UISystem.Get().m_allWavesPanel.m_visible);
	}

	[Fact]
	public void TheVictoryPanelOffersWhatTheLevelAllowsAndItsButtonsAct()
	{
		Boot.Level("Level01");
		StructureUnit cake = Play.PlaceCake();
		Play.WinLevel();
		VictoryDefeatPanel panel = UISystem.Get().m_victoryDefeatPanel;
		// Level01 is not a tutorial, so there is no continue button, and it allows an endless
		// challenge. The bandaid stays hidden because the cake was never touched.
		Assert.False(panel.m_continueButton.m_visible);
		Assert.True(panel.m_worldMapButton.m_visible);
		Assert.True(panel.m_playEndlessButton.IsEnabled());
		Assert.Same(cake.m_spriteRenderer.sprite, panel.m_cakeImage.m_imageComponent.sprite);
		Assert.False(panel.m_cakeBandaidImage.m_visible);
		Assert.Contains(AudioEngine.Get().m_audioSource.played, clip => clip.name == "VictoryStinger");

		// Endless play stays in the same scene instead of loading another.
		Boot.Type("VictoryDefeatPanel.PlayEndlessButtonClick");
		Assert.True(GameSystem.Get().m_endless);
		Assert.Equal("Level01", SceneManager.GetActiveScene().name);

		// Level04 has no endless challenge, so its button is disabled and says why in the tooltip.
		Play.Load("Level04");
		Play.PlaceCake();
		Play.WinLevel();
		Assert.False(panel.m_playEndlessButton.IsEnabled());
		Assert.Equal("This level has no endless challenge", panel.m_playEndlessButton.m_tooltipText);
		Boot.Type("VictoryDefeatPanel.WorldMapButtonClick");
		Assert.Equal(Scenes.C_WORLD_MAP, SceneManager.GetActiveScene().name);

		// Winning a tutorial shows continue, which goes to the world map and counts one completed
		// tutorial level.
		Play.Load("Tutorial02");
		Play.PlaceCake();
		Play.WinLevel();
		Assert.True(panel.m_continueButton.m_visible);
		Boot.Type("VictoryDefeatPanel.ContinueButtonClick");
		Assert.Equal(Scenes.C_WORLD_MAP, SceneManager.GetActiveScene().name);
		Assert.Equal(1, PlayerProgress.GetTutorialLevelsCompleted());
	}

	[Fact]
	public void TheSurveysStarsFillOnHoverRestoreOnExitAndSetOnClick()
	{
		Boot.Level("Level07");
		Play.PlaceCake();
		Play.WinLevel();
		PostLevelSurveyPanel survey = UISystem.Get().m_postLevelSurveyPanel;
		Assert.True(survey.GetVisibleInHierarchy());
		List<StarRatingButton> stars = survey.m_stars;

		// Hovering the third star fills the two before it yellow, shows the hovered one white and
		// leaves the rest gray. Leaving restores gray, since no rating was set.
		stars[2].MouseEnter();
		Assert.Equal(new[] { Color.yellow, Color.yellow, Color.white, Color.gray, Color.gray }, stars.Select(s => s.m_imageComponent.color));
		stars[2].MouseExit();
		Assert.All(stars, s => Assert.Equal(Color.gray, s.m_imageComponent.color));

		// Star index 1 gives rating 2, so ratings count from one, and it fills exactly the first
		// two stars.
		stars[1].OnClick();
		Assert.Equal(2, survey.m_rating);
		Assert.Equal(new[] { true, true, false, false, false }, stars.Select(s => s.m_filled));
	}

	[Fact]
	public void TheSpeedToggleSwitchesBetweenNormalAndFast()
	{
		Boot.Level("Level01");
		SpeedToggleButton speed = Object.FindObjectOfType<SpeedToggleButton>();
		// Each click flips between 1.5 and 1 time scale, changing the sprite and tooltip to match.
		Boot.Type("SpeedToggleButton.Click");
		Assert.Equal(1.5f, Time.timeScale);
		Assert.Equal("FastSpeed", speed.m_imageComponent.sprite.name);
		Assert.Equal("Fast speed", UISystem.Get().m_tooltipLabel.GetText());
		Boot.Type("SpeedToggleButton.Click");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Normal speed", speed.m_tooltipText);
	}

	[Fact]
	public void TheCameraDragsInsideItsBoundsUnlessTheMouseIsTaken()
	{
		Level level = Boot.Level("Level01");
		Transform camera = Camera.main.transform;
		// Dragging 100 pixels left moves the camera right, from x 6 to 9.11.
		Assert.Equal(6f, camera.position.x);
		Boot.Type("drag -100 0");
		Assert.Equal(9.11f, camera.position.x, 2);

		// With the wall's build button taking the mouse, a drag must leave the camera where it
		// was.
		Boot.Type("BuildingButton[Wall].Click");
		Boot.Type("drag 100 0");
		Assert.Equal(9.11f, camera.position.x, 2);

		// At 1280x1024 the updated orthographic size must be 6.
		Screen.SetResolution(1280, 1024, false);
		level.m_mainCamera.UpdateCameraSize();
		Assert.Equal(6f, Camera.main.orthographicSize);
	}
}

/// <summary>
/// Tests of rules that need no UI: fixed point rounding and printing, and grid pathing.
/// </summary>
public class RuleTests
{
	[Fact]
	public void FixedPointRoundsHalvesAwayFromZeroAndPrintsPlainDecimals()
	{
		// 0.03125 s is half a loop at 16 per second, and halves round away from zero, so it gives
		// 1, as -1.5 gives -2.
		Assert.Equal(1, ((FixedPoint)0.03125f).ToGameLoops());
		Assert.Equal(-2, FixedPoint.RoundToInt(-1.5f));
		Assert.Equal(24, FixedPoint.ToGameLoops(1.5f));
		// Three loops are 3/16 = 0.1875 s, printed as a plain decimal.
		Assert.Equal("0.1875", FixedPoint.GameLoopsToTime(3).ToString());
		Assert.Equal("1.5", ((FixedPoint)3 / 2).ToString());
		Assert.True(FixedPoint.Parse("0.25") * 4 == 1);
	}

	[Fact]
	public void ThePathGoesAroundWallsFlyersIgnoreThemAndBlockedMeansNone()
	{
		Boot.Level("Level01");
		Play.PlaceCake();
		// A wall at (3, 4) must be avoided by the ground path from (0, 4). The path starts at that
		// cell, ends on a cake cell and is 11 cells long.
		Scenes.Place("Wall", 3, 4);
		Pathing path = new Pathing(new GridCoords(0, 4));
		Assert.True(path.m_pathFound);
		Assert.Equal(new GridCoords(0, 4), path.m_path[0]);
		Assert.DoesNotContain(new GridCoords(3, 4), path.m_path);
		Assert.True(UnitSystem.Get().m_cakeUnit.OccupiesCell(path.m_path.Last()));
		Assert.Equal(11, path.m_path.Count);

		// With the third argument true, the path may go through the wall cell.
		Assert.Contains(new GridCoords(3, 4), new Pathing(new GridCoords(0, 4), null, true).m_path);
		List<GridCoords> wallOfCells = Enumerable.Range(0, 8).Select(y => new GridCoords(2, y)).ToList();
		// Extra blocked cells filling column 2 for y 0 to 7 cut off every route, so no path is
		// found.
		Assert.False(new Pathing(new GridCoords(0, 4), wallOfCells).m_pathFound);
	}
}
