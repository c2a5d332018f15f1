/*
 * Reference positions for arched bending: center, left or right.
 */
namespace PriviZo.FlyingText3D.Bend
{
    /// <summary>
    /// 拱形弯曲参考定位
    /// </summary>
    public enum BendAnchor
    {
        Center,
        Left,
        Right
    }
}
