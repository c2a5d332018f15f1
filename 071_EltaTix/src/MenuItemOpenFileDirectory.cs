/*
 * Context menu entry that opens the folder containing a file in the operating system's shell.
 * Create builds the localized row from the shared context-menu asset bundle and sizes it to its
 * label. DoClick takes the path from the file itself, or from PPTFileRecord when the file has
 * none, reduces it to its folder and starts that folder as a process. Any error along the way is
 * swallowed, so a failed attempt simply does nothing.
 */
using MultiLanguage;
using PriviZo.PPTFile;
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 打开文件所在的文件夹
    /// </summary>
    class MenuItemOpenFileDirectory : MenuItem
    {
        private FileInstance file = null;

        public MenuItemOpenFileDirectory(FileInstance file)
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
                Name.text = MultiLanguageManager.Instance.GetStringByID("FileTab_OpenTheFolder");
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_OpenFileDirectory");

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
            if (file != null)
            {
                // Any exception, from path parsing or from Process.Start, is caught and ignored.
                try
                {
                    string directory = string.Empty;
                    string path = this.file.FilePath;//获取绝对路径
                    if (!string.IsNullOrEmpty(path))
                    {
                        // For example a file path C:\Docs\a.ppt gives C:\Docs; a root path gives
                        // null, which the check below skips.
                        directory = Path.GetDirectoryName(path);
                    }
                    else
                    {
                        // Only when the file has no path of its own is PPTFileRecord asked, and
                        // only if it knows this file.
                        if (PPTFileRecord.Instance.Contains(this.file))
                        {
                            path = PPTFileRecord.Instance.GetFilePath(this.file);
                            if (!string.IsNullOrEmpty(path))
                            {
                                directory = Path.GetDirectoryName(path);
                            }
                        }
                    }
                    // With no path from either source nothing is started.
                    if (!string.IsNullOrEmpty(directory))
                    {
                        // A directory path is handed to the operating system shell, which opens it
                        // rather than running a program.
                        Process.Start(directory);
                    }
                }
                catch { }
            }
        }
    }
}
