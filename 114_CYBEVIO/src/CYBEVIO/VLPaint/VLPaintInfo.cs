using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// Width (world units) and colour of the terrain lines a paint tool draws.
    /// </summary>
    public class VLPaintInfo
    {
        public float lineWidth = 0.1f;
        public Color color = Color.white;
    }
}
