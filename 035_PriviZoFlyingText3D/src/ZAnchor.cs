using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 文字方块Z轴锚定位置
    /// </summary>
    [DataStruct]
    public enum ZAnchor
    {
        /// <summary>
        /// 靠近摄像机
        /// </summary>
        Front,
        /// <summary>
        /// 中间
        /// </summary>
        Middle,
        /// <summary>
        /// 偏离摄像机
        /// </summary>
        Back
    }
}
