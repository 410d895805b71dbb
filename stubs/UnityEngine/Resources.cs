// Stand-in for UnityEngine.Resources: text files of the output's Resources/ folder as TextAssets, then the
// prefabs the host registered, else a blank placeholder asset named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string cacheKey = path + "|" + (type == null ? "" : type.FullName);
            Object asset;
            if (loaded.TryGetValue(cacheKey, out asset) && !asset.destroyed)
                return asset;
            // Untyped loads try text first, so any file of that name comes back as a TextAsset
            // whatever its extension, while Unity gives each file the asset type it was imported
            // as.
            if (type == null || type.IsAssignableFrom(typeof(TextAsset)))
                asset = LoadText(path);
            if ((object)asset == null && (type == null || type.IsAssignableFrom(typeof(GameObject))))
            {
                GameObject prefab;
                if (prefabs.TryGetValue(path, out prefab) && !prefab.destroyed)
                    return prefab;
            }
            // A path with nothing behind it still gives an asset, unlike Unity, whose
            // Resources.Load returns null.
            if ((object)asset == null)
                asset = Placeholder(path, type);
            loaded[cacheKey] = asset;
            return asset;
        }

        static TextAsset LoadText(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full))
                {
                    TextAsset text = new TextAsset(File.ReadAllBytes(file));
                    text.name = Path.GetFileName(full);
                    return text;
                }
            }
            return null;
        }

        /// <summary>Blank art for a path nothing holds: of the asked type, or (untyped) a sound under "Sound/"
        /// and otherwise a GameObject, as the game's folders hold them.</summary>
        static Object Placeholder(string path, Type type)
        {
            if (type == null)
                type = path.StartsWith("Sound/") ? typeof(AudioClip) : typeof(GameObject);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                GameObject go = new GameObject(name);
                Engine.MakeAsset(go);
                asset = go;
            }
            else
                asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>Nothing to free here: assets stay as loaded.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.done = true;
            return op;
        }

        internal static void Reset()
        {
            foreach (GameObject prefab in prefabs.Values)
                Engine.DestroyNow(prefab);
            prefabs.Clear();
            loaded.Clear();
        }
    }
}
