using System.Collections.Generic;
using UnityEngine;

namespace CYBEVIO.VLPaint.Version2
{
    /// <summary>
    /// A surface board as saved: its background colour and its lines (points in board space,
    /// colour, width).
    /// </summary>
    public class SurfaceBoardData
    {
        public class LineData
        {
            public List<Vector2> points = new List<Vector2>();
            public Color color;
            public float width;
        }

        public Color backgroundColor;
        public List<LineData> lines = new List<LineData>();
    }
}
