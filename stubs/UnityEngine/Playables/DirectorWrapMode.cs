// Stands in for Unity's UnityEngine.Playables.DirectorWrapMode: what a director does at the end of its asset.
namespace UnityEngine.Playables
{
    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2,
    }
}
