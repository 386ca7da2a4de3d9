// Stand-in for UnityEngine.Resources and TextAsset: text files under Application.dataPath/Resources load as
// TextAssets, prefabs come from the builders the host registered (built once, kept out of the scene as assets),
// and art of any other type is a blank placeholder of that type named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

        /// <summary>Registers the builder of the prefab loaded from a path; the host calls this.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; loaded.Remove(path + "|prefab"); }
        /// <summary>Registers an asset object loaded from a path with no type named (the host calls this).</summary>
        public static void Register(string path, Object asset) { loaded[path + "|"] = asset; }

        internal static void Reset() { loaded.Clear(); }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (type == null && loaded.TryGetValue(path + "|", out Object given)) return given;
            if ((type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && prefabBuilders.ContainsKey(path))
            {
                GameObject prefab = Prefab(path);
                return type != null && typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = textExtensions.Select(e => Path.Combine(Application.dataPath, "Resources", path + e)).FirstOrDefault(File.Exists);
                if (file != null)
                {
                    string key = path + "|text";
                    if (!loaded.TryGetValue(key, out Object text)) loaded[key] = text = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                    return text;
                }
            }
            if (type == null || type == typeof(Object) || type == typeof(TextAsset) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                return null;
            // A type that no file or prefab matches gets a blank placeholder, named after the
            // path, and the same one on every later load. Unity returns null when nothing at the
            // path has that type.
            string artKey = path + "|" + type.FullName;
            if (!loaded.TryGetValue(artKey, out Object art))
            {
                art = Placeholder(type);
                art.name = Path.GetFileName(path);
                loaded[artKey] = art;
            }
            return art;
        }

        static GameObject Prefab(string path)
        {
            string key = path + "|prefab";
            if (loaded.TryGetValue(key, out Object done) && done) return (GameObject)done;
            bool was = EngineLoop.BuildingAsset;
            EngineLoop.BuildingAsset = true;
            try
            {
                GameObject prefab = prefabBuilders[path]();
                prefab.name = Path.GetFileName(path);
                loaded[key] = prefab;
                return prefab;
            }
            finally { EngineLoop.BuildingAsset = was; }
        }

        static Object Placeholder(Type type)
        {
            var twoInts = type.GetConstructor(new[] { typeof(int), typeof(int) });
            if (type.GetConstructor(Type.EmptyTypes) == null && twoInts != null) return (Object)twoInts.Invoke(new object[] { 1, 1 });
            try { return (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return (Object)RuntimeHelpers.GetUninitializedObject(type); }
        }
    }
}
