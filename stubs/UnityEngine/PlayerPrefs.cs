// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in memory, or persisted as JSON in a folder the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string s_path;

        /// <summary>Folder holding playerprefs.json; null (default) keeps the prefs in memory only. Setting it loads the file.</summary>
        public static string StoragePath
        {
            get => s_path;
            set { FlushIfDirty(); s_path = value; s_dirty = false; Load(); }
        }
        /// <summary>Full path of the JSON file, or null in memory mode.</summary>
        public static string FilePath => s_path == null ? null : Path.Combine(s_path, FileName);

        static void Load()
        {
            s_values.Clear();
            var f = FilePath;
            if (f == null || !File.Exists(f)) return;
            try
            {
                var o = JObject.Parse(File.ReadAllText(f));
                foreach (var p in o.Properties())
                {
                    var v = p.Value;
                    switch (v.Type)
                    {
                        case JTokenType.Integer: s_values[p.Name] = v.Value<int>(); break;
                        case JTokenType.Float: s_values[p.Name] = v.Value<float>(); break;
                        default: s_values[p.Name] = v.ToString(); break;
                    }
                }
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + f + ": " + e.Message); }
        }

        public static void Save()
        {
            var f = FilePath;
            s_dirty = false;
            if (f == null) return;
            Directory.CreateDirectory(s_path);
            var o = new JObject();
            foreach (var kv in s_values)
                o[kv.Key] = kv.Value switch { int i => new JValue(i), float fl => new JValue(fl), _ => new JValue((string)kv.Value) };
            var tmp = f + ".tmp";
            File.WriteAllText(tmp, o.ToString(Formatting.Indented));
            File.Move(tmp, f, true);
        }

        // Unity writes prefs to disk on Save, on quit and periodically; here also at the end of each frame and at process exit.
        static bool s_dirty, s_hooked;
        static void Changed()
        {
            if (s_path == null) return;
            s_dirty = true;
            if (!s_hooked) { s_hooked = true; AppDomain.CurrentDomain.ProcessExit += (_, __) => FlushIfDirty(); }
        }
        internal static void FlushIfDirty() { if (s_dirty && s_path != null) Save(); }

        public static void SetInt(string key, int value) { s_values[key] = value; Changed(); }
        public static void SetString(string key, string value) { s_values[key] = value ?? ""; Changed(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static void DeleteKey(string key) { if (s_values.Remove(key)) Changed(); }
        public static void DeleteAll() { s_values.Clear(); Changed(); }
    }
}
