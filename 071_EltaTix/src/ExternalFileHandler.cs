/*
 * Opens the external file behind an item when the user double-clicks it with the left button. The
 * listener is added in OnEnable and removed in OnDisable, so it fires only while the component is
 * enabled. In the editor, .pptx and .3dpx paths go to OpenFile.Open with OnBeforeOpenFile as
 * callback; every other case calls the item's own OpenFile and then calls SetWindowPos on the main
 * window.
 */
using System.IO;
using BasicOperation;
using SylaTec;
using PriviZo.ExtendFileData;
using PriviZo.InputEvent;
using UnityEngine;

namespace EltaTix
{
    public class ExternalFileHandler : PPTMouseEventHandler
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnDoubleClick);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.DoubleClick, EMouseKey.Left, OnDoubleClick);
        }
        private void OnDoubleClick(MouseManager.ResonseInfo eventinfo)
        {
            // Acts only when this object is the click target and exactly one object is selected;
            // the item is resolved from that selected object, not from this game object.
            if (eventinfo.objTarget == gameObject && SelectionManager.Instance.SelectedGameObjectList.Count == 1)
            {
                ItemExtendFile item = GalroRo.FileManager.Instance.GetItem(SelectionManager.Instance.SelectedGameObjectList[0]) as ItemExtendFile;
                if (item != null)
                {
                    bool isOpenCurrent = true;
                    if (Application.isEditor)
                    {
                        string absolutePath = item.Data.AbsolutePath;
                        if (!string.IsNullOrEmpty(absolutePath))
                        {
                            string extaion = Path.GetExtension(absolutePath);
                            // The extension match ignores case, so .PPTX also counts; an empty
                            // absolute path leaves isOpenCurrent true and falls back to
                            // item.OpenFile.
                            if (".pptx".Equals(extaion, System.StringComparison.OrdinalIgnoreCase))
                            {
                                isOpenCurrent = false;
                            }
                            else if (extaion.Equals(".3dpx", System.StringComparison.OrdinalIgnoreCase))
                            {
                                isOpenCurrent = false;
                            }
                            if (!isOpenCurrent)
                            {
                                OpenFile.Open(absolutePath, OnBeforeOpenFile);
                            }
                        }
                    }

                    if (isOpenCurrent)
                    {
                        item.OpenFile();
                        global::WindowsAPI.SetWindowPos(AppManager.MainWindowHandle, -2, 0, 0, 0, 0, 3);
                    }
                }
            }
        }

        /// <summary>
        /// 无论打开外部文件是否成功，都要调用：在编辑器中需要关闭资源路径监听（不同的文件路径）
        /// </summary>
        private void OnBeforeOpenFile()
        {
            // 演示环境下才关闭：demo环境下的页面打开3dpx也要关闭相关的页面
            if(RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
            {
                if (GalroRo.FileManager.Instance.CurrentFile != null)
                {
                    CloseFile.Close(GalroRo.FileManager.Instance.CurrentFile);
                }
            }
        }
    }
}
