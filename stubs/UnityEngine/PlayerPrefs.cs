// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not available here): kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>Int, float and string preferences, loaded on first use and written through to the file on every change.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// All values live in one dictionary guarded by the Sync lock. Values loads it from the
        /// JSON file on first use or when persistentDataPath changes, and Set and DeleteAll rewrite
        /// the whole file into a temporary file that then replaces it. Loading keeps only integer,
        /// float and string entries.
        /// </summary>
        private const string FileName = "PlayerPrefs.json";
        private static readonly object Sync = new object();
        private static Dictionary<string, object> _values;
        private static string _path;

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            lock (Sync)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteAll()
        {
            lock (Sync)
            {
                Values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (Sync)
            {
                Write();
            }
        }

        /// <summary>Drops the in-memory copy so the next access reads the file again.</summary>
        internal static void Reset()
        {
            lock (Sync)
            {
                _values = null;
                _path = null;
            }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (Sync)
            {
                return Values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (Sync)
            {
                Values[key] = value;
                Write();
            }
        }

        /// <summary>The values of the file under the current persistentDataPath, reloaded when that path changes.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath ?? "", FileName);
                if (_values == null || _path != path)
                {
                    _values = Load(path);
                    _path = path;
                }
                return _values;
            }
        }

        private static Dictionary<string, object> Load(string path)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(path))
            {
                return values;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                {
                    foreach (var pair in JObject.Load(reader))
                    {
                        switch (pair.Value.Type)
                        {
                            case JTokenType.Integer:
                                values[pair.Key] = (int)pair.Value;
                                break;
                            case JTokenType.Float:
                                values[pair.Key] = (float)pair.Value;
                                break;
                            case JTokenType.String:
                                values[pair.Key] = (string)pair.Value;
                                break;
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is OverflowException)
            {
                Console.Error.WriteLine("PlayerPrefs: ignoring unreadable " + path + ": " + e.Message);
            }
            return values;
        }

        private static void Write()
        {
            var values = Values;
            var directory = Path.GetDirectoryName(Path.GetFullPath(_path));
            Directory.CreateDirectory(directory);
            var temp = _path + ".tmp";
            using (var writer = new JsonTextWriter(File.CreateText(temp)) { Formatting = Newtonsoft.Json.Formatting.Indented, FloatFormatHandling = FloatFormatHandling.Symbol })
            {
                new JsonSerializer().Serialize(writer, values);
            }
            File.Move(temp, _path, true);
        }
    }
}
