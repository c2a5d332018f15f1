using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 删除线类型
    /// </summary>
    [DataStruct]
    public enum StrikeLineType
    {
        /// <summary>
        /// 无删除线
        /// </summary>
        None,
        /// <summary>
        /// 单删除线
        /// </summary>
        Single,
        /// <summary>
        /// 双删除线
        /// </summary>
        Double
    }
}
