/*
 * Builds the "original size" entry of the ratio submenu, and its click crops each selected image
 * item using the image's own proportions. Create loads the shared prefab from the context-menu
 * bundle and fills the inherited label, shortcut, icon and background parts. It picks the disabled
 * or normal icon from IsActive and widens PreferredWidht so the label fits. DoClick walks the
 * current selection and runs the cut on each item. For each item whose cut succeeds, it records a
 * statistics event and updates the item's shape info.
 */
using _3DPPT_IMAGE;
using Autofac;
using PriviZo.ItemCut;
using PriviZo.Statistic;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Leaf item, added first by MenuItemRatioImageCut when that item builds its children.
    /// </summary>
    class MenuItemRatioOriImageCut : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabImageCutWithChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = SylaTec.MultiLanguageDef.CutImageTitle_CutOldSize;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // The shortcut column stays empty for this entry.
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

                // An inactive item shows the disabled sprite, and its texts are wrapped in a grey
                // color tag, so "A" becomes "<color=#BEBEBEFF>A</color>".
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_RatioOriImageCut_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text);
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text);
                    }
                }
                else
                {
                    // An active item uses the normal sprite.
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_RatioOriImageCut_nor");
                }

                // The item takes the larger of the prefab width and the label's needed width.
                // Example: label 60 + x 25 + 14 = 99 against a rect width of 110 stays 110. A
                // label of 100 gives 139, which replaces 110.
                PreferredWidht = (obj.transform as RectTransform).rect.width;
                float nameWidth = Name.preferredWidth + (Name.transform as RectTransform).anchoredPosition.x + 14;
                PreferredWidht = nameWidth > PreferredWidht ? nameWidth : PreferredWidht;
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error: obj为null  ##");
            }
            // Returns null, after logging, when the prefab did not load.
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        protected override void DoClick()
        {
            base.DoClick();

            // A null selection skips everything, and an empty one yields no iterations.
            List<ItemImageComp> itemImageCompList = ImageCutEditController.GetSelectItemList();
            if (itemImageCompList != null)
            {
                foreach (var item in itemImageCompList)
                {
                    // The controller is resolved from the container separately for each item.
                    var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                    // Proportional mode with the original-image ratio and a rectangle shape; a
                    // false result skips statistics and shape info for this item while the loop
                    // continues.
                    if (imageCutEditController.ImageCutFunc(item, ImageCutMode.InProportion, CutProportionType.InOriginImage, CutShapeBasicType.rectangle))
                    {
                        var stMgr = StatisticManager.Instance;
                        var eventKey = StatisticEventImpl.Instance.GetEventId(StatisticEventType.ImageEditPanel_ImageCut);
                        Dictionary<string, string> map = new Dictionary<string, string>();
                        // Recorded as the generic proportional cut type, the same value the
                        // fixed-ratio items send.
                        map.Add("CutType", "InProportionCut");
                        stMgr.StatisticEventMap(eventKey, map);

                        // Follows a successful cut, so only items that were actually cut get this
                        // update.
                        imageCutEditController.SetShapeItemInfo(item, true, true);
                    }
                }
            }
        }
    }
}
