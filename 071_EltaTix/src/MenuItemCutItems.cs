/*
 * Provides the Cut entry of a context menu for selected items. Create loads the shared prefab
 * without a child menu from the streaming-assets bundle. It sets the localized name and a fixed
 * "Ctrl+X" shortcut label, looks up the icon and background, and picks the _dis or _nor cut icon
 * depending on IsActive. DoClick passes no arguments, so which items get cut is decided inside
 * ClipboardCopy.CutItems.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using PriviZo;
using UnityEngine.SceneManagement;
using GalroRo;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemCutItems : MenuItem
    {      
        override public GameObject Create()
        {
            base.Create();
            // obj is assigned here after base.Create, so whatever the base stored in obj is
            // replaced by this prefab instance.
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
                    // The shortcut is only display text; nothing in this class binds a key to it.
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

                // An inactive entry is still built and returned, only with the disabled icon and
                // color-tagged text. This class's DoClick does not check IsActive.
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
                // obj is null on this path, so callers of Create must cope with a null entry.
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
            // Unlike the page cut entry, no statistic event is recorded after cutting items.
            ClipboardCopy.Instance.CutItems();          
        }      
    }
}
