/*
 * Adds a context-menu entry that copies the selected items and then pastes them straight away.
 * After that it sends one statistics event per selected item, tagged with the item's runtime type
 * name. Create builds the item view from the shared prefab, with a localized label and an enabled
 * or disabled icon. Unlike the sibling items, it does not look up a shortcut child, and it logs
 * missing parts at Warning level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using MultiLanguage;
using PriviZo.Clipboard;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.Statistic;
using System.Collections.Generic;
using Autofac;

namespace EltaTix
{
    class MenuItemCopyAndPasteItems : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                     "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label uses the same copy string ID as the text-copy item, although a
                    // click here copies and then pastes.
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPY");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Warning);
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Warning);
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Warning);
                }
                // In the inactive state only the label is wrapped in the color tag, because this
                // item never assigns ShortCutKey.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Copy_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Copy_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Warning);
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

            // CopyItems reports success as a bool; the paste and the statistics run only when it
            // returns true.
            if (ClipboardCopy.Instance.CopyItems())
            {
                ClipboardManager.Instance.InvokePaste();

                // The selection is read after InvokePaste, so the events describe whatever
                // ItemSelection holds once the paste has run; an empty list sends no events.
                List<BaseInstance> items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();

                for(int i = 0; i < items.Count; ++i)
                {
                    // A fresh dictionary per item means each event carries only its own Type; for
                    // example, two selected items of classes A and B send two events, one with
                    // Type=A and one with Type=B.
                    var everyDic = new Dictionary<string, string>();

                    string type = items[i].GetType().Name;

                    everyDic.Add("Type", type);

                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Menu_Copy], everyDic);
                }
            }
        }
    }
}
