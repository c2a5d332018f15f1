/*
 * Vertical alignment choices: upper, middle or lower, each also with a centered variant.
 */
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 垂直方向对齐方式
    /// </summary>
    [DataStruct]
    public enum VerticalAlign
    {
        Upper,
        Middle,
        Lower,
        UpperCenter,
        MiddleCenter,
        LowerCenter
    }
}
