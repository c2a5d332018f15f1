/*
 * Provides a paging bar with first, previous, next and last buttons plus a typed page-number
 * field, and reports page changes through OnPageChanged. Reset sets the page count and current
 * page without raising the event. Buttons and a valid typed number both go through SwitchPage,
 * which enforces the 1..PageCount range, refreshes the buttons and placeholder text, and then
 * notifies listeners. Each user action also sends a statistics event.
 */
using System;
using SylaTec;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class PageControlBar : UIBehaviour
    {
        /// <summary>
        /// Only SetCurPageNum and SwitchPage write this, and both reject values outside
        /// 1..PageCount, so it stays 0 until the first valid Reset.
        /// </summary>
        public int CurPageNum
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays 0 until Reset passes a positive count; while it is 0, IsValid rejects every page.
        /// </summary>
        public int PageCount
        {
            get;
            private set;
        }

        /// <summary>
        /// 页码改变后回调，回传当前页码
        /// </summary>
        public event Action<int> OnPageChanged;

        private Button _firstBtn;
        private Button _previousBtn;
        private Button _nextBtn;
        private Button _lastBtn;
        private InputField _inputField;
        private Text _placeholder;
        /// <summary>
        /// Set when the input field is clicked and cleared when editing ends; RefreshText uses it
        /// to choose between the two placeholder formats.
        /// </summary>
        private bool _hasSelected;

        protected override void Awake()
        {
            base.Awake();
            // Each navigation button is found by child name, and its click handler is passed along
            // in the same call.
            _firstBtn = transform.FindComponent<Button>("FirstBtn", OnClickedFirstBtnEvent);
            _previousBtn = transform.FindComponent<Button>("PreviousBtn", OnClickedPreviousBtnEvent);
            _nextBtn = transform.FindComponent<Button>("NextBtn", OnClickedNextBtnEvent);
            _lastBtn = transform.FindComponent<Button>("LastBtn", OnClickedLastBtnEvent);

            _inputField = transform.FindComponent<InputField>("InputField");
            _inputField.onEndEdit.AddListener(OnInputEndEditEvent);
            _inputField.onValueChanged.AddListener(OnInputValueChangedEvent);
            // The PointerClick trigger switches the placeholder to its selected format while the
            // user types.
            _inputField.AddEventTrigger(EventTriggerType.PointerClick, OnClickedInputFieldEvent);
            _placeholder = transform.FindComponent<Text>("InputField/Placeholder");
        }

        /// <summary>
        /// 外部调用接口
        /// </summary>
        /// <param name="count">总页数</param>
        /// <param name="num">当前页码</param>
        public void Reset(int count, int num)
        {
            // The count must be set before the page because SetCurPageNum checks against
            // PageCount; a rejected value is logged and the previous one kept, e.g. Reset(3, 5)
            // leaves the old page in place.
            SetPageCount(count);
            SetCurPageNum(num);
            // The refresh happens here directly rather than through SwitchPage, so OnPageChanged
            // is not raised by Reset.
            RefreshButton();
            RefreshText();
        }

        private void SetCurPageNum(int num)
        {
            if (num <= 0 || num > PageCount)
            {
                LogHelper.Log($"{GetType()} SetCurPageNum Error num:{num}");
                return;
            }

            CurPageNum = num;
        }

        private void SetPageCount(int count)
        {
            if (count <= 0)
            {
                LogHelper.Log($"{GetType()} SetPageCount Error count:{count}");
                return;
            }

            PageCount = count;
        }

        private void OnInputEndEditEvent(string msg)
        {
            // Both are reset before parsing: the emptied text lets the placeholder show again, and
            // RefreshText then uses the unselected format.
            _hasSelected = false;
            _inputField.text = string.Empty;
            if (!string.IsNullOrEmpty(msg))
            {
                if (int.TryParse(msg, out var value))
                {
                    // SwitchPage returns false for an out-of-range page or the current page; in
                    // that case it has not redrawn the text, so RefreshText does it here.
                    if (!SwitchPage(value))
                        RefreshText();
                    // The jump statistic is sent for any number that parses, including pages that
                    // SwitchPage rejected.
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_PageControl_JumpTo),
                        new System.Collections.Generic.Dictionary<string, string> { { "PageNum", value.ToString() } });
                }
                else
                    LogHelper.Log($"{GetType()} OnInputEndEditEvent Error msg:{msg}");
            }
            else
                RefreshText();
        }

        private void OnInputValueChangedEvent(string msg)
        {
            // Live validation while typing: with PageCount 5, "" and "3" show white text and
            // caret, while "7", "0" or "x" show red.
            if (string.IsNullOrEmpty(msg) || (int.TryParse(msg, out var page) && IsValid(page)))
            {
                _inputField.textComponent.color = Color.white;
                _inputField.caretColor = Color.white;
            }
            else
            {
                _inputField.textComponent.color = Color.red;
                _inputField.caretColor = Color.red;
            }
        }

        private void OnClickedInputFieldEvent(BaseEventData obj)
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_PageControl_ClickEditorBox));
            _hasSelected = true;
            RefreshText();
        }

        private void OnClickedFirstBtnEvent()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_PageControl_First));
            SwitchPage(1);
        }

        private void OnClickedPreviousBtnEvent()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_PageControl_Previous));
            // On page 1 this asks for page 0, which SwitchPage rejects and logs; RefreshButton
            // normally keeps the button disabled in that state.
            SwitchPage(CurPageNum - 1);
        }

        private void OnClickedNextBtnEvent()
        {
            StatisticManager.Instance.StatisticEvent(
                StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_PageControl_Next));
            SwitchPage(CurPageNum + 1);
        }

        private void OnClickedLastBtnEvent()
        {
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_PageControl_Last));
            SwitchPage(PageCount);
        }

        /// <summary>
        /// Only an actual change updates CurPageNum, refreshes the UI and raises OnPageChanged;
        /// returns true in that case alone. Exceptions from subscribers are caught and logged so
        /// they stop at this handler.
        /// </summary>
        private bool SwitchPage(int pageNum)
        {
            var change = false;
            if (IsValid(pageNum))
            {
                if (CurPageNum != pageNum)
                {
                    CurPageNum = pageNum;
                    change = true;
                    RefreshButton();
                    RefreshText();
                    try
                    {
                        OnPageChanged?.Invoke(pageNum);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
            }
            else
                LogHelper.Log($"{GetType()} SwitchPage Error pageNum:{pageNum} pageCount:{PageCount}");
            return change;
        }

        private void RefreshButton()
        {
            // With 5 pages, page 1 disables First and Previous, page 5 disables Next and Last, and
            // a single page disables all four.
            _firstBtn.interactable = CurPageNum > 1;
            _previousBtn.interactable = CurPageNum > 1;
            _nextBtn.interactable = CurPageNum < PageCount;
            _lastBtn.interactable = CurPageNum < PageCount;
        }


        private void RefreshText()
        {
            // While selected, the whole "current/total" string gets one colour tag; otherwise only
            // the current number is coloured and the total is plain.
            if (_hasSelected)
                _placeholder.text = $"<color=#A7A2A280>{CurPageNum}/{PageCount}</color>";
            else
                _placeholder.text = $"<color=#BB8F4A>{CurPageNum}</color>/{PageCount}";
        }

        private bool IsValid(int page)
        {
            // Accepts 1 through PageCount inclusive, so every page is invalid when PageCount is 0.
            return page > 0 && page <= PageCount;
        }
    }
}
