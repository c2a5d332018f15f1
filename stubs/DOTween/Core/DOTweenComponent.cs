// Stands in for DOTween's DG.Tweening.Core.DOTweenComponent: the hidden object whose Update moves the tweens
// on the Unity stand-in's frame loop.
using UnityEngine;

namespace DG.Tweening.Core
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
