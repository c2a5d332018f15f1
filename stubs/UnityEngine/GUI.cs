// Stands in for Unity's UnityEngine.GUI: immediate-mode controls draw nothing, and a button is never clicked.
namespace UnityEngine
{
    public class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }
}
