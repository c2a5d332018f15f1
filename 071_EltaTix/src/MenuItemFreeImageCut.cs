/*
 * Builds the free image-cut context-menu entry and, on click, applies a free-mode cut to each
 * image in the cut-edit selection. Create loads the image-cut child-menu prefab and sets the
 * localized name. It clears the shortcut label, picks the enabled or disabled icon from IsActive,
 * and widens the item when the label needs more room. DoClick reads the selection list and
 * resolves the cut controller for each item. For each item where the cut call returns true, it
 * records a usage statistic and then updates the shape info.
 */
using System.IO;
using System.Collections.Generic;
using PriviZo.ItemCut;
using Autofac;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using GalroRo;
using EltaTix;
using _3DPPT_IMAGE;
using LitJson;

namespace EltaTix
{
    /// <summary>
    /// 任意裁剪
    /// </summary>
    class MenuItemFreeImageCut : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // The prefab is requested from contextmenuitem.ab under StreamingAssets. When the
            // loader returns null, every setup step is skipped and the null is logged and returned
            // to the caller.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabImageCutWithChildMenu");
            if (null != obj)
            {

                // Children are looked up by the paths Container/Name, Container/ShortCutKey,
                // Container/Icon and BG inside the prefab, so renaming those nodes in the prefab
                // breaks these fields.
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.CutImage_BtnFreeCut;
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemFreeImageCut ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    // The shortcut label is emptied, so this entry shows no shortcut text.
                    ShortCutKey.text = "";
                }
                else if (null == ShortCutKey)
                {
                    LogHelper.Log("##  Cs:MenuItemFreeImageCut ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemFreeImageCut ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemFreeImageCut ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // When IsActive is false, the disabled sprite is loaded and both labels are
                // wrapped in a rich-text color tag. The enabled branch only swaps in the normal
                // sprite and leaves the text as set above.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FreeImageCut_dis");
                        
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FreeImageCut_nor");
                }

                // The width starts at the prefab rect width and grows only if the label would
                // overflow. With a 160 wide rect, a label preferredWidth of 120 and an anchored x
                // of 40, the sum 120 + 40 + 14 = 174 replaces 160. A 90 wide label gives 144,
                // which keeps 160.
                PreferredWidht = ((RectTransform)obj.transform).rect.width;
                float fTmp = Name.preferredWidth + ((RectTransform)(Name.transform)).anchoredPosition.x + 14;
                PreferredWidht = fTmp > PreferredWidht ? fTmp : PreferredWidht;

            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemFreeImageCut ,func:Create() ,error: obj为null  ##");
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

            // The selection comes from a static call on the controller type; a null list skips
            // everything and an empty list does nothing.
            List<ItemImageComp> selectItemLists = ImageCutEditController.GetSelectItemList();
            if (null != selectItemLists)
            {
                foreach (ItemImageComp item in selectItemLists)
                {
                    // The controller is resolved from the container once per selected item, not
                    // once per click.
                    var ctr = Autofac.DependencyInjection.Container.Resolve<ImageCutEditController>();

                    // Free mode with no proportion and no basic shape. The boolean result gates
                    // both the statistic and the shape update, so an item whose cut call returns
                    // false is left alone here.
                    bool exPanse = ctr.ImageCutFunc(item, PriviZo.ItemCut.ImageCutMode.Free, CutProportionType.None, CutShapeBasicType.none);
                    if (exPanse)
                    {
                        // Records the image-cut event tagged CutType FreeCut, one event per item
                        // whose cut call returned true, before its shape info is refreshed.
                        StatisticManager.Instance.StatisticEventMap(
                            StatisticEventImpl.Instance.GetEventId(StatisticEventType.ImageEditPanel_ImageCut),
                            new System.Collections.Generic.Dictionary<string, string>()
                                {
                                    {"CutType", "FreeCut" }
                                }
                            );
                        ctr.SetShapeItemInfo(item, true, true);
                    }
                }
            }

            
        }

        
    }
}
