/*
 * Buffs its own caster on execution and removes that buff at daybreak, before the base class ends
 * the activation.
 */
using UnityEngine;

public class AbilStrawberryShooter : AbilCommand
{
	
	
	public override void Execute()
	{
		if ( !m_caster )
		{
			return;
		}
		
		Buff.CreateBuff(m_currentBuffToApply, m_caster, m_caster);
		DataCollection.Get().abilityUsageData[GameSystem.Get().m_currentDay - 1].strawberryFired += 1;
		
		base.Execute();
	}
	
	
	
	public override void TransitionToDay()
	{
		Buff.RemoveBuff(m_currentBuffToApply, m_caster);
		
		base.TransitionToDay();
	}
}
