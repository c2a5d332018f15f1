/*
 * Builds the 16:9 proportional-cut context-menu entry and applies that cut to the cut-edit
 * selection when the pointer enters the item, not when it is clicked. Create loads the image-cut
 * child-menu prefab, sets the localized title, clears the shortcut label and sets the icon.
 * DoEnter reads the selection, resolves the cut controller per item, and calls the in-proportion
 * 16:9 cut. For each item where that call returns true, it records a statistic tagged
 * InProportionCut and updates the shape info.
 */
using System.IO;
using System.Collections.Generic;
using PriviZo.ItemCut;
using Autofac;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using GalroRo;
using EltaTix;
using _3DPPT_IMAGE;
using LitJson;
using PriviZo.Statistic;

namespace EltaTix
{
    /// <summary>
    /// 16:9比例裁剪
    /// </summary>
    class MenuItemRatio16_9ImageCut : MenuItem
    {

        public override GameObject Create()
        {
            base.Create();
            // Same prefab as the free-cut entry; a null load is logged and returned.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabImageCutWithChildMenu");
            if (null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.CutImageTitle_CutSize16_9;
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemRatio16_9ImageCut ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                // The shortcut label is emptied, so only the title text shows.
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    ShortCutKey.text = "";
                }
                else if (null == ShortCutKey)
                {
                    LogHelper.Log("##  Cs:MenuItemRatio16_9ImageCut ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemRatio16_9ImageCut ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemRatio16_9ImageCut ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // The inactive branch additionally wraps both labels in a rich-text color tag.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Ratio16-9ImageCut_nor");

                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Ratio16-9ImageCut_nor");
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemRatio16_9ImageCut ,func:Create() ,error: obj为null  ##");
            }

            return obj;
        }


        protected override void DoDown()
        {
            base.DoDown();

        }

        protected override void DoClick()
        {
            // Clicking performs no cut here; the cut runs in DoEnter.
            base.DoClick();

        }

        protected override void DoEnter(GameObject objLeave, GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);

            // Each enter event reruns the cut over the whole selection. A null list skips it and
            // an empty list does nothing.
            List<ItemImageComp> selectItemLists = ImageCutEditController.GetSelectItemList();
            if (null != selectItemLists)
            {
                foreach (ItemImageComp item in selectItemLists)
                {
                    var ctr = Autofac.DependencyInjection.Container.Resolve<ImageCutEditController>();

                    // InProportion mode with the sixteen-by-nine proportion and no basic shape. A
                    // false result skips both the statistic and the shape update for that item.
                    bool exPanse = ctr.ImageCutFunc(item, PriviZo.ItemCut.ImageCutMode.InProportion, CutProportionType.InSixteenByNine, CutShapeBasicType.none);
                    if (exPanse)
                    {
                        // One statistic event per item whose cut call returned true, tagged
                        // CutType InProportionCut and sent before SetShapeItemInfo.
                        StatisticManager.Instance.StatisticEventMap(
                            StatisticEventImpl.Instance.GetEventId(StatisticEventType.ImageEditPanel_ImageCut),
                            new System.Collections.Generic.Dictionary<string, string>()
                                {
                                    {"CutType", "InProportionCut" }
                                }
                            );
                        ctr.SetShapeItemInfo(item, true, true);
                    }
                }
            }
        }

    }
}
