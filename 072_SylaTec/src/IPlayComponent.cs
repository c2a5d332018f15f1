/*
 * A component driven through play mode by page index: entering and leaving play, file switching,
 * and moving to the previous, next or a target page. The Check and OnSwitch methods return a bool
 * for each call. The start, change and end hooks receive both the source and the target page
 * index.
 */
namespace SylaTec
{
    public interface IPlayComponent
    {
        void OnEnterPlayState(int curPageIndex);
        void OnExitPlayState(int prevPageIndex, int curPageIndex);
        void OnFileSwitchStart();
        bool CheckHasActionBeforeSwitchLastPage(int curPageIndex);
        bool OnSwitchLastPage(int curPageIndex);
        bool CheckHasActionBeforeSwitchNextPage(int curPageIndex);
        bool OnSwitchNextPage(int curPageIndex);
        bool OnSwitchToPage(int targetPageIndex);
        void OnSwitchPageImmediate(int curPageIndex);
        void OnSwitchPageStart(int fromPageIndex, int toPageIndex);
        void OnCurrentPageChange(int fromPageIndex, int toPageIndex);
        void OnSwitchPageEnd(int fromPageIndex, int toPageIndex);
    }
}
