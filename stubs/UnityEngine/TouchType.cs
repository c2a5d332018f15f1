// Stands in for Unity's UnityEngine.TouchType: what made a touch (a finger on the screen, a remote pad, a pen).
namespace UnityEngine
{
    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2,
    }
}
