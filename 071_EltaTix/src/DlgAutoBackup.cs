/*
 * Runs the auto-backup dialog, which shows backup records from SqliteManager either as a list of
 * checkable rows or as a detail view with page thumbnails, and lets the user restore, delete and
 * search them or change the backup settings. OnEnter binds the prefab fields, wires the buttons,
 * builds the search widget and the fitters, and defaults to list mode with AUTO_BACKUP. Init then
 * copies BackupSystem.AutoBackupConfig into the settings panel and calls OnBackupLoadData.
 * OnBackupLoadData refreshes the dialog by destroying the generated items and rebuilding them for
 * the current mode, backup type and keyword. Deletes and restores go through BackupSystem,
 * SqliteManager and the file system, then trigger a reload, and OnExit destroys the items and
 * undoes OnEnter's registrations.
 */
using System; 
using System.Collections.Generic;
using System.IO;
using Autofac;
using LitJson;
using PriviZo.Statistic;
using PriviZo.UIFitter;
using ND3DPPTCommon.Extension;
using GalroRo;
using SylaTec;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Names the asset bundle and prefab the dialog is built from; the sprites and the row, detail
    /// and thumbnail prefabs loaded later come from the same bundle path.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgautobackup.ab", ResName = "DlgAutoBackup.prefab")]
    public class DlgAutoBackup : DlgModelBase
    {
        /// <summary>
        /// Selects the content view under the tag panel. _curBackupModule is only ever set to the
        /// list or detail value, and the settings panel is opened by toggling objects directly, so
        /// leaving settings can return to whichever of the two was active.
        /// </summary>
        private enum BackupModuleEnum
        {
            Backup_module_list = 0, //列表模式
            Backup_module_detail = 1, //详情模式
            Backup_module_setting = 2, //备份设置
        }

        /// <summary>
        /// Chooses the query OnBackupLoadData runs: AUTO_BACKUP searches backups by _keyword,
        /// RECENTLY_FILE loads the backups recorded for _backupFileId. OnEnter sets AUTO_BACKUP,
        /// and SetBackupType can change it before Init.
        /// </summary>
        public enum BackupType
        {
            RECENTLY_FILE = 0, //最近使用
            AUTO_BACKUP = 1, //备份设置
        }
        
        

        //备份启用状态
        private bool _isBackupSysEnable = false;

        //全选勾选状态
        private bool _isFullSelectEnable = false;

        /// <summary>
        /// Every TransformBind field stays null until UiBind.AutoSetField in OnEnter resolves its
        /// path under the dialog's transform, so none of them may be used before that call.
        /// </summary>
        [TransformBind("ShowPanel")] private RectTransform _showRect;

        [TransformBind("ShowPanel/TopPanel", typeof(Transform))] private Transform _topPanel;

        [TransformBind("ShowPanel/TopPanel/TxtTitle")]
        private Text _txtTopTitle;

        [TransformBind("ShowPanel/TopPanel/BtnClose")]
        private Button _btnTopClose;

        [TransformBind("ShowPanel/ContentPanel", typeof(Transform))]
        private Transform _contentPanel;

        [TransformBind("ShowPanel/ContentPanel/TagPanel", typeof(Transform))]
        private Transform _tagPanel;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnListModule")]
        private Button _btnListModule;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnListModule/Text")]
        private Text _txtListModule;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnListModule/ListSelect")]
        private Image _iconListModule;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnListModule/ListIcon")]
        private Image _iconList;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnDetailModule")]
        private Button _btnDetailModule;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnDetailModule/Text")]
        private Text _txtDetailModule;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnDetailModule/DetailIcon")]
        private Image _iconDetail;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnDetailModule/DetailSelect")]
        private Image _iconDetailModule;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/SearchPanel", typeof(Transform))]
        private Transform _searchPanel;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnSetting")]
        private Button _btnSetting;

        [TransformBind("ShowPanel/ContentPanel/TagPanel/BtnSetting/Text")]
        private Text _txtSetting;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel", typeof(Transform))]
        private Transform _listViewPanel;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListTopPanel/TxtFileName")]
        private Text _txtListFileName;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListTopPanel/TxtFileSize")]
        private Text _txtListFileSize;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListTopPanel/TxtTime")]
        private Text _txtListFileTime;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListTopPanel/TxtOperate")]
        private Text _txtListFileOperate;

        /// <summary>
        /// Parent of the instantiated list rows; ClearBackupLists destroys all of its children, and
        /// OnListWindowSizeChangedEvent widens the GridLayoutGroups found beneath it.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListDataPanel/Scroll View/Viewport/Content")]
        private Transform _listDataContent;
        
        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListDataPanel/Loading")]
        private RectTransform _listLoading;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/LineImage")]
        private Transform _listLineImage;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/EmptyIcon")]
        private Transform _listEmpty;

        /// <summary>
        /// Link text shown when the list is empty; OnEnter hooks its href clicks, and those of the
        /// detail empty text, to OnBackupSettingLinkClick, which opens the settings panel.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/EmptyIcon/BackupText")]
        private LinkImageText _listEmptyText;

        
        /// <summary>
        /// Checkbox image on the select-all button; OnFullNoSelect swaps it between the select and
        /// no-select sprites to mirror _isFullSelectEnable.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel/BtnSelected/Image")]
        private Image _listFullSelect;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel")]
        private Transform _listBottomPanel;
        
        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListTopPanel")]
        private Transform _listTopPanel;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListDataPanel")]
        private Transform _listDataPanel;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel/BtnSelected")]
        private Button _btnFullSelect;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel/BtnSelected/Text")]
        private Text _txtlistFullSelect;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel/BtnRestore")]
        private Button _btnlistRestore;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel/BtnRestore/Text")]
        private Text _txtlistRestore;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel/BtnDelete")]
        private Button _btnlistDelete;

        [TransformBind("ShowPanel/ContentPanel/ListViewPanel/ListBottomPanel/BtnDelete/Text")]
        private Text _txtlistDelete;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel", typeof(Transform))]
        private Transform _detailViewPanel;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/EmptyIcon", typeof(Transform))]
        private Transform _dlEmptyPanel;
        
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/EmptyIcon/BackupText")]
        private LinkImageText _dlEmptyText;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel", typeof(Transform))]
        private Transform _dlRightPanel;
        
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/LeftDataPanel", typeof(Transform))]
        private Transform _dlLeftPanel;

        /// <summary>
        /// Parent of the detail-mode items on the left; ClearBackupDetails destroys its children on
        /// every reload.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/LeftDataPanel/Scroll View/Viewport/Content")]
        private Transform _detailLeftContent;
        
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/LeftDataPanel/Loading")]
        private RectTransform _detailLoading;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/ImagePanel/ImageView")]
        private RawImage _detailImageView;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/ImagePanel/ImageScroll")]
        private Transform _detailImageScroll;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/ImagePanel/ImageScroll/Scroll View")]
        private ScrollRect _scrollRect;

        /// <summary>
        /// Content of the thumbnail strip; ScrollWith and ScrollToItem move it by changing its
        /// anchoredPosition.x, which stays at 0 or below.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/ImagePanel/ImageScroll/Scroll View/Viewport/Content")]
        private RectTransform _thumListTr;

        /// <summary>
        /// Bound to the same Content object as _thumListTr; each thumbnail toggle joins this group,
        /// so only one page is switched on at a time and that page drives the large preview.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/ImagePanel/ImageScroll/Scroll View/Viewport/Content")]
        private ToggleGroup _toggleGroup;

        /// <summary>
        /// Arrow buttons for the thumbnail strip; OnScrollValueChanged enables or disables them
        /// from the strip's width and scroll position.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/ImagePanel/ImageScroll/MoveLeftBtn")]
        private Button _moveLeftBtn;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/ImagePanel/ImageScroll/MoveRightBtn")]
        private Button _moveRightBtn;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/NamePanel/TxtFileName")]
        private Text _txtDetailFileName;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/NamePanel/TipFileName")]
        private Text _txtDetailTipFileName;
        
        //文件名tip区域
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/NamePanel/TipPanel")]
        private Transform _namePanelTip;
        
        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/NamePanel/TipPanel/Text")]
        private Text _txtNamePanelTip;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/SizePanel/TxtFileSize")]
        private Text _txtDetailFileSize;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/SizePanel/TipFileSize")]
        private Text _txtDetailTipFileSize;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/TimePanel/TxtFileTime")]
        private Text _txtDetailFileTime;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/TimePanel/TipFileTime")]
        private Text _txtDetailTipFileTime;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/ThemePanel/TxtTheme")]
        private Text _txtDetailTheme;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/ThemePanel/TipTheme")]
        private Text _txtDetailTipTheme;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/PagePanel/TxtPageNum")]
        private Text _txtDetailPageNum;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/BtnPanel")]
        private Transform _btnPanel;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/Panel/PagePanel/TipPageNum")]
        private Text _txtDetailTipPageNum;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/BtnPanel/BtnDelete")]
        private Button _btnDetailDelete;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/BtnPanel/BtnDelete/Text")]
        private Text _txtDetailDelete;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/BtnPanel/BtnRestroe")]
        private Button _btnDetailRestore;

        [TransformBind("ShowPanel/ContentPanel/DetailViewPanel/RightDataPanel/DataPanel/BtnPanel/BtnRestroe/Text")]
        private Text _txtDetailRestore;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel", typeof(Transform))]
        private Transform _settingPanel;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupPanel/BtnSelect")]
        private Button _btnSettingSelect;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupPanel/TxtTop")]
        private Text _txtSettingTop;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupPanel/TxtStart")]
        private Text _txtSettingStart;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupPanel/TxtDetail")]
        private Text _txtSettingDetail;

        /// <summary>
        /// Backup interval in whole minutes; OnInputSettingChanged checks each edit against
        /// SETTING_MIN_TIME..SETTING_MAX_TIME and stores valid values in seconds.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupTimePanel/InputField")]
        private InputField _ifSetting;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupTimePanel/InputField/Text")]
        private Text _txtSettingInput;

        /// <summary>
        /// Shown while the interval entered is out of range, hidden again as soon as a valid value
        /// is typed.
        /// </summary>
        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupTimePanel/TipPanel")]
        private Transform _tipPanelSetting;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupTimePanel/TxtTop")]
        private Text _txtTimeSettingTop;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupTimePanel/TxtTitle")]
        private Text _txtTimeSettingTitle;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupTimePanel/Text")]
        private Text _txtTimeSettingMinuter;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/BackupTimePanel/TipPanel/Text")]
        private Text _txtTipNum;


        [TransformBind("ShowPanel/ContentPanel/SettingPanel/Panel/BtnBack")]
        private Button _btnSettingBack;

        [TransformBind("ShowPanel/ContentPanel/SettingPanel/Panel/BtnBack/Text")]
        private Text _txtSettingBack;

        /// <summary>
        /// Sprites loaded from the bundle in OnEnter. The select and no-select pair serves both the
        /// enable-backup checkbox and the select-all checkbox, while the list and detail pairs mark
        /// which mode tab is active.
        /// </summary>
        private Sprite _settingSelectIcon;
        private Sprite _settingNoSelectIcon;
        private Sprite _listSelected;
        private Sprite _listNoSelect;
        private Sprite _detailSelected;
        private Sprite _detailNoSelect;

        /// <summary>
        /// One wrapper per list row, in query order; every OnBackupLoadData rebuilds it, and the
        /// batch actions scan it for isSelected.
        /// </summary>
        private List<BackupListItem> _backupLists = new List<BackupListItem>();
        /// <summary>
        /// Scratch list refilled by SelectBackupCount; only its Count feeds the restore limit
        /// check.
        /// </summary>
        private List<BackupListItem> _backupSelectLists = new List<BackupListItem>();
        /// <summary>
        /// Detail-mode items of the last load; when results exist, the first entry is selected and
        /// shown automatically.
        /// </summary>
        private List<BackupDetailItem> _backupDetails = new List<BackupDetailItem>();


        /// <summary>
        /// Inclusive bounds of the backup interval in minutes, used by IsValid: 20 and 120 pass, 19
        /// and 121 fail.
        /// </summary>
        private static int SETTING_MIN_TIME = 20;
        private static int SETTING_MAX_TIME = 120;
        /// <summary>
        /// Upper limit on open files after a batch restore, counted as the local files already open
        /// plus the selected backups.
        /// </summary>
        private static int SELECT_RESTORE_MAX_NUM = 3;
        /// <summary>
        /// Initial empty-state texts; OnBackupLoadData overwrites both with localized strings
        /// before it displays either one.
        /// </summary>
        private static string _listEmptyStr = "<size=14><color=#ffffff>没有搜索到备份文件，通过 <a href=refresh 7ecef4>备份设置</a> 开启文件备份</color></size>";
        private static string _listSearchEmptyStr = "没有搜索到相关的备份文件";

        /// <summary>
        /// Builds the dialog once the prefab exists. AutoSetField has to run first because every
        /// later step dereferences bound fields. The content panel's vertical fitter and the list
        /// data panel's horizontal fitter are collected in _fitterGroup, which is registered with
        /// UIFitterGroupManager at the end and removed in OnExit.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            UiBind.AutoSetField(this, this.transform);

            this._showRect.AddComponent<UIMiddleCenterAdapter>();

            // The group is created before any fitter is added to it, and it is handed to
            // UIFitterGroupManager only after both fitters are in place.
            this._fitterGroup = this._showRect.AddComponent<UIFitterGroup>();
            var contentVerticalFitter = this._contentPanel.AddComponent<UIVerticalFitter>(); //在外部按照高度适配，在内部按照宽高适配
            contentVerticalFitter.Layer = 1;
            contentVerticalFitter.Order = 1;
            this._fitterGroup.AddVerticalFitter(contentVerticalFitter);

            // Handlers are attached with null-conditional calls, so a button whose path did not
            // bind simply gets no listener.
            _btnTopClose?.onClick.AddListener(OnTopCloseClick);
            _btnSetting?.onClick.AddListener(OnSettingClick);
            _btnListModule?.onClick.AddListener(OnListModuleClick);
            _btnlistDelete?.onClick.AddListener(OnListDeleteClick);
            _btnlistRestore?.onClick.AddListener(OnListRestoreClick);
            _btnFullSelect?.onClick.AddListener(OnFullSelectClick);

            _btnDetailModule?.onClick.AddListener(OnDetailModuleClick);
            _btnDetailDelete?.onClick.AddListener(OnDetailDeleteClick);
            _btnDetailRestore?.onClick.AddListener(OnDetailRestoreClick);
            _btnSettingBack?.onClick.AddListener(OnSettingBackClick);

            _ifSetting?.onValueChanged.AddListener(OnInputSettingChanged);
            _btnSettingSelect?.onClick.AddListener(OnSettingSelectClick);

            _moveLeftBtn.onClick.AddListener(OnLeftScrollBtnClick);
            _moveRightBtn.onClick.AddListener(OnRightScrollBtnClick);
            _scrollRect?.onValueChanged.AddListener(OnScrollValueChanged);



            if (this._listEmptyText)
            {
                this._listEmptyText.onHrefClick.AddListener(this.OnBackupSettingLinkClick);
            }
            if (this._dlEmptyText)
            {
                this._dlEmptyText.onHrefClick.AddListener(this.OnBackupSettingLinkClick);
            }
            // The search widget is a separate prefab instantiated under _searchPanel; its search
            // and clear callbacks update _keyword. Its source starts as AUTO_BACKUP, and Init
            // switches it when the dialog is in RECENTLY_FILE mode.
            GameObject searchWidgetTemplate = RCUtil.LoadAsset<GameObject>("SearchWidget.prefab");
            GameObject searchWidget = GameObject.Instantiate(searchWidgetTemplate);
            this._searchWidget = searchWidget.AddComponent<SearchWidget>();
            this._searchWidget.transform.SetParent(_searchPanel, false);
            this._searchWidget.onSearch = this.OnBackupSearch;
            this._searchWidget.onClear = this.OnClearSearchResult;
            this._searchWidget.ShowIcon(false);
            this._searchWidget.SetSearchSource(SearchWidget.SearchSource.AUTO_BACKUP);
            
            // Each horizontal fit of the list data area reports the old and new width to
            // OnListWindowSizeChangedEvent, which widens the rows by the difference.
            var listHorFitter = _listDataPanel?.AddComponent<UIHorizontalFitter>(); //在内部按照宽适配
            listHorFitter.Layer = 1;
            listHorFitter.Order = 1;
            listHorFitter.OnFitted += OnListWindowSizeChangedEvent;
            this._fitterGroup.AddHorizontalFitter(listHorFitter);
            
           

            // The dialog opens in list mode; each sprite name is built from a base name,
            // AddDirExtension and ".png" before loading from the bundle.
            this._curBackupModule = BackupModuleEnum.Backup_module_list;
            this._settingSelectIcon = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_selected" + ScreenResolutionHelper.AddDirExtension + ".png");
            this._settingNoSelectIcon = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_select_none" + ScreenResolutionHelper.AddDirExtension + ".png");
            this._listSelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_list_pre" + ScreenResolutionHelper.AddDirExtension + ".png");
            this._listNoSelect = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_list_nor" + ScreenResolutionHelper.AddDirExtension + ".png");
            this._detailSelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_detail_pre" + ScreenResolutionHelper.AddDirExtension + ".png");
            this._detailNoSelect = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "bp_detail_nor" + ScreenResolutionHelper.AddDirExtension + ".png");

            _backupType = BackupType.AUTO_BACKUP;

            UIFitterGroupManager.Instance.AddGroup(_fitterGroup);

            // The detail view starts hidden, the tabs get list styling, and the batch buttons stay
            // disabled until a row is selected.
            _detailViewPanel?.gameObject.SetActive(false);
            LoadModuleBtnStyle();
            ListBottonInteractable(false);

            // Captions are set now and again on every language change; OnExit removes this handler
            // so the dialog stops receiving updates after it closes.
            this.InitLanguage();
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += this.Instance_OnLanguageChanged;
        }


        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {
            this.InitLanguage();
        }

        /// <summary>
        /// Writes localized captions into every static label. Labels with a fixed slot are trimmed
        /// by SetTextWithEllipsis to a width (100 for the mode tabs, 66 for the settings tab and
        /// detail captions, 120 for the interval title) and end in "..." when they are longer.
        /// Detail captions get their ": " suffix before trimming, so the colon counts against that
        /// width.
        /// </summary>
        private void InitLanguage()
        {
            //顶部
            this._txtTopTitle.text = MultiLanguageDef.DlgAutoBackup_DocMachine;

            //标签页
            this._txtListModule.text = MultiLanguageDef.DlgAutoBackup_ListMode;
            TextExtension.SetTextWithEllipsis(this._txtListModule, 100, null, "...");
            this._txtDetailModule.text = MultiLanguageDef.DlgAutoBackup_DetailMode;
            TextExtension.SetTextWithEllipsis(this._txtDetailModule, 100, null, "...");
            this._txtSetting.text = MultiLanguageDef.DlgAutoBackup_Setting;
            TextExtension.SetTextWithEllipsis(this._txtSetting, 66, null, "...");

            //列表模式
            this._txtListFileName.text = MultiLanguageDef.DlgAutoBackup_FileName;
            this._txtListFileSize.text = MultiLanguageDef.DlgAutoBackup_FileSize;
            this._txtListFileTime.text = MultiLanguageDef.DlgAutoBackup_Time;
            this._txtListFileOperate.text = MultiLanguageDef.DlgAutoBackup_Operate;

            this._txtlistFullSelect.text = MultiLanguageDef.DlgAutoBackup_CheckAll;
            this._txtlistDelete.text = MultiLanguageDef.DlgAutoBackup_DeleteSelected;
            this._txtlistRestore.text = MultiLanguageDef.DlgAutoBackup_RestoreSelected;

            //详情备份
            this._txtDetailDelete.text = MultiLanguageDef.DlgAutoBackup_Delete;
            this._txtDetailRestore.text = MultiLanguageDef.DlgAutoBackup_Restore;
            this._txtDetailTipFileName.text = MultiLanguageDef.DlgAutoBackup_FileName + ": ";
            TextExtension.SetTextWithEllipsis(this._txtDetailTipFileName, 66, null, "...");
            this._txtDetailTipFileSize.text = MultiLanguageDef.DlgAutoBackup_FileSize + ": ";
            TextExtension.SetTextWithEllipsis(this._txtDetailTipFileSize, 66, null, "...");
            this._txtDetailTipFileTime.text = MultiLanguageDef.DlgAutoBackup_Time + ": ";
            TextExtension.SetTextWithEllipsis(this._txtDetailTipFileTime, 66, null, "...");
            this._txtDetailTipTheme.text = MultiLanguageDef.DlgAutoBackup_Theme + ": ";
            TextExtension.SetTextWithEllipsis(this._txtDetailTipTheme, 66, null, "...");
            this._txtDetailTipPageNum.text = MultiLanguageDef.DlgAutoBackup_PPTPage + ": ";
            TextExtension.SetTextWithEllipsis(this._txtDetailTipPageNum, 66, null, "...");

            //自动备份设置
            this._txtSettingTop.text = MultiLanguageDef.DlgAutoBackup_AutoBackupSettings;
            this._txtTimeSettingTop.text = MultiLanguageDef.DlgAutoBackup_BackupTimeSettings;
            this._txtSettingStart.text = MultiLanguageDef.DlgAutoBackup_EnableAutoBackup;
            this._txtSettingDetail.text = $"({MultiLanguageDef.DlgAutoBackup_Tip_EnableBackup})";
            this._txtTimeSettingTitle.text = MultiLanguageDef.DlgAutoBackup_BackupInterval;
            
            TextExtension.SetTextWithEllipsis(this._txtTimeSettingTitle, 120, null, "...");
            this._txtTimeSettingMinuter.text = MultiLanguageDef.DlgAutoBackup_Minutes;
            this._txtSettingBack.text = MultiLanguageDef.DlgAutoBackup_Back;
            this._txtTipNum.text = MultiLanguageDef.DlgAutoBackup_Tip_EnterNum;
        }

        //详情适配
        private void OnRightDetailWindowSizeChangedEvent(RectTransform.Axis axis, float curValue, float newValue)
        {
            if (axis == RectTransform.Axis.Horizontal)
            {
                var btnRect = _btnPanel.GetComponent<RectTransform>();
                btnRect.sizeDelta = new Vector2(newValue - curValue + btnRect.sizeDelta.x, btnRect.sizeDelta.y);
            }
        }

        private void OnLeftDetailWindowSizeChangedEvent(RectTransform.Axis axis, float curValue, float newValue)
        {
            if (axis == RectTransform.Axis.Horizontal)
            {
                var grids = _detailLeftContent.GetComponentsInChildren<GridLayoutGroup>();
                foreach (var grid in grids)
                {
                    grid.cellSize = new Vector2(newValue - curValue + grid.cellSize.x, grid.cellSize.y);
                    Debug.LogError(grid.cellSize.x);
                }
            }
        }


        /// <summary>
        /// Reacts only to width changes. The delta newValue - curValue is added to the cell width
        /// of every GridLayoutGroup under the list content and passed to each row's ZoomItem; a fit
        /// from 800 to 900, for example, widens the cells by 100. The delta is also kept in
        /// zoomDiffValue, so rows that OnAddListBackup builds later receive the same adjustment.
        /// </summary>
        private void OnListWindowSizeChangedEvent(RectTransform.Axis axis, float curValue, float newValue)
        {
            if (axis == RectTransform.Axis.Horizontal)
            {
                var grids = _listDataContent?.GetComponentsInChildren<GridLayoutGroup>();
                foreach (var grid in grids)
                {
                    grid.cellSize = new Vector2(newValue - curValue + grid.cellSize.x, grid.cellSize.y);
                    Debug.LogError(newValue - curValue);
                }

                zoomDiffValue = newValue - curValue;
                foreach (var model in _backupLists)
                {
                    model.ZoomItem(newValue - curValue);
                }
            }
        }




        /// <summary>
        /// Init reads _backupType to choose the search source, and OnBackupLoadData reads it to
        /// choose the query, so the type has to be set before Init for the first load to use it.
        /// </summary>
        public void SetBackupType(BackupType backupType)
        {
            _backupType = backupType;
        }

        /// <summary>
        /// Handler for the empty-state links. It ignores the href argument and swaps the tag, list
        /// and detail panels for the settings panel, like OnSettingClick but without a statistics
        /// event.
        /// </summary>
        private void OnBackupSettingLinkClick(string arg0)
        {
            _tagPanel?.gameObject.SetActive(false);
            _listViewPanel?.gameObject.SetActive(false);
            _detailViewPanel?.gameObject.SetActive(false);
            _settingPanel?.gameObject.SetActive(true);
        }

        /// <summary>
        /// SelectedItem(true) is true when no row is selected, and then only a toast appears.
        /// Otherwise the open local files plus the selected backups must not exceed
        /// SELECT_RESTORE_MAX_NUM: with one file open, two selections give 3 and proceed, while
        /// three give 4 and are refused. On success the BackupSystem open list is cleared once,
        /// then each selected row's path is added and opened in list order.
        /// </summary>
        private void OnListRestoreClick()
        {
            if (SelectedItem(true))
            {
                DlgToast.ShowToast(MultiLanguageDef.DlgAutoBackup_Tip_NoFileSelected);
            }
            else
            {
                var localFileCount = GalroRo.FileManager.Instance.FileCount; // 获取本地文件数量
                var selectBackupCount = SelectBackupCount(); //选中的备份文件数量
                selectBackupCount = localFileCount + selectBackupCount; //选中的备份文件 与 本地文件的和是否超出了限定
                if (selectBackupCount > SELECT_RESTORE_MAX_NUM)
                {
                    DlgToast.ShowToast(MultiLanguageDef.DlgAutoBackup_Tip_OpenMax);
                }
                else
                {
                    var backupSystem = DependencyInjection.Container.Resolve<EltaTix.BackupSystem>();
                    backupSystem.ClearFileOpens();
                    foreach (var item in _backupLists)
                    {
                        if (item.isSelected)
                        {
                            var dbPath = item.currentModel.filePath;
                            backupSystem.AddFileOpens(dbPath);
                            backupSystem.OpenBackupFile(dbPath);
                        }
                    }
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Batch_Restore]);//记录批量恢复统计  
                }
            }
        }

        /// <summary>
        /// Rebuilds _backupSelectLists from the rows whose isSelected is set and returns its size,
        /// which is 0 when no row is selected or there are no rows.
        /// </summary>
        private int SelectBackupCount()
        {
            _backupSelectLists.Clear();
            foreach (var item in _backupLists)
            {
                if (!item.isSelected)
                    continue;
                _backupSelectLists.Add(item);
            }

            return _backupSelectLists.Count;
        }

        /// <summary>
        /// Nothing is deleted until the confirm box calls back. Then every selected row loses its
        /// backup record, its image records and the directory holding its file; afterwards the
        /// dialog reloads from the database and the select-all checkbox is set unchecked. Rows stay
        /// in _backupLists during the loop, and the reload rebuilds the list without them.
        /// </summary>
        private void OnListDeleteClick()
        {
            if (SelectedItem(true))
            {
                DlgToast.ShowToast(MultiLanguageDef.DlgAutoBackup_Tip_NoFileSelected);
            }
            else
            {
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Batch_delete]);//记录点击删除统计  
                var backupSystem = DependencyInjection.Container.Resolve<EltaTix.BackupSystem>();
                backupSystem.ShowDelBox(MultiLanguageDef.DlgAutoBackup_Tip_BatchDelete, MultiLanguageDef.DlgAutoBackup_Tip_DeleteSure, () => {
                    foreach (var item in _backupLists)
                    {
                        if (item.isSelected) {
                            SqliteManager.DeleteBackup(item.currentModel);
                            SqliteManager.DeleteBackupImage(item.currentModel);
                            var filePath = item.currentModel.filePath;
                            // The directory containing the backup file is removed recursively; if
                            // it is already gone, only the database records are deleted.
                            var dir = Path.GetDirectoryName(filePath);
                            if (Directory.Exists(dir))
                            {
                                FileIOHelper.DeleteDir(dir, true);
                            }
                        }
                    }

                    OnBackupLoadData();
                    this.OnFullNoSelect(true);
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Delete_Yes]);//记录批量删除统计  
                });
            }
        }

        /// <summary>
        /// Returns false as soon as a row's isSelected equals the argument, true otherwise. So
        /// SelectedItem(true) means no row is selected and SelectedItem(false) means every row is
        /// selected; with no rows, both calls return true.
        /// </summary>
        private bool SelectedItem(bool isSelected)
        {
            foreach (var item in _backupLists)
            {
                if (item.isSelected == isSelected)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Opens the backup shown in the detail panel through BackupSystem: the open list is
        /// cleared, this path is added and then opened. No file-count limit is checked on this
        /// path.
        /// </summary>
        private void OnDetailRestoreClick()
        {
            if (_currentDetailItem == null) return;
            var dbPath = _currentDetailItem.currentModel.filePath;
            var backupSystem = DependencyInjection.Container.Resolve<EltaTix.BackupSystem>();
            backupSystem.ClearFileOpens();
            backupSystem.AddFileOpens(dbPath);
            backupSystem.OpenBackupFile(dbPath);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Detail_Restore]);//记录详情恢复统计  

        }

        /// <summary>
        /// The actual deletion runs 0.2 seconds after confirmation through a UniRx timer, and it
        /// reads _currentDetailItem when the timer fires, not when the button is clicked. It
        /// removes the item from _backupDetails, deletes its records and its file's directory, then
        /// reloads, which in detail mode selects the first remaining backup.
        /// </summary>
        private void OnDetailDeleteClick()
        {
            if (_currentDetailItem == null || _backupDetails == null) return;
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Detail_delete]);//记录点击删除统计  
            var backupSystem = DependencyInjection.Container.Resolve<EltaTix.BackupSystem>();
            backupSystem.ShowDelBox(MultiLanguageDef.DlgAutoBackup_Tip_Delete, MultiLanguageDef.DlgAutoBackup_Tip_DeleteSure, 
                () => {
                    Observable.Timer(TimeSpan.FromSeconds(0.2))
                        .Subscribe(
                            _ => {
                                _backupDetails.Remove(_currentDetailItem);
                                SqliteManager.DeleteBackup(_currentDetailItem.currentModel);
                                SqliteManager.DeleteBackupImage(_currentDetailItem.currentModel);

                                var filePath = _currentDetailItem.currentModel.filePath;
                                var dir = Path.GetDirectoryName(filePath);
                                if (Directory.Exists(dir))
                                {
                                    FileIOHelper.DeleteDir(dir, true);
                                }

                                OnBackupLoadData();
                                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Delete_Yes]);//记录点击删除统计  
                            });
                });
        }

        /// <summary>
        /// Only clears the stored filter. The rows on screen stay until the next OnBackupLoadData,
        /// which then queries without a keyword.
        /// </summary>
        private void OnClearSearchResult()
        {
            _keyword = string.Empty;
        }

        /// <summary>
        /// The widget's second argument is not used; the keyword is stored and the current mode
        /// reloads filtered by it.
        /// </summary>
        private void OnBackupSearch(string keyword, bool arg2)
        {
            _keyword = keyword;
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Search]);//记录点击搜索统计  
            OnBackupLoadData();
        }

        /// <summary>
        /// OnFullNoSelect flips _isFullSelectEnable before the loop, so the loop applies the new
        /// state. From unchecked, every row becomes selected and the batch buttons are enabled;
        /// from checked, every row is cleared and the buttons are disabled.
        /// </summary>
        private void OnFullSelectClick()
        {
            OnFullNoSelect(_isFullSelectEnable);
            foreach (var item in _backupLists)
            {
                if (_isFullSelectEnable)
                {
                    item.Selected();
                }
                else
                {
                    item.UnSelected();
                }
            }

            ListBottonInteractable(_isFullSelectEnable);
            _backupSelectLists.Clear();
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Full_Selected]);//记录点击全选统计  

        }

        /// <summary>
        /// Puts the select-all checkbox in the state opposite to the argument. True shows the
        /// no-select sprite and clears _isFullSelectEnable; false shows the select sprite and sets
        /// it. Passing the current _isFullSelectEnable therefore toggles the checkbox.
        /// </summary>
        private void OnFullNoSelect(bool fullSelect)
        {
            if (_listFullSelect)
            {
                _listFullSelect.sprite = !fullSelect ? _settingSelectIcon : _settingNoSelectIcon;
            }

            _isFullSelectEnable = !fullSelect;
        }

        /// <summary>
        /// Copies the stored configuration into the settings panel and loads the data. The interval
        /// is stored in seconds and shown in whole minutes by integer division, so both 1800 and
        /// 1830 display as "30". fileId only matters for the RECENTLY_FILE query.
        /// </summary>
        public void Init(string fileId = "")
        {
            var backupSystem = DependencyInjection.Container.Resolve<EltaTix.BackupSystem>();
            var temp = backupSystem.AutoBackupConfig.autoBackupTimeInterval / 60;
            if (_ifSetting)
            {
                _ifSetting.text = Convert.ToString(temp);
            }
            
            var isSysEnable = backupSystem.AutoBackupConfig.isSysEnable;
            _isBackupSysEnable = isSysEnable;
            if (_btnSettingSelect)
            {
                _btnSettingSelect.image.sprite = isSysEnable ? _settingSelectIcon : _settingNoSelectIcon;
            }

            this._backupFileId = fileId;

            if (this._searchWidget != null && this._backupType == BackupType.RECENTLY_FILE)
            {
                this._searchWidget.SetSearchSource(SearchWidget.SearchSource.RECENTLY_FILE);
            }
            
            // 加载备份列表
            OnBackupLoadData();
        }



        /// <summary>
        /// Flips the enable flag and writes it straight to AutoBackupConfig.isSysEnable. The sprite
        /// is chosen from the state before the flip, so it ends up matching the new state.
        /// </summary>
        private void OnSettingSelectClick()
        {
            if (_btnSettingSelect)
            {
                _btnSettingSelect.image.sprite = !_isBackupSysEnable ? _settingSelectIcon : _settingNoSelectIcon;
            }

            _isBackupSysEnable = !_isBackupSysEnable;
            DependencyInjection.Container.Resolve<EltaTix.BackupSystem>().AutoBackupConfig.isSysEnable = _isBackupSysEnable;
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Setting_EnableBackup]);//记录启用自动备份统计  

        }

        private void OnInputSettingEndEdit(string arg0)
        {
            _tipPanelSetting?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs on every edit of the interval field. Empty text counts as SETTING_MIN_TIME, and
        /// non-numeric text clears the field and counts as 0. A valid value hides the tip and is
        /// stored in seconds, so "45" stores 2700. An invalid one such as "150" or "5" shows the
        /// tip and leaves the stored interval unchanged.
        /// </summary>
        private void OnInputSettingChanged(string arg0)
        {
            var minutes = SETTING_MIN_TIME;
            try
            {
                if (!string.IsNullOrEmpty(arg0))
                {
                    minutes = Convert.ToInt32(arg0);
                }
            }
            catch (FormatException e)
            {
                Console.WriteLine(e);
                _ifSetting.text = string.Empty;
                minutes = 0;
            }

            var bResult = IsValid(minutes);
            _tipPanelSetting?.gameObject.SetActive(!bResult);
            if (bResult)
            {
                DependencyInjection.Container.Resolve<EltaTix.BackupSystem>().AutoBackupConfig.autoBackupTimeInterval = minutes * 60;
            }
        }

        /// <summary>
        /// Leaves the settings panel for the list or detail view named by _curBackupModule, then
        /// InitInputSetting replaces an out-of-range interval in the field with SETTING_MIN_TIME.
        /// Nothing is reloaded, so the view still shows what was loaded before settings opened.
        /// </summary>
        private void OnSettingBackClick()
        {
            if (_curBackupModule == BackupModuleEnum.Backup_module_detail)
            {
                _detailViewPanel?.gameObject.SetActive(true);
                _listViewPanel?.gameObject.SetActive(false);
            }
            else if (_curBackupModule == BackupModuleEnum.Backup_module_list)
            {
                _detailViewPanel?.gameObject.SetActive(false);
                _listViewPanel?.gameObject.SetActive(true);
            }

            _tagPanel?.gameObject.SetActive(true);
            _settingPanel?.gameObject.SetActive(false);
            InitInputSetting();
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Setting_Back]);//记录点击返回统计  

            LogHelper.Log("OnSettingBackClick");
        }

        /// <summary>
        /// Switching mode restyles the tabs and reloads, because OnBackupLoadData builds objects
        /// only for the current mode.
        /// </summary>
        private void OnDetailModuleClick()
        {
            _curBackupModule = BackupModuleEnum.Backup_module_detail;
            LoadModuleBtnStyle();
            OnBackupLoadData();
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Detail_Module]);//记录点击详情备份页面统计  

        }

        private void OnListModuleClick()
        {
            _curBackupModule = BackupModuleEnum.Backup_module_list;
            LoadModuleBtnStyle();
            OnBackupLoadData();
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Module]);//记录点击列表备份页面统计  

        }

        /// <summary>
        /// Shows the panel for _curBackupModule and hides the other panel and the settings panel.
        /// The active tab gets its select indicator, its selected icon and one fixed text color;
        /// the other tab gets its plain icon and a second color.
        /// </summary>
        private void LoadModuleBtnStyle()
        {
            if (_curBackupModule == BackupModuleEnum.Backup_module_list)
            {
                _listViewPanel?.gameObject.SetActive(true);
                _detailViewPanel?.gameObject.SetActive(false);
                _settingPanel?.gameObject.SetActive(false);
                _iconDetailModule?.gameObject.SetActive(false);
                _iconListModule?.gameObject.SetActive(true);
                this._txtListModule.color = new Color32(0xf8,0xbb,0x43,0xff);
                this._txtDetailModule.color = new Color32(0xe8,0xf7,0xff,0xff);
                _iconDetail.sprite = _detailNoSelect;
                _iconList.sprite = _listSelected;
            }
            else
            {
                _listViewPanel?.gameObject.SetActive(false);
                _detailViewPanel?.gameObject.SetActive(true);
                _settingPanel?.gameObject.SetActive(false);
                _iconDetailModule?.gameObject.SetActive(true);
                _iconListModule?.gameObject.SetActive(false);
                this._txtListModule.color = new Color32(0xe8,0xf7,0xff,0xff);
                this._txtDetailModule.color = new Color32(0xf8,0xbb,0x43,0xff);
                _iconDetail.sprite = _detailSelected;
                _iconList.sprite = _listNoSelect;
            }

            _tagPanel?.gameObject.SetActive(true);
        }

        /// <summary>
        /// Replaces the tag, list and detail panels with the settings panel; _curBackupModule is
        /// left unchanged so OnSettingBackClick can return to the same view.
        /// </summary>
        private void OnSettingClick()
        {
            _tagPanel?.gameObject.SetActive(false);
            _listViewPanel?.gameObject.SetActive(false);
            _detailViewPanel?.gameObject.SetActive(false);
            _settingPanel?.gameObject.SetActive(true);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Setting]);//记录点击设置统计  
            LogHelper.Log("OnSettingClick");
        }

        /// <summary>
        /// Parses the field like OnInputSettingChanged, except that empty text counts as 0. Any
        /// value outside 20..120, such as empty, "abc", "7" or "300", is replaced by "20" in the
        /// field.
        /// </summary>
        private void InitInputSetting()
        {
            var minutes = 0;
            var text = _ifSetting.text;
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    minutes = Convert.ToInt32(text);
                }
            }
            catch (FormatException e)
            {
                Console.WriteLine(e);
                minutes = 0;
            }

            var bResult = IsValid(minutes);
            if (!bResult)
            {
                _ifSetting.text = Convert.ToString(SETTING_MIN_TIME);
            }
        }



        /// <summary>
        /// Destroys list rows, detail items and thumbnails, and resets both views to their
        /// non-empty layout. It then queries by _keyword for AUTO_BACKUP or by _backupFileId
        /// otherwise. With no results, the current mode shows its empty state; with results, items
        /// are built for the current mode only.
        /// </summary>
        public void OnBackupLoadData()
        {
            ClearBackupLists();
            ClearBackupDetails();
            ClearBackupThums();
            ListEmptyActive(true);
            DetailEmptyActive(true);
            List<BackupModel> backupModels = null;
            if (_backupType == BackupType.AUTO_BACKUP)
            {
                backupModels = SqliteManager.SelectBackupModel(_keyword);
            }
            else
            {
                backupModels = SqliteManager.SelectBackups(_backupFileId);
            }

            // No results and no keyword: the empty text points to the settings link, set in
            // whichever view is active.
            if ((backupModels == null || backupModels.Count <= 0) && string.IsNullOrEmpty(_keyword))
            {
                _listEmptyStr = MultiLanguageDef.DlgAutoBackup_Tip_NoSearchFromSettings;
                if (_curBackupModule == BackupModuleEnum.Backup_module_list)
                {
                    ListEmptyActive(false);
                    _listEmptyText.text = _listEmptyStr;
                }
                else
                {
                    _dlEmptyText.text = _listEmptyStr;
                    DetailEmptyActive(false);
                }
            }
            else if ((backupModels == null || backupModels.Count <= 0) && !string.IsNullOrEmpty(_keyword))
            {
                _listSearchEmptyStr = MultiLanguageDef.DlgAutoBackup_Tip_NoSearchFile;
                if (_curBackupModule == BackupModuleEnum.Backup_module_list)
                {
                    ListEmptyActive(false);
                    _listEmptyText.text = _listSearchEmptyStr;
                }
                else
                {
                    _dlEmptyText.text = _listSearchEmptyStr;
                    DetailEmptyActive(false);
                }
            }
            else if (_curBackupModule == BackupModuleEnum.Backup_module_detail)
            {
                OnAddDetailBackup(backupModels);
            }
            else
            {
                OnAddListBackup(backupModels);
            }
        }

        /// <summary>
        /// Enables or disables the batch restore and batch delete buttons together.
        /// </summary>
        private void ListBottonInteractable(bool isInteractable)
        {
            if (_btnlistRestore)
            {
                _btnlistRestore.interactable = isInteractable;
            }

            if (_btnlistDelete)
            {
                _btnlistDelete.interactable = isInteractable;
            }
        }

        /// <summary>
        /// True shows the header, rows and bottom bar and hides the divider and empty icon; false
        /// does the reverse, so passing false displays the empty state.
        /// </summary>
        private void ListEmptyActive(bool isActive)
        {
            _listBottomPanel?.gameObject.SetActive(isActive);
            _listDataPanel?.gameObject.SetActive(isActive);
            _listTopPanel?.gameObject.SetActive(isActive);
            _listLineImage?.gameObject.SetActive(!isActive);
            _listEmpty?.gameObject.SetActive(!isActive);
        }

        /// <summary>
        /// Same convention as ListEmptyActive: false hides both detail panels and shows the empty
        /// icon.
        /// </summary>
        private void DetailEmptyActive(bool isActive)
        {
            _dlLeftPanel?.gameObject.SetActive(isActive);
            _dlRightPanel?.gameObject.SetActive(isActive);
            _dlEmptyPanel?.gameObject.SetActive(!isActive);
        }

        /// <summary>
        /// Instantiates one row prefab per model under _listDataContent and applies the current
        /// zoomDiffValue so new rows match the last fitted width. Delete, restore and select
        /// buttons are wired to this dialog, and clicks on the row or its file name toggle
        /// selection through UIEventListenListItem. Each row is appended to _backupLists in query
        /// order.
        /// </summary>
        private void OnAddListBackup(List<BackupModel> backupModels)
        {
            foreach (var model in backupModels)
            {
                GameObject load = RCUtil.LoadAsset<GameObject>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "BackupListItem.prefab");
                GameObject backupItem = GameObject.Instantiate(load);
                backupItem.transform.SetParent(_listDataContent.transform, false);

                BackupListItem listItem = new BackupListItem(backupItem.transform);
                listItem.SetBackupModel(model);
                listItem.SetupHoverEvent(model);
                listItem.ZoomItem(zoomDiffValue);

                // Each lambda captures this iteration's listItem, so every button acts on its own
                // row.
                listItem.btnDelete.onClick.AddListener(() =>
                {
                    OnItemDelete(listItem);
                });

                listItem.btnRestore.onClick.AddListener(() =>
                {
                    OnItemRestore(listItem);
                });
                listItem.btnSelect.onClick.AddListener(() =>
                {
                    OnItemSelect(listItem);

                });

                UIEventListen.Get(backupItem).onClick = data => {
                    UIEventListenListItem(listItem);
                };

                UIEventListen.Get(listItem.txtFileName?.gameObject).onClick = data => {
                    UIEventListenListItem(listItem);
                };

                _backupLists.Add(listItem);
            }
        }

        /// <summary>
        /// Flips the row's selection first, then runs the same checkbox and batch-button
        /// bookkeeping as the row's select button.
        /// </summary>
        private void UIEventListenListItem(BackupListItem listItem)
        {
            if (!listItem.isSelected)
            {
                listItem.Selected();
            }
            else
            {
                listItem.UnSelected();
            }
            OnItemSelect(listItem);
        }

        /// <summary>
        /// Builds detail items like the list rows, but without zoom or buttons; a click on an item
        /// or its name goes to UIEventListenDetailItem. This method is only called with a non-empty
        /// result, so _backupDetails[0] exists and the first backup is displayed at once.
        /// </summary>
        private void OnAddDetailBackup(List<BackupModel> backupModels)
        {
            foreach (var model in backupModels)
            {
                GameObject load = RCUtil.LoadAsset<GameObject>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "BackupDetailItem.prefab");
                GameObject detail = GameObject.Instantiate(load);
                detail.transform.SetParent(_detailLeftContent.transform, false);
                BackupDetailItem detailItem = new BackupDetailItem(detail.transform);
                detailItem.SetBackupModel(model);
                detailItem.SetupHoverEvent(model);
                UIEventListen.Get(detail).onClick += data => {
                    UIEventListenDetailItem(detailItem);
                };

                UIEventListen.Get(detailItem.txtFileName?.gameObject).onClick += data => {
                    UIEventListenDetailItem(detailItem);
                };

                _backupDetails.Add(detailItem);
            }

            if (_backupDetails != null)
            {
                var item = _backupDetails[0];
                OnItemSelectClick(item);
            }
        }

        /// <summary>
        /// A click on the item already displayed does nothing. Otherwise the previous item is
        /// unselected and the clicked one is shown. After a detail load, _currentDetailItem already
        /// holds the automatically selected first item.
        /// </summary>
        private void UIEventListenDetailItem(BackupDetailItem detailItem)
        {
            if (_currentDetailItem == detailItem) return;
            _currentDetailItem.UnSelected();
            OnItemSelectClick(detailItem);

        }
        
        /// <summary>
        /// Marks the item, copies its model into the right-hand panel, and rebuilds the thumbnail
        /// strip from the image records for its backupId, passing currentPageId. The name is cut to
        /// 156 * ScaleRatio with "...", while the hover tip keeps the full name. _currentDetailItem
        /// is set before the images load, so restore and delete act on this item.
        /// </summary>
        private void OnItemSelectClick(BackupDetailItem detailItem)
        {
            if (detailItem == null) return;
            detailItem.Selected();
            _txtDetailFileName.text = detailItem.currentModel.fileName;
            DetatilNameTip(_txtDetailFileName, detailItem);
            int scale = ScreenResolutionHelper.ScaleRatio;
            TextExtension.SetTextWithEllipsis(_txtDetailFileName, 156 * scale,null, "...");
            _txtDetailFileSize.text = detailItem.currentModel.fileSize;
            // The page count is followed directly by the localized page word, e.g. 12 and the word
            // give "12" plus that word with no space between.
            _txtDetailPageNum.text = string.Format("{0}{1}", detailItem.currentModel.pageCount, SylaTec.MultiLanguageDef.COMMON_Page);
            _txtDetailFileTime.text = detailItem.currentModel.backupTime;
            _txtDetailTheme.text = detailItem.currentModel.themeName;
            _currentDetailItem = detailItem;
            backupImages?.Clear();
            ClearBackupThums();
            backupImages = SqliteManager.SelectBackupImageModel(detailItem.currentModel.backupId);
            OnSetItemModel(backupImages, detailItem.currentModel.currentPageId); 
        }

        //文件名标题区域
        void DetatilNameTip(Text text, BackupDetailItem detailItem)
        {
            UIEventListen.Get(text?.gameObject).onEnter = data =>
            {  
                this._namePanelTip?.gameObject.SetActive(true);
                this._txtNamePanelTip.text = detailItem.currentModel.fileName;    
            };

            UIEventListen.Get(text?.gameObject).onExit = data => 
            {
                this._namePanelTip?.gameObject.SetActive(false);
            };
        }


        /// <summary>
        /// Image records of the backup shown in detail mode; OnSelectItem indexes into it with a
        /// thumbnail's position.
        /// </summary>
        private List<BackupImageModel> backupImages;

        /// <summary>
        /// Creates one thumbnail per image record under _thumListTr; each loads its own image file
        /// and joins _toggleGroup. When a toggle turns on, the record's index is passed to
        /// OnSelectItem, which scrolls to that thumbnail and shows the full image. Assigning isOn
        /// during creation raises the same listener. The arrow buttons are refreshed a frame later
        /// by WaitForRefreshBtn.
        /// </summary>
        private void OnSetItemModel(List<BackupImageModel> backupImages, int currentPageId = 0)
        {
            var count = backupImages.Count;
            for (var i = 0; i < count; i++)
            {
                var selectedIndex = 0;
                var backupImage = backupImages[i];
                if (backupImage.pageNum == currentPageId)
                {
                    selectedIndex = i;
                }

                GameObject load = RCUtil.LoadAsset<GameObject>("/ThirdPlugins/3DPPTEditor/dlgautobackup.ab", "BackupThumItem.prefab");
                GameObject thum = GameObject.Instantiate(load);
                thum.transform.SetParent(_thumListTr.transform, false);
                BackupThumItem thumItem = new BackupThumItem(thum.transform);
                thumItem.SetImageTexture(backupImage.imagePath);
                thumItem.toggle.group = _toggleGroup;
                thumItem.toggle.onValueChanged.AddListener(x =>
                {
                    if (x)
                    {
                        var index = backupImages.IndexOf(backupImage);
                        OnSelectItem(index);
                    }
                });
                thumItem.toggle.isOn = i == selectedIndex;
            }

            StartCoroutine(WaitForRefreshBtn());
        }

        #region 缩略图列表

        /// <summary>
        /// Moves the strip content left by four steps of 92 * ScaleRatio to bring later thumbnails
        /// into view; the left button moves it right by the same amount, and ScrollWith clamps
        /// both.
        /// </summary>
        void OnRightScrollBtnClick()
        {
            var scale = ScreenResolutionHelper.ScaleRatio;
            ScrollWith(-(92 * scale * 4));
        }

        void OnLeftScrollBtnClick()
        {
            var scale = ScreenResolutionHelper.ScaleRatio;
            ScrollWith((92 * scale * 4));
        }

        /// <summary>
        /// Adapter from ScrollRect.onValueChanged to the parameterless arrow refresh.
        /// </summary>
        void OnScrollValueChanged(Vector2 arg0)
        {
            OnScrollValueChanged();
        }

        /// <summary>
        /// Adds step to the content's x and clamps the result between 422 + padding.right - content
        /// width and 0. With width 1000 and padding 0 the range is -578..0, so a step of -368 from
        /// -400 stops at -578.
        /// </summary>
        private void ScrollWith(float step)
        {
            var contentLayout = _thumListTr?.GetComponent<HorizontalLayoutGroup>();
            var targetX = Mathf.Clamp(_thumListTr.anchoredPosition.x + step, 422 + contentLayout.padding.right - _thumListTr.sizeDelta.x, 0);
            _thumListTr.anchoredPosition = new Vector2(targetX, _thumListTr.anchoredPosition.y);
        }

        /// <summary>
        /// Stores the index, scrolls the strip so that thumbnail lies in range, and loads the page
        /// image from disk into the large preview. If the file yields no texture, the previous
        /// image stays.
        /// </summary>
        private void OnSelectItem(int index)
        {
            _selectedIndex = index;
            ScrollToItem(index);

            if (backupImages == null)
                return;
            BackupImageModel image = backupImages[index];
            if (image != null)
            {
                Texture2D textureData = FileIOHelper.GetTexture(image.imagePath);
                if (textureData != null)
                    _detailImageView.texture = textureData;
            }

        }

        /// <summary>
        /// yield return 0 resumes on the next frame, after the new thumbnails have been laid out,
        /// so the arrow state uses the updated content size.
        /// </summary>
        System.Collections.IEnumerator WaitForRefreshBtn()
        {
            yield return 0;
            OnScrollValueChanged();
        }

        /// <summary>
        /// Computes a position of padding.left + index * (92 * scale + spacing) + 56 for the item
        /// and clamps the current x into a window around it, leaving x unchanged when it already
        /// fits. With scale 1, padding 0, spacing 10 and index 3, the position is 362, min is -296
        /// and max is min(-6, 0) = -6, so an x of 0 becomes -6.
        /// </summary>
        private void ScrollToItem(int index)
        {
            var scale = ScreenResolutionHelper.ScaleRatio;
            var contentLayout = _thumListTr.GetComponent<HorizontalLayoutGroup>();
            var itemPosition = contentLayout.padding.left + (92 * scale + contentLayout.spacing) * index + 56;
            var minX = -itemPosition + 56 + contentLayout.spacing;
            var maxX = Math.Min(-itemPosition - 56 - contentLayout.spacing + 422, 0);
            _thumListTr.anchoredPosition = new Vector2(Mathf.Clamp(_thumListTr.anchoredPosition.x, minX, maxX), _thumListTr.anchoredPosition.y);
        }

        //抖动：进入界面但是没有移动前，滚动差值小于1，如果重新渲染的话，会出现内容多的地方还是滚动状态，内容少的区域还是不满足滚动，所以不进行滚动
        public void OnScrollValueChanged()
        {
            if(this._scrollRect.content.sizeDelta.x <= this._scrollRect.viewport.rect.size.x) 
            {
                _moveRightBtn.interactable = false;
                _moveLeftBtn.interactable = false;
            }
            else if (_scrollRect.horizontalNormalizedPosition <= 0.001)
            {
                _moveRightBtn.interactable = true;
                _moveLeftBtn.interactable = false;
            }
            else if (_scrollRect.horizontalNormalizedPosition >= 0.999)
            {
                _moveRightBtn.interactable = false;
                _moveLeftBtn.interactable = true;
            }
            else
            {
                _moveRightBtn.interactable = true;
                _moveLeftBtn.interactable = true;
            }
        }
        #endregion



        /// <summary>
        /// UIEventListenListItem calls this after flipping isSelected, so the state read here is
        /// the new one. A row just cleared unchecks select-all, and the batch buttons are disabled
        /// when SelectedItem(true) reports no selected rows left. A row just selected checks
        /// select-all when SelectedItem(false) reports every row selected, and the batch buttons
        /// are enabled. With three rows and two selected, selecting the third checks select-all.
        /// </summary>
        private void OnItemSelect(BackupListItem listItem)
        {
            if (listItem != null)
            {
                //点击当前备份列表
                if (!listItem.isSelected)
                {
                    //当前没有被选中
                    OnFullNoSelect(!listItem.isSelected);
                    //判断是否是都被选中，点击之前的状态和现在当前点击的item，返回的布尔值判断按钮是否是可点击的
                    if (SelectedItem(!listItem.isSelected))
                    {
                        ListBottonInteractable(listItem.isSelected);
                    }
                }
                else
                {
                    if (SelectedItem(!listItem.isSelected))
                    {
                        OnFullNoSelect(!listItem.isSelected);
                    }
                    ListBottonInteractable(listItem.isSelected);
                }
            }

        }

        /// <summary>
        /// Single-row delete after confirmation. 0.2 seconds later the row is removed from
        /// _backupLists, its records and directory are deleted, the view reloads and select-all is
        /// unchecked. The confirm statistic is recorded when the box is confirmed, before the timer
        /// fires.
        /// </summary>
        private void OnItemDelete(BackupListItem item)
        {
            if (_backupLists == null) 
                return;
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Delete]);//记录点击删除统计  
            var backupSystem = DependencyInjection.Container.Resolve<EltaTix.BackupSystem>();
            backupSystem.ShowDelBox(MultiLanguageDef.DlgAutoBackup_Tip_Delete, MultiLanguageDef.DlgAutoBackup_Tip_DeleteSure, () => {
                Observable.Timer(TimeSpan.FromSeconds(0.2))
                    .Subscribe(
                        _ => {
                            _backupLists.Remove(item);
                            SqliteManager.DeleteBackup(item.currentModel);
                            SqliteManager.DeleteBackupImage(item.currentModel);

                            var filePath = item.currentModel.filePath;
                            var dir = Path.GetDirectoryName(filePath);
                            if (Directory.Exists(dir))
                            {
                                FileIOHelper.DeleteDir(dir, true);
                            }
                            OnBackupLoadData();
                            this.OnFullNoSelect(true);
                        });
                PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Delete_Yes]);//记录点击删除统计  
            });
            
            
        }

        /// <summary>
        /// Same open sequence as the detail restore, for one row: clear the open list, add this
        /// path, open it.
        /// </summary>
        private void OnItemRestore(BackupListItem item)
        {
            var dbPath = item.currentModel.filePath;
            var backupSystem = DependencyInjection.Container.Resolve<EltaTix.BackupSystem>();
            backupSystem.ClearFileOpens();
            backupSystem.AddFileOpens(dbPath);
            backupSystem.OpenBackupFile(dbPath);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_List_Restore]);//记录点击恢复统计  

        }

        /// <summary>
        /// Destroys every row object under the list content, walking from the last child to the
        /// first, and then drops the wrappers. GameObject.Destroy only takes effect at the end of
        /// the frame, so the children still count until then.
        /// </summary>
        private void ClearBackupLists()
        {
            for (var i = _listDataContent.childCount - 1; i >= 0 ; i--)
            {
                GameObject.Destroy(_listDataContent.GetChild(i).gameObject);
            }

            _backupLists.Clear();
        }

        /// <summary>
        /// Destroys the detail items under the left panel and empties _backupDetails in the same
        /// way.
        /// </summary>
        private void ClearBackupDetails()
        {
            for (var i = _detailLeftContent.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(_detailLeftContent.GetChild(i).gameObject);
            }

            _backupDetails.Clear();
        }

        /// <summary>
        /// Destroys every thumbnail object under the strip content, last child first.
        /// </summary>
        private void ClearBackupThums()
        {
            for (var i = _thumListTr.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(_thumListTr.GetChild(i).gameObject);
            }

            _backupLists.Clear();
        }

        /// <summary>
        /// Width delta from the latest horizontal fit of the list, applied to rows built
        /// afterwards; it is 0 until the first fit.
        /// </summary>
        private float zoomDiffValue = 0;
        private SearchWidget _searchWidget;
        private BackupModuleEnum _curBackupModule;
        /// <summary>
        /// Search filter for AUTO_BACKUP queries. It is null until the first search, and the
        /// empty-state checks in OnBackupLoadData treat null and empty alike.
        /// </summary>
        private string _keyword;

        protected int _selectedIndex;

        /// <summary>
        /// Detail item whose data fills the right panel; detail restore and delete act on it.
        /// </summary>
        private BackupDetailItem _currentDetailItem;

        #region 窗口关闭事件

        /// <summary>
        /// Closes the dialog through UIManager and records a close statistic.
        /// </summary>
        private void OnTopCloseClick()
        {
            UIManager.Instance.Close(this);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Backup_Close]);//记录点击关闭统计  
        }

        #endregion

        #region 适配
        private void AdaptScreenCenter()
        {
            if (_showRect)
            {
                var width = Screen.width / 2;
                var height = Screen.height / 2;
                _showRect.anchoredPosition = new Vector2(width, -height);
            }
        }
        #endregion

        /// <summary>
        /// True only for the inclusive range SETTING_MIN_TIME..SETTING_MAX_TIME, e.g. 20 through
        /// 120 minutes.
        /// </summary>
        private bool IsValid(int num)
        {
            return num >= SETTING_MIN_TIME && num <= SETTING_MAX_TIME;
        }

        /// <summary>
        /// Destroys all generated items and undoes the two registrations made in OnEnter: the
        /// fitter group and the language handler.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            ClearBackupDetails();
            ClearBackupLists();
            ClearBackupThums();

            UIFitterGroupManager.Instance.RemoveGroup(_fitterGroup);
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= this.Instance_OnLanguageChanged;
        }

        /// <summary>
        /// Fitter group built in OnEnter, registered with UIFitterGroupManager and removed again in
        /// OnExit.
        /// </summary>
        private UIFitterGroup _fitterGroup;
        /// <summary>
        /// Query selector read by Init and OnBackupLoadData; OnEnter sets it to AUTO_BACKUP and
        /// SetBackupType can change it.
        /// </summary>
        private BackupType _backupType;
        /// <summary>
        /// File id that Init receives and RECENTLY_FILE queries use; it defaults to an empty
        /// string.
        /// </summary>
        private string _backupFileId;
    }
}
