/*
 * Builds the "replace with" context-menu entry, which opens a submenu instead of acting on click.
 * Create loads the prefab variant that has a child-menu arrow and binds Name, Icon and BG, with no
 * shortcut text. When the pointer enters the entry, the first selected item decides which child is
 * added: an image item gets a video option, and a video item gets an image option. If any children
 * exist and no submenu container is there yet, a MenuContainerResReplacer is created, positioned
 * at this entry, filled with the children and stored as menuContainer.
 */
using System.IO;
using Autofac;
using _3DPPT_IMAGE;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using PriviZo.MediaComponent;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemReplaceResTo : MenuItem
    {

        /// <summary>
        /// Holds the submenu container created on hover; the same instance is also assigned to the
        /// base class's menuContainer.
        /// </summary>
        private MenuContainer container = null;
        public override GameObject Create()
        {
            base.Create();
            // This uses a different prefab from the plain entries, so there is no ShortCutKey
            // widget to bind here.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),"ContextMenuItemPrefabWithChildMenu");
            if(null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if(null != Name)
                {
                    Name.text = "替换为";
                }
                else
                {
                    Debug.LogError("##  Cs:MenuItemReplaceResTo ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if(null == Icon)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceResTo ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if(null == BG)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceResTo ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // Inactive entries get the inactive sprite and a color-wrapped label; active ones
                // get the normal sprite.
                if(!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ResReplacerTo_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ResReplacerTo_nor");
                }
            }
            else if(null == obj)
            {
                Debug.LogError("##  Cs:MenuItemReplaceResTo ,func:Create() ,error: obj为null  ##");
            }
            return obj;
        }

        /// <summary>
        /// 鼠标按下时
        /// </summary>
        protected override void DoDown()
        {
            base.DoDown();
        }

        /// <summary>
        /// 鼠标点击时
        /// </summary>
        protected override void DoClick()
        {
            base.DoClick();
        }

        /// <summary>
        /// 鼠标进入时
        /// </summary>
        /// <param name="objLeave"></param>
        /// <param name="objEnter"></param>
        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            // The submenu is built lazily on hover, from the selection as it is at that moment.
            base.DoEnter(objLeave,objEnter);
            var listItem =  ResolutionExtensions.Resolve<ItemSelection>(DependencyInjection.Container).GetSelectedItems();
            if (null != listItem && listItem.Count>0)
            {
                // Only the first selected item is inspected; the types of any further items do not
                // affect which option is offered.
                BaseInstance item =  listItem[0];
                // An image item is offered replacement by video and a video item replacement by
                // image; any other type adds no child.
                if (item is ItemImageComp)
                {
                    AddChildMenuItem(new MenuItemReplaceToVideo());
                }else if (item is ItemVideo)
                {
                    AddChildMenuItem(new MenuItemReplaceToImage());
                }
            }

            // If no child was added, for example when nothing is selected, no container is built
            // and no submenu appears.
            if (null != listChildMenuItems && listChildMenuItems.Count>0)
            {
                // The container is created only while menuContainer is null, so later hovers reuse
                // the submenu built the first time.
                if (null == menuContainer)
                {
                    container = new MenuContainerResReplacer();
                    container.Create();
                    (container as MenuContainerResReplacer).SetPosition(obj.transform);
                    (container as MenuContainerResReplacer).CreateMenu(listChildMenuItems);
                    // Storing the container in menuContainer is what makes the null check above
                    // skip rebuilding on later hovers.
                    menuContainer = container;
                }
            }
        }
    }
}
