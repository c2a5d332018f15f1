namespace ResTransfer
{
    /// <summary>
    /// 标签条件
    /// </summary>
    public enum Operator
    {
        /// <summary>
        /// 等于
        /// </summary>
        Equal,
        /// <summary>
        /// 包含
        /// </summary>
        Like,
    }
}
