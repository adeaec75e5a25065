// Stand-in for UnityEngine's Resources: case-insensitive loading from the Resources folder beside the program (text assets, prefab files, blank art placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static Dictionary<string, List<string>> files;
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        private static List<string> FindFiles(string path)
        {
            if (files == null)
            {
                files = new Dictionary<string, List<string>>();
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(root))
                {
                    foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                        string key = Path.ChangeExtension(relative, null).ToLowerInvariant();
                        List<string> list;
                        if (!files.TryGetValue(key, out list))
                        {
                            list = new List<string>();
                            files[key] = list;
                        }
                        list.Add(file);
                    }
                }
            }
            List<string> found;
            return files.TryGetValue(path.Replace('\\', '/').ToLowerInvariant(), out found) ? found : new List<string>();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        private static Object Load(string path, Type type)
        {
            string prefab_file = null;
            string text_file = null;
            foreach (string file in FindFiles(path))
            {
                if (Path.GetExtension(file).Equals(".prefab", StringComparison.OrdinalIgnoreCase))
                {
                    prefab_file = file;
                }
                else
                {
                    // Every file other than a .prefab is read here as UTF-8 text into a TextAsset,
                    // while Unity imports images, audio and other known formats as their own asset
                    // types, not as text.
                    text_file = file;
                }
            }
            bool wants_object = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (prefab_file != null && wants_object)
            {
                GameObject prefab = (GameObject)Cached(prefab_file, () => SceneLoader.LoadPrefabAsset(prefab_file));
                if (prefab == null || !typeof(Component).IsAssignableFrom(type))
                {
                    return prefab;
                }
                return prefab.GetComponent(type);
            }
            if (text_file != null && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                return Cached(text_file, () => new TextAsset(Path.GetFileNameWithoutExtension(text_file), File.ReadAllText(text_file, Encoding.UTF8)));
            }
            if (wants_object || type == typeof(TextAsset))
            {
                return null;
            }
            // When no file matches and the type is not an object, component or TextAsset, this
            // stub returns a blank placeholder named after the path, whereas Unity's
            // Resources.Load returns null for a missing asset.
            return Cached(type.FullName + ":" + path.ToLowerInvariant(), () => Placeholder(type, path));
        }

        private static Object Cached(string key, Func<Object> load)
        {
            Object asset;
            if (!cache.TryGetValue(key, out asset))
            {
                asset = load();
                cache[key] = asset;
            }
            return asset;
        }

        // A blank art asset (Sprite, Texture, Material, AudioClip ...) named after its path or field.
        internal static Object Placeholder(Type type, string name)
        {
            Object asset;
            try
            {
                asset = type == typeof(Texture) ? new Texture2D() : (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return null;
            }
            asset.name = name;
            return asset;
        }
    }
}
