/*
 * Base class for UI dialogs. It gives subclasses lifecycle hooks to override, lookups of child
 * nodes by name, and a hit test for whether a screen point is over the dialog. Update brings the
 * dialog to the front each time one of its descendants becomes the newly selected object, but only
 * while IsSetTop is true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RenleNix.UISystem
{
    public abstract class FrameworkBaseDlg : MonoBehaviour
    {
        public bool bDontDeatory = false;
        public bool IsSetTop = true;
        private static bool isFirstLoad = true;

		/// <summary>
		/// Find reads childName as a path relative to this transform, such as "Panel/Title", and
		/// does not search deeper; a missing node gives null, which the class constraint allows.
		/// </summary>
		public T GetUICompoment<T>(string childName) where T : class
		{
			Transform childTs = this.transform.Find(childName);
			if(childTs == null)
				return null;
			return childTs.GetComponent<T>();

		}

        public virtual void Refresh()
        {

        }

        public virtual void OnEnter()
        {

        }

        public virtual void OnExit()
        {

        }

        /// <summary>
        /// Tests the root first and then only its first child. Deeper descendants and later
        /// children are never checked.
        /// </summary>
        public virtual bool IsPointerOverDlg(Vector2 screenPos, Camera camera)
        {
            if (IsPointerOverUINode(transform, screenPos, camera, true, true))
            {
                return true;
            }
            if (transform.childCount > 0)
            {
                Transform trChild = transform.GetChild(0);
                if (trChild != null)
                {
                    return IsPointerOverUINode(trChild, screenPos, camera, true, true);
                }
            }
            return false;
        }

        /// <summary>
        /// Nodes that are not RectTransforms, or are inactive, never count as hits. With
        /// bCheckGraphic off, any active rect that contains the point counts.
        /// </summary>
        protected bool IsPointerOverUINode(Transform uiNode, Vector2 screenPos, Camera camera, bool bCheckGraphic = true, bool bCheckRaycast = true)
        {
            RectTransform rectTransform = uiNode as RectTransform;
            if( rectTransform == null || !rectTransform.gameObject.activeInHierarchy)
            {
                return false;
            }

            if (bCheckGraphic)
            {
                Graphic graphic = uiNode.gameObject.GetComponent<Graphic>();
                if (graphic == null || !graphic.enabled)
                {
                    return false;
                }
                if (bCheckRaycast && !graphic.raycastTarget)
                {
                    return false;
                }
            }

            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPos, camera);
        }

        public virtual void OnPause()
        {

        }

        public virtual void OnResume()
        {

        }

        public virtual void Update()
        {
            if (IsSetTop)
            {
                SetTop();
            }
        }

        /// <summary>
        /// Remembers the last selected object so the sibling order changes once per new selection,
        /// not every frame. Moving to last sibling draws this dialog above its siblings.
        /// </summary>
        private GameObject tempObj;
        public void SetTop()
        {
            if (EventSystem.current)
            {
                GameObject currentObj = EventSystem.current.currentSelectedGameObject;
                if (currentObj == null || tempObj == currentObj)
                {
                    return;
                }

                tempObj = currentObj;
                if (currentObj.transform.IsChildOf(this.transform))
                {
                    this.transform.SetAsLastSibling();
                }
            }
         
           
        }

        //显示当前窗口
        public void Show(bool bShow = true)
        {
            this.gameObject.SetActive(bShow);
        }

        //销毁窗口
        public void DestroySelf()
        {
            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Tries info as a relative path first. Failing that, it scans this transform and its
        /// active descendants in depth-first order and returns the first exact name match.
        /// </summary>
        public virtual Transform GetTransformByInfo(string info)
        {
            if (this.transform == null)
            {
                return null;
            }
            Transform trChild = this.transform.Find(info);
            if (trChild != null)
            {
                return trChild;
            }
            foreach (var child in GetComponentsInChildren<Transform>())
            {
                if (child.name == info)
                {
                    return child;
                }
            }

            return null;
        }
    }
}
