/*
 * Drives one category toggle in a filter list: SetData fills its label from a TransitionGroup, or
 * from a localized "all" text when the group is null, and a selected toggle reports its group
 * through onSelect. Awake wires the toggle before any data is set. The Toggle's ColorBlock is
 * rewritten on every state change, so a selected item keeps its pressed color.
 */
using MultiLanguage;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [RequireComponent(typeof(Toggle))]
    internal class ClassifyItem : MonoBehaviour
    {
        private Toggle _toggle;

        private Text _txt;

        // 定义标签选择时候的回调
        public Action<TransitionGroup> onSelect;

        //标签数据
        private TransitionGroup _group = null;

        public TransitionGroup GroupData
        {
            get { return _group;}
        }

        private void Awake()
        {
            // Requires a child named "Label" carrying a Text; without it Awake throws before the
            // toggle is wired.
            _txt = transform.Find("Label").GetComponent<Text>();
            _toggle = GetComponent<Toggle>();

            _toggle.onValueChanged.AddListener(OnToggleValueChange);
            // The listener is added first, so forcing the toggle off also applies the unselected
            // colors.
            _toggle.isOn = false;
        }

        public void SetData(TransitionGroup group)
        {
            _group = group;
            if (_group == null)
            {
                string txt = string.Empty;
                if (MultiLanguageManager.Instance.TryGetStringByID("Transition_All", out txt) && !string.IsNullOrEmpty(txt))
                {
                    _txt.text = txt;
                }
                else
                    _txt.text = "全部";
            }
            else
            {
                string txt = string.Empty;
                if (MultiLanguageManager.Instance.TryGetStringByID(group.GroupLanguageKey, out txt) && !string.IsNullOrEmpty(txt))
                {
                    // Long localized names are cut to fit: an 8-character name keeps its first 6
                    // characters plus "...", giving 9; names of 7 or fewer are shown whole.
                    if (txt.Length > 7)
                    {
                        txt = txt.Remove(6);
                        txt += "...";
                    }
                    _txt.text = txt;
                }
                else
                    _txt.text = group.GroupName;
            }
            
        }

        public void SelectThis()
        {
            // Toggle only raises onValueChanged when the value changes, so calling this on an item
            // that is already on does not fire onSelect again.
            _toggle.isOn = true;
        }

        private void OnToggleValueChange(bool value)
        {
            if (value)
            {
                ColorBlock colorBlock = _toggle.colors;
                colorBlock.highlightedColor = colorBlock.pressedColor;
                colorBlock.normalColor = colorBlock.pressedColor;
                _toggle.colors = colorBlock;
                // Fires only when the toggle turns on, and passes null for the "all" item.
                onSelect?.Invoke(_group);
            }
            else
            {
                ColorBlock colorBlock = _toggle.colors;
                // Unselected state: normal color RGB 204,204,204 and highlight RGB 255,220,115.
                colorBlock.normalColor = new Color32(204,204,204,255);
                colorBlock.highlightedColor = new Color32(255,220,115,255);
                _toggle.colors = colorBlock;
            }
        }
    }
}
