/*
 * Shows a modal that asks whether to save, with a toggle for not prompting again whose choice is
 * kept as a small JSON file under the roaming directory. OnEnter wires up localized labels,
 * buttons and the toggle. Save raises OnSaveClick, while Close and Cancel share one handler that
 * raises OnCancelClick. IsNoPrompt reads the same file statically, so callers can check the stored
 * choice before opening the dialog.
 */
using SylaTec;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgsavefiletip.ab", Single = true)]
    class DlgSaveFileTip:DlgModelBase
    {
        /// <summary>
        /// Static, so it reads the same for every instance; it is set true in OnEnter.
        /// </summary>
        public static bool hasOpen = false;
        static readonly string ConfigPath = "SaveFile/SaveFileSetting.json";
        static readonly string SaveFileNoPromptToggle = "SaveFile_NoPrompt";

        private bool _noPrompt = false;
        /// <summary>
        /// Container height captured when the dialog opens, used to place the container whenever
        /// the screen dimensions change.
        /// </summary>
        private float _oriHeight;
        private RectTransform _container;

        public event Action OnSaveClick;

        public event Action OnCancelClick;

        /// <summary>
        /// Returns false when the file is missing and the stored NoPrompt value otherwise, so this
        /// stays false until a save with the toggle checked has written the file.
        /// </summary>
        public static bool IsNoPrompt()
        {
            var path = Path.Combine(SelvaNor.Instance.RoamingDirectory, ConfigPath);
            if (File.Exists(path))
            {
                return SylaTec.JsonHelper.LoadConfig<SaveFileSetting>(path).NoPrompt;
            }
            else
            {
                return false;
            }
        }
        protected override void OnEnter()
        {
            base.OnEnter();
            {
                
                _container = transform.Find("Container") as RectTransform;
                _oriHeight = _container.sizeDelta.y;
                
                _container.Find("Title").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("COMMON_NOTIFY");
                _container.Find("TipText").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("DlgSaveFileTip_Tip");
                Button btnClose = _container.Find("CloseBtn").GetComponent<Button>();
                btnClose.onClick.AddListener(CloseBtnClickHandler);

                Button btnCancel = _container.Find("CancelBtn").GetComponent<Button>();
                btnCancel.transform.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("Common_Cancel");
                btnCancel.onClick.AddListener(CloseBtnClickHandler);
                
                Button btnSave = _container.Find("SaveBtn").GetComponent<Button>();
                btnSave.transform.Find("Text").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("MenuBar_Save");
                btnSave.onClick.AddListener(SaveBtnClickHandler);
                
                var noPrompt = _container.Find("NoPromptToggle").GetComponent<Toggle>();
                noPrompt.transform.Find("Label").AddComponent<MultiLanguageHelper>().UpdateLanguageKey("DlgSaveFileTip_NoPrompt");
                noPrompt.isOn = _noPrompt = true;//默认选中不弹框
                noPrompt.onValueChanged.AddListener(NoPromptToggleValueChanged);
                _container.gameObject.AddComponent<FormBounce>();
                _container.gameObject.AddComponent<CanvasGroup>();
                gameObject.AddComponent<FormBounce>();
                hasOpen = true;
                // Runs the layout callback once by hand so the container is placed before any
                // resize event arrives.
                OnRectTransformDimensionsChange();
            }
        }
        private void OnRectTransformDimensionsChange()
        {
            // Example: an original height of 300 on a 1080-high screen gives y = (300 - 1080) / 2
            // = -390, truncated to int.
            _container.anchoredPosition = new Vector2(0, (int)((_oriHeight - Screen.height) / 2));
            
        }

        private void NoPromptToggleValueChanged(bool arg0)
        {
            _noPrompt = arg0;
        }

        /// <summary>
        /// Close and Cancel both land here, and the dialog closes before subscribers hear about the
        /// cancel.
        /// </summary>
        private void CloseBtnClickHandler()
        {
            CloseSelf();
            OnCancelClick?.Invoke();
        }

        private void SaveBtnClickHandler()
        {
            //如果没提示，则存储
            if (_noPrompt)
            {
                // Reached only with the toggle on, so the file is only ever written with NoPrompt
                // true; saving with the toggle off leaves any existing file as it was.
                var path = Path.Combine(SelvaNor.Instance.RoamingDirectory, ConfigPath);
                // The parent folder is checked and created only on the first save, when the file
                // does not yet exist.
                if (!File.Exists(path))
                {
                    var dirctory = Path.GetDirectoryName(path);
                    if (!Directory.Exists(dirctory))
                        Directory.CreateDirectory(dirctory);
                }
                SylaTec.JsonHelper.SaveConfig(new SaveFileSetting()
                {
                    NoPrompt = _noPrompt
                }, path);
            }

            // Subscribers hear about the save while the dialog is still open, and it closes
            // afterwards, which is the reverse of the cancel path.
            OnSaveClick?.Invoke();
            CloseSelf();
        }

        /// <summary>
        /// Shape of the JSON config; its single field holds the persisted choice.
        /// </summary>
        private struct SaveFileSetting
        {
            public bool NoPrompt;
        }
    }
}
