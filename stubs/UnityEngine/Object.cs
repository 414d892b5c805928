// Stand-in for Unity's UnityEngine.Object, its asset types, attributes and Instantiate cloning (not Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine;

public class Object
{
    static int lastId;
    readonly int id = ++lastId;
    internal string objName = "";
    internal bool destroyed;

    // A component's name is its GameObject's.
    public string name
    {
        get => this is Component c && c.go is not null ? c.go.objName : objName;
        set { if (this is Component c && c.go is not null) c.go.objName = value; else objName = value; }
    }

    public int GetInstanceID() => id;
    public override string ToString() => name;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
    public override int GetHashCode() => id;

    public static implicit operator bool(Object exists) => exists is not null && !exists.destroyed;
    public static bool operator ==(Object x, Object y) => x ? ReferenceEquals(x, y) : !y;
    public static bool operator !=(Object x, Object y) => !(x == y);

    public static void Destroy(Object obj) { if (obj) Host.Defer(obj); }
    public static void DestroyImmediate(Object obj) => Host.Kill(obj);

    public static void DontDestroyOnLoad(Object target)
    {
        if ((target as GameObject ?? (target as Component)?.go) is GameObject go && go) go.rt.root.go.keep = true;
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

    // Live scene objects that are active in hierarchy; components whether enabled or not.
    public static Object[] FindObjectsOfType(Type type)
    {
        var found = new List<Object>();
        foreach (var g in Host.all.ToArray())
        {
            if (!g.activeInHierarchy) continue;
            if (type.IsInstanceOfType(g)) found.Add(g);
            found.AddRange(g.comps.Where(type.IsInstanceOfType));
        }
        return found.ToArray();
    }
    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type) => Woken((ScriptableObject)Activator.CreateInstance(type, true));
    internal static ScriptableObject Woken(ScriptableObject so) { Host.Send(so, "Awake"); Host.Send(so, "OnEnable"); return so; }
}

public sealed class Sprite : Object { }
public class Texture : Object { }
public sealed class Texture2D : Texture { }
public sealed class Font : Object { }
public sealed class AnimationClip : Object { public float length { get; set; } }

public class TextAsset : Object
{
    readonly byte[] data;
    public TextAsset() : this("") { }
    public TextAsset(string text) => data = Encoding.UTF8.GetBytes(text ?? "");
    internal TextAsset(byte[] bytes) => data = bytes;
    public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    public byte[] bytes => (byte[])data.Clone();
}

public class PropertyAttribute : Attribute { }
public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) => this.tooltip = tooltip; }
public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) => this.header = header; }
public sealed class SerializeField : Attribute { }
public sealed class HideInInspector : Attribute { }

// Instantiate: copies what Unity would serialize, remapping references inside the cloned hierarchy.
static class Cloner
{
    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static Object Clone(Object original, Transform parent)
    {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var src = original as GameObject ?? (original as Component)?.go;
        if (src is null)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy is ScriptableObject so ? ScriptableObject.Woken(so) : copy;
        }
        var root = CloneTree(src, map);
        root.name = src.name + "(Clone)";
        foreach (var pair in map.ToArray())
            if (pair.Key is Component c && c is not Transform) CopyFields(c, pair.Value, map, 0);
        if (parent is null) root.rt.localPosition = src.rt.position;
        else root.rt.SetParent(parent, false);
        root.SetActive(src.activeSelf);
        return (Object)map[original];
    }

    // Built inactive so nothing wakes before every field is in place.
    static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
    {
        var go = new GameObject(src.name) { active = false };
        map[src] = go;
        map[src.rt] = go.rt;
        go.rt.localPosition = src.rt.localPosition;
        go.rt.localScale = src.rt.localScale;
        go.rt.localEulerAngles = src.rt.localEulerAngles;
        go.rt.sizeDelta = src.rt.sizeDelta;
        foreach (var c in src.comps)
            if (c is not Transform) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
        foreach (var child in src.rt.kids)
        {
            var k = CloneTree(child.go, map);
            k.rt.SetParent(go.rt, false);
            k.active = child.go.active;
        }
        return go;
    }

    static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
    {
        foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
    }

    static object Copy(object v, Dictionary<object, object> map, int depth)
    {
        // A null field whose type is a [Serializable] class stays null in the clone; Unity's
        // serializer cannot hold null for such classes and gives the clone a new default instance
        // instead.
        if (v is null || v is string || v.GetType().IsValueType) return v;
        if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
        var t = v.GetType();
        if (v is Array a)
        {
            var n = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
            return n;
        }
        if (IsList(t))
        {
            var n = (IList)Activator.CreateInstance(t);
            foreach (var e in (IList)v) n.Add(Copy(e, map, depth));
            return n;
        }
        if (depth >= 10) return null; // Unity's serialization depth limit
        var c = t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        CopyFields(v, c, map, depth + 1);
        return c;
    }

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    static bool Serializable(Type t) =>
        t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
        || (t.IsArray ? Serializable(t.GetElementType())
        : IsList(t) ? Serializable(t.GetGenericArguments()[0])
        : t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
          && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t));

    // Game types: public or [SerializeField] fields. Stand-in types: all their state,
    // except the bookkeeping of Object, Component, MonoBehaviour and Transform.
    static FieldInfo[] Fields(Type type)
    {
        if (fieldCache.TryGetValue(type, out var cached)) return cached;
        var list = new List<FieldInfo>();
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
        {
            bool ours = t.Assembly == typeof(Object).Assembly;
            if (ours && (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || typeof(Transform).IsAssignableFrom(t))) continue;
            foreach (var f in t.GetFields(Declared))
                if (!f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)
                    && (ours || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))))
                    list.Add(f);
        }
        return fieldCache[type] = list.ToArray();
    }
}
