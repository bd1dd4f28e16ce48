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
        bindings.Clear();
        boundComponents.Clear();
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
            case "press":
                Finger();
                Press(words.Length > 1 ? words[1] : "", (int)Num(words, 2, 1f));
                Host.Frame();
                break;
            case "click":
                Finger();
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

    /// <summary>A finger rests on the button for a frame before it lifts and the button acts.</summary>
    private static void Finger()
    {
        Host.FingerOnButton();
        Host.Frame();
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

    /// <summary>
    /// Calls a public handler on the live component of that type, as a scene button does; where a
    /// bound Button or Toggle calls it, through that button.
    /// </summary>
    public static void Click(string target, string argument)
    {
        BindLive();
        bool any = false;
        Selectable[] active = (Selectable[])UnityEngine.Object.FindObjectsOfType(typeof(Selectable));
        foreach (Binding b in bindings)
            if (b.target == target && (b.control is Toggle || b.argument == argument))
            {
                any = true;
                if (Array.IndexOf(active, b.control) >= 0)
                {
                    Tap(b.control, "click: ");
                    return;
                }
            }
        if (any)
        {
            Console.WriteLine("click: the button that calls " + target + " is not active");
            return;
        }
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
        MethodInfo m = Handler(component.GetType(), methodName, argument == null ? 0 : 1);
        if (m == null)
        {
            Console.WriteLine("click: no public " + methodName + " on " + typeName);
            return;
        }
        object[] args;
        try
        {
            args = argument == null ? null : new object[] { Convert(argument, m.GetParameters()[0].ParameterType) };
        }
        catch (Exception)
        {
            Console.WriteLine("click: " + argument + " is no " + m.GetParameters()[0].ParameterType.Name + " for " + methodName);
            return;
        }
        Call(() => m.Invoke(component, args));
    }

    private static MethodInfo Handler(Type type, string name, int parameters)
    {
        foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            if (m.Name == name && m.GetParameters().Length == parameters)
                return m;
        return null;
    }

    /// <summary>Runs a handler; what it throws is printed and kept, as the player logs it and goes on.</summary>
    private static void Call(Action handler)
    {
        try
        {
            handler();
        }
        catch (Exception e)
        {
            Exception inner = e is TargetInvocationException ? e.InnerException : e;
            Host.Exceptions.Add(inner.ToString());
            Console.WriteLine(inner);
        }
    }

    /// <summary>Taps the n-th active Button or Toggle of that object name, as a finger on it does.</summary>
    public static void Press(string name, int n)
    {
        BindLive();
        foreach (Selectable control in (Selectable[])UnityEngine.Object.FindObjectsOfType(typeof(Selectable)))
            if ((control is Button || control is Toggle) && control.name == name && --n == 0)
            {
                Tap(control, "press: ");
                return;
            }
        Console.WriteLine("press: no active " + name);
    }

    /// <summary>An interactable Button runs its onClick, an interactable Toggle turns on.</summary>
    private static void Tap(Selectable control, string command)
    {
        if (!control.interactable)
            Console.WriteLine(command + control.name + " is not interactable");
        else if (control is Button)
            Call(((Button)control).onClick.Invoke);
        else
            Call(() => ((Toggle)control).isOn = true);
    }

    /// <summary>
    /// What the scene files bind: "Type.field METHOD [ARG]", the field a Button or Toggle, or an
    /// array of them whose element i puts i for {0} and i + 1 for {1}. A Toggle passes its value.
    /// </summary>
    private static readonly string[] SceneBindings =
    {
        "N5GameMaster.buttonSkill1 ON_CLICK_Skill1", "N5GameMaster.buttonSkill2 ON_CLICK_Skill2", "N5GameMaster.buttonSkill3 ON_CLICK_Skill3",
        "N5GameMaster.buttonWatchAd ON_CLICK_AD", "N5GameMaster.buttonShopGem ON_CLICK_STORE_GEM",
        "N5GameMaster.buttonKnightManage ON_CLICK_KNIGHT_MANAGE", "N5GameMaster.buttonKnightManageDelete ON_CLICK_KNIGHT_DELETE",
        "N5GameMaster.toggleKnightDisplayNormal ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT",
        "N5GameMaster.toggleKnightDisplaySpecial ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL",
        "N5GameMaster.toggleKnightDisplayCannon ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON",
        "N5GameMaster.arrayButtonCannonSlot ON_CLICK_CANNON_SELECT {0}", "N5GameMaster.buttonCloseUpgradeDone ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM",
        "N5GameMaster.buttonQuickChallenge1 ON_CLICK_CONTINUE_QUICK 0", "N5GameMaster.buttonQuickChallenge2 ON_CLICK_CONTINUE_QUICK 1",
        "N5GameMaster.buttonQuickChallenge3 ON_CLICK_CONTINUE_QUICK 2", "N5GameMaster.buttonQuickChallenge4 ON_CLICK_CONTINUE_QUICK 3",
        "N5GameMaster.buttonQuickChallenge5 ON_CLICK_CONTINUE_QUICK 4", "N5GameMaster.buttonClearWatchAd ON_CLICK_CLEAR_GEM_FREE",
        "N5GameMaster.buttonStoreGemWatchAd ON_CLICK_STORE_GEM_FREE", "N5GameMaster.buttonStoreGoldWatchAd ON_CLICK_STORE_GOLD_FREE",
        "N5GameMaster.buttonLeaderboardResult ON_CLICK_LEADERBOARD", "N5GameMaster.buttonLogout ON_CLICK_SETTING_LOGOUT",
        "N5GameMaster.buttonDatabakcup ON_CLICK_SETTING_BACKUP", "N5GameMaster.buttonDataRestore ON_CLICK_SETTING_RESTORE",
        "N5GameMaster.buttonSettingClose ON_CLICK_SETTING_CLOSE", "N5GameMaster.toggleApplinkPopup ON_CLICK_APPLINK_NO_POPUP24_01",
        "N5GameMaster.arrayToggleNewArriveNoPopup ON_CLICK_NEW_ARRIVE_NO_POPUP24_0{1}",
        "N5Lobby.buttonLeaderboard ON_CLICK_LEADERBOARD", "N5Lobby.buttonAchievement ON_CLICK_ACHIEVEMENT",
        "N5UIDialogPlay.buttonPlayWithAd ON_CLICK_START_WITH_AD", "N5UIDialogPlay.buttonPlayImmediately ON_CLICK_START_IMMEDIATELY",
    };

    private class Binding
    {
        public Selectable control;
        public string target, argument;
    }

    private static readonly List<Binding> bindings = new List<Binding>();
    private static readonly HashSet<Component> boundComponents = new HashSet<Component>();

    /// <summary>Binds the live components not yet bound: a prefab's copy, as its scene file's bindings are copied with it.</summary>
    private static void BindLive()
    {
        foreach (MonoBehaviour mb in (MonoBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
            if (mb.GetType().Assembly == typeof(N5Start).Assembly)
                Bind(mb);
    }

    /// <summary>Adds the listeners that the scene files give the component's Buttons and Toggles.</summary>
    private static void Bind(Component c)
    {
        if (!boundComponents.Add(c))
            return;
        string type = c.GetType().Name + ".";
        foreach (string entry in SceneBindings)
        {
            string[] words = entry.Split(' ');
            if (!words[0].StartsWith(type))
                continue;
            object value = c.GetType().GetField(words[0].Substring(type.Length)).GetValue(c);
            Selectable[] controls = value as Selectable[] ?? new[] { (Selectable)value };
            for (int i = 0; i < controls.Length; i++)
            {
                Binding b = new Binding { control = controls[i], target = type + string.Format(words[1], i, i + 1) };
                if (b.control == null)
                    continue;
                Toggle toggle = b.control as Toggle;
                b.argument = words.Length > 2 && toggle == null ? string.Format(words[2], i, i + 1) : null;
                MethodInfo m = Handler(c.GetType(), b.target.Substring(type.Length), b.argument != null || toggle != null ? 1 : 0);
                object[] args = b.argument == null ? null : new[] { Convert(b.argument, m.GetParameters()[0].ParameterType) };
                if (toggle != null)
                    toggle.onValueChanged.AddListener(on => m.Invoke(c, new object[] { on }));
                else
                    ((Button)b.control).onClick.AddListener(() => m.Invoke(c, args));
                bindings.Add(b);
            }
        }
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
                Bind(c);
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
