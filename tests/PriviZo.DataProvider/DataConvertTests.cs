/*
 * Round-trips a page through `DataConvertUtility`. Items and fills stored under base types must
 * come back as their own types, with `[Regardless]` fields left out, and re-serialising must give
 * identical JSON. An instance built on the read item saves its moved position back with
 * `SyncData`. Further tests cover JSON that yields null and how `Clone` copies items and pages.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.BaseData.Fill;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;
using Xunit;

namespace Tests.DataProvider
{
    public class DataConvertTests
    {
        // A page and an item as the parts declare them: the page holds its items as BaseData.
        public class SlideData : BaseData
        {
            /// <summary>
            /// Items are held as `BaseData`, so reading them back depends on the type information
            /// in the JSON.
            /// </summary>
            public List<BaseData> ItemDatas = new List<BaseData>();
        }

        public class ShapeData : BaseData
        {
            public string text = string.Empty;
            public FillData fill;
            [Regardless] public string cache = "runtime";
        }

        public class ShapeItem : BaseInstance
        {
            public ShapeItem(BaseData data) { Data = data; }

            public override void Create(GameObject parent, Action callback)
            {
                // `Root` must exist before `base.Create`, which the test later shows parents it
                // under `parent`.
                Root = new GameObject("Shape");
                base.Create(parent, callback);
                Root.transform.localPosition = Data.LocalPosition;
                callback?.Invoke();
            }
        }

        [Fact]
        public void SavedPageIsReadBackWithEachItemAsItsOwnType()
        {
            var shape = new ShapeData { Id = "s1", text = "hello", LocalPosition = new Vector3(1, 2, 3), Width = 720 };
            // The fill is stored in a `FillData` field, but must come back as `GradientFillData`
            // with its circle type, centre and stops.
            shape.fill = new GradientFillData { type = GradientType.GT_Circle, centerRect = new Rect(0.5f, 0.5f, 0, 0),
                gradientStops = { new GradientStop { position = 1, color = new Color32(255, 0, 0, 255) } } };
            // Extra properties keyed by name survive the round trip as a list of strings.
            shape.ExtraPropDic["rawid"] = new List<string> { "a", "b" };
            var page = new SlideData { Id = "p1", ItemDatas = { shape } };

            string json = DataConvertUtility.ConvertInstanceToJsonString(page);
            Assert.DoesNotContain("runtime", json);
            var read = DataConvertUtility.ConvertJsonStringToInstance<SlideData>(json);

            var item = Assert.IsType<ShapeData>(Assert.Single(read.ItemDatas));
            Assert.Equal("hello", item.text);
            Assert.Equal(new Vector3(1, 2, 3), item.LocalPosition);
            // `LocalScale` was never set, yet it reads back as `Vector3.one`.
            Assert.Equal(Vector3.one, item.LocalScale);
            var fill = Assert.IsType<GradientFillData>(item.fill);
            Assert.Equal(GradientType.GT_Circle, fill.type);
            Assert.Equal(new Rect(0.5f, 0.5f, 0, 0), fill.centerRect);
            Assert.Equal(255, fill.gradientStops[0].color.r);
            Assert.Equal(new List<string> { "a", "b" }, item.ExtraPropDic["rawid"]);
            // Serialising the read page must give exactly the same string as the original.
            Assert.Equal(json, DataConvertUtility.ConvertInstanceToJsonString(read));

            // The instance built on the read data goes under its parent; a move is saved by SyncData.
            var parent = new GameObject("Page");
            var instance = new ShapeItem(item);
            bool created = false;
            instance.Create(parent, () => created = true);
            Assert.True(created);
            Assert.Same(parent.transform, instance.Root.transform.parent);
            instance.Root.transform.localPosition = new Vector3(4, 5, 6);
            // `SyncData` copies the root's local position into the item data. Because that item
            // belongs to `read`, re-serialising `read` shows (4, 5, 6).
            instance.SyncData();
            Assert.Equal(new Vector3(4, 5, 6), DataConvertUtility.ConvertJsonStringToInstance<SlideData>(
                DataConvertUtility.ConvertInstanceToJsonString(read)).ItemDatas[0].LocalPosition);
        }

        [Fact]
        public void UnknownOrIncompatibleTypeTagGivesNoData()
        {
            // A type tag naming a type that cannot be loaded gives null, not a bare `BaseData`.
            string unknown = "{\"$type\":\"PriviZo.Plugin.ItemHologramData, Assembly-CSharp\",\"Id\":\"x\"}";
            Assert.Null(DataConvertUtility.ConvertJsonStringToInstance<BaseData>(unknown));
            // A tag naming a type outside `BaseData` inside `ItemDatas` makes the whole page read
            // as null. An empty string also gives null.
            string foreign = "{\"ItemDatas\":[{\"$type\":\"System.IO.FileInfo, mscorlib\",\"OriginalPath\":\"/tmp/x\"}]}";
            Assert.Null(DataConvertUtility.ConvertJsonStringToInstance<SlideData>(foreign));
            Assert.Null(DataConvertUtility.ConvertJsonStringToInstance<SlideData>(string.Empty));
        }

        [Fact]
        public void CloneCopiesAWholeItemButOnlyTheBaseOfAPageThatClonesItsOwnFields()
        {
            var shape = new ShapeData { Id = "s1", text = "hello", fill = new SolidFillData() };
            // The clone keeps the text and holds its own fill object, not the same reference.
            var copy = Assert.IsType<ShapeData>(shape.Clone());
            Assert.Equal("hello", copy.text);
            Assert.NotSame(shape.fill, copy.fill);

            var page = new ClonedPage { Id = "p1", IsRealItem = false, ItemDatas = { shape } };
            var pageCopy = Assert.IsType<ClonedPage>(page.Clone());
            Assert.Equal("p1", pageCopy.Id);
            Assert.False(pageCopy.IsRealItem);
            // A single item shows that the base clone brings no items over, and that only this
            // override adds them.
            Assert.Single(pageCopy.ItemDatas);
        }

        public class ClonedPage : SlideData
        {
            public override object Clone()
            {
                // The base clone copies `Id` and `IsRealItem`; each item is then cloned on its own
                // and added.
                var clone = (ClonedPage)base.Clone();
                foreach (var item in ItemDatas)
                {
                    clone.ItemDatas.Add((BaseData)item.Clone());
                }
                return clone;
            }
        }
    }
}
