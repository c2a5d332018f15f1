/*
 * Context menu entry that saves, without asking, each open file that has unsaved changes or no
 * file path yet. Create builds the localized row from the shared context-menu asset bundle and
 * sizes it to its label. DoClick filters FileManager's files and passes the result to
 * SaveFile.BatchSaveWithoutConfirm in one call.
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
    /// 保存全部文件
    /// </summary>
    class MenuItemSaveAllFiles : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null) {
                RectTransform rect = obj.transform as RectTransform;
                BG = obj.transform.Find("BG").GetComponent<Image>();
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                Name.text = MultiLanguageManager.Instance.GetStringByID("FileTab_SaveAllFile");
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_SaveAllFiles");

                // Width is label offset plus label width plus half the icon width.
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
                List<FileInstance> fileLists = new List<FileInstance>();
                for (int i = 0; i < FileManager.Instance.FileCount; i++)
                {
                    FileInstance temp = FileManager.Instance.GetFile(i);
                    // Files with no path are saved even when not dirty; e.g. one dirty file, one
                    // clean saved file and one new file give a list of two.
                    if (FileManager.Instance.GetFileIsDirty(temp) || string.IsNullOrEmpty(temp.FilePath))
                    {
                        fileLists.Add(temp);
                    }
                }
                // When no file needs saving, the batch save is not called.
                if(fileLists.Count > 0)
                {
                    SaveFile.BatchSaveWithoutConfirm(fileLists);
                }
            }
        }
    }
}
