/*
 * Cancels the current work on the structure selected in the radial menu. IsVisible shows the
 * command only for structures in a cancellable state. IsEnabled adds the gold, grid, path and
 * rolling-pin checks. GenerateTooltip picks a base text by structure kind and appends an error for
 * each failed check. Every check reads the selected structure from RadialMenu itself, so the menu
 * must have a structure selected.
 */
using System;
using UnityEngine;

public class CommandCancel : Command
{
	public string	m_cakeCancelTooltip = string.Empty;
	public string	m_harvestCancelTooltip = string.Empty;
	public string	m_upgradeCancelTooltip = string.Empty;
	public string	m_notEnoughWheatError = string.Empty;
	public string	m_wallInTheWayError = string.Empty;
	public string	m_blocksThePathError = string.Empty;
	public string	m_rollingPinAttachedError = string.Empty;



	public override void Execute()
	{
		Player.Get().CancelWork( RadialMenu.Get().m_structure );
		
		base.Execute();
	}
	

	
	public override bool IsVisible()
	{		
		StructureUnit structure	= RadialMenu.Get().m_structure;
		
		// Hidden when cancelling is off globally, for the cake after day 1, and for any state
		// other than active, under deconstruction, worker assigned or upgrading.
		return base.IsVisible() && 
			GameSystem.Get().m_cancelCommandEnabled && 
			!(structure == UnitSystem.Get().m_cakeUnit && GameSystem.Get().m_currentDay != 1) && 
			(structure.m_state == StructureStates.active || 
			structure.m_state == StructureStates.underDeconstruction || 
			structure.m_state == StructureStates.workerAssigned ||
			structure.m_state == StructureStates.upgrading);
	}
	
	
	
	public override bool IsEnabled()
	{
		// An active structure shows the command but disables it, so cancel only works on
		// structures with work in progress.
		return base.IsEnabled() && 
			!StructureIsActive() && 
			HasEnoughGoldToCancelHarvest() && 
			HasEnoughGoldToUndoSell() && 
			ValidateToastNotBlockingHarvestCancel() && 
			ValidatePathNotBlockedByHarvestCancel() && 
			ValidateNoRollingPinAttachedToStructure();
	}
	
	
	
	public override string GenerateTooltip()
	{
		StructureUnit structure		= RadialMenu.Get().m_structure;
		string tooltip				= string.Empty;
		
		// The base text is chosen in order: cake, then any harvestable, then upgrading; otherwise
		// it is the generic tooltip plus the structure's name.
		if (structure == UnitSystem.Get().m_cakeUnit)
		{
			tooltip	= GameStrings.String(m_cakeCancelTooltip);
		}
		else if (structure.GetComponent<Harvestable>() != null)
		{
			tooltip	= GameStrings.String(m_harvestCancelTooltip);
		}
		else if (structure.m_state == StructureStates.upgrading)
		{
			tooltip	= GameStrings.String(m_upgradeCancelTooltip);
		}
		else
		{
			tooltip	= GameStrings.String(m_tooltip);
			tooltip	+= GameStrings.String(structure.m_displayName);
		}
		
		if (!HasEnoughGoldToCancelHarvest())
		{
			tooltip	+= "\n\n" + GameStrings.String(m_notEnoughWheatError);
		}
		
		if (!HasEnoughGoldToUndoSell())
		{
			tooltip	+= "\n\n" + GameStrings.String(m_notEnoughWheatError);
		}
		
		if (!ValidateToastNotBlockingHarvestCancel())
		{
			tooltip	+= "\n\n" + GameStrings.String(m_wallInTheWayError);
		}
		
		if (!ValidatePathNotBlockedByHarvestCancel())
		{
			tooltip	+= "\n\n" + GameStrings.String(m_blocksThePathError);
		}
		
		if (!ValidateNoRollingPinAttachedToStructure())
		{
			tooltip	+= "\n\n" + GameStrings.String(m_rollingPinAttachedError);
		}
		
		return tooltip;
	}
	
	
	
	private bool StructureIsActive()
	{
		StructureUnit structure	= RadialMenu.Get().m_structure;
		
		if (structure != null && structure.m_state == StructureStates.active)
		{
			return true;
		}
		
		return false;
	}
	
	
	
	private bool HasEnoughGoldToCancelHarvest()
	{
		Player player					= Player.Get();
		StructureUnit structure			= RadialMenu.Get().m_structure;
		Harvestable harvestComponent	= structure.GetComponent<Harvestable>();
		
		// Cancelling work on a harvestable requires gold equal to the gold in its resource value;
		// other structures pass.
		if (harvestComponent)
		{
			if ( !player.HasGold(harvestComponent.m_resourceValue.gold) )
			{
				return false;
			}
		}
		
		return true;
	}
	
	
	
	private bool HasEnoughGoldToUndoSell()
	{
		Player player					= Player.Get();
		StructureUnit structure			= RadialMenu.Get().m_structure;
		
		// Undoing a sale while the structure is under deconstruction requires its whole gold
		// investment.
		if (structure.m_state == StructureStates.underDeconstruction)
		{
			if ( !player.HasGold(structure.m_totalGoldInvestment) )
			{
				return false;
			}
		}
		
		return true;
	}
	
	
	
	private bool ValidateToastNotBlockingHarvestCancel()
	{
		Player player					= Player.Get();
		StructureUnit structure			= RadialMenu.Get().m_structure;
		Harvestable harvestComponent	= structure.GetComponent<Harvestable>();
		
		if (harvestComponent)
		{
			// For harvestables, the grid spot must be clear for the structure again; other
			// structures pass.
			return player.ValidateGridClearForStructure(structure.m_gridPosition, structure);
		}
		
		return true;
	}
	
	
	
	private bool ValidatePathNotBlockedByHarvestCancel()
	{
		Player player					= Player.Get();
		StructureUnit structure			= RadialMenu.Get().m_structure;
		Harvestable harvestComponent	= structure.GetComponent<Harvestable>();
		
		if (harvestComponent)
		{
			// The restored harvestable must also leave a valid path, since mustHavePath is set.
			return player.ValidatePathingForStructure(structure.m_gridPosition, structure, mustHavePath:true);
		}
		
		return true;
	}
	
	
	
	private bool ValidateNoRollingPinAttachedToStructure()
	{
		StructureUnit	structure	= RadialMenu.Get().m_structure;
		
		// Any rolling pin attached to the structure blocks cancelling.
		return structure.m_rollingPinsAttachedToThisStructure.Count == 0;
	}
}
