/*
 * Covers three helpers. `TransformBind` with `AutoSetField` fills fields from a loaded prefab's
 * hierarchy. `Loom` runs work queued from another thread on the main thread during the next frame.
 * `WeakEvent` drops a listener that was garbage collected and still calls the live one.
 */
using System;
using System.IO;
using System.Threading;
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.CommonHelpers
{
    // A dialog's script as the parts write them: fields bound to the view's children in Awake.
    public class BoundView : MonoBehaviour
    {
        /// <summary>
        /// Each attribute gives a path below this transform and, optionally, the component type to
        /// fetch there.
        /// </summary>
        [TransformBind("Root/Title", typeof(Text))] public Text title;
        [TransformBind("Root/CloseBtn")] public Button close;
        /// <summary>
        /// Although `Image` is named, the test expects this `RectTransform` field to hold
        /// CloseBtn's transform.
        /// </summary>
        [TransformBind("Root/CloseBtn", typeof(Image))] public RectTransform closeRect;
        [TransformBind("Root")] public GameObject root;
        /// <summary>
        /// An empty path binds from the root object itself.
        /// </summary>
        [TransformBind("", typeof(Toggle))] public Toggle self;

        private void Awake()
        {
            // Binding in `Awake` means the fields are already filled when `Instantiate` returns.
            this.AutoSetField(transform);
        }
    }

    public class CommonHelpersTests
    {
        [Fact]
        public void TransformBindFillsTheFieldsFromTheViewsChildren()
        {
            // A GUID in the folder name keeps runs apart.
            string folder = Path.Combine(Path.GetTempPath(), "h8_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string bundle = Path.Combine(folder, "dlgbound.ab");
            // The bundle file is JSON describing "DlgBound": a root with Toggle and `BoundView`, a
            // Root child, and Title and CloseBtn below it, each with the components the fields ask
            // for.
            File.WriteAllText(bundle, "{\"DlgBound\": {\"components\": [{\"type\": \"UnityEngine.UI.Toggle\"}, {\"type\": \"Tests.CommonHelpers.BoundView\"}]," +
                "\"children\": [{\"name\": \"Root\", \"children\": [{\"name\": \"Title\", \"components\": [{\"type\": \"UnityEngine.UI.Text\"}]}," +
                "{\"name\": \"CloseBtn\", \"components\": [{\"type\": \"UnityEngine.RectTransform\"}, {\"type\": \"UnityEngine.UI.Image\"}, {\"type\": \"UnityEngine.UI.Button\"}]}]}]}}");

            GameObject prefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(bundle, "DlgBound");
            BoundView view = UnityEngine.Object.Instantiate(prefab).GetComponent<BoundView>();

            Assert.Same(view.transform.Find("Root/Title").GetComponent<Text>(), view.title);
            Assert.Same(view.transform.Find("Root/CloseBtn").GetComponent<Button>(), view.close);
            Assert.Same(view.close.transform, view.closeRect);
            Assert.Same(view.transform.Find("Root").gameObject, view.root);
            Assert.Same(view.GetComponent<Toggle>(), view.self);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LoomRunsWorkQueuedFromAThreadOnTheMainThreadInTheNextFrame()
        {
            Assert.NotNull(Loom.Current);
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            int ranOn = -1;
            // The worker only queues the action and then ends; `Join` ensures the queueing has
            // happened.
            Thread worker = new Thread(() => Loom.QueueOnMainThread(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            worker.Start();
            worker.Join();
            // Nothing runs until a frame is pumped.
            Assert.Equal(-1, ranOn);

            PlayerLoopHost.RunFrame();

            Assert.Equal(mainThread, ranOn);
        }

        private class Listener
        {
            /// <summary>
            /// Static so that calls from both listeners land in one counter.
            /// </summary>
            public static int Calls;

            public void OnChanged(object sender, EventArgs e)
            {
                Calls++;
            }
        }

        [Fact]
        public void WeakEventDropsACollectedListenerAndStillCallsTheLiveOne()
        {
            var changed = new WeakEvent<EventHandler>();
            var live = new Listener();
            changed.Add(live.OnChanged);
            // Made and subscribed on a thread that ends, so no stack slot keeps the second listener alive.
            Thread subscriber = new Thread(() => changed.Add(new Listener().OnChanged));
            subscriber.Start();
            subscriber.Join();
            // The collection plus waiting for finalizers lets the second listener's target be
            // reclaimed before `Raise`.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Reset after collection so that only calls made by `Raise` are counted.
            Listener.Calls = 0;

            changed.Raise(this, EventArgs.Empty);

            // Exactly one call, from the live listener.
            Assert.Equal(1, Listener.Calls);
            // Keeps `live` reachable until after `Raise`, so the first listener cannot be
            // collected early.
            GC.KeepAlive(live);
        }
    }
}
