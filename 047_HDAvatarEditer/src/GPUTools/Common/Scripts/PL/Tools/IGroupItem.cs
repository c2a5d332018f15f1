namespace GPUTools.Common.Scripts.PL.Tools
{
    /// <summary>
    /// An item in a group that can test itself for conflict with another item.
    /// </summary>
    public interface IGroupItem
    {
        /// <summary>
        /// 检查当前组项是否与另一个组项冲突。
        /// </summary>
        /// <param name="item">要检查冲突的另一个组项。</param>
        /// <returns>如果存在冲突则返回 true，否则返回 false。</returns>
        bool HasConflict(IGroupItem item);
    }
}
