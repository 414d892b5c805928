/*
 * Runs the game across scenes. Awake builds the level table and reads the saved settings, and
 * Start applies them and loads the first scene. Each LoadLevel clears the old level and asks Unity
 * for the new scene; OnSceneLoaded then resets the day state, initializes the Level and begins day
 * 1. Update turns scaled frame time into fixed game loops, and each loop drives spawn points,
 * units, the player's jobs and casting abilities. A loop ends the level when the cake dies, or
 * turns night into day once every spawn point is done and no enemy remains; both pause flags and
 * the game speed meet in Time.timeScale.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public enum RunMode
{
	debug,
	alpha,
	eventDemo,
	stageDemo,
	standalone,
	freeDemo,
	steam
}

public enum PlatformType
{
	desktop,
	mobile
}

public enum DebugOrRelease
{
	debug,
	release
}

// The game's core, kept across scenes: levels, the game loop, days and nights, pauses and settings.
public class GameSystem : MonoBehaviour
{
	public RunMode m_runMode = RunMode.standalone;
	public DebugOrRelease m_debugOrRelease = DebugOrRelease.release;
	public bool m_debuggingEnabled;
	public bool m_useLiveLeaderboardInDemoMode;
	public DebugSettings m_debugSettings = new DebugSettings();
	public GameSettings m_gameSettings = new GameSettings();

	public string m_buildID = string.Empty;
	public int m_latestPatcherBuildID;
	public string m_latestGameBuildID = string.Empty;
	public bool m_forcePatcherDownload;

	public List<LevelData> m_levels = new List<LevelData>();
	public List<LevelData> m_freeDemoLevelList = new List<LevelData>();
	public LevelData m_worldMapLevel;
	public LevelData m_splashScreenLevel;
	public LevelData m_defaultStartupLevel;
	public List<string> m_tutorialLevels = new List<string>();
	public List<string> m_demoLevels = new List<string>();
	public string m_stageDemoLevel;

	public bool m_cancelCommandEnabled = true;
	public bool m_abilitiesEnabled = true;
	/// <summary>
	/// OnSceneLoaded clears it at each level start, and EndLevel reads it to choose victory level 1
	/// over the maximum.
	/// </summary>
	public bool m_cakeTouched;					// An enemy reached the cake this level
	/// <summary>
	/// Abilities in mid-cast: GameLoop calls CastThink on each, and TransitionToDay interrupts
	/// them; AbilityCastStart keeps out duplicates.
	/// </summary>
	public List<AbilCommand> m_abilitiesBeingCast = new List<AbilCommand>();

	/// <summary>
	/// Levels by id, built in Awake from m_levels; a later entry with the same id replaces an
	/// earlier one.
	/// </summary>
	public Dictionary<string, LevelData> m_levelData { get; private set; }
	public string m_activeLevelID { get; private set; }
	public bool m_endless { get; private set; }
	public bool m_levelLoaded { get; private set; }
	public bool m_levelEnded { get; private set; }
	public int m_victoryLevel { get; private set; }
	public int m_gameLoop { get; private set; }
	public int m_currentDay { get; private set; }
	public bool m_isDay { get; private set; }
	/// <summary>
	/// While set, GameLoop neither advances m_gameLoop nor runs the simulation, but it still calls
	/// the level script's Think; unlike the other two pauses it leaves Time.timeScale alone.
	/// </summary>
	public bool m_specialTutorialPause { get; private set; }

	private static GameSystem m_instance;
	/// <summary>
	/// A scene asked for before the game system's scene loaded; Start loads it and clears it, and
	/// null falls back to the splash screen.
	/// </summary>
	private static string s_sceneToLoad;
	/// <summary>
	/// IncludeFields lets System.Text.Json read and write public fields such as GameSettings' m_
	/// members, which it otherwise skips.
	/// </summary>
	private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { IncludeFields = true };

	private bool m_paused;
	private bool m_hiddenPause;
	private float m_gameSpeed = 1f;
	/// <summary>
	/// Scaled time not yet spent on game loops, carried from frame to frame so the loop rate holds
	/// at any frame rate.
	/// </summary>
	private float m_loopTime;

	public static GameSystem Get()
	{
		return m_instance;
	}

	// Loads the game system's scene; once it is up it loads sceneName.
	public static void LoadGameSystem(string sceneName)
	{
		// Static, so it outlives the scene change and the new GameSystem's Start can read it.
		s_sceneToLoad = sceneName;
		SceneManager.LoadScene(GameConstants.C_GAME_SYSTEM_SCENE);
	}

	public static PlatformType GetPlatformType()
	{
		return Application.isMobilePlatform ? PlatformType.mobile : PlatformType.desktop;
	}

	void Awake()
	{
		// Level.Get, Player.Get and the rest find the game system through this instance;
		// DontDestroyOnLoad keeps it alive through later scene loads.
		m_instance = this;
		DontDestroyOnLoad(gameObject);

		m_activeLevelID = string.Empty;
		m_levelData = new Dictionary<string, LevelData>();
		for (int i = 0; i < m_levels.Count; i++)
			m_levelData[m_levels[i].m_id] = m_levels[i];

		string settingsPath = Path.Combine(Application.persistentDataPath, GameConstants.C_SETTINGS_FILE);
		// Without a saved file the GameSettings defaults stay in place.
		if (File.Exists(settingsPath))
			m_gameSettings = JsonSerializer.Deserialize<GameSettings>(File.ReadAllText(settingsPath), s_jsonOptions);
		PlayerProgress.Load();

		// Removed again in OnDestroy so a destroyed instance is not called on later loads.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void Start()
	{
		QualitySettings.SetQualityLevel(m_gameSettings.m_qualityLevel, true);
		AudioMixer mixer = AudioEngine.Get().m_masterMixer;
		// A sound that is switched off is sent as 0 percent, whatever its volume slider says;
		// music is handled the same way on the next line.
		mixer.SetFloat("PlayerFXVolumeSetting", Util.PercentToDB(m_gameSettings.m_sfxOn ? m_gameSettings.m_sfxVolume : 0f));
		mixer.SetFloat("PlayerMusicVolumeSetting", Util.PercentToDB(m_gameSettings.m_musicOn ? m_gameSettings.m_musicVolume : 0f));

		// A requested scene wins; otherwise the splash screen's id is used.
		string firstScene = s_sceneToLoad ?? m_splashScreenLevel.m_id;
		s_sceneToLoad = null;
		LoadLevel(firstScene, false, true, false, false);
	}

	#region Levels

	// The last two flags are passed false by every caller; nothing reads them.
	public void LoadLevel(string levelID, bool endless, bool showLoadingPanel, bool fromResumeSave, bool playback)
	{
		// Level.Get still returns the old level here, because the new scene loads later; its
		// script is cleaned up only if that level finished loading.
		if (m_levelLoaded && Level.Get().m_levelScript != null)
			Level.Get().m_levelScript.Cleanup();

		// Cleared before the load so that Update runs no game loops until OnSceneLoaded sets it
		// again.
		m_levelLoaded = false;
		m_levelEnded = false;
		m_abilitiesBeingCast.Clear();
		m_specialTutorialPause = false;
		Player.Get().Clear();
		UnitSystem.Get().Clear();
		RadialMenu.Get().Close();

		m_activeLevelID = levelID;
		m_endless = endless;
		if (showLoadingPanel)
			UISystem.Get().m_loadingPanel.FadeIn();

		// The level id is the scene name. Unity completes the load later, and OnSceneLoaded picks
		// up from there.
		SceneManager.LoadScene(levelID);
		// Reapplies the current pause and speed flags to the time scale.
		UpdateTimeScale();
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		UISystem uiSystem = UISystem.Get();
		Level level = Level.Get();
		// The level panel shows only in scenes with a Level, and scenes without one stop here.
		uiSystem.m_levelPanel.SetVisible(level);
		if (!level)
			return;

		uiSystem.m_victoryDefeatPanel.SetVisible(false);
		uiSystem.m_postLevelSurveyPanel.SetVisible(false);
		uiSystem.m_buildingPanel.SetCakeButtonVisible(true);

		// A fresh level starts on day 1 at loop 0 with victory level 0 until EndLevel sets it.
		m_currentDay = 1;
		m_isDay = true;
		m_gameLoop = 0;
		m_loopTime = 0f;
		m_victoryLevel = 0;
		m_cakeTouched = false;
		m_cancelCommandEnabled = true;
		m_abilitiesEnabled = true;
		DataCollection.Get().Reset(level.m_dayCount);

		// Initialize reads m_endless, set in LoadLevel, to choose between normal and endless spawn
		// nights, and it resets the player's stock.
		level.Initialize();
		m_levelLoaded = true;
		PlayerProgress.SetLastLevel(m_activeLevelID);
		// BeginDay comes after Initialize so the first day's flour is added to the starting stock
		// rather than overwritten by it.
		BeginDay();
		uiSystem.m_loadingPanel.FadeOut();
	}

	public void ResetLevel()
	{
		// Reloads the same scene and keeps its endless flag.
		LoadLevel(m_activeLevelID, m_endless, true, false, false);
	}

	public void StartEndlessChallenge()
	{
		LoadLevel(m_activeLevelID, true, true, false, false);
	}

	public void NextLevel()
	{
		// IndexOf gives -1 when the level is not in the list.
		int tutorialIndex = m_tutorialLevels.IndexOf(m_activeLevelID);
		int demoIndex = m_demoLevels.IndexOf(m_activeLevelID);

		// A tutorial goes on to the next tutorial, and in the event demo a demo level goes on to
		// the next demo level; anything else, including the last of either list, returns to the
		// world map. For example, with tutorials [T1, T2], T1 loads T2 and T2 loads the map.
		if (tutorialIndex >= 0 && tutorialIndex + 1 < m_tutorialLevels.Count)
			LoadLevel(m_tutorialLevels[tutorialIndex + 1], false, true, false, false);
		else if (m_runMode == RunMode.eventDemo && demoIndex >= 0 && demoIndex + 1 < m_demoLevels.Count)
			LoadLevel(m_demoLevels[demoIndex + 1], false, true, false, false);
		else
			LoadLevel(m_worldMapLevel.m_id, false, true, false, false);
	}

	public void ResetDemo()
	{
		PlayerProgress.Reset();
		LoadLevel(m_splashScreenLevel.m_id, false, true, false, false);
	}

	private void EndLevel(bool victory)
	{
		m_levelEnded = true;
		// Defeat is 0, a win with the cake touched is 1, and a clean win is C_MAX_VIC_LEVEL (2).
		m_victoryLevel = !victory ? 0 : (m_cakeTouched ? 1 : GameConstants.C_MAX_VIC_LEVEL);
		if (victory)
			PlayerProgress.SetVictoryLevelForLevel(m_activeLevelID, m_victoryLevel, Level.Get().m_tutorialLevel);

		Player.Get().CancelPlacement();
		RadialMenu.Get().Close();
		UISystem uiSystem = UISystem.Get();
		uiSystem.m_victoryDefeatPanel.ShowVictoryDefeatPanel(victory);
		uiSystem.m_postLevelSurveyPanel.SetVisible(true);
	}

	#endregion

	#region Game loop, days and nights

	void Update()
	{
		// Runs every frame, whether or not a level is loaded.
		DataQuerySystem.Get().FrameUpdate();

		if (!m_levelLoaded)
			return;

		// 16 game loops a second of scaled time
		float loopTime = 1f / GameConstants.C_GAME_LOOPS_PER_SECOND;
		m_loopTime += Time.deltaTime;
		// Time.deltaTime is scaled, so a time scale of 0 runs no loops and a speed of 2 runs twice
		// as many. A long frame runs several loops: 0.15 s plus 0.02 s carried gives 0.17 s, two
		// loops use 0.125 s and 0.045 s carries over. Once the level ends, no more loops run.
		while (m_loopTime >= loopTime && !m_levelEnded)
		{
			m_loopTime -= loopTime;
			GameLoop();
		}

		// Per-frame work runs after the loops, whatever the speed.
		Level.Get().FrameUpdate();
		UISystem.Get().m_tutorialPanel.FrameUpdate();
		Player.Get().FrameUpdate();
	}

	private void GameLoop()
	{
		Level level = Level.Get();
		UnitSystem unitSystem = UnitSystem.Get();

		// The tutorial's pause holds the game still but for the tutorial, which waits on the player meanwhile.
		if (!m_specialTutorialPause)
			m_gameLoop++;
		if (level.m_levelScript != null)
			level.m_levelScript.Think();
		if (m_specialTutorialPause)
			return;

		// Spawn points tick only at night.
		if (!m_isDay)
		{
			for (int i = 0; i < level.m_spawnPoints.Count; i++)
				level.m_spawnPoints[i].Think(m_gameLoop);
		}

		unitSystem.Think();
		Player.Get().Think();

		// Iterates over a copy, so casts that start or complete during the loop through
		// AbilityCastStart or AbilityCastComplete don't disturb it.
		List<AbilCommand> casting = new List<AbilCommand>(m_abilitiesBeingCast);
		for (int i = 0; i < casting.Count; i++)
			casting[i].CastThink();

		StructureUnit cake = unitSystem.m_cakeUnit;
		// A dead cake means defeat unless the debug setting keeps it invulnerable; returning here
		// stops any day transition in the same loop.
		if (cake && cake.m_currentHP <= 0 && !m_debugSettings.m_cakeInvulnerable)
		{
			EndLevel(false);
			return;
		}

		// The night ends only when no enemy is active and each spawn point has played out its
		// night.
		if (!m_isDay && unitSystem.m_activeEnemyUnits.Count == 0 && level.m_spawnPoints.TrueForAll(s => s.m_nightFinished))
			TransitionToDay();
	}

	// The Ready button: the night of the current day begins.
	public void StartNight()
	{
		// Ignored unless a level is loaded and still running, it is day, and the cake retrieval is
		// complete.
		if (!m_levelLoaded || m_levelEnded || !m_isDay || !Level.Get().m_cakeRetrievalComplete)
			return;

		m_isDay = false;
		Level level = Level.Get();
		for (int i = 0; i < level.m_spawnPoints.Count; i++)
			level.m_spawnPoints[i].BeginNight(m_currentDay - 1, m_gameLoop);

		ForEachAbility(a => a.TransitionToNight());
	}

	private void TransitionToDay()
	{
		// Casts are interrupted over a copy for the same reason as in GameLoop.
		List<AbilCommand> casting = new List<AbilCommand>(m_abilitiesBeingCast);
		for (int i = 0; i < casting.Count; i++)
			casting[i].TransitionToDayCastInterruption();
		ForEachAbility(a => a.TransitionToDay());

		// A normal level ends in victory after the night of its last day; with m_dayCount 3 that
		// is after night index 2. Endless levels never end here.
		if (!m_endless && m_currentDay >= Level.Get().m_dayCount)
		{
			EndLevel(true);
			return;
		}

		m_currentDay++;
		DataCollection.Get().EnsureDay(m_currentDay);
		BeginDay();
	}

	// A day begins: its flour, the spawn preview of the coming night, and the level script's turn.
	private void BeginDay()
	{
		Level level = Level.Get();
		m_isDay = true;
		// Flour is the gold part of Resources: GoldForDay(m_currentDay) is added to the stock.
		Player.Get().AddResources(new Resources(0, level.GoldForDay(m_currentDay), 0));

		SpawnPreviewPanel spawnPreview = UISystem.Get().m_spawnPreviewPanel;
		spawnPreview.ClearWaveData();
		for (int i = 0; i < level.m_spawnPoints.Count; i++)
			spawnPreview.AddWaveData(level.m_spawnPoints[i].NightAt(m_currentDay - 1));
		spawnPreview.UpdateWaveLabel(m_currentDay);

		if (level.m_levelScript != null)
			level.m_levelScript.TransitionToDay();
	}

	private void ForEachAbility(System.Action<AbilCommand> action)
	{
		// Every ability of every active structure, in list order.
		List<StructureUnit> structures = UnitSystem.Get().m_activeStructureUnits;
		for (int i = 0; i < structures.Count; i++)
		{
			for (int j = 0; j < structures[i].m_abilities.Length; j++)
				action(structures[i].m_abilities[j]);
		}
	}

	public void AbilityCastStart(AbilCommand abil)
	{
		// Starting a cast that is already listed adds no second entry.
		if (!m_abilitiesBeingCast.Contains(abil))
			m_abilitiesBeingCast.Add(abil);
	}

	public void AbilityCastComplete(AbilCommand abil)
	{
		m_abilitiesBeingCast.Remove(abil);
	}

	#endregion

	#region Pause and speed

	public void SetPaused(bool paused)
	{
		m_paused = paused;
		UpdateTimeScale();
	}

	public void SetHiddenPause(bool paused)
	{
		m_hiddenPause = paused;
		UpdateTimeScale();
	}

	public void SetTutorialPause(bool paused)
	{
		// GameLoop reads this flag directly; Time.timeScale is left as it is.
		m_specialTutorialPause = paused;
	}

	public void SetGameSpeed(float speed)
	{
		m_gameSpeed = speed;
		UpdateTimeScale();
	}

	private void UpdateTimeScale()
	{
		// Either pause stops time. Releasing one while the other holds keeps the scale at 0, and
		// the speed returns only when both are clear.
		Time.timeScale = (m_paused || m_hiddenPause) ? 0f : m_gameSpeed;
	}

	#endregion

	#region Settings and saves

	public List<Resolution> ResolutionsList()
	{
		List<Resolution> resolutions = new List<Resolution>();
		foreach (Resolution resolution in Screen.resolutions)
		{
			// Screen.resolutions can list one size several times, for example at several refresh
			// rates, so only the first of each width and height is kept.
			if (!resolutions.Exists(r => r.width == resolution.width && r.height == resolution.height))
				resolutions.Add(resolution);
		}
		return resolutions;
	}

	public void WriteGameSettingsToDisk()
	{
		File.WriteAllText(Path.Combine(Application.persistentDataPath, GameConstants.C_SETTINGS_FILE), JsonSerializer.Serialize(m_gameSettings, s_jsonOptions));
	}

	// The level being played, its day and the player's stock.
	public void WriteResumeSaveToDisk()
	{
		// Outside a loaded level nothing is written, and any older resume file stays.
		if (!m_levelLoaded)
			return;

		Dictionary<string, object> save = new Dictionary<string, object>();
		save["level"] = m_activeLevelID;
		save["day"] = m_currentDay;
		// Serialized with s_jsonOptions, so public fields of the stock are written as well.
		save["resources"] = Player.Get().m_resources;
		File.WriteAllText(Path.Combine(Application.persistentDataPath, GameConstants.C_RESUME_FILE), JsonSerializer.Serialize(save, s_jsonOptions));
	}

	#endregion
}
