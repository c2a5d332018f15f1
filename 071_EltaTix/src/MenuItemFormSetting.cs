/*
 * Builds the table-settings entry of the context menu and, when it is clicked, opens the form
 * formatting bar in the main dialog. Create follows the shared pattern: load the bundle prefab,
 * set the TEXT_TABLESETTING label and an empty shortcut, and pick the icon from IsActive. DoClick
 * looks for an existing DlgMain. When one is found, it switches that dialog to its FormatMenuBar
 * and then shows the FormFormatMenuBar child bar inside it. No form data is changed here.
 */
using System.IO;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemFormSetting : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // The entry uses the prefab without a submenu, because clicking it acts directly.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                    Name.text = MultiLanguageDef.TEXT_TABLESETTING;
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                    ShortCutKey.text = string.Empty;
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // The inactive branch greys both texts. Because the shortcut is empty, only the
                // label visibly changes colour.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FormSetting_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FormSetting_nor");
                }
            }
            else if (obj == null) 
            {
                LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error: obj为null  ##");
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

            // GetExistDlg is used instead of opening a dialog, so nothing happens when DlgMain is
            // not already present.
            DlgMain dlg = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlg != null)
            {
                // The result of OnSwitchToMenuBar is cast with "as". It must be a FormatMenuBar
                // for the ShowChildMenuBar call that follows.
                FormatMenuBar formatMenu = dlg.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                // The child bar is shown after the switch, so the format bar is active when
                // FormFormatMenuBar is opened inside it.
                formatMenu.ShowChildMenuBar<FormFormatMenuBar>();                
            
            }
        }
    }
}
