/*
 * Menu entry for the magic brush with a child submenu. Create loads the with-child-menu prefab,
 * sets the localized MagicBrush label and chooses the _dis or _nor icon sprite by IsActive. It
 * greys the label when the item is inactive. On pointer entry, DoEnter adds the Smile, Shine and
 * Dazzle items if the list is empty. It then creates a MenuVerticalContainer once and positions it
 * against this row.
 */
using System.IO;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemMagicBrush : MenuItem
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
                    Name.text=MultiLanguageDef.MagicBrush;
                }
                // Icon and BG are looked up with Find on fixed child paths, so the prefab must
                // keep "Container/Icon" and "BG" under its root.
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                // Only an inactive item gets the grey label; both states load an icon sprite,
                // differing only in the _dis or _nor suffix.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }

                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_dis");
                    }
                }
                else
                {
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Magic_Brush_nor");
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
                // Children are added only on an empty or null list, so each later entry keeps the
                // same three items in this order.
                if (listChildMenuItems == null || listChildMenuItems.Count == 0)
                {
                    AddChildMenuItem(new MenuItemMagicBrushSmile());
                    AddChildMenuItem(new MenuItemMagicBrushShine());
                    AddChildMenuItem(new MenuItemMagicBrushDazzle());
                }

                if (listChildMenuItems != null && listChildMenuItems.Count > 0)
                {
                    if (menuContainer == null)
                    {
                        // Built only while menuContainer is null; Create runs first so CreateMenu
                        // and SetPosition work on the loaded object, and later entries reuse this
                        // container.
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
