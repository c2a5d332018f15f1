/*
 * Builds the delete-column entry of a form's context menu and runs the column delete when it is
 * clicked. Create loads the shared bundle prefab and sets the TEXT_DELETECOLUMN label and an empty
 * shortcut text. It then chooses the disabled or normal icon from IsActive. DoClick makes a new
 * FormOperation for each click and asks it to delete a column. Any exception is logged rather than
 * passed on.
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
    class MenuItemDeleteFormColumn : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                    Name.text = MultiLanguageDef.TEXT_DELETECOLUMN;
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                    ShortCutKey.text = string.Empty;
                // Unlike the sibling entries, Icon and BG are not checked for null here before
                // use.
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (!IsActive)
                {
                    // The greying is tied to Name being found. If the Name child is missing, an
                    // inactive entry keeps its default icon and text.
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteFormColumn_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_DeleteFormColumn_nor");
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
                // No target is passed to FormOperation or to DeleteColumn, so the column it works
                // on is not chosen in this class.
                FormOperation opr = new FormOperation();
                opr.DeleteColumn();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
        }
    }
}
