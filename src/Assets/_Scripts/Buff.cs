using UnityEngine;

// A buff prefab: units hold references to the buffs on them; a buff lasts m_duration seconds, or until removed when 0.
public class Buff : MonoBehaviour
{
	public FixedPoint m_duration = 0;
	public FixedPoint m_speedMultiplier = 1;
	public FixedPoint m_attackSpeedMultiplier = 1;
	public FixedPoint m_abilityRangeMultiplier = 1;

	public static void CreateBuff(Buff buff, Unit target, StructureUnit caster)
	{
		if (buff == null || !target)
			return;

		target.AddBuff(buff);
	}

	public static void RemoveBuff(Buff buff, Unit target)
	{
		if (buff == null || !target)
			return;

		target.RemoveBuff(buff);
	}
}
