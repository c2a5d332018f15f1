namespace GPUTools.Common.Scripts.Tools.Commands
{
    /// <summary>
    /// A command that builds once, can be dispatched repeatedly, takes settings updates and
    /// releases resources on Dispose.
    /// </summary>
    public interface IBuildCommand
    {
        /// <summary>
        /// 用于执行构建操作。
        /// </summary>
        void Build();

        /// <summary>
        /// 用于触发某种操作或任务的开始。
        /// </summary>
        void Dispatch();

        /// <summary>
        /// 方法用于更新设置。
        /// </summary>
        void UpdateSettings();

        /// <summary>
        /// 方法用于释放资源或清理对象占用的内存，确保资源得到正确的处理。
        /// </summary>
        void Dispose();
    }
}
