// Stands in for DOTween's DG.Tweening.RotateMode: how a rotation tween reaches its end angles.
namespace DG.Tweening
{
    public enum RotateMode
    {
        // Turns each axis the shortest way (never more than 180 degrees).
        Fast,
        // Turns each axis by the full difference of the angles, so more than 360 degrees is possible.
        FastBeyond360
    }
}
