/*
 * Places structures by hovering and clicking cells, and checks the footprints, the path preview,
 * the resources paid and the workers sent. It also drives a clicked structure's radial menu
 * commands, finding the right button through Tooltip. The cancel command is called directly to
 * read its refusal reasons and to check that cancelling restores the previous state and resources.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Placing structures, and the commands of a clicked structure.
public class PlacementTests
{
	static string Tooltip(int command)
	{
		// Finds the first radial menu button whose name starts with the command number and a
		// colon. First throws InvalidOperationException when no such button exists.
		return RadialMenu.Get().GetComponentsInChildren<UIButton>().First(b => b.name.StartsWith(command + ":")).m_tooltipText;
	}

	[Fact]
	public void PlacingShowsFootprintAndPathThenPaysAndSendsAWorker()
	{
		Boot.Level("Level01");
		Player player = Player.Get();
		Boot.Type("BuildingButton[Cake].Click");
		Assert.Equal(StructurePlacementMode.structure, player.m_placementMode);
		Boot.Type("Player.HoverCell 9 3");
		// Hovering the cake at 9 3 shows four footprint visuals. After a quarter second their
		// alpha is expected between 0.6 and 0.9.
		Assert.Equal(4, Object.FindObjectsOfType<FootprintVisual>().Length);
		Boot.Run(0.25f);
		Assert.All(Object.FindObjectsOfType<FootprintVisual>(), f => Assert.InRange(f.m_spriteRenderer.color.a, 0.6f, 0.9f));
		Boot.Type("Player.ClickCell 9 3");
		Assert.Equal(StructurePlacementMode.none, player.m_placementMode);
		Assert.False(UISystem.Get().m_buildingPanel.m_cakeButton.m_visible);
		Boot.Run(1.5f);
		Assert.True(Level.Get().m_cakeRetrievalComplete);

		Boot.Type("BuildingButton[Wall].Click");
		Boot.Type("Player.HoverCell 5 4");
		Assert.True(player.m_pathingLine.gameObject.activeSelf);
		// The path preview must not pass through the centre (5.5, 4.5) of the cell being hovered.
		Assert.DoesNotContain(new Vector3(5.5f, 4.5f, 0f), Enumerable.Range(0, player.m_pathingLine.m_lineRenderer.positionCount).Select(i => player.m_pathingLine.m_lineRenderer.GetPosition(i)));
		Boot.Type("Player.ClickCell 5 4");
		StructureUnit wall = UnitSystem.Get().StructureAtCell(new GridCoords(5, 4));
		Assert.Equal(StructureStates.workerAssigned, wall.m_state);
		Assert.Equal(new Resources(2, 35, 0), player.m_resources);
		// w && uses Unity's bool conversion, which skips destroyed workers still in the list.
		Assert.Contains(player.m_activeWorkers, w => w && w.m_job == WorkerJob.build && w.m_structureAssignment == wall);
		Boot.Run(1.5f);
		// Once the build finishes, the wall is active and the worker count is back to 3.
		Assert.Equal(StructureStates.active, wall.m_state);
		Assert.Equal(3, player.m_resources.workers);
		Assert.Equal(1, UnitSystem.Get().StructureCount(UnitSystem.Get().m_wallUnit));

		Boot.Type("BuildingButton[Wall].Click");
		Boot.Type("Player.CancelPlacement");
		Assert.Equal(StructurePlacementMode.none, player.m_placementMode);
		Assert.Empty(Object.FindObjectsOfType<FootprintVisual>());
	}

	[Fact]
	public void APlacementThatBlocksThePathIsRefusedAndTheLineFlashes()
	{
		Boot.Level("Level01");
		Play.PlaceCake();
		UISystem.Get().m_debugPanel.UnlimitedResourcesCheckboxValueChanged(true);
		for (int y = 0; y < 7; y++)
			Play.Place("Wall", 2, y);

		Boot.Type("BuildingButton[Wall].Click");
		Boot.Type("Player.HoverCell 2 7");
		// The seven walls at x = 2 leave 2 7 as the only opening, so the footprint there takes the
		// invalid colour, compared on the red channel.
		Assert.All(Object.FindObjectsOfType<FootprintVisual>(), f => Assert.Equal(Player.Get().m_invalidColor.r, f.m_spriteRenderer.color.r));
		Boot.Type("Player.ClickCell 2 7");
		Boot.Run(0.2f);
		Assert.Equal(StructurePlacementMode.structure, Player.Get().m_placementMode);
		Assert.False(UnitSystem.Get().StructureAtCell(new GridCoords(2, 7)));
		// The refused click leaves placement mode on and places nothing. The line's start colour
		// differs from its base colour while it flashes.
		Assert.NotEqual(Player.Get().m_pathingLine.m_color, Player.Get().m_pathingLine.m_lineRenderer.startColor);

		// Grasshopper lines flash in the line's place and get its colour back when the flashing stops
		PathingLine line = Player.Get().m_pathingLine;
		// A plain object with a LineRenderer stands in for the prefab, and the last LineRenderer
		// child is the one the hop line made.
		line.m_grasshopperLinePrefab = new GameObject("Hop", typeof(LineRenderer));
		line.SetGrasshopperPoints(new System.Collections.Generic.List<System.Collections.Generic.List<Vector3>> { new() { Vector3.zero, Vector3.one } });
		Boot.Run(0.2f);
		LineRenderer hop = line.GetComponentsInChildren<LineRenderer>().Last();
		Assert.NotEqual(line.m_color, hop.startColor);
		Boot.Type("Player.CancelPlacement");
		// Cancelling placement stops the flashing and restores the line's colour to the hop line
		// too.
		Assert.Equal(line.m_color, hop.startColor);
	}

	[Fact]
	public void CommandsHarvestChopUpgradeFaceAndCancel()
	{
		Boot.Level("Level01");
		Player player = Player.Get();
		Play.PlaceCake();

		Boot.Type("Player.ClickCell 4 1");
		Boot.Type("RadialMenu.CommandClicked 1");
		// Harvesting costs one worker-side unit and gives 15 more gold and 1 more of the third
		// resource, going from the starting stock to (2, 55, 1). Cancelling returns to (3, 40, 0)
		// and leaves the plant standing.
		Assert.Equal(new Resources(2, 55, 1), player.m_resources);
		Boot.Type("Player.ClickCell 4 1");
		Assert.Equal("Cancel the harvest (the flour goes back)", Tooltip(0));
		Boot.Type("RadialMenu.CommandClicked 0");
		Assert.Equal(new Resources(3, 40, 0), player.m_resources);
		Assert.True(UnitSystem.Get().StructureAtCell(new GridCoords(4, 1)));

		Boot.Type("Player.ClickCell 4 1");
		Boot.Type("RadialMenu.CommandClicked 1");
		// Harvesting again and waiting 2.5 seconds removes the plant and keeps the yield, with the
		// worker back.
		Boot.Run(2.5f);
		Assert.False(UnitSystem.Get().StructureAtCell(new GridCoords(4, 1)));
		Assert.Equal(new Resources(3, 55, 1), player.m_resources);

		Boot.Type("Player.ClickCell 3 6");
		Assert.StartsWith("<color=#FFFFFFFF>Strawberry Shooter Upgrade</color>\nAdds 2 damage", Tooltip(2));
		// Starting the upgrade at 3 6 puts the structure in the upgrading state and takes 10 gold.
		// After 2.5 seconds it is active with its only upgrade, so NextUpgrade returns null.
		Boot.Type("RadialMenu.CommandClicked 2");
		StructureUnit strawberry = UnitSystem.Get().StructureAtCell(new GridCoords(3, 6));
		Assert.Equal(StructureStates.upgrading, strawberry.m_state);
		Assert.Equal(new Resources(2, 45, 0), player.m_resources);
		Boot.Run(2.5f);
		Assert.Equal(StructureStates.active, strawberry.m_state);
		Assert.True(strawberry.HasUpgrade(strawberry.m_upgrades[0]));
		Assert.Null(strawberry.NextUpgrade());

		Boot.Level("Level08");
		Play.PlaceCake();
		Boot.Type("Player.ClickCell 5 2");
		Boot.Type("RadialMenu.CommandClicked 1");
		Assert.True(PlayerProgress.GetHasChopped());
		Assert.Contains(Player.Get().m_activeWorkers, w => w && w.m_job == WorkerJob.chop);
		Boot.Run(2.5f);
		Assert.False(UnitSystem.Get().StructureAtCell(new GridCoords(5, 2)));

		Boot.Level("BalanceTest");
		Play.PlaceCake();
		StructureUnit rollingPin = UnitSystem.Get().StructureAtCell(new GridCoords(5, 6));
		Boot.Type("Player.ClickCell 5 6");
		Boot.Type("RadialMenu.CommandClicked 6");
		// Command 6 turns the rolling pin to face (0, -1), and its range then reads 6.
		Assert.Equal(new FVector2(0, -1), rollingPin.m_facing);
		Assert.Equal(6, (int)rollingPin.m_towerComponent.m_currentRange);
	}

	[Fact]
	public void CancelIsRefusedWithItsReasonAndUndoesEachJobByItsState()
	{
		Boot.Level("Level01");
		Player player = Player.Get();
		StructureUnit cake = Play.PlaceCake();
		RadialMenu menu = RadialMenu.Get();
		// Picks the cancel command that sits on a harvestable structure, which is the wheat plant.
		CommandCancel cancel = Object.FindObjectsOfType<CommandCancel>().First(c => c.GetComponent<Harvestable>());
		StructureUnit wheat = cancel.GetComponent<StructureUnit>();

		// Not enough flour to pay the harvest back
		player.BreakHarvestable(wheat);
		// The plant is broken directly, and gold is lowered to 10 so there is too little to pay
		// back.
		player.m_resources.gold = 10;
		menu.Open(wheat);
		Assert.False(cancel.IsEnabled());
		Assert.Contains("Not enough flour to pay it back.", cancel.GenerateTooltip());

		// A wall built where the plant stood, or one that the plant would block the path with
		player.m_resources.gold = 100;
		StructureUnit wall = Scenes.Place("Wall", wheat.m_gridPosition.x, wheat.m_gridPosition.y);
		// The wall stands on the plant's own cell. It is removed, and frames run before the next
		// case.
		Assert.Contains("Something was built in the way.", cancel.GenerateTooltip());
		wall.Remove();
		Boot.Run(0.1f);
		// Walls fill the plant's column except at the plant's row, so putting the plant back would
		// close the path.
		for (int y = 0; y < 8; y++)
		{
			if (y != wheat.m_gridPosition.y)
				Scenes.Place("Wall", wheat.m_gridPosition.x, y);
		}
		Assert.False(cancel.IsEnabled());
		Assert.Contains("It would block the creeps' path.", cancel.GenerateTooltip());

		// A rolling pin against it
		menu.Open(cake);
		// The cake is added to its own list only to fill it, and the list is cleared again so the
		// later steps see no rolling pin.
		cake.m_rollingPinsAttachedToThisStructure.Add(cake);
		Assert.Contains("A rolling pin is stuck against it.", cancel.GenerateTooltip());
		cake.m_rollingPinsAttachedToThisStructure.Clear();

		// Undoing a sale pays the refund back; the cake can't be cancelled after day 1
		StructureUnit strawberry = UnitSystem.Get().StructureAtCell(new GridCoords(3, 6));
		strawberry.m_totalGoldInvestment = 20;
		player.SellStructure(strawberry);
		// Selling with an investment of 20 refunds 20, taking gold from 100 to 120. Cancelling
		// through command 0 takes the 20 back and makes the structure active again.
		Assert.Equal(120, player.m_resources.gold);
		menu.Open(strawberry);
		menu.CommandClicked(0);
		Assert.Equal(StructureStates.active, strawberry.m_state);
		Assert.Equal(100, player.m_resources.gold);
	}
}
