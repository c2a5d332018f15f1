namespace EltaTix
{
    /// <summary>
    /// 多选相关操作
    /// </summary>
    public interface IMultiselect
    {
        /// <summary>
        /// 全选
        /// </summary>
        void OnMultiselect();
        /// <summary>
        /// 反选
        /// </summary>
        void OnReverseSelection();
    }
}
