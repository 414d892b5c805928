/*
 * One creep's almanac content, which AlmanacCreepPage.PopulateCreepPage puts into its two labels
 * and its image.
 */
using UnityEngine;

public class CreepAlmanacData : ScriptableObject
{
	public string m_name;				// Gamestring paths
	public Sprite m_image;
	public string m_description;
}
