/*
 * Process-wide singleton that tracks the window size, converts it to horizontal and vertical
 * window values against DesignWidth and DesignHeight, and applies those values to every registered
 * UIFitterGroup. Init needs GroupCalculator and the design size set first. It hooks WinWindow
 * resizes in a player, or a canvas-stretched monitor in the editor, and then fits once with the
 * current screen size. AddGroup fits a new group immediately with the latest values, and OnFitter
 * listeners receive those values after the groups are fitted.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;

namespace PriviZo.UIFitter
{
    public class UIFitterGroupManager
    {
        private static readonly object Locker = new object();
        private static UIFitterGroupManager _instance;

        public static UIFitterGroupManager Instance
        {
            get
            {
                // Double-checked: the outer test skips the lock once the instance exists, and the
                // inner test stops two threads from both creating one.
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new UIFitterGroupManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public event System.Action<float, float> OnFitter
        {
            add { _onFitter.Add(value); }
            remove { _onFitter.Remove(value); }
        }

        public int DesignWidth { get; set; }
        public int DesignHeight { get; set; }

        public IGroupCalculator GroupCalculator { get; set; }

        /// <summary>
        /// Latest window values, kept so that groups added later get the same fit; they are 0
        /// before the first accepted size event.
        /// </summary>
        public float CurHorizontalValue { get; private set; }
        public float CurVerticalValue { get; private set; }

        private readonly WeakAction<float, float> _onFitter = new WeakAction<float, float>();
        private readonly List<UIFitterGroup> _groups = new List<UIFitterGroup>();

        private ThrottledAction<int, int> _throttle;

        private UIFitterGroupManager()
        {
        }

        public void Init()
        {
            if (!Application.isEditor)
            {
                WinWindow.OnWindowSizeChange += WindowSizeChangeEvent;
            }
            else
            {
                CreateEditorWindowMonitor();
            }
            WindowSizeChangeEvent(Screen.width, Screen.height);
        }

        public void Release()
        {
            if (!Application.isEditor)
            {
                WinWindow.OnWindowSizeChange -= WindowSizeChangeEvent;
            }
        }

        public void AddGroup(UIFitterGroup group)
        {
            if (group != null)
            {
                _groups.Add(group);
                group.FitHorizontal(CurHorizontalValue, GroupCalculator);
                group.FitVertical(CurVerticalValue, GroupCalculator);
            }
        }

        public void RemoveGroup(UIFitterGroup group)
        {
            _groups.Remove(group);
        }

        private void WindowSizeChangeEvent(int width, int height)
        {
            // Events with no calculator or a non-positive dimension are ignored, and the stored
            // values keep their last state.
            if (GroupCalculator != null && width > 0 && height > 0)
            {
                CurHorizontalValue = GroupCalculator.CalculateWindowValue(width, DesignWidth);
                CurVerticalValue = GroupCalculator.CalculateWindowValue(height, DesignHeight);
                // Groups are fitted before listeners are notified, so handlers see groups that
                // have already been resized.
                FitGroup(CurHorizontalValue, CurVerticalValue);
                _onFitter.Invoke(CurHorizontalValue, CurVerticalValue);
            }
        }

        private void FitGroup(float fitWidth, float fitHeight)
        {
            // Destroyed UIFitterGroup components compare equal to null under Unity's overloaded
            // ==, so groups whose objects are gone are pruned here.
            var removeIndex = new List<int>();

            for (int index = 0; index < _groups.Count; index++)
            {
                var group = _groups[index];
                if (group != null)
                {
                    group.FitHorizontal(fitWidth, GroupCalculator);
                    group.FitVertical(fitHeight, GroupCalculator);
                }
                else
                {
                    removeIndex.Add(index);
                }
            }

            if (removeIndex.Count != 0)
            {
                // Removing from the highest index down keeps the lower indices valid, e.g. [1, 3]
                // removes 3 and then 1.
                removeIndex.Reverse();
                removeIndex.ForEach(index =>
                {
                    _groups.RemoveAt(index);
                });
            }
        }

        private void CreateEditorWindowMonitor()
        {
            // The monitor is stretched over the object tagged MainCanvas, which must exist. Its
            // rect therefore changes whenever the canvas does, which triggers the size callback.
            var monitorObj = new GameObject("EditorWindowSizeMonitor");
            var rectTrans = monitorObj.AddComponent<RectTransform>();
            var canvas = GameObject.FindWithTag("MainCanvas");
            rectTrans.SetParent(canvas.transform, false);
            rectTrans.anchorMin = Vector2.zero;
            rectTrans.anchorMax = Vector2.one;
            rectTrans.localPosition = Vector3.zero;
            rectTrans.offsetMin = rectTrans.offsetMax = Vector2.zero;
            var monitor = monitorObj.AddComponent<EditorWindowSizeMonitor>();
            monitor.OnWindowSizeChanged += WindowSizeChangeEvent;
        }
    }

    class EditorWindowSizeMonitor : MonoBehaviour
    {
        public event Action<int, int> OnWindowSizeChanged
        {
            add { _onWindowSizeChanged.Add(value); }
            remove { _onWindowSizeChanged.Remove(value); }
        }

        private readonly WeakAction<int, int> _onWindowSizeChanged = new WeakAction<int, int>();

        void OnRectTransformDimensionsChange()
        {
            // Reports the Screen size rather than its own rect, so the values match the
            // Screen.width and Screen.height that Init uses.
            _onWindowSizeChanged?.Invoke(Screen.width, Screen.height);
        }
    }
}
