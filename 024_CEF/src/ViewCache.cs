/*
 * Pools WebView objects. Get reuses the oldest idle view, or creates one through NdWebCoreKit, and
 * records it as attached under its ViewId. Release moves an attached view back to idle after
 * releasing it. ReleaseCache releases and destroys every idle and attached view and empties both
 * collections.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CEF
{
    class ViewCache
    {
        static List<WebView> idleViews = new List<WebView>();
        static Dictionary<int, WebView> attachedViews = new Dictionary<int, WebView>();
        public static void ReleaseCache()
        {
            for (int i = 0; i < idleViews.Count; i++)
            {
                var view = idleViews[i];
                view.Release(true);
                Object.DestroyImmediate(view.gameObject);
            }

            foreach (var kv in attachedViews)
            {
                kv.Value.Release(true);
                Object.DestroyImmediate(kv.Value.gameObject);
            }

            idleViews.Clear();
            attachedViews.Clear();
        }

        public static WebView Get()
        {
            WebView target = null;
            if (idleViews.Count > 0)
            {
                target = idleViews[0];
                idleViews.RemoveAt(0);
            }
            else
            {
                // CreateView returns null before NdWebCoreKit.Init, so Get must only be called
                // after Init.
                target = NdWebCoreKit.CreateView();
            }
            // Dictionary.Add throws if this ViewId is already attached.
            attachedViews.Add(target.ViewId, target);
            return target;
        }


        public static WebView GetAttatchedView(int viewID)
        {
            WebView view;
            attachedViews.TryGetValue(viewID, out view);
            return view;
        }


        public static void Release(int viewID, bool releasecore)
        {
            WebView targetView = null;
            // Ids that are not attached are ignored.
            if (attachedViews.TryGetValue(viewID, out targetView))
            {
                targetView.Release(releasecore);
                idleViews.Add(targetView);
                attachedViews.Remove(viewID);
            }
        }
    }
}
