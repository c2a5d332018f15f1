// Stands in for Unity's UnityEngine.Resources: assets under Assets/Resources (Application.dataPath + "/Resources"). A view
// (prefab) or another described asset at path P is the JSON file P.json (see ViewLoader for the format); a TextAsset is
// any file P.<extension>; art is a blank placeholder of the asked type when nothing describes it (it is never drawn).
// As in Unity, loading the same path again gives the same asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>The asset at the path as that type (a component from a view's root), or null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path ?? string.Empty);
            string key = Path.GetFullPath(file) + (systemTypeInstance == typeof(TextAsset) ? "|text" : "");
            Object asset;
            if (!s_Loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = Read(file, systemTypeInstance);
                s_Loaded[key] = asset;
            }
            GameObject view = asset as GameObject;
            if (view != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return view.GetComponent(systemTypeInstance);
            }
            if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (!ViewLoader.IsArt(systemTypeInstance))
            {
                return null;
            }
            string placeholderKey = key + "|" + systemTypeInstance.FullName;
            if (!s_Loaded.TryGetValue(placeholderKey, out asset) || asset == null)
            {
                asset = ViewLoader.Placeholder(systemTypeInstance, Path.GetFileName(file));
                s_Loaded[placeholderKey] = asset;
            }
            return asset;
        }

        private static Object Read(string file, Type type)
        {
            string name = Path.GetFileName(file);
            string folder = Path.GetDirectoryName(file);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            if (type == typeof(TextAsset))
            {
                string[] found = Directory.GetFiles(folder, name + ".*");
                return found.Length == 0 ? null : new TextAsset { name = name, m_Bytes = File.ReadAllBytes(found[0]) };
            }
            if (!File.Exists(file + ".json"))
            {
                return null;
            }
            Dictionary<string, object> entry = ViewLoader.ParseJson(File.ReadAllText(file + ".json")) as Dictionary<string, object>;
            return entry == null ? null : ViewLoader.Make(entry, name, folder);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation done = new AsyncOperation();
            done.Complete();
            return done;
        }

        /// <summary>Forgets the asset; loading its path again makes it anew.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> loaded in new List<KeyValuePair<string, Object>>(s_Loaded))
            {
                if (ReferenceEquals(loaded.Value, assetToUnload))
                {
                    s_Loaded.Remove(loaded.Key);
                }
            }
        }

        /// <summary>The objects of the type in the scene (active or not) and among the views and assets loaded from Resources.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<GameObject> objects = GameObject.AllGameObjects();
            List<Object> found = new List<Object>();
            foreach (Object asset in s_Loaded.Values)
            {
                if (asset is GameObject)
                {
                    AddTree(((GameObject)asset).transform, objects);
                }
                else if (type.IsInstanceOfType(asset))
                {
                    found.Add(asset);
                }
            }
            foreach (GameObject go in objects)
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }

        private static void AddTree(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                AddTree(child, all);
            }
        }
    }
}
