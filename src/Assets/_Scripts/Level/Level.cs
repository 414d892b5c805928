/*
 * Holds a level scene's grid, days, flour, spawn points and camera, and sets the level up when
 * GameSystem calls Initialize after the scene loads. Initialize reads the normal and endless spawn
 * data XML and gives each spawn point its nights, then gives the player the starting stock and
 * workers, then prepares the camera and runs the level script's Initialize. The instance set in
 * Awake is what Level.Get returns to GameSystem, Player and the spawn points, and FrameUpdate
 * passes each frame on to the script and spawn points.
 */
using System.Collections.Generic;
using System.Xml;
using ProtoClasses;
using UnityEngine;

// A level scene's data, with its ILevelScript beside it.
public class Level : MonoBehaviour
{
	public int m_gridWidth = 16;
	public int m_gridHeight = 10;
	public int m_dayCount = 3;
	public int m_workerCount = 3;
	public Resources m_startingResources;
	public List<int> m_goldPerDay = new List<int>();	// Flour given at the start of each day
	public TextAsset m_spawnDataFile;
	public TextAsset m_endlessSpawnDataFile;
	public bool m_tutorialLevel;
	public Bounds m_cameraBounds;
	public bool m_cameraLocked;
	public MainCamera m_mainCamera;
	public List<SpawnPoint> m_spawnPoints = new List<SpawnPoint>();
	/// <summary>
	/// StartNight waits on this; Player sets it when the cake's build job completes.
	/// </summary>
	public bool m_cakeRetrievalComplete;				// The cake is in place

	public SpawnDataProto m_endlessSpawnData { get; private set; }
	public ILevelScript m_levelScript { get; private set; }

	private static Level m_instance;

	public static Level Get()
	{
		return m_instance;
	}

	void Awake()
	{
		// The newest level scene's Level replaces the previous instance.
		m_instance = this;
		// Null when the level has no ILevelScript component; the callers in these files check for
		// that.
		m_levelScript = GetComponent<ILevelScript>();
		// Empty until Initialize reads the endless file.
		m_endlessSpawnData = new SpawnDataProto();
	}

	public void Initialize()
	{
		SpawnDataProto spawnData = ReadSpawnData(m_spawnDataFile);
		m_endlessSpawnData = ReadSpawnData(m_endlessSpawnDataFile);

		bool endless = GameSystem.Get().m_endless;
		SpawnDataProto nights = endless ? m_endlessSpawnData : spawnData;
		for (int i = 0; i < m_spawnPoints.Count; i++)
			m_spawnPoints[i].SetSpawnNights(i < nights.spawnPoints.Count ? nights.spawnPoints[i] : new List<SpawnNight>(), endless);

		// Resets the player's stock and workers; BeginDay then adds the first day's flour on top.
		Player.Get().SetUpForLevel(m_startingResources, m_workerCount);

		if (m_mainCamera)
		{
			m_mainCamera.Initialize();
			m_mainCamera.UpdateCameraSize();
		}

		if (m_levelScript != null)
			m_levelScript.Initialize();
	}

	public void UpdateSpawnPointData(int spawnIndex, List<SpawnNight> spawnNights)
	{
		// A copy: the editor's later edits reach the level only when pushed again
		m_spawnPoints[spawnIndex].SetSpawnNights(spawnNights.ConvertAll(n => n.Copy()), GameSystem.Get().m_endless);
	}

	public int GoldForDay(int day)
	{
		if (m_goldPerDay.Count == 0)
			return 0;
		// Days past the list reuse its last entry: with [10, 5], day 1 gives 10 and days 2, 3 and
		// later give 5. Expects a day of 1 or more.
		return m_goldPerDay[Mathf.Min(day, m_goldPerDay.Count) - 1];
	}

	public bool InGrid(GridCoords cell)
	{
		return cell.x >= 0 && cell.y >= 0 && cell.x < m_gridWidth && cell.y < m_gridHeight;
	}

	// Called each frame by GameSystem.
	public void FrameUpdate()
	{
		if (m_levelScript != null)
			m_levelScript.FrameUpdate();

		for (int i = 0; i < m_spawnPoints.Count; i++)
			m_spawnPoints[i].FrameUpdate();
	}

	// Reads spawn data in the format WaveEditorPanel.DumpDataToXMLFile writes.
	public static SpawnDataProto ReadSpawnData(TextAsset file)
	{
		SpawnDataProto data = new SpawnDataProto();
		// No file gives data with no spawn points.
		if (!file)
			return data;

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(file.text);
		foreach (XmlNode spawnPointNode in xmlDoc.SelectNodes("SpawnPoints/SpawnPoint"))
		{
			// Indices may arrive in any order or with gaps. The lists grow to fit, and a gap
			// becomes an empty list or an empty SpawnNight.
			int spawnIndex = int.Parse(spawnPointNode.Attributes["index"].Value);
			while (data.spawnPoints.Count <= spawnIndex)
				data.spawnPoints.Add(new List<SpawnNight>());

			List<SpawnNight> nights = data.spawnPoints[spawnIndex];
			foreach (XmlNode spawnNightNode in spawnPointNode.SelectNodes("SpawnNight"))
			{
				int nightIndex = int.Parse(spawnNightNode.Attributes["index"].Value);
				while (nights.Count <= nightIndex)
					nights.Add(new SpawnNight());

				foreach (XmlNode spawnWaveNode in spawnNightNode.SelectNodes("SpawnWave"))
				{
					SpawnWave wave = new SpawnWave();
					// A missing attribute or a number that doesn't parse throws here, and nothing
					// in this method catches it.
					wave.m_count = int.Parse(spawnWaveNode.Attributes["count"].Value);
					// Delays are stored as game loops so SpawnPoint can add them straight to
					// m_nextSpawnLoop.
					wave.m_spawnDelayLoops = FixedPoint.Parse(spawnWaveNode.Attributes["spawnDelay"].Value).ToGameLoops();
					wave.m_waveDelayLoops = FixedPoint.Parse(spawnWaveNode.Attributes["waveDelay"].Value).ToGameLoops();
					wave.m_swarmPattern = spawnWaveNode.Attributes["swarmPattern"].Value;
					nights[nightIndex].m_waves.Add(wave);
				}
			}
		}
		return data;
	}
}
