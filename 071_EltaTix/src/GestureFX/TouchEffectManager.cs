/*
 * Process-wide switch for the touch effects. SetEnable records the flag, creates or destroys a
 * "TouchFX" GameObject carrying GestureInteractive, and then notifies OnStateChanged handlers. It
 * notifies only when the flag actually changes.
 */
using ND3DPPTCommon;
using System;
namespace GestureFX
{
    public class TouchEffectManager
    {
        public event EventHandler OnStateChanged
        {
            add
            {
                this.onStateChanged.Add(value);
            }
            remove
            {
                this.onStateChanged.Remove(value);
            }
        }
        /// <summary>
        /// Lazy singleton with a double-checked lock, so racing first calls still build a single
        /// instance.
        /// </summary>
        public static TouchEffectManager Instance
        {
            get
            {
                if (TouchEffectManager.instance == null)
                {
                    object obj = TouchEffectManager.locker;
                    lock (obj)
                    {
                        if (TouchEffectManager.instance == null)
                        {
                            TouchEffectManager.instance = new TouchEffectManager();
                        }
                    }
                }
                return TouchEffectManager.instance;
            }
        }
        private TouchEffectManager()
        {
        }
        public void SetEnable(bool isEnable)
        {
            if (this.isEnable == isEnable)
            {
                return;
            }
            this.isEnable = isEnable;
            if (isEnable)
            {
                this.StartTouchFX();
            }
            else
            {
                this.CloseTouchFX();
            }
            this.onStateChanged.Raise(this, EventArgs.Empty);
        }
        public bool GetEnable()
        {
            return this.isEnable;
        }
        /// <summary>
        /// Destroying the GameObject runs GestureInteractive.OnDisable, which removes its canvas
        /// and the state-transition subscription.
        /// </summary>
        public void CloseTouchFX()
        {
            if (this._gestureInteractive != null)
            {
                UnityEngine.Object.Destroy(this._gestureInteractive.gameObject);
                this._gestureInteractive = null;
            }
        }
        /// <summary>
        /// Does nothing while disabled or while an instance exists, so repeated calls never stack a
        /// second TouchFX object.
        /// </summary>
        public void StartTouchFX()
        {
            if (!this.isEnable)
            {
                return;
            }
            if (this._gestureInteractive == null)
            {
                this._gestureInteractive = new UnityEngine.GameObject("TouchFX", new Type[]
                {
                    typeof(GestureInteractive)
                }).GetComponent<GestureInteractive>();
            }
        }
        private bool isEnable = false;
        private GestureInteractive _gestureInteractive = null;
        private static TouchEffectManager instance = null;
        private static object locker = new object();
        private WeakEvent<EventHandler> onStateChanged = new WeakEvent<EventHandler>();
    }
}
