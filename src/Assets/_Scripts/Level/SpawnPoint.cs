/*
 * Plays one spawn point's share of each night. BeginNight picks the night and schedules the first
 * spawn for the next game loop. GameSystem then calls Think each night loop, which spawns one
 * swarm each time m_nextSpawnLoop comes due and steps through each wave's count and delays.
 * SkipEmptyWaves passes over waves with nothing to spawn and marks the night finished when none
 * remain; GameSystem checks that flag before turning night into day.
 */
using System.Collections.Generic;
using UnityEngine;

// Where creeps come in: plays its night's waves, each wave m_count spawns of its swarm pattern.
public class SpawnPoint : MonoBehaviour
{
	public GridCoords m_gridPosition;
	public PathingLine m_debugPathingLine;			// Shown with the debug overlays
	public List<SpawnNight> m_spawnNights = new List<SpawnNight>();

	public int m_nextSpawnLoop { get; private set; }
	public bool m_nightFinished { get; private set; }

	private bool m_endless;							// Endless nights play in order, the last one repeating
	private SpawnNight m_night;
	private int m_waveIndex;
	private int m_spawnedInWave;

	void Awake()
	{
		// No spawn is pending and nothing plays until BeginNight.
		m_nextSpawnLoop = int.MaxValue;
		m_nightFinished = true;
		// Centred on its grid cell.
		transform.position = new Vector3(m_gridPosition.x + 0.5f, m_gridPosition.y + 0.5f, 0f);
	}

	public void SetSpawnNights(List<SpawnNight> spawnNights, bool endless)
	{
		m_spawnNights = spawnNights;
		m_endless = endless;
	}

	/// <summary>
	/// Returns exactly nightCount entries: copies of the stored nights, padded with empty ones.
	/// </summary>
	public List<SpawnNight> CopySpawnNights(int nightCount)
	{
		List<SpawnNight> copy = new List<SpawnNight>();
		for (int i = 0; i < nightCount; i++)
			copy.Add(i < m_spawnNights.Count ? m_spawnNights[i].Copy() : new SpawnNight());
		return copy;
	}

	public SpawnNight NightAt(int nightIndex)
	{
		// Endless nights clamp to the last stored one, so with 3 stored, index 5 gives the third.
		// Otherwise a night past the list is null, and that night finishes at once.
		if (m_endless && m_spawnNights.Count > 0)
			return m_spawnNights[Mathf.Min(nightIndex, m_spawnNights.Count - 1)];
		return nightIndex < m_spawnNights.Count ? m_spawnNights[nightIndex] : null;
	}

	public void BeginNight(int nightIndex, int gameLoop)
	{
		m_night = NightAt(nightIndex);
		m_waveIndex = 0;
		m_spawnedInWave = 0;
		m_nightFinished = false;
		// The first spawn comes one loop from now.
		m_nextSpawnLoop = gameLoop + 1;
		SkipEmptyWaves();
	}

	// Called each game loop of the night.
	public void Think(int gameLoop)
	{
		// The loop catches up: a zero delay or a late call spawns several times in one game loop.
		// A wave of count 3 with spawn delay 4 that starts at loop 10 spawns at 10, 14 and 18, and
		// the next wave is due at 18 plus the wave delay.
		while (!m_nightFinished && gameLoop >= m_nextSpawnLoop)
		{
			SpawnWave wave = m_night.m_waves[m_waveIndex];
			SpawnSwarm(wave.m_swarmPattern);

			m_spawnedInWave++;
			if (m_spawnedInWave < wave.m_count)
			{
				m_nextSpawnLoop += wave.m_spawnDelayLoops;
			}
			else
			{
				m_waveIndex++;
				m_spawnedInWave = 0;
				m_nextSpawnLoop += wave.m_waveDelayLoops;
				SkipEmptyWaves();
			}
		}
	}

	private void SkipEmptyWaves()
	{
		// Waves with a count of 0 or less spawn nothing and are stepped over.
		while (m_night != null && m_waveIndex < m_night.m_waves.Count && m_night.m_waves[m_waveIndex].m_count <= 0)
			m_waveIndex++;

		// A null night or running out of waves finishes the night and parks the schedule at
		// int.MaxValue.
		if (m_night == null || m_waveIndex >= m_night.m_waves.Count)
		{
			m_nightFinished = true;
			m_nextSpawnLoop = int.MaxValue;
		}
	}

	private void SpawnSwarm(string swarmPatternID)
	{
		SwarmPattern pattern = UnitSystem.Get().SwarmPatternFromId(swarmPatternID);
		if (!pattern)
		{
			// A missing pattern is logged and skipped, but it still counts as a spawn of its wave.
			print("no swarm pattern: " + swarmPatternID);
			return;
		}

		for (int i = 0; i < pattern.m_creeps.Count; i++)
		{
			EnemyUnit creep = Instantiate(pattern.m_creeps[i]);
			creep.Spawn(m_gridPosition);
			// Each creep spawned is taken off the preview counts that BeginDay filled.
			UISystem.Get().m_spawnPreviewPanel.DecrementCreepCount(pattern.m_creeps[i]);
		}
	}

	// Called each frame by the level: the debug overlay shows the path to the cake.
	public void FrameUpdate()
	{
		if (!m_debugPathingLine)
			return;

		bool overlays = GameSystem.Get().m_debugSettings.m_debugOverlaysEnabled;
		m_debugPathingLine.SetVisible(overlays);
		if (overlays)
			m_debugPathingLine.SetPoints(new Pathing(m_gridPosition).Points());
	}
}
