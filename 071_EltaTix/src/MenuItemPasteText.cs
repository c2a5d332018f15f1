/*
 * Builds the Paste entry for text items. Create sets up the shared prefab with the localized paste
 * label, the Ctrl+V text and a normal or disabled icon. DoClick hands the paste to the
 * FocusItemText component on the root of the first selected item. Unlike the item paste entry, it
 * has no selection check and no clipboard fallback.
 */
using Autofac;
using PriviZo.Clipboard;
using PriviZo.DataProvider.BaseData;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemPasteText : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            // A null prefab skips all setup, and Create returns null.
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

                // The IsActive value at this point decides between the dis sprite with grey
                // rich-text wrapping and the nor sprite.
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
            // Precondition: the selection is non-empty, and the Root of blocks[0] carries
            // FocusItemText. Only the first item is used, even when more are selected.
            var blocks = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            FocusItemText blockText = blocks[0].Root.GetComponent<FocusItemText>();
            blockText.PasteForContextMenu();
        }

    }
}
