/*
 * Boots the game the way a test needs it. Game clears the host, points the persistent data path at
 * a new temporary folder, registers the scenes for the run mode and queues the system scene. Level
 * builds on Game and loads one level; Run and Type pass through to the host clock and the command
 * interpreter.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does, in a fresh save folder, and plays it.
public static class Boot
{
	public static void Game(RunMode runMode = RunMode.standalone, string saveFolder = null, bool mobile = false)
	{
		Host.Clear();
		Application.isMobilePlatform = mobile;
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		saveFolder ??= Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(saveFolder);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
		Scenes.Register(runMode);
		SceneManager.LoadScene(GameConstants.C_GAME_SYSTEM_SCENE);
		// LoadScene only queues the scene, so frames must run before the system scene exists.
		Run(0.5f);
	}

	// Boots straight into a level.
	public static Level Level(string levelID, RunMode runMode = RunMode.standalone)
	{
		Game(runMode);
		GameSystem.Get().LoadLevel(levelID, false, true, false, false);
		Run(0.2f);
		return global::Level.Get();
	}

	public static void Run(float seconds)
	{
		Host.Run(seconds);
	}

	public static string Type(string line)
	{
		return Program.Execute(line);
	}
}
