/*
 * Describes a chart preset: its type, id, image paths, rotation, material names and a string data
 * grid.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class ChartTemplate
    {
        public string chartName;
        public int chartId;
        public ChartType chartType;
        public string thumbPath;
        public string previewPath;
        public float rotateX;
        public float rotateY;
        public float rotateZ;
        public string[] chartMaterial;
        public string[,] chartData;

        public ChartTemplate()
        {

        }

        /// <summary>
        /// Sets only type, id, data and materials; name, paths and rotations keep their defaults
        /// (null and 0). chartId defaults to 1.
        /// </summary>
        public ChartTemplate(ChartType chartType, string[,] chartData, string[] chartMaterial,int chartId=1 )
        {
            this.chartType = chartType;
            this.chartId = chartId;
            this.chartData = chartData;
            this.chartMaterial = chartMaterial;
        }
    }
}
