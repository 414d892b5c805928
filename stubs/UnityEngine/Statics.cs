// Stand-in for Unity's Time, Screen, QualitySettings, Application, Input, Debug and Resources (not Unity).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

public static class Time
{
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; private set; }
    public static float realtimeSinceStartup => unscaledTime;

    internal static void Advance(float seconds)
    {
        unscaledTime += unscaledDeltaTime = seconds;
        time += deltaTime = seconds * timeScale;
        frameCount++;
    }

    internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1f; frameCount = 0; }
}

public static class Screen
{
    public static int width { get; private set; } = 1920;
    public static int height { get; private set; } = 1080;
    public static bool fullScreen { get; set; } = true;

    // As a monitor reports them, 1920x1080 twice at two refresh rates, then 4:3, 5:4 and 16:10 ones.
    public static Resolution[] resolutions => new[] { R(1280, 720, 60), R(1366, 768, 60), R(1600, 900, 60), R(1920, 1080, 60), R(1920, 1080, 144), R(2560, 1440, 60),
        R(1024, 768, 60), R(1280, 1024, 60), R(1680, 1050, 60) };
    public static Resolution currentResolution => R(width, height, 60);

    public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }

    static Resolution R(int w, int h, int hz) => new() { width = w, height = h, refreshRate = hz };
    internal static void Reset() => SetResolution(1920, 1080, true);
}

public static class QualitySettings
{
    static int level = 5;
    public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
    public static int GetQualityLevel() => level;
    public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, 5);
    internal static void Reset() => level = 5;
}

public static class Application
{
    public static bool quitRequested { get; private set; }
    public static bool isMobilePlatform { get; set; }
    /// <summary>
    /// Both names are fixed here, while Unity reads them from the player settings.
    /// </summary>
    public static string version => "1.0";
    public static string productName => "Game";

    /// <summary>
    /// This only sets quitRequested and keeps running; Unity shuts the player down.
    /// </summary>
    public static void Quit() => quitRequested = true;

    public static string persistentDataPath
    {
        get
        {
            var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", productName);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    internal static void Reset() => quitRequested = isMobilePlatform = false;
}

// State the host sets; a button's down/up flag holds for the frame after it was set.
public static class Input
{
    static readonly bool[] held = new bool[8];
    static readonly int[] downAt = new int[8], upAt = new int[8];
    static readonly Dictionary<string, float> axes = new();
    static Touch[] touchList = Array.Empty<Touch>();

    public static Touch[] touches { get => touchList; set => touchList = value ?? Array.Empty<Touch>(); }
    public static Vector3 mousePosition { get; set; }

    public static bool GetMouseButton(int button) => held[button];
    public static bool GetMouseButtonDown(int button) => downAt[button] == Time.frameCount;
    public static bool GetMouseButtonUp(int button) => upAt[button] == Time.frameCount;
    public static void SetMouseButton(int button, bool pressed)
    {
        if (held[button] != pressed) (pressed ? downAt : upAt)[button] = Time.frameCount + 1;
        held[button] = pressed;
    }

    /// <summary>
    /// An axis name that was never set gives 0 in this stub; Unity throws an ArgumentException for
    /// an axis that is not set up.
    /// </summary>
    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
    public static void SetAxis(string name, float value) => axes[name] = value;

    internal static void Reset()
    {
        Array.Clear(held); Array.Fill(downAt, -1); Array.Fill(upAt, -1); axes.Clear();
        touchList = Array.Empty<Touch>();
        mousePosition = default;
    }
    static Input() => Reset();
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
}

// Text assets from Resources/ beside the program.
public static class Resources
{
    static readonly string[] extensions = { ".txt", ".xml", ".csv", ".bytes", ".json" };

    public static Object Load(string path)
    {
        foreach (var ext in extensions)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
            if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
        return null;
    }

    /// <summary>
    /// Any T that TextAsset is not gives null, since only text files are read; Unity also loads
    /// sprites, prefabs and other asset types.
    /// </summary>
    public static T Load<T>(string path) where T : Object => Load(path) as T;
}
