/*
 * Builds the image-cut context-menu entry and, on click, runs a free-mode cut on each image in the
 * cut-edit selection. Create loads the prefab without child menu, sets the localized name, clears
 * the shortcut label and chooses the enabled or disabled icon from IsActive. DoClick follows the
 * same path as the free-cut entry's click but records no statistic. For each selected item the
 * controller is resolved and the cut is attempted; the shape info is updated only when the cut
 * call returns true.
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

namespace EltaTix
{
    /// <summary>
    /// 图片裁剪
    /// </summary>
    class MenuItemImageCut : MenuItem
    {
        MenuContainer container;

        public override GameObject Create()
        {
            base.Create();
            // Uses the prefab without child menu, unlike the free-cut entry; a null load result is
            // logged and returned as is.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.RM_MENUCONST_IMAGECUT;
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemImageCut ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                // The shortcut label is emptied; a lookup that yields no component only logs and
                // leaves the field null.
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    ShortCutKey.text = "";
                }
                else if (null == ShortCutKey)
                {
                    LogHelper.Log("##  Cs:MenuItemImageCut ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemImageCut ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemImageCut ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // When IsActive is false, the disabled sprite is loaded and both labels get a
                // rich-text color tag; otherwise only the normal sprite is set. Unlike the
                // free-cut entry, PreferredWidht is not recomputed here.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ImageCut_dis");

                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ImageCut_nor");
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemImageCut ,func:Create() ,error: obj为null  ##");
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

            // A null selection list skips the loop, and an empty one does nothing.
            List<ItemImageComp> selectItemLists = ImageCutEditController.GetSelectItemList();
            if (null != selectItemLists)
            {
                foreach (ItemImageComp item in selectItemLists)
                {
                    var ctr = Autofac.DependencyInjection.Container.Resolve<ImageCutEditController>();
                    // Mode and arguments match the free-cut entry. The call must return true
                    // before SetShapeItemInfo runs for that item.
                    bool exPanse = ctr.ImageCutFunc(item, PriviZo.ItemCut.ImageCutMode.Free, CutProportionType.None, CutShapeBasicType.none);
                    if (exPanse)
                    {
                        ctr.SetShapeItemInfo(item, true, true);
                    }
                }
            }

           
        }

        

    }
}
