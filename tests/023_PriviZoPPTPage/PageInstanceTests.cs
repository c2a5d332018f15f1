/*
 * Covers PageInstance: items added to a page, their actions kept in one play order through adding,
 * inserting, moving and removing, and page data cloned apart from its source. Each test first
 * starts the action module so that CreateAction works.
 */
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using Tests.ActionComponent;
using UnityEngine;
using Xunit;

namespace Tests.PPTPage
{
    public class PageInstanceTests
    {
        /// <summary>
        /// Makes an item with fresh BaseData, whose Id is used when actions are created, and adds
        /// it to the page.
        /// </summary>
        private static BaseInstance AddItem(PageInstance page)
        {
            var item = new BaseInstance { Data = new BaseData() };
            page.AddItem(item);
            return item;
        }

        [Fact]
        public void PageKeepsItsItemsAndTheirActionsInPlayOrder()
        {
            ActionModuleTests.Start();
            var page = new PageInstance { PageID = "7" };
            page.Create(new GameObject("File"), null);
            BaseInstance first = AddItem(page), second = AddItem(page);
            ActionData a = ActionModule.Instance.CreateAction(first.Data.Id, ActionTypeID.FlyIn);
            ActionData b = ActionModule.Instance.CreateAction(second.Data.Id, ActionTypeID.FadeIn);
            ActionData c = ActionModule.Instance.CreateAction(first.Data.Id, ActionTypeID.MoveUp);

            // AddAction returns only the actions it actually added, so the repeated a is dropped
            // and [a, b] comes back.
            Assert.Equal(new[] { a, b }, page.AddAction(new List<ActionData> { a, b, a }));
            // The index 1 inserts c between a and b, giving a, c, b; moving b to 0 then gives b,
            // a, c, and first's actions are read back in page order as a, c.
            page.AddAction(new List<ActionData> { c }, new List<int> { 1 });
            Assert.Equal(new[] { a, c, b }, page.Actions);
            Assert.True(page.MoveAction(new List<ActionData> { b }, new List<int> { 0 }));
            Assert.Equal(new[] { b, a, c }, page.Actions);
            Assert.Equal(new[] { a, c }, page.GetActions(first));
            Assert.Same(second, page.GetItemByAction(b));

            // An item taken off the page takes its actions with it.
            page.RemoveItem(first);
            Assert.Equal(new[] { b }, page.Actions);
            Assert.Equal(new[] { second.Data }, page.pageData.ItemDatas);
            Assert.Equal("Page7", page.Root.name);
            Assert.Equal("File", page.Root.transform.parent.name);
        }

        [Fact]
        public void ActionsMovedToBothEndsStayOnThePage()
        {
            ActionModuleTests.Start();
            var page = new PageInstance();
            BaseInstance item = AddItem(page);
            ActionData a = ActionModule.Instance.CreateAction(item.Data.Id, ActionTypeID.FlyIn);
            ActionData b = ActionModule.Instance.CreateAction(item.Data.Id, ActionTypeID.FadeIn);
            ActionData c = ActionModule.Instance.CreateAction(item.Data.Id, ActionTypeID.MoveUp);
            page.AddAction(new List<ActionData> { a, b, c });

            // a goes to the last place and b to the first.
            Assert.True(page.MoveAction(new List<ActionData> { a, b }, new List<int> { 2, 0 }));
            Assert.Equal(new[] { b, c, a }, page.Actions);
        }

        [Fact]
        public void CloneCopiesItemsAndActionsApart()
        {
            ActionModuleTests.Start();
            var page = new PageInstance();
            BaseInstance item = AddItem(page);
            ActionData action = ActionModule.Instance.CreateAction(item.Data.Id, ActionTypeID.Turntable);
            action.speedType = ActionSpeedType.Fast;
            page.AddAction(new List<ActionData> { action });
            page.NoteContent = "notes";

            // The clone's items and actions are new objects with the same ids, template and speed.
            var clone = (PageData)page.pageData.Clone();

            Assert.Equal("notes", clone.NoteContent);
            Assert.NotSame(page.pageData.ItemDatas[0], clone.ItemDatas[0]);
            Assert.Equal(item.Data.Id, clone.ItemDatas[0].Id);
            Assert.NotSame(action, clone.ActionDatas[0]);
            Assert.Equal("Turntable", clone.ActionDatas[0].actionTemplateId);
            Assert.Equal(ActionSpeedType.Fast, clone.ActionDatas[0].speedType);
        }
    }
}
