/*
 * Drives one editable row of a word cloud text list: a word input, a font-size dropdown and a
 * font-size input field that share one size value. Awake finds the controls, wires their events
 * and fills the dropdown with the FontSizeEnum descriptions. SetData then binds a row index and a
 * WordCloudText, and edits change that WordCloudText in place. A committed edit reports through
 * onChange with the previous value, and an edit that leaves the value unchanged reports through
 * onEndNonValueChange instead; both carry the row index. Code-driven size updates go through
 * RefreshSizeDropdown, which mutes the controls' change listeners while it writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EltaTix.CursorSystem;
using PriviZo.FlyingText3D;
using PriviZo.WordCloud;
using TE.Framework.Community;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SylaTec.ExtensionMethod;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix
{
    class WordCloudEditTextItem : MonoBehaviour
    {
        /// <summary>
        /// Applied as the word input's character limit in Awake.
        /// </summary>
        private const int MAX_CHAR_COUNT = 24;

        /// <summary>
        /// Receives the row index and an info whose prevChangeValue holds the value from before the
        /// edit; by then the item already holds the new value.
        /// </summary>
        public Action<int, EditTextItemInfo> onChange;
        public Action<int, EditTextItemInfo> onEndNonValueChange;

        /// <summary>
        /// Holds the same option texts as the dropdown, in the same order, so typed size text can
        /// be checked against the presets with Contains.
        /// </summary>
        private List<string> _fontSizeOptions = new List<string>();

        private int _index;
        private WordCloudText _item;

        private MInputField _inputWords;
        private WordCloudFontDropdown _dropdownFontSize;
        private MInputField _inputFontSize;
        public MInputField inputWords { get => _inputWords; }
        public WordCloudFontDropdown dropdownFontSize { get => _dropdownFontSize; }
        public MInputField inputFontSize { get => _inputFontSize; }

        /// <summary>
        /// isTextChange separates text edits from size edits. prevChangeValue holds either the old
        /// string or the old float size, boxed as an object.
        /// </summary>
        public struct EditTextItemInfo
        {
            public WordCloudText wordCloudText;
            public bool isTextChange;
            public System.Object prevChangeValue;
        }

        private void Awake()
        {
            //输入文字
            _inputWords = transform.FindDeepChildComponent<MInputField>("Column0/InputField");
            if (_inputWords != null)
            {
                _inputWords.onEndEdit.AddListener(OnTextEndEdit);
                _inputWords.characterLimit = MAX_CHAR_COUNT;
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:WordCloudEditTextItem func:Awake info: Input Field not found !");
            }

            //字号输入框及下拉选项
            _dropdownFontSize = transform.FindDeepChildComponent<WordCloudFontDropdown>("Column1/SizeDropdown");
            if (_dropdownFontSize != null)
            {
                _dropdownFontSize.UseOSFont = false;
                _dropdownFontSize.onValueChanged.AddListener(OnTextFontSizeDropdownValueChange);
                _dropdownFontSize.EnableSaveRecentFontStyle = false;
                _dropdownFontSize.onPreview.AddListener(OnTextFontSizeDropdownPreview);
                _dropdownFontSize.onCancelPreview.AddListener(OnCancelTextFontSizeDropdownPreview);
                _dropdownFontSize.OnShowDropDownList += OnTextFontSizeDropdownListShow;
                _dropdownFontSize.OnPrevOpenList += OnFontSizePrevOpenList;
                _dropdownFontSize.OnHideDropDownList += OnTextFontSizeDropdownListHide;

                PointerClickEventListener.Get(_dropdownFontSize.gameObject).AddListener(OnFontSizeDropdownOpen);
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:WordCloudEditTextItem func:Awake info: Dropdown Font Size not found !");
            }
            _inputFontSize = transform.FindDeepChildComponent<MInputField>("Column1/SizeDropdown/InputField");
            if (_inputFontSize != null)
            {
                // Limits the field to decimal-number content. OnInputFieldFontSizeCommit still
                // checks the format and range itself.
                _inputFontSize.contentType = MInputField.ContentType.DecimalNumber;
                _inputFontSize.onEndEdit.AddListener(OnInputFieldFontSizeCommit);
                _inputFontSize.onValueChanged.AddListener(OnInputFieldFontSizeValueChange);
                PointerEnterEventListener.Get(_inputFontSize.gameObject).AddListener(OnPointerEnterTextFontSizeInput);
                PointerDownEventListener.Get(_inputFontSize.gameObject).AddListener(OnPointerDownTextFontSizeInput);
                PointerExitEventListener.Get(_inputFontSize.gameObject).AddListener(OnPointerExitTextFontSizeInput);

            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:WordCloudEditTextItem func:Awake info: Input Font Size not found !");
            }
            //创建字体列表
            if (_dropdownFontSize != null)
            {
                _dropdownFontSize.ClearOptions();
                // Each enum value's description becomes one option, so option i comes from the
                // i-th FontSizeEnum value and _fontSizeOptions keeps the same order.
                foreach (FontSizeEnum item in Enum.GetValues(typeof(FontSizeEnum)))
                {
                    _fontSizeOptions?.Add(EnumUtility.GetDescription(item));
                    _dropdownFontSize.options.Add(new Dropdown.OptionData(EnumUtility.GetDescription(item)));
                }
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:WordCloudEditTextItem func:Awake info: Dropdown Font Size not found !");
            }
        }


        public void SetData(int index, WordCloudText item)
        {
            // SetData must run before any edit handler or SetTextSize fires, since all of them
            // read _item.
            _index = index;
            _item = item;
            _inputWords.text = _item.text;
            RefreshSizeDropdown();
        }
        public void SetInteractable(bool interactable)
        {
            _inputWords.interactable = interactable;
            _dropdownFontSize.interactable = interactable;
            _inputFontSize.interactable = interactable;
        }

        public void FocusInputWord()
        {
            _inputWords.ActivateInputField();
            // The caret moves only after the end of the frame, once activation has finished.
            // MoveTextEnd(false) puts it at the end of the text without selecting anything.
            StartCoroutine(WaitMoveToEndText());
        }
        public bool IsFocusInputSize()
        {
            return _inputFontSize.isFocused;
        }
        public void DeactiveInput()
        {
            // Only a focused field gets a deactivation call.
            if (_inputWords.isFocused)
            {
                _inputWords.DeactivateInputField();
            }
            if (_inputFontSize.isFocused)
            {
                _inputFontSize.DeactivateInputField();
            }
        }
        IEnumerator WaitMoveToEndText()
        {
            yield return new WaitForEndOfFrame();
            _inputWords.MoveTextEnd(false);
        }
        private void RefreshSizeDropdown()
        {
            //如果SetSizeShowSelectStyleIndex()函数，由于ValueChange事件触发了ItemDropdownClick，导致该函数回调致死循环
            _dropdownFontSize.onValueChanged.RemoveListener(OnTextFontSizeDropdownValueChange);
            _dropdownFontSize.RemoveValueChangeListener();
            _inputFontSize.onValueChanged.RemoveListener(OnInputFieldFontSizeValueChange);

            // The dropdown shows the option whose description equals the size's text (size 24
            // looks up "24"), and the input field shows that same text.
            _dropdownFontSize.RealValue = (int)EnumUtility.GetIndexByDescription<FontSizeEnum>(_item.size.ToString());
            _inputFontSize.text = _item.size.ToString();

            _dropdownFontSize.onValueChanged.AddListener(OnTextFontSizeDropdownValueChange);
            _dropdownFontSize.AddValueChangeListener();
            _inputFontSize.onValueChanged.AddListener(OnInputFieldFontSizeValueChange);
        }

        private void OnTextEndEdit(string text)
        {
            if (_item.text == text)
            {
                // Committing unchanged text still notifies the listener, through the non-value
                // path.
                InvokeNonValueChange(new EditTextItemInfo { isTextChange = true, prevChangeValue = _item.text, wordCloudText = _item });
                return;
            }
            // Treats null and empty as equal. With _item.text null and text "", the check above
            // fails and this line returns without any event.
            if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(_item.text)) { return; }
            // The info is built before _item.text is overwritten, so it keeps the old text.
            var info = new EditTextItemInfo { isTextChange = true, prevChangeValue = _item.text, wordCloudText = _item };
            _item.text = text;
            InvokeChange(info);
        }

        /// <summary>
        /// Shared by dropdown picks and typed input. The dropdown is refreshed after the
        /// assignment, so both controls already show the new size when the listener is told.
        /// </summary>
        public void SetTextSize(float size)
        {
            // Uses exact float comparison. Re-picking the size that is already set reports a
            // non-value change and leaves the controls untouched.
            if (_item.size == size)
            {
                InvokeNonValueChange(new EditTextItemInfo { isTextChange = false, prevChangeValue = _item.size, wordCloudText = _item });
                return;
            }
            var info = new EditTextItemInfo { isTextChange = false, prevChangeValue = _item.size, wordCloudText = _item };
            _item.size = size;
            RefreshSizeDropdown();
            InvokeChange(info);
        }
        private void OnTextFontSizeDropdownValueChange(int value)
        {
            // The chosen option's enum description is parsed as the size; for example, a
            // description of "36" gives 36f.
            string str = EnumUtility.GetDescription((FontSizeEnum)value);
            float.TryParse(str, out float fontSize);
            SetTextSize(fontSize);

            //埋点:插入->3D文本编辑菜单->改变文字大小
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The statistic records the dropdown value, not the parsed size.
            dic.Add("TextSize", value.ToString());
            PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.
                    Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeTextSize], dic);
        }
        private void OnTextFontSizeDropdownPreview(int value)
        {
        }
        private void OnCancelTextFontSizeDropdownPreview(int value)
        {
        }
        private void OnTextFontSizeDropdownListShow()
        {
            AddSortingLayerComp(_inputFontSize.transform);
            AddSortingLayerComp(_dropdownFontSize.transform);
        }
        private void OnFontSizePrevOpenList()
        {
            // Before the list opens, a blank size or one that is not a preset clears the
            // selection, so no preset looks chosen.
            if (this._inputFontSize.text == string.Empty
                     || !this._fontSizeOptions.Contains(this._inputFontSize.text))
            {
                _dropdownFontSize.ClearSelect();
            }
        }
        private void OnTextFontSizeDropdownListHide()
        {
            RemoveSortingLayerComp(_inputFontSize.transform);
            RemoveSortingLayerComp(_dropdownFontSize.transform);
            // Clearing the EventSystem selection after the list hides leaves no control selected.
            EventSystem.current.SetSelectedGameObject(null);
        }
        private void OnFontSizeDropdownOpen(PointerEventData data)
        {
            // 点击一下让事件传到下拉框上，事件系统已经会维持InputField的点击状态，无需二次生成EndEdit事件
        }
        /// <summary>
		/// 输入字体大小输入框结束输入时回调
		/// </summary>
		/// <param name="commitText"></param>
		private void OnInputFieldFontSizeCommit(string commitText)
        {
            _dropdownFontSize.ResetItemHighLightToNormal();
            // While the dropdown reports IsOnEnterDropDownItemToggle, the typed text is not
            // applied.
            if (_dropdownFontSize.IsOnEnterDropDownItemToggle)
            {
                return;
            }
            // Accepts an optional minus sign, digits, then an optional point and more digits. For
            // example, "12", "12." and "-3.5" match, while ".5" and "1e2" do not.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[-]?\d+[.]?\d*$");
            if (regex.IsMatch(commitText))
            {
                float fontSize = 0f;
                float.TryParse(commitText, out fontSize);
                // Rounds to one decimal only when digits follow the point. "12.34" becomes 12.3,
                // while "12." gives length minus point index of 1 and stays 12.
                if (commitText.Contains(".")
                                    && ((commitText.Length - commitText.IndexOf(".")) > 1))
                {
                    fontSize = (float)Math.Round(fontSize, 1);
                }
                // Only sizes from 1 to 400 inclusive are applied. Values such as "0" or "500" are
                // dropped and the stored size stays as it was.
                if (fontSize >= 1 && fontSize <= 400)
                {
                    _dropdownFontSize.onValueChanged.RemoveListener(OnTextFontSizeDropdownValueChange);
                    SetTextSize(fontSize);
                    _dropdownFontSize.onValueChanged.AddListener(OnTextFontSizeDropdownValueChange);
                }
            }

            // Pressing Enter, keypad Enter or Escape in this frame also closes the dropdown list.
            if (Input.GetKeyDown(KeyCode.KeypadEnter)
                                || Input.GetKeyDown(KeyCode.Return)
                                || Input.GetKeyDown(KeyCode.Escape))
            {
                _dropdownFontSize.Hide();
            }
        }

        private void OnInputFieldFontSizeValueChange(string value)
        {
            // Text that matches a preset is shown as the dropdown's current value; any other text
            // only clears the item highlights.
            if (_fontSizeOptions.Contains(value))
            {
                _dropdownFontSize.ResetItemHighLightToNormal();
                _dropdownFontSize.SetShowCurFontSizeInputValue(value);
            }
            else
            {
                _dropdownFontSize.ResetItemHighLightToNormal();
            }
        }
        private void OnFocusFontSizeInput()
        {
        }
        private void OnPointerEnterTextFontSizeInput(PointerEventData eventData)
        {
            if (_inputFontSize.interactable)
            {
                SetInputFieldCursor(true);
            }
        }
        private void OnPointerDownTextFontSizeInput(PointerEventData eventData)
        {
        }
        private void OnPointerExitTextFontSizeInput(PointerEventData eventData)
        {
            if (_inputFontSize.interactable)
            {
                SetInputFieldCursor(false);
            }
        }
        private void AddSortingLayerComp(Transform trans)
        {
        }
        private void RemoveSortingLayerComp(Transform trans)
        {
        }

        public void SetInputFieldCursor(bool isTrue)
        {
            // Entering the size field pushes the vertical text cursor at priority 50, bound to
            // this row, and leaving pops that style again. Both happen only while the field is
            // interactable.
            if (isTrue)
            {
                CursorManager.Enqueue(new CursorInfo
                {
                    cursorStyle = CursorStyle.Input_V,
                    bindObj = gameObject,
                    priority = 50
                });
            }
            else
            {
                CursorManager.Dequeue(CursorStyle.Input_V);
            }
        }

        private void InvokeChange(EditTextItemInfo info)
        {
            if (onChange != null)
            {
                // The index from SetData tells the listener which row changed.
                onChange(_index, info);
            }
        }
        private void InvokeNonValueChange(EditTextItemInfo info)
        {
            if (onEndNonValueChange != null)
            {
                onEndNonValueChange(_index, info);
            }
        }
    }
}
