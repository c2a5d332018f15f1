/*
 * Static store, shared by all callers, for chart templates and colour templates. SetChartColorList
 * replaces the nested colour list and rebuilds three lookups from it by material type: plain
 * colours, two-colour gradients, and textures keyed by their colorData string.
 * LoadChartTemplateCallBack lets listeners receive a template list together with its chart type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class ChartTemplateData
    {

        #region 图表模板

        private static List<ChartTemplate> _histogramTemplateList = new List<ChartTemplate>();
        private static List<ChartTemplate> _lineTemplateList = new List<ChartTemplate>();
        private static List<ChartTemplate> _pieTemplateList = new List<ChartTemplate>();

        // 返回加载模板列表的回调函数
        public delegate void LoadChartTemplateEvent(List<ChartTemplate> templateList, ChartType type);

        // 加载模板列表的回调事件
        public static event LoadChartTemplateEvent LoadChartTemplateCallBack;

        #endregion

        #region 图表颜色模板
        // 所有的颜色列表
        private static List<List<ChartColor>> _allChartColorList = new List<List<ChartColor>>();
        public static List<List<ChartColor>> ChartColorList { get { return _allChartColorList; } }
        
        // 保存单一色的列表
        private static List<Color32> _solidColors = new List<Color32>();
        public static List<Color32> solidColors { get { return _solidColors; } }

        // 保存2色渐变的列表
        private static List<GradientColor> _gradientColors = new List<GradientColor>();
        public static List<GradientColor> gradientColors { get { return _gradientColors; } }

        // 保存图片列表
        public static Dictionary<string, Texture2D> _textureColors = new Dictionary<string, Texture2D>();
        /// <summary>
        /// The public field and this property expose the same dictionary, so changes made through
        /// either show in both.
        /// </summary>
        public static Dictionary<string, Texture2D> textureColors { get { return _textureColors; } }

        #endregion


        private static bool _isHistogramLoad = false;
        private static bool _isLineLoad = false;
        private static bool _isPieLoad = false;

        /// <summary>
        /// 设置返回的图表颜色模板样式
        /// </summary>
        /// <param name="listColor"></param>
        public static void SetChartColorList(List<List<ChartColor>> listColor)
        {
            // 清除数据
            if (_solidColors != null)
            {
                // The lookups are cleared even when listColor is null. In that case ChartColorList
                // keeps the previous nested list while the lookups stay empty.
                _solidColors.Clear();
                _gradientColors.Clear();
                _textureColors.Clear();
            }

            if (listColor != null)
            {
                // The caller's list itself is stored, not a copy. Later edits to it show in
                // ChartColorList but not in the lookups until this method runs again.
                _allChartColorList = listColor;
                // 依次解析颜色块
                for (int i = 0; i < _allChartColorList.Count; i++)
                {
                    List<ChartColor> list = _allChartColorList[i];
                    //填充颜色
                    for (int j = 0; j < list.Count; j++)
                    {
                        ChartColor chartColor = list[j];
                        // Solid colours are appended in list order, so duplicates are kept.
                        if ((ChartMaterialType)chartColor.colorType == ChartMaterialType.Color)
                        {
                            _solidColors.Add(MathfHelper.ParseHexstringToColor(chartColor.colorData));
                        }
                        else if ((ChartMaterialType)chartColor.colorType == ChartMaterialType.Gradient)
                        {
                            string[] colorArray = chartColor.colorData.Split(',');
                            // Only colorData with exactly three comma-separated parts is used. For
                            // "a,b,c", color1 is parsed from b and color2 from c, and the first
                            // part is skipped. Any other part count adds no gradient.
                            if (colorArray.Length == 3)
                            {
                                GradientColor gradientColor = new GradientColor();
                                gradientColor.color1 = MathfHelper.ParseHexstringToColor(colorArray[1]);
                                gradientColor.color2 = MathfHelper.ParseHexstringToColor(colorArray[2]);
                                _gradientColors.Add(gradientColor);
                            }
                        }
                        else if ((ChartMaterialType)chartColor.colorType == ChartMaterialType.Texture)
                        {
                            // A repeated colorData key keeps the texture given last.
                            _textureColors[chartColor.colorData] = chartColor.texture2D;
                        }
                    }
                }
            }
        }
    }
}
