/*
 * Builds a context-menu entry that switches the main dialog to the animation menu bar when
 * clicked. Create first asks ModuleUIManager whether this entry is enabled and returns null if it
 * is not. Otherwise it loads a prefab from an asset bundle under the streaming assets folder,
 * takes the localized name, leaves the shortcut label blank and picks an enabled or disabled icon
 * by IsActive. DoClick runs the base click handling, switches the menu bar when a DlgMain exists,
 * closes the context menu and counts a statistic event.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using PriviZo;
using UnityEngine.SceneManagement;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemCustomAnimation : MenuItem
    {   
        override public GameObject Create()
        {
            // This check comes before base.Create, so a disabled entry builds nothing and the
            // caller receives null instead of an object.
            if (!ModuleUIManager.Instance.IsItemActive("MenuItemCustomAnimation"))
            {
                LogHelper.Log("##  Cs: MenuItemCustomAnimation 动画入口已禁用  ##", LogHelper.LogType.Info);
                return null;
            }

            base.Create();
            // Loads the prefab variant without a child menu. If loading fails, obj stays null and
            // the else branch at the end logs it.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CUSTOMANIMATION");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCustomAnimation ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Info);
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // This entry has no shortcut, so the label is set empty rather than keeping
                    // the prefab's text.
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCustomAnimation ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Info);
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCustomAnimation ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Info);
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCustomAnimation ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Info);
                }

                // IsActive only decides the look. Inactive entries get the _dis icon and have
                // their name and shortcut wrapped in a rich-text color tag. Active entries get the
                // _nor icon and keep plain text.
                if(IsActive == false)
                {
                    if(Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_CustomAnimation_dis");
                        // This wraps text that was already localized above, so it must run after
                        // the name is set. For example, a name "X" becomes
                        // "<color=#BEBEBEFF>X</color>".
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_CustomAnimation_nor");
                }

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCustomAnimation ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Info);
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
            // The dialog lookup may return null. In that case the menu-bar switch is skipped, but
            // the context menu still closes and the event is still counted.
            DlgMain tmpDlgMain = UIManager.Instance.GetExistDlg<DlgMain>();

            if(tmpDlgMain != null)
            {
                tmpDlgMain.OnSwitchToMenuBar(typeof(AnimationMenuBar));
            }

            UIManager.Instance.Close<DlgContextMenu>();
            // The event id is taken through GetEventId, and the event is sent on every click after
            // the menu closes.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.MainStageArea_ItemRightKey_DefineAcion));
        }
    }
}
