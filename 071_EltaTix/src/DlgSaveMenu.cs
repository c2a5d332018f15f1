/*
 * A popup menu with Save, Save As and Export Movie entries. Save closes the menu and starts DoSave
 * as a task, which waits one frame and then saves the current file only if it is dirty or has no
 * path yet. Save As calls SaveFile.SaveAs and then closes the menu. The export button is shown
 * only when the video recorder is active. It gets a ShowExportSetting whose exit event goes to
 * CloseSelf, and it is greyed out with a disabled icon when there is no file or the file has no
 * pages. The menu width is fitted to the collected label texts plus a scaled margin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ND3DPPTCommon;
using GalroRo;
using MultiLanguage;
using SylaTec;
using PriviZo.Statistic;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgsavemenu.ab")]
    class DlgSaveMenu : DlgModelBase
    {
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            Transform DlgTransform = transform;

            Button btnSave = DlgTransform.Find("BtnSave").GetComponent<Button>();
            btnSave.onClick.AddListener(OnBtnSaveClick);

            Button btnSaveAs = DlgTransform.Find("BtnSaveAs").GetComponent<Button>();
            btnSaveAs.onClick.AddListener(OnBtnSaveAsClick);

            // The button, its label and its icon are all stored because RefreshButtonState
            // switches all three.
            _btnSaveVideo = DlgTransform.Find("ExportMovie").GetComponent<Button>();
            if (_btnSaveVideo != null)
            {
                bool isRecorderActive = VideoRecorderHelper.CheckVideoRecorderActive();
                _btnSaveVideo.gameObject.SetActive(isRecorderActive);

                if (isRecorderActive)
                {
                    ShowExportSetting exportSetting = _btnSaveVideo.gameObject.AddComponent<ShowExportSetting>();
                    exportSetting.EnterName = this.GetType().Name;
                    exportSetting.OnClickExit += ShowExportSetting_OnClickExit;
                }
            }
            // This is the only text added to _texts, so RefreshItemWidth measures just this label.
            _txtSaveVideo = DlgTransform.Find("ExportMovie/Text").GetComponent<Text>();
            if (_txtSaveVideo != null)
            {
                // The original color and sprite are stored so that EnableSaveVideo can put them
                // back.
                _colorSaveVideo = _txtSaveVideo.color;
            }
            _texts.Add(_txtSaveVideo);
            _imageSaveVideo = DlgTransform.Find("ExportMovie/Icon").GetComponent<Image>();
            if (_imageSaveVideo != null)
            {
                _spriteSaveVideo = _imageSaveVideo.sprite;
            }

            // Both calls use the export button fields assigned above.
            RefreshButtonState();
            RefreshItemWidth();
        }

        private void ShowExportSetting_OnClickExit()
        {
            CloseSelf();
        }

        /// <summary>
        /// 响应保存按钮
        /// </summary>
        private void OnBtnSaveClick()
        {
            UIManager.Instance.Close(this);
            // The menu is closed before the save task is queued.
            Task.CreateTask(DoSave(), true);

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_SaveMore_Save]);
        }

        /// <summary>
        /// 执行保存操作
        /// </summary>
        /// <returns></returns>
        private IEnumerator DoSave()
        {
            // Waits one frame before saving.
            yield return null;
            if (FileManager.Instance.CurrentFile != null)
            {

                //当前文件已修改或尚未保存过时
                if (FileManager.Instance.GetFileIsDirty(FileManager.Instance.CurrentFile) || string.IsNullOrEmpty(FileManager.Instance.CurrentFile.FilePath))
                {
                    SaveFile.Save(FileManager.Instance.CurrentFile, null);
                }

            }

        }

        /// <summary>
        /// 响应另存为按钮
        /// </summary>
        private void OnBtnSaveAsClick()
        {
            // Save As runs before the menu closes, unlike Save, which closes first and saves a
            // frame later.
            SaveFile.SaveAs(FileManager.Instance.CurrentFile);

            UIManager.Instance.Close(this);

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_SaveMore_SaveAs]);
        }

        /// <summary>
        /// 修改按钮状态
        /// </summary>
        private void RefreshButtonState()
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                // A file with zero pages has nothing to export, so the button is disabled.
                if (FileManager.Instance.CurrentFile.PageCount == 0)
                {
                    DisableSaveVideo();
                }
                else
                {
                    EnableSaveVideo();
                }
            }
            else
            {
                DisableSaveVideo();
            }
        }

        private void DisableSaveVideo()
        {
            _btnSaveVideo.interactable = false;
            _txtSaveVideo.color = new Color(0.76f, 0.76f, 0.76f);
            // The disabled sprite is loaded from the menu's own bundle on first need and cached in
            // the field after that.
            if (_spriteDisableSaveVideo == null)
            {
                _spriteDisableSaveVideo = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(
                    System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlgsavemenu.ab"),
                    "icon_export_disable");
            }
            _imageSaveVideo.sprite = _spriteDisableSaveVideo;
        }

        private void EnableSaveVideo()
        {
            _btnSaveVideo.interactable = true;
            _txtSaveVideo.color = _colorSaveVideo;
            _imageSaveVideo.sprite = _spriteSaveVideo;
        }

        private void RefreshItemWidth()
        {
            if (_texts != null && _texts.Count > 0)
            {
                float width = 0f;
                foreach (Text text in _texts)
                {
                    // Hidden labels are skipped. When the recorder is inactive the export label is
                    // hidden, the width stays 0 and the size is left unchanged.
                    if (text != null && text.gameObject.activeInHierarchy)
                    {
                        width = text.preferredWidth > width ? text.preferredWidth : width;
                    }
                }

                if (width != 0)
                {
                    // Adds a margin of 70 scaled by ScaleRatio; a preferred width of 120 at ratio
                    // 1.5 gives 120 + 105 = 225.
                    width += 70 * ScreenResolutionHelper.ScaleRatio;
                    RectTransform rect = GetComponent<RectTransform>();
                    if (rect != null)
                    {
                        // Only the width changes; the current height is kept.
                        rect.sizeDelta = new Vector2(width, rect.rect.height);
                    }
                }

                // The list is emptied after one measurement, so later calls do nothing.
                _texts.Clear();
            }
        }

        private Button _btnSaveVideo;
        private Text _txtSaveVideo;
        private Color _colorSaveVideo;
        private Sprite _spriteSaveVideo;
        private Sprite _spriteDisableSaveVideo;
        private Image _imageSaveVideo;

        private readonly List<Text> _texts = new List<Text>();
    }
}
