// Stand-in for the Unity engine's services: Time, Input (fed by host/), Screen, Application (facts
// of the device come from settings), PlayerPrefs (a file under persistentDataPath), Resources
// (text files under Resources/, prefabs that host/ registers, blank art), Debug, and the settings
// that every stand-in reads (environment variables, or values a test sets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>The stand-ins' settings: environment variables, overridable in-process.</summary>
    public static class StubSettings
    {
        public static readonly Dictionary<string, string> Overrides = new Dictionary<string, string>();
        public static string Get(string name, string fallback = null)
        {
            if (Overrides.TryGetValue(name, out string v)) return v;
            v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
        public static int Int(string name, int fallback) => int.TryParse(Get(name), out int v) ? v : fallback;
        public static bool On(string name, bool fallback) { string v = Get(name); return v == null ? fallback : (v == "1" || v == "on" || v == "true" || v == "yes"); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// realtimeSinceStartup advances only with frames here, unlike Unity, where it follows the
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static bool inFixedStep;
        static float frameDelta;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            frameDelta = dt * timeScale;
            time += frameDelta;
        }
        internal static void Reset() { time = 0; unscaledTime = 0; frameCount = 0; timeScale = 1f; frameDelta = 0; inFixedStep = false; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressQueue = new HashSet<KeyCode>();
        static bool mouse, mouseWas, pendingMouse;
        static Vector3 pendingPosition;
        public static Vector3 mousePosition { get; private set; }

        /// <summary>host/: the key goes down this frame and up the next.</summary>
        public static void PressKey(KeyCode key) => pressQueue.Add(key);
        /// <summary>host/: the finger's state for the next frame.</summary>
        public static void SetPointer(bool pressed, Vector2 position) { pendingMouse = pressed; pendingPosition = position; }

        internal static void BeginFrame()
        {
            // Keys are cleared each frame, so GetKey is true for one frame only, unlike Unity,
            // where it stays true while the key is held.
            keys.Clear();
            foreach (KeyCode k in pressQueue) { keys.Add(k); down.Add(k); }
            pressQueue.Clear();
            mouseWas = mouse;
            mouse = pendingMouse;
            mousePosition = pendingPosition;
        }
        internal static void EndFrame() { down.Clear(); }
        internal static void Reset() { keys.Clear(); down.Clear(); pressQueue.Clear(); mouse = mouseWas = pendingMouse = false; }

        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKey(KeyCode k) => keys.Contains(k);
        /// <summary>
        /// Only button 0 is modelled and other buttons always give false here, unlike Unity, which
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => b == 0 && mouse && !mouseWas;
        public static bool GetMouseButton(int b) => b == 0 && mouse;
        public static bool GetMouseButtonUp(int b) => b == 0 && !mouse && mouseWas;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width => StubSettings.Int("STUB_SCREEN_WIDTH", 1080);
        public static int height => StubSettings.Int("STUB_SCREEN_HEIGHT", 1920);
        public static int sleepTimeout { get; set; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability =>
            StubSettings.On("STUB_NETWORK", true) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        public static string version => StubSettings.Get("STUB_APP_VERSION", "1.0.0");
        public static string identifier => StubSettings.Get("STUB_APP_ID", "com.example.freekick");
        public static string persistentDataPath
        {
            get
            {
                string dir = StubSettings.Get("STUB_DATA_DIR", Path.Combine(Path.GetTempPath(), "freekick-profile"));
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/');
        public static int targetFrameRate { get; set; } = 30;
        public static event Action<string> URLOpened;

        public static void OpenURL(string url)
        {
            Console.WriteLine("open url: " + url);
            URLOpened?.Invoke(url);
        }

        public static void Quit()
        {
            Console.WriteLine("application quit");
            // Quit ends the process at once, so scripts get no OnApplicationQuit, unlike Unity.
            Environment.Exit(0);
        }

        public static void LoadLevel(string name) => Engine.LoadSceneAsync(name, true);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadSceneAsync(name, false);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        internal static void Reload() { values = null; }
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in Values) sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            File.WriteAllText(file, sb.ToString());
        }
        /// <summary>
        /// Every set writes the file at once here, unlike Unity, which writes on Save or on quit.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public static class Resources
    {
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            GameObject prefab = Engine.LoadPrefab(path);
            if (prefab != null) return prefab;
            // A missing asset under Graphics/ gives a blank 4x4 texture here, unlike Unity, which
            // gives null.
            if (path.StartsWith("Graphics/"))
            {
                if (!art.TryGetValue(path, out Object t) || t == null) art[path] = t = new Texture2D(4, 4) { name = path.Substring(path.LastIndexOf('/') + 1) };
                return t;
            }
            return null;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static bool verbose => StubSettings.On("STUB_LOG", false);
        /// <summary>
        /// Logging is silent unless STUB_LOG is on, and warnings and errors go the same way, unlike
        /// Unity, which always logs them.
        /// </summary>
        public static void Log(object message) { if (verbose) Console.Error.WriteLine(message); }
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
