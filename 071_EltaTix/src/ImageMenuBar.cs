/*
 * Drives the image toolbar: it mirrors the current selection of image items into border,
 * border-thickness and image-cut controls, and turns clicks, slider drags and border-style hovers
 * into changes on those items. OnSelectedItemsChange rebuilds the list of selected image
 * components and calls RefreshPanel, which derives from that list the shared border id, the shared
 * thickness and which controls are enabled or lit. Each edit is wrapped in an undo record that
 * captures item state before and after, is pushed to the undo manager and is followed by a page
 * snapshot. Hovering a border style previews it, leaving restores the old border, and clicking
 * keeps the preview and commits it.
 */
using _3DPPT_IMAGE;
using Autofac;
using ND3DPPTCommon;
using SylaTec;
using EltaTix.UI.ScreenAdapt;
using PriviZo.ItemCut;
using LitJson;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using Newtonsoft.Json.Linq;
using GalroRo;
using EltaTix.UI.PhotoWall;
using EltaTix.UndoRedoOperations;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace EltaTix
{
    using SylaTec;
    /// <summary>
    /// Gets its selection through OnSelectedItemsChange and hooks its buttons and slider once, in
    /// OnInitialise.
    /// </summary>
    internal sealed class ImageMenuBar : MenuBarBase
    {
        /// <summary>
        /// Panel of border-style entries; its hover and click callbacks come back into
        /// OnPointerEnterItem, OnPointerExitItem and OnPointerClickItem.
        /// </summary>
        private BorderStyleGroupPanel _borderStyleGroupPanel;
        private PhotoFrameCtrl _photoFrameCtrl;
        /// <summary>
        /// Image components of the current selection, rebuilt on every selection change; the other
        /// items in the selection are left out.
        /// </summary>
        private List<ItemImageComp> _itemImageComps;
        /// <summary>
        /// Frame ids of the selected images taken on hover; OnPointerExitItem uses them to restore
        /// each image by matching index.
        /// </summary>
        private List<string> _idsBeforeEnterItem;
        /// <summary>
        /// Undo record for border changes; OnPointerClickItem pushes the one that the latest hover
        /// built.
        /// </summary>
        private UndoRedoItemImageBorder undoRedoItemImageBorder;
        /// <summary>
        /// Undo record for a thickness change, created by StartRecordThick and closed by
        /// EndRecortThick.
        /// </summary>
        private UndoRedoItemImageThick undoRedoItemImageThick;
        private Transform _thickPanelTrans;
        private Slider _sliderThick;
        private Text _textPercent;
        private Button _btnAdd;
        private Button _btnSub;
        private Button _btnClearBorder;
        private Button _btnBorderFactor;
        private Button _btnImageCut;
        private Button _btnMoreImageCut;
        private Transform _btnCutText;
        private Image _imageCutIcon;
        /// <summary>
        /// Set when a border style is clicked, so the pointer-exit that follows keeps the preview
        /// instead of restoring the old border.
        /// </summary>
        private bool _isItemClick = false;
        /// <summary>
        /// Step of the + and - buttons as a fraction of the slider's maximum.
        /// </summary>
        private float _sensitive = 0.1f;
        /// <summary>
        /// Frame id that all selected images share, or empty when there is no selection or the ids
        /// differ.
        /// </summary>
        public string currentBorderId = string.Empty;
        /// <summary>
        /// Frame sizes that the items had before the latest slider change; after a drag,
        /// OnSliderPointerUp may use them as the undo start state.
        /// </summary>
        private List<float> sThicks = new List<float>();
        /// <summary>
        /// Border factors of framed items when the slider is pressed, compared with pointUpThicks
        /// on release.
        /// </summary>
        private List<float> pointDownThicks = new List<float>();
        private List<float> pointUpThicks = new List<float>();

        public JArray borderDatas;

        float _currentBorderThick;

        MenuContainer container;

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // Loads the reset-item bar from an asset bundle and docks it at a fixed local offset;
            // the background's vertical offset is scaled with the screen ratio so it stays aligned
            // at other resolutions.
            var go = LoadABGameObject(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab"));

            if (go != null)
            {
                go.transform.SetParent(transform);
                go.AddComponent<ResetItemMenuBar>();
                go.transform.localScale = Vector3.one;
                go.transform.localEulerAngles = Vector3.zero;
                go.transform.localPosition = new Vector3(1240, -50, 0);
                go.transform.Find("BtnResetItem/BG").GetComponent<RectTransform>().localPosition = new Vector3(0
                    , -29 * ScreenResolutionHelper.ScaleRatio, 0);
            }

            // Border configuration read once at start and kept in a public field.
            borderDatas = DataUtil.ReadJsons("ThirdPlugins/PhotoFrame/pfconfig.json");


            // The thickness panel is looked up by a direct path; the other controls are searched
            // for by name at any depth.
            _thickPanelTrans = transform.Find("BtnTools/ThickPanel");

            _textPercent = transform.FindDeepChildComponent<Text>("TextPercent", true);


            _btnAdd = transform.FindDeepChildComponent<Button>("BtnAdd", true);
            _btnSub = transform.FindDeepChildComponent<Button>("BtnSub", true);
            _sliderThick = _thickPanelTrans.FindDeepChildComponent<Slider>("Slider", true);
            _btnClearBorder = transform.FindDeepChildComponent<Button>("BtnClearBorder", true);
            _btnBorderFactor = transform.FindDeepChildComponent<Button>("BtnBorderFactor", true);
            _btnBorderFactor.onClick.AddListener(OnBtnBorderFactorClick);
            _btnImageCut = transform.FindDeepChildComponent<Button>("BtnImageCut", true);
            _btnImageCut.onClick.AddListener(OnBtnImageCutClick);
            _btnMoreImageCut = transform.FindDeepChildComponent<Button>("BtnMoreImageCut", true);
            // This button opens a menu, so it gets a ButtonExtendPanel whose callback returns the
            // dialog, rather than a plain click listener.
            ButtonExtendPanel btnCut = _btnMoreImageCut.gameObject.AddComponent<ButtonExtendPanel>();
            btnCut.onClick = OnBtnMoreImageCutClick;
            _imageCutIcon = _btnImageCut.transform.FindDeepChildComponent<Image>("nor_Img", true);
            _btnCutText = _btnMoreImageCut.transform.Find("Text");
            var txt = _btnCutText?.GetComponent<Text>();
            if (txt != null)
            {
                txt.text = MultiLanguageDef.STR_IMAGE_CUT_TITLE;
            }

            Transform borderStyleGroupPanelTrans = transform.FindDeepChild("BorderStyleGroupPanel", true);
            _photoFrameCtrl = DependencyInjection.Container.Resolve<PhotoFrameCtrl>();
            // Built after the controls are found, and passed this bar so that its entries can call
            // the hover and click methods below.
            _borderStyleGroupPanel = new BorderStyleGroupPanel(borderStyleGroupPanelTrans, this);


            _btnAdd.onClick.AddListener(onBtnAddClick);
            _btnSub.onClick.AddListener(onBtnSubClick);

            // Every change of the slider value, whether from a drag, from the + and - buttons or
            // from RefreshCurrentBorderThick, runs through OnSliderThickValueChanged and applies
            // the value to the selected items.
            _sliderThick.onValueChanged.AddListener(OnSliderThickValueChanged);


            //添加事件监听器
            EltaTix.UI.Image.OnMouseComponent.AddComponentIn(_sliderThick.transform,
                OnSliderPointerUp, OnSliderPointerDown);

            _btnClearBorder.onClick.AddListener(OnBtnClearBordersClick);

            //PRIRAVEX-12221   需求更改成第一次打开面版，边宽默认为1，后续打开面板，获取选中边宽。
            _currentBorderThick = 1;

            // Registers how the border-style panel and the tool area share width when the bar is
            // resized horizontally.
            this.RegeistHoriAdapt();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Removed again in OnDisable, so each enable and disable cycle adds and removes one
            // listener.
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseDownOutSideThickPanel);

            // Pulls the selection as it stands now, so the controls match it every time the bar is
            // shown.
            var _items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            OnSelectedItemsChange(_items);
        }

        protected override void OnDisable()
        {

            base.OnDisable();
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseDownOutSideThickPanel);
            // Lets the style panel clear its own state whenever the bar is hidden.
            _borderStyleGroupPanel.OnDisable();
        }

        #region   --- 功能区 ---
        /// <summary>
        /// Shows or hides the thickness panel; OnMouseDownOutSideThickPanel hides it again on a
        /// click elsewhere.
        /// </summary>
        void OnBtnBorderFactorClick()
        {
            if (_thickPanelTrans != null)
            {
                _thickPanelTrans.gameObject.SetActive(!_thickPanelTrans.gameObject.activeSelf);
            }
        }
        #region 图片切割功能
        /// <summary>
        /// Works as a toggle: with exactly one non-GIF image selected it enters free cropping, and
        /// if cropping is already active it confirms the crop and leaves cut mode.
        /// </summary>
        void OnBtnImageCutClick()
        {
            if (_itemImageComps != null)
            {
                if (_itemImageComps.Count == 1)
                {
                    var imgcomp = _itemImageComps[0];
                    // gif是动态图片，不可进行切割
                    if (!imgcomp.IsGifImage())
                    {
                        ImageCutEditController imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();

                        if (!imageCutEditController.IsImageCutMode)
                        {
                            //自由裁剪
                            if (imageCutEditController.ImageCutFunc(imgcomp, ImageCutMode.Free, CutProportionType.None, CutShapeBasicType.none))
                            {
                                // Logged only when ImageCutFunc reports that cut mode was entered.
                                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.ImageEditPanel_ImageCut),
                                    new Dictionary<string, string>() { { "CutType", "FreeCut" } });

                                imageCutEditController.SetShapeItemInfo(imgcomp, true, true);
                            }
                        }
                        else
                        {
                            // A second click while cutting commits the cut, so the same button
                            // both enters and leaves the mode.
                            imageCutEditController.ConfirmCut(ImageCutEditController.CutOperateType.None, false, false, false);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the dialog it opened so the ButtonExtendPanel can track it, or null when no menu
        /// is shown; that includes the case where cut mode was already on and is confirmed here
        /// instead.
        /// </summary>
        DlgBase OnBtnMoreImageCutClick()
        {
            if (_itemImageComps != null)
            {
                if (_itemImageComps.Count == 1)
                {
                    var imgcomp = _itemImageComps[0];
                    // gif是动态图片，不可进行切割
                    if (!imgcomp.IsGifImage())
                    {
                        ImageCutEditController imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();

                        if (!imageCutEditController.IsImageCutMode)
                        {
                            //右键菜单按钮，右键菜单内部进入切图模式，为了兼容普通菜单按钮设计，退出切图都是由ctrl层统一做处理
                            DlgContextMenu dlg = UIManager.Instance.Open<DlgContextMenu>();

                            List<MenuElement> menus = new List<MenuElement>();

                            menus.Add(new MenuItemFreeImageCut());
                            menus.Add(new MenuItemRatioImageCut());
                            menus.Add(new MenuItemShapeImageCut());

                            // The three entries offer free, ratio and shape cutting; the menu
                            // items start cut mode themselves.
                            dlg.CreateMenu(menus, true);
                            if (this._btnCutText != null)
                            {
                                Transform btntran = this._btnCutText.transform;
                                if (btntran != null)
                                {
                                    var rectTrans = btntran as RectTransform;
                                    if (rectTrans != null)
                                    {
                                        Vector3[] corners = new Vector3[4];
                                        // GetWorldCorners fills bottom-left, top-left, top-right
                                        // and bottom-right in that order, so corners[3] is the
                                        // bottom-right corner of the label.
                                        rectTrans.GetWorldCorners(corners);

                                        Vector2 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[3]);
                                        // Shifts the menu 1.7 label widths to the left and 0.85
                                        // heights down from that corner; with an 80 by 20 label
                                        // that is 136 pixels left and 17 down, then floored to
                                        // whole pixels.
                                        pos.x -= 1.7f * rectTrans.rect.width;
                                        pos.y -= 0.85f * rectTrans.rect.height;
                                        pos.x = Mathf.FloorToInt(pos.x);
                                        pos.y = Mathf.FloorToInt(pos.y);
                                        dlg.SetPosition(pos);
                                    }
                                }
                            }
                            return dlg;
                        }
                        else
                        {
                            imageCutEditController.ConfirmCut(ImageCutEditController.CutOperateType.None, false, false, false);
                        }


                    }
                }
            }
            return null;
        }


        #endregion
        #endregion

        /// <summary>
        /// Order matters: the border id and thickness are refreshed before the enabled and lit
        /// states, and an exception is logged instead of escaping the selection-change path.
        /// </summary>
        protected override void RefreshPanel()
        {
            try
            {
                base.RefreshPanel();
                RefreshCurrentBorderId();
                RefreshCurrentBorderThick();
                SetItemsIsAbleAndLight();
            }
            catch (Exception e)
            {
                LogHelper.LogError("Cls:ImageMenuBar Func:RefreshPanel Info:" + e);
            }

        }

        /// <summary>
        /// Hover tips are reattached on each language change so they use the current strings.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            _borderStyleGroupPanel.SetLanguage();

            MouseHoverTip.AddMouseHoverTip(_btnClearBorder.gameObject, MultiLanguageDef.TIP_BtnClearBorder);
            MouseHoverTip.AddMouseHoverTip(_btnBorderFactor.gameObject, MultiLanguageDef.TIP_BtnBorderFactor);
            MouseHoverTip.AddMouseHoverTip(_btnSub.gameObject, MultiLanguageDef.TIP_BtnSub);
            MouseHoverTip.AddMouseHoverTip(_sliderThick.gameObject, MultiLanguageDef.TIP_Slider);
            MouseHoverTip.AddMouseHoverTip(_btnAdd.gameObject, MultiLanguageDef.TIP_BtnAdd);
            MouseHoverTip.AddMouseHoverTip(_btnMoreImageCut.gameObject, MultiLanguageDef.STR_IMAGE_CUT_CONTENT);
            MouseHoverTip.AddMouseHoverTip(_btnImageCut.gameObject, MultiLanguageDef.STR_IMAGE_CUT_CONTENT);
            var txt = _btnCutText?.GetComponent<Text>();
            if (txt != null)
            {
                txt.text = MultiLanguageDef.STR_IMAGE_CUT_TITLE;
            }
        }

        /// <summary>
        /// Finds the thickness the selection shares, stops at the first image without a frame or
        /// with a different border factor, and puts the result on the slider and in the percent
        /// labels.
        /// </summary>
        void RefreshCurrentBorderThick()
        {
            float _curBorderThick = 1;
            bool _isFirst = false;
            // With nothing selected the text shows 0%, but the slider is put at 1 by the line that
            // sets _currentBorderThick.
            if (_itemImageComps == null || _itemImageComps.Count == 0)
            {
                _curBorderThick = 0;
            }
            else
            {
                float firstItemThick = 1;
                for (int i = 0; i < _itemImageComps.Count; i++)
                {
                    //找到第一个边框不为"(无边框)"的项
                    if (_itemImageComps[i].GetFrameid() != "")
                    {
                        _isFirst = true;
                        float _value = _itemImageComps[i].frame.GetBorderFactor();
                        // The loop breaks when item 0 has no frame, so when this line is reached
                        // item 0 is framed and its factor is the reference.
                        if (i == 0)
                        {
                            firstItemThick = _value;
                        }

                        // Mixed factors, for example 0.5 and 0.8, leave _curBorderThick at its
                        // start value of 1, so the slider shows 100%.
                        if (_value != firstItemThick)
                            break;

                        if (i == _itemImageComps.Count - 1)
                        {
                            _curBorderThick = firstItemThick;
                        }
                    }
                    else
                    {
                        // One unframed image sets the shown thickness to 0; if an earlier image
                        // had a frame, _isFirst is true and the slider goes to 0 as well.
                        _curBorderThick = 0;
                        break;
                    }
                }
            }

            // Only when no framed image was seen before the loop stopped does a value of 0 or less
            // fall back to 1 on the slider; for example two images with factor 0.5 give 0.5 and
            // show 50%.
            _currentBorderThick = (!_isFirst && _curBorderThick <= 0) ? 1f : _curBorderThick;
            // Setting the value fires OnSliderThickValueChanged, which writes this thickness back
            // to the items.
            _sliderThick.value = _currentBorderThick;

            //更新 slider的显示
            ChangePercentText(_curBorderThick);
            CheckSliderButtonInteractable(_sliderThick.value);

        }

        /// <summary>
        /// Sets currentBorderId only when every selected image has the same frame id, including the
        /// empty id of an image without a frame; otherwise it stays empty.
        /// </summary>
        void RefreshCurrentBorderId()
        {
            currentBorderId = string.Empty;

            if (_itemImageComps != null && _itemImageComps.Count != 0)
            {
                //多个图片选中时，比较他们边框ID是否相同
                string firstItemId = _itemImageComps[0].GetFrameid();
                for (int i = 0; i < _itemImageComps.Count; i++)
                {
                    string itemId = _itemImageComps[i].GetFrameid();

                    if (firstItemId != itemId)
                        break;

                    if (i == _itemImageComps.Count - 1)
                    {
                        currentBorderId = firstItemId;
                    }
                }
            }
        }

        //需求根据边框颜色显示白色还会灰色 PRIRAVEX-7749
        void SetItemsIsAbleAndLight()
        {
            // With no image selected, the border buttons and all style entries are disabled and
            // none is lit.
            if (_itemImageComps == null || _itemImageComps.Count == 0)
            {
                SetBtnBordersIsAble(false);
                _borderStyleGroupPanel.SetAllBorderStyleItemsIsAble(false);
                _borderStyleGroupPanel.SetBorderStyleItemLight(-1);
            }
            else
            {
                if (_imageCutIcon != null)
                {
                    // The cut icon shows its disabled sprite unless exactly one non-GIF image is
                    // selected, which matches the checks in the two cut handlers.
                    if (_itemImageComps.Count != 1 || _itemImageComps[0].IsGifImage())
                    {
                        _imageCutIcon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "btn_ImageCut_dis");
                    }
                    else
                    {
                        _imageCutIcon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "btn_ImageCut_nor");
                    }
                }


                bool _hasBDID = false;
                bool _BDIDisDiff = false;
                string _firstBDID = string.Empty;
                for (int i = 0; i < _itemImageComps.Count; i++)
                {
                    string _frameid = _itemImageComps[i].GetFrameid();
                    // An image without a frame ends the scan with _hasBDID false, whatever the
                    // earlier images had.
                    if (string.IsNullOrEmpty(_frameid))
                    {
                        _hasBDID = false;
                        break;
                    }
                    else
                    {
                        _hasBDID = true;

                        if (string.IsNullOrEmpty(_firstBDID))
                        {
                            _firstBDID = _frameid;
                        }
                        else
                        {
                            if (_firstBDID != _frameid)
                            {
                                _BDIDisDiff = true;
                            }
                        }
                    }
                }

                if (_hasBDID)
                {
                    // All images are framed but with different ids: everything is enabled and no
                    // style is lit.
                    if (_BDIDisDiff)
                    {
                        SetBtnBordersIsAble(true);
                        _borderStyleGroupPanel.SetAllBorderStyleItemsIsAble(true);
                        _borderStyleGroupPanel.SetBorderStyleItemLight(-1);
                    }
                    else
                    {
                        SetBtnBordersIsAble(true);
                        _borderStyleGroupPanel.SetAllBorderStyleItemsIsAble(true);

                        // Frame ids are 1-based style numbers and the panel uses 0-based indices,
                        // so id "3" lights entry 2; OnPointerEnterItem does the reverse with id +
                        // 1.
                        int _selectIndex = int.Parse(_firstBDID) - 1;
                        _borderStyleGroupPanel.SetBorderStyleItemLight(_selectIndex);
                    }
                }
                else
                {
                    // When some image has no frame, clearing and thickness are disabled but the
                    // styles stay enabled so a border can be added.
                    SetBtnBordersIsAble(false);
                    _borderStyleGroupPanel.SetAllBorderStyleItemsIsAble(true);
                    _borderStyleGroupPanel.SetBorderStyleItemLight(-1);
                }
            }
        }
        /// <summary>
        /// Rebuilds _itemImageComps from the new selection, works out whether cutting is allowed,
        /// then refreshes every control.
        /// </summary>
        protected override void OnSelectedItemsChange(List<BaseInstance> items)
        {
            _itemImageComps = new List<ItemImageComp>();
            if (items != null)
            {
                // The cut buttons start enabled and are disabled when any selected image is a GIF
                // or more than one item is selected; with a null selection they keep their last
                // state.
                BtnSetIsAble(true, _btnImageCut);
                BtnSetIsAble(true, _btnMoreImageCut);
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var itemImageComp = item as ItemImageComp;
                    if (itemImageComp != null)
                    {
                        _itemImageComps.Add(itemImageComp);
                        if (itemImageComp.IsGifImage())
                        {
                            BtnSetIsAble(false, _btnImageCut);
                            BtnSetIsAble(false, _btnMoreImageCut);
                        }
                    }
                }

                // 存在不是图片的，全部不可切割
                if (items.Count > 1)
                {
                    BtnSetIsAble(false, _btnImageCut);
                    BtnSetIsAble(false, _btnMoreImageCut);
                }
            }
            RefreshPanel();
        }

        private void SetBtnBordersIsAble(bool isAble)
        {
            BtnSetIsAble(isAble, _btnClearBorder);
            BtnSetIsAble(isAble, _btnBorderFactor);

        }

        /// <summary>
        /// Sets the button's interactable flag and then has each MultiSelectBehaviour on it refresh
        /// its selection state, so the look follows the new state.
        /// </summary>
        void BtnSetIsAble(bool isAble, Button btn)
        {
            btn.interactable = isAble;
            MultiSelectBehaviour[] pptBtnsAry = btn.GetComponents<MultiSelectBehaviour>();
            for (int i = 0; i < pptBtnsAry.Length; i++)
            {
                pptBtnsAry[i].RefreshSelectionState();
            }
        }

        /// <summary>
        /// Removes the frame component, resets the id to empty so the item reads as having no
        /// border, and snapshots the page.
        /// </summary>
        private void ClearBorder(ItemImageComp itemImageComp)
        {
            itemImageComp.frame.DeleteComponent();
            itemImageComp.SetFrameID("");
            SnapShot();
        }
        #region  --- 边框按钮:点击清除边框 ---
        /// <summary>
        /// The undo record is built from the current images before any border is removed, closed
        /// after all are cleared, and pushed last.
        /// </summary>
        void OnBtnClearBordersClick()
        {
            ProfilerLog.StartRecord("图片-清除图片边框");
            undoRedoItemImageBorder = new UndoRedoItemImageBorder(_itemImageComps);
            foreach (var item in _itemImageComps)
            {
                ClearBorder(item);
            }
            undoRedoItemImageBorder.EndRecord();
            RefreshPanel();
            UndoRedoManager.Instance.AddOperation(undoRedoItemImageBorder);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ImageEditPanel_BorderClear]);
            ProfilerLog.EndRecord();
        }
        #endregion

        /// <summary>
        /// An empty id means no border, so it clears the frame; any other id is applied with the
        /// given frame size.
        /// </summary>
        private void SetBorderById(ItemImageComp itemImageComp, string id, float frameSize)
        {
            if (id == "")
            {
                ClearBorder(itemImageComp);
            }
            else
            {
                _photoFrameCtrl.PerformPhotoFrame(itemImageComp, id, frameSize, true);
            }
        }

        #region --- 调整边框大小 的 slider和+ -
        #region  --- 调整边框大小的 Slider ---
        void ChangePercentText(float f)
        {
            // Multiplying by 100.01 rather than 100 keeps values stored just below a whole percent
            // from being truncated down: 0.7f is about 0.69999999, which gives 70% instead of 69%.
            string percentString = (int)(f * 100.01) + "%";
            Text headerText = _btnBorderFactor.transform.FindDeepChildComponent<Text>("Percent", true);

            _textPercent.text = percentString;
            headerText.text = "(" + percentString + ")";
        }

        /// <summary>
        /// Saves each image's frame size into sThicks before writing the slider value, so sThicks
        /// always holds the sizes from just before the latest change.
        /// </summary>
        void ChangeBorderThick(float f)
        {
            if (_itemImageComps != null)
            {
                sThicks.Clear();
                for (int i = 0; i < _itemImageComps.Count; i++)
                {
                    sThicks.Add(_itemImageComps[i].GetFrameSize());
                }

                foreach (var item in _itemImageComps)
                {
                    // Images with no itemDataImage keep their frame size.
                    if (item.itemDataImage != null)
                        item.SetFrameSize(_sliderThick.value);
                }

            }
        }

        void SetThick(float value)
        {
            _sliderThick.value = value;
        }

        void OnSliderThickValueChanged(float value)
        {
            ChangePercentText(value);//PRIRAVEX-10294:在滑动的时候修改文字
            ChangeBorderThick(value);
            CheckSliderButtonInteractable(value);
        }

        #region   --- 需求:slider滑动的时候即使超过最大，也是显示最大值,改变文本内容，松开超过限制的滑块，滑块回到最大区域
        /// <summary>
        /// The + button is off at the maximum and the - button at the minimum.
        /// </summary>
        void CheckSliderButtonInteractable(float value)
        {
            _btnAdd.interactable = value < _sliderThick.maxValue;
            _btnSub.interactable = value > _sliderThick.minValue;
        }

        /// <summary>
        /// Closes a slider drag: gathers the factors of framed items, may rebuild the undo record
        /// from the sizes in sThicks, then closes and pushes it and logs the final value.
        /// </summary>
        void OnSliderPointerUp(PointerEventData pointerEventData)
        {
            pointUpThicks.Clear();
            for (int i = 0; i < _itemImageComps.Count; i++)
            {
                if (_itemImageComps[i].frame != null)
                {
                    float _value = _itemImageComps[i].frame.GetBorderFactor();
                    pointUpThicks.Add(_value);
                }
            }

            // When some factor after the drag equals some factor from before it, the record is
            // started again from sThicks, so undo goes back to the sizes that the last slider step
            // saved.
            if (!IsDragChanceImageThick())
            {
                StartRecordThick(sThicks);
                sThicks.Clear();
            }

            EndRecortThick();

            //2017年12月29日-统计拖拽结束时的值
            string sliderValue = (int)(_sliderThick.value * 100.01) + "%";
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ImageEditPanel_BorderThickSet_Drag]
                , new Dictionary<string, string>() { { "DragValue", sliderValue } });
        }

        /// <summary>
        /// Returns false as soon as any value in pointUpThicks equals any value in pointDownThicks,
        /// and true otherwise, also when either list is empty.
        /// </summary>
        bool IsDragChanceImageThick()
        {
            foreach (float pvalue in pointUpThicks)
            {
                foreach (float dvalue in pointDownThicks)
                {
                    if (pvalue == dvalue)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the factors at press time and opens an undo record from the current item state,
        /// before the drag changes anything.
        /// </summary>
        void OnSliderPointerDown(PointerEventData pointerEventData)
        {
            pointDownThicks.Clear();
            for (int i = 0; i < _itemImageComps.Count; i++)
            {
                if (_itemImageComps[i].frame != null)
                {
                    float _value = _itemImageComps[i].frame.GetBorderFactor();
                    pointDownThicks.Add(_value);
                }
            }

            StartRecordThick();
        }

        /// <summary>
        /// With null thicks the record takes the items' current state as its start; with a list it
        /// uses those values.
        /// </summary>
        void StartRecordThick(List<float> thicks = null)
        {
            undoRedoItemImageThick = new UndoRedoItemImageThick(_itemImageComps, thicks);
        }

        /// <summary>
        /// Closes and pushes the open thickness record and refreshes the slider from the items; the
        /// page snapshot is taken even when no record exists.
        /// </summary>
        void EndRecortThick()
        {
            if (undoRedoItemImageThick != null)
            {
                ProfilerLog.StartRecord("图片-设置边框宽度");
                undoRedoItemImageThick.EndRecord();

                RefreshCurrentBorderThick();

                UndoRedoManager.Instance.AddOperation(undoRedoItemImageThick);
                ProfilerLog.EndRecord();
            }

            SnapShot();
        }
        #endregion
        #endregion

        #region --- 右边 + - 按钮
        /// <summary>
        /// Steps by a tenth of the slider's maximum and rounds to one decimal; with a maximum of 1,
        /// 0.53 becomes 0.63 and then 0.6. The slider clamps the result to its range.
        /// </summary>
        void onBtnAddClick()
        {
            StartRecordThick();

            float thickValue = _sliderThick.value + _sliderThick.maxValue * _sensitive;
            // Setting the value applies it to the items through the value-changed handler, between
            // the start and the end of the undo record.
            _sliderThick.value = Mathf.RoundToInt(thickValue * 10) * 0.1f;

            EndRecortThick();
            //2017年12月29日-统计边框宽度调节按钮的情况
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ImageEditPanel_BorderThickSet_Click]
                , new Dictionary<string, string>() { { "OperateType", "AddOperate" } });
        }

        void onBtnSubClick()
        {
            StartRecordThick();

            // Same step downward; with a maximum of 1, 0.35 becomes 0.25, which RoundToInt takes
            // to 2, so the result is 0.2.
            float thickValue = _sliderThick.value - _sliderThick.maxValue * _sensitive;
            _sliderThick.value = Mathf.RoundToInt(thickValue * 10) * 0.1f;

            EndRecortThick();
            //2017年12月29日-统计边框宽度调节按钮的情况
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ImageEditPanel_BorderThickSet_Click]
                , new Dictionary<string, string>() { { "OperateType", "SubOperate" } });
        }
        #endregion
        #endregion
        #region --- 点击面板外部,让thickpanel消失 ---
        /// <summary>
        /// Hides the thickness panel on a left mouse-down outside both the panel and its toggle
        /// button; without the button check, the mouse-down would close the panel and the button's
        /// click would open it again.
        /// </summary>
        void OnMouseDownOutSideThickPanel(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget == null
                || (eventinfo.objTarget.transform != _thickPanelTrans
                    && !eventinfo.objTarget.transform.IsChildOf(_thickPanelTrans)
                    && eventinfo.objTarget.transform != _btnBorderFactor.transform
                    && !eventinfo.objTarget.transform.IsChildOf(_btnBorderFactor.transform)))
            {
                _thickPanelTrans.gameObject.SetActive(false);
            }
        }
        #endregion


        #region --- 新 回调方式 - 设置边框 ---

        #region  --- 边框条目调用的方法用于预览边框 ---
        /// <summary>
        /// Preview on hover: saves each image's frame id, applies style id + 1 with the current
        /// slider thickness, and builds an undo record of the change that OnPointerClickItem can
        /// commit.
        /// </summary>
        public void OnPointerEnterItem(int id)
        {
            if (_itemImageComps != null)
            {
                ProfilerLog.StartRecord("图片-鼠标移入图片边框");
                undoRedoItemImageBorder = new UndoRedoItemImageBorder(_itemImageComps);
                _idsBeforeEnterItem = new List<string>();
                foreach (var item in _itemImageComps)
                {
                    _idsBeforeEnterItem.Add(item.GetFrameid());
                    _photoFrameCtrl.PerformPhotoFrame(item, (id + 1).ToString(), _sliderThick.value, true);
                }
                undoRedoItemImageBorder.EndRecord();
                ProfilerLog.EndRecord();
            }
        }

        /// <summary>
        /// Without a click, puts each image back to its saved id and to the frame size from the
        /// undo record's start state, or the slider value if there is none; after a click it only
        /// resets the flag. It depends on OnPointerEnterItem having filled _idsBeforeEnterItem for
        /// the same images.
        /// </summary>
        public void OnPointerExitItem(int id)
        {
            if (!_isItemClick)
            {
                var startItemArray = undoRedoItemImageBorder?.StartRecordInfo;
                for (int i = 0; i < _itemImageComps.Count; i++)
                {
                    SetBorderById(_itemImageComps[i], _idsBeforeEnterItem[i], startItemArray != null && startItemArray.Count > i ? startItemArray[i].Framesize : _sliderThick.value);
                }
            }
            else
            {
                _isItemClick = false;
            }
        }

        /// <summary>
        /// Keeps the border applied on hover: the flag makes the next pointer-exit skip the
        /// restore, and the record built on entry is pushed to the undo history.
        /// </summary>
        public void OnPointerClickItem(int id)
        {
            _isItemClick = true;

            RefreshPanel();
            UndoRedoManager.Instance.AddOperation(undoRedoItemImageBorder);

            //PRIRAVEX-8447  边框添加
            SnapShot();

            //2017年12月29日-统计点击了那种类型的边框
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ImageEditPanel_BorderSet]
                , new Dictionary<string, string>() { { "BorderType", id.ToString() } });
        }
        #endregion

        private void SnapShot()
        {
            // Takes a snapshot of the current page of the open file after a border or thickness
            // change.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }
        #endregion

        #region 加载图片
        /// <summary>
        /// Loads a sprite from an asset bundle, using the bundle and sprite variant for the current
        /// resolution when one is set, and logs an error when nothing loads.
        /// </summary>
        protected Sprite LoadAbresourceForSprite(string objPath, string spriteName)
        {
            Sprite sp = null;

            string _addtionDir = ScreenResolutionHelper.AddDirExtension;

            string _manifestPath = ScreenResolutionHelper.ManifestPath;

            if (!string.IsNullOrEmpty(_addtionDir))
            {
                // A resolution suffix, say "_X", turns "dir/menu.ab" into "dir_X/menu.ab" and the
                // sprite "btn_ImageCut_nor" into "btn_ImageCut_nor_X".
                objPath = Path.Combine(Path.GetDirectoryName(objPath) + _addtionDir, Path.GetFileName(objPath));
                spriteName += _addtionDir;
            }

            sp = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(
                objPath
                , spriteName
                , false,
                string.IsNullOrEmpty(_manifestPath) ? string.Empty : Path.Combine(Application.streamingAssetsPath, _manifestPath));
            if (sp == null)
            {
                LogHelper.Log("##  MenuItem 中的_abCache 加载名为" + spriteName + "的预制体失败,sp为null  ##", LogHelper.LogType.Error);
            }

            return sp;
        }
        #endregion

        /// <summary>
        /// The border-style panel may shrink, but not below 255 scaled units, and the tool area
        /// keeps a fixed 320 scaled units; both register with the same group on this bar.
        /// </summary>
        void RegeistHoriAdapt()
        {
            HoriAdaptGroup horiadaptgroup = transform.AddComponent<HoriAdaptGroup>();

            var borderGroup = transform.Find("BorderStyleGroupPanel").AddComponent<HoriAdaptChangeSize>();
            borderGroup.group = horiadaptgroup;
            borderGroup.priorityLevel = 1;
            borderGroup.minWidth = (int)255 * ScreenResolutionHelper.ScaleRatio;
            borderGroup.Register();


            var leftgroup = transform.Find("BtnTools").AddComponent<HoriAdaptDontDeal>();
            leftgroup.group = horiadaptgroup;
            leftgroup.fixedWidth = (int)320 * ScreenResolutionHelper.ScaleRatio;
            leftgroup.Register();
        }

    }
}
