/*
 * Offers the Delete entry for selected scene items. Create loads the prefab without a child menu,
 * sets the localized name, clears the shortcut label and picks the _dis or _nor delete icon by
 * IsActive. DoClick takes the selected items from the ItemSelection resolved through the DI
 * container. It lets ArtificialOperationItem handle the deletion first, then has FileManager
 * remove the items from the current page. Afterwards one statistic event per selected item is
 * sent, with the item's runtime type name as a property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using Autofac;
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo;
using UnityEngine.SceneManagement;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemDeleteItem : MenuItem
    {
        override public GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text =  MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETE"); 
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Info);
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // No shortcut is shown for delete, so the prefab's label text is cleared.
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

                // Inactive entries get the _dis icon and color-tagged text, active ones the _nor
                // icon. The click path below does not consult IsActive.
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
            List<PriviZo.DataProvider.BaseData.BaseInstance> selectedItems = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // Deletion needs an open file, a current page and at least one selected item. If any
            // is missing, both calls are skipped.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null && selectedItems != null && selectedItems.Count > 0)
            {   
                // OnDeleteItems is called first, with the same file, page and list that RemoveItem
                // then receives; the two calls are kept in this order.
                DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectedItems);
                FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectedItems);
            }    

            // Runs even when deletion was skipped; a null selection records no events.
            for (int i = 0; selectedItems != null && i < selectedItems.Count; i++)
            {
                // A new dictionary is made for each item, because each event carries its own Type
                // property.
                Dictionary<string, string> properties = new Dictionary<string, string>();
                // GetType().Name gives the concrete class name without its namespace, so classes
                // with equal names in different namespaces report the same value.
                string typeName = selectedItems[i].GetType().Name;
                properties.Add("Type", typeName);
                // One event is sent per item, so deleting three items sends three events.
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Menu_Delete], properties);
            }
        }
    }
}
