/*
 * The start: what the Unity player does before the scripts run. It registers the scenes and the
 * prefab table, gives the null public object fields of a scene's or prefab's components blank
 * objects (what a scene with blank art holds), loads the first scene, then runs frames between the
 * typed commands that stand in for the touch screen and the scene's buttons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class N5Start
{
    public static void Main(string[] args)
    {
        Boot(args.Length > 0 ? args[0] : "S1_Load", null);
        string line;
        while (!Host.Quitting && (line = Console.ReadLine()) != null)
        {
            if (!Command(line))
                break;
        }
        Host.Shutdown();
    }

    /// <summary>Resets the engine, registers the scenes and prefabs and loads the given scene.</summary>
    public static void Boot(string scene, string dataPath)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Host.Reset(dataPath);
        Host.Prepared = FillBlanks;
        N5Scenes.Register();
        N5Prefabs.Register();
        Host.LoadScene(scene);
    }

    /// <summary>Runs one typed command; false once the game should end.</summary>
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        switch (words[0])
        {
            case "wait":
                Host.Run(Num(words, 1, 1f));
                break;
            case "tap":
                Drag(new Vector2(Num(words, 1, 0f), Num(words, 2, 0f)), new Vector2(Num(words, 1, 0f), Num(words, 2, 0f)), 0f);
                break;
            case "drag":
                Drag(new Vector2(Num(words, 1, 0f), Num(words, 2, 0f)), new Vector2(Num(words, 3, 0f), Num(words, 4, 0f)), Num(words, 5, 0.5f));
                break;
            case "key":
                Host.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                Host.Frame();
                break;
            case "click":
                Click(words[1], words.Length > 2 ? string.Join(" ", words, 2, words.Length - 2) : null);
                Host.Frame();
                break;
            case "show":
                Show();
                break;
            case "quit":
                Application.Quit();
                return false;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
        return !Host.Quitting;
    }

    private static float Num(string[] words, int index, float fallback)
    {
        return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
    }

    private static void Drag(Vector2 from, Vector2 to, float seconds)
    {
        Host.Touch(TouchPhase.Began, from);
        Host.Frame();
        int frames = (int)Math.Round(seconds / Host.FrameTime);
        for (int i = 1; i <= frames; i++)
        {
            float t = (float)i / frames;
            Host.Touch(TouchPhase.Moved, new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t));
            Host.Frame();
        }
        Host.Touch(TouchPhase.Ended, to);
        Host.Frame();
    }

    /// <summary>Calls a public handler on the live component of that type, as a scene button does.</summary>
    public static void Click(string target, string argument)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot);
        string methodName = target.Substring(dot + 1);
        MonoBehaviour component = null;
        foreach (MonoBehaviour mb in (MonoBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
            if (mb.GetType().Name == typeName)
            {
                component = mb;
                break;
            }
        if (component == null)
        {
            Console.WriteLine("click: no live " + typeName);
            return;
        }
        foreach (MethodInfo m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
        {
            ParameterInfo[] ps = m.GetParameters();
            if (m.Name != methodName || ps.Length != (argument == null ? 0 : 1))
                continue;
            object[] args = argument == null ? null : new object[] { Convert(argument, ps[0].ParameterType) };
            try
            {
                m.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Host.Exceptions.Add(e.InnerException.ToString());
                Console.WriteLine(e.InnerException);
            }
            return;
        }
        Console.WriteLine("click: no public " + methodName + " on " + typeName);
    }

    private static object Convert(string value, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, value, true);
        if (type == typeof(string))
            return value;
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    /// <summary>Prints each active Text's object name and text.</summary>
    public static void Show()
    {
        foreach (Text text in (Text[])UnityEngine.Object.FindObjectsOfType(typeof(Text)))
            if (!string.IsNullOrEmpty(text.text))
                Console.WriteLine(text.name + ": " + text.text.Replace("\n", " / "));
    }

    /// <summary>
    /// Gives each null public object field of the new objects' project components a blank object
    /// named after the field; a field of a project component type gets that component where the
    /// new objects hold one.
    /// </summary>
    private static void FillBlanks(List<GameObject> created)
    {
        for (int i = 0; i < created.Count; i++)
        {
            GameObject go = created[i];
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c.GetType().Assembly != typeof(N5Start).Assembly)
                    continue;
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector), true))
                        continue;
                    object blank = Blank(f.FieldType, f.Name, go, created);
                    if (blank != null)
                        f.SetValue(c, blank);
                }
            }
        }
    }

    private static object Blank(Type type, string name, GameObject owner, List<GameObject> created)
    {
        if (type.IsAbstract || !typeof(UnityEngine.Object).IsAssignableFrom(type))
            return null;
        if (type == typeof(GameObject))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return go;
        }
        if (type.Assembly == typeof(N5Start).Assembly)
        {
            foreach (GameObject other in created)
            {
                Component existing = FindComponent(other, type);
                if (existing != null)
                    return existing;
            }
            return null;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(owner.transform, false);
            return type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
        }
        UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
        asset.name = name;
        return asset;
    }

    private static Component FindComponent(GameObject go, Type type)
    {
        foreach (Component c in go.GetComponents<Component>())
            if (type.IsInstanceOfType(c))
                return c;
        return null;
    }
}
