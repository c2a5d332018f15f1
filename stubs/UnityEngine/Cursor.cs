// Stands in for Unity's UnityEngine.Cursor: the mouse cursor's image and visibility, kept as set (nothing is drawn).
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
