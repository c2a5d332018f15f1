/*
 * Leaf entry of the laser submenu. Create loads the without-child-menu prefab and sets the Rainbow
 * label from MultiLanguageDef. It then loads the _dis or _nor rainbow sprite according to
 * IsActive, greying the label when inactive. No input handlers are overridden, so down, click and
 * enter run MenuItem's behaviour.
 */
using System.IO;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemLaserRainbow : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            // Shares the without-child-menu prefab with the other laser leaf items; only the label
            // and the sprite names differ.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguageDef.Rainbow;
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                if (!IsActive)
                {
                    if (Name != null)
                    {
                        // The grey rich-text tag wraps whatever text was set above, so it must
                        // come after the label assignment.
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }

                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Laser_Rainbow_dis");
                    }
                }
                else
                {
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Laser_Rainbow_nor");
                    }
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
            }
            // Returns null after logging when the prefab could not be loaded.
            return obj;
        }
    }
}
