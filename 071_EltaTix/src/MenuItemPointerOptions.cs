/*
 * Builds the pointer-options context-menu entry, which opens a submenu of eight child entries when
 * the pointer enters it. Create loads the with-child-menu prefab, sets the localized name and
 * picks the icon from IsActive. On first entry, DoEnter fills the child item list and creates the
 * vertical child container once, positioned against this item's transform. Later entries reuse
 * both while they remain set. Down and click add nothing beyond the base handlers.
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
    /// 指针
    /// </summary>
    class MenuItemPointerOptions : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            // Uses the with-child-menu prefab; a null result is logged and returned to the caller.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithChildMenu");
            if (null != obj)
            {

                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.PointerOptions;
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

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
        }

        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);

            // Without a loaded prefab there is no transform to anchor the submenu to, so entering
            // does nothing beyond the base handling.
            if (null != obj)
            {
                //生成二级菜单
                if (null == listChildMenuItems || listChildMenuItems.Count == 0)
                {
                    // The list is filled only when it is null or empty, so repeated enter events
                    // do not append duplicates. The eight adds run in this order, two of them
                    // split lines, and the list goes to CreateMenu as is.
                    AddChildMenuItem(new MenuItemPointer());
                    AddChildMenuItem(new MenuItemNormalBrush());
                    AddChildMenuItem(new MenuItemSplitLine());
                    AddChildMenuItem(new MenuItemInkMarkColor());
                    AddChildMenuItem(new MenuItemSplitLine());
                    AddChildMenuItem(new MenuItemEraser());
                    AddChildMenuItem(new MenuItemClearInkMark());
                    AddChildMenuItem(new MenuItemArrowOptions());
                }
                if (null != listChildMenuItems && listChildMenuItems.Count > 0)
                {
                    // The container is built only while menuContainer is null: Create, then
                    // CreateMenu with the children, then SetPosition against this item, in that
                    // order.
                    if (null == menuContainer)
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
