// Stands in for Unity's UnityEngine.SceneManagement.LoadSceneMode: whether a loaded scene replaces the open ones or joins them.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }
}
