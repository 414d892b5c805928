/*
 * A tower's almanac content: gamestring paths and sprites for the tower, its ability and both
 * upgrades, a splash flag, the tower itself and a list of swarm patterns.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerAlmanacData : ScriptableObject
{
	public string m_name;				// Gamestring paths
	public Sprite m_image;
	public bool m_splashDamage;
	public string m_description;
	public Sprite m_abilityImage;
	public string m_abilityDescription;
	public string m_upgrade1Name;
	public Sprite m_upgrade1Image;
	public string m_upgrade1Description;
	public string m_upgrade2Name;
	public Sprite m_upgrade2Image;
	public string m_upgrade2Description;
	public Tower m_tower;
	public List<SwarmPattern> m_mostEffectiveAgainstList = new List<SwarmPattern>();
}
