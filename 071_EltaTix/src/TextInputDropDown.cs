/*
 * Extends a text dropdown so a font list can show a most-recently-used section above the full
 * list, with header rows, wraparound keyboard navigation, PageUp/PageDown paging and Esc closing.
 * A click goes to OnPointerClick, which sizes the template with RefreshHeight and lets the base
 * class build the list through CreateDropdownList and CreateItem. CreateDropdownList appends the
 * recent entries as extra options after the _oriOptionsCount originals; OnPointerClick then
 * repositions rows and headers. Selections pass through SelectRealItem, which maps a recent row
 * back to its original option index, records it with SaveRecentChoise and raises the hiding
 * onValueChanged event. DestroyDropdownList removes the appended options, and DestroyItem returns
 * rows to a pool. With OS fonts, RefreshFont loads a dynamic font only for rows inside the
 * viewport and destroys fonts for rows that scroll out.
 */
using ND3DPPTCommon;
using SylaTec;
using PriviZo;
using PriviZo.FlyingText3D;
using PriviZo.InputEvent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 文本框下拉菜单
    /// </summary>
    public class TextInputDropDown : TextDropdown
    {
        /// <summary>
        /// Found by name in Awake. RefreshHeight converts the dropdown's position into this
        /// canvas's local space to decide which way the list opens.
        /// </summary>
        private GameObject _canvas;
        /// <summary>
        /// Extra content height reserved for the recent section. RefreshHeight sets it to two item
        /// heights once any recent font exists, and CreateDropdownList adds it to the content size.
        /// </summary>
        private int _exHeight = 0;

        /// <summary>
        /// Static, so one hidden template loaded by GetSplitItemPrefab serves every instance, and
        /// header rows are instantiated from it.
        /// </summary>
        private static GameObject _splitItemPfb; //拆分线

        /// <summary>
        /// Header rows are created on each open in OnPointerClick. The recent header sits at the
        /// top, and the all-fonts header sits above the first original row.
        /// </summary>
        private GameObject _splitItemRecentFont;
        private GameObject _splitItemAllFont;

        /// <summary>
        /// Viewport/Content of the open list, captured in CreateDropdownList. Row offsets and all
        /// scrolling in RefreshPosY are applied to it.
        /// </summary>
        private RectTransform _scrollRectContent;

        /// <summary>
        /// Header width before scaling by ScreenResolutionHelper.ScaleRatio.
        /// </summary>
        private float _menuWidth = 220;
        /// <summary>
        /// Small vertical gap added above the header rows and to the content height.
        /// </summary>
        private float _offsetHeight = 2;

        private bool _useOSFont = false;
        /// <summary>
        /// Row last picked through the Set...InputValue methods, or -1 when none.
        /// ResetItemHighLightToNormal uses it to clear that row's highlight.
        /// </summary>
        private int _curHighlightIndex = -1;

        //当前使用的dropdown节点
        private List<DropdownItem> _currItems = new List<DropdownItem>();

        //用于dropdown节点复用pool
        private List<DropdownItem> _dropdownItemPools = new List<DropdownItem>();

        /// <summary>
        /// Dropdown里的列表
        /// </summary>
        private List<TextInputDropdwonItemToggle> _dropdownItems;

        /// <summary>
        /// 是否开启了
        /// </summary>
        private bool _isOpen;

        /// <summary>
        /// 每个item的高度
        /// </summary>
        private float _itemheight;

        /// <summary>
        /// 是否启用记忆功能（当前只有字体启用了）
        /// </summary>
        private bool _enableSaveRecentFontStyle;

        /// <summary>
        /// 当前界面最多能容纳多少项
        /// </summary>
        private int _pageItemCount;

        /// <summary>
        /// 原始列表数量
        /// </summary>
        private int _oriOptionsCount;

        //所有字体
        private const string _textAllFont = "所有字体";

        //最近使用的字体
        private const string _textRecentFont = "最近使用的字体";

        /// <summary>
        /// Frame of the last value write in SelectRealItem, used to detect re-entry within the same
        /// frame.
        /// </summary>
        private int _setValueFrameCount = 0;
        private bool _isOnEnterDropDownItemToggle = false;


        public delegate void OnDropDownListSetActive();//下拉菜单 Show/Hide 回调

        public delegate void OnFontStylePreview(int value);//字体下拉菜单，item 预览回调

        /// <summary>
        /// Backing field for the onValueChanged that hides the base event. External subscribers
        /// receive original option indexes here, while the base event stays wired to
        /// SelectRealItem.
        /// </summary>
        private UnityEngine.UI.Dropdown.DropdownEvent _onValueChanged;

        public int curHighlightIndex
        {
            get { return _curHighlightIndex; }
            set { _curHighlightIndex = value; }
        }

        private GameObject _dropdownListObj;
        public bool IsOnEnterDropDownItemToggle { get { return _isOnEnterDropDownItemToggle; } }
        /// <summary>
        /// Created lazily, so the getter never returns null.
        /// </summary>
        public new UnityEngine.UI.Dropdown.DropdownEvent onValueChanged
        {
            get
            {
                if (this._onValueChanged == null)
                    this._onValueChanged = new UnityEngine.UI.Dropdown.DropdownEvent();
                return this._onValueChanged;
            }
            set
            {
                if (this._onValueChanged == null)
                    this._onValueChanged = new UnityEngine.UI.Dropdown.DropdownEvent();
                this._onValueChanged = value;
            }
        }
        /// <summary>
        /// Raised from CreateDropdownList each time the list is built; OnHideDropDownList is raised
        /// from DestroyDropdownList.
        /// </summary>
        public OnDropDownListSetActive OnShowDropDownList;
        /// <summary>
        /// Raised at the end of OnPointerClick after rows and headers are laid out.
        /// </summary>
        public System.Action OnPrevOpenList;
        public OnDropDownListSetActive OnHideDropDownList;

        /// <summary>
        /// Button on the ArrowUp child, whose click closes the list. Its listener is added on each
        /// build and removed in DestroyDropdownList.
        /// </summary>
        private Button _arrowUpBtn;

        #region 字体和字号的记忆功能（修改其他内容请勿影响记忆功能）

        /// <summary>
        /// 设置是否开启最近使用字体的记忆功能
        /// </summary>
        public bool EnableSaveRecentFontStyle
        {
            get { return _enableSaveRecentFontStyle; }
            set { _enableSaveRecentFontStyle = value; }
        }

        public bool UseOSFont
        {
            get { return _useOSFont; }
            set { _useOSFont = value; }
        }

        /// <summary>
        /// 最近使用的字体
        /// </summary>
        private List<int> RecentChoice
        {
            // Only with _useOSFont does this return the shared HistoryFont list, which
            // SaveRecentChoise edits in place. Otherwise every read yields a new empty list, so
            // all recent-font branches see a count of zero.
            get
            {
                if (_useOSFont)
                {
                    return HistoryFont.histroyFonts;
                }
                return new List<int>();
            }
        }


        #endregion

        /// <summary>
        /// 下拉列表是否已打开
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; }
        }

        protected override void Awake()
        {
            // Runs only in play mode. The item height is measured from itemText's parent before
            // base.Awake, and the SelectRealItem listener is attached afterward.
            if (Application.isPlaying)
            {
                _canvas = GameObject.Find("Canvas");
                _itemheight = itemText.transform.parent.GetComponent<RectTransform>().rect.height;
                _dropdownItems = new List<TextInputDropdwonItemToggle>();
                base.Awake();
                AddValueChangeListener();
            }
        }

        /// <summary>
        /// Paging keys are polled only while the list is open.
        /// </summary>
        void Update()
        {
            if (IsOpen)
            {
                if (Input.GetKeyDown(KeyCode.PageDown))
                {
                    PageDownClick();
                }
                if (Input.GetKeyDown(KeyCode.PageUp))
                {
                    PageUpClick();
                }
            }
        }

        /// <summary>
        /// SelectRealItem detaches and re-attaches this listener around its own value write.
        /// </summary>
        public void RemoveValueChangeListener()
        {
            base.onValueChanged.RemoveListener(SelectRealItem);
        }

        public void AddValueChangeListener()
        {

            base.onValueChanged.AddListener(SelectRealItem);
        }

        /// <summary>
        /// The Esc handler is registered only in play mode and is removed again in OnDisable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (Application.isPlaying)
            {
                KeyboardInputControl.Instance.AddResponseKeyboardTarget(KeyBoardEventHandler);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Both row lists are emptied before the open list is destroyed, so neither keeps rows
            // that belonged to it.
            if (_dropdownListObj != null)
            {
                if (_currItems.Count > 0)
                {
                    _currItems.Clear();
                    _dropdownItemPools.Clear();
                }
                DestroyDropdownList(_dropdownListObj);
            }
            // Hide runs only if the list was still marked open.
            if (_isOpen)
            {
                Hide();
            }
            if (Application.isPlaying)
            {
                KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(KeyBoardEventHandler);
            }
        }

        protected override void DestroyBlocker(GameObject blocker)
        {
            base.DestroyBlocker(blocker);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {

            // Only a left click on a closed, interactable dropdown opens it; any other click is
            // ignored.
            if (!(eventData.button == PointerEventData.InputButton.Left && !IsOpen && interactable))
            {
                return;
            }
            // RefreshHeight runs before the base click so the template already has its size and
            // pivot when the list is built. The steps after the base call rely on
            // CreateDropdownList and CreateItem having filled _scrollRectContent and
            // _dropdownItems.
            RefreshHeight();
            IsOpen = true;
            SetArrowSprite();
            base.OnPointerClick(eventData);

            // The all-fonts header exists whenever the memory feature is on, and both branches
            // below position it.
            if (_enableSaveRecentFontStyle)
            {
                _splitItemAllFont = UnityEngine.Object.Instantiate(GetSplitItemPrefab());
                _splitItemAllFont.SetActive(true);
                _splitItemAllFont.GetComponentInChildren<Text>().text = SylaTec.MultiLanguageDef.More_Font_AllFonts;
                _splitItemAllFont.transform.SetParent(_scrollRectContent, false);
                _splitItemAllFont.transform.localScale = Vector3.one;
                _splitItemAllFont.GetComponent<RectTransform>().sizeDelta = new Vector2(_menuWidth * ScreenResolutionHelper.ScaleRatio, _itemheight);
            }


            // With recent entries, the rows swap places vertically. The original rows move down by
            // highden to make room for the recent header and rows, and the appended recent rows
            // move up by lowhigh past all originals. Example with item height 30, 3 recents, 25
            // originals and gap 2: originals shift down 4*30-2 = 118, recent rows shift up 25*30+1
            // = 751, and the all-fonts header lands at -(3+1)*30-2 = -122.
            if (RecentChoice.Count > 0)
            {
                float highden = (RecentChoice.Count + 1) * _itemheight - _offsetHeight;        //和分割线与上面间隔（分割线高度）
                float lowhigh = _oriOptionsCount * _itemheight + 1;    //和分割线之间的间隔

                // Explicit wraparound: Up from index 0 goes to the last index, and Down from the
                // last index goes to index 0. Only these two rows get custom navigation.
                Navigation recentWrapperLastMove = new Navigation();
                recentWrapperLastMove.mode = Navigation.Mode.Explicit;
                recentWrapperLastMove.selectOnUp = _dropdownItems[_dropdownItems.Count - 1];
                recentWrapperLastMove.selectOnDown = _dropdownItems[1];
                _dropdownItems[0].navigation = recentWrapperLastMove;

                Navigation lastMove = new Navigation();
                lastMove.mode = Navigation.Mode.Explicit;
                lastMove.selectOnUp = _dropdownItems[_dropdownItems.Count - 2];
                lastMove.selectOnDown = _dropdownItems[0];
                _dropdownItems[_dropdownItems.Count - 1].navigation = lastMove;

                for (int i = 0; i < _dropdownItems.Count; i++)
                {
                    if (i < _oriOptionsCount)
                    {
                        _dropdownItems[i].GetComponent<RectTransform>().anchoredPosition += Vector2.down * highden;
                    }
                    else
                    {
                        _dropdownItems[i].GetComponent<RectTransform>().anchoredPosition += Vector2.up * lowhigh;
                    }
                }
                // The recent header sits at the top of the content, just below the gap.
                _splitItemRecentFont = UnityEngine.Object.Instantiate(GetSplitItemPrefab());
                _splitItemRecentFont.SetActive(true);
                _splitItemRecentFont.GetComponentInChildren<Text>().text = SylaTec.MultiLanguageDef.More_Font_RecentlyFont;
                _splitItemRecentFont.transform.SetParent(_scrollRectContent, false);
                _splitItemRecentFont.transform.localScale = Vector3.one;
                _splitItemRecentFont.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -_offsetHeight);
                _splitItemRecentFont.GetComponent<RectTransform>().sizeDelta = new Vector2(_menuWidth * ScreenResolutionHelper.ScaleRatio, _itemheight);
                _splitItemAllFont.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(RecentChoice.Count + 1) * _itemheight - _offsetHeight);

            }
            else
            {

                // Wraparound needs at least two rows, since the last row's Up target is the
                // second-to-last.
                if (_dropdownItems.Count > 1)
                {
                    // Without recent entries only the all-fonts header is shown, so every row
                    // moves down by half an item height, e.g. 15 for a height of 30.
                    if (_enableSaveRecentFontStyle)
                    {
                        _splitItemAllFont.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -_offsetHeight-1);
                        float offset = _itemheight * 0.5f; //（分割线高度）
                        for (int i = 0; i < _dropdownItems.Count; i++)
                        {
                            _dropdownItems[i].GetComponent<RectTransform>().anchoredPosition += Vector2.down * offset;
                        }
                    }
                    Navigation lastMove = new Navigation();
                    lastMove.mode = Navigation.Mode.Explicit;
                    lastMove.selectOnUp = _dropdownItems[_dropdownItems.Count - 2];
                    lastMove.selectOnDown = _dropdownItems[0];
                    _dropdownItems[_dropdownItems.Count - 1].navigation = lastMove;
                    Navigation recentWrapperLastMove = new Navigation();
                    recentWrapperLastMove.mode = Navigation.Mode.Explicit;
                    recentWrapperLastMove.selectOnUp = _dropdownItems[_dropdownItems.Count - 1];
                    recentWrapperLastMove.selectOnDown = _dropdownItems[1];
                    _dropdownItems[0].navigation = recentWrapperLastMove;
                }

            }
            // The content returns to the top before ShowCurChoseFontStyle scrolls to the current
            // choice.
            _scrollRectContent.anchoredPosition = Vector2.zero; //将content回归到原位
            ShowCurChoseFontStyle();
            //修复菜单不能捕获canvas事件
            if (OnPrevOpenList != null)
            {
                OnPrevOpenList();
            }
        }


        /// <summary>
        /// Takes the first pooled row if there is one; a pooled entry whose object was destroyed
        /// compares equal to null and is replaced by a fresh row. The row is tracked in _currItems
        /// for pooling, and its toggle is tracked in _dropdownItems, where list position equals row
        /// position.
        /// </summary>
        protected override DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            DropdownItem item = null;
            if (_dropdownItemPools.Count > 0)
            {
                item = _dropdownItemPools[0];
                _dropdownItemPools.RemoveAt(0);
                if (item == null)
                {
                    item = base.CreateItem(itemTemplate);
                }
            }
            else
            {
                item = base.CreateItem(itemTemplate);

            }
            _currItems.Add(item);
            // The toggle component is added when the row lacks one, so every entry in
            // _dropdownItems is a TextInputDropdwonItemToggle.
            var dropdownItemToggle = item.GetComponent<TextInputDropdwonItemToggle>();
            if (dropdownItemToggle == null)
            {
                dropdownItemToggle = item.gameObject.AddComponent<TextInputDropdwonItemToggle>();
            }
            _dropdownItems.Add(dropdownItemToggle);
            // In this branch Index becomes the row's position, e.g. the third row created gets 2.
            if (dropdownItemToggle.Index < _oriOptionsCount)
            {
                dropdownItemToggle.Index = _dropdownItems.Count - 1;
            }
            else
            {
                // Rows past the original options are the appended recent entries. The first
                // appended row, _oriOptionsCount, maps to RecentChoice[0], hence the -1 offset.
                dropdownItemToggle.Index = RecentChoice[_dropdownItems.Count - _oriOptionsCount - 1];
            }
            return item;
        }

        /// <summary>
        /// Ignores its argument: one call returns every current row to the pool. Each row has its
        /// Index and toggle listeners cleared, moves back under the template's parent and is
        /// hidden; then _currItems is emptied.
        /// </summary>
        protected override void DestroyItem(DropdownItem item)
        {
            DropdownItem temp = null;
            for (int i = 0; i < _currItems.Count; i++)
            {
                temp = _currItems[i];
                if (temp != null)
                {
                    TextInputDropdwonItemToggle tempToggle = temp.toggle as TextInputDropdwonItemToggle;
                    if (tempToggle != null)
                    {
                        tempToggle.Index = 0;
                    }
                    temp.toggle.onValueChanged.RemoveAllListeners();
                    _dropdownItemPools.Add(temp);
                    temp.transform.SetParent(template.parent, false);
                    temp.gameObject.SetActive(false);
                }
            }
            _currItems.Clear();
        }

        protected override GameObject CreateDropdownList(GameObject template)
        {
            // Records the option count before the recent entries are appended, so _oriOptionsCount
            // marks where the recent rows begin.
            _oriOptionsCount = options.Count;
            var obj = base.CreateDropdownList(template);
            _dropdownListObj = obj;
            _scrollRectContent = obj.transform.Find("Viewport/Content") as RectTransform; //保存content
            // The arrow listener is added on every build and removed in DestroyDropdownList,
            // keeping one subscription per open list.
            var arrow = this.transform.Find("ArrowUp");
            if (arrow != null)
            {
                _arrowUpBtn = arrow.GetComponent<Button>();
                _arrowUpBtn.onClick.AddListener(OnArrowUpClick);
            }
            // Each recent entry is appended as an option that copies the original's text, so every
            // saved index must be below _oriOptionsCount. The content grows by _exHeight plus the
            // gap to fit the section.
            if (RecentChoice.Count > 0)
            {
                List<Dropdown.OptionData> recentOptionDatas = new List<OptionData>();
                _scrollRectContent.sizeDelta += Vector2.up * (_exHeight + _offsetHeight);
                _scrollRectContent.anchoredPosition = Vector2.zero;
                for (int i = 0; i < RecentChoice.Count; i++)
                {
                    //字体预览
                    string name = options[RecentChoice[i]].text;
                    Dropdown.OptionData C_1 = new Dropdown.OptionData(name);
                    recentOptionDatas.Add(C_1);
                }
                //将最近使用的字体加入列表
                this.AddOptions(recentOptionDatas);
            }
            else if (_enableSaveRecentFontStyle)
            {
                // With no recent entries the content grows by one item height plus the gap to fit
                // the lone all-fonts header.
                _scrollRectContent.sizeDelta += Vector2.up * (_itemheight + _offsetHeight);
            }
            if (this.OnShowDropDownList != null)
            {
                OnShowDropDownList();
            }
            return obj;
        }

        protected override void DestroyDropdownList(GameObject dropdownList)
        {
            // Undoes CreateDropdownList. It marks the list closed before SetArrowSprite so the
            // down arrow returns, and removes RecentChoice.Count options from the end to drop the
            // appended recent entries. That count must equal the number appended, which
            // SaveRecentChoise keeps true while the list is open.
            _isOpen = false;
            SetArrowSprite();
            _dropdownItems.Clear();
            for (int i = 0; i < RecentChoice.Count; i++)
            {
                options.RemoveAt(options.Count - 1);
            }
            base.DestroyDropdownList(dropdownList);
            ShowGizmo(true);
            if (this.OnHideDropDownList != null)
            {
                OnHideDropDownList();
            }
            if (_arrowUpBtn != null)
            {
                _arrowUpBtn.onClick.RemoveListener(OnArrowUpClick);
            }
            if (EventSystem.current != null)
            {
                // Clearing the selected object keeps a row of the destroyed list from staying
                // selected.
                EventSystem.current.SetSelectedGameObject(null);
            }
            _isOnEnterDropDownItemToggle = false;
            //释放预览用的系统字体
            if (_useOSFont)
            {
                // Pooled OS fonts loaded for previews are released once the list closes.
                OSFontPool.ClearAndDestroy();
            }
        }

        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {
            // Removing before adding keeps a single OnScroll subscription across repeated opens.
            // The ScrollRect must already exist under this object when the blocker is created.
            var scrollRect = this.GetComponentInChildren<ScrollRect>();
            scrollRect.onValueChanged.RemoveListener(OnScroll);
            scrollRect.onValueChanged.AddListener(OnScroll);
            return base.CreateBlocker(rootCanvas);
        }

        #region 最近使用的字体记录功能

        /// <summary>
        /// 选择实际的item下标
        /// </summary>
        /// <param name="type">type记录的下标</param>
        private void SelectRealItem(int type)
        {
            // While open with recent entries, a row index at or past _oriOptionsCount is a recent
            // row and is mapped back to its original option. Example: with 25 originals and
            // RecentChoice [7, 3], row 26 becomes 3. Original rows raise the public event
            // directly; mapped rows raise it only if the value write below re-enters this handler
            // with the original index.
            if (IsOpen)
            {
                int tempValue = value;
                if (RecentChoice.Count > 0)
                {
                    if (type >= _oriOptionsCount)
                    {
                        type = RecentChoice[type - _oriOptionsCount];
                    }
                    else
                    {
                        InvokeValueChange(type);
                        ShowGizmo(true);
                    }

                }
                else
                {
                    InvokeValueChange(type);
                    ShowGizmo(true);
                }
                // The original index is saved, so the recent list never holds positions of rows in
                // the recent section.
                SaveRecentChoise(type);

                // On a re-entrant call in the same frame, the listener is detached around the
                // value write, so setting value cannot call this handler yet again.
                bool sameFrame = _setValueFrameCount == Time.frameCount;
                if (sameFrame)
                {
                    RemoveValueChangeListener();
                }
                _setValueFrameCount = Time.frameCount;

                // Writes type only when value is unchanged since entry, so a change made by a
                // subscriber during InvokeValueChange is kept.
                if (tempValue == value)
                {
                    value = type;
                }

                if (sameFrame)
                {
                    AddValueChangeListener();
                }
            }
            else
            {
                // When closed, the selection is saved and forwarded unchanged, since there are no
                // recent rows to map.
                SaveRecentChoise(type);
                InvokeValueChange(type);
                ShowGizmo(true);

            }
        }

        /// <summary>
        /// 不修改value赋值后的逻辑
        /// </summary>
        protected override void OnNonValueChange(int value)
        {
            // Runs the recent-list bookkeeping and the public event through SelectRealItem before
            // the base handling.
            SelectRealItem(value);
            base.OnNonValueChange(value);
        }

        private void InvokeValueChange(int type)
        {
            // Raises the hiding event, not the base one, so SelectRealItem is not triggered again.
            onValueChanged.Invoke(type);
        }

        protected override void OnNavigationEnter(Toggle toggle)
        {
            // After base navigation, scrolls so the highlighted row stays inside the viewport.
            base.OnNavigationEnter(toggle);
            RefreshPosY(highlightIndex, 2);
        }

        /// <summary>
        /// 保存下拉菜单里的记录值
        /// </summary>
        /// <param name="type"></param>
        public void SaveRecentChoise(int type, bool useMouse = true)
        {
            // Keeps a most-recently-used list of at most 8 original indexes, and only while the
            // memory feature is on. An existing entry moves to the front, a new one is inserted at
            // the front, and at 8 entries the oldest is dropped. Example: [2, 5, 9] with 5 gives
            // [5, 2, 9]; with 4 it gives [4, 2, 5, 9].
            if (!_enableSaveRecentFontStyle)
                return;
            //如果列表包含type，则移到列表头部，如果不包含，添加到列表头部，超出最大值，从列表尾部移除最后一个
            if (RecentChoice.Contains(type))
            {
                RecentChoice.Remove(type);
                RecentChoice.Insert(0, type);
            }
            else
            {
                if (RecentChoice.Count < 8)
                {
                    // When the list grows while open, a blank option is added. DestroyDropdownList
                    // removes RecentChoice.Count options, so it then takes away exactly the
                    // appended entries plus this one and leaves the originals.
                    if (IsOpen)
                    {
                        OptionData optionData = new OptionData();
                        options.Add(optionData);
                    }
                    RecentChoice.Insert(0, type);
                }
                else
                {
                    // At the limit the count stays at 8, so no blank option is needed.
                    RecentChoice.RemoveAt(RecentChoice.Count - 1);
                    RecentChoice.Insert(0, type);
                }
            }
        }

        #endregion

        /// <summary>
        /// 设置下拉菜单的高度
        /// </summary>
        public void RefreshHeight()
        {
            if (RecentChoice.Count > 0)
            {
                // Reserves two item heights for the recent section when it has entries.
                _exHeight = (int)_itemheight * 2;
            }
            Vector2 localPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvas.transform as RectTransform, transform.position, null, out localPosition);

            int needMin = int.MaxValue;
            // needDown is true when the dropdown's y in canvas space is zero or above; the list
            // then opens downward.
            bool needDown = localPosition.y >= 0;
            if (needDown)
            {
                // Available space is the distance from the canvas centre plus half the screen
                // height, less 60, rounded down to whole items and then increased by 4. Example: y
                // 100, screen height 1080 and item height 30 give 580, then 19 items, and 570 + 4
                // = 574.
                needMin = (int)localPosition.y + Screen.height / 2 - 60;

            }
            else
            {
                needMin = (int)Mathf.Abs(localPosition.y) + Screen.height / 2 - 60;
            }
            needMin = (needMin / (int)_itemheight) * (int)_itemheight + 4;
            // needLen counts only the original options, because recent entries are appended later
            // in CreateDropdownList, plus _exHeight. The smaller length wins, e.g. 25 options of
            // 30 (750) against 574 gives 574.
            int needLen = (int)_itemheight * options.Count + _exHeight;

            int setLen = Mathf.Min(needLen, needMin);
            // The page size used by the paging methods is this height over the item height, e.g.
            // 574 / 30 = 19 rows.
            template.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, setLen);

            //计算当前能容纳多少项
            _pageItemCount = (int)(template.sizeDelta.y / _itemheight);
            // Downward lists pivot at their top and anchor to the dropdown's bottom edge. Upward
            // lists pivot at their bottom and anchor to its top edge, so either way the list grows
            // away from the dropdown.
            if (needDown)     //当需要向下
            {
                template.pivot = new Vector2(0, 1);
                template.anchorMin = Vector2.zero;
                template.anchorMax = new Vector2(1, 0);
            }
            else
            {
                template.pivot = Vector2.zero;
                template.anchorMin = new Vector2(0, 1);
                template.anchorMax = new Vector2(1, 1);
            }
        }

        /// <summary>
        /// 刷新content的Pos
        /// </summary>
        /// <param name="index"></param>
        /// <param name="type">0表示上键，1表示下键，2表示自动定位</param>
        private void RefreshPosY(int index, int type = 0)
        {
            // Only modes 0 and 2 move the content; any other mode just refreshes fonts.
            float sizeDetleY = _scrollRectContent.sizeDelta.y;  //content的偏移
            //自身的y值，content会以此移动，并将此移动到视口的中心
            float localPirorY = _dropdownItems[index].GetComponent<RectTransform>().anchoredPosition.y;
            float contentPosY = _scrollRectContent.anchoredPosition.y;  //当前viewprot位置的纵坐标
            float height = template.sizeDelta.y;      //视口的高度

            if (type == 0)
            {
                // Mode 0 computes an offset from the row's y, e.g. content height 750, item height
                // 30 and row y 300 give 750 - 45 - 300 = 405. The offset is used only while more
                // than a viewport height of content remains past it; otherwise the position is
                // content height minus viewport height.
                Vector2 pos = new Vector2(0, sizeDetleY - _itemheight * 3 / 2 - localPirorY);
                if (_scrollRectContent.rect.height - pos.y > height)
                {
                    _scrollRectContent.anchoredPosition = pos;
                }
                else
                {
                    _scrollRectContent.anchoredPosition = new Vector2(0, sizeDetleY - height);
                }
            }
            if (type == 2)
            {
                //选中项超出视口上方或下方时，移动content使其回到视口内
                if (localPirorY + contentPosY > sizeDetleY)
                {
                    // The first test catches a row beyond one viewport edge and places it half an
                    // item inside. The second test handles the opposite edge the same way.
                    _scrollRectContent.anchoredPosition = new Vector2(0, sizeDetleY - localPirorY - _itemheight / 2);
                }
                if (localPirorY + contentPosY < sizeDetleY - height)
                {
                    _scrollRectContent.anchoredPosition = new Vector2(0, sizeDetleY - localPirorY - height + _itemheight / 2);
                }
            }
            // Fonts are refreshed after every reposition because the set of visible rows may have
            // changed.
            RefreshFont();
        }

        /// <summary>
        /// Page Down
        /// </summary>
        private void PageDownClick()
        {
            // The target is clamped to the last original row, so paging down always lands in the
            // original section. From an original row it jumps page size minus 4, e.g. row 3 with a
            // 19-row page goes to 18. From a recent row it starts from the row's offset within the
            // recent section and also subtracts the recent count and 6.
            int index, value;
            if (highlightIndex >= _oriOptionsCount)
            {
                index = highlightIndex - _oriOptionsCount + _pageItemCount - RecentChoice.Count - 6;
                value = index > _oriOptionsCount - 1 ? _oriOptionsCount - 1 : index;
            }
            else
            {
                index = highlightIndex + _pageItemCount - 4;
                value = index > _oriOptionsCount - 1 ? _oriOptionsCount - 1 : index;
            }
            _dropdownItems[value].Select();
            RefreshPosY(value, 2);
        }

        /// <summary>
        /// Page Up
        /// </summary>
        private void PageUpClick()
        {
            // Steps back by page size minus 2. From a recent row the target is kept at or past
            // _oriOptionsCount. From an original row, a negative step wraps into the recent rows
            // counted from the end when any exist, or stops at row 0; a non-negative step gets 2
            // added back. Example with page 19, 25 originals and 8 recents: row 10 gives -7 and
            // wraps to 33 - 7 = 26; row 22 gives 5 and selects 7; row 30 gives 13 and is raised to
            // 25.
            int index = highlightIndex - _pageItemCount + 2;
            int value;
            if (highlightIndex >= _oriOptionsCount)
            {
                value = index < _oriOptionsCount ? _oriOptionsCount : index;
            }
            else
            {
                if (index < 0)
                {
                    if (RecentChoice.Count > 0)
                    {
                        value = _dropdownItems.Count + index < _oriOptionsCount ? _oriOptionsCount : _dropdownItems.Count + index;
                    }
                    else
                    {
                        value = index < 0 ? 0 : index;
                    }
                }
                else
                {

                    value = index + 2;
                }
            }
            _dropdownItems[value].Select();
            RefreshPosY(value, 2);
        }

        private void ShowGizmo(bool enable)
        {

        }





        /// <summary>
        /// 选中当前的字体样式，并移至视口中心当前最近选中若没有最近则直接选中并移至中心
        /// </summary>
        private void ShowCurChoseFontStyle()
        {
            // When the current value appears among the recent entries and _realValue is not
            // negative, the first matching recent row is selected, tinted and scrolled into view.
            // Otherwise the row at value is only scrolled into view, without being selected.
            if (RecentChoice.Count > 0)
            {
                for (int i = 0; i < RecentChoice.Count; i++)
                {
                    if (RecentChoice[i] == value && _realValue >= 0)
                    {
                        _dropdownItems[_oriOptionsCount + i].Select();
                        _dropdownItems[_oriOptionsCount + i].GetComponentInChildren<Text>().color = new Color32(9, 157, 247, 255);
                        RefreshPosY(_oriOptionsCount + i, 2);
                        return;
                    }
                }
            }
            RefreshPosY(value, 2);
        }


        /// <summary>
        /// 打开字体下拉菜单时选中当前文本框的字体样式
        /// 由文本面板的inputField的选中时调用
        /// 最近选择不为空且包含该字体时，选中最近使用区域中的对应项
        /// </summary>
        public void SetShowCurFontStyleInputValue(string name)
        {
            // Returns when closed or when the name matches no font. A recent row holding the
            // font's list index is preferred; otherwise the original row at that index is chosen.
            // The chosen position is stored for ResetItemHighLightToNormal.
            if (RecentChoice == null || !IsOpen || FlyingText.GetFont(name) == null)
            {
                return;
            }
            if (RecentChoice.Count > 0)
            {
                for (int i = 0; i < RecentChoice.Count; i++)
                {
                    if (RecentChoice[i] == FlyingText.GetFont(name).indexInList)
                    {
                        _dropdownItems[_oriOptionsCount + i].ItemSelect();
                        RefreshPosY(_oriOptionsCount + i, 2);
                        _curHighlightIndex = _oriOptionsCount + i;
                        return;
                    }
                }
            }

            _dropdownItems[FlyingText.GetFont(name).indexInList].ItemSelect();
            RefreshPosY(FlyingText.GetFont(name).indexInList, 2);
            _curHighlightIndex = FlyingText.GetFont(name).indexInList;
        }


        /// <summary>
        /// 打开字体下拉菜单时选中当前文本框的字号
        /// </summary>
        public void SetShowCurFontSizeInputValue(string name)
        {
            if (!IsOpen)
            {
                return;
            }

            // Uses the position of the matching Description among Enum.GetValues, which are
            // ordered by underlying value. This matches a row only when the options list the enum
            // in that order; -1 means no match, and nothing is selected.
            int index = GetEnumIndexByDescription<FontSizeEnum>(name);
            if (index < 0)
            {
                return;
            }
            _dropdownItems[index].ItemSelect();
            RefreshPosY(index, 2);
            _curHighlightIndex = index;
        }
        /// <summary>
        /// 打开字体下拉菜单时选中当前文本框的定时值
        /// </summary>
        public void SetShowCurTimeSettingInputValue(string name)
        {
            if (!IsOpen)
            {
                return;
            }

            // Same lookup as for font sizes, against the time-setting enum.
            int index = GetEnumIndexByDescription<SwitchSettingEnum.TimeSettingEnum>(name);
            if (index < 0)
            {
                return;
            }
            _dropdownItems[index].ItemSelect();
            RefreshPosY(index, 2);
            _curHighlightIndex = index;
        }

        /// <summary>
        /// 重置上次高亮的选项image为normal
        /// </summary>
        public void ResetItemHighLightToNormal()
        {
            // Does nothing when closed, before rows exist, or when no row was recorded (-1).
            if (!IsOpen || _dropdownItems == null)
                return;
            if (_curHighlightIndex == -1)
                return;
            _dropdownItems[_curHighlightIndex].ItemDisSelect();
        }
        /// <summary>
        /// 取消对节点的选中
        /// </summary>
        public void ClearSelect()
        {
            // The guard ensures value indexes an existing row. The highlight is reset before
            // _curHighlightIndex is cleared, since the reset reads it, and the content scrolls
            // back to row 0.
            if (_dropdownItems != null && _dropdownItems.Count > value)
            {
                BaseEventData baseEventData = new BaseEventData(EventSystem.current);
                _dropdownItems[value].OnDeselect(baseEventData);
                RefreshPosY(0, 2);
                ResetItemHighLightToNormal();
                _curHighlightIndex = -1;
            }
        }

        private void SetArrowSprite()
        {
            // image setting
            var arrowDown = this.transform.Find("ArrowDown");
            // Shows ArrowDown when closed and ArrowUp when open, so IsOpen must be updated before
            // this is called, as OnPointerClick and DestroyDropdownList do.
            if (arrowDown != null)
            {
                arrowDown.gameObject.SetActive(!IsOpen);
            }
            var arrowUp = this.transform.Find("ArrowUp");
            if (arrowUp != null)
            {
                arrowUp.gameObject.SetActive(IsOpen);
            }
        }

        public void OnArrowUpClick()
        {
            Hide();
        }


        private void KeyBoardEventHandler(KeyboardManager.ResonseInfo eventinfo)
        {
            // Esc closes an open list: the list object is destroyed directly, which also clears
            // _isOpen, and then Hide runs.
            if (IsOpen && eventinfo != null && ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Esc, eventinfo))
            {
                if (_dropdownListObj != null)
                {
                    DestroyDropdownList(_dropdownListObj);
                }
                Hide();
            }
        }

        private void OnScroll(Vector2 data)
        {
            // Scrolling changes which rows are visible, so fonts are reassigned.
            RefreshFont();
        }

        private void RefreshFont()
        {
            // Only OS-font lists load fonts here. A row counts as visible when its bottom-left or
            // top-left corner lies within the viewport's bottom-to-top screen range, and rows
            // outside are deactivated. Visible rows get their family's dynamic font, hidden rows
            // lose theirs, and fonts that no visible row uses are queued and destroyed after the
            // loop.
            if (!_useOSFont)
                return;
            var scrollRect = this.GetComponentInChildren<ScrollRect>();
            if (scrollRect != null && scrollRect.viewport != null)
            {
                Vector3[] itemWorldCorners = new Vector3[4];
                Vector3[] viewportWorldCorners = new Vector3[4];
                scrollRect.viewport.GetWorldCorners(viewportWorldCorners);
                // GetWorldCorners returns bottom-left, top-left, top-right and bottom-right, so
                // indexes 0 and 1 give the bottom and top y.
                for (int i = 0; i < viewportWorldCorners.Length; i++)
                {
                    viewportWorldCorners[i] = SylaTec.CameraManager.UICamera.WorldToScreenPoint(viewportWorldCorners[i]);
                }

                // Temporary lists come from ListPool and are released at the end. checkFontList
                // holds the fullNames claimed by visible rows in this pass, so a font that one
                // visible row uses is not destroyed on behalf of another.
                var tempFont = ListPool<string>.Get();
                tempFont.AddRange(UnityEngine.Font.GetOSInstalledFontNames());
                List<Font> removeFonts = ListPool<Font>.Get();

                List<string> checkFontList = ListPool<string>.Get();

                for (int i = 0; i < _dropdownItems.Count; i++)
                {
                    TextInputDropdwonItemToggle item = _dropdownItems[i];
                    bool isShow = false;
                    RectTransform itemRect = item.transform as RectTransform;

                    itemRect.GetWorldCorners(itemWorldCorners);
                    Vector2 pos = CameraManager.UICamera.WorldToScreenPoint(itemWorldCorners[0]);
                    if ((viewportWorldCorners[0].y <= pos.y && viewportWorldCorners[1].y >= pos.y) == true)
                    {
                        isShow = true;
                    }
                    else
                    {
                        pos = CameraManager.UICamera.WorldToScreenPoint(itemWorldCorners[1]);
                        if ((viewportWorldCorners[0].y <= pos.y && viewportWorldCorners[1].y >= pos.y) == true)
                        {
                            isShow = true;
                        }
                    }

                    item.gameObject.SetActive(isShow);

                    var text = item.GetComponentInChildren<Text>(true);
                    // The label text is the font name; a row whose text matches no font is logged
                    // and left as it is.
                    SharpFontInfo font = FlyingText.GetFont(text.text);
                    if (font == null)
                    {
                        LogHelper.Log("Can't find font " + text.text, LogHelper.LogType.Error);
                        continue;
                    }

                    if (isShow)
                    {
                        // A visible row already showing its own family keeps its font. If an
                        // earlier hidden row in this pass pulled that same Font from the pool and
                        // queued it, the font goes back into the pool and off the queue.
                        if (text.font != null)
                        {
                            SharpFontInfo oldFont = FlyingText.GetFont(text.font.name);
                            if (oldFont != null)
                            {
                                if (oldFont.fullName == font.fullName)
                                {
                                    if (!checkFontList.Contains(font.fullName))
                                    {
                                        checkFontList.Add(font.fullName);
                                        if (removeFonts.Contains(text.font))
                                        {
                                            OSFontPool.AddToPool(font.fullName, text.font);
                                            removeFonts.Remove(text.font);

                                        }
                                    }

                                    continue;
                                }
                                else
                                {
                                    // A visible row showing another family releases that old font
                                    // unless a visible row already claimed it, and its label font
                                    // is cleared before reassignment.
                                    if (!checkFontList.Contains(oldFont.fullName))
                                    {
                                        Font temp = OSFontPool.RemoveFont(oldFont.fullName);
                                        if (temp != null)
                                        {
                                            text.font = null;
                                            removeFonts.Add(temp);
                                        }
                                    }
                                }
                            }
                        }

                        if (!checkFontList.Contains(font.fullName))
                        {
                            checkFontList.Add(font.fullName);
                        }
                        SetTextFont(tempFont, text);
                    }
                    else
                    {
                        // A hidden row releases its font from the pool unless a visible row
                        // claimed the family in this pass; its label font is cleared either way.
                        if (!checkFontList.Contains(font.fullName))
                        {
                            Font tt = OSFontPool.RemoveFont(font.fullName);
                            if (tt != null)
                            {
                                removeFonts.Add(tt);
                            }
                        }
                        text.font = null;
                    }
                }


                // Destruction waits until after the loop so later rows can still rescue a queued
                // font.
                for (int i = 0; i < removeFonts.Count; i++)
                {
                    UnityEngine.Object.Destroy(removeFonts[i]);
                }

                ListPool<string>.Release(tempFont);
                ListPool<string>.Release(checkFontList);
                ListPool<Font>.Release(removeFonts);

                AssetUnloadHelper.UnloadUnusedAssets();
            }
        }

        private void SetTextFont(List<string> listFont, Text text)
        {
            // Resolves the label text to a font and assigns it by fullName; names that match no
            // font are logged and left unchanged.
            SharpFontInfo font = FlyingText.GetFont(text.text);
            if (font == null)
            {
                LogHelper.Log("文本中的文字不是系统字体 " + text.text);
                return;
            }

            if (listFont.Contains(font.fullName))
            {
                SetTextFont(text, font.fullName);
            }
            else
            {
                SetTextFont(text, font.fullName);
            }
        }


        private void SetTextFont(Text text, string fontName)
        {
            if (text == null)
            {
                return;
            }

            // Checks the pool first, so a family already loaded reuses its Font. Otherwise a
            // dynamic OS font is created at size 18 and pooled, and rows of the same family share
            // that object until RefreshFont or DestroyDropdownList releases it.
            Font font;
            if (!OSFontPool.GetFont(fontName, out font))
            {
                font = Font.CreateDynamicFontFromOSFont(fontName, 18);
                OSFontPool.AddToPool(fontName, font);
            }
            text.font = font;
        }

        /// <summary>
        /// 通过Description特性描述获取当前Enum类型的值
        /// </summary>
        /// <typeparam name="T">泛型，Enum类型</typeparam>
        /// <param name="str">处理字符串</param>
        /// <returns></returns>
        private static int GetEnumIndexByDescription<T>(string str)
        {
            // Counts positions in Enum.GetValues order and returns the first whose Description
            // equals str, or -1. Members without the attribute give null and never match a
            // non-null str.
            System.Type type = typeof(T);
            int i = 0;
            foreach (T value in System.Enum.GetValues(type))
            {
                string description = GetDescription(value as System.Enum);
                if (str == description)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }
        private static string GetDescription(System.Enum value)
        {
            // Returns null when the value is not a named member or its field has no
            // DescriptionAttribute; inherited attributes are not searched.
            System.Type type = value.GetType();
            string name = System.Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr = System.Attribute.GetCustomAttribute(field,
                      typeof(DescriptionAttribute), false) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }

        private GameObject GetSplitItemPrefab()
        {
            // Loaded once and cached statically. The bundle directory gets the resolution suffix
            // when one is set, and the manifest path is passed only when configured. The loaded
            // asset is instantiated and kept inactive as a template; callers instantiate it again
            // and activate the copy.
            if (_splitItemPfb == null)
            {

                var dirExtension = ScreenResolutionHelper.AddDirExtension;
                string manifestPath = ScreenResolutionHelper.ManifestPath;  //首选变体
                string filePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dropdownsplititem.ab");
                if (!string.IsNullOrEmpty(dirExtension))
                {
                    filePath = Path.Combine(Path.GetDirectoryName(filePath) + dirExtension, Path.GetFileName(filePath));
                }
                var temp = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(filePath, "DropdownSplitItem", false, string.IsNullOrEmpty(manifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, manifestPath));
                _splitItemPfb = GameObject.Instantiate(temp);
                _splitItemPfb.SetActive(false);
            }
            return _splitItemPfb;
        }
    }
}
