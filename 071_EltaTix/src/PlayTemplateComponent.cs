using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// The display templates' part in a show. A template adds no play steps of its own, so it never claims or
    /// blocks a page switch (as BrushComponent).
    /// </summary>
    public class PlayTemplateComponent : IPlayComponent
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
        /// False means this component has no pending action before moving to the previous page.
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
