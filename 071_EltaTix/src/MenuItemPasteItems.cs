/*
 * Builds the Paste entry of the context menu and sends the paste either to a selected focus item
 * or to the global clipboard. Create follows the shared pattern: load the prefab from the asset
 * bundle, set the localized label and the Ctrl+V text, look up Icon and BG, and pick the normal or
 * disabled paste icon from IsActive. DoClick resolves the item selection from the
 * dependency-injection container and looks only at the first selected item.
 */
using Autofac;
using PriviZo.Clipboard;
using PriviZo.DataProvider.BaseData;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemPasteItems : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            // A null result here skips all setup, and Create returns null.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                "ContextMenuItemPrefabWithoutChildMenu");

            if (null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PASTE");//"粘贴";
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    // This is a fixed label; when the item is disabled it is greyed along with the
                    // name.
                    ShortCutKey.text = "Ctrl+V";
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // When IsActive is false, the item gets the dis sprite and greyed texts. Otherwise
                // it gets the nor sprite, with the texts left as set above.
                if (!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Paste_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }

                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Paste_nor");
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error: obj为null  ##");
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
            // isBlock records whether a FocusItem took the paste, so the clipboard fallback runs
            // only when none did.
            bool isBlock = false;
            var blocks = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            // A null or empty selection goes straight to the fallback. With several items
            // selected, only the root of blocks[0] is checked. For example, with three items
            // selected and a FocusItem on the first, that item alone receives OnPaste.
            if (blocks != null && blocks.Count > 0)
            {
                FocusItem blockLinkTable = blocks[0].Root.GetComponent<FocusItem>();
                if (blockLinkTable != null)
                {
                    isBlock = true;
                    blockLinkTable.OnPaste();
                }
            }
            // This fallback covers both cases: no selection at all, or a first item whose root has
            // no FocusItem. In either case the paste goes to the clipboard manager.
            if (!isBlock)
            {
                ClipboardManager.Instance.InvokePaste();
            }
        }

    }
}
