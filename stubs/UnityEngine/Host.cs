// Stand-in for Unity's player loop: frames, life-cycle messages, deferred destroys, prefab building (not Unity).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static partial class Host
{
    internal static readonly List<GameObject> all = new();
    internal static readonly List<MonoBehaviour> behaviours = new();
    static readonly List<Object> doomed = new();
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();

    public static bool inFrame { get; private set; }

    public static IEnumerable<GameObject> Roots => all.Where(g => !g.destroyed && !g.asset && g.rt.up is null).ToArray();

    public static void RunFrame(float seconds)
    {
        SceneManager.LoadPending();
        Time.Advance(seconds);
        inFrame = true;
        try
        {
            var list = behaviours.ToArray();
            foreach (var b in list) if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in list) if (b.started && Runs(b)) Send(b, "Update");
            StepRoutines(false);
            foreach (var b in behaviours.ToArray()) if (b.started && Runs(b)) Send(b, "LateUpdate");
            StepRoutines(true);
            while (doomed.Count > 0)
            {
                var now = doomed.ToArray();
                doomed.Clear();
                foreach (var o in now) Kill(o);
            }
        }
        finally
        {
            inFrame = false;
            all.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }
    }

    public static void Run(float seconds, float step = 1f / 30f)
    {
        if (step <= 0) throw new ArgumentOutOfRangeException(nameof(step));
        for (double t = 0; seconds - t > step * 1e-3 && !Application.quitRequested;)
        {
            float dt = (float)Math.Min(step, seconds - t);
            RunFrame(dt);
            t += dt;
        }
    }

    public static void Clear()
    {
        foreach (var g in all.ToArray()) if (g.rt.up is null) Kill(g);
        all.Clear(); behaviours.Clear(); doomed.Clear(); routines.Clear();
        SceneManager.Reset(); Time.Reset(); Input.Reset(); Application.Reset(); Screen.Reset(); QualitySettings.Reset();
    }

    public static void MarkAsset(GameObject go)
    {
        bool was = go.activeInHierarchy;
        go.asset = true;
        Changed(go, was);
    }

    public static bool IsAsset(GameObject go)
    {
        for (Transform t = go.rt; t is not null; t = t.up) if (t.go.asset) return true;
        return false;
    }

    // Builds a component the way a saved prefab arrives: a null public field of a control or uGUI type points at
    // an enclosing object (the parent given, or one being built above it) of exactly that type, else gets a child
    // holding a new component, filled in turn; a field of the component's own type stays null.
    public static T Build<T>(string name, Type controlBase, bool asset = false, Component parent = null) where T : Component
    {
        var go = new GameObject(name) { active = false };
        var c = go.AddComponent<T>();
        var chain = new List<Component>();
        if (parent != null) chain.Add(parent);
        Fill(c, controlBase, chain);
        if (asset) { MarkAsset(go); go.SetActive(true); }
        return c;
    }

    static void Fill(Component c, Type controlBase, List<Component> chain)
    {
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var t = f.FieldType;
            bool wanted = controlBase?.IsAssignableFrom(t) == true || typeof(UI.Graphic).IsAssignableFrom(t)
                || typeof(UI.Selectable).IsAssignableFrom(t) || t == typeof(UI.CanvasScaler);
            if (!wanted || !t.IsClass || t.IsAbstract || f.GetValue(c) != null || t == c.GetType()) continue;
            var outer = chain.LastOrDefault(o => o.GetType() == t);
            if (outer != null) { f.SetValue(c, outer); continue; }
            var child = new GameObject(f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name);
            child.rt.SetParent(c.go.rt, false);
            var k = child.AddComponent(t);
            f.SetValue(c, k);
            chain.Add(c);
            Fill(k, controlBase, chain);
            chain.RemoveAt(chain.Count - 1);
        }
    }

    static bool Runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy;

    // Calls a message found by name (public or not, most derived first); logs what it throws.
    internal static void Send(Object target, string message)
    {
        var type = target.GetType();
        if (!messages.TryGetValue((type, message), out var m))
        {
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[(type, message)] = m;
        }
        if (m == null) return;
        // Any message that returns an IEnumerator is run as a coroutine here, Awake and Update
        // included, whereas Unity runs only Start and some event messages that way and reports an
        // error for Update.
        try { if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null) is System.Collections.IEnumerator e) ((MonoBehaviour)target).StartCoroutine(e); }
        catch (Exception e) { Report(e); }
    }

    /// <summary>
    /// Exceptions go to the standard error stream here rather than to Unity's console.
    /// </summary>
    internal static void Report(Exception e) => Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);

    // After an object's activeSelf, parent or asset mark changed: wake or put to sleep what entered or left.
    internal static void Changed(GameObject go, bool was)
    {
        bool now = go.activeInHierarchy;
        if (!was && now) Activate(go);
        else if (was && !now) Deactivate(go);
    }

    static void Activate(GameObject go)
    {
        foreach (var c in go.comps.ToArray())
            if (!go.activeInHierarchy) return; else if (c is MonoBehaviour b) Wake(b);
        foreach (var k in go.rt.kids.ToArray()) if (k.go.activeInHierarchy) Activate(k.go);
    }

    static void Deactivate(GameObject go)
    {
        foreach (var c in go.Tree(true).ToArray())
            if (c is MonoBehaviour b) { StopRoutines(b); Sleep(b); }
    }

    internal static void Wake(MonoBehaviour b)
    {
        if (b.destroyed) return;
        if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
        if (b.enabled && !b.onEnabled && !b.destroyed && b.go.activeInHierarchy) { b.onEnabled = true; Send(b, "OnEnable"); }
    }

    internal static void Sleep(MonoBehaviour b)
    {
        if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
    }

    internal static void Defer(Object o) { if (!doomed.Contains(o)) doomed.Add(o); }

    // Destroys at once: OnDisable, OnDestroy (if awoken), marked destroyed, detached.
    internal static void Kill(Object o)
    {
        if (!o) return;
        switch (o)
        {
            case GameObject go:
                Deactivate(go);
                var cs = go.Tree(true).ToArray();
                foreach (var c in cs) if (c is MonoBehaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
                go.rt.up?.kids.Remove(go.rt);
                go.rt.up = null;
                foreach (var c in cs) { c.destroyed = true; if (c is Transform t) t.go.destroyed = true; }
                break;
            case Transform:
                Debug.LogError("Destroying the transform component is not permitted; destroy its GameObject instead.");
                break;
            case Component c:
                if (c is MonoBehaviour mb) { StopRoutines(mb); Sleep(mb); if (mb.awoken) Send(mb, "OnDestroy"); }
                c.destroyed = true;
                c.go.comps.Remove(c);
                break;
            default:
                if (o is ScriptableObject) { Send(o, "OnDisable"); Send(o, "OnDestroy"); }
                o.destroyed = true;
                break;
        }
    }
}
