/*
 * Drives one selectable type entry inside a toggle group. Awake binds the toggle, icon and label
 * from the object's children, and then InitData stores the title and type, shows the starting icon
 * and joins the group. InitData also registers a listener that swaps the icon and label colour on
 * every toggle change and passes only selections on to the caller. Setting isOn after the listener
 * is attached means a state change at that point already reaches the listener and the callback.
 */
using ND3DPPTCommon.Extension;
using EltaTix.VoiceControl.DataModel;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.VoiceControl
{
    public class VoiceConfigTypeItem : MonoBehaviour
    {
        [TransformBindAttribute("", typeof(Toggle))]
        private Toggle _toggle;
        [TransformBindAttribute("icon", typeof(RawImage))]
        private RawImage _icon;
        [TransformBindAttribute("Label", typeof(Text))]
        private Text _label;
        private string _title;
        private VoiceConfigType _type;

        private void Awake()
        {
            // Must run before InitData, which reads all three bound fields.
            this.AutoSetField(this.transform);
        }

        public void InitData(string title, VoiceConfigType type, ToggleGroup parentGroup, bool isDefaultSelect, Action<string, VoiceConfigType> onValueChange)
        {
            _title = title;
            _type = type;
            // The suffix picks which icon variant shows before any toggle event, e.g. type 2
            // selected by default loads typeicon_2_press.png.
            string state = isDefaultSelect ? "press" : "normal";
            Sprite sprite = VoiceSettingProxy.LoadAsset<Sprite>($"typeicon_{(int)_type}_{state}.png");
            _icon.texture = sprite.texture;
            _label.text = _title;
            _toggle.group = parentGroup;
            _toggle.onValueChanged.AddListener(isOn =>
            {
                if(isOn)
                {
                    //修改图片
                    Sprite pressSprite = VoiceSettingProxy.LoadAsset<Sprite>($"typeicon_{(int)_type}_press");
                    _icon.texture = pressSprite.texture;
                    _label.color = new Color(0.97f, 0.73f, 0.26f);
                    // Only switching on is reported, so within a group the caller hears one call
                    // per change of choice and nothing for the item being switched off.
                    onValueChange?.Invoke(_title, _type);
                }
                else
                {
                    Sprite normalSprite = VoiceSettingProxy.LoadAsset<Sprite>($"typeicon_{(int)_type}_normal");
                    _icon.texture = normalSprite.texture;
                    _label.color = new Color(0.90f, 0.969f, 1f);
                }
            });
            _toggle.isOn = isDefaultSelect;
        }

    }
}
