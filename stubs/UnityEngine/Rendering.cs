// Stand-in for Unity's renderers, Camera and Animator: they keep what is set, nothing is drawn (not Unity).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine;

public class Renderer : Component
{
    public bool enabled { get; set; } = true;
    public string sortingLayerName { get; set; } = "Default";
    public int sortingOrder { get; set; }
}

public sealed class SpriteRenderer : Renderer
{
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
    public bool flipX { get; set; }
}

public sealed class LineRenderer : Renderer
{
    Vector3[] points = { Vector3.zero, new Vector3(0, 0, 1) };
    public Color startColor { get; set; } = Color.white;
    public Color endColor { get; set; } = Color.white;
    public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
    public void SetPosition(int index, Vector3 position) => points[index] = position;
    public Vector3 GetPosition(int index) => points[index];
}

/// <summary>
/// Camera.main here takes any enabled camera, whatever its tag; Unity only returns a camera tagged
/// MainCamera.
/// </summary>
public sealed class Camera : Behaviour
{
    // The first enabled camera on a live object active in hierarchy.
    public static Camera main => Host.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<Camera>().FirstOrDefault(c => c.enabled);
    public float orthographicSize { get; set; } = 5f;
    public bool orthographic { get; set; }
    public int targetDisplay { get; set; }
}

public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

public class AnimatorControllerParameter
{
    public string name { get; set; }
    public AnimatorControllerParameterType type { get; set; }
}

public class RuntimeAnimatorController : Object
{
    AnimationClip[] clips = Array.Empty<AnimationClip>();
    AnimatorControllerParameter[] pars = Array.Empty<AnimatorControllerParameter>();
    public AnimationClip[] animationClips { get => clips; set => clips = value ?? Array.Empty<AnimationClip>(); }
    public AnimatorControllerParameter[] parameters { get => pars; set => pars = value ?? Array.Empty<AnimatorControllerParameter>(); }
}

public struct AnimatorStateInfo
{
    internal AnimatorStateInfo(int hash) => shortNameHash = hash;
    public int shortNameHash { get; }
}

public class Animator : Behaviour
{
    readonly Dictionary<string, object> values = new();
    int state;

    public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    public AnimatorControllerParameter[] parameters => runtimeAnimatorController ? runtimeAnimatorController.parameters : Array.Empty<AnimatorControllerParameter>();
    public int parameterCount => parameters.Length;
    public float speed { get; set; } = 1f;

    public void SetFloat(string name, float value) => values[name] = value;
    public void SetBool(string name, bool value) => values[name] = value;
    public void SetInteger(string name, int value) => values[name] = value;
    public void SetTrigger(string name) => values[name] = true;
    public void ResetTrigger(string name) => values[name] = false;
    public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;
    public bool GetBool(string name) => values.TryGetValue(name, out var v) && v is true;
    public int GetInteger(string name) => values.TryGetValue(name, out var v) && v is int i ? i : 0;

    public void Play(string stateName) => state = StringToHash(stateName);
    /// <summary>
    /// layerIndex is ignored, so every layer reports the last state given to Play; Unity keeps a
    /// separate state for each layer.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new(state);

    // FNV-1a over the UTF-8 bytes: the same number in every run.
    public static int StringToHash(string name)
    {
        // Unity computes this hash with CRC32, so these numbers differ from the ones Unity gives
        // for the same name.
        uint h = 2166136261;
        foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) h = (h ^ b) * 16777619;
        return unchecked((int)h);
    }
}
