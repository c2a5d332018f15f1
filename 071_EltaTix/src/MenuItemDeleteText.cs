/*
 * Adds a context-menu entry that deletes text in the 3D text input. Create loads the shared
 * menu-item prefab, sets the localized delete label and a blank shortcut, and picks the active or
 * disabled delete icon based on IsActive. DoClick calls the delete on the input held by the
 * Text3DInputUtility singleton. That call also sends a value-change notification, so listeners
 * learn about the edit.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using MultiLanguage;
using SylaTec;

namespace EltaTix
{
    class MenuItemDeleteText : MenuItem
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
                    // The label is looked up from the "RM_MENUCONST_DELETE" ID when the entry is
                    // built.
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETE");

                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // No shortcut is shown for delete, so the hint is set to an empty string.
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }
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
                // When inactive, the "_dis" delete icon is set and the label and the empty
                // shortcut text are wrapped in a rich-text color tag.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteItem_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    // When active, the "_nor" delete icon is shown instead.
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteItem_nor");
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
            // The delete goes straight to the shared input object on Text3DInputUtility.Instance,
            // so it acts on whatever that input currently holds rather than on anything stored in
            // this menu item.
            Text3DInputUtility.Instance.input.DeleteAndSendValueChange();
        }
    }
}
