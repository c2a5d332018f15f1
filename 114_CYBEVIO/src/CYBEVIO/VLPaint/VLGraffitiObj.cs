using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// Marks a scene object (or its parent) as one that takes graffiti.
    /// </summary>
    public class VLGraffitiObj : MonoBehaviour
    {
    }
}
