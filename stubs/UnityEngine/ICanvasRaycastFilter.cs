// Stands in for Unity's UnityEngine.ICanvasRaycastFilter: a component that can turn away a UI raycast at a given point (masks, images).
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
