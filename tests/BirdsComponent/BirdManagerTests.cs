/*
 * Builds a parent called "bird" with two child kinds. It checks that `SwitchBird` shows one child
 * at a time in child order, wrapping round after the last one, and that `SetBirdActive(false)`
 * hides the parent itself.
 */
using BirdsComponent;
using UnityEngine;
using Xunit;

namespace Tests.Birds
{
    public class BirdManagerTests
    {
        [Fact]
        public void SwitchingShowsTheNextKindOfBirdOnlyAndHidingHidesTheFlock()
        {
            var flock = new GameObject("bird");
            var gull = new GameObject("Gull");
            var crow = new GameObject("Crow");
            gull.transform.SetParent(flock.transform, false);
            crow.transform.SetParent(flock.transform, false);
            try
            {
                // `CurObj` is set before `Init`, because `Init` works on this object's children.
                BirdManager.Instance.CurObj = flock;
                BirdManager.Instance.Init();

                // After `Init` the first switch shows Gull and hides Crow, the second swaps them,
                // and the third wraps back to Gull.
                BirdManager.Instance.SwitchBird();
                Assert.True(gull.activeSelf);
                Assert.False(crow.activeSelf);
                BirdManager.Instance.SwitchBird();
                Assert.False(gull.activeSelf);
                Assert.True(crow.activeSelf);
                BirdManager.Instance.SwitchBird();
                Assert.True(gull.activeSelf);

                BirdManager.Instance.SetBirdActive(false);
                Assert.False(flock.activeSelf);
            }
            finally
            {
                BirdManager.Instance.CurObj = null;
                // `CurObj` is cleared first so the singleton holds no destroyed object.
                Object.DestroyImmediate(flock);
            }
        }
    }
}
