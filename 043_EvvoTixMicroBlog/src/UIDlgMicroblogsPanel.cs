/*
 * Controls the microblog list dialog, showing one entry at a time. _index holds the position and
 * is passed to MicroblogDataManager.SetActive. Init registers this panel with the manager, wires
 * the refresh, previous, next and close buttons, and subscribes to MicroblogsModule's finish
 * event. Each batch delivered by that event goes to the manager and the arrow states are
 * recomputed. Moving forward onto the last child of the content rect requests five more entries.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
namespace EvvoTix.MicroBlog
{
    /// <summary>
    /// 微博显示界面面板
    /// </summary>
    public class UIDlgMicroblogsPanel
    {
        private Button _btnRefresh;
        private Button _btnPre;
        private Button _btnNext;
        private Button _btnClose;
        private RectTransform _rectMicroblogContent;
        public RectTransform uiPanel;
        public RectTransform RectMicroblogContent
        {
            get { return _rectMicroblogContent; }
        }
        /// <summary>
        /// Position of the shown entry among RectContent's children. It is public and unchecked,
        /// and the arrow states are its only bound.
        /// </summary>
        public int _index = 0;

        #region -------InitPanel-------
        public bool Init()
        {
            // Gives the data manager a reference back to this panel instance.
            MicroblogDataManager.Instance.uiPanel = this;
            _btnRefresh = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnRefresh");
            if (_btnRefresh != null)
            {
                _btnRefresh.onClick.AddListener(OnBtnRefreshClick);
            }
            _btnPre = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnPre");
            if (_btnPre != null)
            {
                _btnPre.onClick.AddListener(OnBtnPreClick);
            }
            _btnNext = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnNext");
            if (_btnNext != null)
            {
                _btnNext.onClick.AddListener(OnBtnNextClick);
            }
            _btnClose = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnClose");
            if (_btnClose != null)
            {
                _btnClose.onClick.AddListener(OnBtnCloseClick);
            }
            _rectMicroblogContent = UIUtility.FindDeepChildComp<RectTransform>(uiPanel.gameObject, "RectContent");
            AddListener();
            return true;
        }
        #endregion
        private void AddListener()
        {
            // * 监听加载一批微博
            MicroblogsModule.Instance.OnGetMicroblogFinishEvent += LoadMicroblogs;
        }
        private void RemoveListener()
        {
            MicroblogsModule.Instance.OnGetMicroblogFinishEvent -= LoadMicroblogs;
        }
        private void OnEnterEdit()
        {
            CloseDialog();
        }
        protected void OnDestroy()
        {
            RemoveListener();
        }
        public void CloseDialog()
        {
            uiPanel.gameObject.SetActive(false);
        }
        public void ShowDialog()
        {
            uiPanel.gameObject.SetActive(true);
        }
        private void OnBtnRefreshClick()
        {
            // Requests new data and returns to the first entry at once, without waiting for the
            // new batch.
            MicroblogsModule.Instance.RefreshMicroblogs();
            _index = 0;
            MicroblogDataManager.Instance.SetActive(_index);
        }
        private void OnBtnPreClick()
        {
            _index--;
            // The index is lowered before the check, so reaching 0 disables previous and
            // re-enables next.
            if (_index <= 0)
            {
                _btnPre.interactable = false;
                _btnNext.interactable = true;
            }
            else
            {
                _btnNext.interactable = true;
                _btnPre.interactable = true;
            }
            MicroblogDataManager.Instance.SetActive(_index);
        }
        private void OnBtnNextClick()
        {
            _index++;
            // * 已经到达当前认可索引，应该请求后续数据
            if (_index >= _rectMicroblogContent.childCount - 1)
            {
                _btnNext.interactable = false;
                LoadMore();
                _btnPre.interactable = true;
            }
            else
            {
                _btnNext.interactable = true;
                _btnPre.interactable = true;
            }
            MicroblogDataManager.Instance.SetActive(_index);
        }
        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshUI()
        {
            // The first check wins, so with one child and index 0 previous is disabled and next
            // stays enabled.
            if (_index <= 0)
            {
                _btnPre.interactable = false;
                _btnNext.interactable = true;
            }
            else if (_index >= _rectMicroblogContent.childCount - 1)
            {
                _btnNext.interactable = false;
                _btnPre.interactable = true;
            }
            else
            {
                _btnNext.interactable = true;
                _btnPre.interactable = true;
            }
        }
        private void OnBtnCloseClick()
        {
            CloseDialog();
        }
        public void LoadMicroblogs(List<MicroblogInfo> microblogInfoList)
        {
            // If the panel is gone when the event fires, this unsubscribes and ignores the batch.
            if (uiPanel == null)
            {
                RemoveListener();
                return;
            }
            MicroblogDataManager.Instance.LoadMicroblogs(microblogInfoList);
            RefreshUI();
        }
        /// <summary>
        /// Asks the manager for count more entries, 5 by default, then recomputes the arrow states.
        /// </summary>
        private void LoadMore(int count = 5)
        {
            MicroblogDataManager.Instance.LoadMoreMicroblog(count);
            RefreshUI();
        }
    }
}
