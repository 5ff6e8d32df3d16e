// Stand-in for Unity, not Unity: PlayerPrefs kept in a file in persistentDataPath, read back
// on first use, so values survive a restart.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

    public static class PlayerPrefs {
        private static Dictionary<string, object> values;

        private static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        /// <summary>
        /// The file holds each key's type and its value as invariant text, so floats read back
        /// exactly.
        /// </summary>
        private static Dictionary<string, object> Values() {
            if (values != null) { return values; }
            values = new Dictionary<string, object>();
            if (!File.Exists(file)) { return values; }
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file))) {
                var text = pair.Value[1];
                if (pair.Value[0] == "int") { values[pair.Key] = int.Parse(text, CultureInfo.InvariantCulture); }
                else if (pair.Value[0] == "float") { values[pair.Key] = float.Parse(text, CultureInfo.InvariantCulture); }
                else { values[pair.Key] = text; }
            }
            return values;
        }

        /// <summary>
        /// Drops the values held in memory; the next use reads the file again.
        /// </summary>
        internal static void Unload() {
            values = null;
        }

        /// <summary>
        /// Nothing else here writes the file, so values set after the last call are lost on
        /// restart; Unity also saves PlayerPrefs to disk by itself when the application quits.
        /// </summary>
        public static void Save() {
            var data = new Dictionary<string, string[]>();
            foreach (var pair in Values()) {
                var type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                data[pair.Key] = new[] { type, string.Format(CultureInfo.InvariantCulture, "{0}", pair.Value) };
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(data));
        }

        public static bool HasKey(string key) {
            return Values().ContainsKey(key);
        }

        public static void SetInt(string key, int value) {
            Values()[key] = value;
        }

        public static void SetFloat(string key, float value) {
            Values()[key] = value;
        }

        public static void SetString(string key, string value) {
            Values()[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0) {
            object value;
            return Values().TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f) {
            object value;
            return Values().TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "") {
            object value;
            return Values().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }
    }
}
