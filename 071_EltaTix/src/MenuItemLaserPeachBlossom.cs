/*
 * Leaf entry of the laser submenu. Create loads the without-child-menu prefab, labels it from
 * MultiLanguageDef.PeachBlossom and chooses the _dis or _nor sprite from IsActive. When inactive,
 * it wraps the label in a grey rich-text tag. The class overrides no input handlers, so down,
 * click and enter behave as in MenuItem.
 */
using System.IO;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemLaserPeachBlossom : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            // This uses the without-child-menu prefab, while MenuItemLaser, which creates this
            // item, uses the with-child-menu one.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguageDef.PeachBlossom;
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                if (!IsActive)
                {
                    if (Name != null)
                    {
                        // Applied after the localized text is set, so the grey tag encloses the
                        // final label.
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }

                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Laser_PeachBlossom_dis");
                    }
                }
                else
                {
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Laser_PeachBlossom_nor");
                    }
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
            }
            // Returns obj, which is null when the load failed and only the log line was written.
            return obj;
        }
    }
}
