// Replacement for the GoKit tween library: tweens of a Transform's position or scale, driven by the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a value linearly from where it is at the tween's first frame to the end over the duration; the start
/// handler runs on that first frame, the complete handler at the end.
/// </summary>
public class AbstractGoTween
{
    static readonly List<AbstractGoTween> running = new List<AbstractGoTween>();

    Transform target;
    Func<Transform, Vector3> get;
    Action<Transform, Vector3> set;
    Vector3 from, to;
    float duration, elapsed;
    bool started, relative;
    Action<AbstractGoTween> onStart, onComplete;

    internal AbstractGoTween(Transform target, float duration, Vector3 end, bool relative, Func<Transform, Vector3> get, Action<Transform, Vector3> set)
    {
        this.target = target; this.duration = duration; to = end; this.relative = relative; this.get = get; this.set = set;
        if (!Engine.frameHooks.Contains(Tick)) { running.Clear(); Engine.frameHooks.Add(Tick); }
        running.Add(this);
    }

    public AbstractGoTween setOnStartHandler(Action<AbstractGoTween> handler) { onStart = handler; return this; }
    public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> handler) { onComplete = handler; return this; }

    static void Tick()
    {
        foreach (AbstractGoTween t in running.ToArray())
        {
            if (t.target == null) { running.Remove(t); continue; }
            t.Advance();
        }
    }

    void Advance()
    {
        if (!started)
        {
            started = true;
            from = get(target);
            if (relative) to = from + to;
            if (onStart != null) onStart(this);
        }
        elapsed += Time.deltaTime;
        bool done = elapsed >= duration - 1e-4f;
        set(target, done ? to : Vector3.Lerp(from, to, elapsed / duration));
        if (!done) return;
        running.Remove(this);
        if (onComplete != null) onComplete(this);
    }
}

public static class GoKitTweenExtensions
{
    public static AbstractGoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return new AbstractGoTween(self, duration, endValue, isRelative, t => t.localPosition, (t, v) => t.localPosition = v);
    }

    public static AbstractGoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return new AbstractGoTween(self, duration, endValue, isRelative, t => t.position, (t, v) => t.position = v);
    }

    public static AbstractGoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return new AbstractGoTween(self, duration, endValue, isRelative, t => t.localScale, (t, v) => t.localScale = v);
    }

    public static AbstractGoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false)
    {
        return scaleTo(self, duration, new Vector3(endValue, endValue, endValue), isRelative);
    }
}
