/*
 * Nine anchor positions in a three-by-three grid, numbered row by row.
 */
namespace PriviZo.FlyingText3D
{
    public enum Align
    {
        UpLeft = 0,
        Up = 1,
        UpRight = 2,
        Left = 3,
        Center = 4,
        Right = 5,
        LowerLeft = 6,
        Lower = 7,
        LowerRight = 8,
    }
}
