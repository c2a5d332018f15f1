// Stands in for Unity's UnityEngine.UI.Selectable: the base of the interactive controls; tracks hover, press and selection, honours canvas groups, and applies its transition.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        private bool m_Interactable = true;

        [System.NonSerialized]
        private bool isPointerInside;

        [System.NonSerialized]
        private bool isPointerDown;

        [System.NonSerialized]
        private bool hasSelection;

        /// <summary>
        /// Unity's setters for navigation, transition, colors, spriteState and targetGraphic redraw
        /// the current state when the value changes. These auto-properties and the targetGraphic
        /// setter below do not, so a change shows only at the next state change.
        /// </summary>
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;

        public Transition transition { get; set; } = Transition.ColorTint;

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public SpriteState spriteState { get; set; }

        private Graphic m_TargetGraphic;
        private bool m_TargetGraphicGiven;

        /// <summary>Unless given, the Graphic on the same object, as the editor sets it when the control is added to a prefab.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (!m_TargetGraphicGiven && (object)gameObject != null && (m_TargetGraphic = GetComponent<Graphic>()) != null)
                {
                    m_TargetGraphicGiven = true;
                }
                return m_TargetGraphic;
            }
            set
            {
                m_TargetGraphic = value;
                m_TargetGraphicGiven = true;
            }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        /// <summary>Turning it off drops the selection and shows the disabled state.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                {
                    return;
                }
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                OnSetProperty();
            }
        }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable())
                {
                    return SelectionState.Disabled;
                }
                if (isPointerDown)
                {
                    return SelectionState.Pressed;
                }
                if (hasSelection)
                {
                    return SelectionState.Selected;
                }
                return isPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            }
        }

        /// <summary>Interactable, and no CanvasGroup above (up to one that ignores its parents) forbids it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                    if (group.enabled && group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        protected override void Awake()
        {
            if (targetGraphic == null)
            {
                m_TargetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                hasSelection = true;
            }
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            // Unity clears the state here by setting the swap sprite to null. This call instead
            // does nothing when the object itself is going inactive, and gives a sprite-swapping
            // control that is not interactable its disabled sprite.
            DoStateTransition(currentSelectionState, true);
            base.OnDisable();
        }

        private void OnSetProperty()
        {
            DoStateTransition(currentSelectionState, false);
        }

        /// <summary>Shows the state: a sprite swap sets the image's override sprite; tints and animations are drawing only.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Unity tints the target graphic for ColorTint and fires an animator trigger for
            // Animation; this stub returns for both.
            if (!gameObject.activeInHierarchy || transition != Transition.SpriteSwap || image == null)
            {
                return;
            }
            Sprite sprite = null;
            switch (state)
            {
                case SelectionState.Highlighted:
                    sprite = spriteState.highlightedSprite;
                    break;
                case SelectionState.Pressed:
                    sprite = spriteState.pressedSprite;
                    break;
                case SelectionState.Selected:
                    sprite = spriteState.selectedSprite;
                    break;
                case SelectionState.Disabled:
                    sprite = spriteState.disabledSprite;
                    break;
            }
            image.overrideSprite = sprite;
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (IsActive() && IsInteractable())
            {
                DoStateTransition(currentSelectionState, false);
            }
        }

        public Selectable FindSelectableOnUp()
        {
            if (navigation.mode == Navigation.Mode.Explicit)
            {
                return navigation.selectOnUp;
            }
            return (navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        }

        public Selectable FindSelectableOnDown()
        {
            if (navigation.mode == Navigation.Mode.Explicit)
            {
                return navigation.selectOnDown;
            }
            return (navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
        }

        /// <summary>The interactable selectable most nearly along dir from this one (the nearest counts most).</summary>
        private Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // Unity measures from where dir leaves this control's rect to the centre of each
            // candidate's rect. This stub uses the transforms' positions, so controls with
            // off-centre pivots can rank differently.
            Vector3 from = transform.position;
            float maxScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (Selectable candidate in s_Selectables)
            {
                if (candidate == this || !candidate.IsInteractable() || candidate.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                Vector3 vec = candidate.transform.position - from;
                float dot = Vector3.Dot(dir, vec);
                if (dot <= 0.0f)
                {
                    continue;
                }
                float score = dot / vec.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    best = candidate;
                }
            }
            return best;
        }

        /// <summary>A left press selects the object (when it navigates) and shows the pressed state.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
