/*
 * Gives every active Button under a panel, the panel itself included, a UIButtonTextColor
 * component that colors the button's label with the normal, highlighted and pressed colors passed
 * in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RallaTor.Scripts.Core
{
    public class ButtonTextColorSetter
    {
        public static void LinkAllButtonTextColor(GameObject Panel, Color nomalColor, Color highLightColor,
            Color pressColor)
        {
            Button[] buttons = Panel.GetComponentsInChildren<Button>();
            for (int i = 0; i < buttons.Length; i++)
            {
                SetTextColor(buttons[i].gameObject, nomalColor, highLightColor, pressColor);
            }
        }

        private static void SetTextColor(GameObject button, Color nomalColor, Color highLightColor, Color pressColor)
        {
            // AddComponent always adds a new component, so running this twice on one button leaves
            // two setters on it.
            UIButtonTextColor setter = button.AddComponent<UIButtonTextColor>();
            Text text = button.GetComponentInChildren<Text>();
            setter.text = text;
            setter.NormalColor = nomalColor;
            setter.HighlightedColor = highLightColor;
            setter.PressedColor = pressColor;
        }
    }
}
