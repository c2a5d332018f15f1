// Stands in for Unity's UnityEngine.IMECompositionMode: whether the input method editor composes text.
namespace UnityEngine
{
    public enum IMECompositionMode
    {
        Auto = 0,
        On = 1,
        Off = 2,
    }
}
