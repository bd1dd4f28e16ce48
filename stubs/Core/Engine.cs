// Stand-in for the Unity engine's services: time, log, application, screen, input, PlayerPrefs, Resources, scenes, yield instructions and WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class Time
    {
        private static float s_TimeScale = 1f;
        private static float s_Delta;
        private static float s_Unscaled;

        public static float realtimeSinceStartup { get; private set; }
        internal static float scaledTime { get; private set; }

        public static float deltaTime
        {
            get { return Host.InFixedStep ? fixedDeltaTime : s_Delta; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_Unscaled; }
        }

        public static float fixedDeltaTime
        {
            // Fixed at 0.02 with no setter; Unity lets fixedDeltaTime be set, 0.02 being its
            // default.
            get { return 0.02f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Math.Max(0f, value); }
        }

        internal static void ResetClock()
        {
            s_TimeScale = 1f;
            s_Delta = 0f;
            s_Unscaled = 0f;
            realtimeSinceStartup = 0f;
            scaledTime = 0f;
        }

        internal static void Advance(float frame)
        {
            s_Unscaled = frame;
            s_Delta = frame * s_TimeScale;
            realtimeSinceStartup += frame;
            scaledTime += s_Delta;
        }
    }

    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public sealed class Application
    {
        private static string s_DataPath;

        /// <summary>
        /// Internal here; Unity's persistentDataPath is public.
        /// </summary>
        internal static string persistentDataPath
        {
            get { return s_DataPath; }
        }

        public static string dataPath
        {
            // A Data folder under the save folder, unlike Unity, where dataPath points at the
            // game's own data folder.
            get { return Path.Combine(s_DataPath, "Data"); }
        }

        public static NetworkReachability internetReachability
        {
            // Always answers LAN; Unity reports the device's real reachability.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static RuntimePlatform platform
        {
            // Fixed to LinuxPlayer whatever the host is.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string identifier
        {
            get { return "standin.n5"; }
        }

        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url)
        {
            // Only logs; Unity opens the URL in the system's browser or handler.
            Debug.Log("[phone] open " + url);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.Quitting = true;
        }

        /// <summary>The folder named by N5_DATA_PATH, else ~/.n5, unless a path is given.</summary>
        internal static void SetDataPath(string path)
        {
            s_DataPath = path ?? Environment.GetEnvironmentVariable("N5_DATA_PATH")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".n5");
            Directory.CreateDirectory(s_DataPath);
            Directory.CreateDirectory(dataPath);
        }
    }

    public sealed class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;

        /// <summary>
        /// fullscreen is ignored, and the sizes are only stored, with no window resized.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public sealed class SystemInfo
    {
        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }
    }

    public struct Touch
    {
        private readonly TouchPhase m_Phase;
        private readonly Vector2 m_Position;

        internal Touch(TouchPhase phase, Vector2 position)
        {
            m_Phase = phase;
            m_Position = position;
        }

        public TouchPhase phase
        {
            get { return m_Phase; }
        }

        public Vector2 position
        {
            get { return m_Position; }
        }
    }

    public sealed class Input
    {
        public static Touch[] touches
        {
            get { return Host.touches.ToArray(); }
        }

        public static int touchCount
        {
            get { return Host.touches.Count; }
        }

        public static bool anyKey
        {
            get { return Host.touches.Count > 0 || Host.fingerOnButton; }
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Host.keysUp.Contains(key);
        }
    }

    public sealed class PlayerPrefs
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        internal static void Reload()
        {
            values.Clear();
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                    values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in values)
                sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value)
        {
            values[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v;
            int result;
            if (values.TryGetValue(key, out v) && v.StartsWith("i") && int.TryParse(v.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            float result;
            if (values.TryGetValue(key, out v) && v.StartsWith("f") && float.TryParse(v.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = "s" + value;
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            if (values.TryGetValue(key, out v) && v.StartsWith("s"))
                return v.Substring(1);
            return defaultValue;
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        internal TextAsset(string text)
        {
            m_Text = text;
        }

        public string text
        {
            get { return m_Text; }
        }
    }

    public sealed class Resources
    {
        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir))
                return null;
            // Any matching file comes back as a TextAsset; Unity returns the asset as its own
            // type, such as a texture.
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject))
                return Host.Prefab(path.Substring(path.LastIndexOf('/') + 1)) as T;
            if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object))
                return Load(path) as T;
            // A missing asset gives a blank instance named after the path here; Unity's
            // Resources.Load returns null.
            T blank = (T)Activator.CreateInstance(typeof(T), true);
            blank.name = path;
            return blank;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            // The path is ignored: GameObject gets every prefab the host knows, any other type an
            // empty array; Unity loads only the assets under the path.
            if (typeof(T) == typeof(GameObject))
                foreach (string name in new List<string>(Host.PrefabNames()))
                    list.Add(Host.Prefab(name) as T);
            return list.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and is done at once.
            return new AsyncOperation { isDone = true, progress = 1f };
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Internal here; Unity's AsyncOperation.isDone is a public getter.
        /// </summary>
        internal bool isDone { get; set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class WWW
    {
        private readonly string m_Url;

        public WWW(string url)
        {
            m_Url = url;
            // Never connects: error is always set and texture always null, where Unity's WWW
            // downloads the URL.
            Debug.Log("[network] no network for " + url);
        }

        public string error
        {
            get { return "Cannot connect to destination host: " + m_Url; }
        }

        public Texture2D texture
        {
            get { return null; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        private static readonly List<KeyValuePair<string, AsyncOperation>> loading = new List<KeyValuePair<string, AsyncOperation>>();

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            loading.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        /// <summary>Each frame a load gets on by 0.3 up to 0.9, then waits for allowSceneActivation.</summary>
        internal static void Tick()
        {
            foreach (KeyValuePair<string, AsyncOperation> pair in loading.ToArray())
            {
                AsyncOperation op = pair.Value;
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    loading.Remove(pair);
                    Host.LoadScene(pair.Key);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        internal static void ResetLoads()
        {
            loading.Clear();
        }
    }
}
