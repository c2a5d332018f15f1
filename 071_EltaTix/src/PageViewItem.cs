/*
 * Runs one slide thumbnail row in a page list. The row has a left column with the page number, a
 * hidden icon and a transition button. Its right column holds the thumbnail image, a selection
 * frame, a hover highlight and a black overlay with a loading spinner. InitAwakeItem finds these
 * children by path, sizes the row from the main window resolution, and sets the overlay, selection
 * style and page number from the bound PageInstance. Visibility, pointer, drag and selection
 * overrides then request or drop the thumbnail and switch the number color, frames and button, and
 * ratio-fixer size changes are passed on through onSizeChange.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using PriviZo.PPTPage;
using PriviZo.PPTFile;
using SylaTec.LO;
using GalroRo;

namespace EltaTix
{
    public class PageViewItem : UIDragItem
    {
        /// <summary>
        /// Concrete UnityEvent type whose argument is the row that raised it, used for the
        /// transition button click.
        /// </summary>
        public class PageItemEvent : UnityEvent<PageViewItem>
        {
            public PageItemEvent() { }
        }

        /// <summary>
        /// 视图项大小改变的的事件
        /// </summary>
        public event Action<Vector2> onSizeChange;

        #region 成员变量
        // 组件
        private RectTransform rectTrans;
        /// <summary>
        /// Left column; OnRectTransformDimensionsChange subtracts its width from the row width to
        /// size the right column.
        /// </summary>
        private RectTransform transLeftContainer;
        private RectTransform transRightContainer;
        /// <summary>
        /// Parent of the BG, Icon, pageMask and HighLightedBG children that InitAwakeItem looks up.
        /// </summary>
        private RectTransform rectTransViewContainer;
        private Text textNumber;                // 编号， Content/LeftContainer/Top/Number
        private GameObject _hideIcon;           // 隐藏图标，Content/LeftContainer/Top/HideImg
        private GameObject _pageMask;           // 幻灯片蒙版，Content/RightContainer/ViewContainer/pageMask
        private Transform _bgTran;              // 背景，Content/RightContainer/ViewContainer/BG;
        private RawImage _rawImage;             // 缩略图，Content/RightContainer/ViewContainer/Icon;
        private Button _btnTransition;          // 切换按钮 Content/LeftContainer/Bottom/BtnTransition
        private GameObject _loadingObj;         // 加载图标 Content/RightContainer/BG_Black/Load
        /// <summary>
        /// Black overlay over the thumbnail, toggled through MaskEnabled while the page is still
        /// being parsed.
        /// </summary>
        private GameObject _bgBlack;            //黑色缩略图背景BG_Black
        private GameObject _highLightedBg;      //HighLightedBG
        /// <summary>
        /// Set together with the overlay by MaskEnabled; while it is true, Update turns the loading
        /// icon every frame.
        /// </summary>
        private bool _loadingRotateFlag = false;    // 加载旋转标识
        /// <summary>
        /// Read once in InitAwakeItem so SetNumber always divides the prefab's x and never a value
        /// it already adjusted.
        /// </summary>
        private float _numberOriX;                  // 编号初始的 anchored x
        #endregion


        #region 属性

        /// <summary>
        /// 设置幻灯片蒙版时的激活状态
        /// </summary>
        public bool MaskEnabled
        {
            // Reports the overlay's own active flag, so it is false when the overlay was not
            // found, whatever the state of the parent objects.
            get
            {
                bool flag = false;
                if (_bgBlack != null)
                {
                    flag = _bgBlack.activeSelf;
                }

                return flag;
            }
            set
            {
                if (_bgBlack != null)
                {
                    _bgBlack.SetActive(value);
                }
                // The spin flag follows the value even when the overlay is missing, so Update
                // checks only the loading object.
                _loadingRotateFlag = value;
            }
        }

        /// <summary>
        /// 页面快照
        /// </summary>
        public override Texture ItemSnapshot
        {
            // Null after FreeResource has cleared the image, or when no image has been found.
            get
            {
                if (_rawImage != null)
                {
                    return _rawImage.texture;
                }
                return null;
            }
        }

        /// <summary>
        /// 页面快照区域
        /// </summary>
        public override Rect ItemSnapshotRect
        {
            get
            {
                if (_rawImage != null)
                {
                    return _rawImage.rectTransform.rect;
                }
                // Rect is a value type, so a zero-size rect at the origin stands in for "no
                // image".
                return Rect.MinMaxRect(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// 页面快照位置
        /// </summary>
        public override Vector3 ItemSnapshotPosition
        {
            get
            {
                if (_rawImage != null)
                {
                    return _rawImage.rectTransform.position;
                }
                return Vector3.zero;
            }
        }

        /// <summary>
        /// 转场按钮的点击事件
        /// </summary>
        public PageItemEvent onTransition
        {
            get
            {
                return _onTransition;
            }
            set
            {
                _onTransition = value;
            }
        }
        private PageItemEvent _onTransition = new PageItemEvent();  // 转场按钮的点击事件
        #endregion

        #region UI展示与隐藏相关

        private float _oriRightContainerWidth = 167f;

        /// <summary>
        /// The IsVisiable guard makes repeat calls a no-op, so the thumbnail request and the
        /// container display happen only on the hidden-to-visible change. During a drag the image
        /// is left alone, and PageViewListTreeCtrl reloads dragged rows itself when the drag
        /// begins.
        /// </summary>
        public override void OnVisible()
        {
            if (!IsVisiable)
            {
                IsVisiable = true;

                base.OnVisible();

                if (!IsDraging)
                {
                    LoadResource();
                }

                // 显示容器
                ShowContainer(true);
            }
        }

        /// <summary>
        /// Mirrors OnVisible on the visible-to-hidden change; during a drag the texture is kept, so
        /// a row that scrolls out mid-drag still has its image.
        /// </summary>
        public override void OnInvisible()
        {
            if (IsVisiable)
            {
                IsVisiable = false;

                base.OnInvisible();

                if (!IsDraging)
                {
                    FreeResource();
                }

                // 隐藏容器
                ShowContainer(false);
            }
        }


        // 恢复资源
        public void LoadResource()
        {
            // 加载专用缩略图
            if (_rawImage != null)
            {
                // Only rows bound to a PageInstance request a snapshot, and the request goes to
                // SnapshotHelper; this method assigns nothing to the RawImage.
                if (treeData != null && treeData.data != null && treeData.data is PageInstance)
                {
                    PageInstance pageInstance = treeData.data as PageInstance;
                    SylaTec.SnapshotHelper.SnapshotPageImmediately(pageInstance);
                }
            }
        }

        // 丢弃资源
        public void FreeResource()
        {
            // The texture reference is cleared before AssetUnloadHelper is asked to unload unused
            // assets; when there was no texture, the unload call is skipped.
            if (_rawImage != null)
            {
                if (_rawImage.texture != null)
                {
                    _rawImage.texture = null;
                    SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
                }
            }
        }

        /// <summary>
        /// 外部设置快照
        /// 使用快照缩略图
        /// </summary>
        public void SetSnapshot(Texture texture)
        {
            // A null texture is accepted and just clears the image.
            if (_rawImage != null)
            {
                _rawImage.texture = texture;
                // 由于加载了大图，需要释放无用的资源
                SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
            }
        }


        private void Update()
        {
            // 旋转Loading图标
            if (_loadingRotateFlag && _loadingObj != null)
            {
                // Turns 5 degrees about the negative Z axis each frame, so the speed depends on
                // frame rate: at 60 fps that is 300 degrees per second.
                _loadingObj.transform.Rotate(Vector3.back * 5f, Space.Self);
            }
        }
        #endregion

        /// <summary>
        /// 初始化actiew
        /// </summary>
        protected override void InitAwakeItem()
        {
            // Base setup runs first because the mask, selection style and page number below read
            // treeData and isSelected. When treeData has no PageInstance, the mask and number
            // steps are skipped.
            base.InitAwakeItem();

            // 语言切换事件监听
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += OnLanguageChanged;

            rectTrans = this.transform as RectTransform;

            // Content/RightContainer/ViewContainer
            transRightContainer = this.transform.Find("RightContainer") as RectTransform;
            // These path lookups assume the prefab has RightContainer, LeftContainer and the named
            // descendants; a missing child makes the following GetComponent or gameObject access
            // throw.
            rectTransViewContainer = transRightContainer.Find("ViewContainer").GetComponent<RectTransform>();

            // Content/LeftContainer
            transLeftContainer = this.transform.Find("LeftContainer") as RectTransform;

            textNumber = transLeftContainer.Find("Top/Number").GetComponent<Text>();
            // Captured before any SetNumber call, so every later position is derived from the
            // prefab's own x.
            _numberOriX = textNumber.rectTransform.anchoredPosition.x;
            _hideIcon = transLeftContainer.Find("Top/HideImg").gameObject;
            _pageMask = transRightContainer.Find("ViewContainer/pageMask").gameObject;


            // Content/RightContainer/ViewContainer
            // 初始化 ViewItem 组件
            _bgTran = rectTransViewContainer.Find("BG");
            _rawImage = rectTransViewContainer.Find("Icon").GetComponent<RawImage>();

            _loadingObj = transRightContainer.Find("BG_Black/Load").gameObject;
            _bgBlack = transRightContainer.Find("BG_Black").gameObject;

            // 转场按钮
            _btnTransition = transLeftContainer.Find("Bottom/BtnTransition").GetComponent<Button>();
            _btnTransition.onClick.AddListener(OnTransition);
            // Registers the hover tip by its text key; OnLanguageChanged registers it again after
            // a language switch.
            MouseHoverTip.AddMouseHoverTip(_btnTransition.gameObject, "PAGE_THUMBNAIL_CHANGE_EFFECT", TextAnchor.UpperLeft, true);

            //添加组件HighLightedBG
            _highLightedBg = rectTransViewContainer.Find("HighLightedBG").gameObject;
            // Starts hidden; only Emphasize(true) on hover shows it, and SetSelectSyle and
            // Emphasize(false) hide it again.
            _highLightedBg.SetActive(false);

            // 窗口大小改变
            Vector2 size = PageViewItem.CalcPageViewSize();
            // Fixed width kept for the left column when sizing the whole row; if CalcPageViewSize
            // returns 182 wide, the row is 200 wide and as tall as the thumbnail.
            float leftContainerWidth = 18f;

            // 右边容器
            UIRatioFix rightRatioFix = transRightContainer.GetComponent<UIRatioFix>();
            // The ratio is set only when the component is added here; a UIRatioFix already on the
            // prefab keeps its own ratio.
            if (rightRatioFix == null)
            {
                rightRatioFix = transRightContainer.gameObject.AddComponent<UIRatioFix>();
                if (rightRatioFix != null)
                {
                    rightRatioFix.SetRatio(size.x, size.y);
                }
            }

            // 整体容器
            UIRatioFix itemRatioFix = transform.GetComponent<UIRatioFix>();
            if (itemRatioFix == null)
            {
                itemRatioFix = transform.gameObject.AddComponent<UIRatioFix>();
                itemRatioFix.SetRatio(size.x + leftContainerWidth, size.y);
            }
            // Subscribed whether or not the component was just added, so whatever the fixer
            // reports through OnFixAction reaches onSizeChange listeners.
            itemRatioFix.OnFixAction += OnSizeChange;

            // 宽度用哪个布局算出来的？不确定，所以设置一下吧
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x + leftContainerWidth);
            // The row size is set directly so it matches the ratio above before any layout pass.
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            // 页面解析未完成之前不能进行其他操作，需要进行蒙版处理
            if (null != treeData && null != treeData.data && treeData.data is PageInstance)
            {
                // A page still being parsed gets the black overlay and spinning loader until
                // MaskEnabled is set to false.
                MaskEnabled = LOParseManager.Instance.CheckPageParsing((treeData.data as PageInstance).PageID);
            }

            // Applies the number color and frames for the selection state the base class already
            // holds.
            SetSelectSyle(isSelected);


            //设置页码
            if (treeData != null && treeData.data != null && treeData.data is PageInstance)
            {
                PageInstance page = treeData.data as PageInstance;
                FileInstance file = FileManager.Instance.GetFileByPage(page);
                int pageIndex = FileManager.Instance.GetPageIndex(file, page);
                // GetPageIndex is zero-based and the label is one-based, so the first page shows
                // 1.
                SetNumber(pageIndex + 1);
            }
        }

        /// <summary>
        /// 计算视图大小
        /// </summary>
        public static Vector2 CalcPageViewSize()
        {
            // Width is 182 scaled against 1600 for the main window by CalUILengthByRes. Height
            // divides that width by the window's width-to-height ratio, so a ratio of about 1.78
            // turns a width of 182 into a height of about 102.
            Vector2 size = Vector2.zero;

            size.x = UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, 182f, 1600f);
            size.y = size.x / UIResolutionHelper.GetResWidthNHeightRatio(AppManager.MainWindowHandle);

            return size;
        }

        private void OnLanguageChanged(object sender, System.EventArgs e)
        {
            // Registering the same key again is how the tip is refreshed after the language
            // changes.
            MouseHoverTip.AddMouseHoverTip(_btnTransition.gameObject, "PAGE_THUMBNAIL_CHANGE_EFFECT", TextAnchor.UpperLeft, true);
        }

        void OnRectTransformDimensionsChange()
        {
            // Unity calls this when the row's rect changes; the body is skipped until
            // InitAwakeItem has found all three transforms. The right column gets the row width
            // minus the left column width, plus the full row height.
            if (transRightContainer != null
                && transLeftContainer != null
                && rectTrans != null)
            {
                // 视频的ratiofit一定要 上下居中 
                transRightContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTrans.rect.width - transLeftContainer.rect.width);
                transRightContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTrans.rect.height);

                float rootRectHeight = rectTrans.rect.height;
                float rightRectHeight = transRightContainer.rect.height;
                // If the right column ends up taller than the row, it moves down by half the
                // excess so it stays vertically centred: at 120 high in a 100-high row, y becomes
                // -10. Equal heights give an excess of 0, so y is 0.
                if (rightRectHeight >= rootRectHeight)
                {
                    //多余的高度，除以二，向负方向移动；.把点设置在中央
                    float overflowHeight = rightRectHeight - rootRectHeight;
                    Vector2 newPos = transRightContainer.anchoredPosition;
                    newPos.y = -(overflowHeight * 0.5f);
                    transRightContainer.anchoredPosition = newPos;
                }
                else
                {
                    //在某些情况下，可能上述情况不会发生如Undo，所以在此还原，把小于等于目标值的点还原；
                    Vector2 newPos = transRightContainer.anchoredPosition;
                    newPos.y = 0;
                    transRightContainer.anchoredPosition = newPos;
                }
            }
        }
            

        /// <summary>
        /// 选中
        /// </summary>
        public override void Select()
        {
            // The base selection state is updated before the style is applied.
            base.Select();
            SetSelectSyle(true);
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        public override void Deselect()
        {
            base.Deselect();
            SetSelectSyle(false);
        }

        /// <summary>
        /// A selected row gets the 248,187,67 number color and the BG frame, and every row loses
        /// the hover highlight, so selecting a hovered row clears it until the pointer enters
        /// again.
        /// </summary>
        private void SetSelectSyle(bool isSelected)
        {
            if (textNumber != null)
            {
                if (isSelected)
                {
                    textNumber.color = new Color32(248, 187, 67, 255);
                }
                else
                {
                    textNumber.color = new Color32(255, 255, 255, 255);
                }
            }

            //设置页面缩略图背景框
            if (_bgTran != null)
            {
                _bgTran.gameObject.SetActive(isSelected);
            }

            //设置页面缩略图选中框都关闭
            if (_highLightedBg != null)
            {
                _highLightedBg.SetActive(false);
            }
        }

        // 转场按钮的点击事件
        private void OnTransition()
        {
            onTransition.Invoke(this);
        }

        /// <summary>
        /// 设置页码
        /// </summary>
        public void SetNumber(int pageNumber)
        {
            if (textNumber != null)
            {
                // Font sizes below are multiplied by this integer scale; a ratio of 2 gives 80 for
                // a one-digit number.
                int ratio = SylaTec.ScreenResolutionHelper.ScaleRatio;

                textNumber.text = pageNumber.ToString();
                // A 0 is still written to the label, but it is logged with a stack trace and the
                // position and font size are left unchanged.
                if (pageNumber == 0)
                {
                    System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
                    LogHelper.LogError(string.Format("PageViewItem page number is 0\r\n{0}", st.ToString()));
                }
                else
                {
                    // The anchored x is the initial x divided by the digit count, so it is the
                    // same on every call; for example 12 goes to 6 for a two-digit number.
                    int number = textNumber.text.Length;
                    Vector2 pos = textNumber.rectTransform.anchoredPosition;
                    if (number > 0)
                        pos.x = _numberOriX / number;

                    // Numbers of four or more digits keep whatever font size they had before.
                    switch (number)
                    {
                        case 1:
                            textNumber.fontSize = 40 * ratio;
                            break;
                        case 2:
                            textNumber.fontSize = 37 * ratio;
                            break;
                        case 3:
                            textNumber.fontSize = 28 * ratio;
                            break;
                    }
                    textNumber.rectTransform.anchoredPosition = pos;

                }

            }
            else
            {
                // Reached only if InitAwakeItem has not found the Number text.
                Debug.LogError(" ## Uni Output ## cls:PageViewItem func:SetNumber info: not found Text Component textNumber ");
            }
        }

        /// <summary>
        /// 设置是否显示隐藏状态图标
        /// isShow：是否显示
        /// </summary>
        public void SetHidePageIcon(bool isShow)
        {
            if (_hideIcon != null)
            {
                _hideIcon.SetActive(isShow);
            }
        }

        /// <summary>
        /// 设置页面缩略图的灰度
        /// </summary>
        public void SetHidePageMask(bool isShow)
        {
            if (_pageMask != null)
            {
                _pageMask.SetActive(isShow);
            }

        }

        /// <summary>
        /// 设置拖拽中的样式
        /// </summary>
        public void SetDraggingStyle()
        {
            if (textNumber != null)
            {
                // The whole number object is hidden, not just its text; PageViewListTreeCtrl calls
                // this for every selected row when a drag starts and calls SetOnDragEndStyle when
                // it ends.
                textNumber.gameObject.SetActive(false);

            }
        }

        /// <summary>
        /// 设置拖拽结束的样式
        /// </summary>
        public void SetOnDragEndStyle()
        {
            if (textNumber != null)
            {
                textNumber.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            // The hover highlight and transition button go away as soon as a drag starts.
            Emphasize(false);
        }

        /// <summary>
        /// 设置页面缩略图效果
        /// </summary>
        public void Emphasize(bool isHov)
        {
            // On hover, the transition button appears only if ModuleUIManager reports the
            // PageViewItemBtnTransition item active, while the highlight always appears. Leaving
            // hides both.
            if (isHov)
            {
                if (_btnTransition != null)
                {
                    _btnTransition.gameObject.SetActive(SylaTec.ModuleUIManager.Instance.IsItemActive("PageViewItemBtnTransition"));
                }
                if (_highLightedBg != null)
                {
                    _highLightedBg.SetActive(true);
                }
            }
            else
            {
                if (_btnTransition != null)
                {
                    _btnTransition.gameObject.SetActive(false);
                }
                if (_highLightedBg != null)
                {
                    _highLightedBg.SetActive(false);
                }
            }

        }

        /// <summary>
        /// 光标进入
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            // Hover is ignored if any of the three mouse buttons is held, pressed or released this
            // frame, so sweeping across rows during a click or drag does not highlight them. Even
            // then, the highlight needs the owning tree to be a UIListTreeCtrl that is not
            // dragging.
            if (!Input.GetMouseButton(0)
                && !Input.GetMouseButtonUp(0)
                && !Input.GetMouseButtonDown(0)

                && !Input.GetMouseButton(1)
                && !Input.GetMouseButtonUp(1)
                && !Input.GetMouseButtonDown(1)

                && !Input.GetMouseButton(2)
                && !Input.GetMouseButtonUp(2)
                && !Input.GetMouseButtonDown(2))
            {
                base.OnPointerEnter(eventData);

                if (tree != null
                    && tree is UIListTreeCtrl)
                {

                    if (!(tree as UIListTreeCtrl).isDragging)
                    {
                        Emphasize(true);
                    }
                }
            }
        }

        /// <summary>
        /// 光标退出
        /// </summary>
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!Input.GetMouseButton(0)
                && !Input.GetMouseButtonUp(0)
                && !Input.GetMouseButtonDown(0)

                && !Input.GetMouseButton(1)
                && !Input.GetMouseButtonUp(1)
                && !Input.GetMouseButtonDown(1)

                && !Input.GetMouseButton(2)
                && !Input.GetMouseButtonUp(2)
                && !Input.GetMouseButtonDown(2))
            {

                // Same button guard as OnPointerEnter; clearing the highlight needs the tree to be
                // a UIListTreeCtrl but does not check whether it is dragging.
                base.OnPointerExit(eventData);

                if (tree != null
                    && tree is UIListTreeCtrl)
                {
                    Emphasize(false);
                }
            }
        }

        /// <summary>
        /// 控制容器显示
        /// </summary>
        private void ShowContainer(bool show)
        {
            // SetActive is called only when the wanted state differs from the current one.
            if (transLeftContainer != null)
            {
                if (!(transLeftContainer.gameObject.activeSelf == show))
                    transLeftContainer.gameObject.SetActive(show);

            }
            if (transRightContainer != null)
            {
                if (!(transRightContainer.gameObject.activeSelf == show))
                    transRightContainer?.gameObject.SetActive(show);

            }
        }

        /// <summary>
        /// 供子类重写销毁逻辑
        /// 析构
        /// </summary>
        protected override void DestoryItem()
        {
            // Removes the handler added in InitAwakeItem so the language manager stops calling
            // into a destroyed row.
            base.DestoryItem();

            // 语言切换事件监听
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// 视图项大小改变，事件处理
        /// </summary>
        /// <param name="size"></param>
        private void OnSizeChange(Vector2 size)
        {
            // No listener may be attached, so the event is checked for null before it is raised.
            if (onSizeChange != null)
            {
                onSizeChange(size);
            }
        }
    }
}
