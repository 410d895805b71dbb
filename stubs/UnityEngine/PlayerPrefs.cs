// Stand-in for UnityEngine.PlayerPrefs: ints, floats and strings by key, in memory and, when the host names
// one (Host.PrefsFile), in a text file: one "type key value" line per key, key and value URL-escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool loaded;
        static string file;

        internal static string File
        {
            get { return file; }
            set { file = value; values.Clear(); loaded = false; }
        }

        static void Load()
        {
            if (loaded)
                return;
            loaded = true;
            if (file == null || !System.IO.File.Exists(file))
                return;
            foreach (string line in System.IO.File.ReadAllLines(file))
            {
                string[] parts = line.Split(' ');
                if (parts.Length != 3)
                    continue;
                string key = Uri.UnescapeDataString(parts[1]);
                string text = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "i")
                    values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (parts[0] == "f")
                    values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                else
                    values[key] = text;
            }
        }

        /// <summary>
        /// Internal here, while Unity's PlayerPrefs.Save is public.
        /// </summary>
        internal static void Save()
        {
            if (file == null)
                return;
            Load();
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(type + " " + Uri.EscapeDataString(pair.Key) + " " + Uri.EscapeDataString(text));
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            System.IO.File.WriteAllLines(file, lines);
        }

        /// <summary>
        /// Every change writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until PlayerPrefs.Save or quitting.
        /// </summary>
        static void Set(string key, object value)
        {
            Load();
            values[key] = value;
            Save();
        }

        static T Get<T>(string key, T defaultValue)
        {
            Load();
            object value;
            return values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }

        public static bool HasKey(string key)
        {
            Load();
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Load();
            values.Remove(key);
            Save();
        }
    }
}
