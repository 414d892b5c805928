/*
 * Loads single levels and plays their scripts by typed lines and frame runs, then reads the shared
 * tutorial panel's text and visibility, flashing controls and the pause state. Level06's rock
 * flashing is checked against a Pathing built by the test itself. The last test drives the
 * tutorial panel directly through its fade-in and size limit.
 */
using UnityEngine;
using Xunit;

// The level scripts, and the tutorial panel they speak through.
public class LevelScriptTests
{
	static TutorialPanel Panel()
	{
		// The panel is looked up on each call rather than cached, so every read goes through
		// UISystem.Get() after any level load.
		return UISystem.Get().m_tutorialPanel;
	}

	static void Say(params string[] lines)
	{
		foreach (string line in lines)
		{
			// The reply is not checked, and timed lines such as "run 1" pass through the same
			// call. Each line is followed by 0.2 seconds of frames.
			Boot.Type(line);
			Boot.Run(0.2f);
		}
	}

	[Fact]
	public void Tutorial02IsPlayedThroughByDoingWhatEachPanelAsks()
	{
		Boot.Level("Tutorial02");
		UISystem ui = UISystem.Get();
		Assert.False(ui.m_readyDefendButton.m_visible);
		Boot.Run(1f);
		Say("TutorialPanel.Click", "TutorialPanel.Click");
		// The two panel clicks lead to the cake step, which flashes the cake button until the cake
		// is placed at 9 3.
		Assert.True(ui.m_buildingPanel.m_cakeButton.m_flashing);
		Say("BuildingButton[Cake].Click", "Player.ClickCell 9 3");
		Boot.Run(1.5f);
		Say("TutorialPanel.Click", "TutorialPanel.Click");
		Boot.Run(2f);
		Assert.EndsWith("Click it to see its range.", Panel().m_tutorialTextLabel.GetText());
		Say("Player.ClickCell 5 6", "TutorialPanel.Click", "TutorialPanel.Click");
		Assert.True(ui.m_buildingPanel.m_buildingButtons[0].m_flashing);
		// Each wall is placed and given a second of frames before the next one. After the four
		// walls, two clicks make the ready button appear.
		foreach (string cell in new[] { "4 3", "4 5", "6 3", "6 5" })
			Say("BuildingButton[Wall].Click", "Player.ClickCell " + cell, "run 1");
		Say("TutorialPanel.Click", "TutorialPanel.Click");
		Assert.True(ui.m_readyDefendButton.m_visible);

		Say("ReadyDefendButton.Click", "run 8.5");
		Assert.Equal("Use the strawberry shooter's ability: click it, then its ability.", Panel().m_tutorialTextLabel.GetText());
		// While the ability prompt is up, the game stays paused: the loop counter does not move
		// through a second of frames.
		int pausedLoop = GameSystem.Get().m_gameLoop;
		Boot.Run(1f);
		Assert.Equal(pausedLoop, GameSystem.Get().m_gameLoop);
		Say("StructureUnit[StrawberryShooter].AbilityButtonClicked", "run 4");
		Say("TutorialPanel.Click", "TutorialPanel.Click", "TutorialPanel.Click", "run 10");
		Assert.True(ui.m_tutorialGraphicsPanel.m_incomingWavesArrow.m_visible);
		// The ready button stays disabled until a strawberry shooter is placed, here at 7 6.
		Assert.False(ui.m_readyDefendButton.IsEnabled());
		Say("TutorialPanel.Click", "TutorialPanel.Click", "BuildingButton[StrawberryShooter].Click", "Player.ClickCell 7 6", "run 2.5");
		Assert.True(ui.m_readyDefendButton.IsEnabled());
		Say("ReadyDefendButton.Click", "run 10");
		Assert.Equal("Use abilities when the creeps bunch up.", Panel().m_tutorialTextLabel.GetText());
		Say("StructureUnit[StrawberryShooter].AbilityButtonClicked");
		// Using the ability answers the last prompt and hides the panel.
		Assert.False(Panel().m_visible);
	}

	[Fact]
	public void Level01HintsAtTheWheatThenAtTheStrawberryOnDayFour()
	{
		Level level = Boot.Level("Level01");
		GameObject wheatArrow = level.GetComponent<Level01>().m_wheatArrow;
		Play.PlaceCake();
		Assert.Equal("Harvest the wheat for flour: click a plant and choose Harvest.", Panel().m_tutorialTextLabel.GetText());
		// The wheat arrow shows with the harvest hint. Harvesting the plant at 4 1 with command 1
		// hides both.
		Assert.True(wheatArrow.activeSelf);
		Say("Player.ClickCell 4 1", "RadialMenu.CommandClicked 1");
		Assert.False(Panel().m_visible);
		Assert.False(wheatArrow.activeSelf);

		// Three defended nights, then the ready click that starts the fourth, bring the strawberry
		// hint.
		Play.Night(true);
		Play.Night(true);
		Play.Night(true);
		Say("ReadyDefendButton.Click");
		Assert.Equal("Power up a strawberry shooter: click it and use its ability.", Panel().m_tutorialTextLabel.GetText());
		Say("StructureUnit[StrawberryShooter].AbilityButtonClicked", "run 0.5");
		Assert.False(Panel().m_visible);
	}

	[Fact]
	public void IntroPanelsShowOnceTheCakeIsPlacedAndGoOnAClickOrAChop()
	{
		Boot.Level("Level04");
		Play.PlaceCake();
		Assert.Equal("Creeps come from two places now. Guard both paths.", Panel().m_tutorialTextLabel.GetText());
		Say("TutorialPanel.Click");
		Assert.False(Panel().m_visible);

		Play.Load("Level08");
		Play.PlaceCake();
		// Level08's intro closes on a chop rather than a click. Command 1 on the plant at 5 2
		// chops it.
		Assert.True(Panel().m_visible);
		Say("Player.ClickCell 5 2", "RadialMenu.CommandClicked 1");
		Assert.False(Panel().m_visible);

		// Won levels and a player who has chopped are left alone
		PlayerProgress.SetVictoryLevelForLevel("Level04", 1, false);
		// Level04 is now won and the player has chopped, so neither level shows its intro. Only
		// the final state is asserted.
		Play.Load("Level04");
		Play.PlaceCake();
		Play.Load("Level08");
		Play.PlaceCake();
		Assert.False(Panel().m_visible);
	}

	[Fact]
	public void Level06FlashesTheRocksOnThePreviewedPath()
	{
		Boot.Level("Level06");
		Play.PlaceCake();
		Boot.Run(0.1f);
		// The rocks are gathered after a tenth of a second of frames following the cake's
		// placement.
		BroAntThrowable[] rocks = Object.FindObjectsOfType<BroAntThrowable>();
		Boot.Type("BuildingButton[Wall].Click");
		Boot.Type("Player.HoverCell 5 7");
		Assert.All(rocks, r => Assert.True(r.m_flashing));
		Boot.Type("Player.HoverCell 3 4");
		Pathing preview = new Pathing(new GridCoords(0, 4), new System.Collections.Generic.List<GridCoords> { new GridCoords(3, 4) });
		// At 3 4 a rock flashes exactly when it lies on the path of a Pathing from (0, 4) given
		// (3, 4). At least one rock must stay dark.
		Assert.All(rocks, r => Assert.Equal(preview.m_path.Contains(r.m_gridPosition), r.m_flashing));
		Assert.Contains(rocks, r => !r.m_flashing);
		Boot.Type("Player.CancelPlacement");
		Assert.All(rocks, r => Assert.False(r.m_flashing));
	}

	[Fact]
	public void TheTutorialPanelFadesInItsClickPromptAndKeepsToItsMaximumSize()
	{
		Boot.Level("Level04");
		TutorialPanel panel = Panel();
		panel.SetTutorialText("Level04/Step1");
		panel.SetVisible(true);
		// The prompt starts fully transparent. After 1.5 seconds it is ready and partway faded in,
		// and after one more second it is opaque.
		Assert.Equal(0f, panel.m_clickToContinueLabel.GetColor().a);
		Boot.Run(1.5f);
		Assert.True(panel.m_clickToContinueReady);
		Assert.InRange(panel.m_clickToContinueLabel.GetColor().a, 0.3f, 0.7f);
		Boot.Run(1f);
		Assert.Equal(1f, panel.m_clickToContinueLabel.GetColor().a);
		Assert.Equal("Click to continue", panel.m_clickToContinueLabel.GetText());

		Assert.False(panel.m_hasBeenClicked);
		panel.Click();
		Assert.True(panel.m_hasBeenClicked);
		panel.SetSizeRaw(new Vector2(2000f, 100f));
		// The width is held to 1100 while the height of 100 is kept.
		Assert.Equal(new Vector2(1100f, 100f), panel.GetSize());
	}
}
