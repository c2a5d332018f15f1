/*
 * Builds the Copy entry of the context menu from a prefab in an asset bundle and, when it is
 * clicked, copies the current selection. Create loads the prefab, fills in the label, shortcut
 * text, icon and background, and picks the disabled or normal icon from IsActive. DoClick reads
 * the selection from the ItemSelection resolved from the container. When exactly one selected
 * ItemFormComp holds real data, the copy goes through the FocusItemForm on its root. Every other
 * case, including a null list, goes to ClipboardCopy.Instance.CopyItems.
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
    class MenuItemCopyForm : MenuItem
    {
        /// <summary>
        /// Returns the built prefab instance, or null when the bundle load fails. The same object
        /// is also stored in obj.
        /// </summary>
        public override GameObject Create()
        {
            base.Create();
            // The bundle path is rooted at StreamingAssets, so the .ab file must be shipped there.
            // The second argument names the prefab asset inside the bundle.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                // Children are looked up by path under the prefab root, so renaming
                // Container/Name, Container/ShortCutKey, Container/Icon or BG in the prefab breaks
                // these lookups.
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MENU_Copy");
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                    ShortCutKey.text = "Ctrl+C";
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // This method reads IsActive only here, while the entry is being built, to choose
                // between the greyed and the normal look.
                if(!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Copy_dis");
                        // The rich-text color tag greys the label. For example, a label of "Copy"
                        // becomes "<color=#BEBEBEFF>Copy</color>".
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_Copy_nor");
                }
            }
            else if (obj == null) 
            {
                LogHelper.Log("##  Cs:MenuItemCopy ,func:Create() ,error: obj为null  ##");
            }
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
        protected override void DoEnter(UnityEngine.GameObject objLeave, UnityEngine.GameObject objEnter)
        {
            base.DoEnter(objLeave, objEnter);
        }
        /// <summary>
        /// The copy runs on click, as the other copy entries do; hovering the entry only
        /// highlights it.
        /// </summary>
        protected override void DoClick()
        {
            base.DoClick();

            List<BaseInstance> baseInstances = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (baseInstances != null)
            {
                if(baseInstances.Count == 1)
                {
                    // The form's own copy path is taken only for a single selection. For example,
                    // two selected form components fall through to CopyItems.
                    if (baseInstances[0] is ItemFormComp && (baseInstances[0] as ItemFormComp).Data.IsRealItem)
                    {
                        FocusItemForm itemForm = (baseInstances[0] as ItemFormComp).Root.GetComponent<FocusItemForm>();
                        // If the root has no FocusItemForm, this branch copies nothing and does
                        // not fall back to the clipboard.
                        if (itemForm != null)
                        {
                            itemForm.OnCopy();
                        }
                    }else
                    {
                        ClipboardCopy.Instance.CopyItems();
                    }
                }else
                {
                    ClipboardCopy.Instance.CopyItems();
                }
            }else
            {
                // A null selection still calls CopyItems, so that method is left to decide what
                // there is to copy.
                ClipboardCopy.Instance.CopyItems();
            }
        }
    }
}
