/*
 * Context-menu entry that inserts a form column on the right. Create loads the shared
 * ContextMenuChildItem prefab from the contextmenuitem asset bundle, sets the localized label,
 * looks up Icon and BG, and picks the normal or disabled icon by IsActive, greying the texts when
 * inactive. DoClick asks a new FormOperation to insert a column to the right and logs any
 * exception.
 */
using ND3DPPTCommon;
using PriviZo.Form;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace EltaTix
{

    internal class MenuItemInsertFormRightColumn : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            // The bundle is read from StreamingAssets by a path built with Path.Combine.
            this.obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuChildItem");
            if (null != obj)
            {

                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguageDef.TEXT_INSERTCOLUMNFROMRIGHT;
                }

                this.Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Info);
                }
                this.BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Info);
                }

                // The disabled look is applied only when the Name text was found: the _dis icon is
                // loaded and both label and shortcut text are wrapped in a grey rich-text color
                // tag.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_RightInsertColumn_dis");

                        Name.text = string.Format("<color={0}>{1}</color>", "#BEBEBEFF", Name.text);
                        ShortCutKey.text = string.Format("<color={0}>{1}</color>", "#BEBEBEFF", ShortCutKey.text);
                    }
                }
                else
                {
                    // An active item shows the _nor icon from the same bundle.
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_RightInsertColumn_nor");
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Info);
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

            // Exceptions from the insert are logged instead of leaving the click handler.
            try
            {
                var formOperation = new FormOperation();
                formOperation.InsertColumn(FormInsertDirection.Right);
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex);
            }
        }
    }
}
