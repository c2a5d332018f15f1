// Stands in for DOTween's DG.Tweening.TweenCallback<T>: a callback that gets a value (DOVirtual.Float's updates).
namespace DG.Tweening
{
    public delegate void TweenCallback<in T>(T value);
}
