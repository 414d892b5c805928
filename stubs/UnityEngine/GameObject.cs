// Stand-in for Unity's GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform (not Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new();
    internal readonly RectTransform rt;
    internal bool active = true, keep, asset;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name)
    {
        objName = name;
        // Every object here gets a RectTransform, even outside UI, where Unity gives a plain
        // Transform.
        rt = (RectTransform)Attach(new RectTransform());
        Host.all.Add(this);
    }
    public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

    public Transform transform => rt;
    public bool activeSelf => active;
    internal bool Chain => active && (rt.up is null || rt.up.go.Chain);
    public bool activeInHierarchy => !destroyed && Chain && !Host.IsAsset(this);

    public void SetActive(bool value)
    {
        if (destroyed || active == value) return;
        bool was = activeInHierarchy;
        active = value;
        Host.Changed(this, was);
    }

    internal Component Attach(Component c)
    {
        c.go = this;
        comps.Add(c);
        if (c is MonoBehaviour b) Host.behaviours.Add(b);
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type componentType)
    {
        if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || typeof(Transform).IsAssignableFrom(componentType))
            throw new ArgumentException("AddComponent: cannot add a " + componentType.Name);
        var c = Attach((Component)Activator.CreateInstance(componentType, true));
        if (c is MonoBehaviour b && activeInHierarchy) Host.Wake(b);
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (var c in comps) if (c is T t) return t;
        return default;
    }
    public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => Tree(includeInactive).OfType<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).OfType<T>().ToArray();
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Tree(includeInactive).OfType<T>()); }
    public T GetComponentInParent<T>()
    {
        for (Transform t = rt; t is not null; t = t.up)
            if (t.go.Chain && t.go.GetComponent<T>() is T found) return found;
        return default;
    }

    // This object's components and its descendants', parent first.
    internal IEnumerable<Component> Tree(bool all) => all || Chain ? Sub(all) : Enumerable.Empty<Component>();
    IEnumerable<Component> Sub(bool all)
    {
        foreach (var c in comps.ToArray()) yield return c;
        foreach (var k in rt.kids.ToArray())
            if (all || k.go.active)
                foreach (var c in k.go.Sub(all)) yield return c;
    }
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go?.rt;

    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(Type type) => go.GetComponent(type);
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    bool on = true;
    public bool enabled
    {
        get => on;
        set
        {
            if (on == value) return;
            on = value;
            if (this is MonoBehaviour b && isActiveAndEnabled) Host.Wake(b);
            else if (this is MonoBehaviour s && !value) Host.Sleep(s);
        }
    }
    public bool isActiveAndEnabled => on && go is not null && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, onEnabled;

    public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
    public void StopCoroutine(Coroutine routine) => Host.EndRoutine(routine);
    public void StopAllCoroutines() => Host.StopRoutines(this);
    public static void print(object message) => Debug.Log(message);
}

// No rotation or scale maths: a world position is the parent's plus the local one.
public class Transform : Component, IEnumerable
{
    internal Transform up;
    internal readonly List<Transform> kids = new();

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Vector3 localEulerAngles { get; set; }
    public Vector3 position
    {
        get => up is null ? localPosition : up.position + localPosition;
        set => localPosition = up is null ? value : value - up.position;
    }

    public Transform parent { get => up; set => SetParent(value, true); }
    public Transform root => up is null ? this : up.root;
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

    public Transform Find(string name)
    {
        var t = this;
        foreach (var part in name.Split('/'))
            if ((t = t.kids.Find(k => k.name == part)) is null) return null;
        return t;
    }

    public void SetParent(Transform parent) => SetParent(parent, true);
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if (parent is not null && !parent) parent = null;
        if (ReferenceEquals(parent, up)) return;
        for (var a = parent; a is not null; a = a.up)
            if (ReferenceEquals(a, this)) { Debug.LogError("SetParent: a transform cannot be parented under itself or its children."); return; }
        bool was = go.activeInHierarchy;
        var world = position;
        up?.kids.Remove(this);
        up = parent;
        parent?.kids.Add(this);
        if (worldPositionStays) position = world;
        Host.Changed(go, was);
    }
}

// anchoredPosition is kept as the local position (anchors at the parent's pivot).
public sealed class RectTransform : Transform
{
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    public Vector2 sizeDelta { get; set; }
}
