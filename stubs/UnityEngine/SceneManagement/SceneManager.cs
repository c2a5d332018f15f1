// Stands in for Unity's UnityEngine.SceneManagement.SceneManager: the list of loaded scenes and the active one. A loaded scene starts
// empty (the player has no scene files); whoever builds its objects does so on sceneLoaded. Loading completes at once.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private sealed class SceneData
        {
            internal int handle;
            internal string name;
        }

        private static readonly List<SceneData> s_Loaded = new List<SceneData>();
        private static readonly ConditionalWeakTable<GameObject, SceneData> s_Owners = new ConditionalWeakTable<GameObject, SceneData>();
        private static SceneData s_Active;
        private static int s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount
        {
            get
            {
                Active();
                return s_Loaded.Count;
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Active().handle);
        }

        public static Scene GetSceneAt(int index)
        {
            Active();
            return new Scene(s_Loaded[index].handle);
        }

        /// <summary>The loaded scene loaded by that name or path; an invalid scene when there is none.</summary>
        public static Scene GetSceneByPath(string scenePath)
        {
            Active();
            SceneData data = s_Loaded.Find(s => s.name == scenePath);
            return new Scene(data == null ? 0 : data.handle);
        }

        /// <summary>Makes a loaded scene the one new objects go to; false if it is not loaded.</summary>
        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Find(scene.handle);
            if (data == null)
            {
                return false;
            }
            ChangeActive(data);
            return true;
        }

        /// <summary>Single mode first destroys the objects of every open scene (except those kept by DontDestroyOnLoad).</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Active();
            Sweep();
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray())
                {
                    RootsOf(old.handle).ForEach(go => Object.Destroy(go));
                }
                s_Loaded.Clear();
            }
            SceneData loaded = new SceneData { handle = ++s_NextHandle, name = sceneName };
            s_Loaded.Add(loaded);
            if (mode == LoadSceneMode.Single)
            {
                ChangeActive(loaded);
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene(loaded.handle), mode);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(sceneName, mode);
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        /// <summary>Moves the source scene's root objects into the destination and unloads the source.</summary>
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            SceneData source = Find(sourceScene.handle);
            SceneData destination = Find(destinationScene.handle);
            if (source == null || destination == null || source == destination)
            {
                return;
            }
            foreach (GameObject go in RootsOf(source.handle))
            {
                s_Owners.Remove(go);
                s_Owners.Add(go, destination);
            }
            s_Loaded.Remove(source);
            if (s_Active == source)
            {
                ChangeActive(destination);
            }
        }

        internal static string NameOf(int handle)
        {
            SceneData data = Find(handle);
            return data == null ? null : data.name;
        }

        /// <summary>The root objects (in hierarchy order) that belong to the scene.</summary>
        internal static List<GameObject> RootsOf(int handle)
        {
            Sweep();
            List<GameObject> roots = new List<GameObject>();
            foreach (Transform root in Transform.Roots())
            {
                SceneData owner;
                if (!root.gameObject.dontDestroyOnLoad && s_Owners.TryGetValue(root.gameObject, out owner) && owner.handle == handle)
                {
                    roots.Add(root.gameObject);
                }
            }
            return roots;
        }

        private static SceneData Find(int handle)
        {
            Active();
            return s_Loaded.Find(s => s.handle == handle);
        }

        /// <summary>The active scene; at start, the player's first scene (unnamed until the player loads one by name).</summary>
        private static SceneData Active()
        {
            if (s_Active == null)
            {
                s_Active = new SceneData { handle = ++s_NextHandle, name = "" };
                s_Loaded.Add(s_Active);
            }
            return s_Active;
        }

        /// <summary>Gives each root object not yet placed to the active scene: they were made while it was active.</summary>
        private static void Sweep()
        {
            SceneData active = Active();
            foreach (Transform root in Transform.Roots())
            {
                SceneData owner;
                if (!s_Owners.TryGetValue(root.gameObject, out owner))
                {
                    s_Owners.Add(root.gameObject, active);
                }
            }
        }

        private static void ChangeActive(SceneData scene)
        {
            Sweep();
            SceneData old = s_Active;
            s_Active = scene;
            if (old != scene && activeSceneChanged != null)
            {
                activeSceneChanged(new Scene(old == null ? 0 : old.handle), new Scene(scene.handle));
            }
        }
    }
}
