/*
 * Holds the player's saved progress in memory as one ProgressData object and stores it as JSON.
 * Every setter that changes something rewrites the whole file at once. Data() loads the file
 * lazily, so any getter or setter works even before Load runs. The list-based unlocks go through
 * AddOnce, so they save only when an entry is new. Reset replaces everything with defaults and
 * saves that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

// The player's progress, kept in one file under persistentDataPath and written at each change.
public static class PlayerProgress
{
	/// <summary>
	/// Public fields with initialisers. System.Text.Json sets only the members present in the file,
	/// so any key missing from an older file keeps the default shown here.
	/// </summary>
	private class ProgressData
	{
		/// <summary>
		/// Maps a level ID to the best victory level reached; a level with no entry reads as 0.
		/// </summary>
		public Dictionary<string, int> victoryLevels = new Dictionary<string, int>();
		public List<string> tutorialLevelsWon = new List<string>();
		public bool seenWorldMapTutorial;
		public bool seenEndOfGamePopup;
		public bool hasChopped;
		public List<string> towerPagesUnlocked = new List<string>();
		public List<string> creepPagesUnlocked = new List<string>();
		public List<string> creepPagesViewed = new List<string>();
		public int almanacUses;
		public string lastLevel = string.Empty;
		public string userID = string.Empty;
	}

	/// <summary>
	/// IncludeFields is required because ProgressData uses fields, not properties, and
	/// System.Text.Json skips fields by default.
	/// </summary>
	private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { IncludeFields = true };
	private static ProgressData s_data;

	private static string FilePath()
	{
		return Path.Combine(Application.persistentDataPath, GameConstants.C_PROGRESS_FILE);
	}

	// Reads the file (called at boot); a missing file is a new player.
	public static void Load()
	{
		string path = FilePath();
		s_data = File.Exists(path) ? JsonSerializer.Deserialize<ProgressData>(File.ReadAllText(path), s_jsonOptions) : new ProgressData();
	}

	/// <summary>
	/// Every accessor goes through here, so the first access loads the file if Load was never
	/// called.
	/// </summary>
	private static ProgressData Data()
	{
		if (s_data == null)
			Load();
		return s_data;
	}

	private static void Save()
	{
		// Writes the whole object on every save; there is no partial update.
		File.WriteAllText(FilePath(), JsonSerializer.Serialize(Data(), s_jsonOptions));
	}

	public static void Reset()
	{
		s_data = new ProgressData();
		Save();
	}

	public static string GetUserID()
	{
		// An empty ID means none has been assigned yet. A GUID in "N" form (32 hex digits, no
		// hyphens) is made once and saved, so the same ID comes back in later sessions.
		if (Data().userID == string.Empty)
		{
			s_data.userID = Guid.NewGuid().ToString("N");
			Save();
		}
		return s_data.userID;
	}

	public static int GetVictoryLevelForLevel(string levelID)
	{
		int victoryLevel;
		return Data().victoryLevels.TryGetValue(levelID, out victoryLevel) ? victoryLevel : 0;
	}

	// Keeps the best victory level; a tutorial level won counts towards the tutorial's progress.
	public static void SetVictoryLevelForLevel(string levelID, int victoryLevel, bool tutorialLevel)
	{
		// Never lowers the stored value: with 2 stored, winning at 1 keeps 2. A tutorial level is
		// recorded only for a victory above 0, and only once.
		Data().victoryLevels[levelID] = Math.Max(victoryLevel, GetVictoryLevelForLevel(levelID));
		if (tutorialLevel && victoryLevel > 0 && !s_data.tutorialLevelsWon.Contains(levelID))
			s_data.tutorialLevelsWon.Add(levelID);
		Save();
	}

	// Levels won without a creep touching the cake.
	public static int GetNoTouchingCountForLevels(List<string> levelIDs)
	{
		int count = 0;
		for (int i = 0; i < levelIDs.Count; i++)
		{
			// Only levels at the maximum victory level count; a level never won reads as 0 and is
			// skipped.
			if (GetVictoryLevelForLevel(levelIDs[i]) >= GameConstants.C_MAX_VIC_LEVEL)
				count++;
		}
		return count;
	}

	public static int GetTutorialLevelsCompleted() { return Data().tutorialLevelsWon.Count; }

	public static void SetLastLevel(string levelID) { Data().lastLevel = levelID; Save(); }

	public static bool HasSeenWorldMapTutorial() { return Data().seenWorldMapTutorial; }
	public static void SetHasSeenWorldMapTutorial() { Data().seenWorldMapTutorial = true; Save(); }

	public static bool HasSeenEndOfGamePopup() { return Data().seenEndOfGamePopup; }
	public static void SetHasSeenEndOfGamePopup() { Data().seenEndOfGamePopup = true; Save(); }

	public static bool GetHasChopped() { return Data().hasChopped; }
	public static void SetHasChopped() { Data().hasChopped = true; Save(); }

	public static bool TowerPageUnlocked(string pageName) { return Data().towerPagesUnlocked.Contains(pageName); }
	public static void UnlockTowerPage(string pageName) { AddOnce(Data().towerPagesUnlocked, pageName); }

	public static bool CreepPageUnlocked(string pageName) { return Data().creepPagesUnlocked.Contains(pageName); }
	public static void UnlockCreepPage(string pageName) { AddOnce(Data().creepPagesUnlocked, pageName); }

	public static bool HasCreepPageBeenViewed(string pageName) { return Data().creepPagesViewed.Contains(pageName); }
	public static void SetCreepPageViewed(string pageName) { AddOnce(Data().creepPagesViewed, pageName); }

	public static void IncrementAlmanacUsage() { Data().almanacUses++; Save(); }

	/// <summary>
	/// Saves only when the name is new, so repeated unlock calls cost no file writes.
	/// </summary>
	private static void AddOnce(List<string> list, string name)
	{
		if (!list.Contains(name))
		{
			list.Add(name);
			Save();
		}
	}
}
