/*
 * Static helpers for building and laying out 3D charts. CreateChart pads the draw area and
 * computes the vertical axis values. It then hands the ChartInfo to the histogram, pie or line
 * generator chosen by chartType, and clears the shared material cache. That cache, _tempMaterial,
 * is filled by the first GetCategoryDataColumnMaterial call and returned unchanged until
 * ClearTempMaterial runs. Other helpers cover default column colors, axis tick calculation, 3D
 * text objects built with FlyingText, transform lookup and centering, moving colliders and
 * stacking table values.
 */
using UnityEngine;
using System.Collections.Generic;
using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    public class ChartUtility
    {
        /// <summary>
        /// Shared across all calls, with null meaning empty. GetCategoryDataColumnMaterial fills it
        /// once and afterwards returns it as is, whatever arguments it gets, until
        /// ClearTempMaterial resets it.
        /// </summary>
        static Material[] _tempMaterial = null;

        /// <summary>
        /// 清空临时材质
        /// </summary>
        public static void ClearTempMaterial()
        {
            // After this, the next GetCategoryDataColumnMaterial call builds a new array from its
            // own arguments.
            _tempMaterial = null;
        }

        /// <summary>
        /// 创建图表。
        /// </summary>
        /// <returns>The chart.</returns>
        /// <param name="chartObj">Chart object.</param>
        /// <param name="chartInfo">Chart info.</param>
        public static GameObject CreateChart(GameObject chartObj, ChartInfo chartInfo)
        {
            #region 设置图表包围盒大小

            //设置图表包围盒的大小
            chartInfo.leftPadding = 
                chartInfo.rightPadding =
            chartInfo.topPadding = 
                chartInfo.bottomPadding = SingletonBase<ChartConfig>.Instance.defaultDrawAreaPadding;
            // Charts with axes (histogram and line, per IsShowAxis) get extra space beyond the
            // default padding. The left side grows by the axis label width reported by
            // ChartVerticalAxis2D_Text.Occupy. Top and right grow by a depth-based margin plus
            // axisModelPadding. Pie charts keep the default padding on all four sides.
            if (IsShowAxis(chartInfo))
            {
                float leftAxis2dTextOccupy, rightAxis2dTextOccupy;
                ChartVerticalAxis2D_Text.Occupy(chartInfo, out leftAxis2dTextOccupy, out rightAxis2dTextOccupy);
                chartInfo.leftPadding += leftAxis2dTextOccupy;
                // The margin is the chart depth times sqrt(3)/2, about 0.866; a depth of 2 adds
                // about 1.73.
                float topModelOccupy = Mathf.Sqrt(3) * 0.5f * chartInfo.GetDepth();
                chartInfo.topPadding += topModelOccupy + SingletonBase<ChartConfig>.Instance.axisModelPadding;
                chartInfo.rightPadding += topModelOccupy + SingletonBase<ChartConfig>.Instance.axisModelPadding;
            }

            #endregion

            // Placed after the padding block, so DrawAreaHeight is read once the paddings above
            // are set.
            chartInfo.chartVerticalAxisData.CalcAxisValue(chartInfo.table.GetTableValues(), chartInfo.chartType, chartInfo.childChartIndex, chartInfo.DrawAreaHeight);

            #region 创建图形

            GenerateChartBase generateChartBase = null;
            // Only Histogram, Pie and Line map to a generator; any other chartType leaves
            // generateChartBase null.
            switch (chartInfo.chartType)
            {
                case ChartType.Histogram:
                    generateChartBase = new GenerateHistogramGraph();
                    break;
                case ChartType.Pie:
                    generateChartBase = new GeneratePieChart();
                    break;
                case ChartType.Line:
                    generateChartBase = new GenerateLineChart();
                    break;
            }

            // For an unlisted type the error is logged and a new empty GameObject is returned
            // instead of chartObj, with no layer change or cache reset.
            if (generateChartBase == null)
            {
                Debug.LogError("Create 3D Chart: Can't parse the chart. chart type value is " + (int)chartInfo.chartType);
                return new GameObject();
            }

            // The generator's return value replaces chartObj, so callers need to use the object
            // this method returns.
            chartObj = generateChartBase.GetChart(chartObj, chartInfo);

            AppUtility.SetLayer(chartObj, LayerMask.NameToLayer("TransparentFX"), true);

            // Runs after the chart is generated. Any material array cached while building this
            // chart is dropped, and the next chart builds its own.
            ClearTempMaterial();

            return chartObj;

            #endregion
        }





        /// <summary>
        /// 转换图表信息中的颜色数据，按照类别设置材质。（本方法会添加 chartInfo 内容）
        /// </summary>
        /// <param name="chartInfo">Chart info.</param>
        public static void ParseChartInfoColor(ChartInfo chartInfo)
        {
            // Pie charts get one solid color per table row; every other type gets one top/bottom
            // gradient per table column.
            if (chartInfo.chartType == ChartType.Pie)//饼图
            {
                for (int i = 0; i < chartInfo.table.rowCount; i++)
                {
                    ChartMaterialInfo columnMatInfo = new ChartMaterialInfo();
                    columnMatInfo.materialType = ChartMaterialType.Color;
                    columnMatInfo.color1 = DataColumnSolidColor(i);
                    // Insert pushes existing entries up one slot. The inner loop then recolors
                    // each shifted Color entry after i from its new index, so colors follow
                    // position; Texture and Gradient entries keep theirs. Each call adds rowCount
                    // entries. Example: with one existing Color entry and one row, the new entry
                    // takes slot 0 with color 0, and the old one moves to slot 1 and gets color 1.
                    chartInfo.materials.Insert(i, columnMatInfo);

                    for (int j = i + 1; j < chartInfo.materials.Count; ++j)
                    {
                        ChartMaterialInfo existMat = chartInfo.materials[j];

                        if (existMat.materialType == ChartMaterialType.Color)
                        {
                            existMat.color1 = DataColumnSolidColor(j);
                        }
                    }
                }
            }
            else //柱状图
            {
                for (int i = 0; i < chartInfo.table.columnCount; ++i)
                {
                    ChartMaterialInfo columnMatInfo = new ChartMaterialInfo();
                    columnMatInfo.materialType = ChartMaterialType.Gradient;
                    Color32 color1, color2;
                    DataColumnGradientColor(i, out color1, out color2);
                    columnMatInfo.color1 = color1;
                    columnMatInfo.color2 = color2;
                    // Same shifting as the pie branch, but only Gradient entries after i are
                    // recolored, with the gradient pair for their new index.
                    chartInfo.materials.Insert(i, columnMatInfo);

                    for (int j = i + 1; j < chartInfo.materials.Count; ++j)
                    {
                        ChartMaterialInfo existMat = chartInfo.materials[j];
                        if (existMat.materialType == ChartMaterialType.Gradient)
                        {
                            DataColumnGradientColor(j, out color1, out color2);
                            existMat.color1 = color1;
                            existMat.color2 = color2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 通过材质信息列表获取当前图表所需要的材质。
        /// </summary>
        /// <returns>The data column material.</returns>
        /// <param name="chartId">Chart identifier.</param>
        /// <param name="chartType">Chart type.</param>
        /// <param name="materialInfos">Material infos.</param>
        /// <param name="columnLength">Column length.</param>
        public static Material[] GetCategoryDataColumnMaterial(
            string chartId, ChartType chartType, List<ChartMaterialInfo> materialInfos, int columnLength)
        {
            // Builds only when the cache is empty; otherwise chartId, chartType, materialInfos and
            // columnLength are ignored and the earlier array comes back.
            if (_tempMaterial == null)
            {
                // Takes the smaller of the two counts, and any mismatch also logs a warning. Five
                // infos for three columns give three materials with the extra infos skipped; two
                // infos for three columns give two.
                int length = materialInfos.Count <= columnLength ? materialInfos.Count : columnLength;
                if (materialInfos.Count != columnLength)
                {
                    Debug.LogWarning("MaterialInfos cout not equal columnlength.");
                }

                _tempMaterial = new Material[length];

                for (int i = 0; i < length; ++i)
                {
                    ChartMaterialInfo matInfo = materialInfos[i];
                    // The pool is keyed by chartId and the material info; a miss builds a new
                    // material below.
                    Material mat = ChartMaterialPool.Get(chartId, matInfo);

                    if (mat == null)
                    {
                        // Every new material is a copy of the config's gradient material; each
                        // case below only sets its color properties and, for textures, its main
                        // texture.
                        mat = Object.Instantiate<Material>(SingletonBase<ChartConfig>.Instance.ChartGradientMaterial);

                        switch (matInfo.materialType)
                        {
                            case ChartMaterialType.Texture:
                                // An unknown texture key leaves the copy's properties as
                                // instantiated.
                                if (ChartTemplateData.textureColors.ContainsKey(matInfo.texture))
                                {
                                    mat.SetColor("_Color", Color.white);
                                    mat.SetColor("_ColorTop", Color.white);
                                    mat.SetColor("_ColorBottom", Color.white);
                                    Texture texture = ChartTemplateData.textureColors[matInfo.texture];
                                    // A null entry only logs an error; the null is still assigned
                                    // to _MainTex.
                                    if (texture == null)
                                    {
                                        Debug.LogError("Set chart texture material: Not find texture resource. texture path is " + matInfo.texture);
                                    }
                                    mat.SetTexture("_MainTex", texture);
                                }
                                break;
                            case ChartMaterialType.Gradient:
                                mat.SetColor("_Color", Color.white);
                                mat.SetColor("_ColorTop", matInfo.color1);
                                mat.SetColor("_ColorBottom", matInfo.color2);
                                break;
                            // Color and any unlisted type use color1 for both top and bottom,
                            // giving a flat color.
                            case ChartMaterialType.Color:
                            default:
                                mat.SetColor("_Color", Color.white);
                                mat.SetColor("_ColorTop", matInfo.color1);
                                mat.SetColor("_ColorBottom", matInfo.color1);
                                break;
                        }

                        // The new material is stored in the pool under the same key.
                        ChartMaterialPool.Set(chartId, matInfo, mat);
                    }
                    else
                    {
                        // A pooled material is removed from the pool when handed out, so the same
                        // key misses on a later lookup unless Set adds it again.
                        ChartMaterialPool.Delete(chartId, matInfo);
                    }

                    if (mat == null)
                    {
                        Debug.LogWarning("Chart material is null.");
                    }

                    // Slot i always matches materialInfos[i].
                    _tempMaterial[i] = mat;

                }
                return _tempMaterial;
            }
            else
            {
                return _tempMaterial;
            }

        }


        


        /// <summary>
        /// 获取文字对象的文字信息
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="text"></param>
        /// <param name="justify"></param>
        /// <param name="hasBorder"></param>
        /// <param name="maxWidth"></param>
        /// <returns></returns>
        public static TextInfo GetTextInfo(float fontSize, string text, Justify justify, bool hasBorder = false, float maxWidth = 0)
        {
            // Starts from the default TextInfo and sets a single horizontal layout: zero width,
            // height and padding, word-based adaption and unlimited line width, bounded by
            // maxWidth. ParseText then fills in the paragraphs.
            TextInfo textInfo = TextInfo.DefaultTextInfo();
            textInfo.richInfo.size = fontSize;
            textInfo.textWidth = 0;
            textInfo.textHeight = 0;
            textInfo.textDirection = TextDirection.Horizontal;
            textInfo.textAdaption = TextAdaption.AdaptionByWord;
            textInfo.isInfinityLineWidth = true;
            textInfo.padding.Horizontal = 0;
            textInfo.padding.Vertical = 0;
            textInfo.maxWidth = maxWidth;
            textInfo = ParseText(text, textInfo, justify);
            return textInfo;
        }

        /// <summary>
        /// 解析文本
        /// </summary>
        /// <param name="text"></param>
        /// <param name="textInfo"></param>
        /// <param name="justify"></param>
        /// <returns></returns>
        public static TextInfo ParseText(string text, TextInfo textInfo, Justify justify)
        {
            // The text is parsed into per-character info, and each character gets textInfo.size
            // before the characters are split into paragraphs.
            List<CharInfo> charInfos = AnalysisUtility.ParseText(text);

            for (int index = 0; index < charInfos.Count; ++index)
            {
                charInfos[index].richInfo.size = textInfo.size;
            }

            // Each paragraph gets the same justify, the global Text3DSetting line spacing and no
            // numbering; all of them get index 0.
            List<List<CharInfo>> allParagraph = ParagraphHelper.SplitParagraph(charInfos);
            List<Paragraph> paragraphInfo = new List<Paragraph>(allParagraph.Count);
            for (int i = 0; i < allParagraph.Count; i++)
            {
                Paragraph paragraph = new Paragraph();
                paragraph.index = 0;
                paragraph.justify = justify;
                paragraph.lineSpacing = Text3DSetting.LineSpacing;
                paragraph.textNumberInfo.NumberType = TextNumberType.None;
                paragraph.InsertCharInfo(allParagraph[i], 0);
                paragraphInfo.Add(paragraph);
            }

            // The raw text is kept on textInfo, and the justify is also written to
            // paragraphExtend.
            textInfo.paragraphInfo = paragraphInfo;
            textInfo.text = text;
            textInfo.paragraphExtend.justify = justify;
            return textInfo;
        }

        /// <summary>
        /// float类型数据转换为字符串
        /// </summary>
        /// <param name="resultValue">Result value.</param>
        /// <returns>string</returns>
        public static string FloatToString(float resultValue)
        {
            // "r" is the round-trip format: the shortest text that parses back to the same float.
            string resultString = resultValue.ToString("r");

            // Any result in negative-exponent form, such as 1E-05 or -1E-05, is shown as "0";
            // large values written with E+ are kept.
            if (resultString.Contains("E-"))
            {
                resultString = "0";
            }

            return resultString;
        }


        /// <summary>
        /// 数据列颜色（实色）
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>The color.</returns>
        public static Color32 DataColumnSolidColor(int index)
        {
            // Wraps the index over the palette: with 10 colors, index 12 gives color 2. An empty
            // palette makes the integer modulo throw DivideByZeroException.
            index = index % ChartTemplateData.solidColors.Count;
            return ChartTemplateData.solidColors[index];
        }

        /// <summary>
        /// 数据列颜色（渐变）
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="color1">Color1.</param>
        /// <param name="color2">Color2.</param>
        public static void DataColumnGradientColor(int index, out Color32 color1, out Color32 color2)
        {
            // Same wrap-around as DataColumnSolidColor, over the gradient palette.
            index = index % ChartTemplateData.gradientColors.Count;
            GradientColor gradientColor = ChartTemplateData.gradientColors[index];

            color1 = gradientColor.color1;
            color2 = gradientColor.color2;
        }

        /// <summary>
        /// 图表居中
        /// </summary>
        /// <param name="chartInfo">Chart info.</param>
        /// <param name="parentTran">Parent tran.</param>
        public static void ToCenter(ChartInfo chartInfo, Transform parentTran)
        {
            // Each direct child (draw area or axis) is shifted by half the chart size and then by
            // the padding offset. Example: width 10 and height 6 move each child by (-5, -3, 0)
            // before padding. The offsets add to the current position, so calling this twice
            // shifts twice.
            for (int i = 0; i < parentTran.childCount; ++i)
            {
                Transform childTran = parentTran.GetChild(i);//DrawArea或轴
                childTran.localPosition += new Vector3(-chartInfo.width * 0.5f, -chartInfo.height * 0.5f, 0);

                OffsetPadding(chartInfo, childTran);
            }
        }

        /// <summary>
        /// 偏移边距
        /// </summary>
        /// <param name="chartInfo">Chart info.</param>
        /// <param name="tran">Tran.</param>
        public static void OffsetPadding(ChartInfo chartInfo, Transform tran)
        {
            //居中，整体偏移：
            //   考虑左右边距，偏移量是(leftpadding-rightpadding)*0.5f
            //   考虑上下边距，偏移量是(bottompadding-toppadding)*0.5f
            tran.localPosition += new Vector3((chartInfo.leftPadding - chartInfo.rightPadding) * 0.5f,
                (chartInfo.bottomPadding - chartInfo.topPadding) * 0.5f, 0);
        }

        /// <summary>
        /// Categories the width.
        /// </summary>
        /// <param name="chartWidth">Chart width.</param>
        /// <param name="rowLength">Row length.</param>
        /// <param name="dataColumnCount">Data column count.</param>
        /// <param name="categoryWidth">Category width.</param>
        /// <param name="padding">Padding.</param>
        public static void CategoryWidth(float chartWidth, int rowLength, int dataColumnCount, out float categoryWidth, out float padding)
        {
            categoryWidth = 0;//类别宽度
            padding = 0;//单个类别的间隔距离

            // A non-positive row count logs an error and leaves both outputs at 0.
            if (rowLength <= 0)
            {
                Debug.LogError("Column Count is zero.");
                return;
            }

            //当列的数量比较多时，柱子比例调大；当列数量比较少时，柱子比例调小。
            //柱子宽度占整个类别的百分比如果比较高的话，对应柱子的间距就会小点

            float barPercent = rowLength * dataColumnCount / 80.0f;//当柱的总数量为80时，插值系数为1
            // The bar count rowLength * dataColumnCount is an integer divided by 80, and
            // Mathf.Lerp clamps it to 0..1. A category therefore fills 32% of its share with few
            // bars and 95% at 80 bars or more. Example: 4 rows of 5 columns give 20 / 80 = 0.25
            // and a fraction of 0.4775. With chartWidth 10, categoryWidth is 0.4775 * 10 / 4 =
            // 1.19375.
            barPercent = Mathf.Lerp(0.32f, 0.95f, barPercent);
            categoryWidth = barPercent * chartWidth / rowLength;//每个类别的实际宽度

            // Padding is only set when a category is wider than 1; otherwise it stays 0.
            // Continuing the example, barPercent 0.25 gives padding barPaddingPercent * 1.19375 *
            // 0.75.
            if (categoryWidth > 1)
            {
                barPercent = rowLength * dataColumnCount / 80.0f;
                // Clamped to 1 so the padding never turns negative; at 80 or more bars it is 0.
                if (barPercent > 1)
                {
                    barPercent = 1.0f;
                }
                padding = SingletonBase<ChartConfig>.Instance.barPaddingPercent * categoryWidth * (1 - barPercent);
            }
        }

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <returns>The node.</returns>
        /// <param name="nodeName">Node name.</param>
        /// <param name="nodeParent">Node parent.</param>
        public static Transform GetNode(string nodeName, Transform nodeParent)
        {
            // Transform.Find with a plain name checks direct children. A missing node is created
            // and parented with worldPositionStays false, so it keeps its default local position,
            // rotation and scale.
            Transform frame = nodeParent.Find(nodeName);
            if (frame == null)
            {
                GameObject frameObj = new GameObject(nodeName);
                frame = frameObj.transform;
                frame.SetParent(nodeParent, false);
            }

            return frame;
        }

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <returns>The node.</returns>
        /// <param name="nodeName">Node name.</param>
        /// <param name="nodeParent">Node parent.</param>
        /// <param name="isNew">If set to <c>true</c> is new.</param>
        public static Transform GetNode(string nodeName, Transform nodeParent, out bool isNew)
        {
            // Same lookup as the other overload; isNew tells callers whether the node was just
            // created.
            Transform frame = nodeParent.Find(nodeName);
            isNew = false;
            if (frame == null)
            {
                GameObject frameObj = new GameObject(nodeName);
                frame = frameObj.transform;
                frame.SetParent(nodeParent, false);
                isNew = true;
            }
            return frame;
        }

        /// <summary>
        /// Destroies the child from.
        /// </summary>
        /// <param name="startIndex">Start index.</param>
        /// <param name="tran">Tran.</param>
        public static void DestroyChildFrom(int startIndex, Transform tran)
        {
            // Goes from the last child down to startIndex, so destroying a child never shifts the
            // index of one still to be visited. DestroyImmediate removes each child at once. A
            // startIndex at or past childCount destroys nothing.
            for (int i = tran.childCount - 1; i >= startIndex; --i)
            {
                Object.DestroyImmediate(tran.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// 查找父节点
        /// </summary>
        /// <returns>The parent.</returns>
        /// <param name="tran">Tran.</param>
        /// <param name="parentName">Parent name.</param>
        public static Transform FindParent(Transform tran, string parentName)
        {
            if (tran == null)
                return null;

            // The check starts with tran itself. The loop ends on reaching the topmost transform
            // without comparing its name, so a root named parentName gives null.
            while (tran.parent != null)
            {
                if (tran.name == parentName)
                {
                    return tran;
                }

                tran = tran.parent;
            }

            return null;
        }

        /// <summary>
        /// 判断图表是否100%堆积（是否是百分比图表）
        /// </summary>
        /// <returns><c>true</c>, if fill 100 percentage was ised, <c>false</c> otherwise.</returns>
        /// <param name="chartInfo">Chart info.</param>
        public static bool IsPercentageStacked(ChartInfo chartInfo)
        {
            switch (chartInfo.chartType)
            {
                case ChartType.Histogram:
                    // For histograms, childChartIndex is read as a HistogramType and only
                    // PercentageStackedColumnChart counts. Pie, Line and all other types return
                    // false.
                    HistogramType type = (HistogramType)chartInfo.childChartIndex;
                    if (type == HistogramType.PercentageStackedColumnChart)
                    {
                        return true;
                    }
                    break;
                case ChartType.Pie:  //饼图
                    break;
                case ChartType.Line: //线条
                    break;
            }

            return false;
        }


        /// <summary>
        /// 判断本图表是否需要显示轴（饼图则相反）
        /// </summary>
        /// <returns><c>true</c>, if show axis was ised, <c>false</c> otherwise.</returns>
        /// <param name="chartInfo">Chart info.</param>
        public static bool IsShowAxis(ChartInfo chartInfo)
        {
            // CreateChart uses this to decide whether axis padding is added; types not listed here
            // return false.
            switch (chartInfo.chartType)
            {
                case ChartType.Histogram:
                    return true;
                case ChartType.Pie:
                    return false;
                case ChartType.Line:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 获得游戏对象的指定组件,没有则添加
        /// </summary>
        /// <param name="g">G.</param>
        public static T GetComponent<T>(GameObject g) where T : Component
        {
            // Returns the existing component or adds one, so the caller always gets a T.
            T component = g.GetComponent<T>();
            if (component == null)
            {
                component = g.AddComponent<T>();
            }

            return component;
        }

        /// <summary>
        /// 计算y轴刻度，输出为理想的最大值和刻度数量
        /// </summary>
        /// <param name="boundaryMaxValue"></param>
        /// <param name="idealBoundaryMaxValue"></param>
        /// <returns></returns>
        [System.Obsolete("Please use  CalcVAxisTick(decimal boundaryMaxValue, int tickMaxCount, out decimal idealBoundaryMaxValue, out int tickCount, out decimal boundaryMinValue) replace.")]
        public static void CalcVAxisTick(decimal boundaryMaxValue, out decimal idealBoundaryMaxValue,
            out int tickCount, out decimal boundaryMinValue)
        {
            // Forwards to the main overload with at most 10 ticks.
            CalcVAxisTick(boundaryMaxValue, 10, out idealBoundaryMaxValue, out tickCount, out boundaryMinValue);
        }

        /// <summary>
        /// 计算y轴刻度，输出为理想的最大值和刻度数量，boundaryMaxValue 必须大于0
        /// </summary>
        /// <param name="boundaryMaxValue"></param>
        /// <param name="tickMaxCount"></param>
        /// <param name="idealBoundaryMaxValue"></param>
        /// <param name="tickCount"></param>
        /// <param name="boundaryMinValue"></param>
        public static void CalcVAxisTick(decimal boundaryMaxValue, int tickMaxCount, out decimal idealBoundaryMaxValue,
            out int tickCount, out decimal boundaryMinValue)
        {

            // con turns the scaled maximum back into real units, and the steps below bring the
            // input into a range where whole tick steps are easy to find. Examples: 2500 becomes
            // 25 with con 100, and 3.2 becomes 32 with con 0.1. Values between 5 and 100 stay as
            // they are with con 1.
            decimal con = 1.0M; //用于还原放大后的坐标数据
            decimal scaledMaxValue = boundaryMaxValue;

            if (scaledMaxValue >= 100)
            {
                //大于100，转为xx.x形式
                int digit = (int)Mathf.Pow(10, (int)Mathf.Log10((float)boundaryMaxValue) - 1);
                // digit is 10 to the power of (digit count minus 2), leaving a two-digit integer
                // part: 2500 has log10 about 3.4, so digit is 100 and the scaled value is 25.
                scaledMaxValue /= digit;
                con = digit;
            }
            else if (scaledMaxValue <= 5 && scaledMaxValue >= 1)
            {
                //小于5，转为各位数是1-5的数
                scaledMaxValue *= 10;
                con = 0.1M;
            }
            else if (scaledMaxValue < 1 && scaledMaxValue > 0)
            {
                //小于1，转为xx.x形式

                int integerDigit, decimalDigit;
                // A fraction is scaled up by the position of its first nonzero decimal digit.
                // Example: 0.037 has decimalDigit 2 and becomes 3.7; since that is 5 or less it
                // becomes 37, with con about 0.001.
                GetDigit(scaledMaxValue, out integerDigit, out decimalDigit);
                scaledMaxValue *= (decimal)Mathf.Pow(10, decimalDigit);
                con *= (decimal)Mathf.Pow(0.1f, decimalDigit);

                if (scaledMaxValue <= 5)
                {
                    scaledMaxValue *= 10;
                    con *= 0.1M;
                }
            }
            else if (scaledMaxValue <= 0)
            {
                // Zero and negative inputs are only logged and keep scale 1; zero gets its maximum
                // after the loop.
                Debug.LogWarning("Chart Table: Boundary max value less than zero." + scaledMaxValue);
            }

            //小于20左右时，尽量划分更多刻度
            bool singleDividing = false;


            // Above 20 the scaled maximum is raised to a round value. It goes to the next x5 when
            // the tens digit is below 5 and the rest is at most 5: 43 becomes 45 and
            // singleDividing is set. Otherwise it goes to the next multiple of 10: 73 becomes 80
            // and 37 becomes 40. An exact multiple of 10 is kept.
            if (scaledMaxValue > 20)
            {
                int integerValue1 = Mathf.FloorToInt((float)scaledMaxValue * 0.1f);
                decimal remainder = scaledMaxValue - integerValue1 * 10;
                if (remainder > 0 && remainder < 10)
                {
                    if (remainder <= 5)
                    {
                        if (integerValue1 < 5)
                        {
                            scaledMaxValue = integerValue1 * 10 + 5;
                            singleDividing = true;
                        }
                        else
                        {
                            scaledMaxValue = (integerValue1 + 1) * 10;
                        }
                    }
                    else
                    {
                        scaledMaxValue = (integerValue1 + 1) * 10;
                    }
                }
            }

            // An x5 maximum allows 5 ticks; otherwise at least 6 are tried. The minimum is capped
            // at tickMaxCount when that is smaller.
            int minCount = singleDividing ? 5 : 6;

            if (minCount > tickMaxCount)
            {
                //如果最小刻度数量比最大刻度数量还大，则设置minCount为最大刻度数量。
                //保证刻度数量有效。
                minCount = tickMaxCount;
            }


            //计算最大值
            //计算刻度线时候想找到两个变化：
            //     尽量使刻度线数字没有小数，那么最理想的情况就是刻度数量跟整个框的最大数值保持整数倍的关系
            boundaryMinValue = 0;
            // -1 marks that no tick count has matched yet; the fallback after the loop checks it.
            tickCount = -1;
            decimal remainderMin = decimal.MaxValue;
            idealBoundaryMaxValue = boundaryMaxValue;

            //最小刻度数量不宜设置过少，可能会导致刻度与刻度之间的值差距过大

            for (int i = minCount; i <= tickMaxCount; ++i)
            {
                // For each tick count i, quotient is the step size in scaled units. adjustConst
                // brings it to one leading digit: a power of 10 for steps of 1 or more, or a
                // negative power of 10 for fractions whose first nonzero digit is past the first
                // decimal place. The step is then rounded and multiplied back by i, adjustConst
                // and con to give a candidate maximum in real units.
                decimal quotient = scaledMaxValue / i;
                int quotientIntegerDigit, quotientDecimalDigit;
                GetDigit(quotient, out quotientIntegerDigit, out quotientDecimalDigit);
                decimal adjustConst = 1;
                if (quotient >= 1)
                {
                    adjustConst = (decimal)Mathf.Pow(10, quotientIntegerDigit);
                }
                else if (quotientDecimalDigit > 1)
                {
                    adjustConst = (decimal)Mathf.Pow(0.1f, quotientDecimalDigit);
                }

                quotient /= adjustConst;

                decimal roundQuorient = (decimal)Mathf.Round((float)quotient);
                decimal idealMaxValue = roundQuorient * i * adjustConst * con;
                // Only candidates at or above the input count. The smallest rounding error wins,
                // and on an equal error a larger i replaces it, except 10. Example: 37 with
                // tickMaxCount 10 scales to 40. i=6 gives max 42 with error 0.33, and i=7 gives
                // max 42 with error 0.29. i=8 gives exactly 5, so max 40 with error 0. i=9 gives
                // 36, below 37. i=10 ties but is skipped. Result: max 40, 8 ticks.
                if (idealMaxValue >= boundaryMaxValue)
                {
                    decimal temp = (decimal)Mathf.Abs((float)quotient - (float)roundQuorient);//取绝对值

                    if (temp < remainderMin)
                    {
                        idealBoundaryMaxValue = idealMaxValue;
                        remainderMin = temp;
                        tickCount = i;
                        // boundaryMinValue is the input minus the chosen maximum, so it is 0 or
                        // negative: -3 in the example above.
                        boundaryMinValue = boundaryMaxValue - idealMaxValue;
                    }
                    else if (i != 10 && temp == remainderMin)
                    {
                        //余数相同的时候，刻度数量要大。最大刻度的间隔比较严格，放到最后比较。
                        idealBoundaryMaxValue = idealMaxValue;
                        tickCount = i;
                        boundaryMinValue = boundaryMaxValue - idealMaxValue;
                    }
                }
            }

            // No tick count matched; a zero input gives a max of 1, otherwise the max is raised by
            // 1% and retried until one fits. The retry's tick count and minimum are passed back.
            if (tickCount == -1 || boundaryMaxValue == 0)
            {
                //如果最大值等于0，则设置理想值为1
                if (boundaryMaxValue == 0)
                {
                    // For an input of 0 the loop has already matched, since every step rounds to a
                    // maximum of 0. With tickMaxCount 10 this leaves tickCount 9 and
                    // boundaryMinValue 0; only the maximum is replaced.
                    idealBoundaryMaxValue = 1.0M;
                }
                else
                {

                    //在设定的刻度数量范围内，没有找到合适的最大值，则将boundaryMaxValue微调一下，重新执行
                    int retryTickCount;
                    decimal retryMinValue;
                    // The retry raises the input by 1%, so 37 becomes 37.37, and this repeats
                    // while no candidate fits.
                    CalcVAxisTick(boundaryMaxValue + boundaryMaxValue * 0.01M,
                        tickMaxCount, out idealBoundaryMaxValue,
                        out retryTickCount, out retryMinValue);
                    tickCount = retryTickCount;
                    boundaryMinValue = retryMinValue;
                }
            }
        }

        /// <summary>
        /// 计算出浮点数的整数部分和小数部分分别所占的位数
        /// </summary>
        /// <param name="floatValue"></param>
        /// <param name="integerDigit"></param>
        /// <param name="decimalDigit"></param>
        static void GetDigit(decimal floatValue, out int integerDigit, out int decimalDigit)
        {
            // Invariant culture keeps '.' as the separator whatever the system locale.
            string[] segments = floatValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');

            // integerDigit is the integer part's digit count minus one, so 123.4 gives 2; values
            // below 1 give 0.
            if (floatValue >= 1.0M)
            {
                integerDigit = (int)Mathf.Log10(float.Parse(segments[0]));
            }
            else
            {
                integerDigit = 0;
            }

            // decimalDigit is the 1-based position of the first nonzero fractional digit: 0.037
            // gives 2, 12.5 gives 1, and a whole number gives 0.
            decimalDigit = 0;

            if (segments.Length > 1)
            {
                for (int i = 0; i < segments[1].Length; ++i)
                {
                    if (segments[1][i] != '0')
                    {
                        decimalDigit = i + 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 将浮点数的精度调低
        /// </summary>
        /// <returns></returns>
        public static string DecimalApproximation(float floatValue)
        {
            // The sign is stripped first and put back at the end, so both directions below work on
            // the magnitude.
            bool negative = false;
            if (floatValue < 0)
            {
                negative = true;
                floatValue = Mathf.Abs(floatValue);
            }
            // ToString uses the current culture's default formatting.
            string resultString = floatValue.ToString();

            // Only strings of 8 or more characters are changed. delta is 0.1 to the power of
            // (length - 2), so a 9-character string uses 0.1^7. Adding delta is tried first, then
            // subtracting it. A result is kept only if its string is shorter than the original;
            // otherwise the original text stays.
            if (resultString.Length >= 8)
            {
                int decimalDigits = resultString.Length - 2;
                float delta = Mathf.Pow(0.1f, decimalDigits);
                float deltaCalc = floatValue + delta;
                string deltString = deltaCalc.ToString();
                if (deltString.Length < resultString.Length)
                {
                    resultString = deltString;
                }
                else
                {
                    deltaCalc = floatValue - delta;
                    deltString = deltaCalc.ToString();
                    if (deltString.Length < resultString.Length)
                    {
                        resultString = deltString;
                    }
                }
            }
            if (negative)
            {
                resultString = "-" + resultString;
            }
            return resultString;
        }

        /// <summary>
        /// 创建提示文本
        /// </summary>
        /// <returns>The text tip.</returns>
        /// <param name="textParent">Text parent.所需文本父节点</param>
        /// <param name="text">Text.文本内容</param>
        /// <param name="fontSize">Font size.文本大小</param>
        /// <param name="index">Index.文本序列</param>
        /// <param name="justify">Justify.文本对齐方式</param>
        /// <param name="hasBorder">If set to <c>true</c> has border.文本边框</param>
        /// <param name="maxWidth">Max width.文本最大宽度</param>
        public static GameObject CreateTextTip(Transform textParent, string text,
            float fontSize, int index, Justify justify = Justify.Center, bool hasBorder = false, float maxWidth = 0)
        {

            GameObject textObj = null;
            //索引值为非法字段，进行防错处理
            if (index >= 0 && index < textParent.childCount)
            {
                // An index inside the child range reuses that child. A negative index reuses the
                // first TextObjectInfo found on textParent or its active children. An index at or
                // past childCount reuses nothing, so a new object is created.
                textObj = textParent.GetChild(index).gameObject;
            }
            else if (index < 0)
            {
                //用于创建生成
                TextObjectInfo info = textParent.GetComponentInChildren<TextObjectInfo>();
                if (info != null)
                {
                    textObj = info.gameObject;
                }
            }

            if (textObj == null)
            {
                //创建文本
                TextInfo textInfo = GetTextInfo(fontSize, text, justify, hasBorder, maxWidth);

                //创建文本
                textObj = FlyingText.GetObject(null, null, textInfo, false);
                // A new object is parented with worldPositionStays false and lands as the last
                // child, not at index.
                textObj.transform.SetParent(textParent, false);

            }
            else
            {
                TextObjectInfo components = textObj.GetComponent<TextObjectInfo>();
                // The existing object is rebuilt only when its text differs; a change of fontSize,
                // justify or maxWidth alone leaves it as is. A rebuild passes the object to
                // FlyingText.GetObject and puts the result back at index among its siblings.
                if (components.text != text)
                {
                    TextInfo textInfo = GetTextInfo(fontSize, text, justify, hasBorder, maxWidth);

                    //创建文本
                    textObj = FlyingText.GetObject(textObj, null, textInfo, false);
                    textObj.transform.SetParent(textParent, false);
                    textObj.transform.SetSiblingIndex(index);
                }

            }
            return textObj;
        }

        /// <summary>
        /// Gets the data column.
        /// </summary>
        /// <returns>The data column.</returns>
        /// <param name="rowIndex">Row index.</param>
        /// <param name="columnIndex">Column index.</param>
        /// <param name="chartInfo">Chart info.</param>
        /// <param name="chartRoot">Chart root.</param>
        public static DataColumn GetDataColumn(int rowIndex, int columnIndex, ChartInfo chartInfo, GameObject chartRoot)
        {
            // Searches under the DrawArea node found anywhere below chartRoot, and the first
            // column matching both indices wins. No DrawArea or no matching column returns null.
            Transform drawArea = AppUtility.FindDeepChild(chartRoot, "DrawArea", true);
            if (drawArea != null)
            {
                DataColumn[] allDataColumns = drawArea.GetComponentsInChildren<DataColumn>();

                for (int i = 0; i < allDataColumns.Length; ++i)
                {
                    if (allDataColumns[i].rowIndex == rowIndex
                    && allDataColumns[i].columnIndex == columnIndex)
                    {
                        return allDataColumns[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the collider.
        /// </summary>
        /// <param name="from">From.</param>
        /// <param name="target">Target.</param>
        /// <param name="adjustPosition">If set to <c>true</c> adjust position.</param>
        public static void CopyCollider(GameObject from, GameObject target, bool adjustPosition = true)
        {
            BoxCollider[] srcColliders = from.GetComponents<BoxCollider>();
            BoxCollider[] destColliders = target.GetComponents<BoxCollider>();
            // Source and target BoxColliders are paired by index: missing target colliders are
            // added, and extra ones are left as they are. With adjustPosition, the source object's
            // local position is added to the center. Each source collider is then removed with
            // Object.Destroy, which Unity carries out later in the frame, so colliders are moved
            // rather than copied.
            for (int i = 0; i < srcColliders.Length; ++i)
            {
                BoxCollider targetCollider;
                if (i < destColliders.Length)
                {
                    targetCollider = destColliders[i];
                }
                else
                {
                    targetCollider = target.gameObject.AddComponent<BoxCollider>();
                }

                targetCollider.center = adjustPosition ? srcColliders[i].center + from.transform.localPosition : srcColliders[i].center;
                targetCollider.size = srcColliders[i].size;

                //move to target.
                Object.Destroy(srcColliders[i]);
            }
        }


        /// <summary>
        /// 顶部升级，增加本身数值到后续列的数值
        /// </summary>
        /// <param name="table">Table.</param>
        public static void UpGradeTableToStack(float[,] table)
        {
            // Turns each row into running totals in place, so the caller's array changes: [1, 2,
            // 3] becomes [1, 3, 6], and column 0 is unchanged.
            for (int i = 0; i < table.GetLength(0); ++i)
            {
                for (int j = 1; j < table.GetLength(1); ++j)
                {
                    table[i, j] = table[i, j] + table[i, j - 1];
                }
            }
        }
    }
}
