/*
 * Drives the chapter info panel: it fills the panel from ChapterDataManager, handles its previous,
 * next and link callbacks, and hides it after a short grace delay. The constructor gets the view
 * from UIManager, binds the view's callbacks, deactivates it and starts a per-LateUpdate loop.
 * ShowChapterView first writes placeholder defaults and then the current chapter. The chapter is
 * written either directly or inside the ChapterInfoAutoLoad callback when the manager asks for a
 * reload. HideChapterView only arms an exit flag; the LateUpdate loop deactivates the GameObject
 * once 0.1 seconds pass without the pointer over the panel.
 */
using System;
using PriviZo.ChapterSelection;
using UniRx;
using UnityEngine;

namespace EltaTix.ChapterEditor
{
    public class UIChapterControl
    {
        /// <summary>
        /// The getter is private, so only this class invokes the action, from OnLinkTextClick;
        /// ChapterCourseMgr assigns it.
        /// </summary>
        public Action OpenCourseSelectDlg { private get; set; }

        private readonly UIChapterView _chapterView;
        private readonly ChapterDataManager _chapterDataManager;
        //未选择教材名称
        private const string NoSelectChapterTitleTxt = "当前尚未选择教材";
        //已选择教材名称
        private const string SelectChapterTitleTxt = "当前教材";

        /// <summary>
        /// Link text tints for the normal, hover and pressed states, applied by the three link
        /// handlers.
        /// </summary>
        private Color _linkTextNormalColor = new Color32(248, 187, 67, 255);
        private Color _linkTextHoverColor = new Color32(255, 216, 97, 255);
        private Color _linkTextPressColor = new Color32(155, 108, 16, 255);

        /// <summary>
        /// Subscription of the pending ShowBySecond timer; HideChapterView disposes it, so the
        /// timer cannot fire after a manual hide.
        /// </summary>
        private IDisposable showTime;
        /// <summary>
        /// isExit marks a pending hide; _exitTime counts down from ExitTime only while it is set.
        /// </summary>
        private bool isExit;
        private const float ExitTime = 0.1f;
        private float _exitTime;

        public UIChapterControl(ChapterDataManager manager)
        {
            isExit = false;
            _exitTime = ExitTime;
            _chapterDataManager = manager;
            _chapterView = UIManager.Instance.Open<UIChapterView>() as UIChapterView;

            // On a null view the constructor returns before wiring callbacks and before starting
            // the LateUpdate loop.
            if (_chapterView == null)
            {
                Debug.LogError("_chapterView is null");
                return;
            }

            _chapterView.OnPreviousClick = OnBtnPreviousClick;
            _chapterView.OnNextClick = OnBtnNextClick;
            _chapterView.OnLinkTextClick = OnLinkTextClick;
            _chapterView.OnLinkTextEnter = OnLinkTextEnter;
            _chapterView.OnLinkTextExit = OnLinkTextExit;
            // The view starts hidden; only ShowChapterView activates it.
            _chapterView.gameObject.SetActive(false);

            LateUpdateChapterView();
        }

        private void LateUpdateChapterView()
        {
            try
            {
                Observable.EveryLateUpdate().Subscribe(_ =>
                {
                    // While the pointer is over the panel the countdown is refilled every frame,
                    // so the hide waits until the pointer leaves.
                    if (_chapterView != null && _chapterView.IsMouseInRect())
                    {
                        _exitTime = ExitTime;
                    }

                    if (isExit)
                    {
                        // At 60 frames per second deltaTime is about 0.0167, so 0.1 runs out after
                        // about six frames with the pointer outside the panel.
                        _exitTime -= Time.deltaTime;
                        if (_exitTime <= 0)
                        {
                            if (_chapterView != null && _chapterView.gameObject.activeSelf)
                            {
                                _chapterView.gameObject.SetActive(false);
                            }

                            // Clearing the flag ends the countdown until the next HideChapterView.
                            isExit = false;
                        }
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.LogError(e, e.Message);
            }
        }

        private bool IsPointerOnUI()
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 显示教材界面
        /// </summary>
        public void ShowChapterView()
        {
            // Defaults go first, so a missing or still-loading chapter leaves the not-selected
            // title and a hidden info panel rather than stale text.
            SetChapterMessageDefault();
            SetGoButton();
            TurnPageBtnState();
            SetChapterMessage();

            _chapterView.gameObject.SetActive(true);
            _chapterView.transform.SetAsLastSibling();
            // Cancels any hide armed earlier, so the loop will not deactivate the panel just
            // shown.
            isExit = false;
        }

        /// <summary>
        /// 设置教材信息默认值
        /// </summary>
        private void SetChapterMessageDefault()
        {
            _chapterView.SetChapterName("");
            _chapterView.SetTitle(NoSelectChapterTitleTxt);
            _chapterView.SetInfoPanelData(false, "", "", "", "", "");
            UpdatePosition();
        }

        /// <summary>
        /// 设置教材信息
        /// </summary>
        private void SetChapterMessage()
        {
            // When a reload is needed but TeachingMaterialCode is null or empty, the method
            // returns and the panel keeps its defaults.
            if (_chapterDataManager.IsNeedRegainUpdate())
            {
                if (string.IsNullOrEmpty(_chapterDataManager.TeachingMaterialCode))
                {
                    return;
                }

                _chapterDataManager.ChapterInfoAutoLoad(() =>
                {
                    SetSelectChpaterMessage();
                    SetGoButton();
                    TurnPageBtnState();
                    //重新获取资源总数
                    ResourcesCenterData.ResourcesCenterDataMgr.Instance.UpdateAllTotal();
                });
            }
            else
            {
                SetSelectChpaterMessage();
                SetGoButton();
                TurnPageBtnState();
            }
        }

        /// <summary>
        /// 设置选择教材信息
        /// </summary>
        private void SetSelectChpaterMessage()
        {
            if (_chapterDataManager.CurrentChapter != null)
            {
                _chapterView.SetChapterName(_chapterDataManager.CurrentChapter.title);
            }

            _chapterView.SetTitle(SelectChapterTitleTxt);
            // Both name arrays are indexed at 0 and 1, so each must hold at least two entries; an
            // empty second entry makes the view use its one-line layout.
            var subjectShowNames = _chapterDataManager.GetShowSubjectNames();
            var materialShowNames = _chapterDataManager.GetShowPublishingNames();

            _chapterView.SetInfoPanelData(true, _chapterDataManager.GetShowGradeName(), subjectShowNames[0],
                subjectShowNames[1],
                materialShowNames[0], materialShowNames[1]);
            // Reapplies the stored position callback after the text changes.
            UpdatePosition();
        }

        /// <summary>
        /// 判断是否已选择教材
        /// </summary>
        /// <returns>true 有选择 false 没有选择</returns>
        private bool HaveSelectChapter()
        {
            if (_chapterDataManager.CurrentChapter == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置进入目录按钮
        /// </summary>
        private void SetGoButton()
        {
            _chapterView.SetGotoBtn(HaveSelectChapter());
        }

        /// <summary>
        /// 加载翻页按钮状态
        /// </summary>
        private void TurnPageBtnState()
        {
            // The interactable state comes from the manager's position in the chapter list;
            // visibility depends only on whether a chapter is selected.
            _chapterView.SetTurnBtnState(_chapterDataManager.HavePrevious(), _chapterDataManager.HaveNext());
            _chapterView.SetTurnBtnActive(HaveSelectChapter());
        }

        /// <summary>
        /// 上一页按钮
        /// </summary>
        private void OnBtnPreviousClick()
        {
            var previous = _chapterDataManager.PreviousChapter();
            // The button states are refreshed whether or not the move succeeded; the chapter data
            // is reloaded only when it did.
            TurnPageBtnState();
            if (previous)
            {
                UpdateChapterMesage();
            }
        }

        /// <summary>
        /// 下一页按钮
        /// </summary>
        private void OnBtnNextClick()
        {
            var next = _chapterDataManager.NextChapter();
            TurnPageBtnState();
            if (next)
            {
                UpdateChapterMesage();
            }
        }

        /// <summary>
        /// 更新教材信息
        /// </summary>
        private void UpdateChapterMesage()
        {
            _chapterDataManager.ChapterInfoAutoLoad(() =>
            {
                // Inside the load callback, the new chapter identifier is recorded in
                // ContentManager and the selection is saved before the panel is refreshed.
                PriviZo.Network.ContentManager.ContentManager.Instance.ChapterID = _chapterDataManager.CurrentChapter.identifier;
                _chapterDataManager.SaveToConfig();
                SetSelectChpaterMessage();
                            SetGoButton();
                TurnPageBtnState();
                //重新获取资源总数
                ResourcesCenterData.ResourcesCenterDataMgr.Instance.UpdateAllTotal();
            });
        }

        /// <summary>
        /// 去选择教材
        /// </summary>
        private void OnLinkTextClick()
        {
            _chapterView.ChangeLinkTextColor(_linkTextPressColor);
            OpenCourseSelectDlg?.Invoke();
        }

        /// <summary>
        /// 鼠标进入（设置显示高亮）
        /// </summary>
        private void OnLinkTextEnter()
        {
            _chapterView.ChangeLinkTextColor(_linkTextHoverColor);
        }

        /// <summary>
        /// 鼠标退出（恢复显示状态）
        /// </summary>
        private void OnLinkTextExit()
        {
            _chapterView.ChangeLinkTextColor(_linkTextNormalColor);
        }

        /// <summary>
        /// 设置显示多少秒后隐藏
        /// </summary>
        public void ShowBySecond(double second)
        {
            // After the given number of seconds the timer calls HideChapterView, which starts the
            // usual grace countdown rather than hiding at once.
            showTime = Observable.Timer(TimeSpan.FromSeconds(second)).Subscribe(l =>
            {
                this.HideChapterView();
            });
        }

        /// <summary>
        /// 隐藏ChapterView
        /// </summary>
        public void HideChapterView()
        {
            if (showTime != null)
            {
                showTime.Dispose();
                showTime = null;
            }

            // Resets the countdown, so every hide request gets the full 0.1 seconds.
            _exitTime = ExitTime;
            isExit = true;
        }

        private Action<RectTransform> _updatePosition;

        public void UpdatePosition(Action<RectTransform> update)
        {
            // Stored so the private overload can reapply it on each later text refresh; until this
            // is called, UpdatePosition does nothing.
            _updatePosition = update;
            UpdatePosition();
        }

        /// <summary>
        /// 根据给定的矩阵更新 ChapterView 的偏移
        /// </summary>
        private void UpdatePosition()
        {
            var chapterRect = _chapterView.GetComponent<RectTransform>();
            _updatePosition?.Invoke(chapterRect);
        }
    }
}
