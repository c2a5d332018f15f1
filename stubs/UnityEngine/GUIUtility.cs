// Stands in for Unity's UnityEngine.GUIUtility: the copy buffer is kept in the process (no system clipboard is reached).
namespace UnityEngine
{
    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
