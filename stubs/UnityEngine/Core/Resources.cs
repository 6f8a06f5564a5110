// Part of the engine stand-in: Resources (assets the host registered, then files under EngineHost.ResourcesFolder) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Resources paths are looked up first among assets the host registered, then as loose files
    /// under EngineHost.ResourcesFolder. Unity instead loads them from asset data built into the
    /// player. Text files load as a TextAsset, and images load as a Texture2D or Sprite.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".csv", "" };
        private static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        internal static void Register(string path, Object asset) { s_Registered[path] = asset; }

        internal static void Clear()
        {
            foreach (Object asset in s_Registered.Values)
                Forget(asset);
            foreach (Object asset in s_Loaded.Values)
                Forget(asset);
            s_Registered.Clear();
            s_Loaded.Clear();
        }

        private static void Forget(Object asset)
        {
            if (asset is GameObject go)
                EngineHost.MarkDestroyed(go);
            else if ((object)asset != null)
                asset.m_Destroyed = true;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (s_Registered.TryGetValue(path, out Object asset) && asset)
            {
                Object found = OfType(asset, systemTypeInstance);
                if (found != null)
                    return found;
            }
            string folder = EngineHost.ResourcesFolder;
            if (folder == null)
                return null;
            string directory = Path.Combine(folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(directory))
                return null;
            string fileName = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(directory))
                if (string.Equals(Path.GetFileNameWithoutExtension(file), fileName, StringComparison.OrdinalIgnoreCase))
                {
                    Object loaded = LoadFile(file, systemTypeInstance);
                    if (loaded != null)
                        return loaded;
                }
            return null;
        }

        private static Object OfType(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
                return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return null;
        }

        // Text files become a TextAsset; images a Texture2D, or a Sprite when a Sprite is asked for.
        private static Object LoadFile(string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            bool text = Array.IndexOf(s_TextExtensions, extension) >= 0;
            bool image = Array.IndexOf(s_ImageExtensions, extension) >= 0;
            bool sprite = image && type == typeof(Sprite);
            if (!(text && type.IsAssignableFrom(typeof(TextAsset))) && !(image && type.IsAssignableFrom(typeof(Texture2D))) && !sprite)
                return null;
            string key = file + (sprite ? "|Sprite" : "");
            if (s_Loaded.TryGetValue(key, out Object cached) && cached)
                return cached;
            Object asset;
            if (text)
                asset = new TextAsset(File.ReadAllBytes(file));
            else
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file));
                asset = texture;
                if (sprite)
                    asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            s_Loaded[key] = asset;
            return asset;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        // Every asset in the folder and below it (or the one asset at that path).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> entry in s_Registered)
                if ((entry.Key == path || path == "" || entry.Key.StartsWith(path + "/")) && entry.Value)
                {
                    Object asset = OfType(entry.Value, systemTypeInstance);
                    if (asset != null)
                        found.Add(asset);
                }
            string folder = EngineHost.ResourcesFolder;
            string directory = folder == null ? null : Path.Combine(folder, path);
            if (directory != null && Directory.Exists(directory))
            {
                List<string> files = new List<string>(Directory.GetFiles(directory, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object asset = LoadFile(file, systemTypeInstance);
                    if (asset != null)
                        found.Add(asset);
                }
            }
            else if (found.Count == 0)
            {
                Object asset = Load(path, systemTypeInstance);
                if (asset != null)
                    found.Add(asset);
            }
            return found.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.FindObjects(type, true); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }

        /// <summary>
        /// Unity unloads in the background and the operation finishes later. This stub unloads
        /// nothing and returns an operation that is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.progress = 1f;
            operation.isDone = true;
            return operation;
        }
    }
}
