using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// The 3D eraser: while enabled and the button is held, removes the brush strokes that pass
    /// within radius of it.
    /// </summary>
    public class VLEraser : MonoBehaviour
    {
        public float radius = 0.05f;

        void Update()
        {
            if (!GarraTec.GetMouseButton(0))
                return;
            Vector3 position = transform.position;
            for (int i = VLBrush.Strokes.Count - 1; i >= 0; i--)
            {
                GameObject stroke = VLBrush.Strokes[i];
                LineRenderer line = stroke != null ? stroke.GetComponent<LineRenderer>() : null;
                if (line == null)
                {
                    VLBrush.Strokes.RemoveAt(i);
                    continue;
                }
                for (int p = 0; p < line.positionCount; p++)
                {
                    if (Vector3.Distance(line.GetPosition(p), position) <= radius)
                    {
                        VLBrush.Strokes.RemoveAt(i);
                        Destroy(stroke);
                        break;
                    }
                }
            }
        }
    }
}
