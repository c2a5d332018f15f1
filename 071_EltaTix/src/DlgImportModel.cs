/*
 * Shows a model-import progress dialog that is held as one static instance. OpenModel opens it
 * through UIManager only while no instance is held, resets the slider to 0, sets the title text
 * and stores the cancel callback. UpdateProgress writes to that instance's slider. ClearModel
 * hides and closes it and drops the static reference, so the next OpenModel opens a new dialog.
 * The close button closes the dialog and then raises the cancel event, and GetFileSize is a
 * standalone recursive size helper.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SylaTec;
using System.IO;

namespace EltaTix
{
    ///<summary>
    ///3DPPT编辑器界面类
    ///</summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgimportmodel.ab")]
    public class DlgImportModel : DlgModelBase
    {
        /// <summary>
        /// The single open dialog. OpenModel does nothing while this is non-null, and only
        /// ClearModel sets it back to null.
        /// </summary>
        private static DlgImportModel _dlgModel = null;

        private Text _text;
        private Slider _slider;
        private Button _closeBtn;

        /// <summary>
        /// 取消回掉
        /// </summary>
        public event UnityAction OnImportModelCancleEvent;

        protected override void OnEnter()
        {
            base.OnEnter();
            transform.AddComponent<UIMiddleCenterAdapter>();
            _text = transform.Find("ImportText").GetComponent<Text>();
            _slider = transform.Find("ImportSlider").GetComponent<Slider>();
            _closeBtn = transform.Find("ImportBtnClose").GetComponent<Button>();

            if (_closeBtn) _closeBtn.onClick.AddListener(OnClose);
        }

        protected override void OnExit()
        {
            base.OnExit();
            UIManager.Instance.Close(this);
        }

        public static void OpenModel(string title, UnityAction onCancleEvent)
        {
            if (_dlgModel == null)
            {
                _dlgModel = UIManager.Instance.Open<DlgImportModel>();
                // This runs after _dlgModel is assigned because UpdateProgress reads the static
                // field and skips when it is null.
                UpdateProgress(0);

                if (_dlgModel._text != null) _dlgModel._text.text = title;

                // Plain assignment, so this replaces any handler left on the event rather than
                // adding another one.
                _dlgModel.OnImportModelCancleEvent = onCancleEvent;
            }
        }

        public static void UpdateProgress(float progress)
        {
            if (_dlgModel != null && _dlgModel._slider != null)
            {
                _dlgModel._slider.value = progress;
            }
        }

        public static void ClearModel()
        {
            if (_dlgModel != null)
            {
                _dlgModel.gameObject.SetActive(false);
                UIManager.Instance.Close<DlgImportModel>();
                _dlgModel = null;
            }
        }

        void OnClose()
        {
            UIManager.Instance.Close(this);
            if (OnImportModelCancleEvent != null)
            {
                OnImportModelCancleEvent();
            }
        }

         /// <summary>  
        /// 获取文件或文件夹大小  
        /// </summary>  
        /// <param name="filePath">文件或文件夹路径</param>  
        /// <returns>文件大小，单位byte</returns>  
        public static long GetFileSize(string filePath)
        {
            long result = 0;
            // A path that is not an existing file is treated as a folder, and its entries are
            // summed recursively. For example, a folder with files of 10 and 20 bytes plus a
            // subfolder holding a 5-byte file gives 35. A path that is neither a file nor a folder
            // makes Directory.GetFileSystemEntries throw.
            if (!File.Exists(filePath))
            {
                //文件夹
                string[] filePaths = Directory.GetFileSystemEntries(filePath);
                foreach (string childFilePath in filePaths)
                {
                    result += GetFileSize(childFilePath);
                }
            }
            else
            {
                FileInfo info = new FileInfo(filePath);
                return info.Length;
            }
            return result;
        }        
    }
}
