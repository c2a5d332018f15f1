/*
 * Drives several Graphics from one state, in the same way as Selectable. Each pointer or selection
 * callback updates the private flags isPointerInside, isPointerDown and hasSelection.
 * UpdateSelectionState turns these flags into Normal, Highlighted or Pressed, and
 * InternalEvaluateAndTransitionToSelectionState swaps in Disabled when a Selectable on the same
 * object is not interactable. DoStateTransition then takes, for that state, one color from each
 * ColorBlock and one sprite from each SpriteState, applies them by index to m_targetGraphic, and
 * raises onStateTransition. Element i of m_Colors or m_SpriteState therefore belongs to graphic i.
 * Only the left button counts as a press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 可交互UI控件多状态基类
    /// </summary>
    public class MultiSelectBehaviour : UIBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField]
        [FormerlySerializedAs("onStateTransition")]
        private MultiSelectBehaviour.OnStateTransition m_onStateTransition = new MultiSelectBehaviour.OnStateTransition();

        /// <summary>
        /// Chooses which list DoStateTransition applies: colors, sprites, or for None nothing.
        /// onStateTransition fires in every case.
        /// </summary>
        [SerializeField]
        private MultiSelectBehaviour.Transition m_Transition = MultiSelectBehaviour.Transition.ColorTint;
        //添加组件的物体列表
        [SerializeField]
        private Graphic[] m_targetGraphic;
        //定义的几种颜色
        [SerializeField]
        private ColorBlock[] m_Colors;
        //定义的几种Sprite
        [SerializeField]
        private SpriteState[] m_SpriteState;

        //当前按钮显示的状态
        private SelectionState m_CurrentSelectionState;

        public MultiSelectBehaviour.OnStateTransition onStateTransition
        {
            set
            {
                this.m_onStateTransition = value;
            }
            get
            {
                return this.m_onStateTransition;
            }
        }

        [CanExport]
        public Transition mTransition { get { return m_Transition; } }

        public Transition GetTransition()
        {
            return m_Transition;
        }

        [CanExport]
        public Graphic[] mTargetGraphic { get { return m_targetGraphic; } }

        [CanExport]
        public ColorBlock[] mColors { get { return m_Colors; } }

        [CanExport]
        public SpriteState[] mSpriteState { get { return m_SpriteState; } }

        public SpriteState[] GetSpriteState()
        {
            return m_SpriteState;
        }

        private bool isPointerInside
        {
            get;
            set;
        }

        private bool isPointerDown
        {
            get;
            set;
        }

        private bool hasSelection
        {
            get;
            set;
        }

        /// <summary>
        /// Applies the Normal look as soon as the object loads, before there is any pointer state.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            DoStateTransition(SelectionState.Normal, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Pointer flags are not read here; only a current selection can make the enabled state
            // Highlighted.
            SelectionState state = SelectionState.Normal;

            if (this.hasSelection)
                state = SelectionState.Highlighted;

            m_CurrentSelectionState = state;
            InternalEvaluateAndTransitionToSelectionState(true);
        }

        protected override void OnDisable()
        {
            // All flags are reset, so a control disabled mid-press does not come back stuck in
            // Pressed.
            InstantClearState();
            base.OnDisable();
        }

        protected virtual void InstantClearState()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            DoStateTransition(SelectionState.Normal, false);
        }
        
        protected void UpdateSelectionState(BaseEventData eventData)
        {
            // Pressed takes priority over Highlighted; IsHighlighted also returns false while
            // pressed.
            if (IsPressed())
            {
                m_CurrentSelectionState = SelectionState.Pressed;
                return;
            }
            if (IsHighlighted(eventData))
                m_CurrentSelectionState = SelectionState.Highlighted;
            else
                m_CurrentSelectionState = SelectionState.Normal;
        }

        /// <summary>
        /// 刷新状态
        /// </summary>
        public void RefreshSelectionState()
        {
            // Applies the stored state again at once and checks IsInteractable again, without
            // using any pointer data.
            InternalEvaluateAndTransitionToSelectionState(true);
        }

        /// <summary>
        /// 变更当前显示状态,执行渐变操作
        /// </summary>
        /// <param name="instant"></param>
        private void InternalEvaluateAndTransitionToSelectionState(bool instant)
        {
            SelectionState state = m_CurrentSelectionState;
            // Disabled is only substituted for display. m_CurrentSelectionState keeps the
            // underlying state, so once the control is interactable again, a refresh restores that
            // state.
            if (IsActive() && !IsInteractable())
                state = SelectionState.Disabled;
            DoStateTransition(state, instant);
        }

        /// <summary>
        /// 变更当前显示状态,执行渐变操作
        /// </summary>
        /// <param name="state"></param>
        /// <param name="instant"></param>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            List<Color> tintColor = new List<Color>();
            List<Sprite> transitionSprite = new List<Sprite>();
            // With two ColorBlocks and the state Pressed, tintColor becomes the pressedColor of
            // the first block followed by that of the second; the sprite list is built the same
            // way.
            switch (state)
            {
                case SelectionState.Normal:
                    for (int i = 0; i < m_Colors.Length; i++)
                    {
                        tintColor.Add(m_Colors[i].normalColor);
                    }
                    for (int i = 0; i < m_SpriteState.Length; i++)
                    {
                        transitionSprite.Add(m_SpriteState[i].normalSprite);
                    }
                    break;
                case SelectionState.Highlighted:
                    for (int i = 0; i < m_Colors.Length; i++)
                    {
                        tintColor.Add(m_Colors[i].highlightedColor);
                    }
                    for (int i = 0; i < m_SpriteState.Length; i++)
                    {
                        transitionSprite.Add(m_SpriteState[i].highlightedSprite);
                    }
                    break;
                case SelectionState.Pressed:
                    for (int i = 0; i < m_Colors.Length; i++)
                    {
                        tintColor.Add(m_Colors[i].pressedColor);
                    }
                    for (int i = 0; i < m_SpriteState.Length; i++)
                    {
                        transitionSprite.Add(m_SpriteState[i].pressedSprite);
                    }
                    break;
                case SelectionState.Disabled:
                    for (int i = 0; i < m_Colors.Length; i++)
                    {
                        tintColor.Add(m_Colors[i].disabledColor);
                    }
                    for (int i = 0; i < m_SpriteState.Length; i++)
                    {
                        transitionSprite.Add(m_SpriteState[i].disabledSprite);
                    }
                    break;
            }
            // Graphics change only when the object is active in the hierarchy, but the event is
            // raised anyway, so listeners also see the Normal state sent from Awake and OnDisable.
            if (gameObject.activeInHierarchy)
            {
                switch (m_Transition)
                {
                    case Transition.ColorTint:
                        DoColor(tintColor);
                        break;
                    case Transition.SpriteSwap:
                        DoSpriteSwap(transitionSprite);
                        break;
                }
            }
            m_onStateTransition.Invoke(state);
        }

        /// <summary>
        /// 执行颜色渐变
        /// </summary>
        /// <param name="tintColor"></param>
        private void DoColor(List<Color> tintColor)
        {
            // With three graphics and two colors, graphics 0 and 1 are tinted and graphic 2 keeps
            // its color; a null graphic is skipped but keeps its index.
            for (int i = 0; i < m_targetGraphic.Length; i++)
            {
                if (i >= tintColor.Count)
                {
                    break;
                }
                if (m_targetGraphic[i] != null)
                {
                    m_targetGraphic[i].color = tintColor[i];
                }
            }
        }

        /// <summary>
        /// 执行Sprite渐变
        /// </summary>
        /// <param name="transitionSprite"></param>
        private void DoSpriteSwap(List<Sprite> transitionSprite)
        {
            // overrideSprite is set rather than sprite, so a null entry lets the Image show its
            // own sprite again.
            for (int i = 0; i < m_targetGraphic.Length; i++)
            {
                if (i >= transitionSprite.Count)
                {
                    break;
                }
                if (m_targetGraphic[i] != null)
                {
                    (m_targetGraphic[i] as Image).overrideSprite = transitionSprite[i];
                }
            }
        }

        /// <summary>
        /// 判断是否可交互
        /// </summary>
        /// <returns></returns>
        public virtual bool IsInteractable()
        {
            // With no Selectable on the object, the control counts as interactable.
            Selectable selectable = this.GetComponent<Selectable>();
            return selectable == null || selectable.interactable;
        }

        /// <summary>
        /// 判断是否按下
        /// </summary>
        /// <returns></returns>
        protected bool IsPressed()
        {
            if (!IsActive())
                return false;
            return isPointerInside && isPointerDown;
        }

        /// <summary>
        /// 判断是否高亮
        /// </summary>
        /// <param name="eventData"></param>
        /// <returns></returns>
        protected bool IsHighlighted(BaseEventData eventData)
        {
            if (!IsActive())
                return false;
            if (IsPressed())
                return false;
            bool flag = this.hasSelection;
            if (eventData is PointerEventData)
            {
                PointerEventData pointerEventData = eventData as PointerEventData;
                // Highlight comes from three cases. The first is a press that started here and was
                // dragged outside while this object still holds the press. The second is the
                // pointer inside, no button held, and this object as press target. The third is
                // the pointer inside, no button held, and no press target. The pointer inside
                // while another object holds the press does not highlight.
                flag |= ((this.isPointerDown && !this.isPointerInside && pointerEventData.pointerPress == base.gameObject) || (!this.isPointerDown && this.isPointerInside && pointerEventData.pointerPress == base.gameObject) || (!this.isPointerDown && this.isPointerInside && pointerEventData.pointerPress == null));
            }
            else
            {
                // For events that are not pointer events, such as select and deselect, being
                // inside is the only other test besides selection.
                flag |= this.isPointerInside;
            }
            return flag;
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            this.isPointerInside = true;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            this.isPointerInside = false;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        /// <summary>
        /// 按下鼠标左键
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Other buttons change neither isPointerDown nor the shown state.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            this.isPointerDown = true;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        /// <summary>
        /// 抬起鼠标左键
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            this.isPointerDown = false;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        /// <summary>
        /// 获取选择
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSelect(BaseEventData eventData)
        {
            this.hasSelection = true;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        /// <summary>
        /// 取消选择
        /// </summary>
        /// <param name="eventData"></param>
        public void OnDeselect(BaseEventData eventData)
        {
            this.hasSelection = false;
            EvaluateAndTransitionToSelectionState(eventData);
        }

        /// <summary>
        /// 评估当前状态
        /// </summary>
        /// <param name="eventData"></param>
        private void EvaluateAndTransitionToSelectionState(BaseEventData eventData)
        {
            // The caller has already updated the flags, so an inactive component keeps them but
            // changes no visuals.
            if (!IsActive())
                return;
            UpdateSelectionState(eventData);
            // Transitions from events pass instant as false; enable and refresh pass true.
            InternalEvaluateAndTransitionToSelectionState(false);
        }

        [Serializable]
        public class OnStateTransition : UnityEvent<SelectionState> { }
        public enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled
        }
        [Serializable]
        public struct SpriteState
        {
            public Sprite normalSprite;
            public Sprite highlightedSprite;
            public Sprite pressedSprite;
            public Sprite disabledSprite;
        }
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap
        }
    }

}
