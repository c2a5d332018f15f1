/*
功能:菜单项
*/
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using GalroRo;
using EltaTix;
using System.IO;
using PriviZo.ItemCut;

namespace EltaTix
{
    /// <summary>
    /// 闪亮画笔
    /// </summary>
    class MenuItemMagicBrushDazzle : MenuItem
    {

        public override GameObject Create()
        {
            base.Create();

            // Loads the shared no-child-menu prefab from contextmenuitem.ab. A null result is
            // logged and returned, so callers must handle a null GameObject.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (null != obj)
            {              
                // Only Name is null-checked before its text is set. This entry never touches
                // ShortCutKey, so it shows no shortcut of its own.
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.DazzleBrush;
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                // IsActive picks between the dis and nor sprites, and in the inactive case the
                // name also gets a rich-text color tag. Each write has its own null check, so a
                // missing child skips only that step.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_Dazzle_dis");
                    }
                }
                else
                {
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_Dazzle_nor");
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
