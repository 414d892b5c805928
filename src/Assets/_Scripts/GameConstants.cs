/// <summary>
/// Shared constants for the rest of the game: the game loop rate, the top victory level, the game
/// system's scene name, Resources paths, folders and files relative to the game's folder, file
/// names under persistentDataPath, and the build download request strings.
/// </summary>
public static class GameConstants
{
	/// <summary>
	/// GameSystem.Update runs this many game loops per second of scaled time, so one loop lasts
	/// 1/16 s = 0.0625 s.
	/// </summary>
	public const int C_GAME_LOOPS_PER_SECOND = 16;
	/// <summary>
	/// EndLevel gives this level to a win where the cake was never touched, 1 to a win where it
	/// was, and 0 to a defeat.
	/// </summary>
	public const int C_MAX_VIC_LEVEL = 2;		// No creep touched the cake

	public const string C_GAME_SYSTEM_SCENE = "GameSystem";

	// Resources paths
	public const string C_GAMESTRINGS_PATH = "GameStrings/";
	public const string C_GAMESTRINGS_FILE = "GameStrings";
	public const string C_SPAWN_DATA_PATH = "SpawnData/";

	// Paths relative to the game's folder; directories end with a separator
	public const string C_SPAWN_DATA_DIR = "Resources/SpawnData/";
	public const string C_SPAWN_DATA_EXT = ".xml";
	public const string C_TEMP_DIR = "Temp/";
	public const string C_EXTRACT_DIR = "Extract/";
	public const string C_BUILD_ZIP_FILE = "PatcherBuild.zip";
	public const string C_PATCHER_EXE_FILE_WIN = "Patcher.exe";
	public const string C_PATCHER_DEBUG_EXE_FILE_WIN = "PatcherDebug.exe";
	public const string C_PATCHER_DATA_DIR_WIN = "Patcher_Data/";
	public const string C_PATCHER_DEBUG_DATA_DIR_WIN = "PatcherDebug_Data/";

	// Files under Application.persistentDataPath
	public const string C_SETTINGS_FILE = "GameSettings.json";
	public const string C_PROGRESS_FILE = "PlayerProgress.json";
	public const string C_RESUME_FILE = "ResumeSave.json";

	// Build download request
	public const string C_DL_PW = "<request action=\"download\" />";
	public const string C_DL_BASE_64_KEY = "q2ZbW1bJ0m0VQm8k5Gv1Qk9wQmY3c1RzZ2hQZk1VcGs=";
}
