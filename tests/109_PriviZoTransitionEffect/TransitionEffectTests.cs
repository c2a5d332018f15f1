/*
 * Tests the transition effect singleton. Start makes sure there is a main camera, points the
 * component at the transition plug-in folder and records each stage callback in a list. The blur
 * test pumps up to 600 frames until the effect stops, then checks the stage order and where the
 * second effect camera ended. The no-effect test shows that every stage fires synchronously inside
 * StartEffect, in a different order.
 */
using System.Collections.Generic;
using System.IO;
using PriviZo.TransitionEffect;
using UnityEngine;
using Xunit;

namespace Tests.TransitionEffect
{
    public class TransitionEffectTests : System.IDisposable
    {
        /// <summary>
        /// Set only when Start created the camera, so Dispose never removes a camera some other
        /// code made.
        /// </summary>
        private GameObject mainCamera;

        public void Dispose()
        {
            // The camera made for the transition goes with the test, so other tests find their own main camera.
            if (mainCamera != null)
            {
                Object.DestroyImmediate(mainCamera);
            }
        }

        private TransitionEffectComponent Start(List<string> stages)
        {
            if (Camera.main == null)
            {
                mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
                mainCamera.AddComponent<Camera>();
            }
            TransitionEffectComponent transition = TransitionEffectComponent.Instance;
            transition.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Transition"));
            // The listeners are reassigned on every Start. Instance is shared, so this replaces
            // the previous test's handlers and stops them adding to an old list.
            transition.OnTransEffectPathStartListener = () => stages.Add("path");
            transition.OnTransitEffectStartListener = () => stages.Add("start");
            transition.OnTransEffectMidListener = () => stages.Add("middle");
            transition.OnTransitEffectEndListener = () => stages.Add("end");
            transition.OnTransitEfctCompletedListener = () => stages.Add("completed");
            return transition;
        }

        [Fact]
        public void BlurTransitionFliesTheEffectCamerasAlongBothPathsToTheNewView()
        {
            var stages = new List<string>();
            TransitionEffectComponent transition = Start(stages);

            // Moves from position zero to (10,0,0) and from rotation zero to 90 degrees about y,
            // using the out and in camera path files.
            transition.StartEffect(EffectType.ST_CamBlurEffect, Vector3.zero, new Vector3(10f, 0f, 0f), Vector3.zero, new Vector3(0f, 90f, 0f),
                "TransitionEffect/CameraPath_Out.xml", "TransitionEffect/CameraPath_In.xml", "base");
            // Playing starts inside StartEffect itself, before any frame has run.
            Assert.True(transition.IsPlaying());
            for (int i = 0; i < 600 && transition.IsPlaying(); i++)
            {
                PlayerLoopHost.RunFrame();
            }

            Assert.False(transition.IsPlaying());
            // For the blur effect, callbacks arrive in path, start, middle, end, completed order.
            Assert.Equal(new[] { "path", "start", "middle", "end", "completed" }, stages);
            // The second path is turned to end on the new view: 90 degrees about y, its last point on the destination.
            Transform second = transition.EffectMgr.EffectCamCompl01.transform;
            Assert.True(Vector3.Distance(new Vector3(10f, 0f, 0f), second.position) < 0.01f);
            // The effect camera is switched off once the transition is over.
            Assert.False(second.gameObject.activeSelf);
            Assert.IsType<CustomBlurEffect>(transition.EffectMgr.EffectCompl);
        }

        [Fact]
        public void NoEffectStillReportsEveryStageAtOnce()
        {
            var stages = new List<string>();
            TransitionEffectComponent transition = Start(stages);

            // With ST_NONE the paths and the file names are not needed, so null is passed.
            transition.StartEffect(EffectType.ST_NONE, Vector3.zero, Vector3.one, Vector3.zero, Vector3.zero, null, null, null);

            Assert.False(transition.IsPlaying());
            // Here every stage has fired before StartEffect returns, with end ahead of middle and
            // start, and playing is already false.
            Assert.Equal(new[] { "path", "end", "middle", "start", "completed" }, stages);
        }
    }
}
