/*
 * A modal dialog for choosing a photo-wall animation style and then inserting a photo wall of
 * user-picked images into the current page. On entry it caches its child widgets and sorts every
 * style key from PWAnimStyleData.PWAnimDatas into an all-styles list and three category lists.
 * Left-hand category toggles call SwithPage, which refills the centre toggle list through
 * ReshCenterData. Picking a centre toggle records currentShowType, shows that style's explanation
 * and starts a coroutine that plays its GIF preview. Confirm opens a file picker, caches 2 to 20
 * chosen files asynchronously and builds the photo-wall item in the callback; Confirm and Cancel
 * both close the dialog.
 */
using EltaTix;
using EltaTix.UI.PhotoWallEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using _3DPPT_IMAGE;
using GarreLor;
using SylaTec;
using GalroRo;
using PriviZo.ActionComponent;
using GifPlugin.FreeImage;
using Autofac;

namespace EltaTix
{
    using SylaTec;
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgselectphotowall.ab")]
    public class DlgSelectPhotoWall : DlgModelBase, IModal
    {
        private Button _btnConfirm;
        private Button _btnCancle;
        private Button _closeBtn;
        private Text _textExplain;
        private RectTransform _centerRect;
        private GameObject _itemshowTypePrefab;
        private GameObject _rawImageGifprefab;

        /// <summary>
        /// Left-hand category toggles; a toggle's position here is the id it passes back through
        /// calldata, and the case number used by SwithPage and CenterTogClick.
        /// </summary>
        private List<PhotoWallTogEvent> LeftTogs = new List<PhotoWallTogEvent>();
        /// <summary>
        /// Pool of centre toggles, grown on demand by ReshCenterData and reused across pages;
        /// surplus entries are hidden rather than destroyed.
        /// </summary>
        private List<PhotoWallTogEvent> CentTogs = new List<PhotoWallTogEvent>();
        /// <summary>
        /// Every style key in PWAnimDatas enumeration order; the other three lists hold subsets by
        /// photoItemParentType, and index i in the active list matches centre toggle i.
        /// </summary>
        private List<PhotoWallShowType> AllTypes = new List<PhotoWallShowType>();
        private List<PhotoWallShowType> orderTypes = new List<PhotoWallShowType>();
        private List<PhotoWallShowType> contrastTypes = new List<PhotoWallShowType>();
        private List<PhotoWallShowType> psTypes = new List<PhotoWallShowType>();

        /// <summary>
        /// Shown in place of the centre list when the active category has no styles.
        /// </summary>
        private GameObject ModeTips;

        /// <summary>
        /// Covers the dialog once Confirm is pressed; hidden on entry.
        /// </summary>
        public GameObject MaskPanel;


        /// <summary>
        /// 中转：左侧选中
        /// </summary>
        private int leftIndex = 0;
        /// <summary>
        /// 中转：右侧选中
        /// </summary>
        private PhotoWallShowType currentShowType = PhotoWallShowType.TypeExtend;

        /// <summary>
        /// Index of the selected centre toggle within the active list, or -1 while a page is being
        /// rebuilt or is empty.
        /// </summary>
        private int currentCenterId = 0;
        private Transform _gifContent;

        #region UI Event
        /// <summary>
        /// Raised only after a photo wall was actually added, from inside the asynchronous cache
        /// callback.
        /// </summary>
        [HideInInspector]
        public UnityAction onBtnImageWallBarClickEvent;
        
        #endregion

        #region Life

        /// <summary>
        /// Looks up child widgets by fixed hierarchy paths and hides the two templates (the GIF
        /// RawImage and the centre item) so only their clones appear. The lookups must come before
        /// InitData, which calls SwithPage and so uses the centre list, explanation text and
        /// confirm button.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            Transform pnlContent = transform.Find("Panel")?.GetComponent<Transform>();
            pnlContent.AddComponent<UIMiddleCenterAdapter>();
            _btnConfirm = transform.FindDeepChildComponent<Button>("BtnConfirm");
            _btnCancle = transform.FindDeepChildComponent<Button>("BtnCancle");
            _closeBtn = transform.Find("Panel/Head/CloseBtn").GetComponent<Button>();
            _textExplain = transform.FindDeepChildComponent<Text>("TextExplain");
            _rawImageGifprefab = transform.Find("Panel/Body/PanelRight/GifContent/RawImageGif").gameObject;
            _rawImageGifprefab.SetActive(false);
            _gifContent= transform.Find("Panel/Body/PanelRight/GifContent");
            _centerRect = transform.Find("Panel/Body/PanelCenter/Center/Viewport/Content").GetComponent<RectTransform>();
            _itemshowTypePrefab = _centerRect.Find("ItemShowType").gameObject;
            ModeTips = transform.Find("Panel/Body/PanelCenter/ModeTips").gameObject;
            ModeTips.SetActive(false);
            _itemshowTypePrefab.SetActive(false);
            MaskPanel = transform.Find("MaskPanel").gameObject;
            MaskPanel.SetActive(false);
            _btnConfirm.onClick.AddListener(OnBtnConfirmClick);
            _btnCancle.onClick.AddListener(OnBtnCancleClick);
            _closeBtn.onClick.AddListener(OnBtnCancleClick);
           
            InitData();

            RegisterModal();
        }

        /// <summary>
        /// Pairs with RegisterModal at the end of OnEnter.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();

            UnregisterModal();
        }

        #endregion

        #region Func
        /// <summary>
        /// Clears the four type lists before refilling them, so repeated calls do not duplicate
        /// keys.
        /// </summary>
        private void InitData()
        {
            AllTypes.Clear();
            orderTypes.Clear();
            contrastTypes.Clear();
            psTypes.Clear();
            //eg.根据前面重组后的数据适配3D界面的列表，标记出串行、并行、和串并行的相册类型，填充到对应的列表中
            foreach (var item in PWAnimStyleData.PWAnimDatas)
            {
                AllTypes.Add(item.Key);
                // A key whose parent type matches none of the three cases appears only in
                // AllTypes.
                switch (item.Value.photoItemParentType)
                {
                    case PhotoItemParentType.order:
                        orderTypes.Add(item.Key);
                        break;
                    case PhotoItemParentType.contrast:

                        contrastTypes.Add(item.Key);

                        break;
                    case PhotoItemParentType.psType:

                        psTypes.Add(item.Key);
                        break;
                    default:
                        break;
                }
            }

            var leftRect = this.transform.Find("Panel/Body/LeftPanel");
            // id counts only children that carry PhotoWallTogEvent, so it stays equal to that
            // toggle's index in LeftTogs even when other children are mixed in.
            int id = 0;
            foreach (Transform child in leftRect)
            {
                PhotoWallTogEvent item = null;
                item = child.GetComponent<PhotoWallTogEvent>();
                if (item != null)
                {
                    LeftTogs.Add(item);
                }
                else
                {
                    continue;
                }

                // All toggles start off and white; the first one is then switched on and
                // highlighted by hand below.
                item.tog.isOn = false;
                item.text.color = Color.white;
                item.callback += LeftTogClick;
                item.calldata = new object[] { id };
                id++;
            }
            // Requires at least one left toggle; index 0 is the all-styles page, loaded directly
            // by SwithPage(0) with the same highlight colour LeftTogClick uses.
            LeftTogs[0].tog.isOn = true;
            LeftTogs[0].text.color = new Color(1f, 0.7647059f, 0f, 1f);
            SwithPage(0);

        }

        /// <summary>
        /// objs[0] is the index stored in calldata. Switching on highlights the toggle, loads its
        /// page and makes it non-interactable so clicking it again cannot switch it off; switching
        /// off restores white and interactability.
        /// </summary>
        private void LeftTogClick(object[] objs, bool value)
        {
            int id = (int)objs[0];
            if (value)
            {
                LeftTogs[id].text.color = new Color(1f, 0.7647059f, 0f, 1f);
                SwithPage(id);
                LeftTogs[id].tog.interactable = false;
            }
            else
            {
                LeftTogs[id].text.color = Color.white;
                LeftTogs[id].tog.interactable = true;
            }
        }

        /// <summary>
        /// 切换右侧glist
        /// </summary>
        /// <param name="id"></param>
        private void SwithPage(int id)
        {
            // Stored before the refresh because CenterTogClick, called from inside ReshCenterData,
            // reads leftIndex to choose which list to index.
            leftIndex = id;
            //eg.根据右侧显示的类型刷新对应的数据
            switch (id)
            {
                // Ids outside 0 to 3 update leftIndex but leave the centre list unchanged.
                case 0:
                    ReshCenterData(AllTypes);
                    break;
                case 1:
                    ReshCenterData(orderTypes);
                    break;
                case 2:
                    ReshCenterData(contrastTypes);
                    break;
                case 3:
                    ReshCenterData(psTypes);
                    break;
            }
        }

        /// <summary>
        /// 根据右侧显示的类型刷新对应的数据
        /// </summary>
        /// <param name="showTypes"></param>
        private void ReshCenterData(List<PhotoWallShowType> showTypes)
        {
            //如果中心的tog的数量多于数据的长度，那么就多余的进行关闭使其不可见
            for (int i = showTypes.Count; i < CentTogs.Count; i++)
            {
                CentTogs[i].gameObject.SetActive(false);
            }

            // Reset so an index from the previous page (say 3, on a page with only 2 items) is
            // never used; the loop sets it to 0 when it selects the first item.
            currentCenterId = -1;
            if (showTypes.Count > 0)
            {
                ModeTips.SetActive(false);
            }
            else
            {
                // Empty category: show the tip, remove the preview GIF, clear the text and disable
                // Confirm, since currentShowType still holds a style from another page.
                ModeTips.SetActive(true);

                if (_gifCompl != null)
                {
                    _gifCompl.Delete();
                    if (Application.isEditor)
                    {
                        DestroyImmediate(_gifCompl);
                    }
                    else
                    {
                        Destroy(_gifCompl);
                    }
                }

                _textExplain.text = string.Empty;

                _btnConfirm.interactable = false;

                return;
            }
            for (int i = 0; i < showTypes.Count; i++)
            {
                var showType = showTypes[i];
                PhotoWallTogEvent item = null;
                //如果当前下标大于Tog数组
                //判断Array越界 保护数据
                if (i >= CentTogs.Count)
                {
                    // Pool too small: clone the hidden template under the content rect; the
                    // callback is attached only here, at creation, so reused toggles are not
                    // subscribed twice.
                    var go = GameObject.Instantiate(_itemshowTypePrefab);
                    item = go.GetComponent<PhotoWallTogEvent>();
                    go.transform.SetParent(_centerRect.transform, false);
                    go.SetActive(true);
                    item.callback += CenterTogClick;
                    CentTogs.Add(item);
                }
                else
                {
                    item = CentTogs[i];
                    item.gameObject.SetActive(true);
                }

                // The toggle reports its position i, not the style; CenterTogClick maps it back to
                // a style through leftIndex.
                item.calldata = new object[] { i };
                var dataModel = PWAnimStyleData.PWAnimDatas[showType];
                // Thumbnail paths are relative to StreamingAssets, so a tumbpath of "a/b.png"
                // loads streamingAssetsPath + "/a/b.png".
                string tumbpath = Application.streamingAssetsPath + "/" + dataModel.tumbpath;
                item.raw.texture = ImageLoader.Instance.LoadTexture2D(tumbpath);

                // Only the first item is preselected and recorded as currentShowType.
                if (i == 0)
                {
                    currentCenterId = i;
                    this.currentShowType = showType;
                    item.tog.isOn = true;
                }
                else
                {
                    item.tog.isOn = false;
                }
            }
            // With a non-empty list this is always 0 here; calling CenterTogClick directly loads
            // the preview and explanation without relying on the toggle's own change event.
            if (currentCenterId >= 0)
            {
                CenterTogClick(new object[] { currentCenterId }, true);
            }

            _btnConfirm.interactable = true;
        }

        private UniGifComponent _gifCompl;
        /// <summary>
        /// Selecting maps the index through the active list to a style, replaces the GIF preview
        /// and sets the explanation text; deselecting only makes the toggle clickable again.
        /// </summary>
        private void CenterTogClick(object[] objs, bool value)
        {
            int id = (int)objs[0];
            if (value)
            {
                // Switching the old toggle off keeps a single selection; when id equals the
                // current index (the call from ReshCenterData) nothing is switched off.
                if (currentCenterId != -1)
                {
                    if (currentCenterId != id)
                        CentTogs[currentCenterId].tog.isOn = false;
                }
                CentTogs[id].tog.interactable = false;
                //eg.根据右侧的类型选定，找到对应的数组下标，然后拿到对应的枚举类型
                switch (leftIndex)
                {
                    case 0:
                        this.currentShowType = AllTypes[id];
                        break;
                    case 1:
                        this.currentShowType = orderTypes[id];
                        break;
                    case 2:
                        this.currentShowType = contrastTypes[id];
                        break;
                    case 3:
                        this.currentShowType = psTypes[id];
                        break;
                    default:
                        break;
                }


                PWAnimData dataModel = PWAnimStyleData.PWAnimDatas[currentShowType];
                string gifimagePath = Application.streamingAssetsPath + "/" + dataModel.gifpath;
                // The previous preview component is deleted before a new one is started, so
                // _gifCompl only tracks the latest GIF.
                if (_gifCompl != null)
                {
                    _gifCompl.Delete();
                    if (Application.isEditor)
                    {
                        DestroyImmediate(_gifCompl);
                    }
                    else
                    {
                        Destroy(_gifCompl);
                    }
                }
                
               StartCoroutine(GifLoading(gifimagePath));

                // The explanation text is taken from PWanimExplainls at the style's
                // PWanimExplainIndex.
                string explain = PWAnimStyleData.PWanimExplainls[dataModel.PWanimExplainIndex];
                _textExplain.text = explain;

                // Recorded last so the switch-off check above still compared against the previous
                // index.
                currentCenterId = id;
            }
            else
            {
                CentTogs[id].tog.interactable = true;
            }

        }

        /// <summary>
        /// Clones the hidden GIF template under _gifContent, attaches a UniGifComponent and
        /// initialises it with the folder and file name split from the path, plus the image cache
        /// path. It yields once, to the end of the frame, after all setup.
        /// </summary>
        private IEnumerator GifLoading(string imagePath)//本地加载gif播放
        {
            GameObject go = GameObject.Instantiate(_rawImageGifprefab);
            // The parent is set with worldPositionStays true, so scale and anchored position are
            // reset next to centre the clone in the content.
            go.transform.SetParent(_gifContent,true);
            go.transform.localScale=Vector3.one;
            go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            _gifCompl = go.GetOrAddComponent<UniGifComponent>();
            
            if (_gifCompl != null)
            {
                var gifName = Path.GetFileName(imagePath);
                // Removing the file name leaves the folder with its trailing separator:
                // ".../gif/a.gif" gives ".../gif/" and "a.gif".
                var gifPath = imagePath.Replace(gifName, string.Empty);
                Debug.Log($"## Uni Output ## module:ImageComponent cls:ItemImageComp func:ReflushImage info: gif Path {gifPath}");
                Debug.Log($"## Uni Output ## module:ImageComponent cls:ItemImageComp func:ReflushImage info: gif Name {gifName}");
                _gifCompl.Init(gifPath, gifName, true, false, true, false, _3DPPT_IMAGE.Singleton<_3DPPT_IMAGE.ImageCompInitialize>.Instance.CachePath);
                _gifCompl.RawImgCompl = go.GetComponent<RawImage>();
            }


            go.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        private void OnBtnConfirmClick()
        {
            // The mask is shown before the picker opens; InsertPhotoWall closes the dialog
            // afterwards.
            MaskPanel.SetActive(true);
            InsertPhotoWall();
        }

        /// <summary>
        /// Needs an open file and page. Without them, or when the picker returns nothing, fewer
        /// than 2 or more than 20 files, nothing is inserted and the dialog still closes.
        /// </summary>
        private void InsertPhotoWall()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                // Win32 filter format: description and pattern, each ended by a NUL character.
                string ext = "图片文件(*.jpg;*.png;*.gif;*.bmp;*.jpeg)\0*.jpg;*.png;*.gif;*.bmp;*.jpeg\0";
                string[] selectedFiles = FilePickerUtility.OpenMultiFilesPicker(ext, "", "选择文件");
                if (selectedFiles != null && selectedFiles.Length > 0)
                {
                    if (selectedFiles.Length < 2)
                    {
                        DlgSimpleAlert.Open("插入图片墙时,选择的图片数量小于2,无法插入");
                    }
                    else if (selectedFiles.Length > 20)
                    {
                        DlgSimpleAlert.Open("图片总数大于20,无法插入");
                    }
                    else
                    {
                        List<string> selectedFileList = new List<string>();
                        for (int i = 0; i < selectedFiles.Length; i++)
                        {
                            selectedFileList.Add(selectedFiles[i]);
                        }

                        // The GUID ties the file and page that are current now to the callback,
                        // which builds the item on resSpot.File and resSpot.Page.
                        string resspotGuid = Guid.NewGuid().ToString();
                        ResFactorySync.Instance.AddResSpot(resspotGuid, selectedFileList, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                        ResFactory.Instance.SaveLocalResourcesToCache(selectedFileList,
                            (Dictionary<string, string> dicRes, string errMsg) =>
                            {
                                ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                                // The spot is read and then cleared; the item is built only when a
                                // spot was found.
                                ResFactorySync.Instance.ClearResSpot(resspotGuid);
                                if (resSpot != null)
                                {
                                    List<string> finalPaths = new List<string>();
                                    List<string> resFiles = new List<string>();

                                    // Each key goes to ResFiles and its value to ImgPathList at
                                    // the same position, so the two lists stay paired.
                                    foreach (string key in dicRes.Keys)
                                    {
                                        resFiles.Add(key);
                                        finalPaths.Add(dicRes[key]);
                                    }

                                    ItemDataPhotoWall itemDataPhotoWall = new ItemDataPhotoWall();
                                    itemDataPhotoWall.LocalPosition = new Vector3(0, 0, 0);
                                    itemDataPhotoWall.LocalScale = Vector3.one;
                                    itemDataPhotoWall.LocalRotation = Vector3.zero;
                                    itemDataPhotoWall.PlayMode = PhotoWallPlayMode.AutoPlay;
                                    itemDataPhotoWall.ImgPathList = finalPaths;
                                    itemDataPhotoWall.ScreenSize = new Vector2(500, 500);
                                    itemDataPhotoWall.ResFiles.AddRange(resFiles);
                                    // currentShowType is read when the callback runs.
                                    itemDataPhotoWall.ShowType = currentShowType;

                                    PhotoWallComp photoWallComp = new PhotoWallComp();
                                    photoWallComp.itemDataPhotoWall = itemDataPhotoWall;
                                    photoWallComp.Data = itemDataPhotoWall;

                                    // Order: add the item, adjust its position against the page's
                                    // items, record it with ArtificialOperationItem, then replace
                                    // its resource registration with ResFiles.
                                    FileManager.Instance.AddItem(resSpot.File, resSpot.Page, photoWallComp);
                                    ItemHelper.AdaptionPosition(photoWallComp, resSpot.Page.ListItems);
                                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(resSpot.File, resSpot.Page, photoWallComp);
                                    FileManager.Instance.RemoveRes(photoWallComp);
                                    FileManager.Instance.AddRes(photoWallComp, itemDataPhotoWall.ResFiles);

                                    onBtnImageWallBarClickEvent?.Invoke();
                                }
                            }, null);
                    }
                }
            }
            // Runs on every path, whether or not anything was inserted.
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void OnBtnCancleClick()
        {
            UIManager.Instance.Close(this);
        }


        /// <summary>
        /// Called at the end of OnEnter; UnregisterModal is called from OnExit.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal((IModal)this);
        }

        #endregion
    }
}
