namespace GarreLor
{
    /// <summary>
    /// 资源加载器接口
    /// </summary>
    internal interface IResLoader
    {
        /// <summary>
        /// 获取加载器类型
        /// </summary>
        /// <returns></returns>
        LoaderResType GetResType();

        /// <summary>
        /// 加载资源公共接口
        /// </summary>
        /// <param name="path"></param>
        /// <param name="dgLoadFinished"></param>
        void LoadResource(string path, DelegateLoadFinished dgLoadFinished);
    }

    /// <summary>
    /// A single-step task hook with no return value or error channel.
    /// </summary>
    public interface IEditorTask
    {
        void DoTask();
    }
}
