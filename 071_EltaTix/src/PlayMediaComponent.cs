/*
 * Lets media playback react to page switches in play mode. Every hook is empty or returns false
 * except OnSwitchPageStart, which looks up MediaPlayControl in the Autofac container and passes it
 * the indices of the page being left and the page being entered.
 */
using SylaTec;
using Autofac;
using ND3DPPTCommon;

namespace EltaTix
{
    /// <summary>
    /// 播放视频、语音组件
    /// </summary>
    public class PlayMediaComponent : IPlayComponent
    {
        public void OnEnterPlayState(int curPageIndex)
        {
        }

        public void OnExitPlayState(int prevPageIndex, int curPageIndex)
        {
        }

        public void OnFileSwitchStart()
        {
        }

        public bool CheckHasActionBeforeSwitchLastPage(int curPageIndex)
        {
            // Returns false for every page index, so this component adds no step before switching
            // back.
            return false;
        }

        public bool OnSwitchLastPage(int curPageIndex)
        {
            return false;
        }

        public bool CheckHasActionBeforeSwitchNextPage(int curPageIndex)
        {
            return false;
        }

        public bool OnSwitchNextPage(int curPageIndex)
        {
            return false;
        }

        public bool OnSwitchToPage(int targetPageIndex)
        {
            return false;
        }

        public void OnSwitchPageImmediate(int curPageIndex)
        {
            
        }

        public void OnSwitchPageStart(int fromPageIndex, int toPageIndex)
        {
            // The control is looked up on every call rather than kept in a field, so it must be
            // registered before the first page switch or Autofac's Resolve throws.
            var mControl = DependencyInjection.Container.Resolve<MediaPlayControl>();
            mControl.OnPlayStateSwitchPage(fromPageIndex, toPageIndex);
        }

        public void OnCurrentPageChange(int fromPageIndex, int toPageIndex)
        {
        }

        public void OnSwitchPageEnd(int fromPageIndex, int toPageIndex)
        {
        }
    }
}
