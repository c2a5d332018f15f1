using UnityEngine;

namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// Chart material information.
    /// </summary>
    public class ChartMaterialInfo
    {
        /// <summary>
        /// Material type.
        /// </summary>
        public ChartMaterialType materialType;

        /// <summary>
        /// Color1.
        /// </summary>
        public Color32 color1;

        /// <summary>
        /// Color2.
        /// </summary>
        public Color32 color2;

        /// <summary>
        /// Texture for chart.
        /// </summary>
        public string texture;
    }
}
