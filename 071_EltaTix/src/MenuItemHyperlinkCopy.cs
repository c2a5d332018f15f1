/*
 * Adds a context-menu entry that copies an item's hyperlink to the clipboard as a new text item
 * carrying the same link. The constructor disables the entry when the link's data is page-switch
 * data, and Create then shows the greyed label and icon. On click, the text is taken either from
 * the characters sharing the link or from the copy data's content. That text is assembled into
 * paragraphs and wrapped in a new ItemText. The link data is attached over its text, and the
 * result is placed on the clipboard. Nothing is pasted here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using MultiLanguage;
using PriviZo.Hyperlink;
using PriviZo.FlyingText3D.ItemText;

namespace EltaTix
{
    class MenuItemHyperlinkCopy : MenuItem
    {
        private IHyperlinkInstance HyperlinkItem = null;

        /// <summary>
        /// The item passed here is dereferenced immediately, and its hyperlink data decides
        /// IsActive before Create reads it.
        /// </summary>
        public MenuItemHyperlinkCopy(IHyperlinkInstance item)
        {
            HyperlinkItem = item;

            // The as-cast followed by the null check is a type test: page-switch links mark the
            // entry inactive, and any other data type leaves IsActive as it was.
            if(HyperlinkItem.GetHyperlinkData() as HyperlinkSwitchPageData != null)
            {
                IsActive = false;
            }
        }

        public MenuItemHyperlinkCopy() { }

        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                     "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPYHYPERLINK");

                }
                else if (Name == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // No shortcut exists for this entry, so the hint text is blank.
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // This branch is taken for page-switch links because of the constructor, and it
                // shows the "_dis" icon with color-wrapped text.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_CopyHyperlink_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_CopyHyperlink_nor");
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

            // The copy data supplies both the fallback text and the HyperlinkData attached to the
            // new item further down.
            HyperlinkCopyData copyData = HyperlinkItem.GetCopyHyperlinkData() as HyperlinkCopyData;
            PriviZo.FlyingText3D.TextInfo textInfo;

            // It starts from the default TextInfo, so only the text is taken from the source;
            // other text settings are the defaults.
            textInfo = PriviZo.FlyingText3D.TextInfo.DefaultTextInfo();
            // For character-level links, the text is rebuilt from the characters that share the
            // same link data. Other kinds of hyperlink items use the Content string stored in the
            // copy data.
            if(HyperlinkItem is CharInfoHyperlinkHelper)
            {
                textInfo.text = (HyperlinkItem as CharInfoHyperlinkHelper).GetCharInfoWithSameData().GetString();
            }
            else
            {
                textInfo.text = copyData.Content;
            }
            // The text is assembled into paragraphs through the ref parameter before it is copied
            // into ItemDataText, so the new item is built from the assembled TextInfo.
            PriviZo.FlyingText3D.TextDataConversionUtility.AssembleParagraphs(ref textInfo);

            ItemDataText itemData = new ItemDataText();
            itemData.CopyFrom(textInfo);
            ItemText itemText = new ItemText(itemData);

            // The helper range starts at 0 and reaches one past the text length; for a
            // three-character text the arguments are 0 and 4.
            CharInfoHyperlinkHelper helper = new CharInfoHyperlinkHelper(itemText, 0, itemText.Text.Length + 1);
            helper.SetHyperlinkData(copyData.HyperlinkData);

            // The clipboard receives a list holding only the newly built ItemText, not the
            // original hyperlink item.
            ClipboardCopy.Instance.CopyItems(new System.Collections.Generic.List<PriviZo.DataProvider.BaseData.BaseInstance>() { itemText });
        }
    }
}
