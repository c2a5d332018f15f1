/*
 * Builds the "cut by proportion" parent entry of the image-cut context menu, which opens a submenu
 * of ratio choices instead of cutting anything itself. Create loads the shared prefab and fills
 * the inherited parts. It shows and fills an extra ExtendIcon, picks the icon sprite from
 * IsActive, and widens PreferredWidht so the label fits. DoEnter fills listChildMenuItems on first
 * use with the original, 1:1, 4:3 and 16:9 items. It then builds a MenuContainerImageCutSecondRank
 * for them once, placed against this item's transform.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Parent menu entry; the actual cutting happens in the child items it creates.
    /// </summary>
    class MenuItemRatioImageCut : MenuItem
    {
        /// <summary>
        /// The extra image at Container/ExtendIcon in the prefab; it stays null until Create finds
        /// it.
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
                    Name.text = SylaTec.MultiLanguageDef.CutImageTitle_CutByProportion;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // Like the leaf items, this entry shows no shortcut text.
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
                    // Only the parent entries in these files touch ExtendIcon, turning it on if
                    // the prefab has it hidden, so leaf items keep it as the prefab has it.
                    if (ExtendIcon.gameObject.activeSelf == false)
                    {
                        ExtendIcon.gameObject.SetActive(true);
                    }
                    ExtendIcon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ExtendIcon_nor");
                }

                // Inactive: the disabled sprite is used and both texts are greyed with a rich-text
                // color tag.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_RatioImageCut_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text);
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_RatioImageCut_nor");
                }

                // Width starts at the prefab root's rect width and only grows if the label needs
                // more. Example: a preferred label width of 90 plus an anchored x of 30 plus 14
                // gives 134. Against a rect width of 120 the result is 134; against 150 it stays
                // 150.
                PreferredWidht = (obj.transform as RectTransform).rect.width;
                float nameWidth = Name.preferredWidth + (Name.transform as RectTransform).anchoredPosition.x + 14;
                PreferredWidht = nameWidth > PreferredWidht ? nameWidth : PreferredWidht;

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error: obj为null  ##");
            }
            // Returns null after logging when the prefab could not be loaded.
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        protected override void DoClick()
        {
            // A click adds nothing beyond the base; the ratio choices are reached through the
            // submenu built in DoEnter.
            base.DoClick();
        }

        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            // The base enter handling runs before the submenu is prepared.
            base.DoEnter(objLeave, objEnter);
            if (obj != null)
            {
                // Children are created only when the list is null or empty, so later entries reuse
                // the same four items; the order added here is the order handed to CreateMenu.
                if (listChildMenuItems == null || listChildMenuItems.Count == 0)
                {
                    AddChildMenuItem(new MenuItemRatioOriImageCut());
                    AddChildMenuItem(new MenuItemRatio1_1ImageCut());
                    AddChildMenuItem(new MenuItemRatio4_3ImageCut());
                    AddChildMenuItem(new MenuItemRatio16_9ImageCut());
                }

                // Guards against an empty child list before any container is built.
                if (listChildMenuItems != null && listChildMenuItems.Count > 0)
                {
                    // The container is built only while menuContainer is null, so later entries
                    // reuse the first one. Building it means creating it, anchoring it to this
                    // item's transform, and filling it with the child list and the true flag.
                    if (menuContainer == null)
                    {
                        menuContainer = new MenuContainerImageCutSecondRank();
                        menuContainer.Create();
                        (menuContainer as MenuContainerImageCutSecondRank).SetPosition(obj.transform);
                        (menuContainer as MenuContainerImageCutSecondRank).CreateMenu(listChildMenuItems, true);
                    }
                }

            }
        }
    }
}
