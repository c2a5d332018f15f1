/*
 * Builds the right-click menu for a single entry in the recent-file list and routes each menu
 * button to an action on that entry. OnEnter finds every button and its label by child path, wires
 * the click handlers and writes the localized labels. A caller then passes the clicked entry to
 * GetItemFromList, which sorts the entry by reachability, pin state and backup presence and hides
 * the buttons that do not apply. Each handler acts on the stored item, mostly through the
 * RecentlyFileManager resolved from the Autofac container. It then records a statistic event and
 * closes the dialog. Handlers read the item field, so GetItemFromList has to run before any button
 * is clicked.
 */
using Autofac;
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// The attribute gives the asset bundle path this dialog's UI is loaded from.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgrecentlyfilerightbutton.ab")]
    public class DlgRecenetlyFileRightButton : DlgModelBase
    {
        /// <summary>
        /// Optional callback, checked for null before each use; it is invoked after pin, unpin,
        /// remove, clear-all and clear-useless, the actions that change the list's contents or
        /// order flags.
        /// </summary>
        public System.Action RefreshRecenetlyFile;
        private Button recentlyFileOpenNewFile;
        private Text txtOpenNewFile;
        private Button recentlyFilePlay;
        private Text txtPlay;
        private Button recentlyFileFixedToTop;
        private Text txtFixedToTop;
        private Button recentlyFileCancelFixedToTop;
        private Text txtCancelFixedToTop;
        private Button recentlyFileLookBackupFiles;
        private Text txtLookBackup;
        private Button recentlyFileRecoverFile;
        private Text txtRecoverFile;
        private Button recentlyRemoveFromList;
        private Text txtRemoveFromList;
        private Button recentlyClearAllRecords;
        private Text txtClearAllRecords;
        private Button recentlyClearAllUselessRecords;
        private Text txtClearAllUselessRecords;
        private Button recentlyOpenFilePath;
        private Text txtOpenFilePath;
        /// <summary>
        /// Set by GetItemFromList, which overwrites any value stored earlier through
        /// SetCurrentRecenetlyFileType, and read only by SwitchType.
        /// </summary>
        private CurrentRecenetlyFileType currentRecenetlyFileType = CurrentRecenetlyFileType.None;
        /// <summary>
        /// The tip panel and its text are positioned and filled only inside the hover handlers that
        /// ShowBtnTip attaches.
        /// </summary>
        private Transform tipPanel;
        private Text txtTip;
        /// <summary>
        /// isTop and isUseless are copied from the item's file info in GetItemFromList; passing a
        /// null item leaves their previous values in place.
        /// </summary>
        private bool isTop = false;
        private bool isUseless = false;
        /// <summary>
        /// The entry this menu acts on; every handler except the clear-all ones dereferences it, so
        /// it must be assigned before a click.
        /// </summary>
        private RecentlyFileItem item = null;
        private DlgRecentlyFile dlgRecentlyFile = null;
        /// <summary>
        /// Cached path of the entry, compared against the switched-to file in
        /// Instance_OnFileSwitchCompeleted.
        /// </summary>
        private string filePath = string.Empty;

        protected override void OnEnter()
        {
            base.OnEnter();
            // Marks the dialog to close on its own, in addition to the explicit Close call each
            // handler makes.
            IsAutoClose = true;
            Transform transform = this.transform;
            // Each button is found at "BtnX" and its label at "BtnX/Text"; if the prefab hierarchy
            // is renamed these lookups and the AddListener calls after them fail.
            recentlyFileOpenNewFile = transform.FindDeepChildComponent<Button>("BtnOpenPPT");
            txtOpenNewFile = transform.FindDeepChildComponent<Text>("BtnOpenPPT/Text");
            recentlyFileOpenNewFile.onClick.AddListener(OpenNewFile);
            recentlyFilePlay = transform.FindDeepChildComponent<Button>("BtnPlayPPt");
            txtPlay = transform.FindDeepChildComponent<Text>("BtnPlayPPt/Text");
            recentlyFilePlay.onClick.AddListener(FilePlay);
            recentlyFileFixedToTop = transform.FindDeepChildComponent<Button>("BtnFixedToTop");
            txtFixedToTop = transform.FindDeepChildComponent<Text>("BtnFixedToTop/Text");
            recentlyFileFixedToTop.onClick.AddListener(FixedToTop);
            recentlyFileCancelFixedToTop = transform.FindDeepChildComponent<Button>("BtnCancelFixedToTop");
            txtCancelFixedToTop = transform.FindDeepChildComponent<Text>("BtnCancelFixedToTop/Text");
            recentlyFileCancelFixedToTop.onClick.AddListener(CancelFixedToTop);
            recentlyFileLookBackupFiles = transform.FindDeepChildComponent<Button>("BtnLookBackupFiles");
            txtLookBackup = transform.FindDeepChildComponent<Text>("BtnLookBackupFiles/Text");
            recentlyFileLookBackupFiles.onClick.AddListener(LookBackupFiles);
            recentlyFileRecoverFile = transform.FindDeepChildComponent<Button>("BtnRecoverFile");
            txtRecoverFile = transform.FindDeepChildComponent<Text>("BtnRecoverFile/Text");
            recentlyFileRecoverFile.onClick.AddListener(RecoverFile);
            recentlyRemoveFromList = transform.FindDeepChildComponent<Button>("BtnRemoveFromList");
            txtRemoveFromList = transform.FindDeepChildComponent<Text>("BtnRemoveFromList/Text");
            recentlyRemoveFromList.onClick.AddListener(RemoveFromList);
            recentlyClearAllRecords = transform.FindDeepChildComponent<Button>("BtnClearAllRecords");
            txtClearAllRecords = transform.FindDeepChildComponent<Text>("BtnClearAllRecords/Text");
            recentlyClearAllRecords.onClick.AddListener(ClearAllRecords);
            recentlyClearAllUselessRecords = transform.FindDeepChildComponent<Button>("BtnClearAllUselessRecords");
            txtClearAllUselessRecords = transform.FindDeepChildComponent<Text>("BtnClearAllUselessRecords/Text");
            recentlyClearAllUselessRecords.onClick.AddListener(ClearAllUselessRecords);
            recentlyOpenFilePath = transform.FindDeepChildComponent<Button>("BtnOpenFilePath");
            txtOpenFilePath = transform.FindDeepChildComponent<Text>("BtnOpenFilePath/Text");
            recentlyOpenFilePath.onClick.AddListener(OpenFilePath);

            tipPanel = transform.FindDeepChildComponent<Transform>("TipPanel");
            txtTip = transform.FindDeepChildComponent<Text>("TipPanel/Text");


            dlgRecentlyFile = UIManager.Instance.GetExistDlg<DlgRecentlyFile>();

            // Runs last because it writes into the Text components found above.
            InitLanguage();
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        /// <summary>
        /// For each button: set the localized label, add a hover tip carrying the full string if
        /// the label exceeds 116, then truncate it with an ellipsis to 116. The length check must
        /// come before SetTextWithEllipsis so it measures the untruncated text.
        /// </summary>
        private void InitLanguage()
        {
            txtOpenNewFile.text = MultiLanguageDef.DlgRecentlyFile_OpenFile;
            if (txtOpenNewFile.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyFileOpenNewFile.gameObject, MultiLanguageDef.DlgRecentlyFile_OpenFile, TextAnchor.MiddleLeft, true);
            }
            txtOpenNewFile.SetTextWithEllipsis(116);

            txtPlay.text = MultiLanguageDef.DlgRecentlyFile_Play;
            if (txtPlay.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyFilePlay.gameObject, MultiLanguageDef.DlgRecentlyFile_Play, TextAnchor.MiddleLeft, true);
            }
            txtPlay.SetTextWithEllipsis(116);

            txtFixedToTop.text = MultiLanguageDef.DlgRecentlyFile_FixedList;
            if (txtFixedToTop.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyFileFixedToTop.gameObject, MultiLanguageDef.DlgRecentlyFile_FixedList, TextAnchor.MiddleLeft, true);
            }
            txtFixedToTop.SetTextWithEllipsis(116);

            txtCancelFixedToTop.text = MultiLanguageDef.DlgRecentlyFile_FromListCancleFixed;
            if (txtCancelFixedToTop.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyFileCancelFixedToTop.gameObject, MultiLanguageDef.DlgRecentlyFile_FromListCancleFixed, TextAnchor.MiddleLeft, true);
            }
            txtCancelFixedToTop.SetTextWithEllipsis(116);

            txtOpenFilePath.text = MultiLanguageDef.DlgRecentlyFile_OpenFileWhereIs;
            if (txtOpenFilePath.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyOpenFilePath.gameObject, MultiLanguageDef.DlgRecentlyFile_OpenFileWhereIs, TextAnchor.MiddleLeft, true);
            }
            txtOpenFilePath.SetTextWithEllipsis(116);

            txtLookBackup.text = MultiLanguageDef.DlgRecentlyFile_CheckBackup;
            if (txtLookBackup.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyFileLookBackupFiles.gameObject, MultiLanguageDef.DlgRecentlyFile_CheckBackup, TextAnchor.MiddleLeft, true);
            }
            txtLookBackup.SetTextWithEllipsis(116);

            txtRecoverFile.text = MultiLanguageDef.DlgRecentlyFile_RestoreFile;
            if (txtRecoverFile.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyFileRecoverFile.gameObject, MultiLanguageDef.DlgRecentlyFile_RestoreFile, TextAnchor.MiddleLeft, true);
            }
            txtRecoverFile.SetTextWithEllipsis(116);

            txtRemoveFromList.text = MultiLanguageDef.DlgRecentlyFile_FromListDelete;
            if (txtRemoveFromList.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyRemoveFromList.gameObject, MultiLanguageDef.DlgRecentlyFile_FromListDelete, TextAnchor.MiddleLeft, true);
            }
            txtRemoveFromList.SetTextWithEllipsis(116);

            txtClearAllRecords.text = MultiLanguageDef.DlgRecentlyFile_ClearRecord;
            if (txtClearAllRecords.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyClearAllRecords.gameObject, MultiLanguageDef.DlgRecentlyFile_ClearRecord, TextAnchor.MiddleLeft, true);
            }
            txtClearAllRecords.SetTextWithEllipsis(116);

            txtClearAllUselessRecords.text = MultiLanguageDef.DlgRecentlyFile_ClearAllfailure;
            if (txtClearAllUselessRecords.OutLength(116))
            {
                MouseHoverTip.AddMouseHoverTip(recentlyClearAllUselessRecords.gameObject, MultiLanguageDef.DlgRecentlyFile_ClearAllfailure, TextAnchor.MiddleLeft, true);
            }
            txtClearAllUselessRecords.SetTextWithEllipsis(116);
        }

        private void OpenNewFile()
        {
            // The statistic and the Close below run even when there is no file info, so the menu
            // always closes after a click.
            if (item.currentFileInfo != null)
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().OpenRecentlyFile(item.currentFileInfo.FilePath);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_OpenFile]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Same shape as OpenNewFile, but asks the manager to play the file at the item's path
        /// instead of opening it.
        /// </summary>
        private void FilePlay()
        {
            if (item.currentFileInfo != null)
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().FilePlay(item.currentFileInfo.FilePath);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_Play]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Attaches enter/exit handlers to target so hovering shows tipPanel with content and
        /// leaving hides it.
        /// </summary>
        private void ShowBtnTip(Transform target, string content)
        {
            UIEventListen.Get(target?.gameObject).onEnter = (data) =>
            {

                RectTransform rect = target as RectTransform;
                // Forces a layout pass so the width and height read next reflect the current
                // content rather than a stale size.
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
                float width = rect.rect.width;
                float height = rect.rect.height;

                Vector3 tipPosition = Input.mousePosition;
                var pos = tipPanel as RectTransform;
                // X comes from the screen mouse position, rounded then shifted left by 340; for a
                // mouse x of 812.4 this gives 812 - 340 = 472.
                tipPosition.x = Mathf.RoundToInt(tipPosition.x) - 340;
                // Y comes from the target's own local rect, not the mouse. For a centre-pivot rect
                // 40 high, rect.y is -20, so y = -20 + 40 - 180 = -160. The result is then applied
                // as the panel's anchoredPosition3D.
                tipPosition.y = rect.rect.y + height - 180;
                pos.anchoredPosition3D = tipPosition;

                txtTip.text = content;
                tipPanel?.gameObject.SetActive(true);
            };
            UIEventListen.Get(target?.gameObject).onExit = (data) =>
            {
                tipPanel?.gameObject.SetActive(false);
            };
        }

        /// <summary>
        /// Sets both the item's display flag and the file info's IsPinned so the row and the stored
        /// record agree. A null item skips this, but the refresh, statistic and close still happen.
        /// </summary>
        private void FixedToTop()
        {
            if (item != null)
            {
                item.isSetTop = true;
                item.currentFileInfo.IsPinned = true;
            }
            if (RefreshRecenetlyFile != null)
            {
                RefreshRecenetlyFile();
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_FixedToList]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Mirror of FixedToTop: clears both pin flags, asks for a refresh and logs the cancel-pin
        /// event.
        /// </summary>
        private void CancelFixedToTop()
        {
            if (item != null)
            {
                item.isSetTop = false;
                item.currentFileInfo.IsPinned = false;
            }
            if (RefreshRecenetlyFile != null)
            {
                RefreshRecenetlyFile();
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_CancleFixed]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Backups are looked up by FileId rather than path, so this works for entries whose file
        /// can no longer be reached.
        /// </summary>
        private void LookBackupFiles()
        {
            if (item.currentFileInfo != null)
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().OpenDlgAutoBackup(item.currentFileInfo.FileId);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_CheckBackup]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Restores by FileId through the manager; like the other handlers it closes the menu
        /// whether or not file info was present.
        /// </summary>
        private void RecoverFile()
        {
            if (item.currentFileInfo != null)
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().RestoreFile(item.currentFileInfo.FileId);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_Restore]);
            UIManager.Instance.Close(this);
        }

        private void RemoveFromList()
        {
            // Unlike the open, play, backup and restore handlers, this passes currentFileInfo
            // without checking it for null.
            DependencyInjection.Container.Resolve<RecentlyFileManager>().Remove(item.currentFileInfo);
            if (RefreshRecenetlyFile != null)
            {
                RefreshRecenetlyFile();
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_DeleteFromList]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Removes every record regardless of the selected item, then refreshes the list.
        /// </summary>
        private void ClearAllRecords()
        {
            DependencyInjection.Container.Resolve<RecentlyFileManager>().RemoveAll();
            if (RefreshRecenetlyFile != null)
            {
                RefreshRecenetlyFile();
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_ClearAllRecord]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Asks the manager to drop the records it treats as failures, which is the same condition
        /// ExistFailure reports in SwitchType.
        /// </summary>
        private void ClearAllUselessRecords()
        {
            DependencyInjection.Container.Resolve<RecentlyFileManager>().RemoveFailures();
            if (RefreshRecenetlyFile != null)
            {
                RefreshRecenetlyFile();
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_ClearAllUselessRecords]);
            UIManager.Instance.Close(this);
        }

        private void OpenFilePath()
        {
            // Path.GetDirectoryName strips the file name; for "C:\Docs\talk.pptx" it yields
            // "C:\Docs", which is handed to Process.Start so the operating system opens that
            // folder.
            string name = item.currentFileInfo.FilePath;
            string directoryName = Path.GetDirectoryName(name);
            Process.Start(directoryName);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_OpenFileWhereIs]);
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Only stores the value; it does not call SwitchType, and the next GetItemFromList
        /// replaces it.
        /// </summary>
        public void SetCurrentRecenetlyFileType(CurrentRecenetlyFileType currentType)
        {
            currentRecenetlyFileType = currentType;
        }

        /// <summary>
        /// Stores the entry, caches its flags and hides its hover tips, then chooses the menu
        /// layout. Unreachable with a backup gives UselessRecords; unreachable without one gives
        /// UselessBackups; reachable and pinned gives HasUselessRecords; reachable and unpinned
        /// gives NoUselessRecords.
        /// </summary>
        public void GetItemFromList(RecentlyFileItem recentlyFileItem)
        {
            item = recentlyFileItem;
            if (recentlyFileItem != null)
            {
                isTop = item.currentFileInfo.IsPinned;
                isUseless = !item.currentFileInfo.IsReachable;
                filePath = item.currentFileInfo.FilePath;
                recentlyFileItem.HideTips();
            }
            if (isUseless)
            {
                currentRecenetlyFileType = CurrentRecenetlyFileType.UselessRecords;
                // The backup query dereferences item, so an unreachable state here always comes
                // from a non-null item in this call or a previous one.
                if (!DependencyInjection.Container.Resolve<RecentlyFileManager>().IsBackup(item.currentFileInfo.FileId))
                {
                    currentRecenetlyFileType = CurrentRecenetlyFileType.UselessBackups;
                }
            }
            else
            {
                if (isTop)
                {
                    currentRecenetlyFileType = CurrentRecenetlyFileType.HasUselessRecords;
                }
                else
                {
                    currentRecenetlyFileType = CurrentRecenetlyFileType.NoUselessRecords;
                }
            }
            // SwitchType only deactivates buttons, so the layout depends on every button starting
            // active when this runs.
            SwitchType();
        }

        /// <summary>
        /// When the file that was switched to has the same path as this entry, playback is started
        /// from the current page.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (e.CurrentFile != null)
            {
                if (e.CurrentFile.FilePath == filePath)
                {
                    PlaySwitch.Instance.PlayFromCurrentPage();
                }
            }
        }

        /// <summary>
        /// Only the Play state has an effect: it detaches both event handlers and closes the
        /// dialog.
        /// </summary>
        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    // Both handlers are removed before Close so this closed dialog no longer
                    // reacts to later file switches or state changes.
                    FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
                    PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Edit:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the chosen type to visible buttons. Example: a reachable pinned file is
        /// HasUselessRecords, so Pin is hidden and Unpin stays. Clear-useless stays only if the
        /// manager reports failures, and backup and recover are hidden.
        /// </summary>
        private void SwitchType()
        {
            switch (currentRecenetlyFileType)
            {
                case CurrentRecenetlyFileType.None:
                    break;
                // Reachable files show exactly one of pin or unpin, chosen by isTop, and never the
                // clear-useless, backup or recover buttons.
                case CurrentRecenetlyFileType.NoUselessRecords:
                    if (isTop)
                    {
                        recentlyFileFixedToTop.gameObject.SetActive(false);
                    }
                    else
                    {
                        recentlyFileCancelFixedToTop.gameObject.SetActive(false);
                    }
                    recentlyClearAllUselessRecords.gameObject.SetActive(false);
                    recentlyFileLookBackupFiles.gameObject.SetActive(false);
                    recentlyFileRecoverFile.gameObject.SetActive(false);
                    break;
                // Differs from NoUselessRecords only in keeping clear-useless visible when failed
                // records exist.
                case CurrentRecenetlyFileType.HasUselessRecords:
                    if (isTop)
                    {
                        recentlyFileFixedToTop.gameObject.SetActive(false);
                    }
                    else
                    {
                        recentlyFileCancelFixedToTop.gameObject.SetActive(false);
                    }
                    if (!DependencyInjection.Container.Resolve<RecentlyFileManager>().ExistFailure())
                    {
                        recentlyClearAllUselessRecords.gameObject.SetActive(false);
                    }
                    recentlyFileLookBackupFiles.gameObject.SetActive(false);
                    recentlyFileRecoverFile.gameObject.SetActive(false);
                    break;
                // Unreachable entries lose open, play, pin and unpin; backup, restore, remove,
                // clear and open-folder remain.
                case CurrentRecenetlyFileType.UselessRecords:
                    recentlyFileOpenNewFile.gameObject.SetActive(false);
                    recentlyFilePlay.gameObject.SetActive(false);
                    recentlyFileFixedToTop.gameObject.SetActive(false);
                    recentlyFileCancelFixedToTop.gameObject.SetActive(false);
                    break;
                // As UselessRecords, but backup and restore are also hidden because
                // GetItemFromList found no backup for this file.
                case CurrentRecenetlyFileType.UselessBackups:
                    recentlyFileOpenNewFile.gameObject.SetActive(false);
                    recentlyFilePlay.gameObject.SetActive(false);
                    recentlyFileFixedToTop.gameObject.SetActive(false);
                    recentlyFileCancelFixedToTop.gameObject.SetActive(false);
                    recentlyFileLookBackupFiles.gameObject.SetActive(false);
                    recentlyFileRecoverFile.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }
    }
}
