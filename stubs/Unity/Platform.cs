// Stand-in for Unity's Application, Screen, PlayerPrefs, Resources, Input, QualitySettings and Profiler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum SystemLanguage { English, German, Unknown }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static string persistentDataPath => StandIn.Player.DataPath;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at a 1080 by 1920 portrait size here, while Unity reports the real
        /// screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class TouchScreenKeyboard
    {
        public static bool hideInput;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, object>();
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && (v is double || v is float || v is long) ? Convert.ToSingle(v) : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void SetInt(string key, int value) => Values[key] = (long)value;
        public static void SetFloat(string key, float value) => Values[key] = (double)value;
        /// <summary>
        /// Only this call writes the file here. Unity also saves PlayerPrefs by itself when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Values));
        }
        internal static void Forget() => values = null;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Only TextAsset is loaded, from files under Resources next to the binary, and every other
        /// type gives an empty array. Unity loads any asset type.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder).Where(f => !f.EndsWith(".meta")).OrderBy(f => f)
                .Select(f => (T)(Object)new TextAsset { name = Path.GetFileNameWithoutExtension(f), text = System.IO.File.ReadAllText(f) }).ToArray();
        }
        /// <summary>
        /// The operation is already done when it is returned. In Unity it completes over later
        /// frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode { Tab, Return, UpArrow, DownArrow, LeftShift, F9, K, M }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static Touch[] currentTouches = new Touch[0];
        internal static Vector3 mouse;
        internal static bool mouseHeld;
        internal static Vector2 scroll;

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKey(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only button 0 is ever reported held here. Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static Vector3 mousePosition => mouse;
        public static Vector2 mouseScrollDelta => scroll;
        public static int touchCount => currentTouches.Length;
        public static Touch[] touches => (Touch[])currentTouches.Clone();
    }

    public static class QualitySettings
    {
        internal static readonly string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int level = 3;
        public static float shadowDistance = 40f;
        public static int antiAliasing = 2;

        public static void IncreaseLevel() => SetLevel(Math.Min(level + 1, names.Length - 1));
        public static void DecreaseLevel() => SetLevel(Math.Max(level - 1, 0));
        private static void SetLevel(int value)
        {
            level = value;
            Debug.Log("Quality level: " + names[level]);
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>
        /// These figures come from the .NET garbage collector. Unity's Profiler reports the
        /// engine's own memory.
        /// </summary>
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0, GC.GetGCMemoryInfo().HeapSizeBytes - GC.GetTotalMemory(false));
    }
}
