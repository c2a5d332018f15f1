// The project's own colour stop of a gradient fill.
using UnityEngine;

namespace PriviZo.DataProvider.BaseData.Fill
{
    /// <summary>
    /// One colour of a gradient at a position from 0 to 1.
    /// </summary>
    public class GradientStop
    {
        public float position;

        public Color32 color;
    }
}
