namespace ResTransfer
{
    /// <summary>
    /// 标签之间的关系
    /// </summary>
    public enum TagRelation
    {
        /// <summary>
        /// 与
        /// </summary>
        AND,
        /// <summary>
        /// 或
        /// </summary>
        OR,
    }
}
