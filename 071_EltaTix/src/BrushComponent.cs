/*
 * Implements the play-state component interface with empty bodies, so every lifecycle hook does
 * nothing and every bool query returns false. Nothing is stored between calls, and the order in
 * which the hooks are called has no effect.
 */
using SylaTec;
using GalroRo;
using ND3DPPTCommon;
using BasicOperation;

namespace EltaTix
{
    public class BrushComponent: IPlayComponent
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

        /// <summary>
        /// This and the four other bool members return the constant false whatever page index is
        /// passed, including negative or out-of-range values.
        /// </summary>
        public bool CheckHasActionBeforeSwitchLastPage(int curPageIndex)
        {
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
        }

        public void OnCurrentPageChange(int fromPageIndex, int toPageIndex)
        {
        }

        public void OnSwitchPageEnd(int fromPageIndex, int toPageIndex)
        {
        }
    }
}
