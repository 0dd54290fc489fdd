// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file, Resources read from beside the program,
// JsonUtility and the layer names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Kept in playerprefs.json in the working folder, or the file that $PLAYERPREFS names.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json";

        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? int.Parse(Values[key]) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => HasKey(key) ? Values[key] : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
    }

    public class TextAsset : Object
    {
        public string text;

        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.json or .txt beside the program; null when neither is there.</summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (var extension in new[] { ".json", ".txt" })
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (typeof(T) == typeof(TextAsset) && File.Exists(file))
                {
                    return (T)(Object)new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
                }
            }

            return null;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public struct LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Unity's built-in names; any other name gets the next free user layer, from 8 on.</summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }

            return layers.IndexOf(layerName);
        }
    }
}
