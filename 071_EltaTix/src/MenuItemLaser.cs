/*
 * Menu entry for the laser pen with a child submenu. Create loads the with-child-menu prefab, sets
 * the localized LaserPen label and picks the _dis or _nor icon sprite by IsActive. It greys the
 * label when the item is inactive. On the first entry with an empty list, DoEnter adds the
 * Rainbow, PeachBlossom and Snow items. It then builds a MenuVerticalContainer once and positions
 * it against this row.
 */
using System.IO;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemLaser : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguageDef.LaserPen;
                }

                // The icon image is kept and given a sprite below, unlike the ink-mark colour row,
                // which hides its icon.
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                // Only the disabled branch recolours the label; each branch loads its own icon
                // sprite from the same bundle.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }

                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Laser_dis");
                    }
                }
                else
                {
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Laser_nor");
                    }
                }
            }
            else if (obj == null)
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
        }

        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);

            if (obj != null)
            {
                // Guarded on an empty list so entering again does not append the three children a
                // second time.
                if(listChildMenuItems == null || listChildMenuItems.Count ==0)
                {
                    AddChildMenuItem(new MenuItemLaserRainbow());
                    AddChildMenuItem(new MenuItemLaserPeachBlossom());
                    AddChildMenuItem(new MenuItemLaserSnow());
                }

                if (listChildMenuItems != null && listChildMenuItems.Count > 0)
                {
                    // The container is built once and kept in menuContainer; Create, CreateMenu
                    // and SetPosition run in that order so the menu exists before it is filled and
                    // placed against obj's transform.
                    if (menuContainer == null)
                    {
                        menuContainer = new MenuVerticalContainer();

                        menuContainer.Create();
                        menuContainer.CreateMenu(listChildMenuItems);
                        menuContainer.SetPosition(obj.transform);
                    }
                }
            }
        }
    }
}
