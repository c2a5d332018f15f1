/*
 * Builds the mouse-pointer context-menu entry and, when clicked, asks PainterManager to show the
 * mouse arrow. Create loads the no-child-menu prefab, sets the localized name and a Ctrl+A
 * shortcut label, and chooses the icon from IsActive. Its dis and nor sprites are the same ones
 * the pointer-options entry loads.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using GalroRo;
using EltaTix;
using System.IO;

namespace EltaTix
{
    /// <summary>
    /// 鼠标指针
    /// </summary>
    class MenuItemPointer : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (null != obj)
            {
 
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.Pointer;
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    // Label text only; no key handling is set up here.
                    ShortCutKey.text = "Ctrl+A";
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                // When inactive, the name gets a rich-text color tag and the dis sprite is loaded.
                // Each component is null-checked first, so a missing child only skips its own
                // update.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Pointer_Options_dis");
                    }
                }
                else
                {
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Pointer_Options_nor");
                    }
                }

            }
            else if (null == obj)
            {
               LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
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
            // Runs after the base click handling. Unlike the normal-brush entry, it does not check
            // the current file or page first.
            PainterManager.Instance.ShowMouseArrow();
        }
    }
}
