/*
 * Context-menu entry that mirrors the hide-pages item but passes true to
 * FileManager.SetPageDisplayHide for the selected pages. Create loads the shared prefab from the
 * streaming-assets bundle, sets the label and icon from IsActive, and greys disabled labels with a
 * color tag. DoClick takes the selection from the Autofac-resolved PageSelection and wraps the
 * change in an undo record. It then pushes the record to the undo manager and logs a statistics
 * event.
 */
using GalroRo;
using SylaTec;
using EltaTix.UndoRedoOperations;
using Autofac;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PriviZo.PPTPage;
using System.IO;
/// <summary>
/// 菜单标签管理中 显示页面的Item
/// </summary>
namespace EltaTix
{
    class MenuItemShowPages : MenuItem
    {
        /// <summary>
        /// IsActive defaults to true; passing false makes Create draw the disabled look.
        /// </summary>
        public MenuItemShowPages(bool isActive = true)
        {
            IsActive = isActive;
        }
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null) { Name.text = MultiLanguageDef.MENU_HidePage; }
                else if (Name == null) { LogHelper.Log("##  Cs:MenuItemShowPages, func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Error); }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null) { ShortCutKey.text = string.Empty; }
                else if (Name == null) { LogHelper.Log("##  Cs:MenuItemShowPages, func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Error); }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null) { LogHelper.Log("##  Cs:MenuItemShowPages, func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Error); }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null) { LogHelper.Log("##  Cs:MenuItemShowPages, func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Error); }
                // When the item is inactive, both texts are wrapped in a grey color tag; the empty
                // shortcut becomes <color=#BEBEBEFF></color>, which still renders nothing.
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_HidePage_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_HidePage_nor");
                }
            }
            else if (obj == null) { LogHelper.Log("##  Cs:MenuItemShowPages, func:Create() ,error: obj为null  ##", LogHelper.LogType.Error); }
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();

        }
        protected override void DoClick()
        {
            base.DoClick();
            var pageSelection = Autofac.DependencyInjection.Container.Resolve<PageSelection>();
            List<PageInstance> targetPagesList = pageSelection.GetSelectedPages;
            // Without a selection list, the click leaves the undo stack and the statistics
            // untouched.
            if (targetPagesList != null)
            {
                UndoRedoPageDisplayHideModify undoRedoPageDisplayHideModify = new UndoRedoPageDisplayHideModify();
                // The undo record brackets the change: StartRecord runs before SetPageDisplayHide
                // and EndRecord after it. Only then is the record added to the undo manager, so
                // the change can later be undone as one step.
                undoRedoPageDisplayHideModify.StartRecord(targetPagesList);

                // The true flag is what sets this item apart from the hide-pages item, which
                // passes false.
                FileManager.Instance.SetPageDisplayHide(targetPagesList, true);

                undoRedoPageDisplayHideModify.EndRecord();
                PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(undoRedoPageDisplayHideModify);
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.PlayEntrance_HidePage_Click));
            }

        }
    }
}
