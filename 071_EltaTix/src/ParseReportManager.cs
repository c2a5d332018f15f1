/*
 * Decides for each open file whether the parse-report tip dialog should be visible, and shows or
 * hides it as files finish loading, switch or close. Init subscribes to file, load-progress and
 * state-transition events, and Release undoes these and tears down the per-file item managers and
 * dialogs, so Init must run before any handler can fire. When a file's render items finish adding,
 * the anim and other managers receive its unsupported data. The combined HasUnsupportedItem answer
 * is then stored in _needShowDic under the file id. Showing is deferred through _editModelCallback
 * until the presentation state is Edit.
 */
using GalroRo;
using SylaTec;
using SylaTec.LO;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    public class ParseReportManager
    {
        /// <summary>
        /// Maps file id to whether that file's tip should be visible; closing sets an entry to
        /// false rather than removing it, so the dictionary also remembers files seen earlier.
        /// </summary>
        private Dictionary<string, bool> _needShowDic;
        private DlgParseReportTip _dlg;
        /// <summary>
        /// Holds at most one pending show action; a later ShowView replaces it, and it runs once on
        /// the next switch into Edit.
        /// </summary>
        private Action _editModelCallback;
        public void Init()
        {
            FileManager.Instance.OnFileCloseCompeleted += OnFileCloseCompleted;
            FileManager.Instance.OnFileSwitchCompeleted += OnFileSwitchCompleted;
            LOOpenFileProgressManager.OnAddRenderItemCompletedEvent += OnAddRenderItemCompleted;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionEvent;
            _needShowDic = new Dictionary<string, bool>();
        }

        public void Release()
        {
            FileManager.Instance.OnFileCloseCompeleted -= OnFileCloseCompleted;
            FileManager.Instance.OnFileSwitchCompeleted -= OnFileSwitchCompleted;
            LOOpenFileProgressManager.OnAddRenderItemCompletedEvent -= OnAddRenderItemCompleted;
            ParseReportFontItemMgr.Release();
            ParseReportAnimItemMgr.Release();
            ParseReportOtherItemMgr.Release();
            UIManager.Instance.Close<DlgParseReportTip>();
            UIManager.Instance.Close<DlgParseReportDetail>();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionEvent;
            // Null-conditional because Release may run without Init having created the dictionary.
            _needShowDic?.Clear();
            _editModelCallback = null;
            _dlg = null;
            DlgUploadPPT.ClearUploadQueue();
            DlgUploadPPT.CancelUpload();
        }

        private void OnFileCloseCompleted(object sender, FileCloseEventArgs e)
        {
            // Closing a file with no file data does nothing, so its flag and item managers are
            // left in place.
            if (e?.File?.fileData != null)
            {
                string fileId = e.File.fileData.Id;
                CloseReportView(fileId);
            }
        }

        private void OnFileSwitchCompleted(object sender, FileSwitchEventArgs e)
        {
            if (e?.CurrentFile?.fileData == null)
                return;

            string id = e.CurrentFile.fileData.Id;
            if (string.IsNullOrEmpty(id))
            {
                // 关闭最后一个文件，如果打开首页，ID为空
                return;
            }

            // A file with no load result yet defaults to hidden, so switching to it hides the tip
            // left by the previous file.
            if (!_needShowDic.ContainsKey(id))
                _needShowDic[id] = false;

            if (_needShowDic[id])
                ShowView();
            else
                HideView();
        }

        private void OnAddRenderItemCompleted(LOOpenFileCompletedArg e)
        {
            if (e == null)
                return;

            string fileId = e.fileId;
            if (string.IsNullOrEmpty(fileId))
                return;

            // Only the anim and other managers are fed here; the font manager's result is read
            // below as it stands.
            ParseReportAnimItemMgr.GetInstance(fileId).SetAnimData(e?.unsupportedData?.anims);
            ParseReportOtherItemMgr.GetInstance(fileId).SetData(e?.unsupportedData?.items);

            bool isShowView = false;
            try
            {
                isShowView = ParseReportFontItemMgr.GetInstance(fileId).HasUnsupportedItem() ||
                    ParseReportAnimItemMgr.GetInstance(fileId).HasUnsupportedItem() ||
                    ParseReportOtherItemMgr.GetInstance(fileId).HasUnsupportedItem();
            }
            catch (Exception exception)
            {
                LogHelper.LogError(exception);
                // On failure the stored flag and the visible tip stay as they were for this file.
                return;
            }
            _needShowDic[fileId] = isShowView;

            // A background file that finishes loading only records its flag; the tip changes only
            // when that file is the current one.
            FileInstance currentFile = FileManager.Instance.CurrentFile;
            if (currentFile != null && currentFile.fileData != null
                && fileId == currentFile.fileData.Id)
            {
                if (isShowView)
                    ShowView();
                else
                    HideView();
            }
        }

        public void CloseReportView(string fileId)
        {
            if (_needShowDic == null)
                return;
            if (!_needShowDic.ContainsKey(fileId))
                return;

            // Cleared before the scan below, so the closing file itself never keeps the dialog
            // alive.
            _needShowDic[fileId] = false;

            ParseReportFontItemMgr.RemoveInstance(fileId);
            ParseReportAnimItemMgr.RemoveInstance(fileId);
            ParseReportOtherItemMgr.RemoveInstance(fileId);

            FileInstance currentFile = FileManager.Instance.CurrentFile;
            if (currentFile != null && currentFile.fileData != null
                && fileId == currentFile.fileData.Id)
            {
                HideView();

                // Set true when any tracked file still wants the tip; e.g. with file A closing and
                // file B flagged true, the dialog is only hidden, not closed.
                bool hasSameFileAlive = false;
                foreach (var kv in _needShowDic)
                {
                    if (kv.Value)
                    {
                        hasSameFileAlive = true;
                        break;
                    }
                }

                if (!hasSameFileAlive)
                {
                    UIManager.Instance.Close<DlgParseReportTip>();
                    _dlg = null;
                }
            }
        }

        private void OnStateTransitionEvent(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.Edit:
                    {
                        // Runs the show queued by ShowView while the state was not Edit, then
                        // clears it so it fires only once.
                        _editModelCallback?.Invoke();
                        _editModelCallback = null;
                        break;
                    }
                case FSMStateEnum.Play:
                    {
                        break;
                    }
            }
        }

        private void ShowView()
        {
            // In the simple-player mode the tip is never shown and nothing is queued.
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER)
                return;
            _editModelCallback = () =>
            {
                // Opens the dialog lazily and keeps it in _dlg; if opening yields null, the
                // callback ends without showing anything.
                if (_dlg == null)
                {
                    _dlg = UIManager.Instance.Open<DlgParseReportTip>();
                    if (_dlg == null)
                        return;
                }

                _dlg.gameObject.SetActive(true);
                // 解决进入编辑模式show的tip界面位于图层遮罩最上层的问题
                _dlg.RefreshTime();
                // 将tip ui位置往后调一个位置，保证tip位于工具栏下方
                var dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                if (dlgMain != null)
                {
                    // Uses DlgMain's index plus one; e.g. DlgMain at sibling index 3 moves the tip
                    // to index 4.
                    var siblingIndex = dlgMain.transform.GetSiblingIndex();
                    _dlg.transform.SetSiblingIndex(siblingIndex + 1);
                }
            };

            // Already in Edit, so it runs now; otherwise it waits for OnStateTransitionEvent.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                _editModelCallback?.Invoke();
                _editModelCallback = null;
            }             
        }

        /// <summary>
        /// 隐藏解析报告界面
        /// </summary>
        private void HideView()
        {
            if (_dlg != null)
            {
                // Only deactivates the dialog: it stays open, and a queued _editModelCallback is
                // not cleared, so entering Edit later can still show it.
                _dlg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 获取解析报告的解析结果
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="hasUnsupportedFontItem"></param>
        /// <param name="hasUnsupportedAnimItem"></param>
        /// <param name="hasUnsupportedOtherItem"></param>
        public void GetParseResultData(string fileId, out bool hasUnsupportedFontItem, out bool hasUnsupportedAnimItem, out bool hasUnsupportedOtherItem)
        {
            // Unlike in OnAddRenderItemCompleted, exceptions from these calls are not caught here.
            hasUnsupportedFontItem = ParseReportFontItemMgr.GetInstance(fileId).HasUnsupportedItem();
            hasUnsupportedAnimItem = ParseReportAnimItemMgr.GetInstance(fileId).HasUnsupportedItem();
            hasUnsupportedOtherItem = ParseReportOtherItemMgr.GetInstance(fileId).HasUnsupportedItem();
        }
    }

}
