// Stands in for Unity's UnityEngine.LOD: one level of detail of a LODGroup and the renderers it shows.
namespace UnityEngine
{
    public struct LOD
    {
        public Renderer[] renderers;
    }
}
