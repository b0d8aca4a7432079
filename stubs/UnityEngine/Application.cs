// Stand-in for Unity's engine part: Application, PlayerPrefs, Screen, Debug and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;

        public static int targetFrameRate { get; set; } = -1;

        // The RUNNER_DATA_PATH setting, else a "runner-game" folder under the local application data.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    persistentDataPath = Environment.GetEnvironmentVariable("RUNNER_DATA_PATH") is string s && s != ""
                        ? s : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "runner-game");
                return dataPath;
            }
            internal set
            {
                dataPath = value;
                Directory.CreateDirectory(value);
            }
        }

        /// <summary>
        /// An unregistered name throws ArgumentException here at once, unlike Unity, which logs an
        /// error; the load itself waits for the end of the current Engine.Frame.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Engine.Scene(name);
            Engine.pendingLoad = name;
        }

        public static void Quit() => Engine.Quit();
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                        prefs[kv.Key] = kv.Value.ValueKind == JsonValueKind.Number ? kv.Value.GetInt32() : kv.Value.GetString();
                return prefs;
            }
        }

        internal static void Reload() => prefs = null;

        /// <summary>
        /// Every set rewrites the whole JSON file at once, unlike Unity, which writes on Save or on
        /// quit.
        /// </summary>
        static void Set(string key, object value)
        {
            Prefs[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed value, unlike Unity, which gives the current screen or window width.
        /// </summary>
        public static int width => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Error.WriteLine(message ?? "Null");
        public static void LogError(object message) => Console.Error.WriteLine(message ?? "Null");
    }

    public static class Resources
    {
        // Textures are read from Resources/<name>.png in the output folder.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!typeof(T).IsAssignableFrom(typeof(Texture2D)) || !File.Exists(file)) return null;
            var tex = new Texture2D(2, 2);
            tex.LoadImage(File.ReadAllBytes(file));
            tex.name = path;
            return tex as T;
        }

        // Every live object, prefabs and inactive ones included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var all = new List<T>();
            foreach (var g in Engine.objects)
            {
                if (g.destroyed) continue;
                if (g is T t) all.Add(t);
                foreach (var c in g.components)
                    if (c is T ct) all.Add(ct);
            }
            return all.ToArray();
        }
    }
}
