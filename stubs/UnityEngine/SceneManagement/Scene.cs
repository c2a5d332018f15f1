// Stands in for Unity's UnityEngine.SceneManagement.Scene: a handle to a loaded scene, whose root objects are the roots made while it
// was the active scene (or merged into it).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        /// <summary>The name the scene was loaded by; null for a handle to no loaded scene.</summary>
        public string name { get { return SceneManager.NameOf(handle); } }

        public int rootCount { get { return GetRootGameObjects().Length; } }

        public bool IsValid()
        {
            return SceneManager.NameOf(handle) != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return SceneManager.RootsOf(handle).ToArray();
        }
    }
}
