/*
 * Builds the context-menu entry for a new page. On click it inserts a blank page after the current
 * one in the open file and registers the insertion for undo. The constructor defaults IsActive to
 * true, so a caller that passes nothing gets the enabled icon and plain labels from Create. Create
 * loads the shared item prefab from the asset bundle, sets a localized label, leaves the shortcut
 * empty and picks the icon. When no file is open, DoClick leaves the file alone but still records
 * the statistics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

using DG.Tweening;
using MultiLanguage;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using GalroRo;
using EltaTix.UndoRedoOperations;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemCreateNewPPTPage : MenuItem
    {
        /// <summary>
        /// The default of true means new MenuItemCreateNewPPTPage() shows as enabled; only an
        /// explicit false gives the disabled look.
        /// </summary>
        public MenuItemCreateNewPPTPage(bool isActive = true)
        {
            IsActive = isActive;
        }

        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
    
            //已经取到了对象，设置相应的节点元素
            if (obj != null)
            {
                //Target
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_NEWPPTPAGE");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCreateNewPPTPage ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Error);
                }

                //ShortCutKey 由于装饰器文件没有添加快捷键选项，不能随便添加，于是暂时先设置为空
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // The shortcut is left empty, so in the disabled branch below the color tag
                    // wraps an empty string.
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCreateNewPPTPage ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Error);
                }

                //Icon
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCreateNewPPTPage ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Error);
                }

                //BgImage
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCreateNewPPTPage ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Error);
                }

                // The disabled state uses the CreateNewPPTPage disabled icon and tags both labels
                // with a color. The enabled state only loads the normal icon.
                if(IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_CreateNewPPTPage_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text); //修改文字颜色
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text); //修改文字颜色
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_CreateNewPPTPage_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCreateNewPPTPage ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Error);
            }

            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
    
        protected override void DoClick()
        {
            base.DoClick();
            // When there is no current file, no page is created and no undo entry is added; the
            // statistics call after this block still runs.
            if (FileManager.Instance.CurrentFile != null)
            {
                // The index is CurrentPageIndex + 1 so the blank page goes right after the current
                // page; for example, with CurrentPageIndex 2 the page is requested at index 3.
                PageInstance newPage = GalroRo.FileManager.Instance.CreateBlankPage(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                // A null page means nothing was inserted, so no undo entry is recorded for it.
                if (newPage != null)
                {
                    // The page is created first and then wrapped in a one-element list, so the
                    // undo entry refers to the page that was actually inserted into the current
                    // file.
                    UndoRedoPageAdd undoRedo = new UndoRedoPageAdd(FileManager.Instance.CurrentFile, new System.Collections.Generic.List<PageInstance> { newPage });
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }

            //打点统计
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_NewSlide]);
        }
    }
}
