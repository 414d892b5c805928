/*
 * Awake sets HP to max and registers with UnitSystem, which returns the tag. Remove and OnDestroy
 * both unregister. The fixed-point position is the one game logic uses, and the transform mirrors
 * it. Buffs live in two parallel lists with their end loops. Think expires them, and the
 * multipliers are products over every active buff.
 */
using System.Collections.Generic;
using UnityEngine;

// Base of everything on the level's grid that UnitSystem tracks: position, HP, buffs and a tag.
public class Unit : MonoBehaviour
{
	public string m_displayName = string.Empty;		// Gamestring path
	public int m_maxHP = 1;
	public int m_currentHP;
	public int m_tag { get; private set; }

	private FVector2 m_position;
	protected List<Buff> m_buffs = new List<Buff>();
	/// <summary>
	/// Parallel to m_buffs by index; every add and remove changes both lists together.
	/// </summary>
	private List<int> m_buffEndLoops = new List<int>();

	protected virtual void Awake()
	{
		m_currentHP = m_maxHP;
		m_tag = UnitSystem.Get().Register(this);
	}

	protected virtual void OnDestroy()
	{
		UnitSystem unitSystem = UnitSystem.Get();
		// Unregistering is skipped when UnitSystem.Get() yields no live object.
		if (unitSystem)
			unitSystem.Unregister(this);
	}

	public FVector2 GetPosition()
	{
		return m_position;
	}

	public void SetPosition(FVector2 position)
	{
		m_position = position;
		transform.position = new Vector3(position.x, position.y, 0f);
	}

	// Called each game loop.
	public virtual void Think()
	{
		int gameLoop = GameSystem.Get().m_gameLoop;
		// Walks backwards so RemoveAt does not skip the entry that shifts into the freed index.
		for (int i = m_buffs.Count - 1; i >= 0; i--)
		{
			if (gameLoop >= m_buffEndLoops[i])
			{
				m_buffs.RemoveAt(i);
				m_buffEndLoops.RemoveAt(i);
				OnBuffsChanged();
			}
		}
	}

	public void AddBuff(Buff buff)
	{
		// A duration of 0 or less never expires. Adding a buff that is already present only
		// refreshes its end loop and does not call OnBuffsChanged.
		int endLoop = buff.m_duration > 0 ? GameSystem.Get().m_gameLoop + buff.m_duration.ToGameLoops() : int.MaxValue;
		int index = m_buffs.IndexOf(buff);
		if (index >= 0)
		{
			m_buffEndLoops[index] = endLoop;
			return;
		}
		m_buffs.Add(buff);
		m_buffEndLoops.Add(endLoop);
		OnBuffsChanged();
	}

	public void RemoveBuff(Buff buff)
	{
		int index = m_buffs.IndexOf(buff);
		if (index < 0)
			return;
		m_buffs.RemoveAt(index);
		m_buffEndLoops.RemoveAt(index);
		OnBuffsChanged();
	}

	public FixedPoint SpeedMultiplier()
	{
		// The buff multipliers multiply together: 0.5 and 0.8 give 0.4, and no buffs give 1.
		FixedPoint multiplier = 1;
		for (int i = 0; i < m_buffs.Count; i++)
			multiplier *= m_buffs[i].m_speedMultiplier;
		return multiplier;
	}

	public FixedPoint AttackSpeedMultiplier()
	{
		FixedPoint multiplier = 1;
		for (int i = 0; i < m_buffs.Count; i++)
			multiplier *= m_buffs[i].m_attackSpeedMultiplier;
		return multiplier;
	}

	protected virtual void OnBuffsChanged() { }

	// Takes the unit out of the game.
	public virtual void Remove()
	{
		UnitSystem.Get().Unregister(this);
		Destroy(gameObject);
	}
}
