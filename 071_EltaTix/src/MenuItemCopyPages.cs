/*
 * Builds the context-menu entry that copies a given list of pages and records a statistics event
 * for it. One constructor stores the page list that DoClick later passes to the clipboard
 * singleton. The other constructor only sets IsActive and leaves the list empty. Create follows
 * the same sequence as the other menu items: load the prefab, set the localized label, set the
 * shortcut text and choose the icon from IsActive. A click runs the base click, the page copy and
 * then the statistics event, in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

using DG.Tweening;
using MultiLanguage;
using PriviZo.PPTPage;
using GalroRo;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemCopyPages : MenuItem
    {
        /// <summary>
        /// The list starts empty, so an item built with the bool constructor still passes a
        /// non-null, empty list to CopyPages.
        /// </summary>
        List<PageInstance> pageList = new List<PageInstance>();
        public MenuItemCopyPages(List<PageInstance> pagelist)
        {
            // This stores the caller's list reference rather than a copy, so any change the caller
            // makes to that list before the click is seen by DoClick. This constructor leaves
            // IsActive at its base default.
            pageList = pagelist;
        }
        public MenuItemCopyPages(bool isactive)
        {
            // With this constructor pageList stays the empty list from its initializer; only the
            // other constructor supplies pages.
            IsActive = isactive;
        }
        public override GameObject Create()
        {
            base.Create();
            // The asset is loaded from the same bundle and prefab as the other menu items. A null
            // result is logged by the outer else branch and returned as is.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
    
            //已经取到了对象，设置相应的节点元素
            if (obj != null)
            {
                //Target
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPY");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Error);
                }

                //ShortCutKey
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    ShortCutKey.text = "Ctrl+C";
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Error);
                }

                //Icon
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Error);
                }

                //BgImage
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Error);
                }

                // The disabled state swaps in the disabled copy icon and wraps both labels in a
                // color tag around their existing text. The enabled state only loads the normal
                // icon.
                if(IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_Copy_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text); //修改文字颜色
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text); //修改文字颜色
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_Copy_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Error);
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
            // The call copies exactly the pages given at construction, which is nothing when the
            // bool constructor was used. The statistics event that follows fires whether or not
            // any pages were copied.
            ClipboardCopy.Instance.CopyPages(pageList);

            //打点统计
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_CopySlide]);
        }
    }
}
