// Stand-in for the small Unity engine types the game's scripts use: Vector2, Color, Sprite, Time,
// Random, Resources (no art here: a blank placeholder named after the path), PlayerPrefs (kept in
// a small file so a saved value survives a restart), WaitForSeconds, attributes and Debug.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public readonly record struct Color(float r, float g, float b, float a)
    {
        public static Color cyan => new Color(0, 1, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
    }

    public class Sprite : Object
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new() => new T { name = path };
    }

    public static class PlayerPrefs
    {
        /// <summary>Where the saved values are kept; the host may point it elsewhere.</summary>
        public static string FilePath = Path.Combine(System.AppContext.BaseDirectory, "PlayerPrefs.json");

        static Dictionary<string, string> Read() =>
            File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> values = Read();
            values[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out string value) ? value : defaultValue;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class ContextMenuAttribute : System.Attribute
    {
        public ContextMenuAttribute(string itemName) { }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }
}
