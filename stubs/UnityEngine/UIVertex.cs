// Stands in for Unity's UnityEngine.UIVertex: one vertex of a UI mesh.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;

        public Color32 color;

        public Vector2 uv0;
    }
}
