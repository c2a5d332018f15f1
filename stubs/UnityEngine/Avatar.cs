// Stands in for Unity's UnityEngine.Avatar: a character's bone mapping asset, kept as a plain object.
namespace UnityEngine
{
    public class Avatar : Object
    {
    }
}
