using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D;
using PriviZo.ThreeDChart;
using PriviZo.ThreeDChartPlugin;
using Tests.FlyingText3DPlugin;
using UnityEngine;
using Xunit;

namespace Tests.ThreeDChartPlugin
{
    public class ChartFactoryTests : IClassFixture<TextEngineFixture>
    {
        [Fact]
        public void SavedChartIsRebuiltByTheFactoryOfItsTag()
        {
            var table = new string[,] { { "", "Q1", "Q2", "Q3" }, { "North", "1", "2", "3" }, { "South", "4", "5", "6" } };
            BuildChart("c1", table, new[] { "blue", "red" }, HistogramType.ClusterGraphCube, (chart, page) =>
            {
                Assert.Equal("Chartc1", chart.Root.name);
                Assert.Same(page.transform, chart.Root.transform.parent);
                Assert.Equal(ChartType.Histogram, chart.ChartInfo.chartType);
                // One bar a cell of the table, as high as its value, with the axes and the legend in 3D text.
                DataColumn[] bars = chart.Root.GetComponentsInChildren<DataColumn>();
                Assert.Equal(6, bars.Length);
                float unit = bars[0].GetComponent<MeshFilter>().sharedMesh.bounds.size.y;
                for (int i = 0; i < bars.Length; i++)
                {
                    Assert.Equal(unit * (i + 1), bars[i].GetComponent<MeshFilter>().sharedMesh.bounds.size.y, 3);
                }
                Assert.NotNull(chart.Root.transform.Find("Histogram/ChartAxis/HAxis"));
                Assert.NotEmpty(chart.Root.transform.Find("Histogram/Legend").GetComponentsInChildren<TextObjectInfo>());
            });
        }

        [Fact]
        public void ValueAxisEndsOnAMaximumThatFitsItsTicks()
        {
            // The highest value, 100, is itself a round maximum for the value axis.
            var table = new string[,] { { "", "Q1" }, { "North", "40" }, { "South", "100" } };
            BuildChart("c2", table, new[] { "blue" }, HistogramType.ClusterGraphCube, (chart, page) =>
            {
                ChartVerticalAxisData axis = chart.ChartInfo.chartVerticalAxisData;
                Assert.Equal(0f, axis.BoundaryMinValue);
                Assert.Equal(100f, axis.BoundaryMaxValue);
                Assert.Equal(0f, 100f % axis.MainUnit);
            });
        }

        [Fact]
        public void PercentageStackedChartDrawsARowWithNoPositiveValue()
        {
            // South has only negative values, so its positive total is zero.
            var table = new string[,] { { "", "Q1", "Q2" }, { "North", "50", "50" }, { "South", "-20", "-30" } };
            BuildChart("c3", table, new[] { "blue", "red" }, HistogramType.PercentageStackedColumnChart, (chart, page) =>
            {
                DataColumn[] bars = chart.Root.GetComponentsInChildren<DataColumn>();
                Assert.Equal(4, bars.Length);
                // North's two halves together fill the draw area up to 100%.
                Assert.Equal(chart.ChartInfo.DrawAreaHeight * 0.5f, bars[0].height, 3);
                Assert.Equal(chart.ChartInfo.DrawAreaHeight * 0.5f, bars[1].height, 3);
            });
        }

        /// <summary>
        /// Saves a histogram of the table in the given colours and has the chart factory rebuild it on a page of a
        /// scene with a main camera, as the editor's start and scene loader do; check sees the chart and its page.
        /// </summary>
        private static void BuildChart(string id, string[,] table, string[] colours, HistogramType type, Action<ItemChart, GameObject> check)
        {
            // As the editor's start sets the chart part up.
            Chart3DComponent.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DChart/chart3d.ab"));
            // The colour palette, as the editor's chart manager hands it over.
            ChartTemplateData.SetChartColorList(new List<List<ChartColor>> { new List<ChartColor>
            {
                new ChartColor { colorName = "blue", colorType = 0, colorData = "#3366CCFF" },
                new ChartColor { colorName = "red", colorType = 0, colorData = "#DC3912FF" },
            } });
            var saved = new ItemDataChart { Id = id };
            saved.SetChartInfo(new ChartTemplate(ChartType.Histogram, table, colours, (int)type));
            string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
            // The container as the start builds it, and the factory as the scene loader (052) finds it.
            DependencyInjection.Build(new[] { typeof(ChartFactory).Assembly });
            IElementFactory factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemChart");
            var scene = new GameObject("Scene");
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.SetParent(scene.transform);
            var page = new GameObject("Page");
            page.transform.SetParent(scene.transform);
            BaseInstance made = null;
            try
            {
                factory.Create(json, page, instance => made = instance);

                check(Assert.IsType<ItemChart>(made), page);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scene);
                ChartTemplateData.SetChartColorList(new List<List<ChartColor>>());
            }
        }
    }
}
