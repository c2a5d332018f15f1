/*
 * Builds the bottom menu bar that switches between the four tab views. OnEnter finds four named
 * child toggles and binds each one to a listener. When a toggle changes, the listener recolours
 * that toggle's label and raises OnToggleChanged with the new state and the toggle's ToggleType.
 * DlgMain subscribes to that event. At the end of OnEnter the Recent toggle is switched on.
 */
using GalroRo;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgdownmenubar.ab")]
    class DlgDownMenuBar : DlgBase
    {
        public enum ToggleType
        {
            Recent,
            Share,
            Effect,
            Personal,
        }
        public event Action<bool,ToggleType> OnToggleChanged;
        /// <summary>
        /// The grey label colour for a toggle that is off; the blue colour below is used while a
        /// toggle is on.
        /// </summary>
        private readonly Color normalColor = new Color32(130, 130, 130, 255);
        private readonly Color activeFontColor = new Color32(36, 179, 238, 255);

        protected override void OnEnter()
        {
            base.OnEnter();
            var trs = this.transform;
            var recentTog = trs.Find("RecentTog").GetComponent<Toggle>();
            var shareTog = trs.Find("ShareTog").GetComponent<Toggle>();
            var effectTog = trs.Find("EffectTog").GetComponent<Toggle>();
            var personalTog = trs.Find("PersonalTog").GetComponent<Toggle>();
            this.BindPanel(recentTog, ToggleType.Recent);
            this.BindPanel(shareTog, ToggleType.Share);
            this.BindPanel(effectTog, ToggleType.Effect);
            this.BindPanel(personalTog, ToggleType.Personal);
            // Unity raises onValueChanged only when the value actually changes, so this call
            // recolours the Recent label only if Recent was not already on.
            recentTog.isOn = true;
        }

        private void BindPanel(Toggle toggle, ToggleType toggleType)
        {
            // Unity's bool conversion is false for a missing or destroyed component, so such a
            // toggle gets no listener.
            if (!toggle) return;
            var label = toggle.transform.Find("Label").GetComponent<Text>();
            // The closure captures this call's label and toggleType, so each toggle reports its
            // own type.
            toggle.onValueChanged.AddListener(arg0 =>
            {
                if (arg0)
                {
                    label.color = activeFontColor;
                    OnToggleChanged?.Invoke(true, toggleType);
                }
                else
                {
                    label.color = normalColor;
                    OnToggleChanged?.Invoke(false, toggleType);
                }
            });
        }
    }
}
