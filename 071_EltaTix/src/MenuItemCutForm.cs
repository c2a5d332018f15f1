/*
 * Builds the Cut entry of the context menu and, when it is clicked, cuts the current selection.
 * The entry is built the same way as the other entries: a bundle prefab supplies the label, the
 * "Ctrl+X" hint, the icon and the background, and IsActive chooses between the greyed and the
 * normal look. On click, a single selected ItemFormComp with real data is cut through the
 * FocusItemForm on its root. Any other selection, including a null list, is passed to
 * ClipboardCopy.Instance.CutItems.
 */
using System.Collections.Generic;
using System.IO;
using Autofac;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemCutForm : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // The prefab named here is the plain entry without a submenu. It is loaded from the
            // bundle under StreamingAssets.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MENU_Cut");
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                    ShortCutKey.text = "Ctrl+X";
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();

                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // When the entry is inactive, the disabled icon is loaded and both texts are
                // wrapped in a grey color tag.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Cut_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Cut_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemCut ,func:Create() ,error: obj为null  ##");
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

            // The selection is read when the entry is clicked, not when the menu was built.
            List<BaseInstance> baseInstances = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (baseInstances != null)
            {
                if(baseInstances.Count == 1)
                {
                    // The "is" check must pass before the "as" cast, so that Data is read only
                    // from an ItemFormComp.
                    if (baseInstances[0] is ItemFormComp && (baseInstances[0] as ItemFormComp).Data.IsRealItem)
                    {
                        FocusItemForm itemForm = (baseInstances[0] as ItemFormComp).Root.GetComponent<FocusItemForm>();
                        if (itemForm != null)
                        {
                            // Cutting through the form lets that form handle its own data. This
                            // happens only when the root carries a FocusItemForm.
                            itemForm.OnCut();
                        }
                    }else
                    {
                        ClipboardCopy.Instance.CutItems();
                    }
                }else
                {
                    // Zero selected items, or more than one, both take the clipboard path.
                    ClipboardCopy.Instance.CutItems();
                }
            }else
            {
                ClipboardCopy.Instance.CutItems();
            }
        }
    }
}
