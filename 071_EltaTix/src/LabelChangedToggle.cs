/*
 * A Toggle subclass that recolours an assigned array of Text labels to follow the toggle's state,
 * using four colours supplied through SetLabelColor. Init holds the central rule: a
 * non-interactable toggle shows the disabled colour, and an interactable one shows the pressed
 * colour when on and the normal colour when off. Init runs on Start, on enable, on every value
 * change through the listener added in OnEnable, on a transition to Normal and after new colours
 * are set. Pointer enter, exit and click handlers layer hover and pressed colours over that rule,
 * and disabling the component greys the labels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    internal class LabelChangedToggle : Toggle
    {
        /// <summary>
        /// Private selector for the four colour fields; GetColor maps each member to the field of
        /// the same name, and the integer codes 0 to 3 of SetCurrentColor follow this declaration
        /// order.
        /// </summary>
        private enum LabelStateColor
        {
            NormalColor,
            HoverColor,
            PressedColor,
            DisabledColor
        }

        /// <summary>
        /// Labels to recolour; the array may be null or contain null entries, and every loop in
        /// this class skips both.
        /// </summary>
        private Text[] _label;

        /// <summary>
        /// Until SetLabelColor runs, all four fields hold the default Color32 with every channel
        /// zero, so labels painted before then become fully transparent black.
        /// </summary>
        private Color32 NormalColor;
        private Color32 HoverColor;
        private Color32 PressedColor;
        private Color32 DisabledColor;

        /// <summary>
        /// Init is repeated here because OnEnable runs before Start, so labels assigned between the
        /// two are still coloured before the first frame.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            Init();
        }

        /// <summary>
        /// Stores the array reference as given; assigning it recolours nothing until the next
        /// pointer event, state transition, value change or Init call.
        /// </summary>
        public Text[] Label
        {
            get { return _label;}
            set { _label = value; }
        }

        /// <summary>
        /// base.OnPointerClick may flip isOn (it ignores non-left buttons and inactive or
        /// non-interactable toggles); a change fires onValueChanged, which runs Init through the
        /// listener. The branch is then chosen from the flipped isOn, and either branch overwrites
        /// the result of Init with the pressed colour, or the disabled colour when not
        /// interactable.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            if (isOn)
            {
                OnPointerClickToggleIsOn();
            }
            else
            {
                OnPointerClickToggleIsntOn();
            }
        }

        /// <summary>
        /// Entering shows the hover colour whether the toggle is on or off, or the disabled colour
        /// when not interactable; the Highlighted transition raised by the base call leaves labels
        /// untouched, so this colour stays.
        /// </summary>
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            if (isOn)
            {
                OnPointerEnterToggleIsOn();
            }
            else
            {
                OnPointerEnterToggleIsntOn();
            }
        }

        /// <summary>
        /// Leaving returns the labels to what Init would show: pressed colour when on, normal
        /// colour when off, disabled colour when not interactable.
        /// </summary>
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            if (isOn)
            {
                OnPointerExitWhenToggleIsOn();
            }
            else
            {
                OnPointerExitWhenToggleIsntOn();
            }
        }

        /// <summary>
        /// Gives the same colours as OnPointerClickToggleIsntOn, so on a click only interactable
        /// decides the result, not isOn.
        /// </summary>
        private void OnPointerClickToggleIsOn()
        {
            if (!interactable)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
            else
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.PressedColor);
                        }
                    }
                }
            }
        }
        
        private void OnPointerClickToggleIsntOn()
        {
            if (!interactable)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
            else
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.PressedColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps an on toggle in the pressed colour after the pointer leaves, matching the choice
        /// Init makes for isOn.
        /// </summary>
        private void OnPointerExitWhenToggleIsOn()
        {
            if (!interactable)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
            else
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.PressedColor);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The only exit path that restores the normal colour, since an off toggle is not shown as
        /// pressed once the pointer leaves.
        /// </summary>
        private void OnPointerExitWhenToggleIsntOn()
        {
            if (!interactable)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
            else
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.NormalColor);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Hover takes precedence over the pressed colour of the on state while the pointer is over
        /// the toggle.
        /// </summary>
        private void OnPointerEnterToggleIsOn()
        {
            if (!interactable)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
            else
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.HoverColor);
                        }
                    }
                }
            }
        }
        
        private void OnPointerEnterToggleIsntOn()
        {
            if (!interactable)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
            else
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.HoverColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Disabled state greys the labels and the Normal state restores them through Init;
        /// the other states are left to the pointer handlers.
        /// </summary>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            base.DoStateTransition(state, instant);
            if (state == SelectionState.Disabled)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
            else if (state == SelectionState.Normal)
            {
                // Init rather than the normal colour directly, so an on toggle returning to Normal
                // keeps the pressed colour.
                Init();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Removing here pairs with the AddListener in OnEnable, so re-enabling the component
            // never registers OnToggleValueChanged twice.
            onValueChanged.RemoveListener(OnToggleValueChanged);
            // Labels are greyed whether or not the toggle is interactable; the Init call in
            // OnEnable restores the proper colour when the component is enabled again.
            if (Label != null)
            {
                for (var i = 0; i < Label.Length; i++)
                {
                    if (Label[i] != null)
                    {
                        Label[i].color = GetColor(LabelStateColor.DisabledColor);
                    }
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            onValueChanged.AddListener(OnToggleValueChanged);
            Init();
        }

        /// <summary>
        /// The value argument is ignored because Init reads isOn itself, so changes made through
        /// the notifying isOn setter recolour the labels as well.
        /// </summary>
        private void OnToggleValueChanged(bool value)
        {
            Init();
        }

        /// <summary>
        /// Stores all four colours at once and repaints immediately through Init, so the labels do
        /// not keep colours from the previous set.
        /// </summary>
        public void SetLabelColor(Color32 normalColor, Color32 hoverColor, Color32 pressedColor, Color32 disableColor)
        {
            NormalColor = normalColor;
            HoverColor = hoverColor;
            PressedColor = pressedColor;
            DisabledColor = disableColor;
            Init();
        }

        /// <summary>
        /// Forces a colour regardless of isOn or interactable; codes follow LabelStateColor order,
        /// so 2 paints PressedColor, and a value outside 0 to 3 leaves every label unchanged. The
        /// next pointer event, transition or value change paints over it.
        /// </summary>
        public void SetCurrentColor(int colorType)
        {
            if (Label != null)
            {
                for (var i = 0; i < Label.Length; i++)
                {
                    if (Label[i] != null)
                    {
                        switch (colorType)
                        {
                            case 0:
                                Label[i].color = GetColor(LabelStateColor.NormalColor);
                                break;
                            case 1:
                                Label[i].color = GetColor(LabelStateColor.HoverColor);
                                break;
                            case 2:
                                Label[i].color = GetColor(LabelStateColor.PressedColor);
                                break;
                            case 3:
                                Label[i].color = GetColor(LabelStateColor.DisabledColor);
                                break;
                        }
                       
                    }
                }
            }
        }

        /// <summary>
        /// The final return is reached only for a LabelStateColor value outside the four named
        /// members, which falls back to the normal colour.
        /// </summary>
        private Color32 GetColor(LabelStateColor labelState)
        {
            switch (labelState)
            {
                case LabelStateColor.NormalColor:
                    return NormalColor;
                case LabelStateColor.HoverColor:
                    return HoverColor;
                case LabelStateColor.PressedColor:
                    return PressedColor;
                case LabelStateColor.DisabledColor:
                    return DisabledColor;
            }
            return NormalColor;
        }
        /// <summary>
        /// Worked cases: interactable with isOn true gives PressedColor, interactable with isOn
        /// false gives NormalColor, and interactable false gives DisabledColor whatever isOn is.
        /// </summary>
        private void Init()
        {
            if (interactable)
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            if (isOn)
                            {
                                Label[i].color = GetColor(LabelStateColor.PressedColor);
                            }
                            else
                            {
                                Label[i].color = GetColor(LabelStateColor.NormalColor);
                            }
                        }
                    }
                }
            }
            else
            {
                if (Label != null)
                {
                    for (var i = 0; i < Label.Length; i++)
                    {
                        if (Label[i] != null)
                        {
                            Label[i].color = GetColor(LabelStateColor.DisabledColor);
                        }
                    }
                }
            }
        }
    }
}
