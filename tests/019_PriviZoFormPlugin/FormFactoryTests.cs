/*
 * Checks the form plug-in's tables and two of its geometry and colour helpers. The three table
 * tests share one sequence. They initialize FormModule with the bundle path, build the container
 * from the FormFactory assembly and resolve the factory keyed "ItemFormComp". They then create an
 * empty table from JSON under a throwaway page object, set its columns and rows with the preview
 * flag on, and register widths and heights with it off. Their finally blocks clear the flag and
 * destroy the page, since FormDisplayManager.Instance is shared by every test. The gradient and
 * quadrangle tests call static utilities and build no table.
 */
using System.IO;
using Autofac;
using CalsaVoCommon;
using PriviZo.DataProvider.DataConvert;
using PriviZo.Form;
using PriviZo.FormPlugin;
using Tests.FlyingText3DPlugin;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.FormPlugin
{
    /// <summary>
    /// xUnit makes one TextEngineFixture for this class and shares it with every test in it.
    /// </summary>
    public class FormFactoryTests : IClassFixture<TextEngineFixture>
    {
        [Fact]
        public void SavedTableIsRebuiltWithItsRowsColumnsAndCellText()
        {
            // As the editor's start does it.
            FormModule.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Form/form.ab"));
            DependencyInjection.Build(new[] { typeof(FormFactory).Assembly });
            // The key must match the one the factory is registered under; Autofac's ResolveKeyed
            // throws for an unregistered key.
            var factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemFormComp");
            var page = new GameObject("Page");
            try
            {
                // A new table as the insert dialog makes it: an empty form given 3 columns and 2 rows.
                ItemFormComp table = null;
                // The table comes back through the callback, and the lines below use it at once,
                // so they rely on the callback having run before Create returns.
                factory.Create(DataConvertUtility.ConvertInstanceToJsonString(new ItemDataForm { Width = FormSetting.FormWidth }), page, made => table = (ItemFormComp)made);
                // The flag is on only for RefreshColumnRow and off again before RegistWidthHeight,
                // the same order every table test here uses.
                FormDisplayManager.Instance.IsPreView = true;
                FormDisplayManager.Instance.RefreshColumnRow(table, 3, 2);
                FormDisplayManager.Instance.IsPreView = false;
                FormDisplayManager.Instance.RegistWidthHeight(table, 3, 2);
                // VerticalContentList is indexed by column and FormItemList by row (three columns
                // of two rows, as the asserts below count), so [1][0] is the second column's first
                // row.
                table.VerticalContentList[1].FormItemList[0].cellData.CellFillStr.Text.Text = "B1";
                // table.Data is what gets serialized next, so the typed text has to be synced into
                // it first for "B1" to be saved.
                table.SyncData();
                string saved = DataConvertUtility.ConvertInstanceToJsonString(table.Data);

                ItemFormComp rebuilt = null;
                factory.Create(saved, page, made => rebuilt = (ItemFormComp)made);

                // The rebuilt table's model is placed under the page it was created for.
                Assert.Same(page.transform, rebuilt.TransModel.parent);
                Assert.Equal(3, rebuilt.FormColumnCount);
                Assert.Equal(2, rebuilt.FormRowCount);
                Assert.Equal(3, rebuilt.VerticalContentList.Count);
                Assert.Equal(2, rebuilt.VerticalContentList[2].FormItemList.Count);
                Assert.Equal("B1", rebuilt.VerticalContentList[1].FormItemList[0].cellData.CellFillStr.Text.Text);
            }
            finally
            {
                FormDisplayManager.Instance.IsPreView = false;
                Object.DestroyImmediate(page);
            }
        }

        [Fact]
        public void ARowInsertedAboveTheSecondRowMovesThatRowsColourDownOne()
        {
            FormModule.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Form/form.ab"));
            DependencyInjection.Build(new[] { typeof(FormFactory).Assembly });
            var factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemFormComp");
            var page = new GameObject("Page");
            try
            {
                ItemFormComp table = null;
                factory.Create(DataConvertUtility.ConvertInstanceToJsonString(new ItemDataForm { Width = FormSetting.FormWidth }), page, made => table = (ItemFormComp)made);
                FormDisplayManager.Instance.IsPreView = true;
                FormDisplayManager.Instance.RefreshColumnRow(table, 2, 3);
                FormDisplayManager.Instance.IsPreView = false;
                FormDisplayManager.Instance.RegistWidthHeight(table, 2, 3);
                // Two columns of three rows; the first column's cell in the second row is the one
                // marked red.
                table.VerticalContentList[0].FormItemList[1].SetCellColor(Color.red);

                // As InsertRow inserts above a selection of the second row.
#pragma warning disable CS0618
                FormInsertControl.InsertMoreRow(table, 2, 1, 2, FormInsertDirection.UpSide);
#pragma warning restore CS0618

                Assert.Equal(4, table.FormRowCount);
                // The first column's cell data grows to four along with the displayed cells.
                Assert.Equal(4, table.VerticalContentDataList[0].FormCellDataList.Count);
                Assert.NotEqual((Color32)Color.red, table.VerticalContentList[0].FormItemList[1].cellData.Filling.color);
                // The red cell moved from row index 1 to 2, and the new row took index 1 without
                // the colour.
                Assert.Equal((Color32)Color.red, table.VerticalContentList[0].FormItemList[2].cellData.Filling.color);
            }
            finally
            {
                FormDisplayManager.Instance.IsPreView = false;
                Object.DestroyImmediate(page);
            }
        }

        [Fact]
        public void AGradientPaintedForASmallSwatchIsPaintedAgainAtACellsSize()
        {
            // Two stops, dark at position 0 and light at position 1, at an angle that is not a
            // multiple of 90.
            var gradient = new GradientColor { angle = 37f };
            gradient.aperture.Add(new GradientAperture { color = new Color32(10, 20, 30, 255), position = 0f });
            gradient.aperture.Add(new GradientAperture { color = new Color32(200, 150, 100, 255), position = 1f });

            // The fill menu's 40 x 40 swatch first, then a cell filled with the same gradient.
            GradientColorUtility.GetLinearGradientColorTexture(gradient, width: 40, height: 40);
            // Same gradient object, no size given: the asserts require 256 x 256, so a texture
            // made for the 40 x 40 swatch must not come back for this call.
            Texture2D cellTexture = GradientColorUtility.GetLinearGradientColorTexture(gradient);

            Assert.Equal(256, cellTexture.width);
            Assert.Equal(256, cellTexture.height);
        }

        [Fact]
        public void ThePointerComingOverATablesDividerIsToldToTheTableOnce()
        {
            FormModule.Instance.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Form/form.ab"));
            DependencyInjection.Build(new[] { typeof(FormFactory).Assembly });
            var factory = DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemFormComp");
            var page = new GameObject("Page");
            // Unity's Camera.main returns the enabled camera tagged MainCamera; this one is
            // destroyed in the finally block along with the page.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            try
            {
                ItemFormComp table = null;
                factory.Create(DataConvertUtility.ConvertInstanceToJsonString(new ItemDataForm { Width = FormSetting.FormWidth }), page, made => table = (ItemFormComp)made);
                FormDisplayManager.Instance.IsPreView = true;
                FormDisplayManager.Instance.RefreshColumnRow(table, 2, 2);
                FormDisplayManager.Instance.IsPreView = false;
                FormDisplayManager.Instance.RegistWidthHeight(table, 2, 2);
                int entered = 0;
                // Counts every invocation of the table's divider-enter callback; the line and type
                // arguments are not checked.
                table.onEnterPartingLineAction += (line, type) => entered++;

                // The event system tells the table's left border line that the pointer came over it.
                ExecuteEvents.Execute(table.LeftPartingLine.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);

                // One pointer enter must give exactly one call; a repeated call fails here.
                Assert.Equal(1, entered);
            }
            finally
            {
                Object.DestroyImmediate(camera);
                Object.DestroyImmediate(page);
            }
        }

        [Fact]
        public void APointInsideATablesScreenQuadrangleIsFoundInside()
        {
            // The corners of a 111.6 x 42.4 table border far from the screen's origin, as the insert dialog's hit test
            // gets them, and the mouse inside it.
            Vector2 a = new Vector2(1500.3f, 800.7f), b = new Vector2(1500.3f, 843.1f), c = new Vector2(1611.9f, 843.1f), d = new Vector2(1611.9f, 800.7f);
            // a to d go round the rectangle: x from 1500.3 to 1611.9 (111.6 wide), y from 800.7 to
            // 843.1 (42.4 high); (1555.55, 820.2) lies within both ranges.
            Assert.True(FormUtility.PointInQuadrangle(a, b, c, d, new Vector2(1555.55f, 820.2f)));
            // Same height, but x 1613.9 is 2 beyond the right edge at 1611.9.
            Assert.False(FormUtility.PointInQuadrangle(a, b, c, d, new Vector2(1613.9f, 820.2f)));
        }
    }
}
