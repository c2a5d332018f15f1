/*
 * Context menu entry that closes every open file at once. Create builds the row from the shared
 * context-menu asset bundle with a localized label and icon and sizes it to the label. DoClick
 * gathers all files from FileManager into one list and hands it to CloseFile.BatchClose.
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
    /// 关闭所有文件
    /// </summary>
    class MenuItemCloseAllFiles : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null) {
                RectTransform rect = obj.transform as RectTransform;
                BG = obj.transform.Find("BG").GetComponent<Image>();
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                Name.text = MultiLanguageManager.Instance.GetStringByID("FileTab_CloseAllFile");
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_CloseAllFiles");

                // Row width is the label's x offset plus its preferred width plus half the icon
                // width, e.g. 30 + 80 + 16/2 = 118.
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
            // With no open files nothing is called.
            if (FileManager.Instance.FileCount > 0)
            {
                // All files are collected first so BatchClose receives the whole set in one call.
                List<FileInstance> fileLists = new List<FileInstance>();
                for (int i = 0; i < FileManager.Instance.FileCount; i++)
                {
                    FileInstance temp = FileManager.Instance.GetFile(i);
                    fileLists.Add(temp);
                }
                CloseFile.BatchClose(fileLists);
            }
        }
    }
}
