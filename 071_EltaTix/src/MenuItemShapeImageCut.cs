/*
 * Builds the "cut by shape" parent entry of the image-cut context menu, whose submenu is a single
 * shape panel item rather than a list of cuts. Create loads the shared prefab and fills the
 * inherited Name, ShortCutKey, Icon and BG parts. It turns on and fills ExtendIcon, applies the
 * icon sprite and text colouring from IsActive, and widens PreferredWidht to fit the label.
 * DoEnter creates the MenuItemShapeImageCutPanel child on first use and builds a
 * MenuContainerImageCutShapePanel for it once, placed against this item's transform.
 */
using _3DPPT_IMAGE;
using Autofac;
using PriviZo.ItemCut;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Parent entry; clicking it performs no cut, and the shape choice is made in its panel child.
    /// </summary>
    class MenuItemShapeImageCut : MenuItem
    {
        /// <summary>
        /// Container/ExtendIcon image from the prefab; it stays null until Create runs.
        /// </summary>
        private Image ExtendIcon = null;
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabImageCutWithChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = SylaTec.MultiLanguageDef.CutImageTitle_CutByShape;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // No shortcut is shown for this entry.
                    ShortCutKey.text = "";
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:获取背景 obj中的Icon为null  ##");
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:获取背景 obj中的BG为null  ##");
                }

                ExtendIcon = obj.transform.Find("Container/ExtendIcon").GetComponent<Image>();
                if (ExtendIcon == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:获取背景 obj中的ExtendIcon为null  ##");
                }
                else
                {
                    // The ExtendIcon child is switched on if the shared prefab has it inactive, so
                    // this parent entry displays it.
                    if (ExtendIcon.gameObject.activeSelf == false)
                    {
                        ExtendIcon.gameObject.SetActive(true);
                    }
                    ExtendIcon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ExtendIcon_nor");
                }

                // When inactive, label and shortcut are greyed with the BEBEBEFF rich-text tag;
                // the icon sprite is assigned in both branches.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeImageCut_nor");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text);
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeImageCut_nor");
                }

                // The item keeps the prefab width unless the label needs more. Example: 120 + 30 +
                // 14 = 164 beats a rect width of 140, so PreferredWidht becomes 164.
                PreferredWidht = (obj.transform as RectTransform).rect.width;
                float nameWidth = Name.preferredWidth + (Name.transform as RectTransform).anchoredPosition.x + 14;
                PreferredWidht = nameWidth > PreferredWidht ? nameWidth : PreferredWidht;

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error: obj为null  ##");
            }
            // Null is returned, with an error log, if the prefab load failed.
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        protected override void DoClick()
        {
            // Only the base click runs; all shape cutting is reached through the child panel.
            base.DoClick();
        }

        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);
            if (obj != null)
            {
                // The single panel child is added only while the list is null or empty, so
                // repeated entries do not add duplicates.
                if (listChildMenuItems == null || listChildMenuItems.Count == 0)
                {
                    AddChildMenuItem(new MenuItemShapeImageCutPanel());
                }

                // A container is built only if at least one child exists.
                if (listChildMenuItems != null && listChildMenuItems.Count > 0)
                {
                    // The shape-panel container is created once and reused while menuContainer
                    // stays set. It is positioned from this item's transform and filled by
                    // CreateMenu with the child list and no extra flag.
                    if (menuContainer == null)
                    {
                        menuContainer = new MenuContainerImageCutShapePanel();
                        menuContainer.Create();
                        (menuContainer as MenuContainerImageCutShapePanel).SetPosition(obj.transform);
                        (menuContainer as MenuContainerImageCutShapePanel).CreateMenu(listChildMenuItems);
                    }
                }

            }
        }
    }
}
