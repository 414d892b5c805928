using UnityEngine;

// A structure's upgrade: its bonuses go to the structure's abilities. Descriptions read these fields through <d=.../> markup.
public class UpgradeData : ScriptableObject
{
	public string m_name;				// Gamestring paths
	public string m_description;
	public Sprite m_icon;
	public Resources m_cost;
	public FixedPoint m_upgradeTime = 2;

	public int m_damageBonus;
	public FixedPoint m_splashRadiusBonus;
	public FixedPoint m_cooldownReduction;		// Fraction of the cooldown taken off
	public int m_missileBonus;
	public FixedPoint m_lineWidthBonus;
	public int m_percentCurrentHPDamageBonus;
	public int m_percentMaxHPDamageBonus;
	public ProjectileUnit m_projectile;
	public Buff m_buff;
}
