/*
 * Turns on debug overlays, unlimited resources and cake invulnerability for one level, then puts
 * them back. Initialize saves the three current debug values and switches each on through the
 * debug panel's checkbox handlers. Cleanup passes the saved values back through the same handlers,
 * so Initialize must run before Cleanup.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalanceTest : MonoBehaviour, ILevelScript
{
	/// <summary>
	/// Only the three copied flags matter here; the rest of this object is never read.
	/// </summary>
	private DebugSettings m_previousDebugSettingsState = new DebugSettings();

	public void Initialize()
	{
		GameSystem gameSystem = GameSystem.Get();
		m_previousDebugSettingsState.m_debugOverlaysEnabled = gameSystem.m_debugSettings.m_debugOverlaysEnabled;
		m_previousDebugSettingsState.m_unlimitedResources = gameSystem.m_debugSettings.m_unlimitedResources;
		m_previousDebugSettingsState.m_cakeInvulnerable = gameSystem.m_debugSettings.m_cakeInvulnerable;

		UISystem uiSystem = UISystem.Get();
		uiSystem.m_debugPanel.DebugOverlaysCheckboxValueChanged(true);
		uiSystem.m_debugPanel.UnlimitedResourcesCheckboxValueChanged(true);
		uiSystem.m_debugPanel.CakeInvulnerableCheckboxValueChanged(true);
	}

	public void Think()
	{
	}

	public void FrameUpdate()
	{
	}

	public void TransitionToDay()
	{
	}

	public void Cleanup()
	{
		UISystem uiSystem = UISystem.Get();
		uiSystem.m_debugPanel.DebugOverlaysCheckboxValueChanged(m_previousDebugSettingsState.m_debugOverlaysEnabled);
		uiSystem.m_debugPanel.UnlimitedResourcesCheckboxValueChanged(m_previousDebugSettingsState.m_unlimitedResources);
		uiSystem.m_debugPanel.CakeInvulnerableCheckboxValueChanged(m_previousDebugSettingsState.m_cakeInvulnerable);
	}

	public void SpecialMessage(string msg, object obj)
	{
	}
}
