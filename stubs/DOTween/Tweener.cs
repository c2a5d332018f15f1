// Stands in for DOTween's DG.Tweening.Tweener: a tween that moves one value (see Core/TweenerCore).
namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
    }
}
