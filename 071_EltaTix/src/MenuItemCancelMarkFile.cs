/*
 * Context-menu entry that clears the mark on the file it was built for. Create builds its row from
 * the asset-bundle prefab, using a localized label and the cancel-mark icon. The row width is
 * fitted to the label: for example, a label at x = 40 with preferred width 100 and a 32-wide icon
 * gives 40 + 100 + 16 = 156.
 */
using PriviZo.PPTFile;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemCancelMarkFile : MenuItem
    {
        /// <summary>
        /// Set once by the constructor; the click clears the mark on this file, whichever file is
        /// active at the time.
        /// </summary>
        FileInstance file = null;

        public MenuItemCancelMarkFile(FileInstance file)
        {
            this.file = file;
        }

        public override GameObject Create()
        {
            base.Create();

             obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                RectTransform rectTransform = obj.transform as RectTransform;

                BG = obj.transform.Find("BG").GetComponent<Image>();

                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("FileTab_Unmark");

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath,
                    "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_CancelMark");

                // Width is the label's left offset plus its preferred text width plus half the
                // icon width, so longer translations widen the row.
                float targetWidth = Name.rectTransform.anchoredPosition.x + Name.preferredWidth +
                    Icon.rectTransform.sizeDelta.x / 2;
                rectTransform.sizeDelta = new Vector2(targetWidth, rectTransform.sizeDelta.y);
                this.PreferredWidht = targetWidth;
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
            // The base click handling runs first, then the mark on the stored file is cleared.
            FileMarkHelper.Instance.ClearFileMark(file);
        }
    }
}
