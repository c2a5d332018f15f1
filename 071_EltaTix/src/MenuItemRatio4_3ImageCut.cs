/*
 * Builds the 4:3 entry of the image-cut submenu, and its click crops each selected image item to a
 * four-by-three rectangle. Create loads the shared prefab from the context-menu bundle and looks
 * up the label, shortcut, icon and background parts it needs. It then chooses the disabled or
 * normal icon sprite from IsActive. DoClick runs the cut for every item in the current selection.
 * Only items whose cut succeeds produce a statistics event and a shape-info update.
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
    /// Leaf item that MenuItemRatioImageCut adds third in its ratio submenu; it opens no menu of
    /// its own.
    /// </summary>
    class MenuItemRatio4_3ImageCut : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // The prefab and bundle are the same as in the sibling cut items, so the child paths
            // looked up below must exist in it.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabImageCutWithChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = SylaTec.MultiLanguageDef.CutImageTitle_CutSize4_3;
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

                // Inactive state: the disabled sprite is applied, and label and shortcut are
                // wrapped in the BEBEBEFF color tag. The tag holds RRGGBBAA, so the alpha is full.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Ratio4-3ImageCut_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text);
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text);
                    }
                }
                else
                {
                    // Active state keeps the normal sprite and uncoloured text.
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Ratio4-3ImageCut_nor");
                }

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error: obj为null  ##");
            }
            // Returns the created instance, or null after the error log if loading failed.
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        protected override void DoClick()
        {
            base.DoClick();

            // Nothing happens if the static selection query returns null; an empty list gives zero
            // iterations.
            List<ItemImageComp> itemImageCompList = ImageCutEditController.GetSelectItemList();
            if (itemImageCompList != null)
            {
                foreach (var item in itemImageCompList)
                {
                    // A controller instance is taken from the dependency container on each
                    // iteration.
                    var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                    // Proportional mode with the four-by-three ratio and a rectangle; a failed cut
                    // leaves that item without a statistics entry or shape update, and the
                    // remaining items are still processed.
                    if (imageCutEditController.ImageCutFunc(item, ImageCutMode.InProportion, CutProportionType.InFourByThree, CutShapeBasicType.rectangle))
                    {
                        var stMgr = StatisticManager.Instance;
                        var eventKey = StatisticEventImpl.Instance.GetEventId(StatisticEventType.ImageEditPanel_ImageCut);
                        Dictionary<string, string> map = new Dictionary<string, string>();
                        // The statistics map always carries the same proportional cut type,
                        // whichever ratio was chosen.
                        map.Add("CutType", "InProportionCut");
                        stMgr.StatisticEventMap(eventKey, map);

                        // Called only after a successful cut, once for each item that was cut.
                        imageCutEditController.SetShapeItemInfo(item, true, true);
                    }
                }
            }
        }
    }
}
