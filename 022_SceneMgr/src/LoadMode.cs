namespace SceneMgr
{
    /// <summary>
    /// 加载模式
    /// </summary>
    public enum LoadMode
    {
        /// <summary>
        /// LoadMode2String and String2LoadModel must cover any new member, or it converts to null
        /// and parses back as Default.
        /// </summary>
        Default = 0,
        Memory = 1,
    }
}
