/*
 * Play-state hooks that tie page switching to TransitionPlayControl: every switch query returns
 * whether a transition effect is playing at that moment, and the exit-play and immediate-switch
 * hooks stop the effect.
 */
using GalroRo;

namespace SylaTec
{
    //演播时的转场行为逻辑
    public class PlayTransitionComponent : IPlayComponent
    {
        public void OnEnterPlayState(int curPageIndex)
        {

        }

        public void OnExitPlayState(int prevPageIndex, int curPageIndex)
        {
            // Only while an effect is playing: the file is set to curPageIndex before the effect
            // is stopped.
            if (TransitionPlayControl.Instance.CheckIsPlaying())
            {
                FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, curPageIndex);
                TransitionPlayControl.Instance.StopEffect();
            }
        }

        public void OnFileSwitchStart()
        {
        }

        //切换前一页
        public bool CheckHasActionBeforeSwitchLastPage(int curPageIndex)
        {
            // Both queries before a previous-page switch make the same call, so at the same moment
            // they give the same answer.
            bool has = TransitionPlayControl.Instance.CheckIsPlaying();
            return has;
        }

        public bool OnSwitchLastPage(int curPageIndex)
        {
            return TransitionPlayControl.Instance.CheckIsPlaying();
        }

        public bool CheckHasActionBeforeSwitchNextPage(int curPageIndex)
        {
            bool has = TransitionPlayControl.Instance.CheckIsPlaying();
            return has;
        }
        public bool OnSwitchNextPage(int curPageIndex)
        {
            return TransitionPlayControl.Instance.CheckIsPlaying();
        }

        //播放转场动画时，直接跳转到某一页或下一页的逻辑需要加这个
        public bool OnSwitchToPage(int targetPageIndex)
        {
            return TransitionPlayControl.Instance.CheckIsPlaying();
        }

        /// <summary>
        /// Stops the effect without checking whether one is playing.
        /// </summary>
        public void OnSwitchPageImmediate(int curPageIndex)
        {
            TransitionPlayControl.Instance.StopEffect();
        }

        /// <summary>
        /// The start, change and end of a page switch need no work here.
        /// </summary>
        public void OnSwitchPageStart(int fromPageIndex, int toPageIndex)
        {
        }

        public void OnCurrentPageChange(int fromPageIndex, int toPageIndex)
        {
        }

        public void OnSwitchPageEnd(int fromPageIndex, int toPageIndex)
        {
        }

    }
}
