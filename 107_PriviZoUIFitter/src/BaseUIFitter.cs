/*
 * Base for components that resize their own RectTransform along one axis when a FitterGroup passes
 * them a size change. Awake caches the RectTransform; a subclass's Fit computes the clamped size
 * and calls ProtectedFit, which applies it and raises OnFitted with the axis, old size and new
 * size.
 */
using System;
using ND3DPPTCommon;
using UnityEngine;

namespace PriviZo.UIFitter
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class BaseUIFitter : MonoBehaviour, IFitterItem
    {
        /// <summary>
        /// Null until Awake runs; subclasses check it, so a Fit call before Awake applies nothing
        /// and returns 0.
        /// </summary>
        protected RectTransform RectTransform;
        protected readonly WeakAction<RectTransform.Axis, float, float> _onFitted = new WeakAction<RectTransform.Axis, float, float>();

        public event Action<RectTransform.Axis, float, float> OnFitted
        {
            add { _onFitted.Add(value); }
            remove { _onFitted.Remove(value); }
        }

        public int Layer { get; set; }
        public int Order { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }

        protected virtual void Awake()
        {
            RectTransform = GetComponent<RectTransform>();
        }

        protected void ProtectedFit(RectTransform.Axis axis, float curValue, float newValue)
        {
            RectTransform.SetSizeWithCurrentAnchors(axis, newValue);
            _onFitted.Invoke(axis, curValue, newValue);
        }

        public abstract float Fit(float value, IItemCalculator itemCalculator);
    }
}
