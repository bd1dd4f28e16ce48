// Stand-in for iTween: each static call adds an iTween component that tweens position, scale, rotation or alpha over scaled time, then calls oncomplete and removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// This stub declares ten ease types, while iTween's EaseType also has the in-out curves,
    /// spring, punch and others.
    /// </summary>
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInCubic,
        easeOutCubic,
        easeOutQuart,
        easeInExpo,
        easeOutExpo,
        easeOutElastic,
        easeOutBounce,
        linear,
    }

    /// <summary>
    /// There is no loop value here, unlike iTween's LoopType, which has none, loop and pingPong.
    /// </summary>
    public enum LoopType
    {
        none,
        pingPong,
    }

    private static readonly System.Random shakeRandom = new System.Random();

    private string type;
    private string method;
    private Hashtable args;
    private float time = 1f;
    private float delay;
    private EaseType easeType = EaseType.easeOutExpo;
    private LoopType loopType = LoopType.none;
    private bool isLocal;
    private bool worldSpace;

    private bool started;
    private bool running;
    private bool disposed;
    private bool reverse;
    private float delayLeft;
    private float runningTime;

    private Vector3 fromVec;
    private Vector3 toVec;
    private Vector3[] path;
    private float[] pathLengths;
    private float lastEased;
    private Quaternion startRotation;
    private Graphic[] graphics;
    private Renderer[] renderers;
    private Color[] fromColors;
    private Color[] toColors;
    private Color[] fadeTargets;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Hashtable h = new Hashtable();
        h["position"] = position;
        h["time"] = time;
        MoveTo(target, h);
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "to", null);
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "by", null);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale", "to", null);
    }

    // Jumps to the given scale at once and returns to the current one, as iTween does.
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        if (target == null)
        {
            return;
        }
        Hashtable h = Copy(args);
        Vector3 current = target.transform.localScale;
        Vector3 start = Vec(h, "scale", current, false);
        target.transform.localScale = start;
        h["scale"] = current;
        h.Remove("x");
        h.Remove("y");
        h.Remove("z");
        Launch(target, h, "scale", "to", null);
    }

    public static void RotateAdd(GameObject target, Vector3 amount, float time)
    {
        Hashtable h = new Hashtable();
        h["amount"] = amount;
        h["time"] = time;
        Launch(target, h, "rotate", "add", null);
    }

    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        Hashtable h = new Hashtable();
        h["amount"] = amount;
        h["time"] = time;
        ShakeRotation(target, h);
    }

    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        Launch(target, args, "shake", "rotation", null);
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "color", "to", null);
    }

    // Sets the alpha at once and fades back to the current colours.
    public static void FadeFrom(GameObject target, Hashtable args)
    {
        if (target == null)
        {
            return;
        }
        Hashtable h = Copy(args);
        Graphic[] gs = target.GetComponentsInChildren<Graphic>();
        Renderer[] rs = target.GetComponentsInChildren<Renderer>();
        Color[] current = ReadColors(gs, rs);
        Color[] start = new Color[current.Length];
        for (int i = 0; i < current.Length; i++)
        {
            start[i] = FadeTarget(h, current[i]);
        }
        WriteColors(gs, rs, start);
        Launch(target, h, "color", "to", current);
    }

    /// <summary>
    /// Does nothing in this stub, unlike iTween, which destroys its camera fade object if one was
    /// made.
    /// </summary>
    public static void CameraFadeDestroy()
    {
    }

    public static void Stop(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        foreach (iTween t in target.GetComponents<iTween>())
        {
            t.Dispose();
        }
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method, Color[] fadeTargets)
    {
        if (target == null)
        {
            return;
        }
        iTween t = target.AddComponent<iTween>();
        t.type = type;
        t.method = method;
        t.args = Copy(args);
        t.fadeTargets = fadeTargets;
        t.ReadArgs();
        t.delayLeft = t.delay;
        if (t.delay <= 0f)
        {
            t.TweenStart();
        }
    }

    private static Hashtable Copy(Hashtable args)
    {
        Hashtable h = new Hashtable();
        if (args != null)
        {
            foreach (DictionaryEntry e in args)
            {
                h[e.Key] = e.Value;
            }
        }
        return h;
    }

    /// <summary>
    /// Only time, delay, easetype, looptype, islocal and space are read here, plus each tween's own
    /// keys and the oncomplete keys later. iTween also honours keys such as speed, ignoretimescale,
    /// onstart and onupdate, which this stub ignores.
    /// </summary>
    private void ReadArgs()
    {
        time = Float(args, "time", 1f);
        delay = Float(args, "delay", 0f);
        if (args.ContainsKey("easetype"))
        {
            // An easetype string this stub cannot parse becomes linear, and that includes iTween
            // names missing from the stub's enum. iTween instead logs a warning and uses its
            // default, easeOutExpo.
            easeType = ParseEnum(args["easetype"], EaseType.linear);
        }
        if (args.ContainsKey("looptype"))
        {
            loopType = ParseEnum(args["looptype"], LoopType.none);
        }
        if (args.ContainsKey("islocal"))
        {
            isLocal = Convert.ToBoolean(args["islocal"]);
        }
        if (args.ContainsKey("space"))
        {
            worldSpace = args["space"] != null && args["space"].ToString() == "World";
        }
    }

    private static T ParseEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T)
        {
            return (T)value;
        }
        T parsed;
        if (value != null && Enum.TryParse(value.ToString(), true, out parsed))
        {
            return parsed;
        }
        return fallback;
    }

    private static float Float(Hashtable h, string key, float fallback)
    {
        if (h == null || !h.ContainsKey(key) || h[key] == null)
        {
            return fallback;
        }
        return Convert.ToSingle(h[key]);
    }

    // The Vector3 (or Transform) under key, else the fallback with any x/y/z keys applied.
    private static Vector3 Vec(Hashtable h, string key, Vector3 fallback, bool transformWorld)
    {
        if (h.ContainsKey(key))
        {
            object v = h[key];
            if (v is Vector3)
            {
                return (Vector3)v;
            }
            Transform tr = v as Transform;
            if (tr != null)
            {
                return key == "scale" ? tr.localScale : (transformWorld ? tr.position : tr.localPosition);
            }
        }
        return new Vector3(Float(h, "x", fallback.x), Float(h, "y", fallback.y), Float(h, "z", fallback.z));
    }

    private Vector3 CurrentPosition()
    {
        return isLocal ? transform.localPosition : transform.position;
    }

    private void TweenStart()
    {
        started = true;
        running = true;
        runningTime = 0f;
        lastEased = 0f;
        ConflictCheck();
        if (disposed)
        {
            return;
        }

        if (type == "move" && method == "to")
        {
            fromVec = CurrentPosition();
            path = null;
            if (args.ContainsKey("path"))
            {
                BuildPath(args["path"]);
            }
            else
            {
                toVec = Vec(args, "position", fromVec, true);
            }
        }
        else if (type == "move" || type == "rotate")
        {
            toVec = Vec(args, "amount", Vector3.zero, false);
        }
        else if (type == "scale")
        {
            fromVec = transform.localScale;
            toVec = Vec(args, "scale", fromVec, false);
        }
        else if (type == "shake")
        {
            toVec = Vec(args, "amount", Vector3.zero, false);
            startRotation = worldSpace ? transform.rotation : transform.localRotation;
        }
        else if (type == "color")
        {
            graphics = gameObject.GetComponentsInChildren<Graphic>();
            renderers = gameObject.GetComponentsInChildren<Renderer>();
            fromColors = ReadColors(graphics, renderers);
            toColors = new Color[fromColors.Length];
            for (int i = 0; i < fromColors.Length; i++)
            {
                bool known = fadeTargets != null && i < fadeTargets.Length;
                toColors[i] = known ? fadeTargets[i] : FadeTarget(args, fromColors[i]);
            }
        }
    }

    private void BuildPath(object value)
    {
        List<Vector3> points = new List<Vector3>();
        points.Add(fromVec);
        IEnumerable items = value as IEnumerable;
        if (items != null)
        {
            foreach (object o in items)
            {
                if (o is Vector3)
                {
                    points.Add((Vector3)o);
                }
                else if (o is Transform)
                {
                    Transform tr = (Transform)o;
                    points.Add(isLocal ? tr.localPosition : tr.position);
                }
            }
        }
        else if (value is Vector3)
        {
            points.Add((Vector3)value);
        }
        path = points.ToArray();
        pathLengths = new float[path.Length];
        for (int i = 1; i < path.Length; i++)
        {
            pathLengths[i] = pathLengths[i - 1] + (path[i] - path[i - 1]).magnitude;
        }
        toVec = path[path.Length - 1];
    }

    // Point at fraction t of the path's length, following the points in order.
    private Vector3 PathPoint(float t)
    {
        int last = path.Length - 1;
        float total = pathLengths[last];
        if (last == 0 || total <= 0f)
        {
            return path[last];
        }
        float d = Mathf.Clamp01(t) * total;
        for (int i = 1; i <= last; i++)
        {
            if (d <= pathLengths[i] || i == last)
            {
                float seg = pathLengths[i] - pathLengths[i - 1];
                float f = seg > 0f ? (d - pathLengths[i - 1]) / seg : 1f;
                return Lerp(path[i - 1], path[i], f);
            }
        }
        return path[last];
    }

    // A newer tween of the same kind replaces a running one; an identical one leaves it alone.
    private void ConflictCheck()
    {
        foreach (iTween other in gameObject.GetComponents<iTween>())
        {
            if (other == this || other.disposed || !other.running || other.type != type || other.method != method)
            {
                continue;
            }
            if (SameArgs(other.args, args))
            {
                Dispose();
                return;
            }
            if (other.type == "shake")
            {
                other.SetRotation(other.startRotation);
            }
            other.Dispose();
        }
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry e in b)
        {
            if (!a.ContainsKey(e.Key) || !Equals(a[e.Key], e.Value))
            {
                return false;
            }
        }
        return true;
    }

    private void Update()
    {
        if (disposed)
        {
            return;
        }
        if (!running)
        {
            delayLeft -= Time.deltaTime;
            if (delayLeft > 0f)
            {
                return;
            }
            if (started)
            {
                running = true;
            }
            else
            {
                TweenStart();
                if (disposed)
                {
                    return;
                }
            }
        }

        // Time always advances by the scaled Time.deltaTime here, while iTween can run on real
        // time when ignoretimescale is set.
        runningTime += Time.deltaTime;
        if (time <= 0f || runningTime >= time)
        {
            Complete();
            return;
        }
        float p = runningTime / time;
        Apply(reverse ? 1f - p : p);
    }

    private void Complete()
    {
        Apply(reverse ? 0f : 1f);
        if (type == "shake")
        {
            SetRotation(startRotation);
        }

        if (loopType == LoopType.none)
        {
            Dispose();
            object target = args.ContainsKey("oncompletetarget") ? args["oncompletetarget"] : null;
            GameObject receiver = target as GameObject;
            if (receiver == null)
            {
                receiver = gameObject;
            }
            string name = args.ContainsKey("oncomplete") ? args["oncomplete"] as string : null;
            if (!string.IsNullOrEmpty(name))
            {
                Host.SendMessage(receiver, name, args.ContainsKey("oncompleteparams") ? args["oncompleteparams"] : null);
            }
            return;
        }

        // pingPong: the next round runs back the other way.
        reverse = !reverse;
        // The next round waits for the delay again.
        running = false;
        runningTime = 0f;
        delayLeft = delay;
        if (delay <= 0f)
        {
            running = true;
        }
    }

    private void Apply(float p)
    {
        // The ends are exact, as iTween dials in the target at percentage 1.
        float e = type == "shake" || p <= 0f || p >= 1f ? p : Ease(easeType, p);
        if (type == "move" && method == "to")
        {
            // This stub walks a path along straight segments by length, while iTween's MoveTo
            // follows a Catmull-Rom curve through the points.
            Vector3 v = path != null ? PathPoint(e) : Lerp(fromVec, toVec, e);
            if (isLocal)
            {
                transform.localPosition = v;
            }
            else
            {
                transform.position = v;
            }
        }
        else if (type == "move")
        {
            Vector3 delta = toVec * (e - lastEased);
            lastEased = e;
            transform.position = transform.position + (worldSpace ? delta : transform.rotation * delta);
        }
        else if (type == "rotate")
        {
            Vector3 delta = toVec * (e - lastEased);
            lastEased = e;
            Quaternion step = Quaternion.Euler(delta.x, delta.y, delta.z);
            if (worldSpace)
            {
                transform.rotation = Quaternion.Mul(step, transform.rotation);
            }
            else
            {
                transform.localRotation = Quaternion.Mul(transform.localRotation, step);
            }
        }
        else if (type == "scale")
        {
            transform.localScale = Lerp(fromVec, toVec, e);
        }
        else if (type == "shake")
        {
            float left = 1f - p;
            Vector3 off = new Vector3(Shake(toVec.x * left), Shake(toVec.y * left), Shake(toVec.z * left));
            SetRotation(Quaternion.Mul(startRotation, Quaternion.Euler(off.x, off.y, off.z)));
        }
        else if (type == "color")
        {
            Color[] now = new Color[fromColors.Length];
            for (int i = 0; i < now.Length; i++)
            {
                Color a = fromColors[i];
                Color b = toColors[i];
                now[i] = new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
            }
            WriteColors(graphics, renderers, now);
        }
    }

    private void SetRotation(Quaternion q)
    {
        if (worldSpace)
        {
            transform.rotation = q;
        }
        else
        {
            transform.localRotation = q;
        }
    }

    private static float Shake(float range)
    {
        return UnityEngine.Random.Range(-range, range);
    }

    private void Dispose()
    {
        if (disposed)
        {
            return;
        }
        disposed = true;
        running = false;
        Destroy(this);
    }

    private static Color FadeTarget(Hashtable h, Color current)
    {
        if (h.ContainsKey("color") && h["color"] is Color)
        {
            return (Color)h["color"];
        }
        Color c = current;
        c.a = Float(h, "alpha", current.a);
        return c;
    }

    private static Color[] ReadColors(Graphic[] gs, Renderer[] rs)
    {
        Color[] colors = new Color[gs.Length + rs.Length];
        for (int i = 0; i < gs.Length; i++)
        {
            colors[i] = gs[i].color;
        }
        for (int i = 0; i < rs.Length; i++)
        {
            Material m = rs[i].material;
            colors[gs.Length + i] = m != null ? m.color : Color.white;
        }
        return colors;
    }

    private static void WriteColors(Graphic[] gs, Renderer[] rs, Color[] colors)
    {
        for (int i = 0; i < gs.Length && i < colors.Length; i++)
        {
            gs[i].color = colors[i];
        }
        for (int i = 0; i < rs.Length && gs.Length + i < colors.Length; i++)
        {
            Material m = rs[i].material;
            if (m != null)
            {
                m.color = colors[gs.Length + i];
            }
        }
    }

    private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    // iTween's easing curves from 0 to 1.
    internal static float Ease(EaseType ease, float v)
    {
        switch (ease)
        {
            case EaseType.easeInQuad:
                return v * v;
            case EaseType.easeOutQuad:
                return -v * (v - 2f);
            case EaseType.easeInCubic:
                return v * v * v;
            case EaseType.easeOutCubic:
                v -= 1f;
                return v * v * v + 1f;
            case EaseType.easeOutQuart:
                v -= 1f;
                return -(v * v * v * v - 1f);
            case EaseType.easeInExpo:
                return (float)Math.Pow(2.0, 10.0 * (v - 1f));
            case EaseType.easeOutExpo:
                return 1f - (float)Math.Pow(2.0, -10.0 * v);
            case EaseType.easeOutElastic:
                if (v <= 0f)
                {
                    return 0f;
                }
                if (v >= 1f)
                {
                    return 1f;
                }
                return (float)(Math.Pow(2.0, -10.0 * v) * Math.Sin((v - 0.075) * (2.0 * Math.PI) / 0.3)) + 1f;
            case EaseType.easeOutBounce:
                if (v < 1f / 2.75f)
                {
                    return 7.5625f * v * v;
                }
                if (v < 2f / 2.75f)
                {
                    v -= 1.5f / 2.75f;
                    return 7.5625f * v * v + 0.75f;
                }
                if (v < 2.5f / 2.75f)
                {
                    v -= 2.25f / 2.75f;
                    return 7.5625f * v * v + 0.9375f;
                }
                v -= 2.625f / 2.75f;
                return 7.5625f * v * v + 0.984375f;
            default:
                return v;
        }
    }
}
