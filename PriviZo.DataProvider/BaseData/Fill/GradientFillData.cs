// The project's own gradient fill description.
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.DataProvider.BaseData.Fill
{
    /// <summary>
    /// A gradient: its kind, angle, the centre and title rectangles (as ratios of the shape) and
    /// its colour stops in order.
    /// </summary>
    public class GradientFillData : FillData
    {
        public GradientType type;

        public float angle;

        public Rect centerRect;

        public Rect titleArea;

        public List<GradientStop> gradientStops = new List<GradientStop>();
    }
}
