// Stand-in for the LeanTween tweening plugin (DentedPixel): LeanTween, LTDescr and LeanTweenType.
// Written from the calls the game's scripts make: tweens of position, scale, alpha, colour and
// plain values that really run over game time with eases, delays, ping-pong loops and callbacks.
// A hidden, DontDestroyOnLoad GameObject carrying LeanTweenRunner steps every tween each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The eases a tween can use (stand-in).</summary>
public enum LeanTweenType
{
    /// <summary>
    /// Only these eases exist here. LeanTween also has others, such as punch, spring and
    /// animation-curve eases, and lists them in its own order, so the numbers behind these names
    /// need not match LeanTween's.
    /// </summary>
    notUsed,
    linear,
    easeInQuad, easeOutQuad, easeInOutQuad,
    easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart,
    easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine,
    easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc,
    easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack,
    easeInElastic, easeOutElastic, easeInOutElastic,
}

/// <summary>Static entry points of the LeanTween stand-in.</summary>
public static class LeanTween
{
    /// <summary>
    /// This list grows with every tween and has no limit. LeanTween keeps a fixed pool of tweens
    /// (400 by default, set through init) and logs an error when the pool runs out.
    /// </summary>
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner _runner;
    static int _nextId;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return add(gameObject, LTDescr.Kind.Move, to, time);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        return add(gameObject, LTDescr.Kind.MoveX, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        return add(gameObject, LTDescr.Kind.MoveY, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        return add(gameObject, LTDescr.Kind.MoveLocalX, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        return add(gameObject, LTDescr.Kind.MoveLocalY, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return add(gameObject, LTDescr.Kind.Scale, to, time);
    }

    /// <summary>Fades the SpriteRenderer or UI Graphic on the object (else those on its children).</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return add(gameObject, LTDescr.Kind.Alpha, new Vector3(to, 0f, 0f), time);
    }

    /// <summary>Fades the UI element of a RectTransform.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return add(rectTrans.gameObject, LTDescr.Kind.Alpha, new Vector3(to, 0f, 0f), time);
    }

    /// <summary>Tweens the colour of a SpriteRenderer or UI Graphic on the object.</summary>
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        LTDescr d = add(gameObject, LTDescr.Kind.Color, Vector3.zero, time);
        d.toColor = to;
        return d;
    }

    /// <summary>Counts a float from 'from' to 'to'; setOnUpdate receives each value.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = add(gameObject, LTDescr.Kind.Value, new Vector3(to, 0f, 0f), time);
        d.from = new Vector3(from, 0f, 0f);
        d.hasFrom = true;
        return d;
    }

    /// <summary>Calls the callback after delayTime seconds of game time.</summary>
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        LTDescr d = add(null, LTDescr.Kind.None, Vector3.zero, delayTime);
        d.onComplete = callback;
        return d;
    }

    /// <summary>Removes every tween on the object without calling its callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (gameObject == null) return;
        for (int i = tweens.Count - 1; i >= 0; i--)
        {
            LTDescr d = tweens[i];
            if (d.owner != null && ReferenceEquals(d.owner, gameObject))
            {
                d.removed = true;
                tweens.RemoveAt(i);
            }
        }
    }

    /// <summary>True while the object has a tween running or waiting on its delay.</summary>
    public static bool isTweening(GameObject gameObject)
    {
        if (gameObject == null) return false;
        for (int i = 0; i < tweens.Count; i++)
        {
            LTDescr d = tweens[i];
            if (!d.removed && d.owner != null && ReferenceEquals(d.owner, gameObject)) return true;
        }
        return false;
    }

    static LTDescr add(GameObject owner, LTDescr.Kind kind, Vector3 to, float time)
    {
        ensureRunner();
        // Each call here builds a fresh LTDescr. LeanTween recycles descriptors from its pool, so
        // an LTDescr kept after its tween ends can later drive another tween there, which never
        // happens here.
        LTDescr d = new LTDescr();
        d.id = ++_nextId;
        d.owner = owner;
        d.hasOwner = owner != null;
        d.kind = kind;
        d.to = to;
        d.time = time;
        tweens.Add(d);
        return d;
    }

    static void ensureRunner()
    {
        if (_runner != null) return;
        GameObject go = new GameObject("~LeanTween");
        go.hideFlags = HideFlags.HideAndDontSave;
        UnityEngine.Object.DontDestroyOnLoad(go);
        _runner = go.AddComponent<LeanTweenRunner>();
    }

    /// <summary>Steps all tweens; called once a frame by the runner.</summary>
    internal static void step(float deltaTime)
    {
        if (tweens.Count == 0) return;
        LTDescr[] snapshot = tweens.ToArray();
        foreach (LTDescr d in snapshot)
        {
            if (d.removed) continue;
            try
            {
                if (d.step(deltaTime))
                {
                    d.removed = true;
                    tweens.Remove(d);
                    if (d.onComplete != null) d.onComplete();
                }
            }
            catch (Exception e)
            {
                d.removed = true;
                tweens.Remove(d);
                Debug.LogException(e);
            }
        }
    }
}

/// <summary>One tween: its target, values, timing and callbacks; the set* calls chain.</summary>
public class LTDescr
{
    internal enum Kind { None, Move, MoveX, MoveY, MoveLocalX, MoveLocalY, Scale, Alpha, Color, Value }

    public int id;
    internal GameObject owner;
    internal bool hasOwner;
    internal Kind kind;
    internal Vector3 from;
    internal Vector3 to;
    internal Color fromColor;
    internal Color toColor;
    internal bool hasFrom;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool started;
    internal bool removed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal bool pingPong;
    internal int loopsLeft = -1;     // round trips left for ping-pong; -1 runs forever
    internal bool goingBack;
    internal Action onComplete;
    internal Action<float> onUpdate;
    List<Component> _alphaTargets;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>Starts a one-value tween (alpha, moveX/Y, value) from this value instead of the current one.</summary>
    public LTDescr setFrom(float from)
    {
        this.from = new Vector3(from, 0f, 0f);
        hasFrom = true;
        return this;
    }

    /// <summary>Goes to the end value and back, forever.</summary>
    public LTDescr setLoopPingPong()
    {
        return setLoopPingPong(-1);
    }

    /// <summary>Goes to the end value and back 'loops' times (0 or less: forever), then completes at the start value.</summary>
    public LTDescr setLoopPingPong(int loops)
    {
        pingPong = true;
        loopsLeft = loops > 0 ? loops : -1;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    /// <summary>Advances the tween; returns true when it has finished.</summary>
    internal bool step(float dt)
    {
        if (hasOwner && owner == null) // target destroyed: drop quietly
        {
            onComplete = null;
            return true;
        }

        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            delay = 0f;
        }

        if (!started)
        {
            started = true;
            captureFrom();
        }

        if (time <= 0f)
        {
            apply(pingPong ? 0f : 1f);
            return true;
        }

        passed += dt;
        while (passed >= time)
        {
            passed -= time;
            if (!pingPong)
            {
                apply(1f);
                return true;
            }
            if (goingBack)
            {
                goingBack = false;
                if (loopsLeft > 0 && --loopsLeft == 0)
                {
                    apply(0f);
                    return true;
                }
            }
            else
            {
                goingBack = true;
            }
        }

        float t = passed / time;
        apply(goingBack ? 1f - t : t);
        return false;
    }

    void captureFrom()
    {
        Transform tr = owner != null ? owner.transform : null;
        switch (kind)
        {
            case Kind.Move:
                from = tr.position;
                break;
            case Kind.Scale:
                from = tr.localScale;
                break;
            case Kind.MoveX:
                if (!hasFrom) from = new Vector3(tr.position.x, 0f, 0f);
                break;
            case Kind.MoveY:
                if (!hasFrom) from = new Vector3(tr.position.y, 0f, 0f);
                break;
            case Kind.MoveLocalX:
                if (!hasFrom) from = new Vector3(tr.localPosition.x, 0f, 0f);
                break;
            case Kind.MoveLocalY:
                if (!hasFrom) from = new Vector3(tr.localPosition.y, 0f, 0f);
                break;
            case Kind.Alpha:
                _alphaTargets = findAlphaTargets(owner);
                if (!hasFrom) from = new Vector3(_alphaTargets.Count > 0 ? getAlpha(_alphaTargets[0]) : 1f, 0f, 0f);
                break;
            case Kind.Color:
                _alphaTargets = findAlphaTargets(owner);
                fromColor = _alphaTargets.Count > 0 ? getColor(_alphaTargets[0]) : toColor;
                break;
        }
    }

    /// <summary>Sets the target to the eased point 't' (0 = from, 1 = to) of the tween.</summary>
    void apply(float t)
    {
        float e = LeanTweenEase.evaluate(ease, t);
        float f = from.x + (to.x - from.x) * e;
        Transform tr = owner != null ? owner.transform : null;
        Vector3 v;
        switch (kind)
        {
            case Kind.Move:
                tr.position = from + (to - from) * e;
                break;
            case Kind.Scale:
                tr.localScale = from + (to - from) * e;
                break;
            case Kind.MoveX:
                v = tr.position; v.x = f; tr.position = v;
                break;
            case Kind.MoveY:
                v = tr.position; v.y = f; tr.position = v;
                break;
            case Kind.MoveLocalX:
                v = tr.localPosition; v.x = f; tr.localPosition = v;
                break;
            case Kind.MoveLocalY:
                v = tr.localPosition; v.y = f; tr.localPosition = v;
                break;
            case Kind.Alpha:
                foreach (Component c in _alphaTargets) setAlpha(c, f);
                break;
            case Kind.Color:
                Color col = new Color(
                    fromColor.r + (toColor.r - fromColor.r) * e,
                    fromColor.g + (toColor.g - fromColor.g) * e,
                    fromColor.b + (toColor.b - fromColor.b) * e,
                    fromColor.a + (toColor.a - fromColor.a) * e);
                foreach (Component c in _alphaTargets) setColor(c, col);
                break;
            case Kind.Value:
                if (onUpdate != null) onUpdate(f);
                break;
        }
    }

    static List<Component> findAlphaTargets(GameObject go)
    {
        List<Component> list = new List<Component>();
        if (go == null) return list;
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (sr != null) list.Add(sr);
        Graphic g = go.GetComponent<Graphic>();
        if (g != null) list.Add(g);
        if (list.Count > 0) return list;
        list.AddRange(go.GetComponentsInChildren<SpriteRenderer>(true));
        list.AddRange(go.GetComponentsInChildren<Graphic>(true));
        return list;
    }

    static float getAlpha(Component c)
    {
        return getColor(c).a;
    }

    static void setAlpha(Component c, float a)
    {
        if (c == null) return;
        Color col = getColor(c);
        col.a = a;
        setColor(c, col);
    }

    static Color getColor(Component c)
    {
        if (c is SpriteRenderer) return ((SpriteRenderer)c).color;
        if (c is Graphic) return ((Graphic)c).color;
        return Color.white;
    }

    static void setColor(Component c, Color col)
    {
        if (c == null) return;
        if (c is SpriteRenderer) ((SpriteRenderer)c).color = col;
        else if (c is Graphic) ((Graphic)c).color = col;
    }
}

/// <summary>The ease curves: each maps 0..1 to 0..1 (the back and elastic ones overshoot).</summary>
internal static class LeanTweenEase
{
    const float PI = (float)Math.PI;

    internal static float evaluate(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - pow(-2f * t + 2f, 2f) / 2f;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - pow(-2f * t + 2f, 3f) / 2f;
            case LeanTweenType.easeInQuart: return pow(t, 4f);
            case LeanTweenType.easeOutQuart: return 1f - pow(1f - t, 4f);
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8f * pow(t, 4f) : 1f - pow(-2f * t + 2f, 4f) / 2f;
            case LeanTweenType.easeInQuint: return pow(t, 5f);
            case LeanTweenType.easeOutQuint: return 1f - pow(1f - t, 5f);
            case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16f * pow(t, 5f) : 1f - pow(-2f * t + 2f, 5f) / 2f;
            case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * PI / 2f);
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * PI / 2f);
            case LeanTweenType.easeInOutSine: return -((float)Math.Cos(PI * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return t < 0.5f ? pow(2f, 20f * t - 10f) / 2f : (2f - pow(2f, -20f * t + 10f)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f
                    ? (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t))) / 2f
                    : ((float)Math.Sqrt(Math.Max(0f, 1f - pow(-2f * t + 2f, 2f))) + 1f) / 2f;
            case LeanTweenType.easeInBounce: return 1f - bounceOut(1f - t);
            case LeanTweenType.easeOutBounce: return bounceOut(t);
            case LeanTweenType.easeInOutBounce:
                return t < 0.5f ? (1f - bounceOut(1f - 2f * t)) / 2f : (1f + bounceOut(2f * t - 1f)) / 2f;
            // The overshoot is fixed here. LeanTween scales the back eases with setOvershoot,
            // which this stub does not offer.
            case LeanTweenType.easeInBack: return 2.70158f * t * t * t - 1.70158f * t * t;
            case LeanTweenType.easeOutBack: return 1f + 2.70158f * pow(t - 1f, 3f) + 1.70158f * pow(t - 1f, 2f);
            case LeanTweenType.easeInOutBack:
            {
                const float c = 1.70158f * 1.525f;
                return t < 0.5f
                    ? pow(2f * t, 2f) * ((c + 1f) * 2f * t - c) / 2f
                    : (pow(2f * t - 2f, 2f) * ((c + 1f) * (t * 2f - 2f) + c) + 2f) / 2f;
            }
            case LeanTweenType.easeInElastic:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return -pow(2f, 10f * t - 10f) * (float)Math.Sin((t * 10f - 10.75f) * (2f * PI / 3f));
            case LeanTweenType.easeOutElastic:
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                return pow(2f, -10f * t) * (float)Math.Sin((t * 10f - 0.75f) * (2f * PI / 3f)) + 1f;
            case LeanTweenType.easeInOutElastic:
            {
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                float s = (float)Math.Sin((20f * t - 11.125f) * (2f * PI / 4.5f));
                return t < 0.5f ? -(pow(2f, 20f * t - 10f) * s) / 2f : pow(2f, -20f * t + 10f) * s / 2f + 1f;
            }
            default: return t; // linear, notUsed
        }
    }

    static float pow(float a, float b)
    {
        return (float)Math.Pow(a, b);
    }

    static float bounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}

/// <summary>The hidden component that steps every tween by the frame's game time.</summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        // Only scaled game time moves tweens here, so they freeze while Time.timeScale is 0.
        // LeanTween can run a tween through a pause with setIgnoreTimeScale, which has no
        // counterpart here.
        LeanTween.step(Time.deltaTime);
    }
}
