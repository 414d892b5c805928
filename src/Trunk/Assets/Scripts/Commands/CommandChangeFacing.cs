/*
 * Turns the selected structure to the configured facing and, for towers, refreshes the range
 * afterward.
 */
using UnityEngine;

public class CommandChangeFacing : Command
{
	public FVector2					m_facing;
	
	
	
	public override void Execute()
	{
		StructureUnit	structure	= RadialMenu.Get().m_structure;
		
		structure.SetFacing(m_facing);
		
		if ( structure.m_towerComponent )
		{
			structure.m_towerComponent.UpdateRange();
		}
		
		base.Execute();
	}
}
