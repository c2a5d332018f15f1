/*
 * Context-menu entry that builds its row from the shared menu-item prefab and, when clicked, opens
 * the foreground dialog, closes the context menu and records a statistics event. Create loads the
 * prefab from the asset bundle under streaming assets, sets the label, clears the shortcut text
 * and assigns the icon. A disabled item greys its text with a rich-text color tag. Components that
 * come back null are logged rather than assigned.
 */
using SylaTec;
using UnityEngine.UI;
using System.IO;
using UnityEngine;

/// <summary>
/// 菜单标签管理中 修改前景图片的Item
/// </summary>
namespace EltaTix
{
    class MenuItemChangeForeground : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // Create sets the inherited obj field after base.Create runs and returns that value at
            // the end.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null) { Name.text = MultiLanguageDef.Foreground_Set; }
                else if (Name == null) { LogHelper.Log("##  Cs:MenuItemChangeForeground ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Error); }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null) { ShortCutKey.text = string.Empty; }
                else if (Name == null) { LogHelper.Log("##  Cs:MenuItemChangeForeground ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Error); }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null) { LogHelper.Log("##  Cs:MenuItemChangeForeground ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Error); }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null) { LogHelper.Log("##  Cs:MenuItemChangeForeground ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Error); }
                // Disabled and enabled states use the same sprite; only the text differs. A
                // disabled label X is wrapped as <color=#BEBEBEFF>X</color> to grey it.
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItem_Foreground");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItem_Foreground");
                }
            }
            else if (obj == null) { LogHelper.Log("##  Cs:MenuItemChangeForeground ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Error); }
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        protected override void DoClick()
        {
            base.DoClick();
            // The foreground dialog opens before the context menu is closed, and the click is
            // counted last.
            UIManager.Instance.Open<DlgForeground>();
            UIManager.Instance.Close<DlgContextMenu>();
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Foreground_SetForeground));
        }

    }
}
