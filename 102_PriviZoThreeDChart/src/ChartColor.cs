/*
 * Holds a named color entry: type code, data string and texture.
 */
using UnityEngine;
namespace PriviZo.ThreeDChart
{
    public class ChartColor
    {
        public string colorName;
        public int colorType;
        public string colorData;
        public Texture2D texture2D;
    }
}
