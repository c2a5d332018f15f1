/*
 * Parent entry of the ink-mark colour submenu. Create loads the with-child-menu prefab, labels it
 * from MultiLanguageDef.InkMarkColor and hides its icon. It greys the label when the item is
 * inactive. On pointer entry, DoEnter fills the child list with twelve swatch items the first
 * time, then builds a MenuItemInkMarkColorContainer once and parents it beside this row. Later
 * entries reuse both the list and the container.
 */
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemInkMarkColor : MenuItem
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
                    Name.text = MultiLanguageDef.InkMarkColor;
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                // The icon object is hidden rather than given a sprite, so this row shows only its
                // label.
                Icon.gameObject.SetActive(false);

                BG = obj.transform.Find("BG").GetComponent<Image>();

                if (!IsActive)
                {
                    if (Name != null)
                    {
                        // Wraps the localized text in a Unity rich-text colour tag so an inactive
                        // item reads as light grey; it runs after the text is set, so the tag
                        // encloses the final label.
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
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
                // Children are added only while the list is null or empty, so repeated entries do
                // not stack duplicate swatches; the call order here is the order the twelve
                // swatches reach the container.
                if(listChildMenuItems == null || listChildMenuItems.Count == 0)
                {
                    AddChildMenuItem(new MenuItemInkMarkFFFFFF());
                    AddChildMenuItem(new MenuItemInkMark000000());
                    AddChildMenuItem(new MenuItemInkMarkEA3744());
                    AddChildMenuItem(new MenuItemInkMarkC00000());
                    AddChildMenuItem(new MenuItemInkMarkFFC000());
                    AddChildMenuItem(new MenuItemInkMarkF6EF1B());
                    AddChildMenuItem(new MenuItemInkMark92D050());
                    AddChildMenuItem(new MenuItemInkMark35CC0B());
                    AddChildMenuItem(new MenuItemInkMark00B0F0());
                    AddChildMenuItem(new MenuItemInkMark235EE0());
                    AddChildMenuItem(new MenuItemInkMark002060());
                    AddChildMenuItem(new MenuItemInkMark7030A0());
                }

                if (listChildMenuItems != null && listChildMenuItems.Count > 0)
                {
                    if (menuContainer == null)
                    {
                        // Create must run before CreateMenu and SetPosition because those act on
                        // the object Create loads; MenuItemInkMarkColorContainer's SetPosition
                        // does nothing if that load returned null.
                        menuContainer = new MenuItemInkMarkColorContainer();

                        menuContainer.Create();
                        menuContainer.CreateMenu(listChildMenuItems);
                        menuContainer.SetPosition(obj.transform);
                    }
                }
            }
        }
    }
}
