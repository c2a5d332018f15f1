// Stands in for DOTween's DG.Tweening.TweenCallback: a callback a tween calls (OnComplete, OnUpdate, OnKill...).
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
