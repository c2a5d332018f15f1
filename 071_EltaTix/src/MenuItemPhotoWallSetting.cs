/*
 * Builds the context-menu entry that opens the photo wall settings bar. Create loads the shared
 * prefab from the asset bundle, sets a fixed label, clears the shortcut, looks up Icon and BG, and
 * picks the normal or disabled photo-wall icon from IsActive. DoClick asks the main dialog to
 * switch to the format menu bar and then shows its PhotoWallBar child. Each click step is skipped
 * quietly when the dialog or bar is missing.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片墙设置菜单
/// </summary>
namespace EltaTix
{
    class MenuItemPhotoWallSetting : MenuItem
    {

        public override GameObject Create()
        {
            base.Create();

            // When the bundle load returns null, setup is skipped, an error is logged, and null is
            // returned.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                "ContextMenuItemPrefabWithoutChildMenu");

            if (null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    // The label is a literal string rather than a MultiLanguageManager lookup, so
                    // it stays the same whatever language is selected.
                    Name.text = "图片墙设置";
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemPhotoWallSetting ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemPhotoWallSetting ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemPhotoWallSetting ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemPhotoWallSetting ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // Disabled items get the dis sprite and have label and shortcut wrapped in a
                // <color=#BEBEBEFF> tag. Active items get the nor sprite.
                if (!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_PhotoWallSetting_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }

                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_PhotoWallSetting_nor");
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemPhotoWallSetting ,func:Create() ,error: obj为null  ##");
            }

            return obj;
        }

        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            // The base click handling runs before the menu bar switch.
            base.DoClick();

            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null)
            {
                // The as cast gives null for any other bar type, in which case the photo wall bar
                // is not shown.
                FormatMenuBar formatMenuBar = dlgMain.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                if (formatMenuBar != null)
                {
                    formatMenuBar.ShowChildMenuBar<PhotoWallBar>();
                }
            }
        }
    }
}
