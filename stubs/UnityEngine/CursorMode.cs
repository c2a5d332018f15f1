// Stands in for Unity's UnityEngine.CursorMode: how a custom cursor is drawn.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }
}
