/*
 * Builds the delete-row entry of a form's context menu and deletes a row when it is clicked.
 * Create loads the plain prefab from the context-menu bundle and looks up the Name, ShortCutKey,
 * Icon and BG children by path. It logs when Icon or BG is missing, then applies the disabled or
 * normal look from IsActive. DoClick creates a fresh FormOperation and calls DeleteRow, logging
 * any exception it raises.
 */
using System;
using System.IO;
using Autofac;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemDeleteFormRow : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // The bundle path is built from Application.streamingAssetsPath, so it resolves per
            // platform at run time.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                // The label comes from MultiLanguageDef.TEXT_DELETEROW rather than from a
                // string-ID lookup.
                if (Name != null)
                    Name.text = MultiLanguageDef.TEXT_DELETEROW;
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                // A row delete has no shortcut, so the hint is cleared to an empty string.
                if (ShortCutKey != null)
                    ShortCutKey.text = string.Empty;
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // When IsActive is false, the icon becomes the "_dis" sprite and both texts are
                // coloured grey. Otherwise the "_nor" sprite is used.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteFormRow_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteFormRow_nor");
                }
            }
            else if (obj == null) 
            {
                LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error: obj为null  ##");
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
            try
            {
                // A new FormOperation is made on every click. No state is kept between clicks by
                // this entry.
                FormOperation opr = new FormOperation();
                opr.DeleteRow();
            }
            catch (Exception ex)
            {
                // The empty message means the log carries only the exception itself.
                LogHelper.LogError(ex, "");
            }
        }
    }
}
