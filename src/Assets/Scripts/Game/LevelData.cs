using System.Collections.Generic;
using UnityEngine;

public class LevelData : ScriptableObject
{
	public string m_id;					// Also the level's scene name
	public int m_versionNumber = 1;
	public string m_displayName;			// Gamestring path
	public List<EnemyUnit> m_creeps = new List<EnemyUnit>();		// Shown in the world map's popup
}
