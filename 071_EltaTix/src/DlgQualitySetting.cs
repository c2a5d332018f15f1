/*
 * Lets the user pick a video recording quality, either as a preset plan (Clearly, Fluency,
 * HighQuality or UserDefined) or as separate resolution, bit-rate and frame-rate choices. OnEnter
 * wires four toggle groups and labels the level toggles with the recorder manager's level lists,
 * then selects the manager's current plan. Choosing a plan fills the three detail groups from that
 * plan's indices. Changing any detail switches the plan to UserDefined and writes the three
 * selected indices to the manager. _codeSetValue silences the handlers while the code itself moves
 * toggles, and the chosen plan type is saved only when Return is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgqualitysetting.ab")]
    public class DlgQualitySetting : DlgModelBase, IModal
    {
        private ToggleGroup _downPlansToggleGroup;
        private ToggleGroup _resolutionToggleGroup;
        private ToggleGroup _kbpsToggleGroup;
        private ToggleGroup _fpsToggleGroup;

        private GameObject _kbpsTips;
        private GameObject _fpsTips;

        /// <summary>
        /// The dialog to return to on Return; its Name also tags every statistic.
        /// </summary>
        public System.Type PreDialog { get; set; }

        /// <summary>
        /// The plan the dialog is showing, which SaveConfig passes to the manager.
        /// </summary>
        private VideoRecorderQualityType _qualityType = VideoRecorderQualityType.Clearly;
        /// <summary>
        /// True while code sets isOn, so the resulting onValueChanged calls do not count as user
        /// choices or send statistics.
        /// </summary>
        private bool _codeSetValue = false;

        protected override void OnEnter()
        {
            base.OnEnter();
            ExtensionMethod.AddComponent<UIMiddleCenterAdapter>(transform.Find("Background"));
            TransformHelper.FindComponent<Button>(transform, "Background/Down/Return", ReturnBack);
            TransformHelper.FindComponent<Button>(transform, "Background/Down/Reset", ResetQuality);

            Transform downData = transform.Find("Background/Down/SelectData/DownDatas");
            _resolutionToggleGroup = TransformHelper.FindComponent<ToggleGroup>(downData, "ResolutionRatio");
            Toggle[] resolutionToggles = _resolutionToggleGroup.GetComponentsInChildren<Toggle>();
            // These lists may be shorter than the toggle arrays or null; InitToggles then leaves
            // the extra labels unchanged.
            List<string> resolutionLevels = VideoRecorderManager.Instance.ResolutionLevels;
            InitToggles(resolutionToggles, resolutionLevels, OnResolutionRatioValueChangedEvent);

            _kbpsToggleGroup = TransformHelper.FindComponent<ToggleGroup>(downData, "Kbps");
            Toggle[] kbpsToggles = _kbpsToggleGroup.GetComponentsInChildren<Toggle>();
            List<string> kbpsLevels = VideoRecorderManager.Instance.BitRateLevels?.Select(i => i.ToString()).ToList();
            InitToggles(kbpsToggles, kbpsLevels, OnKbpsValueChangedEvent);
            _kbpsTips = downData.Find("Kbps/Text/Tips").gameObject;
            MouseHoverTip.AddMouseHoverTip(_kbpsTips,
                SylaTec.MultiLanguageDef.VideoRecord_DlgQualitySetting_MouseTips_Kbps, 
                TextAnchor.MiddleLeft, true);
            // Shows the hover tip after 0.1 seconds of hovering.
            _kbpsTips.GetComponent<MouseHoverTip>().enterWaitShowTime = 0.1f;

            _fpsToggleGroup = TransformHelper.FindComponent<ToggleGroup>(downData, "Fps");
            Toggle[] fpsToggles = _fpsToggleGroup.GetComponentsInChildren<Toggle>();
            List<string> fpsLevels = VideoRecorderManager.Instance.FpsLevels?.Select(i => i.ToString()).ToList();
            InitToggles(fpsToggles, fpsLevels, OnFpsValueChangedEvent);
            _fpsTips = downData.Find("Fps/Text/Tips").gameObject;
            MouseHoverTip.AddMouseHoverTip(_fpsTips,
                SylaTec.MultiLanguageDef.VideoRecord_DlgQualitySetting_MouseTips_Fps, 
                TextAnchor.MiddleLeft, true);
            _fpsTips.GetComponent<MouseHoverTip>().enterWaitShowTime = 0.1f;

            _downPlansToggleGroup = TransformHelper.FindComponent<ToggleGroup>(transform, "Background/Down/PlansList/DownPlans");
            TransformHelper.FindComponent<Toggle>(_downPlansToggleGroup.transform, "Clearly", OnClearlyValueChangedEvent);
            TransformHelper.FindComponent<Toggle>(_downPlansToggleGroup.transform, "Fluency", OnFluencyValueChangedEvent);
            TransformHelper.FindComponent<Toggle>(_downPlansToggleGroup.transform, "HighQuality", OnHighQualityValueChangedEvent);
            TransformHelper.FindComponent<Toggle>(_downPlansToggleGroup.transform, "UserDefined", OnUserDefinedValueChangedEvent);

            // Runs after every group is wired, because SetQualityPlan reads all four groups.
            SetQualityPlan(VideoRecorderManager.Instance.CurrentQualityType);
            RegisterModal();
        }

        /// <summary>
        /// Hooks each toggle to onValueChanged with its position in the array and appends the
        /// matching level in colored brackets to its Label text. For example, level "30" turns a
        /// label "High" into "High&lt;color=#7598B7&gt;(30)&lt;/color&gt;".
        /// </summary>
        private void InitToggles(Toggle[] toggles, List<string> levels, UnityAction<int, bool> onValueChanged)
        {
            if (toggles != null)
            {
                for (int i = 0; i < toggles.Length; i++)
                {
                    Toggle toggle = toggles[i];
                    // A per-iteration copy, so each lambda reports its own index rather than the
                    // final loop value.
                    int ii = i;
                    toggle.onValueChanged.AddListener((ison) =>
                    {
                        onValueChanged?.Invoke(ii, ison);
                    });

                    if(levels != null && i < levels.Count)
                    {
                        Text txtKbps = TransformHelper.FindComponent<Text>(toggle.transform, "Label");
                        txtKbps.text = txtKbps.text + "<color=#7598B7>(" + levels[i] + ")</color>";
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to a user turning a toggle on; the matching off event, and changes the code
        /// makes, are ignored. Indices 0 to 2 map to statistics, and any other index still switches
        /// to UserDefined.
        /// </summary>
        private void OnResolutionRatioValueChangedEvent(int index, bool ison)
        {
            if (true == ison && !_codeSetValue)
            {
                SwitchUserDefined();
                switch (index)
                {
                    case 0:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Resolution_Big,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                    case 1:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Resolution_Middle,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                    case 2:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Resolution_Small,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                }
            }
        }

        private void OnKbpsValueChangedEvent(int index, bool ison)
        {
            if (true == ison && !_codeSetValue)
            {
                SwitchUserDefined();
                switch (index)
                {
                    case 0:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Kbps_High,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                    case 1:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Kbps_Middle,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                    case 2:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Kbps_Low,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                }
            }
        }

        private void OnFpsValueChangedEvent(int index, bool ison)
        {
            if (true == ison && !_codeSetValue)
            {
                SwitchUserDefined();
                switch (index)
                {
                    case 0:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Fps_High,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                    case 1:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Fps_Middle,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                    case 2:
                        StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Quality_Fps_Low,
                            new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
                        break;
                }
            }
        }

        /// <summary>
        /// Marks the toggle for plan 3 inside the _codeSetValue guard, so the UserDefined handler
        /// does not re-run SetQualityPlan and replace the user's detail choice with stored indices.
        /// SetQualityPlan selects that group by (int)type, so this agrees only while UserDefined's
        /// enum value is 3.
        /// </summary>
        private void SwitchUserDefined()
        {
            if (_qualityType != VideoRecorderQualityType.UserDefined)
            {
                _qualityType = VideoRecorderQualityType.UserDefined;
                _codeSetValue = true;
                RefreshToggle(_downPlansToggleGroup.GetComponentsInChildren<Toggle>(), 3);
                _codeSetValue = false;
            }

            // Runs on every user detail change, including when the plan is already UserDefined, so
            // the manager always holds the latest combination.
            RecordUserDefine();
        }

        /// <summary>
        /// Like the other plan handlers, this reloads all detail toggles from the plan's stored
        /// indices.
        /// </summary>
        private void OnClearlyValueChangedEvent(bool ison)
        {
            if (true == ison && !_codeSetValue)
            {
                SetQualityPlan(VideoRecorderQualityType.Clearly);

                StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Plan_Clearly,
                    new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
            }
        }

        private void OnFluencyValueChangedEvent(bool ison)
        {
            if (true == ison && !_codeSetValue)
            {
                SetQualityPlan(VideoRecorderQualityType.Fluency);

                StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Plan_Fluency,
                    new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
            }
        }

        private void OnHighQualityValueChangedEvent(bool ison)
        {
            if (true == ison && !_codeSetValue)
            {
                SetQualityPlan(VideoRecorderQualityType.HighQuality);

                StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Plan_HighQuality,
                    new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
            }
        }

        private void OnUserDefinedValueChangedEvent(bool ison)
        {
            if (true == ison && !_codeSetValue)
            {
                SetQualityPlan(VideoRecorderQualityType.UserDefined);

                StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Plan_UserDefine,
                    new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
            }
        }

        /// <summary>
        /// Selects the plan toggle by the enum's integer value and each detail group by the plan's
        /// stored index, falling back to index 0 when the manager returns no index object. The
        /// whole pass runs with _codeSetValue set, so no detail handler switches the plan to
        /// UserDefined.
        /// </summary>
        private void SetQualityPlan(VideoRecorderQualityType type)
        {
            _codeSetValue = true;
            _qualityType = type;
            VideoRecorderQualityIndex qualityIndex = VideoRecorderManager.Instance.GetQualityIndex(type);

            RefreshToggle(_downPlansToggleGroup.GetComponentsInChildren<Toggle>(), (int)type);
            RefreshToggle(_resolutionToggleGroup.GetComponentsInChildren<Toggle>(), qualityIndex != null ? qualityIndex.ResolutionIndex : 0);
            RefreshToggle(_kbpsToggleGroup.GetComponentsInChildren<Toggle>(), qualityIndex != null ? qualityIndex.BitRateIndex : 0);
            RefreshToggle(_fpsToggleGroup.GetComponentsInChildren<Toggle>(), qualityIndex != null ? qualityIndex.FpsIndex : 0);
            _codeSetValue = false;
        }

        /// <summary>
        /// Only turns the chosen toggle on and leaves turning the others off to the ToggleGroup. An
        /// index outside the array changes nothing.
        /// </summary>
        private void RefreshToggle(Toggle[] toggles, int selectedIndex)
        {
            if (toggles != null)
            {
                for (int i = 0; i < toggles.Length; i++)
                {
                    Toggle toggle = toggles[i];
                    if(i == selectedIndex)
                    {
                        toggle.isOn = true;
                    }
                }
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }

        /// <summary>
        /// Saves before going back, and reuses the previous dialog if it still exists instead of
        /// opening a new one.
        /// </summary>
        private void ReturnBack()
        {
            SaveConfig();

            if(PreDialog != null)
            {
                DlgBase dlg = UIManager.Instance.GetExistDlg(PreDialog);
                if (dlg != null)
                {
                    UIManager.Instance.ShowDlg(dlg, true);
                }
                else
                {
                    UIManager.Instance.Open(PreDialog);
                }
            }

            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Back,
                new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
            CloseSelf();
        }

        /// <summary>
        /// Restores the Clearly plan on screen only; the manager receives it when ReturnBack saves.
        /// </summary>
        private void ResetQuality()
        {
            SetQualityPlan(VideoRecorderQualityType.Clearly);

            StatisticEventImpl.Instance.SendStatisticMap(StatisticEventType.VideoRecord_QualitySetting_Restore,
                new Dictionary<string, string>() { { "Enter", PreDialog?.Name } });
        }

        /// <summary>
        /// Stores only the plan type; custom detail values reach the manager earlier through
        /// RecordUserDefine.
        /// </summary>
        private void SaveConfig()
        {
            VideoRecorderManager.Instance.SetQualityType(_qualityType);
        }

        /// <summary>
        /// Reads the three groups in resolution, bit-rate, frame-rate order, which is the argument
        /// order passed to the manager.
        /// </summary>
        private void RecordUserDefine()
        {
            int resolution = GetSelectedIndex(_resolutionToggleGroup);
            int kbps = GetSelectedIndex(_kbpsToggleGroup);
            int fps = GetSelectedIndex(_fpsToggleGroup);
            VideoRecorderManager.Instance.SetUserDefineSetting(resolution, kbps, fps);
        }

        /// <summary>
        /// Returns 0 when no toggle is on. If several are on, the last one enumerated wins.
        /// </summary>
        private int GetSelectedIndex(ToggleGroup group)
        {
            int index = 0;
            IEnumerable<Toggle> toggles = group.ActiveToggles();
            foreach (var toggle in toggles)
            {
                // Subtracting 1 assumes exactly one non-toggle sibling sits ahead of the toggles
                // under the group. A toggle at sibling index 2 therefore yields 1.
                index = toggle.transform.GetSiblingIndex() - 1;
            }
            return index;
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
