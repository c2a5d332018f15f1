/*
 * Builds the context-menu entry for copying items and, when clicked, hands the copy to the shared
 * clipboard singleton. Create loads the item prefab from an asset bundle under the streaming
 * assets folder. It then fills the label and shortcut text, looks up the icon and background
 * images, and picks the normal or disabled icon from IsActive. Create and DoClick both call their
 * base versions first, so the base class's own setup and click handling run before this class's
 * work. No constructor is declared here, so IsActive keeps whatever value the base class gives it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;
using MultiLanguage;
using PriviZo.PPTPage;
using GalroRo;

namespace EltaTix
{
    class MenuItemCopyItems : MenuItem
    {   
        public override GameObject Create()
        {
            base.Create();
            // The bundle path joins streamingAssetsPath with a fixed relative path; the "/" inside
            // the second part is kept as written. If the load yields null, the outer else branch
            // logs it and null is returned to the caller.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
    
            //已经取到了对象，设置相应的节点元素
            if (obj != null)
            {
                //Target
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label is looked up by ID in the language table, so its text follows the
                    // current language rather than being fixed here.
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPY");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Error);
                }

                //ShortCutKey
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // The shortcut text is only displayed; nothing in this class listens for the
                    // key.
                    ShortCutKey.text = "Ctrl+C";
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Error);
                }

                //Icon
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Error);
                }

                //BgImage
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Error);
                }

                // In the disabled state the disabled icon is loaded and both labels are wrapped in
                // a rich-text color tag around their current text, e.g. "Copy" becomes
                // "<color=#BEBEBEFF>Copy</color>". The enabled state only sets the normal icon and
                // leaves the text as it is.
                if(IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_Copy_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text); //修改文字颜色
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text); //修改文字颜色
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_Copy_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Error);
            }

            // The result is returned even when it is null, so the caller must handle a missing
            // prefab.
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
    
        protected override void DoClick()
        {
            base.DoClick();
            // CopyItems takes no arguments, so what gets copied is decided by the clipboard
            // singleton's own state, not by this menu item.
            ClipboardCopy.Instance.CopyItems();
        }
    }
}
