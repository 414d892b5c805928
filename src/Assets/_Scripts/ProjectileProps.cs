/*
 * Damage settings a projectile carries. DamageTo adds flat damage to percentages of the target's
 * current and max HP, each truncated by integer division.
 */
using System;

[Serializable]
public class ProjectileProps
{
	public bool m_hitsGround = true;
	public bool m_hitsFlying = true;
	public FixedPoint m_damageRadius = 0;		// 0 hits the target only
	public int m_damage;
	public int m_percentCurrentHPDamage;
	public int m_percentMaxHPDamage;

	public ProjectileProps Copy()
	{
		return (ProjectileProps)MemberwiseClone();
	}

	public int DamageTo(EnemyUnit target)
	{
		return m_damage + target.m_currentHP * m_percentCurrentHPDamage / 100 + target.m_maxHP * m_percentMaxHPDamage / 100;
	}
}
