/*
 * Breaks the structure selected in the radial menu and marks the chop in player progress.
 */
using System;
using UnityEngine;

public class CommandBreakCarrot : Command
{
	public override void Execute()
	{
		StructureUnit	structure	= RadialMenu.Get().m_structure;
		
		Player.Get().BreakBreakable(structure);
		PlayerProgress.SetHasChopped();
		base.Execute();
	}
	
	
	
	public override bool IsVisible()
	{
		StructureUnit structure	= RadialMenu.Get().m_structure;
		
		// Visible only when the structure's mounted unit is the structure itself.
		return base.IsVisible() && structure.m_unitMountedOnThisStructure == structure;
	}
	
	
	
	public override bool IsEnabled()
	{
		// Needs a placed cake and one worker, unless unlimited resources is set in the debug
		// settings; GenerateTooltip appends one line for each unmet condition.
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
		int		eggs		= Player.Get().m_resources.workers;
		int		cost		= 1;
		
		return GameSystem.Get().m_debugSettings.m_unlimitedResources || eggs >= cost;
	}
	
	
	
	private bool CakeHasBeenPlaced()
	{
		return UnitSystem.Get().m_cakeUnit != null;
	}	
}
