using System;

[Serializable]
public class DebugSettings
{
	public bool m_debugOverlaysEnabled;
	public bool m_unlimitedResources;
	public bool m_cakeInvulnerable;
	public bool m_freeAbils;			// Abilities cost no egg and ignore their cooldown
	public bool m_debugGameStrings;		// Prefix strings with [GS] and report missing ones
}
