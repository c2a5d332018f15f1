/*
 * Tests the header/footer element built by its container factory from saved JSON. The saved date
 * text is kept on load. ShowCurrentTime replaces it with today in the layout recognised from the
 * saved text, and ShowPPTInitSetTime puts the saved text back. The theory checks which layout each
 * sample text is recognised as. The TextEngineFixture is shared by all tests in the class.
 */
using System;
using Autofac;
using CalsaVoCommon;
using HeadFoot;
using HeadFootPlugin;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D.ItemText;
using Tests.FlyingText3DPlugin;
using UnityEngine;
using Xunit;

namespace Tests.HeadFoot
{
    public class HeadFootTests : IClassFixture<TextEngineFixture>
    {
        // A saved header/footer element rebuilt by the factory the scene loader finds in the container under its tag.
        private static ItemHeadFoot BuildWithText(string text, GameObject page)
        {
            return Build(DataConvertUtility.ConvertInstanceToJsonString(new ItemDataHeadFoot { textData = new ItemDataText { Text = text } }), page);
        }

        private static ItemHeadFoot Build(string json, GameObject page)
        {
            // The container is rebuilt for every element, so the resolve below always finds the
            // plug-in's factory under the ItemHeadFoot tag.
            DependencyInjection.Build(new[] { typeof(HeadFootFactory).Assembly });
            BaseInstance made = null;
            DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemHeadFoot").Create(json, page, instance => made = instance);
            // IsType both checks and casts, and fails the test if the callback never ran, since
            // made would still be null.
            return Assert.IsType<ItemHeadFoot>(made);
        }

        [Fact]
        public void SavedDateIsShownThenTodayInItsLayoutWhilePlaying()
        {
            var page = new GameObject("Page");
            try
            {
                ItemHeadFoot item = BuildWithText("2020/1/2", page);

                Assert.Equal("ItemHeadFoot", item.Root.name);
                Assert.Same(page.transform, item.Root.transform.parent);
                Assert.Equal("2020/1/2", item.ItemDataHFoot.textData.Text);
                Assert.NotNull(item.itemText.Root);

                // The saved text "2020/1/2" is recognised as Year_Month_Day. Today is therefore
                // written as year, month and day joined by slashes, with no zero padding on
                // single-digit parts.
                item.ShowCurrentTime();
                DateTime now = DateTime.Now;
                Assert.Equal(now.Year + "/" + now.Month + "/" + now.Day, item.ItemDataHFoot.textData.Text);
                Assert.Equal(ItemDataHeadFoot.ItemTimeType.Year_Month_Day, item.ItemDataHFoot.shwoType);

                // The saved text was kept apart from the shown one, so it can be restored here.
                item.ShowPPTInitSetTime();
                Assert.Equal("2020/1/2", item.ItemDataHFoot.textData.Text);
                // Saved again (the scene keeps the element's data) and reopened, it still holds its text.
                ItemHeadFoot reopened = Build(DataConvertUtility.ConvertInstanceToJsonString(item.Data), page);
                Assert.Equal("2020/1/2", reopened.ItemDataHFoot.textData.Text);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(page);
            }
        }

        /// <summary>
        /// Each row pairs a sample text with the layout it must be recognised as. Recognition
        /// happens when ShowCurrentTime runs, and the assertion reads the result afterwards.
        /// </summary>
        [Theory]
        [InlineData("10:30", ItemDataHeadFoot.ItemTimeType.Hour_Miniute)]
        [InlineData("10:30:15", ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Second)]
        [InlineData("2020年1月2日星期四", ItemDataHeadFoot.ItemTimeType.Year_Month_Day_DayOfWeek_Ch)]
        [InlineData("下午3时5分6秒", ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Second_Miniute)]
        [InlineData("2020年1月", ItemDataHeadFoot.ItemTimeType.Year_Month_Ch)]
        [InlineData("2020.1.2", ItemDataHeadFoot.ItemTimeType.Year_Month_Day_Simple)]
        public void TheLayoutOfTheSavedTextIsRecognised(string text, ItemDataHeadFoot.ItemTimeType layout)
        {
            var page = new GameObject("Page");
            try
            {
                ItemHeadFoot item = BuildWithText(text, page);

                item.ShowCurrentTime();

                Assert.Equal(layout, item.ItemDataHFoot.shwoType);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(page);
            }
        }
    }
}
