// Stands in for DOTween's DG.Tweening.Core.DOSetter<T>: writes each value a DOTween.To tween computes.
namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}
