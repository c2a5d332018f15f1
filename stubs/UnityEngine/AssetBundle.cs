// Stands in for Unity's UnityEngine.AssetBundle. A bundle file on disk is a JSON object that maps each asset's name to its
// entry: a view (a prefab's object tree) or another asset (see ViewLoader for the format), e.g.
//   {"DlgMicroblogPanel": {"components": [...], "children": [...]}, "WordArtStyle": {"type": "UnityEngine.TextAsset", "file": "WordArtStyle.json"}}
// An asset is found by its name, with or without extension or folders, in any case. Art that the bundle does not list is
// served as a blank placeholder of the asked type (it is never drawn). As in Unity, a file that is already loaded as a
// bundle cannot be loaded again until it is unloaded, and each asset is made once per bundle.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        private string m_Path;
        private string m_Folder;
        private Dictionary<string, object> m_Entries;
        private readonly Dictionary<string, Object> m_Made = new Dictionary<string, Object>();

        private AssetBundle()
        {
        }

        /// <summary>The bundle in the file, or null (with an error) if it is missing, not a bundle, or already loaded.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (s_Loaded.Exists(b => b.m_Path == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = FromText(File.ReadAllText(full), Path.GetFileName(full), Path.GetDirectoryName(full));
            if (bundle == null)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "'.");
                return null;
            }
            bundle.m_Path = full;
            s_Loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        /// <summary>A bundle from its JSON text (for bundles that come over the network); null if the text is no bundle.</summary>
        internal static AssetBundle FromText(string text, string name, string folder)
        {
            Dictionary<string, object> entries;
            try
            {
                entries = ViewLoader.ParseJson(text) as Dictionary<string, object>;
            }
            catch (ArgumentException)
            {
                return null;
            }
            return entries == null ? null : new AssetBundle { name = name, m_Entries = entries, m_Folder = folder };
        }

        /// <summary>True when the bundle holds scenes (entries of type UnityEngine.SceneManagement.Scene) and no other asset can be loaded from it.</summary>
        public bool isStreamedSceneAssetBundle
        {
            get { return GetAllScenePaths().Length > 0; }
        }

        public string[] GetAllScenePaths()
        {
            List<string> scenes = new List<string>();
            foreach (string key in m_Entries.Keys)
            {
                if (IsScene(key))
                {
                    scenes.Add(key);
                }
            }
            return scenes.ToArray();
        }

        private bool IsScene(string key)
        {
            Dictionary<string, object> entry = m_Entries[key] as Dictionary<string, object>;
            object type;
            return entry != null && entry.TryGetValue("type", out type) && "UnityEngine.SceneManagement.Scene".Equals(type);
        }

        private static string ShortName(string name)
        {
            return Path.GetFileNameWithoutExtension(name.Replace('\\', '/')).ToLowerInvariant();
        }

        /// <summary>The entry's key for the name: the same name, else the same name without folders and extension.</summary>
        private string Key(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (string key in m_Entries.Keys)
            {
                if (string.Equals(key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return key;
                }
            }
            foreach (string key in m_Entries.Keys)
            {
                if (ShortName(key) == ShortName(name))
                {
                    return key;
                }
            }
            return null;
        }

        public bool Contains(string name)
        {
            return Key(name) != null;
        }

        /// <summary>The asset the entry describes, made once; as the type asked when that is a component of a view.</summary>
        private Object Make(string key, Type type)
        {
            Object asset;
            if (!m_Made.TryGetValue(key, out asset))
            {
                Dictionary<string, object> entry = m_Entries[key] as Dictionary<string, object>;
                asset = entry == null || IsScene(key) ? null : ViewLoader.Make(entry, Path.GetFileNameWithoutExtension(key), m_Folder);
                m_Made[key] = asset;
            }
            GameObject view = asset as GameObject;
            if (view != null && typeof(Component).IsAssignableFrom(type))
            {
                return view.GetComponent(type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        /// <summary>The listed asset, else a blank placeholder when the type is art, else null.</summary>
        public Object LoadAsset(string name, Type type)
        {
            string key = Key(name);
            if (key != null)
            {
                return Make(key, type);
            }
            if (!ViewLoader.IsArt(type))
            {
                return null;
            }
            string placeholderKey = "placeholder:" + name + ":" + type.FullName;
            Object placeholder;
            if (!m_Made.TryGetValue(placeholderKey, out placeholder))
            {
                placeholder = ViewLoader.Placeholder(type, Path.GetFileNameWithoutExtension(name));
                m_Made[placeholderKey] = placeholder;
            }
            return placeholder;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest(new[] { LoadAsset(name) });
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(new[] { LoadAsset(name, typeof(T)) });
        }

        public Object[] LoadAllAssets()
        {
            return LoadAllAssets(typeof(Object));
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return Array.ConvertAll(LoadAllAssets(typeof(T)), a => (T)a);
        }

        /// <summary>Every listed asset of the type (scenes are not assets).</summary>
        public Object[] LoadAllAssets(Type type)
        {
            List<Object> all = new List<Object>();
            foreach (string key in m_Entries.Keys)
            {
                Object asset = Make(key, type);
                if (asset != null)
                {
                    all.Add(asset);
                }
            }
            return all.ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest(LoadAllAssets());
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>()
        {
            return new AssetBundleRequest(LoadAllAssets(typeof(T)));
        }

        /// <summary>Frees the bundle so its file can be loaded again; with unloadAllLoadedObjects the assets made from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Made.Values)
                {
                    if (asset != null)
                    {
                        DestroyImmediate(asset);
                    }
                }
            }
            m_Made.Clear();
        }
    }
}
