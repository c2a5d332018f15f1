/*
 * Builds the 1:1 entry of the image-cut submenu, and its click crops each selected image item to a
 * square rectangle. Create loads the shared item prefab from the context-menu asset bundle. It
 * fills the Name, ShortCutKey, Icon and BG parts inherited from MenuItem and picks a normal or
 * greyed look from IsActive. DoClick takes the current selection from ImageCutEditController and
 * runs the cut on each item. For each item whose cut reports success, it records a statistics
 * event and then updates that item's shape info.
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
    /// Leaf item with no children of its own; MenuItemRatioImageCut adds it as the second entry of
    /// its ratio submenu.
    /// </summary>
    class MenuItemRatio1_1ImageCut : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // Uses the same prefab name as every image-cut item in these files, so each child
            // lookup below is a path inside that one prefab.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabImageCutWithChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = SylaTec.MultiLanguageDef.CutImageTitle_CutSize1_1;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // This item has no shortcut, so the shortcut text is cleared.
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

                // An inactive item gets the disabled icon sprite, and both texts are wrapped in a
                // grey rich-text color tag; for example a label "X" becomes
                // "<color=#BEBEBEFF>X</color>".
                if (!IsActive)
                {
                    if(Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Ratio1-1ImageCut_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text);
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text);
                    }
                }
                else
                {
                    // An active item gets the normal icon sprite and keeps plain text.
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Ratio1-1ImageCut_nor");
                }

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:" + GetType().Name + " ,func:" + "Create()" + " ,error: obj为null  ##");
            }
            // Returns null when the bundle load produced nothing, after logging the error.
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        protected override void DoClick()
        {
            // Base click handling runs before any cut is attempted.
            base.DoClick();

            // The selection comes from a static query; a null list skips all work and an empty
            // list runs the loop zero times.
            List<ItemImageComp> itemImageCompList = ImageCutEditController.GetSelectItemList();
            if (itemImageCompList != null)
            {
                foreach (var item in itemImageCompList)
                {
                    // The controller is resolved from the Autofac container once per selected
                    // item.
                    var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                    // Asks for a proportional cut at the one-by-one ratio with a rectangle shape;
                    // false skips the statistics and shape update for this item only, and the loop
                    // moves on.
                    if (imageCutEditController.ImageCutFunc(item, ImageCutMode.InProportion, CutProportionType.InOneByOne, CutShapeBasicType.rectangle))
                    {
                        var stMgr = StatisticManager.Instance;
                        var eventKey = StatisticEventImpl.Instance.GetEventId(StatisticEventType.ImageEditPanel_ImageCut);
                        Dictionary<string, string> map = new Dictionary<string, string>();
                        // The event records only the generic proportional cut type; the chosen
                        // ratio is not part of the map.
                        map.Add("CutType", "InProportionCut");
                        stMgr.StatisticEventMap(eventKey, map);

                        // Runs only after a successful cut, so the shape info follows the new
                        // crop.
                        imageCutEditController.SetShapeItemInfo(item, true, true);
                    }
                }
            }
        }
    }
}
