/*
 * Checks FileInstance saved and read back through the data model's JSON. Save builds a two-page
 * file with one item and a fly-in on the first page, syncs instance state into the data, and
 * returns the file's JSON beside each page's JSON; the reopen test rebuilds a FileInstance from
 * those strings page by page and checks what survived. The other tests cover the recent-colour
 * list and moving pages.
 */
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using Tests.ActionComponent;
using UnityEngine;
using Xunit;

namespace Tests.PPTFile
{
    public class FileInstanceTests
    {
        /// <summary>
        /// A file of two pages; the first holds an item with a fly-in that the editor has looked at (which gives the
        /// action its options). Saved as the data model's JSON: the file's data and each page's data.
        /// </summary>
        public static string Save(out List<string> pages, out string itemId)
        {
            // Creating an action needs the action module loaded; Start loads it only when its
            // manager object is absent.
            ActionModuleTests.Start();
            var file = new FileInstance();
            file.Create(null, null);
            PageInstance first = file.CreateBlankPage(0);
            file.CreateBlankPage(1).NoteContent = "second";
            first.Create(file.Root, null);
            var item = new BaseInstance { Data = new BaseData(), Root = new GameObject("Item") };
            first.AddItem(item);
            // The position is set on the item's object, not its data; the reopen test expects (1,
            // 2, 3) in the saved item data, which SyncData has to carry over.
            item.Root.transform.localPosition = new Vector3(1f, 2f, 3f);
            ActionData fly = ActionModule.Instance.CreateAction(item.Data.Id, ActionTypeID.FlyIn);
            first.AddAction(new List<ActionData> { fly });
            // Called only for what it does to fly: the result is dropped, and the reopened action
            // is expected to carry a position option of (0, -500, 0).
            ActionModule.Instance.GetActionEffectTypes(item.Root, fly);
            // Alpha 40 goes in, but the reopened file is expected to hold alpha 255.
            file.RecordHistoryColor(new Color32(10, 20, 30, 40));
            file.SyncData();

            pages = new List<string>();
            for (int i = 0; i < file.PageCount; i++)
            {
                // Each page is serialized on its own and returned beside the file's JSON; the
                // reopen test inserts them back in this order.
                pages.Add(DataConvertUtility.ConvertInstanceToJsonString(file.GetPage(i).pageData));
            }
            itemId = item.Data.Id;
            return DataConvertUtility.ConvertInstanceToJsonString(file.fileData);
        }

        [Fact]
        public void FileWithPagesIsSavedAndReopenedThroughTheDataModel()
        {
            List<string> pages;
            string itemId;
            string saved = Save(out pages, out itemId);

            var file = new FileInstance(DataConvertUtility.ConvertJsonStringToInstance<FileData>(saved));
            for (int i = 0; i < pages.Count; i++)
            {
                Assert.True(file.InsertPage(new PageInstance(DataConvertUtility.ConvertJsonStringToInstance<PageData>(pages[i])), i));
            }

            Assert.Equal(2, file.PageCount);
            Assert.Equal(new[] { new Color32(10, 20, 30, 255) }, file.HistoryColors);
            Assert.Equal("second", file.GetPage(1).NoteContent);
            PageInstance first = file.GetPage(0);
            Assert.Same(first, file.GetPageById(first.PageID));
            BaseData item = first.pageData.ItemDatas[0];
            Assert.Equal(itemId, item.Id);
            Assert.Equal(new Vector3(1f, 2f, 3f), item.LocalPosition);
            ActionData fly = first.Actions[0];
            Assert.Equal(itemId, fly.itemId);
            Assert.Equal(ActionGroup.Appear, fly.groupId);
            Assert.Equal("FlyIn", fly.actionTemplateId);
            // The option is read by reflection, as the field is looked up on baseParam's run-time
            // type.
            Assert.Equal(new Vector3(0f, -500f, 0f), fly.baseParam.GetType().GetField("position").GetValue(fly.baseParam));
        }

        [Fact]
        public void RecentColoursKeepTheTenNewestOnceEachIgnoringAlpha()
        {
            var file = new FileInstance();
            // Reds 0 to 11 go in oldest first, so the newest ten (11 down to 2) remain; red 5
            // again with alpha 0 counts as the existing entry and moves to the front, giving 5,
            // 11, 10, 9, 8, 7, 6, 4, 3, 2, still with alpha 255.
            for (byte i = 0; i < 12; i++)
            {
                file.RecordHistoryColor(new Color32(i, 0, 0, 255));
            }
            file.RecordHistoryColor(new Color32(5, 0, 0, 0));

            Assert.Equal(10, file.HistoryColors.Count);
            Assert.Equal(new byte[] { 5, 11, 10, 9, 8, 7, 6, 4, 3, 2 }, file.HistoryColors.ConvertAll(c => c.r));
            Assert.Equal(255, file.HistoryColors[0].a);
        }

        [Fact]
        public void MovingTwoPagesToTheEndKeepsEveryPage()
        {
            var file = new FileInstance();
            PageInstance a = file.CreateBlankPage(0), b = file.CreateBlankPage(1), c = file.CreateBlankPage(2);

            // The last two pages, picked last one first, dropped after the last page.
            file.MovePage(new List<PageInstance> { c, b }, new List<int> { 3, 3 });

            // Dropping at an index equal to the page count is allowed, and the count stays 3 with
            // all three pages still found.
            Assert.Equal(3, file.PageCount);
            Assert.True(file.ContainPage(a) && file.ContainPage(b) && file.ContainPage(c));
        }
    }
}
