// Stands in for the Unity engine (Time, Application, PlayerPrefs, Input, Screen, SystemInfo, QualitySettings):
// written from the game's calls. Time moves by Engine.FrameTime a frame; PlayerPrefs are kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
        public static float timeSinceLevelLoad => time - LevelLoadTime;
        internal static float LevelLoadTime;

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Where PlayerPrefs and saves go: DRATAVIA_DATA, else a folder in the temp directory.</summary>
        public static string persistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("DRATAVIA_DATA") ?? Path.Combine(Path.GetTempPath(), "DrataVia");

        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.dratavia.game";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>
        /// This holds English until a caller sets it, unlike Unity, where the read-only value comes
        /// from the device.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        internal static bool QuitRequested;

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        /// <summary>
        /// This sends OnApplicationQuit at once and only raises a flag, whereas Unity's Quit ends
        /// the player.
        /// </summary>
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>
        /// This only logs the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                return _values;
            }
        }

        /// <summary>Drops what is held in memory, so the next read comes from the file.</summary>
        public static void Reload() => _values = null;

        /// <summary>
        /// This writes the whole file on every change, whereas Unity writes on Save or when
        /// quitting.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToInt32(v) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && !(v is string) ? Convert.ToSingle(v) : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public enum KeyCode { None = 0, Escape = 27, Quote = 39, Slash = 47, J = 106 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input that the host or a test sets: held keys and buttons, touches, the mouse.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtons = new HashSet<int>();
        public static readonly HashSet<int> MouseButtonsDown = new HashSet<int>();
        public static readonly List<Touch> Touches = new List<Touch>();

        public static int touchCount => Touches.Count;
        public static bool GetKey(KeyCode key) => Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => KeysUp.Contains(key);
        public static bool GetMouseButton(int button) => MouseButtons.Contains(button);
        public static bool GetMouseButtonDown(int button) => MouseButtonsDown.Contains(button);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => Environment.MachineName;
        public static string graphicsDeviceVendor => "none";
    }

    public static class QualitySettings
    {
        public static int currentLevel { get; private set; }
        public static void SetQualityLevel(int index) => currentLevel = index;
        /// <summary>
        /// The second argument is ignored here; in Unity it says whether expensive changes apply
        /// now.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => currentLevel = index;
    }
}
