/*
 * Builds the context-menu entry that opens the image formatting bar. Create instantiates the
 * shared item prefab from the context-menu asset bundle and fills in the localized label. It
 * clears the shortcut text, looks up the Icon and BG images, and picks the normal or disabled icon
 * from IsActive. DoClick switches the main dialog to the format menu bar and shows its image child
 * bar. IsActive is read only inside Create, so its value at that moment fixes the item's look.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片边框菜单
/// </summary>
namespace EltaTix
{
    class MenuItemImageBorder : MenuItem
    {

        public override GameObject Create()
        {
            base.Create();

            // The prefab comes from the bundle under StreamingAssets. If loading yields null, all
            // setup below is skipped and null is returned to the caller.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                "ContextMenuItemPrefabWithoutChildMenu");

            if (null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGEBORDER");//"图片边框";
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemImageBorder ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemImageBorder ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemImageBorder ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemImageBorder ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // A disabled item gets the dis sprite, and both texts are wrapped in a rich-text
                // colour tag. A label X becomes <color=#BEBEBEFF>X</color>, and the empty shortcut
                // becomes just the bare tag pair.
                if (!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ImageBorder_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }

                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ImageBorder_nor");
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemImageBorder ,func:Create() ,error: obj为null  ##");
            }

            return obj;
        }

        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            // After the base handler runs, nothing happens unless a main dialog already exists.
            base.DoClick();

            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null)
            {
                // The result of OnSwitchToMenuBar is cast with as, so anything other than a
                // FormatMenuBar gives null and no child bar is shown.
                FormatMenuBar formatMenuBar = dlgMain.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                if (formatMenuBar != null)
                {
                    formatMenuBar.ShowChildMenuBar<ImageMenuBar>();
                }
            }
        }
    }
}
