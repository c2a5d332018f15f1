/*
 * Routes a hyperlink record to a controller and runs it. A single lazily created instance must
 * have Initialize called before InvokeHyperlink does anything. Callers can subscribe to
 * OnGetHyperlinkControllerEvent to supply controllers; otherwise a built-in mapping by concrete
 * data type is used.
 */
using ND3DPPTCommon;
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public class HyperlinkModule
    {
        private static HyperlinkModule _instance;
        /// <summary>
        /// Double-checked locking: the outer null check skips the lock once the instance exists,
        /// and the inner check stops two threads that both passed the outer check from each
        /// creating an instance.
        /// </summary>
        public static HyperlinkModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new HyperlinkModule();
                        }
                    }
                }
                return _instance;
            }
        }
        private static object _locker = new object();

      

        private bool _initDone = false;
        private HyperlinkModule() { }
        /// <summary>
        /// When any handler is attached, the built-in mapping is skipped entirely. With several
        /// handlers, the delegate returns only the last handler's result.
        /// </summary>
        public event Func<IHyperlinkData, IHyperlinkController> OnGetHyperlinkControllerEvent;
        /// <summary>
        /// Calling it again has no further effect.
        /// </summary>
        public void Initialize() {
            if (!_initDone)
            {
                _initDone = true;
            }
        }

        /// <summary>
        /// Does nothing if Initialize was never called, the data is null, or no controller is
        /// found. A new controller is created on every call, and its callbacks are not set here.
        /// </summary>
        public void InvokeHyperlink(IHyperlinkData hyperlinkData)
        {
            if (_initDone)
            {
                if (hyperlinkData != null)
                {
                    IHyperlinkController controller = null;
                    if (OnGetHyperlinkControllerEvent != null)
                    {
                        controller = OnGetHyperlinkControllerEvent(hyperlinkData);
                    }
                    else {
                        controller = GetDefaultHyperlinkController(hyperlinkData);
                    }

                    if (controller!=null) {
                        controller.HyperlinkInvoke();
                    }
                }
            }
            
        }



        /// <summary>
        /// Matches on concrete classes, not interfaces, so other implementations of the data
        /// interfaces get a null controller. The switch-page controller made here has no page
        /// delegates set, so its IsValidity returns false.
        /// </summary>
        private IHyperlinkController GetDefaultHyperlinkController(IHyperlinkData hyperlinkData)
        {
            IHyperlinkController controller = null;
            if (hyperlinkData is HyperlinkOpenFileData)
            {
                controller = new HyperlinkOpenFileController(hyperlinkData);
            }
            else if (hyperlinkData is HyperlinkOpenURLData)
            {
                controller = new HyperlinkOpenURLController(hyperlinkData);
            }
            else if (hyperlinkData is HyperlinkSwitchPageData)
            {
                controller = new HyperlinkSwitchPageController(hyperlinkData);
            }
            else if (hyperlinkData is HyperlinkNoneData)
            {
                controller = new HyperlinkNoneController(hyperlinkData);
            }
            return controller;
        }
    }
}
