/*
 * Drives a preview window for a list of 3D model resources, where the user pages through entries
 * and can either play the selected model or insert it into the current document. SetData builds
 * one ItemEntity per resource and keeps a per-identifier download status that labels the insert
 * button. Download events from ResourcesCenterDataMgr and import events from ModelEventManager
 * share the same handlers, and _playModelStatus decides whether an event belongs to the play flow
 * or finishes an insert. The handlers are subscribed in OnEnter and removed in OnExit. When a
 * model has to be downloaded before playing, the download fills 0–60% of the progress text and the
 * import fills 60–100%. RCUtil supplies static helpers for loading assets from the resource-center
 * bundle, fitting image sizes, adding an undoable blank page and opening a folder.
 */
using System.Collections.Generic;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using System;
using SylaTec;
using ND3DPPTCommon;
using PriviZo.UIFitter;
using UnityEngine.UI;
using PriviZo.Network.ContentManager;
using PriviZo.Model;
using PriviZo.Statistic;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;

namespace EltaTix
{
    /// <summary>
    /// 资源预览弹窗（3D模型）
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab",
ResName = "DlgResourcePreview.prefab")]
    public class ThreeDPreview : PreviewWindowBase
    {
        /// <summary>
        /// Created on first use by ResizePreviewImage from the RawImageView prefab. It is hidden
        /// 0.5 s after a played model imports and shown again whenever an item is selected.
        /// </summary>
        protected RawImage _previewImage;
        /// <summary>
        /// The list given to SetData, indexed by the base class's _selectedIndex; it is parallel to
        /// the ItemEntity list built from it.
        /// </summary>
        List<ResourceEntity> _entitys;
        /// <summary>
        /// The model built for playback by CreateModelUpdateStatus; it is destroyed when the
        /// selection changes and when the window exits.
        /// </summary>
        ItemModel _itemModel;
        /// <summary>
        /// Either an already open ModelControlPanel dialog or one opened on the first successful
        /// play import.
        /// </summary>
        ModelControlPanel _modelControlPanel;
        /// <summary>
        /// True between a play click and the next selection or insert click. The shared download
        /// and import handlers branch on it: play behaviour when true, insert success or failure
        /// when false.
        /// </summary>
        bool _playModelStatus;
        /// <summary>
        /// Set by OnInsertBtn so that the first Downloading progress event for the selected item
        /// marks it Downloading and then clears the flag, which happens once per insert.
        /// </summary>
        bool _downloadStatus;
        string _currentIdentifier; // 当前播放文件ID
        /// <summary>
        /// True when play started on an already downloaded file. Import progress is then shown as
        /// 0–100% instead of 60–100%.
        /// </summary>
        bool _playDownloadComplete;
        /// <summary>
        /// Per-identifier state for the insert button, keyed by resource identifier and filled by
        /// SetData.
        /// </summary>
        Dictionary<string, ItemEntity> _itemEntitys = new Dictionary<string, ItemEntity>();
        private UIFitterGroup _fitterGroup;
        /// <summary>
        /// Per-frame spin of the loading icon, kept so that ShowLoading and HideLoading can dispose
        /// it; at most one runs at a time.
        /// </summary>
        private IDisposable _rotateLoadingIconTask;

        /// <summary>
        /// Adds the layout and bounce components, resets the flags, wires the play button and event
        /// listeners, and registers the fitter group; OnExit undoes the listeners and the group.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            // 可伸缩中心位置
            _previewRect.AddComponent<UIMiddleCenterAdapter>();

            // 垂直适配组件
            _fitterGroup = _previewRect.AddComponent<UIFitterGroup>();
            // The content panel's vertical fitter (layer 1, order 1) joins the group registered
            // with UIFitterGroupManager at the end of OnEnter.
            UIVerticalFitter vFitter = _contentPanel.AddComponent<UIVerticalFitter>();
            vFitter.Layer = 1;
            vFitter.Order = 1;
            _fitterGroup.AddVerticalFitter(vFitter);

            // FormBounce and CanvasGroup are added as a pair only when neither exists; if just one
            // is present, nothing is added.
            if (_previewRect != null)
            {
                var formBounce = _previewRect.GetComponent<FormBounce>();
                var formCanvas = _previewRect.GetComponent<CanvasGroup>();
                if (formBounce == null && formCanvas == null)
                {
                    _previewRect.gameObject.AddComponent<FormBounce>();
                    _previewRect.gameObject.AddComponent<CanvasGroup>();
                }
            }

            // The window root also gets a FormBounce when it lacks one.
            FormBounce formBounceParent = transform.GetComponent<FormBounce>();
            if (formBounceParent == null)
            {
                gameObject.AddComponent<FormBounce>();
            }

            // Resets the play and download flags so that state from an earlier showing of the
            // window does not carry over.
            _playModelStatus = false;
            _downloadStatus = false;
            _playDownloadComplete = false;
            _infoText.gameObject.SetActive(true);
            if (_PlayBtn)
            {
                _PlayBtn.gameObject.SetActive(true);
                _PlayBtn.onClick.AddListener(OnPlayBtn);
            }

            ShowPageSelector = true;

            // 背景(视图视角)保持不变
            SetContentBgColor(UnityEngine.Color.white);

            // Subscribes the download and import handlers; they must be removed again by
            // UnInitListener in OnExit or they would keep firing for a closed window.
            InitListener();
            // 已下载文件
            _itemEntitys.Clear();
            UIFitterGroupManager.Instance.AddGroup(_fitterGroup);
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
        }

        /// <summary>
        /// Unknown identifiers are ignored, so events for resources outside the current list leave
        /// no trace here.
        /// </summary>
        void UpdateItemEntityStatus(string identifier, DownloadStatus status)
        {
            if (_itemEntitys.TryGetValue(identifier, out var entity))
            {
                _itemEntitys[identifier].status = status;
            }
        }

        /// <summary>
        /// Returns null when the identifier was not registered by SetData.
        /// </summary>
        ItemEntity GetItemEntityStatus(string identifier)
        {
            ItemEntity entity;
            _itemEntitys.TryGetValue(identifier, out entity);

            return entity;
        }

        /// <summary>
        /// Maps the entity's status to the insert button: Complete gives the insert label and an
        /// enabled button; Downloading gives the downloading label and a disabled button; any other
        /// status gives the download label, an enabled button and a hidden overlay. The text is
        /// ellipsized to 82 × ScaleRatio, so a ratio of 2 allows a width of 164.
        /// </summary>
        void SetInsertText(string identifier)
        {
            int scaleRatio = ScreenResolutionHelper.ScaleRatio;
            if (_itemEntitys.TryGetValue(identifier, out var entity))
            {
                if (_insertText && insertBtn)
                {
                    var textContent = MultiLanguageDef.Ndr_Insert;
                    if (entity.status == DownloadStatus.Complete)
                    {
                        // During playback the overlay stays, because the import that follows the
                        // download still reports progress.
                        if (!_playModelStatus)
                        {
                            HideLoading();
                        }

                        textContent = MultiLanguageDef.Ndr_Insert; // "下载完成插入";
                        insertBtn.interactable = true;
                    }
                    else if (entity.status == DownloadStatus.Downloading)
                    {
                        textContent = MultiLanguageDef.Ndr_Downloading; // "正在下载";
                        insertBtn.interactable = false;
                    }
                    else
                    {
                        textContent = MultiLanguageDef.Ndr_DownloadResource; // "下载资源";
                        insertBtn.interactable = true;
                        HideLoading();
                    }

                    _insertText.text = textContent;
                    _insertText.SetTextWithEllipsis(82 * scaleRatio);
                }
            }
        }

        /// <summary>
        /// Handles import events for both flows. A success while playing shows the model, and a
        /// success otherwise marks the insert complete. Importing updates progress only while
        /// playing. Fail or Abnormal either cleans up playback with a toast or marks the insert
        /// failed.
        /// </summary>
        void OnModelImportListener(object sender, ModelEventArgs e)
        {
            if (e.ImportType == ImportTypeEnum.Success)
            {
                if (_playModelStatus)
                {
                    string extData = _entitys[_selectedIndex].Identifier;
                    // The panel is attached only when the event's extData equals the selected
                    // identifier (set in CreateModelUpdateStatus) and a model exists; imports of
                    // other models skip this, but the overlay is still hidden below.
                    if (_itemModel != null && extData.Equals(e.extData))
                    {
                        _modelControlPanel = UIManager.Instance.GetExistDlg<ModelControlPanel>();
                        if (_modelControlPanel == null)
                        {
                            _modelControlPanel = UIManager.Instance.Open<ModelControlPanel>();
                        }

                        // Parents the panel into the view area without keeping its world position,
                        // then zeroes its size delta and anchored position so it sits on its
                        // anchors there.
                        _modelControlPanel.transform.SetParent(_viewContent.transform, false);
                        _modelControlPanel.Init(_itemModel.Root.gameObject);
                        _modelControlPanel.gameObject.SetActive(false);
                        _modelControlPanel.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                        _modelControlPanel.transform.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                        // 显示模型
                        SetLoadingProcess(1);
                        // Hides next, previous and play while the model is on screen; OnSelectItem
                        // or a failed import shows them again.
                        SetBtnStatus(false);
                        // After 0.5 s the static preview image is hidden and the interactive model
                        // panel is shown in its place.
                        Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
                        {
                            if (_previewImage)
                            {
                                _previewImage.gameObject.SetActive(false);
                            }

                            _modelControlPanel.gameObject.SetActive(true);
                        });
                    }

                    HideLoading();
                }
                else
                {
                    OnInsertComplete(true);
                }
            }
            else if (e.ImportType == ImportTypeEnum.Importing)
            {
                if (_playModelStatus)
                {
                    // The import fills the last 40% after the download's 60%: e.Progress 0.5 gives
                    // 0.6 + 0.2 = 0.8, about 80%. If the file was already on disk, 0.5 is shown as
                    // 50%.
                    float process = 0.6f + e.Progress * 0.4f;
                    if (_playDownloadComplete)
                    {
                        process = e.Progress;
                    }

                    SetLoadingProcess(process);
                }
            }
            else if (e.ImportType == ImportTypeEnum.Fail || e.ImportType == ImportTypeEnum.Abnormal)
            {
                if (_playModelStatus)
                {
                    SetBtnStatus(true);
                    // Tears down the half-built model so that a new play attempt starts clean.
                    if (_modelControlPanel && _itemModel != null)
                    {
                        _modelControlPanel.HideView();
                        _itemModel.Destroy();
                    }

                    DlgToast.ShowToast(MultiLanguageDef.Ndr_ResourceError);

                    Debug.LogError("OnModelImportListener");
                }
                else
                {
                    OnInsertComplete(false);
                }

                HideLoading();
            }
        }

        /// <summary>
        /// Destroys the played model, hides the panel, unsubscribes the handlers and unregisters
        /// the fitter group, in that order.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();

            if (_itemModel != null)
            {
                _itemModel.Destroy();
            }

            if (_modelControlPanel)
            {
                _modelControlPanel.HideView();
            }

            UnInitListener();
            UIFitterGroupManager.Instance.RemoveGroup(_fitterGroup);
        }


        void InitListener()
        {
            ResourcesCenterDataMgr.Instance.AddDownloadFinishEventListener(DownloadModelFinishListener);
            ResourcesCenterDataMgr.Instance.AddProgressEventListener(DownloadModelProgressListener);
            ResourcesCenterDataMgr.Instance.AddDownloadStateChangeListener(DownloadModelStatusChanged);

            ModelEventManager.Instance.OnModelEventImport += OnModelImportListener;
        }

        void UnInitListener()
        {
            ResourcesCenterDataMgr.Instance.RemoveDownloadFinishEventListener(DownloadModelFinishListener);
            ResourcesCenterDataMgr.Instance.RemoveProgressEventListener(DownloadModelProgressListener);
            ResourcesCenterDataMgr.Instance.RemoveDownloadStateChangeListener(DownloadModelStatusChanged);

            ModelEventManager.Instance.OnModelEventImport -= OnModelImportListener;
        }

        /// <summary>
        /// 设置列表数据
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="entitys"></param>
        public void SetData(ResourceEntity entity, List<ResourceEntity> entitys)
        {
            // Looks up the starting entry by identifier; it stays -1 when the entry is not in the
            // list.
            int index = -1;
            for (int i = 0; i < entitys.Count; i++)
            {
                if (entitys[i].Identifier == entity.Identifier)
                {
                    index = i;
                    break;
                }
            }

            // The list is stored before the index check, so a missing entry leaves _entitys set
            // but builds no items.
            _entitys = entitys;
            if (index == -1)
            {
                Debug.LogErrorFormat("数据出错");
                return;
            }

            var entities = new List<ItemEntity>();

            // Builds one ItemEntity per resource in list order, starting as Wait and becoming
            // Complete when LoadFile finds a local "ThreeModel" file. Previews[0] requires every
            // resource to have at least one preview URL.
            foreach (var item in _entitys)
            {
                ItemEntity entity1 = new ItemEntity();
                entity1.title = item.Title;
                entity1.identifier = item.Identifier;
                entity1.thumImgUrl = item.CoverUrl;
                entity1.previewImgUrl = item.Previews[0];
                entity1.status = DownloadStatus.Wait;
                entity1.category = "ThreeModel";
                string path = ResourcesCenterDataMgr.Instance.LoadFile(entity1.category, entity1.identifier);
                if (!string.IsNullOrEmpty(path))
                {
                    entity1.status = DownloadStatus.Complete;
                }

                entities.Add(entity1);
                // Dictionary.Add throws on a duplicate key, so each identifier must appear once,
                // and the map must be empty (it is cleared in OnEnter) before SetData runs.
                _itemEntitys.Add(entity1.identifier, entity1);
            }

            // Hands the built list and the starting index to the base window.
            SetNewItemEntities(entities, index);
        }


        /// <summary>
        /// Resets everything tied to the previous selection: destroys the model, hides the panel,
        /// fills title, size and tag icons, loads the images, rechecks the local file, refreshes
        /// the insert button, leaves play mode and shows the navigation buttons again.
        /// </summary>
        protected override void OnSelectItem(int index)
        {
            base.OnSelectItem(index);

            _playDownloadComplete = false;
            insertState = PreviewInsertState.Hide;
            if (_itemModel != null)
            {
                _itemModel.Destroy();
            }

            if (_modelControlPanel)
            {
                _modelControlPanel.HideView();
            }

            var item = _items[_selectedIndex];
            _titleText.text = _entitys[_selectedIndex].Title;
            _infoText.text = string.Format("{0}：{1}", MultiLanguageDef.Ndr_FileSize,
                FileSizeToString(_entitys[_selectedIndex].TotalSourceSize));
            //标签相关
            newIcon.gameObject.SetActive(_entitys[_selectedIndex].IsNewTag);
            hotIcon.gameObject.SetActive(_entitys[_selectedIndex].IsHotTag);
            essenceIcon.gameObject.SetActive(_entitys[_selectedIndex].IsFineTag);

            // The preview image is requested only after the thumbnail arrives, so the thumbnail is
            // shown first and the preview image replaces it once loaded.
            ResourcesCenterDataMgr.Instance.LoadThumbnail(item.thumImgUrl, (t2d) =>
            {
                ResizePreviewImage(t2d);
                ResourcesCenterDataMgr.Instance.LoadThumbnail(item.previewImgUrl, (t) =>
                {
                    ResizePreviewImage(t);
                });
            });

            // Rechecks the disk on every selection, because an insert may have downloaded the file
            // since SetData. When no file is found, the overlay stays only if the status is
            // Downloading, since SetInsertText hides it for every other status.
            if (GetItemEntityStatus(item.identifier) != null)
            {
                ShowLoading();
                string path = ResourcesCenterDataMgr.Instance.LoadFile(item.category, item.identifier);

                if (!string.IsNullOrEmpty(path))
                {
                    UpdateItemEntityStatus(item.identifier, DownloadStatus.Complete);
                    HideLoading();
                }
            }

            SetInsertText(item.identifier);

            _previewImage.gameObject.SetActive(true);

            // Hides the overlay left by a playback on the previous item before the play flag is
            // cleared.
            if (_playModelStatus)
            {
                HideLoading();
            }

            _playModelStatus = false;
            SetBtnStatus(true);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[
                StatisticEventType.ThreeDPreviewFunction_Select_Resource]);
        }

        protected override void OnRightScrollBtnClick()
        {
            base.OnRightScrollBtnClick();
            StatisticManager.Instance.StatisticEvent(
                StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Next_Group]);
        }

        protected override void OnLeftScrollBtnClick()
        {
            base.OnLeftScrollBtnClick();
            StatisticManager.Instance.StatisticEvent(
                StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Previous_Group]);
        }

        protected override void OnPrevBtnClick()
        {
            base.OnPrevBtnClick();
            StatisticManager.Instance.StatisticEvent(
                StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Previous]);
        }

        protected override void OnNextBtnClick()
        {
            base.OnNextBtnClick();
            StatisticManager.Instance.StatisticEvent(
                StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Next]);
        }

        /// <summary>
        /// Assigns the texture to the preview RawImage. On the first call it instantiates that
        /// RawImage from the bundle prefab under _viewContent.
        /// </summary>
        void ResizePreviewImage(UnityEngine.Texture texture)
        {
            if (_previewImage == null)
            {
                var imagePrefab = RCUtil.LoadAsset<GameObject>("RawImageView.prefab");
                var imageObj = GameObject.Instantiate(imagePrefab);
                imageObj.transform.SetParent(_viewContent.transform, false);

                _previewImage = imageObj.GetComponent<RawImage>();
            }

            _previewImage.texture = texture;
        }

        /// <summary>
        /// Rejects formats that ResourcesCenterDataMgr reports as unsupported. Otherwise it enters
        /// play mode with the overlay at 0% and either builds the model from the downloaded file at
        /// once or starts a download, whose finish event builds the model.
        /// </summary>
        void OnPlayBtn()
        {
            if (ResourcesCenterDataMgr.Instance.NonsupportThreeDResources(_entitys[_selectedIndex].FormatType))
            {
                // 不支持播放此类型
                DlgToast.ShowToast(MultiLanguageDef.Ndr_NotSupportFilePlay);
            }
            else
            {
                _playDownloadComplete = false;
                SetBtnStatus(false);
                SetLoadingProcess(0);
                ShowLoading();
                _playModelStatus = true;

                if (HttpDownloadBigFileManager.Instance.IsDownloaded(_entitys[_selectedIndex].Identifier))
                {
                    CreateModelUpdateStatus(_entitys[_selectedIndex].Identifier);
                    // Overrides the 60% that CreateModelUpdateStatus writes, because no download
                    // phase took place; the flag set next makes import progress span the full
                    // 0–100%.
                    SetLoadingProcess(0);
                    _playDownloadComplete = true;
                }
                else
                {
                    ResourcesCenterDataMgr.Instance.DownloadFile("ThreeModel", _entitys[_selectedIndex]);
                }

                StatisticManager.Instance.StatisticEvent(
                    StatisticEventImpl.Instance.statisticData[StatisticEventType.ThreeDPreviewFunction_Play]);
            }
        }

        /// <summary>
        /// Reacts only to Error, for any identifier: it restores the buttons, reports a toast or a
        /// failed insert depending on the flow, and resets the entity to Wait so that the button
        /// offers the download again.
        /// </summary>
        void DownloadModelStatusChanged(DownloadObjectItem arg0)
        {
            if (arg0.downloadStatus == DownloadStatus.Error)
            {
                HideLoading();
                SetBtnStatus(true);
                if (_playModelStatus)
                {
                    DlgToast.ShowToast(MultiLanguageDef.Ndr_ResourceError);

                    Debug.LogError("DownloadModelStatusChanged");
                }
                else
                {
                    OnInsertComplete(false);
                }

                _downloadStatus = false;
                UpdateItemEntityStatus(arg0.identifier, DownloadStatus.Wait);
                SetInsertText(arg0.identifier);
            }
        }

        /// <summary>
        /// The download is shown as the first 60% while playing: totalProgress 0.5 gives 0.3, shown
        /// as 30%; during an insert it is shown as 50%. The text updates for any identifier, but
        /// the entity status changes only for the selected one.
        /// </summary>
        void DownloadModelProgressListener(string identifier, DownloadObjectItem arg1)
        {
            if (arg1.downloadStatus == DownloadStatus.Downloading)
            {
                float process = arg1.totalProgress;
                if (_playModelStatus)
                {
                    process = arg1.totalProgress * 0.6f;
                }

                SetLoadingProcess(process);
                string curIdentifier = _entitys[_selectedIndex].Identifier;
                if (curIdentifier.Equals(identifier))
                {
                    if (_downloadStatus)
                    {
                        UpdateItemEntityStatus(identifier, DownloadStatus.Downloading);
                        SetInsertText(identifier);
                        _downloadStatus = false;
                    }
                }
            }
        }

        /// <summary>
        /// Marks any finished identifier Complete and updates its icon and the insert button. Only
        /// when it is the selected item in play mode does it go on to build the model, whose import
        /// then reports through OnModelImportListener.
        /// </summary>
        void DownloadModelFinishListener(string identifier, List<string> arg1)
        {
            SetDownloadFinishIcon(identifier);
            _downloadStatus = false;
            UpdateItemEntityStatus(identifier, DownloadStatus.Complete);
            SetInsertText(identifier);
            string curIdentifier = _entitys[_selectedIndex].Identifier;
            if (curIdentifier.Equals(identifier))
            {
                if (_playModelStatus)
                {
                    CreateModelUpdateStatus(identifier);
                }
            }
        }

        /// <summary>
        /// Does nothing when LoadFile finds no local file. Otherwise it builds the model at scale
        /// 1.2, one unit forward and turned 180° about Y, and sets extData to the identifier so
        /// that the import listener can match it.
        /// </summary>
        void CreateModelUpdateStatus(string identifier)
        {
            string path = ResourcesCenterDataMgr.Instance.LoadFile("ThreeModel", identifier);
            if (!string.IsNullOrEmpty(path))
            {
                ItemDataModel model = new ItemDataModel();
                model.AbsolutePath = path;
                model.modelProgres = ItemDataModel.ModelProgres.NO;
                model.LocalScale = new UnityEngine.Vector3(1.2f, 1.2f, 1.2f);
                model.LocalPosition = new UnityEngine.Vector3(0, 0, 1);
                model.LocalRotation = new UnityEngine.Vector3(0, 180, 0);
                model.extData = identifier;
                _itemModel = new ItemModel(model);
                _itemModel.Data = model;
                _itemModel.Create(null, null);
                SetLoadingProcess(0.6f);
                insertState = PreviewInsertState.DownLoaded;
            }
        }

        /// <summary>
        /// Shows or hides next, previous and play together, skipping any that are not assigned.
        /// </summary>
        void SetBtnStatus(bool isActive)
        {
            if (_nextBtn) _nextBtn.gameObject.SetActive(isActive);
            if (_prevBtn) _prevBtn.gameObject.SetActive(isActive);
            if (_PlayBtn) _PlayBtn.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Leaves play mode and arms _downloadStatus before the format check. An unsupported format
        /// only shows an alert. A local file is inserted directly; otherwise a placeholder is
        /// inserted and the download runs, keeping the overlay until the progress, finish or error
        /// handlers act.
        /// </summary>
        protected override void OnInsertBtn()
        {
            base.OnInsertBtn();
            _playModelStatus = false;
            _downloadStatus = true;
            SetLoadingProcess(0);

            if (ResourcesCenterDataMgr.Instance.NonsupportThreeDResources(_entitys[_selectedIndex].FormatType))
            {
                // 不支持插入3D模型
                DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, MultiLanguageDef.COMMON_NOTIFY,
                    MultiLanguageDef.Ndr_NotSupportFileInsert);
            }
            else
            {
                ShowLoading();

                string path = ResourcesCenterDataMgr.Instance.LoadFile("ThreeModel", _entitys[_selectedIndex].Identifier);

                if (!string.IsNullOrEmpty(path))
                {
                    // 加载成功，正常加入模型
                    InsertItemModel model = new InsertItemModel();
                    model.Insert(path, null);
                    StatisticManager.Instance.StatisticEvent(
                        StatisticEventImpl.Instance.statisticData[
                            StatisticEventType.ThreeDPreviewFunction_Insert]);
                    HideLoading();
                }
                else
                {
                    // 占位符模型下载
                    InsertPlaceholder placeholder = new InsertPlaceholder();
                    placeholder.FakeInsert("ThreeModel", _entitys[_selectedIndex]);
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[
                        StatisticEventType.ThreeDPreviewFunction_DownloadResource]);
                }
            }
        }

        /// <summary>
        /// Converts the insert outcome reported by the import and download handlers into the base
        /// window's insertState.
        /// </summary>
        protected void OnInsertComplete(bool complete)
        {
            if (complete)
            {
                insertState = PreviewInsertState.InsertComplet;
            }
            else
            {
                insertState = PreviewInsertState.InsertFalse;
            }
        }

        /// <summary>
        /// Disposes any running spin before starting a new one, so repeated calls never stack
        /// subscriptions. The icon turns −10° about Z each frame. Nothing happens when _loading is
        /// unassigned.
        /// </summary>
        void ShowLoading()
        {
            if (_loading)
            {
                _loading.gameObject.SetActive(true);
                if (_rotateLoadingIconTask != null)
                {
                    _rotateLoadingIconTask.Dispose();
                    _rotateLoadingIconTask = null;
                }

                _rotateLoadingIconTask = Observable.EveryUpdate().Subscribe(_ =>
                {
                    _loadingIcon?.transform.Rotate(new Vector3(0, 0, 1), -10);
                });
            }
        }

        /// <summary>
        /// Stops the spin only when _loading exists, which matches ShowLoading, the only place that
        /// starts it.
        /// </summary>
        void HideLoading()
        {
            if (_loading)
            {
                _loading.gameObject.SetActive(false);
                if (_rotateLoadingIconTask != null)
                {
                    _rotateLoadingIconTask.Dispose();
                    _rotateLoadingIconTask = null;
                }
            }
        }

        /// <summary>
        /// Rounds to two decimals and scales to a percentage: 0.25 becomes "25%" and 1 becomes
        /// "100%".
        /// </summary>
        void SetLoadingProcess(float process)
        {
            var processD = Math.Round(process, 2) * 100;
            var processStr = $"{processD}%";

            if (_loadingText)
            {
                _loadingText.text = processStr;
            }
        }
    }

    /// <summary>
    /// Static helpers for the resource-center UI: bundle asset loading, image fitting, a loading
    /// mask, an undoable blank page and opening a folder.
    /// </summary>
    public class RCUtil
    {
        /// <summary>
        /// 资源中心Ab包地址，在预览处加载DlgResourcePreview，在AssetBundleResource类调用异常，所以不使用RCUtil.LoadAsset接口
        /// </summary>
        public static string RESOURCECENTER_ASSETBUNDLE =
            Application.streamingAssetsPath +
            "/ThirdPlugins/3DPPTEditor/resourcecenter.ab";

        /// <summary>
        /// Loads from the resource-center bundle. A non-empty AddDirExtension is appended to the
        /// bundle's directory, so an extension "X" turns ".../3DPPTEditor/resourcecenter.ab" into
        /// ".../3DPPTEditorX/resourcecenter.ab". The manifest path is resolved under streaming
        /// assets, or passed as an empty string when unset.
        /// </summary>
        public static T LoadAsset<T>(string prefabName) where T : UnityEngine.Object
        {
            string vfdirExtension = ScreenResolutionHelper.AddDirExtension;
            string maniFestPath = ScreenResolutionHelper.ManifestPath;
            string abPath = RESOURCECENTER_ASSETBUNDLE;
            if (!string.IsNullOrEmpty(vfdirExtension))
            {
                abPath = Path.Combine(Path.GetDirectoryName(abPath) + vfdirExtension, Path.GetFileName(abPath));
            }

            T gameObject = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<T>(abPath,
                prefabName, false,
                string.IsNullOrEmpty(maniFestPath)
                    ? string.Empty
                    : Path.Combine(UnityEngine.Application.streamingAssetsPath, maniFestPath));
            return gameObject;
        }

        /// <summary>
        /// 加载指定ab包(自动加载vf包)
        /// </summary>
        public static T LoadAsset<T>(string abPath, string prefabName) where T : UnityEngine.Object
        {
            string vfdirExtension = ScreenResolutionHelper.AddDirExtension;
            string maniFestPath = ScreenResolutionHelper.ManifestPath;
            // The path is joined to streamingAssetsPath without a separator, so callers must pass
            // abPath with a leading "/", as in RESOURCECENTER_ASSETBUNDLE.
            abPath = Application.streamingAssetsPath + abPath;
            if (!string.IsNullOrEmpty(vfdirExtension))
            {
                abPath = Path.Combine(Path.GetDirectoryName(abPath) + vfdirExtension, Path.GetFileName(abPath));
            }

            T gameObject = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<T>(abPath,
                prefabName, false,
                string.IsNullOrEmpty(maniFestPath)
                    ? string.Empty
                    : Path.Combine(UnityEngine.Application.streamingAssetsPath, maniFestPath));
            return gameObject;
        }

        /// <summary>
        /// 获取当前尺寸内，可显示的最大图片尺寸
        /// </summary>
        /// <param name="originalSize">原图尺寸</param>
        /// <param name="contentSize">可容纳尺寸</param>
        /// <returns></returns>
        public static Vector2 ContentSizeCover(Vector2 originalSize, Vector2 contentSize)
        {
            Vector2 content = Vector2.zero;
            // Scales the image so it covers the box: one side matches and the other is at least as
            // large. For example, 100×200 (ratio 0.5) in 100×100 gives x 100 and y 100 / 0.5 =
            // 200.
            var ratio = originalSize.x / originalSize.y;
            if (ratio < (contentSize.x / contentSize.y))
            {
                content.y = contentSize.x / ratio;
                content.x = contentSize.x;
            }
            else
            {
                content.x = contentSize.y * ratio;
                content.y = contentSize.y;
            }

            return content;
        }

        /// <summary>
        /// 获取当前尺寸内，真正显示的尺寸
        /// </summary>
        /// <param name="originalSize"></param>
        /// <param name="contentSize"></param>
        /// <returns></returns>
        public static Vector2 ContentSizeContain(Vector2 originalSize, Vector2 contentSize)
        {
            Vector2 content = Vector2.zero;
            // Scales the image so it fits inside the box: one side matches and the other is at
            // most as large. For example, 200×100 (ratio 2) in 100×100 gives x 100 and y 100 / 2 =
            // 50.
            var ratio = originalSize.x / originalSize.y;
            if (ratio < (contentSize.x / contentSize.y))
            {
                content.x = contentSize.y * ratio;
                content.y = contentSize.y;
            }
            else
            {
                content.y = contentSize.x / ratio;
                content.x = contentSize.x;
            }

            return content;
        }

        /// <summary>
        /// 添加加载资源组件
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static ResourceLoadHandler AttchLoadHandler(Transform parent)
        {
            // Instantiates the InsertMask prefab under the parent, keeping its local layout, and
            // attaches a fresh ResourceLoadHandler that the caller drives.
            GameObject obj = LoadAsset<GameObject>("InsertMask.prefab");
            var cloneObj = GameObject.Instantiate(obj);
            cloneObj.transform.SetParent(parent, false);
            ResourceLoadHandler handler = cloneObj.AddComponent<ResourceLoadHandler>();
            return handler;
        }

        public static void AddPage()
        {
            // Inserts a blank page right after the current page and records it as an undoable
            // page-add. Nothing happens when no file is open or page creation returns null.
            if (GalroRo.FileManager.Instance.CurrentFile != null)
            {
                var blankPage = GalroRo.FileManager.Instance.CreateBlankPage(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                if (blankPage != null)
                {
                    List<PriviZo.PPTPage.PageInstance> pageInstances = new List<PriviZo.PPTPage.PageInstance>();
                    pageInstances.Add(blankPage);
                    var undoRedopageAdd = new UndoRedoOperations.UndoRedoPageAdd(GalroRo.FileManager.Instance.CurrentFile, pageInstances);
                    PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(undoRedopageAdd);
                }
            }
        }

        //打开文件路径
        public static void OpenDir(string filePath)
        {
            // Opens the file's parent folder in Windows Explorer; the path is quoted so that
            // folders with spaces stay one argument.
            var filePathDir = PathUtil.GetFileParentPath(filePath);
            System.Diagnostics.Process.Start("explorer.exe", "\"" + filePathDir + "\"");
        }
    }
}
