using System;

// The player's settings, kept in a file under persistentDataPath by GameSystem.
[Serializable]
public class GameSettings
{
	public int m_qualityLevel = 3;
	public float m_sfxVolume = 1f;
	public bool m_sfxOn = true;
	public float m_musicVolume = 1f;
	public bool m_musicOn = true;
	public int m_lastReleasePatcherDownloadedInt = 0;
}
