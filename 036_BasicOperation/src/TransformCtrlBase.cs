/*
 * Base MonoBehaviour for transform handles that, while enabled, registers its left-button down and
 * up handlers with the SE_MouseEventListener singleton and removes them again when disabled.
 * Subclasses supply those two handlers and DestroyHandle, may override IsMouseHover, which Update
 * polls every frame, and receive the object to work on through SetSingleObjTarget.
 */
using UnityEngine;

namespace BasicOperation
{
    public abstract class TransformCtrlBase : MonoBehaviour
    {
        #region Fields
        protected Transform objTarget;                     // 初始挂载的物体
        private SE_MouseEventListener mouseEventListener;
        #endregion

        #region public Methods
        public abstract void OnLButtonDownHandle();
        public abstract void OnLButtonUpHandle();
        public abstract void DestroyHandle();
        #endregion

        #region Life Methods
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            // Kept in a field so OnDisable unregisters from the same listener it registered with;
            // the if below relies on Unity's object truthiness, so a missing or destroyed listener
            // skips registration.
            mouseEventListener = MonoSingletonBase<SE_MouseEventListener>.Instance;
            if (mouseEventListener)
            {
                mouseEventListener.AddLButtonDownDelegate(new SE_MouseEventListener.MouseEventDelegate(this.OnLButtonDownHandle));
                mouseEventListener.AddLButtonUpDelegate(new SE_MouseEventListener.MouseEventDelegate(this.OnLButtonUpHandle));
            }
        }

        public virtual void SetSingleObjTarget(Transform so)
        {
            objTarget = so;
        }

        protected virtual void Update()
        {
            IsMouseHover();
        }

        public virtual bool IsMouseHover()
        {
            return false;
        }

        protected virtual void OnDestroy()
        {

        }

        /// <summary>
        /// Sets the named color on every Renderer under trans, inactive children included;
        /// Renderer.material gives each renderer its own material instance, so shared materials are
        /// not changed.
        /// </summary>
        protected void SetColor(Transform trans, string propertyName, Color color)
        {
            if (null == trans)
                return;
            Renderer[] ren = trans.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < ren.Length; ++i)
            {
                ren[i].material.SetColor(propertyName, color);
            }
        }

        protected virtual void OnDisable()
        {
            if (mouseEventListener)
            {
                mouseEventListener.DelLButtonDownDelegate(new SE_MouseEventListener.MouseEventDelegate(this.OnLButtonDownHandle));
                mouseEventListener.DelLButtonUpDelegate(new SE_MouseEventListener.MouseEventDelegate(this.OnLButtonUpHandle));
            }
        }
        #endregion
    }
}
