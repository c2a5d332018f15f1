/*
 * Builds the insert-row-below entry shown in the insert submenu and, when it is clicked, inserts a
 * form row under the current one. Create loads the ContextMenuChildItem prefab from the
 * context-menu bundle, sets the TEXT_INSERTROWFROMDOWN label, logs when Icon or BG is missing, and
 * picks the disabled or normal icon from IsActive. DoClick creates a FormOperation and calls
 * InsertRow with FormInsertDirection.UnderSide, logging any exception instead of passing it on.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemInsertFormDownRow : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // The child-item prefab is a separate asset from the top-level entries, so submenu
            // rows can be laid out differently.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuChildItem");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                // The label is taken from the fully qualified SylaTec.MultiLanguageDef, because
                // this file does not import that namespace.
                if (Name != null)
                    Name.text = SylaTec.MultiLanguageDef.TEXT_INSERTROWFROMDOWN;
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
                // An inactive child entry gets the "_dis" icon and grey rich-text, the same way
                // the top-level entries do.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DownInsertRow_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DownInsertRow_nor");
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
                FormOperation opr = new FormOperation();
                // UnderSide is the only direction argument this entry passes. The sibling entries
                // added next to it by the insert submenu cover the other directions.
                opr.InsertRow(PriviZo.Form.FormInsertDirection.UnderSide);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the submenu stays usable after a
                // failed insert.
                LogHelper.LogError(ex, "");
            }
        }
    }
}
