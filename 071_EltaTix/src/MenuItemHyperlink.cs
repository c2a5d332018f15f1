/*
 * Adds a context-menu entry that opens the hyperlink dialog for a given hyperlink-capable item.
 * The constructor stores the target item, an edit flag that chooses between two labels, and a flag
 * that is later passed to the dialog. Create builds the view from the shared prefab with the
 * "Ctrl+K" hint and the edit-hyperlink icons. DoClick opens DlgHyperlinkMain only when the item
 * allows setting a hyperlink and the dialog's module is active. It then hands the dialog the item
 * and the flag, and records a statistics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using MultiLanguage;
using PriviZo.Hyperlink;

namespace EltaTix
{
    class MenuItemHyperlink : MenuItem
    {
        /// <summary>
        /// Chooses the label: true shows the set-hyperlink text, false shows the plain hyperlink
        /// text.
        /// </summary>
        private bool isEdit = false;
        /// <summary>
        /// Forwarded unchanged to DlgHyperlinkMain.SetCurrentItem on click; it defaults to false.
        /// </summary>
        private bool _canChangeText = false;

        /// <summary>
        /// The item whose hyperlink is set through the dialog; both CanSetHyperlink and
        /// SetCurrentItem use it.
        /// </summary>
        private IHyperlinkInstance HyperlinkItem = null;
        public MenuItemHyperlink(bool isEdit, IHyperlinkInstance item, bool canChangeText = false)
        {
            HyperlinkItem = item;
            this.isEdit = isEdit;
            _canChangeText = canChangeText;
        }
        /// <summary>
        /// This constructor leaves HyperlinkItem null and both flags false.
        /// </summary>
        public MenuItemHyperlink() { }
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
                    // Both label variants share the same "Ctrl+K" hint and the same EditHyperlink
                    // icons; only the text differs.
                    if (isEdit)
                    {
                        Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_SETHYPERLINK");
                    }
                    else
                    {
                        Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_HYPERLINK");
                    }

                }
                else if (Name == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    ShortCutKey.text = "Ctrl+K";
                }
                else if (ShortCutKey == null)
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
                // When inactive, the "_dis" icon is used and the label and shortcut hint are
                // wrapped in a rich-text color tag.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_EditHyperlink_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_EditHyperlink_nor");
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

       protected override  void DoClick()
        {

            base.DoClick();
            // Both checks must pass for the dialog to open: the item's own CanSetHyperlink and the
            // module manager reporting "DlgHyperlinkMain" as active. If either fails, the click
            // does nothing beyond the base handling.
            if (HyperlinkItem.CanSetHyperlink && SylaTec.ModuleUIManager.Instance.IsItemActive("DlgHyperlinkMain"))
            {

                DlgHyperlinkMain dlg = UIManager.Instance.Open<DlgHyperlinkMain>();
                // The dialog receives the target item and the change-text flag right after
                // opening, so it works on this item.
                dlg.SetCurrentItem(HyperlinkItem, _canChangeText);
                // This event ID comes through GetEventId, and it is sent only when the dialog was
                // opened.
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.MainStageArea_ItemRightKey_Hyperlink));
            }
        }
    }
}
