/*
 * Base for UI elements that give up or take horizontal space under a HoriAdaptGroup. Awake records
 * a default width and registers with the group, and OnDestroy unregisters. ExpandAdapt and
 * ShrinkAdapt receive a width to take or release, and subclasses report through usedWidth how much
 * they actually took or freed, treating DefaultWidth as the upper bound and RealWidth as the
 * current size.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using SylaTec;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;


namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    ///  横向组件自适应——横向中心自适应
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class HoriAdapt : MonoBehaviour, IHoriAdapt
    {
        public HoriAdaptGroup group;
        /// <summary>
        /// 优先级，级别越小越优先调整
        /// </summary>
        public int priorityLevel = 0;

        private float _defaultWidth = 0;
        private RectTransform _rt;

        public abstract bool ExpandAdapt(float expandWidth, out float usedWidth);
        public abstract bool ShrinkAdapt(float shrinkWidth, out float usedWidth);

        /// <summary>
        /// 默认宽度
        /// </summary>
        virtual public float DefaultWidth
        {
            get
            {           
                return _defaultWidth;
            }
            protected set
            {
                _defaultWidth = value;
            }
        }

        virtual public int Priority
        {
            get
            {
                return priorityLevel;
            }
        }

        /// <summary>
        /// 实际宽度
        /// </summary>
        virtual public float RealWidth
        {
            get
            {
                // Inactive or disabled elements report 0, so they count as taking no room.
                if(isActiveAndEnabled)
                {
                    return rectTransform.rect.width;
                }
                return 0;
            }
        }

        protected RectTransform rectTransform
        {
            get
            {
                if (_rt == null)
                {
                    _rt = transform as RectTransform;
                }
                return _rt;
            }
        }

        protected virtual void Awake()
        {
            // Fallback order for the default width: the rect width, then the LayoutElement
            // preferred width when its layout is not ignored, then the rect width read again after
            // the frame ends.
            _defaultWidth = rectTransform.rect.width;
            if(_defaultWidth==0)
            {
                var layoutElement = GetComponent<LayoutElement>();
                if(layoutElement!=null&&!layoutElement.ignoreLayout)
                {
                    _defaultWidth = layoutElement.preferredWidth;
                }
                if(_defaultWidth==0)
                {
                    StartCoroutine(WaitGetDefaultWidth());
                }
            }
            Register();
        }

        protected virtual void OnDestroy()
        {
            Unregister();
        }

        virtual public void Register()
        {
            // With no group assigned, registering and unregistering do nothing.
            group?.Register(this);            
        }

        virtual public void Unregister()
        {
            group?.Unregister(this);
        }

        private IEnumerator WaitGetDefaultWidth()
        {
            // A width still 0 at Awake is read again once the end of the frame is reached.
            yield return new WaitForEndOfFrame();
            _defaultWidth = rectTransform.rect.width;
        }
    }
}
