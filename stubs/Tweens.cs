// Stand-in for the tween libraries that src/ calls: LeanTween (rotateAround, moveY) and the iTween-style
// GameObject extensions MoveAdd and MoveBy. Not those libraries: each tween is a coroutine of the engine
// stand-in that runs over game time, after its delay, with its ease, and stops with its object.
using System;
using System.Collections;
using UnityEngine;

public enum LeanTweenType { easeInCubic }

public enum EaseType { easeInCubic, easeOutCubic }

public class LTDescr
{
    private readonly float time, delay;
    private readonly Action<float> apply;
    private Func<float, float> ease = p => p;
    private bool loop;

    /// <summary>apply gets each frame's share of the eased progress, so tweens on one object add up.</summary>
    internal LTDescr(GameObject target, float time, float delay, Action<float> apply)
    {
        this.time = time;
        this.delay = delay;
        this.apply = apply;
        Engine.StartCoroutine(target, Run());
    }

    public LTDescr setLoopClamp()
    {
        loop = true;
        return this;
    }

    internal static float InCubic(float p) => p * p * p;
    internal static float OutCubic(float p) => 1 - InCubic(1 - p);

    public LTDescr setEase(LeanTweenType type) => setEase(InCubic);

    internal LTDescr setEase(Func<float, float> ease)
    {
        this.ease = ease;
        return this;
    }

    private IEnumerator Run()
    {
        float elapsed = -delay, done = 0;
        while (true)
        {
            yield return null;
            elapsed += Time.deltaTime;
            if (elapsed < 0) continue;
            var progress = Math.Min(elapsed / time, 1);
            var eased = ease(progress);
            apply(eased - done);
            done = eased;
            if (progress < 1) continue;
            if (!loop) yield break;
            elapsed -= time;
            done = 0;
        }
    }
}

public static class LeanTween
{
    public static LTDescr rotateAround(GameObject target, Vector3 axis, float degrees, float time) =>
        new LTDescr(target, time, 0, share => target.transform.rotation = Quaternion.AngleAxis(degrees * share, axis) * target.transform.rotation);

    public static LTDescr moveY(GameObject target, float to, float time) =>
        Move(target, new Vector3(0, to - target.transform.position.y, 0), time, 0);

    internal static LTDescr Move(GameObject target, Vector3 amount, float time, float delay) =>
        new LTDescr(target, time, delay, share => target.transform.position += amount * share);
}

public static class GameObjectTweenExtensions
{
    public static void MoveAdd(this GameObject target, Vector3 amount, float time, float delay, EaseType ease) =>
        MoveBy(target, amount, time, delay, ease);

    public static void MoveBy(this GameObject target, Vector3 amount, float time, float delay) =>
        LeanTween.Move(target, amount, time, delay);

    public static void MoveBy(this GameObject target, Vector3 amount, float time, float delay, EaseType ease) =>
        LeanTween.Move(target, amount, time, delay)
            .setEase(ease == EaseType.easeInCubic ? LTDescr.InCubic : LTDescr.OutCubic);
}
