/*
 * Breaks the active harvestable structure selected in the radial menu, once a cake exists and the
 * player can pay the worker cost.
 */
using System;
using UnityEngine;

public class CommandBreakHarvestable : Command
{
	public override void Execute()
	{
		StructureUnit	structure	= RadialMenu.Get().m_structure;
		
		Player.Get().BreakHarvestable(structure);
		base.Execute();
	}
	
	
	
	public override bool IsVisible()
	{
		StructureUnit structure		= RadialMenu.Get().m_structure;
		
		return base.IsVisible() && structure.m_state == StructureStates.active;
	}
	
	
	
	public override bool IsEnabled()
	{
		return base.IsEnabled() && CakeHasBeenPlaced() && WorkersAvailable();
	}
	
	
	
	public override string GenerateTooltip()
	{
		string tooltip	= base.GenerateTooltip();
		
		if (!CakeHasBeenPlaced())
		{
			tooltip	+= "\n\n" + GameStrings.String("Error/MustPlaceCake");
		}
		
		if (!WorkersAvailable())
		{
			tooltip	+= "\n\n" + GameStrings.String("Error/NotEnoughEggs");
		}
		
		return tooltip;
	}
	
	
	
	private bool WorkersAvailable()
	{
		int				eggs		= Player.Get().m_resources.workers;
		Harvestable		harvest		= RadialMenu.Get().m_structure.m_harvestableComponent;
		// The cost is the harvestable's worker value negated: a value of -2 requires at least 2
		// workers, unless unlimited resources is set in the debug settings.
		int				cost		= harvest.m_resourceValue.workers * -1;
		
		return GameSystem.Get().m_debugSettings.m_unlimitedResources || eggs >= cost;
	}
	
	
	
	private bool CakeHasBeenPlaced()
	{
		return UnitSystem.Get().m_cakeUnit != null;
	}	
}
