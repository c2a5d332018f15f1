/*
 * Builds the drop-down menu for inserting images. It offers three actions: a plain image, which is
 * handed to the opener through onInsertImageClickEvent; a photo wall, which opens
 * DlgSelectPhotoWall and passes on onCreatePhotoWallFinishEvent; and a panorama. The panorama path
 * picks a file, caches it, creates and loads the panorama, and once the texture is ready inserts
 * three pages after the current one. Each button's visibility comes from ModuleUIManager. While
 * open, the menu is registered as a modal and listens for state transitions, and OnExit removes
 * both. InsertPhotoWall builds a photo wall item from 2 to 20 picked images through the same
 * cache-then-callback pattern.
 */
using DG.Tweening;
using PriviZo.Panorama;
using PriviZo.Statistic;
using PriviZo.PPTPage;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using Autofac;
using GarreLor;
using GalroRo;
using SylaTec;

namespace EltaTix
{
    using SylaTec;
    [UIResInfo(ResPath = "ThirdPlugins/" + SylaTec.PluginsDefine.PluginName + "/" + "dlgmoreimage.ab")]
    class DlgMoreImage : DlgBase, IModal
    {
        Text _txtImage;
        Text _txtImage_Wall;
        Text _txtPanorama;

        RectTransform _itemsPanel;

        /// <summary>
        /// Set by the opener and called after the menu closes when the plain-image button is
        /// pressed; if it is unset, the click only closes the menu.
        /// </summary>
        public UnityAction onInsertImageClickEvent = null;
        /// <summary>
        /// Passed on to DlgSelectPhotoWall, and also called by InsertPhotoWall once its item has
        /// been added.
        /// </summary>
        public UnityAction onCreatePhotoWallFinishEvent = null;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _itemsPanel = transform.Find("Items") as RectTransform;

            var btnInsertImage = transform.FindDeepChildComponent<Button>("BtnInsertImageListImage", true);
            btnInsertImage.onClick.AddListener(OnBtnInsertImageClick);
            _txtImage = transform.FindDeepChildComponent<Text>("BtnInsertImageListImage/Text", true);
            // Each of the three buttons is shown or hidden by its own string key in
            // ModuleUIManager.
            btnInsertImage?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgMoreImageBtnInsertImage"));
            var btnInsertPhotoWall = transform.FindDeepChildComponent<Button>("BtnInsertImageListImageWall", true);
            btnInsertPhotoWall.onClick.AddListener(OnBtnInsertPhotoWallClick);
            _txtImage_Wall = transform.FindDeepChildComponent<Text>("BtnInsertImageListImageWall/Text", true);
            btnInsertPhotoWall?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgMoreImageBtnInsertPhotoWall"));
            var btnInsertPanorama = transform.FindDeepChildComponent<Button>("BtnInsertPanorama", true);
            btnInsertPanorama.onClick.AddListener(OnInsertPanoramaClick);
            _txtPanorama = transform.FindDeepChildComponent<Text>("BtnInsertPanorama/Text", true);
            btnInsertPanorama?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgMoreImageBtnInsertPanorama"));
            // Paired with the unsubscribe in OnExit, so a closed menu stops reacting to state
            // changes.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            RegisterModal();
        }
        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UnregisterModal();
        }
        void OnBtnInsertImageClick()
        {
            CloseSelf();
            if (onInsertImageClickEvent != null)
            {
                // The statistic flag is set only when a callback exists to perform the insert.
                StatisticEventImpl.Instance.IsMoreImageInsert = true;
                onInsertImageClickEvent(); ;
            }
        }

        void OnBtnInsertPhotoWallClick()
        {
            CloseSelf();
            var dlgSelect = UIManager.Instance.Open<DlgSelectPhotoWall>();
            dlgSelect.onBtnImageWallBarClickEvent = onCreatePhotoWallFinishEvent;
        }

        private void OnInsertPanoramaClick()
        {
            CloseSelf();

            var fliter = FileExtendHelper.Instance.GetImageFilter();
            // A null or empty result, such as a cancelled picker, skips the import, but the click
            // statistic below is still recorded.
            string selectPath = FilePickerUtility.OpenFilePicker(fliter, "", "选择文件");
            if (!string.IsNullOrEmpty(selectPath))
            {
                // A new GUID keys a res spot that records the file and page. The cache callback
                // looks the spot up, clears it, and continues only if it was still found and at
                // least one resource was cached.
                string resspotGuid = System.Guid.NewGuid().ToString();
                ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string>() { selectPath },
                     FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

                ResFactory.Instance.SaveLocalResourceToCache(selectPath, delegate (Dictionary<string, string> dicRes, string errMsg)
                {
                    ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                    ResFactorySync.Instance.ClearResSpot(resspotGuid);

                    if (resSpot != null && dicRes.Count > 0)
                    {
                        //全景图初始化
                        SceneThemePanoramaMgr.OnLoadTextureComplete -= OnPanoramaTextureLoadComplete;
                        // Removing before adding keeps at most one subscription from this handler,
                        // even after repeated imports. The handler also removes itself when it
                        // runs.
                        SceneThemePanoramaMgr.OnLoadTextureComplete += OnPanoramaTextureLoadComplete;
                        // Only the first cached entry is used: its key becomes the panorama key
                        // and its value the texture to load.
                        var addOne = dicRes.ElementAt(0);
                        SceneThemePanoramaMgr.CreatePanorama(addOne.Key);
                        SceneThemePanoramaMgr.LoadTexture(addOne.Value, addOne.Key);
                    }
                });
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ImageClick]);
        }


        /// <summary>
        /// Only a transition into Edit closes the menu; None and Play are ignored.
        /// </summary>
        void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Edit:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Play:
                    break;
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            _txtImage.text = MultiLanguageDef.MenuBar_Image;
            _txtImage_Wall.text = MultiLanguageDef.MenuBar_Image_Wall;
            _txtPanorama.text = MultiLanguageDef.MenuBar_Image_Panorama;
        }

        void InsertPhotoWall()
        {
            // With no open file or page there is nowhere to add the item, so the menu just closes.
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
            {
                CloseSelf();
                return;
            }

            string filter = MultiLanguageDef.COMMON_IMAGE_FILE_FILTER;
            string[] selectPaths = FilePickerUtility.OpenMultiFilesPicker(filter, "", "选择文件");
            if (selectPaths != null && selectPaths.Length > 0)
            {
                // The count must be between 2 and 20 inclusive. For example, 1 or 21 files show an
                // alert and close. A null or empty selection skips straight to the final
                // CloseSelf.
                if (selectPaths.Length < 2)
                {
                    DlgSimpleAlert.Open("请至少选择2张图片！");
                    CloseSelf();
                    return;
                }
                else if (selectPaths.Length > 20)
                {
                    DlgSimpleAlert.Open("图片总数大于20,无法插入");
                    CloseSelf();
                    return;
                }
                List<string> imgPaths = new List<string>();
                for (int i = 0; i < selectPaths.Length; i++)
                {
                    imgPaths.Add(selectPaths[i]);
                }

                string resspotGuid = System.Guid.NewGuid().ToString();
                ResFactorySync.Instance.AddResSpot(resspotGuid, imgPaths,
                     FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

                ResFactory.Instance.SaveLocalResourcesToCache(imgPaths, delegate (Dictionary<string, string> dicRes, string errMsg)
                {
                    ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                    ResFactorySync.Instance.ClearResSpot(resspotGuid);

                    if (resSpot != null)
                    {
                        //new photowall item
                        List<string> imgPathList = new List<string>();
                        List<string> resFileList = new List<string>();
                        // Each cached key goes into ResFiles and its value into ImgPathList at the
                        // same index, so the two lists stay aligned in dictionary enumeration
                        // order.
                        foreach (var item in dicRes.Keys)
                        {
                            resFileList.Add(item);
                            imgPathList.Add(dicRes[item]);

                        }

                        var data = new ItemDataPhotoWall();
                        data.LocalPosition = UnityEngine.Vector3.zero;
                        data.LocalScale = UnityEngine.Vector3.one;
                        data.LocalRotation = UnityEngine.Vector3.zero;
                        data.PlayMode = PhotoWallPlayMode.ClickPlay;
                        data.ImgPathList = imgPathList;
                        // The photo wall always starts centered, unscaled, set to click-to-play,
                        // with a fixed 1148 by 748 screen size.
                        data.ScreenSize = new Vector2(1148f, 748f);
                        data.ResFiles.AddRange(resFileList);
                        var comp = new PhotoWallComp();
                        comp.itemDataPhotoWall = data;
                        // The same data object is assigned to both fields of the component.
                        comp.Data = data;
                        // The item goes to the file and page stored in the res spot, not to
                        // whatever is current when the callback runs.
                        FileManager.Instance.AddItem(resSpot.File, resSpot.Page, comp);

                        var op = DependencyInjection.Container.Resolve<ArtificialOperationItem>();
                        op.OnAddItem(resSpot.File, resSpot.Page, comp);
                        if (onCreatePhotoWallFinishEvent != null)
                        {
                            onCreatePhotoWallFinishEvent();
                        }
                    }
                });
            }
            // Reached after the picker whether or not files were chosen.
            CloseSelf();
        }

        void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }
        /// <summary>
        /// Places the items panel at the bottom-left corner of the given rect. GetWorldCorners puts
        /// that corner at index 0; it is converted to screen pixels through the UI camera, rounded,
        /// and y is shifted down by the screen height. For example, a corner at screen (300.4,
        /// 900.6) on a 1080-pixel-high screen gives (300, -179).
        /// </summary>
        public void SetPosByRect(RectTransform rect)
        {
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);

            Vector3 anchorPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            anchorPos.x = Mathf.RoundToInt(anchorPos.x);
            anchorPos.y = Mathf.RoundToInt(anchorPos.y) - Screen.height;
            _itemsPanel.anchoredPosition = anchorPos;
        }

        private void OnPanoramaTextureLoadComplete(bool success, string panoramaKey, Texture2D tex, int errorCode)
        {
            // Unsubscribes first, so one load completion is handled once.
            SceneThemePanoramaMgr.OnLoadTextureComplete -= OnPanoramaTextureLoadComplete;
            if (success)
            {
                List<PageInstance> pageList = new List<PageInstance>();
                List<int> pageIndexList = new List<int>();

                var curPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                var insertIndex = curPageIndex + 1;

                // Inserts three pages that share the panorama key, with TrackIndex 0, 1 and 2. If
                // the current page index is 4, they go to indices 5, 6 and 7, and the view then
                // switches to page 5.
                for (int i = 0; i < 3; i++)
                {
                    var page = new PageInstance();
                    page.PanoramaKey = panoramaKey;
                    page.TrackIndex = i;
                    pageList.Add(page);
                    pageIndexList.Add(insertIndex + i);
                }

                FileManager.Instance.InsertPage(FileManager.Instance.CurrentFile, pageList, pageIndexList);
                Debug.LogError($"SwitchCurrentPage:{insertIndex}");
                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, insertIndex);
            }
            else
            {
                // Error codes 1 and 2 get their own localized toasts; any other code gets a fixed
                // message.
                if (errorCode == 1)
                {
                    DlgToast.ShowToast(MultiLanguageDef.Panorama_Toast_ImageValidTips);
                }
                else if (errorCode == 2)
                {
                    DlgToast.ShowToast(MultiLanguageDef.Panorama_Toast_Resolution);
                }
                else
                {
                    DlgToast.ShowToast("加载全景图失败");
                }
            }
        }

        #region IModal
        /// <summary>
        /// Called at the end of OnEnter and paired with UnregisterModal in OnExit.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion
    }
}
