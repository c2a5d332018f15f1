/*
 * Builds the context-menu entry that follows an item's hyperlink. The public constructor stores
 * the item and initializes the hyperlink module, so the module is set up before any click. The
 * parameterless constructor is private and cannot be called from outside. DoClick picks a path by
 * the item's type: form components and text items invoke their own hyperlink, and any other item
 * reads its link data and passes it to the hyperlink module. In the editor only, a link to a local
 * .pptx or .3dpx file is opened through OpenFile instead. OpenFile is given a callback that closes
 * the current file in normal play mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using MultiLanguage;
using System;
using PriviZo.Hyperlink;
using PriviZo.Form;
using PriviZo.FlyingText3D.ItemText;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// 超链接打开菜单项
    /// </summary>
    class MenuItemHyperlinkOpen : MenuItem
    {
        /// <summary>
        /// 超链接对象
        /// </summary>
        IHyperlinkInstance HyperlinkItem = null;
        public MenuItemHyperlinkOpen(IHyperlinkInstance item)
        {
            HyperlinkItem = item;
            // Initialize is called every time one of these menu items is built, not once per
            // session.
            HyperlinkModule.Instance.Initialize();//超链接模块初始化
        }
        private MenuItemHyperlinkOpen()
        { }
        public override GameObject Create()
        {
            base.Create();
            // The prefab is loaded from the shared context-menu bundle; a null result is logged by
            // the outer else branch and returned.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
    
            //已经取到了对象，设置相应的节点元素
            if (obj != null)
            {
                //Target
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label text is looked up by ID in the language table, so it follows the
                    // current language.
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_OPENHYPERLINK"); 
                }
                else if (Name == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                //ShortCutKey 由于装饰器文件没有添加快捷键选项，不能随便添加，于是暂时先设置为空
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                //Icon
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                //BgImage
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // The disabled state loads the OpenHyperlink disabled icon and wraps both labels
                // in a color tag; the enabled state only sets the normal icon.
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_OpenHyperlink_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text); //修改文字颜色
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text); //修改文字颜色
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_OpenHyperlink_nor");
                }
            }
            else if (obj == null)
            {
                Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error: obj为null  ##");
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

            // Form components are tested before text items, so an item that is both goes down the
            // form path. Both type-specific calls pass true.
            if (HyperlinkItem is ItemFormComp)//表单只触发打开
            {
                (HyperlinkItem as ItemFormComp).HyperlinkInvoke(true);
            }
            else if (HyperlinkItem is ItemText)
            {
                (HyperlinkItem as ItemText).HyperlinkInvoke(true);
            }
            else
            {
                // For other item types the link data is read here; when it is null the click does
                // nothing beyond the base click.
                IHyperlinkData hyperlinkData = HyperlinkItem.GetHyperlinkData();
                if (hyperlinkData != null)
                {
                    // result starts as true and turns false only for the editor-only local-file
                    // case, so outside the editor every non-null link goes to the hyperlink
                    // module.
                    bool result = true;
                    if (Application.isEditor)
                    {
                        if (hyperlinkData is HyperlinkOpenFileData)
                        {
                            string filePath = (hyperlinkData as HyperlinkOpenFileData).FilePath;
                            if (!string.IsNullOrEmpty(filePath))
                            {
                                // GetExtension keeps the leading dot, e.g. "deck.PPTX" gives
                                // ".PPTX", which matches ".pptx" under OrdinalIgnoreCase.
                                string extension = Path.GetExtension(filePath);

                                if (".pptx".Equals(extension, StringComparison.OrdinalIgnoreCase))
                                {
                                    result = false;
                                }

                                // Both checks set the same flag, so either extension routes the
                                // path to OpenFile; any other extension leaves result true.
                                if (".3dpx".Equals(extension, StringComparison.OrdinalIgnoreCase))//打开本地3dpx文件
                                {
                                    result = false;
                                }

                                if (!result)
                                {
                                    // OnBeforeOpenFile is passed as a callback, so when it runs is
                                    // decided by OpenFile.
                                    OpenFile.Open(filePath, OnBeforeOpenFile);//关闭当前文件，并打开本地文件
                                }
                            }
                        }
                    }

                    // result is still true when OpenFile was not used; this covers file links with
                    // other extensions or an empty path, even in the editor.
                    if (result)
                    {
                        // The link data is read from the item again here rather than reusing
                        // hyperlinkData.
                        HyperlinkModule.Instance.InvokeHyperlink(HyperlinkItem.GetHyperlinkData());
                    }
                }
            }
        }

        /// <summary>
        /// 打开本地文件的时候，关闭当前文件
        /// </summary>
        private void OnBeforeOpenFile()
        {
            // The current file is closed only in normal play mode; in any other play mode it stays
            // open while the new file is opened.
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY)
            {
                // When no file is open there is nothing to close, so the callback does nothing.
                if (GalroRo.FileManager.Instance.CurrentFile != null)
                {
                    CloseFile.Close(GalroRo.FileManager.Instance.CurrentFile);
                }
            }
        }
    }
}
