/*
 * Singleton that puts the presentation into play state and chooses which page to move to during
 * play. PlayFromStartPage and PlayFromCurrentPage set up hidden-page tracking, ask PPTStateManager
 * for the Play transition, and raise OnSwithToPlayState only if it succeeds. GetNextShowPage and
 * GetPrevShowPage normally skip pages whose IsShow is false, but when play began on a hidden page,
 * the run of hidden pages from there, found by IgnoreHideRange, stays reachable. These methods
 * share _startPlayHidePageIndex, _playHidePageMaxIndex and ListPageShow.
 */
using System.Collections.Generic;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.PPTFile;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// 到达播放状态切换
    /// </summary>
    public class PlaySwitch
    {
        #region 切换到演播状态事件相关

        /// <summary>
        /// 切换到演播状态事件参数
        /// </summary>
        public class PlayStateSwitchEventArgs : System.EventArgs
        {
            /// <summary>
            /// 是否从第一页播
            /// </summary>
            public bool IsFromFirstPage { get => isFromFirstPage; set => isFromFirstPage = value; }

            bool isFromFirstPage = false;
        }

        /// <summary>
        /// Subscriptions are held in a WeakEvent; the event accessors below only forward to it.
        /// </summary>
        WeakEvent<System.EventHandler<PlayStateSwitchEventArgs>> onSwithToPlayState = new WeakEvent<System.EventHandler<PlayStateSwitchEventArgs>>();

        public event System.EventHandler<PlayStateSwitchEventArgs> OnSwithToPlayState
        {
            add { onSwithToPlayState.Add(value); }
            remove { onSwithToPlayState.Remove(value); }

        }

        #endregion

        #region 单例构造相关

        /// <summary>
        /// Created on first access, with double-checked locking.
        /// </summary>
        static PlaySwitch instance = null;
        static readonly object locker = new object();
        /// <summary>
        /// 单例
        /// </summary>
        public static PlaySwitch Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new PlaySwitch();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion

        #region 从首页到演播状态的切换逻辑

        /// <summary>
        /// First hidden page that play started on, or -1 when play started on a shown page.
        /// </summary>
        private int _startPlayHidePageIndex = -1;

        /// <summary>
        /// Furthest page of the hidden run reached going forward; GetPrevShowPage only steps back
        /// into the run up to this index.
        /// </summary>
        private int _playHidePageMaxIndex = -1;

        /// <summary>
        /// 从首页开始播放
        /// </summary>
        public void PlayFromStartPage()
        {
            if (FileManager.Instance.CurrentFile != null)//这个条件是可有可无的吧？这个时候，当前页的状态又不能改，如果为空的话，状态也写错了
            {
                _startPlayHidePageIndex = -1;
                _playHidePageMaxIndex = -1;
                // From -1 the next page is the first page with IsShow set, or page 0 when every
                // page is hidden; the page switch happens before the state transition is
                // attempted.
                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, GetNextShowPage(-1, FileManager.Instance.CurrentFile));

                if (PPTStateManager.Instance.Transite(FSMStateEnum.Play))//有切换成功才会到演播状态
                {
                    PlayStateSwitchEventArgs e = new PlayStateSwitchEventArgs();
                    e.IsFromFirstPage = true;
                    onSwithToPlayState.Raise(this, e);
                }
            }

        }
        private List<int> listPageShow = new List<int>();

        public List<int> ListPageShow
        {
            get { return listPageShow; }
            set { listPageShow = value; }
        }

        /// <summary>
        /// 从当前页进入播放
        /// </summary>
        public void PlayFromCurrentPage()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)//这个条件是可有可无的吧？这个时候，当前页的状态又不能改，如果为空的话，状态也写错了
            {
                if (FileManager.Instance.CurrentFile.CurrentPage.IsShow)
                {
                    _startPlayHidePageIndex = -1;
                    _playHidePageMaxIndex = -1;
                }
                else
                {
                    // Starting on a hidden page records it as the start of the reachable hidden
                    // run and appends it to ListPageShow for backward navigation.
                    _startPlayHidePageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
                    _playHidePageMaxIndex = _startPlayHidePageIndex;
                    Instance.ListPageShow.Add(_startPlayHidePageIndex);
                }

                if (PPTStateManager.Instance.Transite(FSMStateEnum.Play))//有切换成功才会到演播状态
                {
                    PlayStateSwitchEventArgs e = new PlayStateSwitchEventArgs();
                    e.IsFromFirstPage = false;
                    onSwithToPlayState.Raise(this, e);
                }
            }
        }

        /// <summary>
        /// Example with pages 0 shown, 1 hidden, 2 shown and no hidden start: from 2 the candidate
        /// 1 is hidden, ListPageShow has no earlier entry, and the downward scan skips 1 and
        /// returns 0.
        /// </summary>
        public int GetPrevShowPage(int pageIndex, FileInstance file)
        {
            if (file != null)
            {
                bool showPage = true; //全部隐藏时下一页是显示
                for (int i = 0; i < file.PageCount; i++)
                {
                    var page = file.GetPage(i);
                    if (page.IsShow)
                    {
                        showPage = false;
                        break;
                    }
                }

                //PLAY模式下，默认切上一页
                int nextPageIndex = Mathf.Max(0, pageIndex - 1);
                if (!(nextPageIndex < file.PageCount))
                {
                    nextPageIndex = Mathf.Max(0, file.PageCount - 1);
                }

                var prevPage = file.GetPage(nextPageIndex);

                // A hidden candidate first defers to the latest ListPageShow entry below
                // pageIndex, scanning from the end of the list.
                if (prevPage != null && !prevPage.IsShow)
                {
                    for (int i = ListPageShow.Count - 1; i >= 0; i--)
                    {
                        if (ListPageShow[i]  < pageIndex)
                        {
                            return ListPageShow[i];
                        }
                    }
                }

                // When every page is hidden the plain previous index is used as it is.
                if (!showPage)
                {
                    var ignoreRange = IgnoreHideRange(file);//过滤隐藏的部分页面不显示
                    int nextPage = nextPageIndex;
                    for (; nextPage >= 0; nextPage--)
                    {
                        var page = file.GetPage(nextPage);
                        if (page.IsShow || (nextPage >= ignoreRange.x && nextPage <= Mathf.Min(_playHidePageMaxIndex, ignoreRange.y)))// 过滤演播模式下如果从一个不隐藏的地方到后面隐藏在然后又跳出隐藏范围
                        {
                            nextPageIndex = nextPage;
                            break;
                        }
                    }

                    // No shown or reachable page below, so the position stays at pageIndex.
                    if (nextPage < 0)
                    {
                        return pageIndex;
                    }
                }

                return nextPageIndex;
            }

            return pageIndex;
        }

        /// <summary>
        /// Example with pages 0 and 3 shown and 1 and 2 hidden: from 0 the scan skips 1 and 2 and
        /// returns 3; from hidden page 1 the result is simply 2, because the scan runs only when
        /// the current page is shown or pageIndex is -1. From the last page the candidate is
        /// clamped to that same page.
        /// </summary>
        public int GetNextShowPage(int pageIndex, FileInstance file)
        {
            if (file != null)
            {
                bool showPage = true; //全部隐藏时下一页是显示
                for (int i = 0; i < file.PageCount; i++)
                {
                    var page = file.GetPage(i);
                    if (page.IsShow)
                    {
                        showPage = false;
                        break;
                    }
                }

                //PLAY模式下，默认切下一页
                int nextPageIndex = Mathf.Max(0, pageIndex + 1);
                if (!(nextPageIndex < file.PageCount))
                {
                    nextPageIndex = Mathf.Max(0, file.PageCount - 1);
                }

                bool _isNext = false;
                // When all pages are hidden, _isNext stays false and the plain next index is
                // returned.
                if (!showPage)
                {
                    var currPage = file.GetPage(pageIndex);
                    var nextPage = file.GetPage(nextPageIndex);
                    if (currPage != null && currPage.IsShow)
                    {
                        _isNext = true;
                    }
                    else if (pageIndex == -1)
                    {
                        _isNext = true;
                    }
                    else if (nextPage != null && !nextPage.IsShow)
                    {
                        _isNext = false;
                    }
                }

                if (_isNext)
                {
                    var ignoreRange = IgnoreHideRange(file);
                    // Whether pageIndex lies in the hidden run from IgnoreHideRange; only then may
                    // the scan stop on a hidden page of that run.
                    bool currIng = pageIndex >= ignoreRange.x && pageIndex <= ignoreRange.y;
                    int nextPage = nextPageIndex;
                    for (; nextPage < file.PageCount; nextPage++)
                    {
                        var page = file.GetPage(nextPage);
                        if (page.IsShow)
                        {
                            nextPageIndex = nextPage;
                            break;
                        }
                        else if(currIng && (nextPage >= ignoreRange.x && nextPage <= ignoreRange.y))// 不显示的PPT，一开始从非不显示页面进入不显示页面，然后再一次跳转到不显示页面，会自动跳转到这些不显示页面的下一页。打开一个PPT，一开始切换到一个不显示的页面，再按播放，下一页会无效。
                        {
                            // Choosing a hidden page of that run also moves _playHidePageMaxIndex
                            // forward to it.
                            nextPageIndex = nextPage;
                            _playHidePageMaxIndex = nextPage;
                            break;
                        }
                    }

                    // Every later page is hidden and outside the run, so navigation stays on
                    // pageIndex.
                    if (nextPage >= file.PageCount)
                    {
                        return pageIndex;
                    }
                }

                return nextPageIndex;
            }
            return pageIndex;
        }

        /// <summary>
        /// Example: play started on hidden page 2, page 3 is hidden and page 4 is shown, giving (2,
        /// 3); if no later page is shown the run ends at the last page, and without a valid start
        /// the result is (-1, -1).
        /// </summary>
        private Vector2Int IgnoreHideRange(FileInstance file)
        {
            if (_startPlayHidePageIndex > -1 && _startPlayHidePageIndex < file.PageCount)
            {
                int i = _startPlayHidePageIndex;
                for (; i < file.PageCount; i++)
                {
                    if (file.GetPage(i).IsShow)
                    {
                        break;
                    }
                }
                return new Vector2Int(_startPlayHidePageIndex, i - 1);
            }
            else
            {
                return new Vector2Int(-1, -1);
            }
        }
        #endregion


    }


}
