/*
 * Flashes the throwable units that lie on a given path. Start gathers the throwables once.
 * SpecialMessage handles two message strings: one clears all flashing and then lights each listed
 * throwable whose grid cell matches a path cell, the other only clears flashing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level06 : MonoBehaviour, ILevelScript
{
	/// <summary>
	/// Filled only in Start, so throwables that appear later are never flashed.
	/// </summary>
	private List<BroAntThrowable> m_throwableObjectsOnMap = new List<BroAntThrowable>();

	void Start()
	{
		UnitSystem unitSystem = UnitSystem.Get();

		for(int i = 0; i < unitSystem.m_activeUnits.Count; ++i)
		{
			if(unitSystem.m_activeUnits[i] is BroAntThrowable)
			{
				m_throwableObjectsOnMap.Add(unitSystem.m_activeUnits[i] as BroAntThrowable);
			}
		}
	}
	public void Initialize()
	{
	}
	public void Think()
	{
	}
	public void FrameUpdate()
	{
	}
	public void TransitionToDay()
	{
	}
	public void Cleanup()
	{
	}
	public void SpecialMessage(string msg, object obj)
	{
		if(msg == "Level06StartFlashingRocks")
		{
			// Clearing first leaves only the throwables on the newest path lit.
			for(int i = 0; i < m_throwableObjectsOnMap.Count; ++i)
			{
				m_throwableObjectsOnMap[i].StopFlashing();
			}

			if(obj == null)
			{
				return;
			}

			Pathing pathing = obj as Pathing;

			for(int i = 0; i < pathing.m_path.Count; ++i)
			{
				for(int j = 0; j < m_throwableObjectsOnMap.Count; ++j)
				{
					if(m_throwableObjectsOnMap[j].m_gridPosition == pathing.m_path[i])
					{
						m_throwableObjectsOnMap[j].StartFlashing();
					}
				}
			}
		}
		else if(msg == "Level06StopFlashingRocks")
		{
			for(int i = 0; i < m_throwableObjectsOnMap.Count; ++i)
			{
				m_throwableObjectsOnMap[i].StopFlashing();
			}
		}
	}
}
