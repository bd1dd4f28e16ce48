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

    private bool started;
    private float startTime;
    private float factor;
    private float amountPerDelta = 1000f;
    private float lastDuration = -1f;

    // Signed progress per second: 1/duration, negative while playing in reverse.
    private float AmountPerDelta
    {
        get
        {
            if (lastDuration != duration)
            {
                lastDuration = duration;
                float sign = amountPerDelta < 0f ? -1f : 1f;
                amountPerDelta = Math.Abs(duration > 0f ? 1f / duration : 1000f) * sign;
            }
            return amountPerDelta;
        }
    }

    // NGUI's default ignoreTimeScale = true: the tween runs on unscaled time.
    private void Update()
    {
        float time = Time.realtimeSinceStartup;
        if (!started)
        {
            started = true;
            startTime = time + delay;
        }
        if (time < startTime)
        {
            return;
        }

        factor += AmountPerDelta * Time.unscaledDeltaTime;

        if (style == Style.PingPong)
        {
            if (factor > 1f)
            {
                factor = 1f - (factor - (float)Math.Floor(factor));
                amountPerDelta = -amountPerDelta;
            }
            else if (factor < 0f)
            {
                factor = -factor;
                factor -= (float)Math.Floor(factor);
                amountPerDelta = -amountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || factor > 1f || factor < 0f))
        {
            factor = Clamp01(factor);
            Sample(factor, true);
            enabled = false;
        }
        else
        {
            Sample(factor, false);
        }
    }

    private void OnDisable()
    {
        started = false;
    }

    internal void Sample(float f, bool isFinished)
    {
        float val = Clamp01(f);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - (float)Math.Sin(0.5 * Math.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = (float)Math.Sin(0.5 * Math.PI * val);
                break;
            case Method.EaseInOut:
                val = val - (float)(Math.Sin(val * 2.0 * Math.PI) / (2.0 * Math.PI));
                break;
            case Method.BounceIn:
                val = BounceLogic(val);
                break;
            case Method.BounceOut:
                val = 1f - BounceLogic(1f - val);
                break;
        }
        OnUpdate(val, isFinished);
    }

    private static float BounceLogic(float val)
    {
        if (val < 0.363636f)
        {
            val = 7.5685f * val * val;
        }
        else if (val < 0.727272f)
        {
            val -= 0.545454f;
            val = 7.5625f * val * val + 0.75f;
        }
        else if (val < 0.909090f)
        {
            val -= 0.818181f;
            val = 7.5625f * val * val + 0.9375f;
        }
        else
        {
            val -= 0.9545454f;
            val = 7.5625f * val * val + 0.984375f;
        }
        return val;
    }

    internal static float Clamp01(float v)
    {
        return v < 0f ? 0f : (v > 1f ? 1f : v);
    }

    public void Play(bool forward)
    {
        amountPerDelta = Math.Abs(AmountPerDelta);
        if (!forward)
        {
            amountPerDelta = -amountPerDelta;
        }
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

    public void ResetToBeginning()
    {
        started = false;
        factor = AmountPerDelta < 0f ? 1f : 0f;
        Sample(factor, false);
    }

    protected abstract void OnUpdate(float f, bool isFinished);

    // What NGUI's Begin<T> does: add or reuse, restart forward, Once style, enable.
    internal static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T found = go.GetComponent<T>();
        UITweener comp = found;
        if (comp == null)
        {
            found = go.AddComponent<T>();
            comp = found;
        }
        comp.started = false;
        comp.duration = duration;
        comp.factor = 0f;
        comp.amountPerDelta = Math.Abs(comp.AmountPerDelta);
        comp.style = Style.Once;
        comp.enabled = true;
        return found;
    }

    internal void Finish(bool instant)
    {
        if (instant)
        {
            Sample(1f, true);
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

    protected override void OnUpdate(float f, bool isFinished)
    {
        transform.localScale = Lerp(from, to, f);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        comp.Finish(duration <= 0f);
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f, bool isFinished)
    {
        transform.localPosition = Lerp(from, to, f);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.Finish(duration <= 0f);
        return comp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    internal Vector3 to;

    protected override void OnUpdate(float f, bool isFinished)
    {
        Vector3 e = Lerp(from, to, f);
        transform.localRotation = Quaternion.Euler(e.x, e.y, e.z);
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration);
        comp.from = go.transform.localRotation.ToEuler();
        comp.to = rot.ToEuler();
        comp.Finish(duration <= 0f);
        return comp;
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

    protected override void OnUpdate(float f, bool isFinished)
    {
        Value = from + (to - from) * f;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.Value;
        comp.to = alpha;
        comp.Finish(duration <= 0f);
        return comp;
    }
}

// Colour of every Graphic on the object and its children.
public class TweenColor : UITweener
{
    internal Color from = Color.white;
    public Color to = Color.white;

    internal Color Value
    {
        get
        {
            Graphic[] graphics = gameObject.GetComponentsInChildren<Graphic>();
            return graphics.Length > 0 ? graphics[0].color : Color.white;
        }
        set
        {
            foreach (Graphic g in gameObject.GetComponentsInChildren<Graphic>())
            {
                g.color = value;
            }
        }
    }

    protected override void OnUpdate(float f, bool isFinished)
    {
        Value = new Color(
            from.r + (to.r - from.r) * f,
            from.g + (to.g - from.g) * f,
            from.b + (to.b - from.b) * f,
            from.a + (to.a - from.a) * f);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.Value;
        comp.to = color;
        comp.Finish(duration <= 0f);
        return comp;
    }
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    private EventDelegate(Callback call)
    {
        callback = call;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        foreach (EventDelegate d in list)
        {
            if (d.callback == callback)
            {
                return d;
            }
        }
        EventDelegate ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.callback != null)
            {
                d.callback();
            }
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private string selected;

    // Setting a new value makes this the current list and raises onChange, as NGUI does.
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
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = old;
            }
        }
    }

    public void Clear()
    {
        items.Clear();
    }
}

// Languages are the columns after the first of the header line of the "Localization" text asset;
// the chosen one is kept in PlayerPrefs under "Language", as NGUI does.
public static class Localization
{
    private static string[] languages;
    private static bool loaded;

    public static string[] knownLanguages
    {
        get
        {
            if (!loaded)
            {
                loaded = true;
                TextAsset asset = Resources.Load("Localization") as TextAsset;
                if (asset != null && !string.IsNullOrEmpty(asset.text))
                {
                    string header = asset.text.Split('\n')[0].Trim('\r', '\uFEFF');
                    string[] cols = header.Split(',');
                    if (cols.Length > 1)
                    {
                        languages = new string[cols.Length - 1];
                        for (int i = 1; i < cols.Length; i++)
                        {
                            languages[i - 1] = cols[i].Trim().Trim('"');
                        }
                    }
                }
            }
            return languages;
        }
    }

    public static string language
    {
        get
        {
            string[] known = knownLanguages;
            string fallback = known != null && known.Length > 0 ? known[0] : "English";
            return PlayerPrefs.GetString("Language", fallback);
        }
        set
        {
            string[] known = knownLanguages;
            if (known == null || Array.IndexOf(known, value) >= 0)
            {
                PlayerPrefs.SetString("Language", value);
            }
        }
    }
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
