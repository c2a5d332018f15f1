/*
 * Context menu entry bound to one file that closes every other open file. Create builds the
 * localized row from the shared context-menu asset bundle and sizes it to its label. DoClick
 * collects every file except the bound one, makes the bound file current, then closes the rest in
 * one batch.
 */
using MultiLanguage;
using PriviZo.PPTFile;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FileManager = GalroRo.FileManager;

namespace EltaTix
{
    /// <summary>
    /// 关闭其他文件
    /// </summary>
    class MenuItemCloseOtherFiles : MenuItem
    {
        /// <summary>
        /// File the menu was opened for; it is kept open and matched by reference.
        /// </summary>
        private FileInstance file = null;

        public MenuItemCloseOtherFiles(FileInstance file)
            :base()
        {
            this.file = file;
        }

        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null) {
                RectTransform rect = obj.transform as RectTransform;
                BG = obj.transform.Find("BG").GetComponent<Image>();
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                Name.text = MultiLanguageManager.Instance.GetStringByID("FileTab_CloseOtherFiles");
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_CloseOtherFiles");

                // Width is label offset plus label width plus half the icon width, as in the other
                // entries.
                float preferredWidth = Name.rectTransform.anchoredPosition.x + Name.preferredWidth + Icon.rectTransform.sizeDelta.x / 2;
                rect.sizeDelta = new Vector2(preferredWidth, rect.sizeDelta.y);
                PreferredWidht = preferredWidth;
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
            if (FileManager.Instance.FileCount > 0)
            {
                List<FileInstance> selectedFileLists = new List<FileInstance>();
                for (int i = 0; i < FileManager.Instance.FileCount; i++)
                {
                    FileInstance temp = FileManager.Instance.GetFile(i);
                    // Reference comparison; if the bound file is null, every file is collected.
                    if (temp != this.file)
                    {
                        selectedFileLists.Add(temp);
                    }
                }
                // When the bound file is the only one open, the list is empty and neither the
                // switch nor the close happens.
                if (selectedFileLists != null && selectedFileLists.Count > 0){
                    // The kept file is made current before the others are closed.
                    FileManager.Instance.SwitchCurrentFile(this.file);
                    CloseFile.BatchClose(selectedFileLists);
                }
            }
        }
    }
}
