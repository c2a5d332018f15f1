/*
 * Builds a pop-up list of toggles from the children of a Group node and marks the one matching
 * idCurrentAction as on. A clicked toggle's index is reported through onPointerClickEvent, and
 * then the panel hides itself. While active, it also listens for left mouse presses and hides
 * itself when a press lands outside its own hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SylaTec;
using EltaTix.UI.MenuBar.Format;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using EltaTix.UI.PhotoWall;

namespace EltaTix.UI.MenuBar.Format.ImageWall
{
    class UIPanelDown : MonoBehaviour
    {
        [HideInInspector]
        public List<UIItemToggle> _uiItemToggles = new List<UIItemToggle>();

        //返回点击事件
        public UnityAction<int> onPointerClickEvent;

        public static UIPanelDown AddComponentIn(Transform target, int idCurrentAction)
        {
            UIPanelDown uiPanelDown = target.AddComponent<UIPanelDown>();
            uiPanelDown.Init(idCurrentAction);
            return uiPanelDown;
        }

        private void Init(int idCurrentAction)
        {
            // Toggle ids are child indices, so the child order under Group defines the values
            // reported.
            Transform grouTransform = this.transform.FindDeepChild("Group");
            int count = grouTransform.childCount;
            for (int i = 0; i < count; i++)
            {
                UIItemToggle uiItemToggle = UIItemToggle.AddComponentIn(grouTransform.GetChild(i), i);
                uiItemToggle.onPointerClickEvent += OnToggleItemClick;
                uiItemToggle.Turn(i == idCurrentAction);
                _uiItemToggles.Add(uiItemToggle);
            }
        }
        /// <summary>
        /// Registering on enable and removing on disable means outside clicks are handled only
        /// while the panel is shown.
        /// </summary>
        void OnEnable()
        {
            PriviZo.InputEvent.MouseManager.Instance.AddMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Left, OnMouseClick);
        }

        void OnDisable()
        {
            PriviZo.InputEvent.MouseManager.Instance.RemoveMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Left, OnMouseClick);
        }

        void OnMouseClick(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
        {
            // IsChildOf is also true for the panel itself; a press with no target counts as
            // outside.
            if (eventinfo.objTarget == null || !eventinfo.objTarget.transform.IsChildOf(transform))
            {
                CloseSelf();
            }
        }

        //点击子项
        void OnToggleItemClick(int toggleId)
        {
            // onPointerClickEvent is invoked without a null check, so a subscriber must be
            // attached before any toggle is clicked.
            onPointerClickEvent(toggleId);
            CloseSelf();
        }

        void CloseSelf()
        {
            this.gameObject.SetActive(false);
        }
    }
}
