// Stand-in for Unity's scene management: scenes are built in code by registered builders (not Unity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene
{
    internal Scene(string name) => this.name = name;
    public string name { get; }
    // The scene's own roots; DontDestroyOnLoad objects are not part of it.
    public GameObject[] GetRootGameObjects() => Host.Roots.Where(g => !g.keep).ToArray();
}

public static class SceneManager
{
    static readonly Dictionary<string, Action> builders = new();
    static string active = "", pending;

    public static event Action<Scene, LoadSceneMode> sceneLoaded;

    // Stand-in: what loading the scene named `name` creates.
    public static void RegisterScene(string name, Action builder) => builders[name] = builder;

    public static Scene GetActiveScene() => new(active);

    // Done at the start of the next Host.RunFrame, as Unity loads in the next frame.
    public static void LoadScene(string sceneName)
    {
        // An unregistered name throws here; Unity instead logs an error and loads nothing.
        if (sceneName == null || !builders.ContainsKey(sceneName))
            throw new ArgumentException("Scene '" + sceneName + "' cannot be loaded: no builder is registered for it (SceneManager.RegisterScene).");
        pending = sceneName;
    }

    internal static void LoadPending()
    {
        if (pending == null) return;
        var name = pending;
        pending = null;
        foreach (var g in Host.Roots) if (!g.keep) Host.Kill(g);
        active = name;
        builders[name]();
        try { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
        catch (Exception e) { Host.Report(e); }
    }

    internal static void Reset() { active = ""; pending = null; sceneLoaded = null; }
}
