/*
 * Places a handle Transform at a fixed distance from the main camera, in the target's direction,
 * and recolours the handle's renderers. Subclasses supply LateUpdate and mouse handling. SetTarget
 * places and shows the handle, ReleaseTarget hides it and Release destroys it. Unity objects can
 * only be destroyed on the main thread, so the finalizer only queues its handle in a shared list;
 * the next ResetHandle or Release on any instance destroys what is queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 所有句柄的基类
    /// </summary>
    public abstract class HandleBase
    {
        protected Transform transTarget;
        protected Transform transHandle;
        protected Transform transResponseAxis;
        protected float fHandleCameraDis = 1.0f;
        protected bool isUpdate;
        protected Color colorActive = Color.yellow;
        protected Color colorOrigion;
        /// <summary>
        /// Shared by all instances and locked, because finalizers run on the garbage collector's
        /// thread while DestroyPending runs on the main thread.
        /// </summary>
        private static readonly List<Transform> pendingDestroy = new List<Transform>();

        public enum MouseEventType
        {
            LButtonDown,
            LButtonDrag,
            LButtonUp
        }

        public abstract void LateUpdate();
        public abstract void MouseEventHandle(MouseEventType mouseEvent, GameObject obj, Vector3 delta);

        ~HandleBase()
        {
            // ReferenceEquals skips Unity's overloaded null check, which queries the engine and
            // must not run off the main thread.
            if (!ReferenceEquals(transHandle, null))
                lock (pendingDestroy) pendingDestroy.Add(transHandle);
        }

        private static void DestroyPending()
        {
            lock (pendingDestroy)
            {
                for (int i = 0; i < pendingDestroy.Count; i++)
                    if (pendingDestroy[i] != null) UnityEngine.Object.Destroy(pendingDestroy[i].gameObject);
                pendingDestroy.Clear();
            }
        }

        public virtual void SetTarget(Transform transTarget)
        {
            this.transTarget = transTarget;
            ResetHandle();
            // transHandle must already be assigned by the subclass before this is called.
            transHandle.gameObject.SetActive(true);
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

        public virtual void Release()
        {
            DestroyPending();
            if (transHandle != null)
            {
                UnityEngine.Object.Destroy(transHandle.gameObject);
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

        public virtual void ResetHandle()
        {
            DestroyPending();
            if (transTarget == null) return;

            // With fHandleCameraDis 1, the camera at the origin and the target at (0, 0, 10), the
            // handle lands at (0, 0, 1). Looking along world forward keeps it aligned with the
            // world axes, not with the camera.
            Vector3 vDir = (transTarget.position - CameraManager.Instance.MainCam.transform.position).normalized;
            transHandle.position = CameraManager.Instance.MainCam.transform.position + vDir * fHandleCameraDis;
            transHandle.LookAt(transHandle.position + Vector3.forward, Vector3.up);
        }

        public virtual void OnDrawGizmos()
        {
        }

        /// <summary>
        /// 设置句柄的颜色
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="propertyName"></param>
        /// <param name="color"></param>
        protected void SetColor(Transform trans, string propertyName, Color color)
        {
            if (trans == null) return;
            Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                var item = renderers[i];
                // Renderer.material gives each renderer its own material instance, so only this
                // handle changes colour.
                item.material.SetColor(propertyName, color);
            }
        }
    }

}
