using System.Collections.Generic;
using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// The 3D brush: while enabled and the button is held, draws a stroke (an instance of the
    /// stroke prefab of PaintID) through the positions of DrawPoint.
    /// </summary>
    public class VLBrush : MonoBehaviour
    {
        public Transform DrawPoint { get; set; }
        public VLPaintID PaintID { get; set; }

        /// <summary>Moves shorter than this are not added to the stroke.</summary>
        public float minDistance = 0.01f;

        /// <summary>The strokes drawn, which the eraser removes.</summary>
        public static readonly List<GameObject> Strokes = new List<GameObject>();

        private LineRenderer _stroke;
        private readonly List<Vector3> _points = new List<Vector3>();

        void Update()
        {
            Transform point = DrawPoint != null ? DrawPoint : transform;
            if (GarraTec.GetMouseButtonDown(0))
            {
                BeginStroke();
            }
            if (_stroke != null && GarraTec.GetMouseButton(0))
            {
                if (_points.Count == 0 || Vector3.Distance(_points[_points.Count - 1], point.position) > minDistance)
                {
                    _points.Add(point.position);
                    _stroke.SetVertexCount(_points.Count);
                    _stroke.SetPositions(_points.ToArray());
                }
            }
            if (GarraTec.GetMouseButtonUp(0))
            {
                _stroke = null;
            }
        }

        void OnDisable()
        {
            _stroke = null;
        }

        private void BeginStroke()
        {
            _points.Clear();
            GameObject prefab = VLPaintUtils.Instance.GetStrokeByPaintID(PaintID);
            GameObject stroke = prefab != null ? Instantiate(prefab) : new GameObject(PaintID.ToString());
            Strokes.Add(stroke);
            _stroke = stroke.GetComponent<LineRenderer>();
            if (_stroke == null)
            {
                _stroke = stroke.AddComponent<LineRenderer>();
            }
        }
    }
}
