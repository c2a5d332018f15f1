/*
 * Builds or refreshes a 2D chart's axes under a "ChartAxis" node: the X and Y axis text, two cube
 * bars, an arrow head on each bar and, for line charts, a grid. Sizes and positions come from the
 * chart's draw area and from axisDepth and axisModelPadding in ChartConfig. Existing children
 * found by name are passed to the generators for reuse. The isLoadNewAxis flag from
 * ChartUtility.GetNode decides whether the axis material is colored and assigned at the end.
 */
using UnityEngine;


namespace PriviZo.ThreeDChart
{
    public class ChartAxis2D
    {
        public static GameObject AttachAxis(Transform chartAxisParent, ChartInfo chartInfo)
        {
            bool isLoadNewAxis = false; // 如果有一个轴(X/Y)更换了,就IsLoadNewAxis = true
            // GetNode sets isLoadNewAxis. The flag goes to every generator below and also gates
            // the material step at the end.
            Transform chartAxisTfm = ChartUtility.GetNode("ChartAxis", chartAxisParent, out isLoadNewAxis);
            ChartHorizontalAxis2D_Text.AttachText(ChartUtility.GetNode("HAxisText", chartAxisTfm), chartInfo);    //X轴
            ChartVerticalAxis2D_Text.AttachText(ChartUtility.GetNode("VAxisText", chartAxisTfm), chartInfo);      //Y轴

            // x轴主体
            GameObject haxis = GenerateAxis(chartAxisTfm, "HAxis", chartInfo.DrawAreaWidth + SingletonBase<ChartConfig>.Instance.axisDepth + SingletonBase<ChartConfig>.Instance.axisModelPadding, SingletonBase<ChartConfig>.Instance.axisDepth,
                                            chartInfo.DrawAreaDepth, isLoadNewAxis);
            // Example: DrawAreaWidth 10, DrawAreaHeight 6, axisDepth 0.2, axisModelPadding 0.4.
            // The bar is 10.6 wide, centred at x = -0.1 + 0.2 = 0.1 and y = -3.1, so it spans x
            // -5.2 to 5.4 and y -3.2 to -3.0. Its left end covers the Y bar and its right end runs
            // the padding past the draw area.
            haxis.transform.localPosition = new Vector3(-SingletonBase<ChartConfig>.Instance.axisDepth * 0.5f + SingletonBase<ChartConfig>.Instance.axisModelPadding * 0.5f, (-chartInfo.DrawAreaHeight - SingletonBase<ChartConfig>.Instance.axisDepth) * 0.5f, 0);
            ChartUtility.OffsetPadding(chartInfo, haxis.transform);

            //y轴主体
            GameObject vAxis = GenerateAxis(chartAxisTfm, "VAxis", SingletonBase<ChartConfig>.Instance.axisDepth, chartInfo.DrawAreaHeight + SingletonBase<ChartConfig>.Instance.axisModelPadding,
                                            chartInfo.DrawAreaDepth, isLoadNewAxis);
            // With the same numbers, the Y bar is 0.2 wide and 6.4 high, centred at x = -5.1 and y
            // = 0.2. It spans y -3.0 to 3.4, so it sits exactly on top of the X bar.
            vAxis.transform.localPosition = new Vector3((-chartInfo.DrawAreaWidth - SingletonBase<ChartConfig>.Instance.axisDepth) * 0.5f, SingletonBase<ChartConfig>.Instance.axisModelPadding * 0.5f, 0);
            ChartUtility.OffsetPadding(chartInfo, vAxis.transform);

            Transform xArrow = haxis.transform.Find("Arrow"); ;
            GameObject ArrowX = null;
            if (xArrow != null)
            {
                ArrowX = xArrow.gameObject;
            }
            // Any existing "Arrow" child is passed in for reuse. The arrow is sized from the chart
            // depth and five times axisDepth, then parented without keeping world position, so the
            // local position below is in the bar's space.
            ArrowX = GenerateArrow.GetModel(ArrowX, chartInfo.GetDepth(), SingletonBase<ChartConfig>.Instance.axisDepth * 5, SingletonBase<ChartConfig>.Instance.AxisMaterial, isLoadNewAxis);
            ArrowX.transform.SetParent(haxis.transform, false);
            // With the numbers above and a chart depth of 0.9, the arrow sits at x = 5 + 0.2 +
            // 0.866 × 0.3 ≈ 5.46 along the bar.
            ArrowX.transform.localPosition = new Vector3(chartInfo.DrawAreaWidth * 0.5f + SingletonBase<ChartConfig>.Instance.axisModelPadding * 0.5f + Mathf.Sqrt(3) * 0.5f * chartInfo.GetDepth() / 3, 0, 0);
            ArrowX.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, -90));


            Transform yArrow = vAxis.transform.Find("Arrow");
            GameObject ArrowY = null;
            if (yArrow != null)
            {
                ArrowY = yArrow.gameObject;
            }
            ArrowY = GenerateArrow.GetModel(ArrowY, chartInfo.GetDepth(), SingletonBase<ChartConfig>.Instance.axisDepth * 5, SingletonBase<ChartConfig>.Instance.AxisMaterial, isLoadNewAxis);
            ArrowY.transform.SetParent(vAxis.transform, false);
            ArrowY.transform.localPosition = new Vector3(0, chartInfo.DrawAreaHeight * 0.5f + SingletonBase<ChartConfig>.Instance.axisModelPadding * 0.5f + Mathf.Sqrt(3) * 0.5f * chartInfo.GetDepth() / 3, 0);
            ArrowY.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));


            GameObject gridLine = null;
            // The grid is built only for line charts. It receives rowCount - 1 and TickCount - 1
            // as counts, so a one-row table passes 0.
            if (chartInfo.chartType == ChartType.Line)
            {
                Transform gridTf = chartAxisTfm.Find("GridLine");
                if (null != gridTf)
                {
                    gridLine = gridTf.gameObject;
                }
                gridLine = GenerateGridLine.GetModel(gridLine, chartInfo.DrawAreaWidth, chartInfo.DrawAreaHeight, SingletonBase<ChartConfig>.Instance.gridLineRadius,
                                                     chartInfo.table.rowCount - 1, chartInfo.chartVerticalAxisData.TickCount - 1, SingletonBase<ChartConfig>.Instance.AxisMaterial, isLoadNewAxis);
                // Naming it here lets the Find above pick it up for reuse on the next call.
                gridLine.name = "GridLine";
                gridLine.transform.SetParent(chartAxisTfm, false);
                // For child chart index 2, the grid moves along z to half the draw depth minus its
                // line radius. Every other chart keeps it at the origin.
                if (chartInfo.childChartIndex == 2)
                {
                    gridLine.transform.localPosition = new Vector3(0, 0, chartInfo.DrawAreaDepth * 0.5f - SingletonBase<ChartConfig>.Instance.gridLineRadius);
                }
                else
                {
                    gridLine.transform.localPosition = Vector3.zero;
                }
                ChartUtility.OffsetPadding(chartInfo, gridLine.transform);
            }
            //轴颜色添加
            if (isLoadNewAxis)
            {
                // This runs only for a new axis. The color is written into the shared ChartConfig
                // AxisMaterial itself, so every renderer using that material turns (225, 225,
                // 225).
                Material m = SingletonBase<ChartConfig>.Instance.AxisMaterial;
                if (m.HasProperty("_Color"))
                {
                    m.SetColor("_Color", new Color32(225, 225, 225, 255));
                }
                else
                {
                    Debug.LogWarning("Not find material property.", m);
                }
                SetMaterial(haxis, m);
                SetMaterial(vAxis, m);
                SetMaterial(ArrowX, m);
                SetMaterial(ArrowY, m);
                if (gridLine != null)
                {
                    SetMaterial(gridLine, m);
                }
            }
            return chartAxisTfm.gameObject;
        }
        private static void SetMaterial(GameObject axisObj, Material material)
        {
            // The material is swapped only on a MeshRenderer that already has a shared material.
            // Objects without a renderer or material are left as they are.
            var render = axisObj.GetComponent<MeshRenderer>();
            if (render != null && null != render.sharedMaterial)
            {
                render.sharedMaterial = material;
            }
        }

        /// <summary>
        /// 生成坐标轴
        /// </summary>
        /// <param name="axisName">坐标轴名称</param>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        /// <param name="depth">厚</param>
        /// <returns></returns>
        private static GameObject GenerateAxis(Transform chartAxisParent, string axisName, float width, float height, float depth, bool addMaterial)
        {
            GameObject axisModel = null;
            Transform axisTf = chartAxisParent.Find(axisName);
            if (null != axisTf)
            {
                axisModel = axisTf.gameObject;
            }
            // An existing child with this name is resized rather than rebuilt. addMaterial is the
            // caller's isLoadNewAxis flag.
            axisModel = GenerateCube.GetModel(axisModel, width, height, depth
                    , SingletonBase<ChartConfig>.Instance.AxisMaterial, ChartColliderType.BoxCollider, addMaterial);
            // A model without a parent is named and attached here; one found under chartAxisParent
            // already has both. SetParent keeps the world position, which the caller then replaces
            // by setting localPosition.
            if (axisModel.transform.parent == null)
            {
                axisModel.name = axisName;
                axisModel.transform.SetParent(chartAxisParent);
            }


            return axisModel;
        }
    }
}
