/*
 * Detects screen size changes by polling. Update must be called from outside, usually once per
 * frame. It compares Screen.width and Screen.height with the last values it saw and raises
 * OnResolutionChanged when they differ. Subscribers are kept through a WeakEvent.
 */
using System;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 分辨率变化参数
    /// </summary>
    public class ResolutionArgs : EventArgs
    {
        /// <summary>
        /// 新的宽度
        /// </summary>
        public int width;
        /// <summary>
        /// 新的高度
        /// </summary>
        public int height;
    }
    /// <summary>
    /// 屏幕分辨率检查器
    /// </summary>
    class UIResolutionViewer
    {
        private static UIResolutionViewer instance = null;
        private static readonly object locker = new object();
        internal static UIResolutionViewer Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new UIResolutionViewer();
                        }
                    }
                }
                return instance;
            }
        }

        public event EventHandler<ResolutionArgs> OnResolutionChanged
        {
            add { onResolutionChanged.Add(value); }
            remove { onResolutionChanged.Remove(value); }
        }

        private ND3DPPTCommon.WeakEvent<EventHandler<ResolutionArgs>> onResolutionChanged
            = new WeakEvent<EventHandler<ResolutionArgs>>();

        /// <summary>
        /// A single instance is reused for every raise, so a listener that keeps it will see later
        /// sizes.
        /// </summary>
        ResolutionArgs _args;

        private UIResolutionViewer()
        {
            _args = new ResolutionArgs();
        }

        public void Update()
        {
            // _args starts at 0x0, so the first Update call on a non-zero screen always raises the
            // event.
            if (_args.width == Screen.width && _args.height == Screen.height)
            {
                return;
            }
            else
            {
                _args.width = Screen.width;
                _args.height = Screen.height;
                onResolutionChanged.Raise(this, _args);
            }
        }
    }
}
