/*
 * Builds the normal-brush context-menu entry and starts painting on the current page when clicked.
 * Create loads the no-child-menu prefab, sets the localized name and a Ctrl+B shortcut label, and
 * picks the dis or nor icon from IsActive. DoClick passes FileManager's current file and its
 * current page to PainterManager.StartPaint.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using GalroRo;
using EltaTix;
using System.IO;

namespace EltaTix
{
    /// <summary>
    /// 普通画笔
    /// </summary>
    class MenuItemNormalBrush : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();

            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (null != obj)
            {

                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = SylaTec.MultiLanguageDef.NormalBrush;
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    // This only sets the label text; nothing in this class binds the key.
                    ShortCutKey.text = "Ctrl+B";
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();

                // Inactive items get the dis sprite and a color-tagged name; the shortcut label is
                // not tinted in this class.
                if (false == IsActive)
                {
                    if (null != Name)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Normal_Brush_dis");
                    }
                }
                else
                {
                    if (null != Icon)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Normal_Brush_nor");
                    }
                }

            }
            else if (null == obj)
            {
               LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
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
            // Both the current file and its current page must be non-null. If either is missing,
            // the click does nothing beyond the base handling.
            if (null != FileManager.Instance.CurrentFile && null != FileManager.Instance.CurrentFile.CurrentPage)
            {
                PainterManager.Instance.StartPaint(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
            }
        }





    }
}
