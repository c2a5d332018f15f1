using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// A hit shape on a gizmo handle's image: its center as a local offset from the image center.
    /// </summary>
    public class BaseGraph : MonoBehaviour
    {
        public Vector2 center = Vector2.zero;
    }
}
