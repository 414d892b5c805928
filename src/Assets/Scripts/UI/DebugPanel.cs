/*
 * Three toggles for GameSystem's debug settings. DebugSettings' other flags, free abilities and
 * gamestring debugging, have no checkbox here.
 */
using UnityEngine;

// The debug switches; each checkbox's callback sets it and the game's debug settings.
public class DebugPanel : UIControl
{
	public UICheckbox m_debugOverlaysCheckbox;
	public UICheckbox m_unlimitedResourcesCheckbox;
	public UICheckbox m_cakeInvulnerableCheckbox;

	public void DebugOverlaysCheckboxValueChanged(bool value)
	{
		m_debugOverlaysCheckbox.SetChecked(value);
		GameSystem.Get().m_debugSettings.m_debugOverlaysEnabled = value;
	}

	public void UnlimitedResourcesCheckboxValueChanged(bool value)
	{
		m_unlimitedResourcesCheckbox.SetChecked(value);
		GameSystem.Get().m_debugSettings.m_unlimitedResources = value;
	}

	/// <summary>
	/// With this set, EnemyUnit.ReachCake leaves the cake's HP alone, but it still marks the cake
	/// touched and removes the creep.
	/// </summary>
	public void CakeInvulnerableCheckboxValueChanged(bool value)
	{
		m_cakeInvulnerableCheckbox.SetChecked(value);
		GameSystem.Get().m_debugSettings.m_cakeInvulnerable = value;
	}
}
