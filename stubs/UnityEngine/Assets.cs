// Stand-in for Unity's assets and services: Texture, Sprite, TextAsset, AssetBundle, Resources
// (reading the shipped Resources folder; art is not shipped, so an image asked for is a blank
// placeholder named after it), PlayerPrefs (in memory), Application, Debug and the attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class TextAsset : Object { public string text; }

    public class AssetBundle : Object
    {
        string mPath;
        /// <summary>A bundle is a file; null when there is none. Its assets are blank placeholders.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { mPath = path, name = Path.GetFileNameWithoutExtension(path) } : null;
        }
        public T LoadAsset<T>(string assetName) where T : Object
        {
            // Any asset name gives a placeholder here, whereas Unity's LoadAsset returns null for
            // an asset the bundle does not hold.
            return (T)Resources.Placeholder(typeof(T), assetName);
        }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab)) return prefab;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            string name = Path.GetFileName(path);
            // Texture and sprite requests give a blank placeholder even when no file exists,
            // whereas Unity's Resources.Load returns null for a path it cannot find.
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) return Placeholder(type, name);
            if (file == null) return null;
            if (type == typeof(Object) && (file.EndsWith(".png") || file.EndsWith(".jpg"))) return Placeholder(typeof(Texture2D), name);
            return new TextAsset { name = name, text = File.ReadAllText(file) };
        }

        internal static Object Placeholder(Type type, string name)
        {
            Object o = type == typeof(Sprite) ? (Object)new Sprite() : new Texture2D();
            o.name = name;
            return o;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are kept in memory only and Save does nothing, whereas Unity writes PlayerPrefs
        /// to storage that outlasts the program.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }

    public static class Application
    {
        public static string loadedLevelName = string.Empty;
        /// <summary>
        /// Only the name is recorded here, whereas Unity also loads the named scene.
        /// </summary>
        public static void LoadLevel(string name) { loadedLevelName = name; }
    }

    public static class Debug
    {
        /// <summary>The errors logged so far, in order.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
        public static void LogError(object message)
        {
            Errors.Add(Convert.ToString(message));
            Console.Error.WriteLine("error: " + message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
