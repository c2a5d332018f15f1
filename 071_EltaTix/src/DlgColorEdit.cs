/*
 * Runs a modal color picker panel. A static opener shows the dialog, places it at a given anchor
 * and returns its laid-out size; from then on, clicks, hovers and alpha edits are all reported to
 * one caller callback as a State plus an EditColorInfo. Hovering a swatch sends Preview, leaving
 * the swatch area sends Cancel, and clicking sends Set, records the color in the current file's
 * history and closes the panel. The slider, the percent field and the two step buttons all edit
 * m_defaultColor's alpha, which is shown as a transparency percentage, and each of these paths
 * ends in RefreshAlpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.InputEvent;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using SylaTec;
using GalroRo;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgcoloredit.ab")]
    public class DlgColorEdit : DlgModelBase, IDlgsFriend, ILockPreview, IModal
    {
        #region 数据成员

        public class ClickAction : UnityEngine.Events.UnityEvent<Color>
        {
        }

        /// <summary>
        /// Phases reported to the callback. CancelAndClosePanel is sent only from OnExit, when
        /// nothing was dispatched while the panel was open. Cancel ends a hover preview.
        /// </summary>
        public enum State
        {

            Preview,

            Set,

            Cancel,



            CancelAndClosePanel
        }

        /// <summary>
        /// Receives every change; info.infoType tells whether infoValue carries a full color, an
        /// alpha change, or nothing.
        /// </summary>
        public delegate void SetColorEvent(State state, EditColorInfo info);

        /// <summary>
        /// Cleared in OnExit, so any dispatch after the panel closes reaches no callback.
        /// </summary>
        SetColorEvent m_setColorAction;
        SetColorEvent SetColorAction
        {
            get
            {
                return m_setColorAction;
            }
            set
            {
                m_setColorAction = value;
            }
        }

        private Image CommonColor;

        private RectTransform colorPanel;

        private RectTransform titleHistoryRT;
        private RectTransform historyColorRT;

        private RectTransform groupColorRT;

        Button btnUpAlpha;

        Button btnDownAlpha;

        InputField inputAlpha;



        Slider sliderAlpha;



        /// <summary>
        /// Set by every DispatchAction, previews included, and read in OnExit to decide whether a
        /// final CancelAndClosePanel is still needed.
        /// </summary>
        bool isCallbacked = false;

        /// <summary>
        /// Working color. The alpha controls edit its alpha, and DispatchColorChange stamps that
        /// alpha onto every picked or previewed swatch color.
        /// </summary>
        Color m_defaultColor;

        /// <summary>
        /// Color used to highlight the matching swatch; every alpha edit copies the new alpha here
        /// so both fields stay in step.
        /// </summary>
        Color m_selectColor;

        /// <summary>
        /// Sub-panel opened by an external item's hover. While it is set, pointer events over it
        /// skip the base handling, and its exit may close this dialog.
        /// </summary>
        DlgBase _showingExpandPanel = null;

        /// <summary>
        /// True between a delivered Preview and the Cancel that ends it, so leaving the swatch area
        /// sends at most one Cancel.
        /// </summary>
        bool _isPreviewColor=false;


        GameObject _expandItemPrefab;
        GameObject _splitLinePrefab;
        Transform _prevAnchorTran;
        Transform _middleAnchorTran;
        Transform _setAlphaTran;

        /// <summary>
        /// Set when the pointer leaves colorPanel. While true, a hover preview is postponed by half
        /// a second instead of being sent.
        /// </summary>
        public bool isLock
        {
            get;
            set;
        }
        /// <summary>
        /// Handle of the pending postponed preview, kept so that a newer hover or a new lock can
        /// stop it; only one waits at a time.
        /// </summary>
        Coroutine _unlockPreviewCoroutine = null;
        #endregion
        /// <summary>
        /// Resolves every control by child path and wires its events, so Set can rely on these
        /// fields. The two prefabs are deactivated because CreateExternalColorItem clones them and
        /// activates each clone itself.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            Transform curTransform = this.transform;

            //获取控制对象
            groupColorRT = curTransform.FindDeepChildComponent<RectTransform>("GroupColor");
            CommonColor = curTransform.FindDeepChildComponent<Image>("CommonColor");
            colorPanel = curTransform.FindDeepChildComponent<RectTransform>("CommonColor");
            PointerExitEventListener.Get(colorPanel.gameObject).AddListener(OnMouseExitDlg);
            titleHistoryRT = curTransform.FindDeepChildComponent<RectTransform>("TitleHistory");
            historyColorRT = curTransform.FindDeepChildComponent<RectTransform>("HistoryColor");

            _expandItemPrefab = curTransform.Find("CommonColor/ColorItemPrefab").gameObject;
            _splitLinePrefab = curTransform.Find("CommonColor/SplitLinePrefab").gameObject;
            _prevAnchorTran = curTransform.Find("CommonColor/PrevAnchor");
            _middleAnchorTran = curTransform.Find("CommonColor/MiddleAnchor");
            _expandItemPrefab.SetActive(false);
            _splitLinePrefab.SetActive(false);

            _setAlphaTran = curTransform.Find("CommonColor/Setalpha");

            inputAlpha = curTransform.FindDeepChildComponent<InputField>("CommonColor/Setalpha/InputField");
            inputAlpha.onEndEdit.AddListener(OnEndInputAlpha);
            inputAlpha.onValidateInput += OnValidateAlphaIntegerPercentInput;
            PointerDownEventListener.Get(inputAlpha.gameObject).AddListener(OnEnterInputAlpha);

            sliderAlpha = curTransform.FindDeepChildComponent<Slider>("CommonColor/Setalpha/Slider");
            sliderAlpha.onValueChanged.AddListener(OnSliderAlphaValueChange);
            PointerUpEventListener.Get(sliderAlpha.gameObject).AddListener(OnSliderAlphaEnd);

            //透明度输入组件的宽高调整
            Text alphaText = _setAlphaTran.Find("Text").GetComponent<Text>();
            if (alphaText != null)
            {
                RectTransform alphaTextRect = alphaText.rectTransform;
                double alphaTextWidth = alphaText.preferredWidth;
                double rectTransformWidth = alphaTextRect?.rect.width ?? default;
                // Triggers only when the label's text needs more room than its rect. For example,
                // with a 60-wide rect and text 90 wide, the input and slider move 60 left and the
                // label becomes 90 wide.
                if (alphaTextWidth > rectTransformWidth)
                {
                    LayoutElement layoutElement = _setAlphaTran.GetComponent<LayoutElement>();
                    if (layoutElement != null)
                    {
                        //row高为text高的2倍
                        layoutElement.preferredHeight = layoutElement.preferredHeight*2;

                        //inputField组件整体左移text的宽度个位置
                        inputAlpha.transform.localPosition -= new Vector3(alphaTextRect.rect.width, 0);
                        sliderAlpha.transform.localPosition -= new Vector3(alphaTextRect.rect.width, 0);
                        //text宽度调整为preferredWidth
                        alphaTextRect.sizeDelta = new Vector2(alphaText.preferredWidth, alphaTextRect.rect.height);
                    }
                }
            }

            btnUpAlpha = curTransform.FindDeepChildComponent<Button>("CommonColor/Setalpha/InputField/BtnUp");
            // For both step buttons, onTimingClock steps the alpha and sends Preview, and
            // onTimingClockEnd sends the final Set.
            var btnUpWithPressTimeClock = btnUpAlpha.gameObject.AddComponent<ButtonPressTimeClock>();
            btnUpWithPressTimeClock.onTimingClock.AddListener(OnUpAlpha);
            btnUpWithPressTimeClock.onTimingClockEnd.AddListener(OnUpAlphaEnd);

            btnDownAlpha = curTransform.FindDeepChildComponent<Button>("CommonColor/Setalpha/InputField/BtnDown");
            var btnDownWithPressTimeClock = btnDownAlpha.gameObject.AddComponent<ButtonPressTimeClock>();
            btnDownWithPressTimeClock.onTimingClock.AddListener(OnDownAlpha);
            btnDownWithPressTimeClock.onTimingClockEnd.AddListener(OnDownAlphaEnd);

            //颜色块的选择事件
            if (CommonColor != null)
            {
                // Passing true includes inactive swatches, so items that are hidden now still get
                // their listeners.
                var listColor = CommonColor.GetComponent<Transform>().gameObject.GetComponentsInChildren<UIListColorItem>(true);
                for (int i = 0; i < listColor.Length; ++i)
                {
                    listColor[i].onClick.AddListener(OnColorItemClick);
                    listColor[i].onPreview.AddListener(OnPreviewColor);
                    listColor[i].onCancelPreview.AddListener(OnCancelPreviewColor);
                }
            }

            //注册鼠标移出颜色框事件
            PointerExitEventListener.Get(groupColorRT.gameObject).AddListener(OnMouseMoveOutGroupColor);

            // Resetting these on every entry starts a fresh session: no preview active, no
            // callback sent, no sub-panel tracked, no lock.
            _isPreviewColor = false;

            isCallbacked = false;

            _showingExpandPanel = null;

            isLock = false;

            RegisterModal();
        }

        /// <summary>
        /// Order of steps: close the tip, close the tracked sub-panel, send the fallback cancel if
        /// nothing was dispatched, then drop the callback.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            DlgTip.CloseTip();

            if(_showingExpandPanel !=null)
            {
                // Detaching first keeps the Close below from running OnExpandPanelExit, which
                // would otherwise try to close this dialog again while it is exiting.
                _showingExpandPanel.onExitAction -= OnExpandPanelExit;
                if(_showingExpandPanel.gameObject != null && _showingExpandPanel.gameObject.activeSelf)
                {
                    UIManager.Instance.Close(_showingExpandPanel);
                }
                _showingExpandPanel = null;
            }

            AssetUnloadHelper.UnloadUnusedAssets();

            if (!isCallbacked)
            {
                // Infotype None with a default color tells the caller the panel closed without any
                // preview or choice ever being sent.
                DispatchAction(State.CancelAndClosePanel, new EditColorInfo(CommonColorInfoType.None, default(Color32)));
            }

            m_setColorAction = null;

            UnregisterModal();
        }
 
        /// <summary>
        /// With no sub-panel, events go straight to base handling. With one, an event is dropped
        /// when any UI object under the pointer lies inside the sub-panel.
        /// </summary>
        protected override void OnMouseEvent(MouseManager.ResonseInfo eventinfo)
        {
            if(_showingExpandPanel == null)
            {
                base.OnMouseEvent(eventinfo);
            }
            else
            {
                //原本的机制是只要超过自己这个颜色面板的区域，都是会发生关闭的；
                //但现在由于允许颜色面板有扩展子面板，这个超出会误伤
                //所以，需要升级成也要不是属于扩展子面板的区域
                if(!IsBelongtoTransform(_showingExpandPanel.transform))
                {
                    base.OnMouseEvent(eventinfo);
                }
            }
        }
        /// <summary>
        /// Returns the panel's width and height after layout, or Vector2.zero when the dialog
        /// cannot be opened. showAlpha toggles the alpha row.
        /// </summary>
        public static Vector2 ShowColorEditPanel(Vector2 anchorPos,List<ColorItemResources> resList,Color32 defaultColor,Color32 selectColor, SetColorEvent setColorEvent,bool showAlpha = false)
        {
            var pannelDlg = UIManager.Instance.Open<DlgColorEdit>();
            if(pannelDlg != null)
                return pannelDlg.Set(anchorPos,resList,defaultColor,selectColor, setColorEvent,showAlpha);
            return Vector2.zero;
        }
        /// <summary>
        /// Order matters here: alpha row visibility, external items and history must all be in
        /// place before ForceRebuildLayoutImmediate, or the returned size would leave them out.
        /// </summary>
        Vector2 Set(Vector2 anchorPos,List<ColorItemResources> externalResList, Color32 defaultColor,Color32 selectColor, SetColorEvent setColorEvent, bool showAlpha )
        {
            SetColorAction = setColorEvent;

            m_defaultColor = defaultColor;
            m_selectColor = selectColor;

            _setAlphaTran.gameObject.SetActive(showAlpha);

            // The alpha controls start from defaultColor's alpha, not from selectColor's.
            RefreshAlpha(defaultColor);

            CreateExternalColorItem(externalResList);

            ShowHistoryColor();

            HighLightColorItem(m_selectColor);

            LayoutRebuilder.ForceRebuildLayoutImmediate(colorPanel.transform as RectTransform);
            colorPanel.anchoredPosition = anchorPos;
            return new Vector2(colorPanel.rect.width, colorPanel.rect.height);
        }

        /// <summary>
        /// Items marked ancorPrev go under PrevAnchor, the rest under MiddleAnchor. One split line
        /// precedes the first middle item, and showSplitLine adds another after its item. For
        /// example, [A prev, B middle with showSplitLine, C middle] gives PrevAnchor: A and
        /// MiddleAnchor: line, B, line, C. A null list adds nothing.
        /// </summary>
        void CreateExternalColorItem(List<ColorItemResources> externalResList)
        {
            if (externalResList != null)
            {
                bool firstSetSplitLine = false;

                for (int i = 0; i < externalResList.Count; ++i)
                {
                    var itemRes = externalResList[i];

                    Transform anchorTran = null;
                    if (itemRes.ancorPrev)
                    {
                        anchorTran = _prevAnchorTran;
                    }
                    else
                    {
                        anchorTran = _middleAnchorTran;
                    }

                    if(!firstSetSplitLine && !itemRes.ancorPrev)
                    {
                        firstSetSplitLine = true;
                        // Passing false to SetParent keeps the prefab's local values instead of
                        // preserving its world position.
                        GameObject splitLineGo = Instantiate(_splitLinePrefab);
                        splitLineGo.SetActive(true);
                        splitLineGo.transform.SetParent(anchorTran,false);
                    }

                    GameObject obj = Instantiate(_expandItemPrefab);
                    obj.SetActive(true);
                    obj.transform.SetParent(anchorTran,false);

                    var item = obj.AddComponent<ColorEditExternalItem>();
                    item.onMouseEnter.AddListener(OnMouseEnterExternalItem);
                    item.onMouseExit.AddListener(OnMouseExitExternalItem);
                    item.onMouseClick.AddListener(OnMouseClickExternalItem);

                    item.SetData(itemRes);

                    if(itemRes.showSplitLine)
                    {
                        GameObject splitLineGo = Instantiate(_splitLinePrefab);
                        splitLineGo.SetActive(true);
                        splitLineGo.transform.SetParent(anchorTran,false);
                    }
                }
            } 
        }

        /// <summary>
        /// Any previous sub-panel is closed first unless the pointer is over it. The dialog
        /// returned by the caller's handler is tracked only when res.haveExtendPanel is true and
        /// the dialog is not null.
        /// </summary>
        void OnMouseEnterExternalItem(Transform itemTran,ColorItemResources res,Vector2 position)
        {
            CloseShowingExpandPanel();
            if(res.onMouseEnter != null)
            {
                DlgBase dlg = res.onMouseEnter(position);
                if(res.haveExtendPanel && dlg != null)
                {
                    _showingExpandPanel = dlg;
                    // Subscribing lets this dialog close along with the sub-panel when the pointer
                    // is outside both.
                    _showingExpandPanel.onExitAction += OnExpandPanelExit;
                    
                    //点击位于 外部颜色项 和 扩展面板 这两个区域，都不应该触发dlgColorEdit关闭
                    var dlgColorEditChild = dlg as DlgColorEditChild;
                    if(dlgColorEditChild!=null)
                    {
                        dlgColorEditChild.SetIgnoreClickColose(itemTran);
                    }
                }
            }
        }
        /// <summary>
        /// The caller's exit handler runs first. CloseShowingExpandPanel then keeps the sub-panel
        /// if the pointer has moved onto it.
        /// </summary>
        void OnMouseExitExternalItem(Transform itemTran,ColorItemResources res)
        {
            if(res.onMouseExit != null)
            {
                res.onMouseExit();
            }
            CloseShowingExpandPanel();
        }
        /// <summary>
        /// Closes the dialog only when the item has a click handler; clicking an item without one
        /// does nothing.
        /// </summary>
        void OnMouseClickExternalItem(Transform itemTran,ColorItemResources res)
        {
            if(res.onMouseClick != null)
            {
                res.onMouseClick();
                CloseDialog();
            }
        }
        /// <summary>
        /// Called when the tracked sub-panel exits. This dialog closes too unless the pointer is
        /// over it.
        /// </summary>
        void OnExpandPanelExit(DlgBase dlg)
        {
            if(!IsBelongtoTransform(this.transform))
            {
                CloseDialog();
            }
        }

        #region slider与input互动

        /// <summary>
        /// The slider value is transparency percent, the inverse of alpha: alpha 0.25 gives 75, the
        /// text "75%" and both step buttons enabled, while alpha 1 gives 0 and disables the down
        /// button. The listener is removed around the write because setting value would otherwise
        /// re-enter OnSliderAlphaValueChange.
        /// </summary>
        void RefreshAlpha(Color color)
        {
            sliderAlpha.onValueChanged.RemoveListener(OnSliderAlphaValueChange);

            sliderAlpha.value = (1 - color.a) * 100; // 让滑动条的比例与透明度比例相反
            inputAlpha.text = sliderAlpha.value.ToString() + '%';

            btnUpAlpha.interactable = (sliderAlpha.value < 100);
            btnDownAlpha.interactable = (sliderAlpha.value > 0);

            sliderAlpha.onValueChanged.AddListener(OnSliderAlphaValueChange);
        }

        /// <summary>
        /// Character filter for the percent field; returning '\0' rejects the typed character.
        /// Digits are accepted unless they would follow a '%'. A minus is allowed only at the
        /// start, or when the caret or a selection touches the start. '.' and '%' are each allowed
        /// at most once, checked against the preceding character. Typing at position 0 in front of
        /// an existing '-' rejects every character.
        /// </summary>
        private char OnValidateAlphaIntegerPercentInput(string text, int pos, char ch)
        {

            bool negativePos = (pos == 0 && (text.Length > 0) && text[0] == '-');
            // True when the caret is at 0, when anchor and focus are both 0, or when a non-empty
            // selection begins or ends at 0.
            bool textCannotEdit = inputAlpha.caretPosition==0 || (inputAlpha.selectionAnchorPosition==0 && inputAlpha.selectionFocusPosition==0) || 
                (inputAlpha.selectionAnchorPosition!=inputAlpha.selectionFocusPosition && (inputAlpha.selectionAnchorPosition==0 || inputAlpha.selectionFocusPosition==0));


 
            if (!negativePos)
            {
                if (ch >= '0' && ch <= '9')
                {
                    var tmp = (text.Length > 0 && pos > 0) ? text[pos - 1] : ' ';
                    if (tmp != '%')
                    //除了%前面的%不让插入，其他都让
                    {
                        return ch;
                    }
                }

                if (ch == '-' && (pos == 0 || textCannotEdit))
                return ch; // Only allow minus sign in first pos
            

                if (ch == '.' && !text.Contains("."))
                {
                    var tmp = (text.Length > 0 && pos > 0) ? text[pos - 1] : ' ';
                    if ((tmp >= '0' && ch <= '9') || tmp == ' ') // if a number or at text start
                    {
                        return ch;
                    }
                }

                if (ch == '%' && !text.Contains("%"))
                {
                    var tmp = (text.Length > 0 && pos > 0) ? text[pos - 1] : ' ';
                    if (tmp >= '0' && ch <= '9')
                    {
                        return ch;
                    }
                }
            }

            return '\0'; // Don't allow any other character
        }

        /// <summary>
        /// Strips the trailing percent sign, so "40%" parses to 40 and gives alpha 1 - 0.4 = 0.6
        /// followed by a Set. Values above 100 or below 0 restore the controls from m_defaultColor
        /// and show a tip. Text that does not parse changes nothing.
        /// </summary>
        void OnEndInputAlpha(string str)
        {
            str=str.TrimEnd('%');
            float input;
            if (float.TryParse(str, out input))
            {
                if (input > 100) { RefreshAlpha(m_defaultColor); ShowTip(MultiLanguageDef.TIP_Shape_LessThanOrEqualTo100); }
                else if (input < 0) { RefreshAlpha(m_defaultColor); ShowTip(MultiLanguageDef.TIP_Shape_MoreThan0); }
                else
                {

                    m_defaultColor.a = 1 - input * 0.01f;
                    
                    m_selectColor.a = m_defaultColor.a;
                    
                    RefreshAlpha(m_defaultColor);
                    DispatchAlphaChange(State.Set, m_defaultColor);
                }
            }
        }

        /// <summary>
        /// Shows the range hint only on the click that first focuses the field, not on clicks made
        /// while editing.
        /// </summary>
        void OnEnterInputAlpha(PointerEventData eventData)
        {
            if (inputAlpha.isFocused==false)
            ShowTip(MultiLanguageDef.TIP_Shape_Input0to100);
        }
        /// <summary>
        /// Inverts the slider value, so 30 becomes alpha 0.7. Each move sends Preview; the Set
        /// comes from OnSliderAlphaEnd when the pointer is released.
        /// </summary>
        void OnSliderAlphaValueChange(float val)
        {
            float alpha= 100 - val;

            m_defaultColor.a = alpha * 0.01f;
            
            m_selectColor.a = m_defaultColor.a;
            
            RefreshAlpha(m_defaultColor);
            DispatchAlphaChange(State.Preview, m_defaultColor);
        }
        void OnSliderAlphaEnd(PointerEventData eventData)
        {
            DispatchAlphaChange(State.Set,m_defaultColor);
        }

        /// <summary>
        /// "Up" raises the shown transparency: alpha drops by 0.01, floored at 0, so 0.50 becomes
        /// 0.49, about 51 percent transparency. A Preview is sent even when alpha is already 0.
        /// </summary>
        void OnUpAlpha()
        {
            if (m_defaultColor.a >0)
            {
                float tmp = m_defaultColor.a;
                tmp -= 0.01f;
                m_defaultColor.a = Mathf.Max(0,tmp);

                m_selectColor.a = m_defaultColor.a;

                RefreshAlpha(m_defaultColor);
            }

            DispatchAlphaChange(State.Preview, m_defaultColor);
        }

        void OnUpAlphaEnd()
        {
            DispatchAlphaChange(State.Set, m_defaultColor);
        }

        /// <summary>
        /// Mirror of OnUpAlpha: alpha rises by 0.01, capped at 1, which lowers the shown
        /// transparency.
        /// </summary>
        void OnDownAlpha()
        {
            if (m_defaultColor.a < 1)
            {
                //按一次alpha+1%
                float tmp = m_defaultColor.a;
                tmp += 0.01f;
                m_defaultColor.a = Mathf.Min(1, tmp);

                m_selectColor.a = m_defaultColor.a;


                RefreshAlpha(m_defaultColor);
            }

            DispatchAlphaChange(State.Preview, m_defaultColor);
        }
        void OnDownAlphaEnd()
        {
            DispatchAlphaChange(State.Set, m_defaultColor);
        }
        /// <summary>
        /// Places the tip at the input field's first world corner (bottom-left, in Unity's corner
        /// order), converted to screen space with the UI camera and moved 25 pixels right.
        /// </summary>
        void ShowTip(string tip)
        {
            RectTransform rect = inputAlpha.transform as RectTransform;

            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector3 topRight = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            topRight.x = topRight.x + 25f;

            DlgTip.ShowTip(tip, 2, topRight);
        }

        #endregion


        #region 历史记录相关

        /// <summary>
        /// Fills the fixed history slots under HistoryColor from the current file's history, in
        /// order. It shows as many slots as there are colors, up to the slot count, and hides the
        /// rest; for example, 3 colors and 8 slots show slots 0-2 and hide 3-7. With no open file,
        /// or a null or empty list, the title and row are hidden.
        /// </summary>
        void ShowHistoryColor()
        {
            //获取历史颜色
            var cache = FileManager.Instance.CurrentFile == null ? new List<Color32>() :  FileManager.Instance.CurrentFile.HistoryColors;
            { if ((cache == null)) cache = new List<Color32>(); };
            if (cache.Count > 0)
            {
                int count = historyColorRT.transform.childCount;
                int i = 0;
                while (i < cache.Count && i < count)
                {
                    Transform tra = historyColorRT.transform.GetChild(i);

                    //获取颜色块的图片控件
                    UIListColorItem item = tra.GetComponent<UIListColorItem>();
                    item.color = cache[i];
                    // Removing before adding keeps repeated Set calls from stacking duplicate
                    // listeners on the same slot.
                    item.onClick.RemoveListener(OnColorItemClick);
                    item.onClick.AddListener(OnColorItemClick);

                    item.onPreview.RemoveListener(OnPreviewColor);
                    item.onPreview.AddListener(OnPreviewColor);

                    item.onCancelPreview.RemoveListener(OnCancelPreviewColor);
                    item.onCancelPreview.AddListener(OnCancelPreviewColor);


                    Image colorImage = item.transform.FindDeepChildComponent<Image>("Color");
                    colorImage.color = cache[i];
                    tra.gameObject.SetActive(true);
                    i += 1;
                }

                while (i < count)
                {
                    historyColorRT.transform.GetChild(i).gameObject.SetActive(false);
                    i += 1;
                }

                titleHistoryRT.gameObject.SetActive(true);
                historyColorRT.gameObject.SetActive(true);
            }
            else
            {
                titleHistoryRT.gameObject.SetActive(false);
                historyColorRT.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only Set picks reach here, and nothing is recorded when no file is open.
        /// </summary>
        void RecordHistoryColor(Color32 color)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                FileManager.Instance.CurrentFile.RecordHistoryColor(color);
            }
        }

        #endregion


        #region 功能鼠标移出色块事件

        /// <summary>
        /// Leaving the swatch group ends an active preview by sending Cancel with the working
        /// color.
        /// </summary>
        void OnMouseMoveOutGroupColor(PointerEventData data)
        {
            if (_isPreviewColor)
            {
                _isPreviewColor = false;
                DispatchColorChange(State.Cancel, m_defaultColor);
            }
        }
        #endregion


        #region 点击颜色块的事件

        /// <summary>
        /// A click commits the color through Set, which also records history, then closes the
        /// panel. OnExit then sees isCallbacked and sends no extra cancel.
        /// </summary>
        void OnColorItemClick(Color color)
        {
            DispatchColorChange(State.Set, color);
            OnCloseDialog();
        }

        /// <summary>
        /// Any pending postponed preview is dropped first, so only the latest hover can fire. While
        /// locked, WaitUnlockPreview retries the preview after 0.5 s by unlocking and calling this
        /// method again.
        /// </summary>
        void OnPreviewColor(Color color)
        {
            StopWatiUnlockPreview();
            if (isLock)
            {
                _unlockPreviewCoroutine = StartCoroutine(WaitUnlockPreview(color));
            }
            else
            {
                _isPreviewColor = true;
                DispatchColorChange(State.Preview, color);
            }
        }

        /// <summary>
        /// Sends Cancel only when a preview is active or the left button is held, and only if the
        /// pointer is outside the swatch group's screen rectangle, built from corners 0 and 2
        /// (bottom-left and top-right). Moving between swatches inside the group sends no Cancel,
        /// so the next Preview simply follows.
        /// </summary>
        void OnCancelPreviewColor(Color color)
        {
            bool leftButtonHeld = Input.GetMouseButton(0);
            if (_isPreviewColor || leftButtonHeld)
            {
                Vector2 mousePos = Input.mousePosition;
                Vector3[] corners = new Vector3[4];
                groupColorRT.GetWorldCorners(corners);

                Vector2 bottomPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
                Vector2 _topPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[2]);

                if (mousePos.x < bottomPos.x || mousePos.x > _topPos.x || mousePos.y < bottomPos.y || mousePos.y > _topPos.y)
                {
                    _isPreviewColor = false;
                    DispatchColorChange(State.Cancel, color);
                }
            }
        }


        #endregion

        #region 函数方法


        /// <summary>
        /// Sends the whole working color, tagged Alpha rather than Color.
        /// </summary>
        void DispatchAlphaChange(State state,Color32 color)
        {
            DispatchAction(state, new EditColorInfo(CommonColorInfoType.Alpha, color));
        }

        /// <summary>
        /// Replaces the swatch's own alpha with the current one; with m_defaultColor.a at 0.5 the
        /// byte becomes 127, because the cast truncates 127.5. On Set, the result also becomes both
        /// working colors, so later alpha edits start from the picked color.
        /// </summary>
        void DispatchColorChange(State state,Color32 color)
        {
            color.a = (byte)(m_defaultColor.a * 255);
            //设置透明度的值
            if (state == State.Set)
            {
                RecordHistoryColor(color);
                m_defaultColor = color;
                m_selectColor = color;
            }

            DispatchAction(state, new EditColorInfo(CommonColorInfoType.Color, color));
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive reaches only active swatches; each item
        /// is handed the color to compare itself.
        /// </summary>
        void HighLightColorItem(Color color)
        {
            UIListColorItem[] item = groupColorRT.gameObject.GetComponentsInChildren<UIListColorItem>();
            for (int i = 0; i < item.Length; i++)
            {
                item[i].HighLightItem(color);
            }           
        }

        /// <summary>
        /// isCallbacked is set even when no callback is registered.
        /// </summary>
        void DispatchAction(State state,EditColorInfo info)
        {
            if(SetColorAction != null)
            {
                SetColorAction(state, info);
            }

            isCallbacked = true;
        }

        /// <summary>
        /// Raycasts the UI under the pointer and returns true as soon as any hit is Trs or one of
        /// its descendants. With no hits it returns false.
        /// </summary>
        bool IsBelongtoTransform(Transform Trs)
        {
            bool belongs = false;
            List<RaycastResult> results = Tools.GetPointerOverUIObject();
            for (int i = 0; i < results.Count; i++)
            {
                belongs = results[i].gameObject.transform.IsChildOf(Trs);            
                if (belongs)
                {
                    break;
                }          
            }
            return belongs;
        }

        /// <summary>
        /// A missing or inactive panel is simply forgotten. An active one closes only when the
        /// pointer is not over it, and its exit handler is detached first so closing it does not
        /// close this dialog.
        /// </summary>
        void CloseShowingExpandPanel()
        {
            if(_showingExpandPanel != null && _showingExpandPanel.gameObject.activeSelf)
            {
                if (!IsBelongtoTransform(_showingExpandPanel.transform))
                {
                    _showingExpandPanel.onExitAction -= OnExpandPanelExit;
                    UIManager.Instance.Close(_showingExpandPanel);
                    _showingExpandPanel = null;
                }
            }
            else
            {
                _showingExpandPanel = null;
            }
        }

        /// <summary>
        /// Skips the close when the object is already inactive.
        /// </summary>
        private void OnCloseDialog()
        {
            if (gameObject.activeSelf)
            {

                CloseDialog();

            }
        }
        void CloseDialog()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Leaving the panel locks previews, so the next hover only schedules a delayed preview.
        /// </summary>
        void OnMouseExitDlg(PointerEventData eventData)
        {
            LockPreview();
        }
        #region IDlgsFriend 实现
        /// <summary>
        /// Always reports that friend dialogs exist.
        /// </summary>
        public bool haveFriendDlgs()
        {
            return true;
        }
        #endregion


        #region ILockPreview实现
        /// <summary>
        /// After half a second, unlocks and replays the preview; because isLock is now false,
        /// OnPreviewColor dispatches it at once.
        /// </summary>
        IEnumerator WaitUnlockPreview(Color color)
        {
            yield return new WaitForSeconds(0.5f);

            UnlockPreview();
            OnPreviewColor(color);

            _unlockPreviewCoroutine = null;
        }

        void StopWatiUnlockPreview()
        {
            if(_unlockPreviewCoroutine != null)
            {
                StopCoroutine(_unlockPreviewCoroutine);
                _unlockPreviewCoroutine = null;
            }
        }

        /// <summary>
        /// Also cancels any pending delayed preview, so a hover scheduled before locking never
        /// fires.
        /// </summary>
        public void LockPreview()
        {
            isLock = true;
            StopWatiUnlockPreview();
        }

        public void UnlockPreview()
        {
            isLock = false;
        }
        #endregion

        /// <summary>
        /// Called from OnEnter and paired with UnregisterModal in OnExit.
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
    /// <summary>
    /// Payload passed to the callback; OnExit sends it with infoType None and a default value.
    /// </summary>
    public struct EditColorInfo
    {
        public CommonColorInfoType infoType;
        public Color32 infoValue;
        public EditColorInfo(CommonColorInfoType infoType,Color32 infoValue)
        {
            this.infoType = infoType;
            this.infoValue = infoValue;
        }
    }
}
