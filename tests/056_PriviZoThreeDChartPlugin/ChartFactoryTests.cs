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
            // As the editor's start sets the chart part up.
            Chart3DComponent.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DChart/chart3d.ab"));
            // The colour palette, as the editor's chart manager hands it over.
            ChartTemplateData.SetChartColorList(new List<List<ChartColor>> { new List<ChartColor>
            {
                new ChartColor { colorName = "blue", colorType = 0, colorData = "#3366CCFF" },
                new ChartColor { colorName = "red", colorType = 0, colorData = "#DC3912FF" },
            } });
            var table = new string[,] { { "", "Q1", "Q2", "Q3" }, { "North", "1", "2", "3" }, { "South", "4", "5", "6" } };
            var saved = new ItemDataChart { Id = "c1" };
            saved.SetChartInfo(new ChartTemplate(ChartType.Histogram, table, new[] { "blue", "red" }, (int)HistogramType.ClusterGraphCube));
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

                ItemChart chart = Assert.IsType<ItemChart>(made);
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
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scene);
                ChartTemplateData.SetChartColorList(new List<List<ChartColor>>());
            }
        }

        [Fact]
        public void ValueAxisEndsOnAMaximumThatFitsItsTicks()
        {
            Chart3DComponent.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DChart/chart3d.ab"));
            ChartTemplateData.SetChartColorList(new List<List<ChartColor>> { new List<ChartColor>
            {
                new ChartColor { colorName = "blue", colorType = 0, colorData = "#3366CCFF" },
            } });
            // The highest value, 100, is itself a round maximum for the value axis.
            var table = new string[,] { { "", "Q1" }, { "North", "40" }, { "South", "100" } };
            var saved = new ItemDataChart { Id = "c2" };
            saved.SetChartInfo(new ChartTemplate(ChartType.Histogram, table, new[] { "blue" }, (int)HistogramType.ClusterGraphCube));
            string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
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

                ChartVerticalAxisData axis = Assert.IsType<ItemChart>(made).ChartInfo.chartVerticalAxisData;
                Assert.Equal(0f, axis.BoundaryMinValue);
                Assert.Equal(100f, axis.BoundaryMaxValue);
                Assert.Equal(0f, 100f % axis.MainUnit);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scene);
                ChartTemplateData.SetChartColorList(new List<List<ChartColor>>());
            }
        }

        [Fact]
        public void PercentageStackedChartDrawsARowWithNoPositiveValue()
        {
            Chart3DComponent.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DChart/chart3d.ab"));
            ChartTemplateData.SetChartColorList(new List<List<ChartColor>> { new List<ChartColor>
            {
                new ChartColor { colorName = "blue", colorType = 0, colorData = "#3366CCFF" },
                new ChartColor { colorName = "red", colorType = 0, colorData = "#DC3912FF" },
            } });
            // South has only negative values, so its positive total is zero.
            var table = new string[,] { { "", "Q1", "Q2" }, { "North", "50", "50" }, { "South", "-20", "-30" } };
            var saved = new ItemDataChart { Id = "c3" };
            saved.SetChartInfo(new ChartTemplate(ChartType.Histogram, table, new[] { "blue", "red" }, (int)HistogramType.PercentageStackedColumnChart));
            string json = DataConvertUtility.ConvertInstanceToJsonString(saved);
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

                ItemChart chart = Assert.IsType<ItemChart>(made);
                DataColumn[] bars = chart.Root.GetComponentsInChildren<DataColumn>();
                Assert.Equal(4, bars.Length);
                // North's two halves together fill the draw area up to 100%.
                Assert.Equal(chart.ChartInfo.DrawAreaHeight * 0.5f, bars[0].height, 3);
                Assert.Equal(chart.ChartInfo.DrawAreaHeight * 0.5f, bars[1].height, 3);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scene);
                ChartTemplateData.SetChartColorList(new List<List<ChartColor>>());
            }
        }
    }
}
