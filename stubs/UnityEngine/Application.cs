// Stands in for the Unity engine (headless, deterministic): application, logging, time, input, screen, prefs and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        public static bool isPlaying { get { return true; } }

        public static string loadedLevelName { get; internal set; }

        // Switches at the end of the frame.
        public static void LoadLevel(string name)
        {
            if (Runtime.scenes.Exists(s => s.Key == name)) Runtime.pendingLevel = name;
            else Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
        }

        public static void Quit() { Host.QuitRequested = true; }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // Unity builds this path from the company and product names for each platform, but
                // here it comes from an environment variable or else a fixed Game folder under
                // local application data.
                return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game") : path;
            }
        }

        internal static void RaiseLog(string condition, LogType type, string stackTrace)
        {
            LogCallback handler = logMessageReceivedThreaded;
            if (handler != null) handler(condition, stackTrace ?? new System.Diagnostics.StackTrace(3, false).ToString(), type);
        }
    }

    public sealed class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context is ignored here, whereas in Unity it links the message to an object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        internal static void LogException(Exception e)
        {
            string text = e.GetType().Name + ": " + e.Message;
            Console.WriteLine("[Exception] " + text + Environment.NewLine + e.StackTrace);
            Application.RaiseLog(text, LogType.Exception, e.StackTrace ?? "");
        }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, type, null);
        }
    }

    public sealed class Time
    {
        // A fixed step of 1/60 s per frame.
        public static float time { get { return (float)Runtime.now; } }
        public static float deltaTime { get { return 1f / 60; } }
    }

    public sealed class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720, whereas Unity reports the actual window or display
        /// size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    // The host sets the state between frames (touch is read as mouse button 0).
    public sealed class Input
    {
        internal static bool nextDown;
        internal static Vector3 nextPosition;
        internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool down, wasDown;

        public static Vector3 mousePosition { get; private set; }

        internal static void NextFrame()
        {
            wasDown = down;
            down = nextDown;
            mousePosition = nextPosition;
            keysDown.Clear();
            keysDown.UnionWith(nextKeys);
            nextKeys.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 can ever be down here, whereas Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && down; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down && !wasDown; }
    }

    // Kept in a file under persistentDataPath, written on every change, read on first use.
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static Dictionary<string, object> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (prefs != null && loadedFrom == file) return prefs;
                prefs = new Dictionary<string, object>();
                loadedFrom = file;
                if (File.Exists(file))
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                        prefs[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                return prefs;
            }
        }

        // Every change is written at once; this writes the file again.
        public static void Save()
        {
            Dictionary<string, object> all = Prefs;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(all));
        }

        public static int GetInt(string key, int defaultValue) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return Prefs.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Save();
        }
    }

    // Host-registered assets first, then text files in the Resources folder beside the program.
    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out Object asset)) return asset;
            // Only .json and .txt files are tried here, whereas Unity also loads other text
            // extensions such as .bytes, .csv and .xml as TextAssets, as well as assets of other
            // types.
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return assets[path] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }
}
