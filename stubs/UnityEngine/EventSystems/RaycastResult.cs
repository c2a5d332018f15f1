// Stands in for Unity's UnityEngine.EventSystems.RaycastResult: one object hit by a raycaster under a screen point.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public BaseRaycaster module;

        public float distance;

        public float index;

        public int depth;

        public int sortingOrder;

        public Vector3 worldPosition;

        public Vector2 screenPosition;
    }
}
