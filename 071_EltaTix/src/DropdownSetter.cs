/*
 * Mirrors an integer selection onto a Unity Dropdown and notifies a listener; -1 stands for no
 * selection and blanks the caption text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace EltaTix
{
    internal class DropdownSetter
    {
        public int value = 0;

        public Dropdown dropdown;

        public Action<int> OnValueChangeEvent;

        public void SetValue(int val)
        {
            value = val;
            if (val != -1)
            {
                dropdown.value = val;
            } else
            {
                dropdown.value = -1;
                dropdown.captionText.text = string.Empty;
            }
            
            // The listener receives the requested value, including -1, after the dropdown is
            // updated.
            if (OnValueChangeEvent != null)
            {
                OnValueChangeEvent(val);
            }
        }
    }
}
