// Stands in for Unity's UnityEngine.ScreenOrientation: a mobile screen's orientation (kept as set on the desktop).
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
    }
}
