using System.Collections.Generic;
using UnityEngine;

// A group of creeps that spawns together: one of each per spawn of a wave.
public class SwarmPattern : ScriptableObject
{
	public string m_id;
	public string m_displayName = string.Empty;		// Gamestring path
	public List<EnemyUnit> m_creeps = new List<EnemyUnit>();
	public Sprite m_previewImage;

	public int StrengthRating()
	{
		int strength = 0;
		for (int i = 0; i < m_creeps.Count; i++)
			strength += m_creeps[i].m_strength;
		return strength;
	}

	public Sprite GetPreviewImage()
	{
		return m_previewImage;
	}
}
