/*
 * Context menu entry that opens the file-mark dialog for its file and places the dialog at the
 * position given to the constructor. Create builds the localized row from the shared context-menu
 * asset bundle and sizes it to its label. DoClick opens DlgFileMark through UIManager, hands it
 * the file, then moves it by half its size from the stored anchor.
 */
using MultiLanguage;
using PriviZo.PPTFile;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix {
    /// <summary>
    /// 标记功能
    /// </summary>
    class MenuItemMarkFile : MenuItem {
        private FileInstance file = null;
        /// <summary>
        /// Point at which the dialog's corner is placed, in the dialog's anchored coordinates.
        /// </summary>
        private Vector2 anchorPosition = Vector2.zero;

        public MenuItemMarkFile(FileInstance file, Vector2 anchorPosition)
            : base() {
            this.file = file;
            this.anchorPosition = anchorPosition;
        }

        public override GameObject Create() {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null) {
                RectTransform rect = obj.transform as RectTransform;
                BG = obj.transform.Find("BG").GetComponent<Image>();
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                Name.text = MultiLanguageManager.Instance.GetStringByID("FileTab_Mark");
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Mark");

                // Width is label offset plus label width plus half the icon width.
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
            DlgFileMark dlg = UIManager.Instance.Open<DlgFileMark>() as DlgFileMark;
            if (dlg != null) {
                dlg.SetFile(this.file);

                RectTransform rect = dlg.transform as RectTransform;
                // Shifts right and down by half the dialog size, e.g. anchor (100, -50) and size
                // (200, 120) give (200, -110); with a centred pivot the top-left corner lands on
                // the anchor.
                rect.anchoredPosition3D = new Vector3(this.anchorPosition.x + rect.sizeDelta.x / 2, this.anchorPosition.y - rect.sizeDelta.y / 2, 0);
            }
        }
    }
}
