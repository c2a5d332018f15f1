/*
 * Offers the Delete entry of the page thumbnail context menu. It takes either the pages to delete
 * or just an IsActive flag through its two constructors, and Create builds it like the item delete
 * entry, with the same icons and empty shortcut label. DoClick first registers an undo step, an
 * UndoRedoPageDelete wrapped in a one-element UndoRedoMultiOperations, and only then asks
 * FileManager to remove the pages. The thumbnail-bar delete-slide event is counted on every click.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using UnityEngine.SceneManagement;
using PriviZo.Statistic;
using SylaTec.UndoRedoOperations;
using GalroRo;

namespace EltaTix
{
    class MenuItemDeletePages : MenuItem
    {
        /// <summary>
        /// The list is empty by default, so the bool constructor still leaves a list; such an entry
        /// deletes nothing on click. The list constructor stores the caller's instance itself, and
        /// a null argument stays null.
        /// </summary>
        private List<PageInstance> listPages = new List<PageInstance>();
        public MenuItemDeletePages(List<PageInstance> listpages)
        {
            listPages = listpages;
        }
        public MenuItemDeletePages(bool isactive)
        {
            IsActive = isactive;
        }

        override public GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETE"); 
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Info);
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Info);
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Info);
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Info);
                }

                // This is the same enabled/disabled styling as the item delete entry; the disabled
                // state changes only the icon and text color.
                if(IsActive == false)
                {
                    if(Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteItem_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteItem_nor");
                }
                
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Info);
            }
            return obj;
        }
        override protected void DoDown()
        {
            base.DoDown();
        }
        override protected void DoClick()
        {
            base.DoClick();          
            // A null or empty list, or no open file, skips both the undo registration and the
            // removal, but the statistic event below still fires.
            if (FileManager.Instance.CurrentFile != null && listPages != null && listPages.Count > 0)
            {
                List<UndoRedoOperation> undoredoOperations = new List<UndoRedoOperation>();
                // The undo step is built and registered before RemovePage runs. This is the
                // reverse of the action delete entry, which registers its undo step after
                // removing.
                EltaTix.UndoRedoOperations.UndoRedoPageDelete undoRedoPageDelete = new EltaTix.UndoRedoOperations.UndoRedoPageDelete(FileManager.Instance.CurrentFile, listPages);
                undoredoOperations.Add(undoRedoPageDelete);
                // A single operation is wrapped in a multi-operation list, so further undo steps
                // for the same click would go into undoredoOperations before this line.
                SylaTec.UndoRedoOperations.UndoRedoMultiOperations undoRedoMultiOperations = new SylaTec.UndoRedoOperations.UndoRedoMultiOperations(undoredoOperations);
                UndoRedoManager.Instance.AddOperation(undoRedoMultiOperations);
                FileManager.Instance.RemovePage(FileManager.Instance.CurrentFile, listPages);
            }
            // This sits outside the check, so it is counted even when no page was deleted.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_DeleteSlide]);
        }
    }
}
