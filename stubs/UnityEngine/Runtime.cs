// Stand-in for Unity's runtime statics: Debug, Time, Input, Application, Screen, Cursor, PlayerPrefs, Resources, QualitySettings, LayerMask.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Unity writes to its player log and console with a stack trace, but this prints one line
        /// to standard output and ignores any context object.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(Format(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Format(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.WriteLine("Error: " + Format(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        private static string Format(object message) => message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);
    }

    public static class Time
    {
        internal static float timeValue;
        internal static float unscaledTimeValue;
        internal static float deltaTimeValue;
        internal static float unscaledDeltaTimeValue;
        internal static int frameCountValue;
        internal static float realtimeValue;

        public static float time => timeValue;
        public static float deltaTime => deltaTimeValue;
        public static float unscaledTime => unscaledTimeValue;
        public static float unscaledDeltaTime => unscaledDeltaTimeValue;
        public static float realtimeSinceStartup => realtimeValue;
        public static int frameCount => frameCountValue;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
    }

    // Fed by the player: a key pressed or released between frames counts as down or up during the next frame.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly List<(KeyCode key, bool press)> pending = new List<(KeyCode, bool)>();
        internal static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        internal static Vector3 mousePositionValue;
        internal static Vector2 mouseScrollDeltaValue;
        private static Vector2 pendingScroll;

        internal static void Press(KeyCode key) => pending.Add((key, true));
        internal static void Release(KeyCode key) => pending.Add((key, false));
        internal static void Tap(KeyCode key) { pending.Add((key, true)); releaseAfterFrame.Add(key); }
        internal static void Scroll(float delta) => pendingScroll.y += delta;

        internal static void BeginFrame()
        {
            // One change a key a frame: a later press or release of the same key waits for the next frame.
            HashSet<KeyCode> changed = new HashSet<KeyCode>();
            foreach ((KeyCode key, bool press) change in pending.ToList())
            {
                if (!changed.Add(change.key)) continue;
                pending.Remove(change);
                if (change.press && held.Add(change.key)) down.Add(change.key);
                if (!change.press && held.Remove(change.key)) up.Add(change.key);
            }
            mouseScrollDeltaValue = pendingScroll;
            pendingScroll = Vector2.zero;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseScrollDeltaValue = Vector2.zero;
            foreach (KeyCode key in releaseAfterFrame) pending.Insert(0, (key, false));
            releaseAfterFrame.Clear();
        }

        internal static int resetFrame = -1;
        private static bool Live => resetFrame != Time.frameCount;

        public static bool GetKey(KeyCode key) => Live && held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Live && down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Live && up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => Live && held.Count > 0;
        public static bool anyKeyDown => Live && down.Count > 0;
        public static Vector3 mousePosition => mousePositionValue;
        public static Vector2 mouseScrollDelta => mouseScrollDeltaValue;

        // Every key and button reads as released for the rest of this frame.
        public static void ResetInputAxes()
        {
            resetFrame = Time.frameCount;
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13
    }

    public static class Application
    {
        // The folder comes from the UNITY_PERSISTENT_DATA_PATH setting; by default a folder under the user's home.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Siphonophore");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isQuitting { get; internal set; }

        /// <summary>
        /// Unity closes the player here. This stub only raises isQuitting, a flag of its own that
        /// Unity doesn't have.
        /// </summary>
        public static void Quit()
        {
            isQuitting = true;
        }

        /// <summary>
        /// Unity hands the address to the system browser, but this stub only prints it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real window size. Here the size starts at 1920×1080 and changes only
        /// through the internal setters.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        // The Unity player keeps the window mode in its PlayerPrefs and starts in it the next time.
        public static bool fullScreen
        {
            get => PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1) != 0;
            // Unity also switches the window mode at the end of the frame, but this setter only
            // writes the stored preference.
            set => PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", value ? 1 : 0);
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        /// <summary>
        /// Unity applies these to the system cursor, but here they are plain values with no effect.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    // Stored in a file in persistentDataPath, one "key<TAB>type<TAB>value" a line.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Unity keeps changes in memory until Save or a normal quit. Here each setter, and
        /// DeleteKey, rewrites the whole file at once.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) { Values.Remove(key); Save(); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    // Assets and prefabs registered by the start content under their Resources paths.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Register(string path, Object asset) { assets[path] = asset; }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue(path, out Object asset) || !asset) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go ? go.GetComponent(systemTypeInstance) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/');
            return assets.Where(p => prefix.Length == 0 || p.Key == prefix || p.Key.StartsWith(prefix + "/"))
                .Select(p => p.Value is T t ? t : p.Value is GameObject go ? go.GetComponent<T>() : null)
                .Where(t => t != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = new List<T>(LoadAll<T>(""));
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go is T g) found.Add(g);
                found.AddRange(go.GetComponents<T>());
            }
            return found.Distinct().ToArray();
        }
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        /// <summary>
        /// Unity reads layer names from the project's tag and layer settings. This table fixes the
        /// built-in names and leaves the rest unnamed, so NameToLayer of any other name gives -1.
        /// </summary>
        internal static readonly string[] layerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
