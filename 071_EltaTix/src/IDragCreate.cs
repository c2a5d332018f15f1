namespace EltaTix
{
    /// <summary>
    /// Lifecycle of drag-to-insert: register, unregister, or cancel an unfinished drag.
    /// </summary>
    internal interface  IDragCreate{
        /// <summary>
        /// 发起拖拽插入事件
        /// </summary>
        void Regeist();
        /// <summary>
        /// 用于移除拖拽插入回调
        /// </summary>
        void Unregesit();
        /// <summary>
        /// 鼠标拖拽过程中，但尚未释放，发起取消拖拽的操作
        /// </summary>
        void Cancel();
    }
}
