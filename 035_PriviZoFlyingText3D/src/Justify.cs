using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 水平对齐方式
    /// </summary>
    [DataStruct]
    public enum Justify
    {
        /// <summary>
        /// 默认值
        /// </summary>
        None = -1,
        /// <summary>
        /// 左对齐
        /// </summary>
        Left,
        /// <summary>
        /// 右对齐
        /// </summary>
        Right,
        /// <summary>
        /// 两端对齐
        /// </summary>
        Block,
        /// <summary>
        /// 居中对齐
        /// </summary>
        Center,
        /// <summary>
        /// 撑开对齐
        /// </summary>
        Stretch
    }
}
