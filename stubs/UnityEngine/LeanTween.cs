// Stand-in for the LeanTween library, so that Program's scripts run on .NET: tweens move their objects over the
// frames along their ease and loop, and call onComplete at their end.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    internal GameObject target;
    internal float time, elapsed;
    internal Action<float> apply;
    internal Action onComplete;
    internal Func<float, float> ease = t => t;
    internal bool loop, pingPong;

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setLoopPingPong() { loop = pingPong = true; return this; }
    public LTDescr setLoopClamp() { loop = true; return this; }
    public LTDescr setEaseInOutCubic() { ease = t => t < .5f ? 4 * t * t * t : 1 - MathF.Pow(2 - 2 * t, 3) / 2; return this; }
    public LTDescr setEaseOutQuint() { ease = t => 1 - MathF.Pow(1 - t, 5); return this; }

    public LTDescr setEaseOutBounce()
    {
        ease = t =>
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + .75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + .9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + .984375f;
        };
        return this;
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr moveY(GameObject target, float to, float time)
    {
        float from = target.transform.position.y;
        return Add(target, time, t =>
        {
            Vector3 position = target.transform.position;
            position.y = from * (1 - t) + to * t;
            target.transform.position = position;
        });
    }

    public static LTDescr moveLocalY(GameObject target, float to, float time)
    {
        float from = target.transform.localPosition.y;
        return Add(target, time, t => target.transform.localPosition.y = from * (1 - t) + to * t);
    }

    public static LTDescr rotateAround(GameObject target, Vector3 axis, float add, float time)
    {
        Quaternion from = target.transform.localRotation;
        return Add(target, time, t => target.transform.localRotation = from * Quaternion.AngleAxis(add * t, axis));
    }

    public static LTDescr scale(GameObject target, Vector3 to, float time)
    {
        Vector3 from = target.transform.localScale;
        return Add(target, time, t => target.transform.localScale = from * (1 - t) + to * t);
    }

    static LTDescr Add(GameObject target, float time, Action<float> apply)
    {
        var tween = new LTDescr { target = target, time = time, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    /// <summary>
    /// Tweens advance only by the deltaTime passed to this method, and nothing here ticks them on
    /// its own; LeanTween instead steps its tweens itself every frame.
    /// </summary>
    internal static void Update(float deltaTime)
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            float phase = (tween.elapsed += deltaTime) / tween.time;
            if (tween.target == null || !tween.loop && phase >= 1)
            {
                tweens.Remove(tween);
                if (tween.target == null) continue;
                tween.apply(tween.ease(1));
                tween.onComplete?.Invoke();
                continue;
            }
            float t = phase % 1;
            tween.apply(tween.ease(tween.pingPong && (int)phase % 2 == 1 ? 1 - t : t));
        }
    }
}
