/*
 * Provides the Cut entry of the page thumbnail context menu. One constructor stores the pages to
 * cut and leaves IsActive at its inherited value. The other sets only IsActive and keeps the empty
 * list from the field initializer. Create builds the same prefab, localized name, "Ctrl+X" label
 * and _dis or _nor cut icon as the item cut entry. DoClick forwards the stored list to
 * ClipboardCopy.CutPages and then counts a thumbnail-bar cut-slide event.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using UnityEngine.SceneManagement;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemCutPages : MenuItem
    {
        /// <summary>
        /// The list starts empty, so an entry made with the bool constructor passes an empty list
        /// on click. The list constructor replaces it with the caller's own list instance, and a
        /// null argument stays null.
        /// </summary>
        private List<PageInstance> pageList = new List<PageInstance>();

        public MenuItemCutPages(List<PageInstance> pagelist)
        {
            // This is a reference assignment, so pages the caller adds or removes later are what
            // DoClick passes on.
            pageList = pagelist;
        }
        public MenuItemCutPages(bool isactive)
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
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CUT"); 
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Info);
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    ShortCutKey.text = "Ctrl+X";
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Info);
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Info);
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Info);
                }

                // This is the same enabled/disabled styling as the item cut entry. Only the look
                // changes; the click path stays the same.
                if(IsActive == false)
                {
                    if(Name != null)
                    {                        
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Cut_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Cut_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Info);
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
            // The list is handed over without a null or count check, so an empty or null list
            // reaches CutPages as is.
            ClipboardCopy.Instance.CutPages(pageList);
            // The event is counted after the cut call on every click, however many pages the list
            // held.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_CutSlide]);
        }
    }
}
