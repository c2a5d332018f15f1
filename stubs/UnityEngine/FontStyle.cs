// Stands in for Unity's UnityEngine.FontStyle: the style a Text asks its font for.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1
    }
}
