/*
 * A context-menu entry that resets the position of the selected items when clicked. Create builds
 * its view from the ContextMenuItemPrefabWithoutChildMenu prefab in a streaming-assets bundle. It
 * fills in the localized ResetItem label and the Ctrl+Alt+R shortcut text, and picks a normal or
 * greyed look from IsActive.
 */
namespace EltaTix
{
    class MenuItemResetItem : MenuItem
    {   
        public override UnityEngine.GameObject Create()
        {
            base.Create();
            // The base result is discarded: obj is replaced by this prefab, and a null obj is
            // logged and returned as is.
            obj = LoadABResource(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                // Each part is looked up by a fixed path. When a component is missing, the problem
                // is only logged and creation continues.
                Name = obj.transform.Find("Container/Name").GetComponent<UnityEngine.UI.Text>();
                if (null != Name)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ResetItem");
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<UnityEngine.UI.Text>();
                if (null != ShortCutKey)
                {
                    // The shortcut text is for display only; this class binds no key.
                    ShortCutKey.text = "Ctrl+Alt+R";
                }
                else if (null == ShortCutKey)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<UnityEngine.UI.Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<UnityEngine.UI.Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // In the disabled state, the _dis sprite is used and the label and shortcut are
                // wrapped in a #BEBEBEFF rich-text colour tag to grey them.
                if (!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ResetItem_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    // The enabled state uses the _nor sprite and leaves the text uncoloured.
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ResetItem_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error: obj为null  ##");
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
            // Base click handling runs first, then the reset is handed to ResetItemManager.
            SylaTec.ResetItemManager.Instance.ResetSeletedItemsPosition();
        }
    }
}
