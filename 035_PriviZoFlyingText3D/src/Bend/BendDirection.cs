/*
 * Directions in which text can bend: forward, back, up or down.
 */
namespace PriviZo.FlyingText3D.Bend
{
    /// <summary>
    /// 文字弯曲方向
    /// </summary>
    public enum BendDirection
    {
        Forward,
        Back,
        Up,
        Down
    }
}
