// Stands in for Unity's UnityEngine.Rendering.BlendMode: the blend factors the scripts hand to materials as ints.
namespace UnityEngine.Rendering
{
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 5,
        OneMinusSrcAlpha = 10,
    }
}
