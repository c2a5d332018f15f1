/*
 * Tests the foreground component through its DI container. The first test resolves the manager and
 * asks it twice for the same decoration data, so the decoration must be cached and shared. It then
 * checks the foreground camera and the decoration's placement in front of it, fades the decoration
 * out by pumping frames, and checks that it takes two Destroy calls to deactivate the root. The
 * second test checks that decorations sort by the position of their tags in the static tag-case
 * list.
 */
using System.Collections.Generic;
using Autofac;
using ForegroundComponent;
using UnityEngine;
using Xunit;

namespace Tests.Foreground
{
    public class ForegroundManagerTests
    {
        [Fact]
        public void ForegroundIsSharedInFrontOfItsCameraAndFadesOut()
        {
            // The container is built from the component's own assembly, so the manager and its
            // dependencies are registered before Resolve runs.
            DependencyInjection.Build(new[] { typeof(ForegroundManager).Assembly });
            var manager = DependencyInjection.Container.Resolve<ForegroundManager>();
            // A camera is created only when the scene has no main camera, so `made` is set only
            // for a camera this test owns and must remove.
            GameObject made = Camera.main == null ? new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" } : null;
            Camera mainCamera = Camera.main;
            var prefab = new GameObject("Snow");
            // The child gives the layer check further down an object inside the prefab to look at,
            // since decorations built from the prefab must move their children onto the foreground
            // layer.
            new GameObject("Flakes").transform.SetParent(prefab.transform);
            var data = new ForegroundDecorationData { id = "fg-1", name = "Snow" };
            try
            {
                ForegroundDecoration first = manager.GetForeground(data, prefab);
                // The null prefab shows that a second request for the same data returns the cached
                // decoration and does not build a new one.
                ForegroundDecoration second = manager.GetForeground(data, null);

                Assert.Same(first, second);
                // A second Resolve must give back the same manager, so the cache is shared across
                // the container.
                Assert.Same(manager, DependencyInjection.Container.Resolve<ForegroundManager>());
                Camera camera = manager.ForegroundCamera;
                Assert.Equal(mainCamera.depth + 1, camera.depth);
                // 1 << 20 selects layer 20 and nothing else, the same layer the prefab's child is
                // moved to.
                Assert.Equal(1 << 20, camera.cullingMask);
                Transform root = first.Root.transform;
                Assert.Same(camera.transform, root.parent);
                Assert.Equal(Vector3.forward * 10, root.localPosition);
                Assert.Equal(20, root.Find("Flakes").gameObject.layer);

                bool faded = false;
                manager.Show(first, false, true, () => faded = true);
                // The loop stops as soon as the fade callback fires, with 120 frames as the upper
                // limit.
                for (int i = 0; i < 120 && !faded; i++)
                {
                    PlayerLoopHost.RunFrame();
                }
                Assert.True(faded);
                Assert.False(first.Root.activeSelf);
                // Once the fade ends, its timer on the main camera is back at zero.
                Assert.Equal(0f, mainCamera.GetComponent<FgCameraFade>()._timer);

                first.Root.SetActive(true);
                first.Destroy();
                Assert.True(first.Root.activeSelf);
                first.Destroy();
                Assert.False(first.Root.activeSelf);
            }
            finally
            {
                // The finally block removes the decoration, the fade component, any camera the
                // test made and the foreground camera, so later tests start with a clean scene.
                manager.DeleteForeground("fg-1");
                Object.DestroyImmediate(mainCamera.GetComponent<FgCameraFade>());
                Object.DestroyImmediate(made);
                Object.DestroyImmediate(manager.ForegroundCamera.gameObject);
                Object.DestroyImmediate(prefab);
            }
        }

        [Fact]
        public void ForegroundsSortByTheirLatestTagCase()
        {
            // Cases are listed in rank order, and the test expects a decoration to sort by the
            // highest index among its tags.
            ForegroundManager.TagCases = new List<string> { "Festival", "Nature", "Hot" };
            var nature = new ForegroundDecorationData { id = "n", Tags = new[] { "Nature" } };
            var hotFestival = new ForegroundDecorationData { id = "h", Tags = new[] { "Hot", "Festival" } };
            var untagged = new ForegroundDecorationData { id = "u", Tags = new string[0] };
            var list = new List<ForegroundDecorationData> { untagged, nature, hotFestival };

            // The data type also serves as its own comparer. Here h's latest case is Hot at index
            // 2 and n's is Nature at 1, while u has no tags, so the expected order is h, n, u.
            list.Sort(new ForegroundDecorationData());

            Assert.Equal(new[] { "h", "n", "u" }, list.ConvertAll(d => d.id));
        }
    }
}
