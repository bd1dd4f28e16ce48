// Stand-in for the Unity player loop (the host's part): object lifetime, messages, coroutines, frames, scenes, prefabs and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal bool done;
    }

    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> live = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static List<GameObject> building;
        private static int assetDepth;
        private static float fixedAccumulator;
        private static bool inFixedStep;

        internal static List<Touch> touches = new List<Touch>();
        internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static bool fingerOnButton;

        /// <summary>Called with the objects a scene or prefab method created, before their scripts wake.</summary>
        public static Action<List<GameObject>> Prepared;

        /// <summary>Each exception caught in a message, coroutine or frame action.</summary>
        public static readonly List<string> Exceptions = new List<string>();

        public static bool Quitting { get; internal set; }
        public static int FrameCount { get; private set; }
        public static string CurrentScene { get; private set; }
        internal static bool BuildingAsset { get { return assetDepth > 0; } }
        internal static bool InFixedStep { get { return inFixedStep; } }

        /// <summary>What the player does when the app ends: every object gets OnDisable and OnDestroy (the loaded scene's first, those kept on load last), then PlayerPrefs are written.</summary>
        public static void Shutdown()
        {
            // Shutdown sends no OnApplicationQuit message. Unity sends OnApplicationQuit to
            // scripts before it tears the objects down.
            foreach (GameObject go in new List<GameObject>(live))
                if (go && go.transform.parent == null && !go.keepOnLoad)
                    DestroyNow(go, true);
            foreach (GameObject go in new List<GameObject>(live))
                if (go && go.transform.parent == null)
                    DestroyNow(go, true);
            if (Application.persistentDataPath != null)
                PlayerPrefs.Save();
        }

        /// <summary>When set, each reset seeds Random with it, so that a run repeats.</summary>
        public static int? Seed;

        /// <summary>Ends the running game, if any, and starts a fresh engine saving under dataPath.</summary>
        public static void Reset(string dataPath)
        {
            Shutdown();
            Random.Seed(Seed ?? Environment.TickCount);
            live.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            scenes.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            Exceptions.Clear();
            touches.Clear();
            keysUp.Clear();
            building = null;
            assetDepth = 0;
            fixedAccumulator = 0f;
            Quitting = false;
            FrameCount = 0;
            CurrentScene = null;
            Time.ResetClock();
            // Every reset fixes the screen at 720 by 1280. Unity reports the actual resolution of
            // the device or window.
            Screen.width = 720;
            Screen.height = 1280;
            Application.SetDataPath(dataPath);
            PlayerPrefs.Reload();
            LayerMask.ResetLayers();
            SceneManagement.SceneManager.ResetLoads();
            Social.Forget();
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            prefabBuilders[name] = build;
        }

        internal static GameObject Prefab(string name)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(name, out prefab))
                return prefab;
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(name, out build))
                return null;
            prefab = Asset(build);
            prefab.name = name;
            prefabs[name] = prefab;
            return prefab;
        }

        /// <summary>Builds an object that stays out of the scene, as a prefab asset does: no scripts run on it.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            assetDepth++;
            List<GameObject> outer = building;
            building = new List<GameObject>();
            try
            {
                GameObject asset = build();
                Prepared?.Invoke(building);
                return asset;
            }
            finally
            {
                building = outer;
                assetDepth--;
            }
        }

        internal static IEnumerable<string> PrefabNames()
        {
            return prefabBuilders.Keys;
        }

        /// <summary>Destroys the current scene's objects (not those kept on load) and builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in new List<GameObject>(live))
                if (go && go.transform.parent == null && !go.keepOnLoad)
                    DestroyNow(go, true);
            CurrentScene = name;
            Build(scenes[name]);
        }

        /// <summary>Runs a method that creates objects, then wakes them all as a loaded scene does.</summary>
        public static void Build(Action build)
        {
            List<GameObject> outer = building;
            List<GameObject> created = new List<GameObject>();
            building = created;
            try
            {
                build();
                Prepared?.Invoke(created);
            }
            finally
            {
                building = outer;
            }
            foreach (GameObject go in created)
                if (go)
                    RefreshActive(go);
        }

        internal static void Register(GameObject go)
        {
            if (building != null)
                building.Add(go);
            if (!go.isAsset)
                live.Add(go);
        }

        internal static List<GameObject> LiveObjects()
        {
            live.RemoveAll(g => g.destroyed);
            return new List<GameObject>(live);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.isAsset)
                behaviours.Add(mb);
            if (building == null && !c.gameObject.isAsset)
                RefreshActive(c.gameObject);
        }

        // ---- activation and messages ----

        internal static void RefreshActive(GameObject root)
        {
            if (root.isAsset || root.destroyed)
                return;
            if (building != null && IsBuilding(root))
                return;
            List<GameObject> order = new List<GameObject>();
            Collect(root, order);
            foreach (GameObject go in order)
            {
                bool now = go.activeInHierarchy;
                if (now == go.activeCached)
                {
                    if (now)
                        foreach (Component c in new List<Component>(go.components))
                            if (c is MonoBehaviour mb && !mb.awoken)
                                Wake(mb);
                    continue;
                }
                go.activeCached = now;
                foreach (Component c in new List<Component>(go.components))
                {
                    if (c is AudioSource source && source.enabled)
                        source.Running(now);
                    if (!(c is MonoBehaviour mb) || !c)
                        continue;
                    if (now)
                    {
                        if (!mb.awoken)
                            Wake(mb);
                        else
                            RefreshEnabled(mb);
                    }
                    else
                    {
                        RefreshEnabled(mb);
                        StopCoroutines(mb, null);
                    }
                }
            }
        }

        private static bool IsBuilding(GameObject go)
        {
            foreach (GameObject b in building)
                if (b == go)
                    return true;
            return false;
        }

        private static void Collect(GameObject go, List<GameObject> order)
        {
            order.Add(go);
            foreach (Transform child in new List<Transform>(go.transform.children))
                Collect(child.gameObject, order);
        }

        private static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake", null);
            if (mb && mb.gameObject.activeInHierarchy)
                RefreshEnabled(mb);
        }

        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            if (!mb.awoken || !mb)
                return;
            bool shouldRun = mb.enabled && mb.gameObject.activeInHierarchy;
            if (shouldRun && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable", null);
            }
            else if (!shouldRun && mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable", null);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            string key = type.FullName + "." + name + "/" + parameterCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            methodCache[key] = found;
            return found;
        }

        private static bool Call(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo m = null;
            if (arg != null)
                m = FindMethod(mb.GetType(), message, 1);
            if (m == null)
                m = FindMethod(mb.GetType(), message, 0);
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null);
                if (result is IEnumerator routine && mb && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            return true;
        }

        internal static void Report(Exception e)
        {
            string line = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            Exceptions.Add(line);
            Console.WriteLine(line);
        }

        internal static void SendMessage(GameObject go, string method, object arg)
        {
            if (!go)
                return;
            foreach (Component c in new List<Component>(go.components))
                if (c is MonoBehaviour mb && c)
                    Call(mb, method, arg);
        }

        internal static void SendMessage(string objectName, string method, object arg)
        {
            GameObject go = GameObject.Find(objectName);
            if (go == null)
                Debug.Log("SendMessage: no object named " + objectName);
            else
                SendMessage(go, method, arg);
        }

        internal static void NextFrame(Action action)
        {
            nextFrame.Add(action);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj)
        {
            if (obj is GameObject go && go.isAsset)
                return;
            if (!destroyQueue.Contains(obj))
                destroyQueue.Add(obj);
        }

        private static void DestroyNow(Object obj, bool messages)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                List<GameObject> order = new List<GameObject>();
                Collect(go, order);
                if (messages)
                    foreach (GameObject g in order)
                        foreach (Component c in new List<Component>(g.components))
                            if (c is MonoBehaviour mb)
                                Disable(mb);
                foreach (GameObject g in order)
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb)
                            behaviours.Remove(mb);
                    }
                    g.destroyed = true;
                }
                Transform parent = go.transform.parent;
                if (parent != null)
                    parent.children.Remove(go.transform);
                live.RemoveAll(g => g.destroyed);
            }
            else if (obj is Component comp)
            {
                if (messages && comp is MonoBehaviour mb)
                    Disable(mb);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                if (comp is MonoBehaviour behaviour)
                    behaviours.Remove(behaviour);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            StopCoroutines(mb, null);
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable", null);
            }
            if (mb.awoken)
                Call(mb, "OnDestroy", null);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, methodName = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && (name == null || co.methodName == name))
                    co.done = true;
        }

        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = current;
                if (current is WaitForSeconds wait)
                    co.resumeAt = Time.scaledTime + wait.seconds;
                return;
            }
        }

        private static bool Ready(Coroutine co, int phase)
        {
            object w = co.waitFor;
            if (w is WaitForFixedUpdate)
                return phase == 1;
            if (w is WaitForEndOfFrame)
                return phase == 3;
            if (phase != 2)
                return false;
            if (w is WaitForSeconds)
                return Time.scaledTime >= co.resumeAt - 1e-5f;
            if (w is Coroutine other)
                return other.done;
            if (w is AsyncOperation op)
                return op.isDone;
            return true;
        }

        private static void RunCoroutines(int phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co, phase))
                    Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- frames ----

        public static void Frame()
        {
            FrameCount++;
            // Each frame advances the clock by exactly FrameTime (one sixtieth of a second). Unity
            // instead measures the real time each frame took, so frame length varies there.
            Time.Advance(FrameTime);
            List<Action> actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (Action a in actions)
                Guard(a);
            SceneManagement.SceneManager.Tick();

            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && steps < 10)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                steps++;
                inFixedStep = true;
                Guard(() => Physics.Step(Time.fixedDeltaTime));
                RunCoroutines(1);
                inFixedStep = false;
            }

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb && !mb.started && mb.enableCalled && !mb.gameObject.isAsset)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
            // Start and Update are the only per-frame messages this loop sends. Unity also calls
            // LateUpdate on each enabled script after all Update calls.
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb && mb.started && mb.enableCalled)
                    Call(mb, "Update", null);
            }
            RunCoroutines(2);
            RunCoroutines(3);

            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queue)
                    DestroyNow(o, true);
            }
            touches.Clear();
            keysUp.Clear();
            fingerOnButton = false;
        }

        private static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>Runs frames for the given seconds of frame time, or until the game quits.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Quitting; i++)
                Frame();
        }

        // ---- input ----

        public static void Touch(TouchPhase phase, Vector2 position)
        {
            touches.Clear();
            touches.Add(new Touch(phase, position));
        }

        /// <summary>A finger rests on a button for this frame: anyKey holds, the button takes the touch.</summary>
        public static void FingerOnButton()
        {
            fingerOnButton = true;
        }

        public static void KeyUp(KeyCode key)
        {
            keysUp.Add(key);
        }

        // ---- cloning ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> created = new List<GameObject>();
            GameObject copy = CloneTree(source, null, map, created);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            if (building == null)
                RefreshActive(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<GameObject> created)
        {
            GameObject copy = new GameObject(source.name + (parent == null ? "(Clone)" : ""));
            created.Add(copy);
            copy.activeSelfValue = source.activeSelfValue;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
                copy.transform.SetParentRaw(parent);
            copy.transform.CopyLocal(source.transform);
            foreach (Component c in source.components)
            {
                if (c is Transform || !c)
                    continue;
                Component cc = copy.AddComponentInternal(c.GetType());
                if (cc is MonoBehaviour mb)
                    behaviours.Add(mb);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, copy.transform, map, created);
            return copy;
        }

        private static readonly HashSet<Type> bookkeeping = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour) };

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (bookkeeping.Contains(t))
                    continue;
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine)
                        continue;
                    // For game script types, only public fields are copied. A private field marked
                    // SerializeField therefore keeps its initial value in the clone, whereas
                    // Unity's Instantiate copies it.
                    if (!engine && (!f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>))))
                        continue;
                    if (f.IsInitOnly)
                        continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            object mapped;
            if (value is Object && map.TryGetValue(value, out mapped))
                return mapped;
            // Listeners added at run time are not serialized: a clone's event starts without them.
            if (value is UnityEngine.Events.UnityEventBase)
                return Activator.CreateInstance(value.GetType(), true);
            if (value is Array array && !array.GetType().GetElementType().IsValueType)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is Array valueArray)
                return valueArray.Clone();
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            // A field that holds an instance of a plain Serializable class comes back as the same
            // reference, so the original and the clone share it. Unity's Instantiate gives the
            // clone its own copy of such an instance.
            return value;
        }
    }
}
