/*
功能:菜单项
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
    /// 笑脸画笔
    /// </summary>
    class MenuItemMagicBrushSmile : MenuItem
    {
        
        
        public override GameObject Create()
        {
            base.Create();

            // Same shared prefab as the other brush entries; a null result is logged and passed
            // back to the caller.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (null != obj)
            {

                // The localized SmileBrush text is written only when the Name component was found.
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.SmileBrush;
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                // In the inactive state the name is wrapped in a rich-text color tag and the dis
                // sprite is used; the active state only loads the nor sprite. Each step checks its
                // own component for null first.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_Smile_dis");
                    }
                }
                else
                {
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_Smile_nor");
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
