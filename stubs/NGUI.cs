// Stand-in for NGUI: the tween components (UITweener, TweenScale/Position/Rotation/Alpha/Color), UIPopupList, Localization, EventDelegate, NGUITools, RealTime.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut,
    }

    public enum Style
    {
        Once,
        PingPong,
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;

    // How far the tween has gone from `from` (0) to `to` (1), which way it is heading, and the
    // unscaled seconds it has run since it was last started (the delay counts from there).
    private float progress;
    private bool backwards;
    private float running;

    private void Update()
    {
        float frame = Time.unscaledDeltaTime;
        running += frame;
        float moving = Math.Min(frame, running - delay);
        if (moving <= 0f)
        {
            return;
        }
        float step = duration > 0f ? moving / duration : 1f;
        progress += backwards ? -step : step;
        if (style == Style.PingPong)
        {
            // Past an end it turns round and goes back by what was left of the step.
            while (progress > 1f || progress < 0f)
            {
                progress = progress > 1f ? 2f - progress : -progress;
                backwards = !backwards;
            }
            Show();
            return;
        }
        progress = Clamp01(progress);
        Show();
        if (progress == (backwards ? 0f : 1f))
        {
            enabled = false;
        }
    }

    private void OnDisable()
    {
        running = 0f;
    }

    // The value at the current progress, eased by the method; the ends are exact.
    private void Show()
    {
        OnUpdate(progress <= 0f || progress >= 1f ? progress : Eased(progress));
    }

    // Plain curves from iTween's easing: BounceIn settles on the end with bounces, BounceOut leaves
    // the start with them.
    private float Eased(float p)
    {
        switch (method)
        {
            case Method.EaseIn:
                return iTween.Ease(iTween.EaseType.easeInQuad, p);
            case Method.EaseOut:
                return iTween.Ease(iTween.EaseType.easeOutQuad, p);
            case Method.EaseInOut:
                return p < 0.5f
                    ? iTween.Ease(iTween.EaseType.easeInQuad, 2f * p) / 2f
                    : 0.5f + iTween.Ease(iTween.EaseType.easeOutQuad, 2f * p - 1f) / 2f;
            case Method.BounceIn:
                return iTween.Ease(iTween.EaseType.easeOutBounce, p);
            case Method.BounceOut:
                return 1f - iTween.Ease(iTween.EaseType.easeOutBounce, 1f - p);
            default:
                return p;
        }
    }

    internal static float Clamp01(float v)
    {
        return v < 0f ? 0f : (v > 1f ? 1f : v);
    }

    // Takes this frame's step at once, so that a tween played with a wait of its duration has ended
    // when the wait does.
    public void Play(bool forward)
    {
        backwards = !forward;
        enabled = true;
        Update();
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    // Back to the end it starts from in its current way, shown at once; the delay counts again.
    public void ResetToBeginning()
    {
        running = 0f;
        progress = backwards ? 1f : 0f;
        Show();
    }

    protected abstract void OnUpdate(float f);

    // The component of that type on the object (added if missing), started forward, once, over
    // duration. The caller then sets from and to; a duration of 0 lands on `to` at once.
    internal static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.style = Style.Once;
        tween.progress = 0f;
        tween.backwards = false;
        tween.running = 0f;
        tween.enabled = true;
        return tween;
    }

    internal void EndIfInstant()
    {
        if (duration <= 0f)
        {
            progress = 1f;
            Show();
            enabled = false;
        }
    }

    internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float f)
    {
        transform.localScale = Lerp(from, to, f);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        tween.EndIfInstant();
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f)
    {
        transform.localPosition = Lerp(from, to, f);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.EndIfInstant();
        return tween;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    internal Vector3 to;

    protected override void OnUpdate(float f)
    {
        Vector3 e = Lerp(from, to, f);
        transform.localRotation = Quaternion.Euler(e.x, e.y, e.z);
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation tween = Begin<TweenRotation>(go, duration);
        tween.from = go.transform.localRotation.ToEuler();
        tween.to = rot.ToEuler();
        tween.EndIfInstant();
        return tween;
    }
}

// Alpha of the object's CanvasGroup if it has one, else of every Graphic on it and its children.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    internal float Value
    {
        get
        {
            CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
            if (group != null)
            {
                return group.alpha;
            }
            Graphic[] graphics = gameObject.GetComponentsInChildren<Graphic>();
            return graphics.Length > 0 ? graphics[0].color.a : 1f;
        }
        set
        {
            CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = value;
                return;
            }
            foreach (Graphic g in gameObject.GetComponentsInChildren<Graphic>())
            {
                Color c = g.color;
                c.a = value;
                g.color = c;
            }
        }
    }

    protected override void OnUpdate(float f)
    {
        Value = from + (to - from) * f;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration);
        tween.from = tween.Value;
        tween.to = alpha;
        tween.EndIfInstant();
        return tween;
    }
}

// Colour of every Graphic on the object and its children, from white to `to`.
public class TweenColor : UITweener
{
    public Color to = Color.white;

    protected override void OnUpdate(float f)
    {
        Color c = new Color(1f + (to.r - 1f) * f, 1f + (to.g - 1f) * f, 1f + (to.b - 1f) * f, 1f + (to.a - 1f) * f);
        foreach (Graphic g in gameObject.GetComponentsInChildren<Graphic>())
        {
            g.color = c;
        }
    }
}

public class EventDelegate
{
    public delegate void Callback();

    internal Callback callback;

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate { callback = callback };
        list.Add(d);
        return d;
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private string selected;

    // A new value makes this the current list while onChange runs.
    public string value
    {
        get { return selected; }
        set
        {
            if (selected == value)
            {
                return;
            }
            selected = value;
            UIPopupList old = current;
            current = this;
            foreach (EventDelegate d in onChange.ToArray())
            {
                d.callback();
            }
            current = old;
        }
    }

    public void Clear()
    {
        items.Clear();
    }
}

// No localization data ships with the game, so no language is known; the chosen one is held here.
public static class Localization
{
    public static string[] knownLanguages
    {
        get { return null; }
    }

    public static string language { get; set; }
}

public static class NGUITools
{
    public static bool GetActive(Behaviour mb)
    {
        return mb && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static bool GetActive(GameObject go)
    {
        return go && go.activeInHierarchy;
    }
}

public class RealTime : MonoBehaviour
{
    public static float time
    {
        get { return Time.realtimeSinceStartup; }
    }
}
