/*
 * A MonoBehaviour base for transform handles. It shares HandleBase's camera-relative placement and
 * recolouring, and adds stored bounds, left-button state and delegate types for control events.
 * SetTarget places and shows the handle, ReleaseTarget hides it and clears the response axis, and
 * Release or destroying the component destroys the handle's GameObject. Show toggles only the
 * handle's renderers, so the handle stays active.
 */
using UnityEngine;
using System.Collections.Generic;
namespace BasicOperation
{
    public abstract class HandlerBase : MonoBehaviour
    {
        public enum MouseEventType
        {
            LButtonDown,
            LButtonDrag,
            LButtonUp
        }
        protected Transform transTarget;
        protected Transform transHandle;
        protected Transform transResponseAxis;
        protected float fHandleCameraDis = 1.0f;
        protected bool isUpdate;
        /// <summary>
        /// A light blue: 30, 209 and 255 out of 255 for red, green and blue.
        /// </summary>
        protected Color colorActive = new Color(30.0f / 255.0f, 209.0f / 255.0f, 1f);
        protected Color colorOrigion = Color.white;
        /// <summary>
        /// Only stored by SetSize and returned by GetBounds in this class.
        /// </summary>
        protected Bounds m_bound;

        protected Vector3 mousePos;

        /// <summary>
        /// Only this class and its subclasses can set it.
        /// </summary>
        public bool IsLButtonDown { get; protected set; }
        protected GameObject objLButtonDown;

        public abstract void MouseEventHandle(MouseEventType mouseEvent, Vector3 delta);

        public delegate void OnGameObjectsBeginControl();
        public delegate void OnGameObjectsEndControl();
        public delegate void OnGameObjectsMove(GameObject obj);
        public delegate void OnGameObjectsMoveOver();
        public delegate void OnGameObjectsRotate(GameObject obj);
        public delegate void OnGameObjectsScale();
        public delegate void OnGameObjectsSelected(List<GameObject> gobList);

        public Bounds GetBounds()
        { return m_bound; }

        /// <summary>
        /// Destroying this component also destroys the handle's GameObject.
        /// </summary>
        protected void OnDestroy()
        {
            if (transHandle != null)
            {
                GameObject.Destroy(transHandle.gameObject);
            }
        }

        public virtual void SetTarget(Transform target)
        {
            transTarget = target;
            ResetHandle();
            // Unity's bool test also skips a handle that has already been destroyed.
            if (transHandle)
            {
                transHandle.gameObject.SetActive(true);
            }
        }

        public virtual void ReleaseTarget()
        {
            transTarget = null;
            if (transHandle != null)
            {
                transHandle.gameObject.SetActive(false);
            }
            if (transResponseAxis != null)
            {
                transResponseAxis = null;
            }
        }

        public virtual void SetSize(Bounds bound)
        {
            m_bound = bound;
        }

        public virtual void Release()
        {
            if (transHandle != null)
            {
                Object.Destroy(transHandle.gameObject);
            }
        }

        /// <summary>
        /// 获取当前句柄的 GameObject
        /// </summary>
        /// <returns></returns>
        public GameObject GetCurtHandleObject()
        {
            return transHandle.gameObject;
        }

        /// <summary>
        /// Returns quietly when either the target or the handle is missing. Otherwise it puts the
        /// handle fHandleCameraDis units from the camera toward the target, facing world forward.
        /// </summary>
        public virtual void ResetHandle()
        {
            if (transTarget == null)
                return;
            if (transHandle == null)
                return;
            Camera cam = CameraManager.Instance.MainCam;
            Vector3 vDir = (transTarget.position - cam.transform.position).normalized;
            transHandle.position = cam.transform.position + vDir * fHandleCameraDis;
            transHandle.LookAt(transHandle.position + Vector3.forward, Vector3.up);
        }

        /// <summary>
        /// Only the renderers' enabled flag changes; active state and colliders stay as they are.
        /// Renderers under inactive children are not included, and transHandle must be assigned.
        /// </summary>
        public void Show(bool bShow)
        {
            Renderer[] render = transHandle.GetComponentsInChildren<Renderer>();
            foreach (var item in render)
            {
                if (item)
                {
                    item.enabled = bShow;
                }
            }
        }

        public virtual void OnMouseHover()
        { }

        public virtual void OnMouseExit()
        { }

        /// <summary>
        /// 设置句柄的颜色
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="propertyName"></param>
        /// <param name="color"></param>
        protected void SetColor(Transform trans, string propertyName, Color color)
        {
            if (trans == null)
                return;
            // Passing true includes renderers under inactive children, so hidden parts are
            // recoloured too.
            Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                var item = renderers[i];
                item.material.SetColor(propertyName, color);
            }
        }
    }

}
