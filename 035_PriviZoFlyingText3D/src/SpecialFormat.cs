using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 文本中段落的特殊格式
    /// </summary>
    [DataStruct]
    public enum SpecialFormat
    {
        /// <summary>
        /// None is -1 and Null is 0, so an unset value and an explicit "no special format" stay
        /// distinct numbers.
        /// </summary>
        None = -1,
        /// <summary>
        /// 无特殊格式
        /// </summary>
        Null,
        /// <summary>
        /// 首行缩进
        /// </summary>
        FirstLineIndent,
        /// <summary>
        /// 悬挂缩进
        /// </summary>
        HangingIndent
    }
}
