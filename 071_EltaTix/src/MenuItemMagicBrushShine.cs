/*
 * Builds the shine-brush context-menu entry. It loads the no-child-menu prefab, sets the localized
 * ShineBrush name, and picks the dis or nor icon from IsActive, tinting the name when inactive. No
 * click, down or enter handler is overridden, so those events get only the base MenuItem behavior.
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
    /// 闪光画笔
    /// </summary>
    class MenuItemMagicBrushShine : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            // A null prefab is logged and returned unchanged; all field setup happens only inside
            // the non-null branch.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (null != obj)
            {

                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.ShineBrush;
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                // Name and Icon are each null-checked before use, so a missing child skips only
                // its own update. ShortCutKey is not assigned in this class.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_Shine_dis");
                    }
                }
                else
                {
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_Shine_nor");
                    }
                }

            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
            }

            return obj;
        }

    }
}
