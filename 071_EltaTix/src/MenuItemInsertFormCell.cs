/*
 * Builds the insert entry of a form's context menu, which opens a submenu of four insert actions
 * when the pointer enters it. Create uses the prefab variant with a child-menu arrow, sets the
 * TEXT_TABLEINSERT label and chooses the icon from IsActive. Clicking does nothing beyond the base
 * behaviour. DoEnter fills listChildMenuItems once, with left column, right column, upper row and
 * lower row, then builds one MenuInsertFormCellContainercs next to this entry. Later hovers reuse
 * both.
 */
using System.IO;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemInsertFormCell : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // This variant of the prefab has a submenu arrow. Its ShortCutKey child is neither
            // looked up nor set.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                    Name.text = MultiLanguageDef.TEXT_TABLEINSERT;
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceResTo ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();

                if (BG == null)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceResTo ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                if(!IsActive)
                {
                    if(Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FormInsertCell_dis");
                        // Only the label is greyed here, since no shortcut text is shown on this
                        // entry.
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FormInsertCell_nor");
                }
                // The null-conditional operator skips SetActive when the prefab has no
                // Container/ChildMenuIcon child.
                obj.transform.Find("Container/ChildMenuIcon")?.gameObject.SetActive(true);
            }
            else if (obj == null) 
            {
                Debug.LogError("##  Cs:MenuItemReplaceResTo ,func:Create() ,error: obj为null  ##");                
            }
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        /// <summary>
        /// The click has no action of its own. The insert operations live in the child entries.
        /// </summary>
        protected override void DoClick()
        {
            base.DoClick();

        }
        protected override void DoEnter(UnityEngine.GameObject objLeave, UnityEngine.GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);
            if (obj != null)
            {
                // The child list is filled only when it is null or empty, so repeated hovers do
                // not add duplicate entries.
                if(listChildMenuItems == null || listChildMenuItems.Count == 0)
                {
                    // The four children are added in this order, which is the order passed to
                    // CreateMenu.
                    AddChildMenuItem(new MenuItemInsertFormLeftColumn());
                    AddChildMenuItem(new MenuItemInsertFormRightColumn());
                    AddChildMenuItem(new MenuItemInsertFormUpRow());
                    AddChildMenuItem(new MenuItemInsertFormDownRow());
                }
                if (listChildMenuItems != null && listChildMenuItems.Count > 0)
                {
                    // The container is created once. After that it is not moved to follow the
                    // entry, even if the entry's position changes.
                    if (menuContainer == null)
                    {
                        menuContainer = new MenuInsertFormCellContainercs();
                        menuContainer.Create();
                        // The container is placed relative to this entry's transform before its
                        // menu items are created.
                        menuContainer.SetPosition(obj.transform);
                        menuContainer.CreateMenu(listChildMenuItems);
                    }
                }                
            }
        }
    }
}
