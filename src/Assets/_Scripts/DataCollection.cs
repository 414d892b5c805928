using System.Collections.Generic;
using UnityEngine;

// Per-day telemetry of the level being played.
public class DataCollection : MonoBehaviour
{
	public List<AbilityUsageDataProto> abilityUsageData = new List<AbilityUsageDataProto>();

	private static DataCollection m_instance;

	public static DataCollection Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	public void Reset(int dayCount)
	{
		abilityUsageData.Clear();
		EnsureDay(dayCount);
	}

	// One entry for each day up to this one.
	public void EnsureDay(int day)
	{
		while (abilityUsageData.Count < day)
			abilityUsageData.Add(new AbilityUsageDataProto());
	}
}
