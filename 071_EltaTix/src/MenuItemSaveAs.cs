/*
 * Context menu entry that runs Save As for the file it was created with. Create builds the row
 * from the shared context-menu asset bundle with a localized label and icon and sizes it to the
 * label. DoClick passes the stored file to SaveFile.SaveAs as it is.
 */
using MultiLanguage;
using PriviZo.PPTFile;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix {
    /// <summary>
    /// 另存为
    /// </summary>
    class MenuItemSaveAs : MenuItem {
        /// <summary>
        /// File given to the constructor and passed unchanged to SaveAs on click.
        /// </summary>
        private FileInstance file = null;

        public MenuItemSaveAs(FileInstance file)
            : base() {
            this.file = file;
        }

        public override GameObject Create() {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null) {
                RectTransform rect = obj.transform as RectTransform;
                BG = obj.transform.Find("BG").GetComponent<Image>();
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                Name.text = MultiLanguageManager.Instance.GetStringByID("FileTab_SaveAs");
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_SaveAs");

                // Row width is label offset plus label width plus half the icon width, e.g. 30 +
                // 60 + 8 = 98.
                float preferredWidth = Name.rectTransform.anchoredPosition.x + Name.preferredWidth + Icon.rectTransform.sizeDelta.x / 2;
                rect.sizeDelta = new Vector2(preferredWidth, rect.sizeDelta.y);
                PreferredWidht = preferredWidth;
            }
            return obj;
        }

        protected override void DoDown() {
            base.DoDown();
        }

        protected override void DoClick() {
            base.DoClick();
            SaveFile.SaveAs(file);
        }
    }
}
