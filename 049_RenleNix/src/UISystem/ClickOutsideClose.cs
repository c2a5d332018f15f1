/*
 * Closes the dialog on the same GameObject when a left or right mouse press lands outside a given
 * background rect. Init must run first, because Update does nothing until the rect is set. A press
 * is tested against the rect with the main canvas's world camera. The close is skipped when the
 * selected UI object lies under the rect, or when the dialog reports itself as a click target. If
 * no FrameworkBaseDlg sits on this object, nothing is closed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RenleNix.UISystem
{
    public class ClickOutsideClose : MonoBehaviour
    {
        protected RectTransform m_rtBg;
        protected bool m_bLeftClose;
        protected bool m_bRightClose;

        public void Init(RectTransform rtBg, bool bLeftClickClose = true, bool bRightClickClose = true)
        {
            m_rtBg = rtBg;
            m_bLeftClose = bLeftClickClose;
            m_bRightClose = bRightClickClose;
        }

        void Update()
        {
            ProcessClickClose();
        }

        private void ProcessClickClose()
        {
            if (m_rtBg == null)
            {
                return;
            }

            if ((m_bLeftClose && Input.GetMouseButtonDown(0)) || (m_bRightClose && Input.GetMouseButtonDown(1)))
            {
                // A null world camera, as on screen-space overlay canvases, makes Unity read the
                // point directly in screen space.
                Camera camera = FrameworkUIManager.GetInstance().GetMainCanvas().worldCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(m_rtBg, Input.mousePosition, camera))
                {
                    if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.transform.IsChildOf(m_rtBg))
                    {
                        return;
                    }
                    FrameworkBaseDlg dlg = GetComponent<FrameworkBaseDlg>();
                    if (dlg != null)
                    {
                        IClickTarget target = dlg as IClickTarget;
                        // A dialog that doesn't implement IClickTarget always closes; one that
                        // does closes only when IsClickTarget returns false.
                        if(target == null || (target != null && target.IsClickTarget() == false))
                        {
                            FrameworkUIManager.GetInstance().CloseWnd(dlg.GetType());
                        }
                        
                    }
                }
            }
        }
    }
}
