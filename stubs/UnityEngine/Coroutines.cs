// Stand-in for Unity's coroutines and yield instructions (not Unity).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new();
    internal object wait;
    internal float until;
    internal int frame;
    internal bool done;
    internal Coroutine(MonoBehaviour owner) => this.owner = owner;
}

public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}

public class WaitForSecondsRealtime : CustomYieldInstruction
{
    readonly float until;
    /// <summary>
    /// The wait runs from construction, so a reused instance never waits again, while Unity starts
    /// the clock at the first check and resets it afterwards, so there it can be reused.
    /// </summary>
    public WaitForSecondsRealtime(float time) => until = Time.unscaledTime + time;
    public override bool keepWaiting => Time.unscaledTime < until;
}

public static partial class Host
{
    static readonly List<Coroutine> routines = new();

    internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null) throw new ArgumentNullException(nameof(routine));
        if (!owner.go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine(owner);
        co.stack.Push(routine);
        routines.Add(co);
        Advance(co);
        return co;
    }

    internal static void EndRoutine(Coroutine co)
    {
        if (co != null) { co.done = true; routines.Remove(co); }
    }

    internal static void StopRoutines(MonoBehaviour owner)
    {
        foreach (var co in routines.ToArray()) if (ReferenceEquals(co.owner, owner)) EndRoutine(co);
    }

    // Runs the routine to its next wait; a yielded IEnumerator (CustomYieldInstruction included) runs nested.
    static void Advance(Coroutine co)
    {
        while (!co.done)
        {
            var top = co.stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Report(e); EndRoutine(co); return; }
            if (co.done) return;
            if (!more)
            {
                co.stack.Pop();
                if (co.stack.Count == 0) EndRoutine(co);
                continue;
            }
            var y = top.Current;
            if (y is IEnumerator sub) { co.stack.Push(sub); continue; }
            // Any other yielded value, such as an AsyncOperation, only waits until a later frame
            // here, while Unity waits until that operation is done.
            co.wait = y;
            co.frame = Time.frameCount;
            if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
            return;
        }
    }

    // Resumes, at the earliest in the frame after the yield, those whose wait is over;
    // endOfFrame: those waiting for WaitForEndOfFrame.
    static void StepRoutines(bool endOfFrame)
    {
        foreach (var co in routines.ToArray())
        {
            if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
            if (!co.owner || !co.owner.go.activeInHierarchy) { EndRoutine(co); continue; }
            if (!endOfFrame && co.frame >= Time.frameCount) continue;
            if (co.wait is WaitForSeconds && Time.time < co.until) continue;
            if (co.wait is Coroutine other && !other.done) continue;
            Advance(co);
        }
    }
}
