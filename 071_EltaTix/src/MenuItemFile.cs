/*
 * Context menu entry for one open file: it shows the file name, trimmed with an ellipsis when too
 * wide, and on click makes that file current.
 */
using PriviZo.PPTFile;
using UnityEngine;
using UnityEngine.UI;
using FileManager = GalroRo.FileManager;

namespace EltaTix
{
    /// <summary>
    /// file选项
    /// </summary>
    class MenuItemFile : MenuItem
    {
        private Text textTitle = null;//文件名标题
        private FileInstance file;
        private bool _isSelected = false;

        public MenuItemFile(FileInstance file)
            :base()
        {
            this.file = file;
        }

        public override GameObject Create()
        {
            base.Create();
            // Uses the ContextMenuItemFile prefab, which has only a title and background, so no
            // icon is set and no width is computed.
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemFile");
            if (obj != null)
            {
                textTitle = obj.transform.Find("Title").GetComponent<Text>();
                BG = obj.transform.Find("BG").GetComponent<Image>();
            }
            if (textTitle != null && file != null)
            {
                textTitle.text = file.FileName;
                // The adapter trims the name at once if the title is already laid out, and again
                // whenever the title's rect is resized.
                TextContentAdapter adapter = textTitle.gameObject.AddComponent<TextContentAdapter>();
                adapter.SetTextContent(file.FileName);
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
            // A null file leaves the current file unchanged.
            if (file != null)
            {
                FileManager.Instance.SwitchCurrentFile(this.file);
            }
        }
    }
}
