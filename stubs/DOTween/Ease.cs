// Stands in for DOTween's DG.Tweening.Ease: the easing curves a tween can follow (see Core/Easing/EaseManager).
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        InOutCubic,
        InOutQuart,
        OutBounce
    }
}
