// Stands in for DOTween's DG.Tweening.LoopType: how a looping tween starts each new loop.
namespace DG.Tweening
{
    public enum LoopType
    {
        // Each loop starts again from the start value.
        Restart,
        // Every other loop plays backwards.
        Yoyo,
        // Each loop goes on from where the last one ended, by the same change.
        Incremental
    }
}
