// Stands in for DOTween's DG.Tweening.Core.DOGetter<T>: reads the value a DOTween.To tween starts from.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
}
