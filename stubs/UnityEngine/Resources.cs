// Stands in for Unity's UnityEngine.Resources: the assets the host registers by id, and files
// <id>.bytes|.txt|.json under EngineHost.ResourcesFolder, which load as TextAssets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, TextAsset> s_Files = new Dictionary<string, TextAsset>();
        static readonly string[] s_Extensions = { ".bytes", ".txt", ".json" };

        internal static void Reset()
        {
            s_Assets.Clear();
            s_Files.Clear();
        }

        static Object Find(string path, Type type)
        {
            Object asset;
            if (s_Assets.TryGetValue(path, out asset) && type.IsInstanceOfType(asset))
                return asset;
            if (!type.IsAssignableFrom(typeof(TextAsset)))
                return null;
            return File(path);
        }

        static TextAsset File(string path)
        {
            TextAsset text;
            if (s_Files.TryGetValue(path, out text))
                return text;
            if (string.IsNullOrEmpty(EngineHost.ResourcesFolder))
                return null;
            foreach (var ext in s_Extensions)
            {
                string file = Path.Combine(EngineHost.ResourcesFolder, path + ext);
                if (System.IO.File.Exists(file))
                {
                    text = new TextAsset(Path.GetFileName(path), System.IO.File.ReadAllBytes(file));
                    s_Files[path] = text;
                    return text;
                }
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Find(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Find(path, typeof(T));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The request is done at once, while Unity's LoadAsync finishes loading in the
            // background.
            var request = new ResourceRequest { m_Asset = Find(path, typeof(T)) };
            request.m_Done = true;
            return request;
        }

        // Every asset of type T in the folder path and below ("" for all).
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            string prefix = string.IsNullOrEmpty(path) ? string.Empty : path.TrimEnd('/') + "/";
            foreach (var e in s_Assets)
            {
                if ((prefix.Length == 0 || e.Key.StartsWith(prefix, StringComparison.Ordinal) || e.Key == path) && e.Value is T)
                    found.Add((T)e.Value);
            }
            string folder = string.IsNullOrEmpty(EngineHost.ResourcesFolder) ? null : Path.Combine(EngineHost.ResourcesFolder, prefix);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && folder != null && Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    if (Array.IndexOf(s_Extensions, Path.GetExtension(file)) < 0)
                        continue;
                    string id = Path.GetRelativePath(EngineHost.ResourcesFolder, file).Replace('\\', '/');
                    id = id.Substring(0, id.Length - Path.GetExtension(file).Length);
                    if (!s_Assets.ContainsKey(id))
                        found.Add((T)(Object)File(id));
                }
            }
            return found.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and is done at once; Unity frees assets that nothing references and
            // finishes asynchronously.
            return new AsyncOperation { m_Done = true };
        }
    }
}
