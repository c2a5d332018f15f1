/*
 * Runs the graphics quality panel. Awake finds the panel's controls under the scroll view content
 * and hooks the listeners that stay for the object's lifetime. RefreshToggle copies the live Unity
 * QualitySettings and the QualityManager's CustomQualitySettings into the controls, and
 * ConfirmSettings writes the controls back and persists them with SaveLocal. Until then,
 * brightness is only previewed, and control changes raise OnQualityValueChangedEvent so the owner
 * knows something was edited; Cancel re-applies the saved brightness and re-syncs the controls.
 * Per-option handlers compare each choice with the level implied by
 * HardwareListManager.HardwareLevel and show a DlgQualityAlert once, guarded by flags saved in
 * CustomQualitySettings.
 */
using Autofac;
using DG.Tweening;
using HighlightingSystem;
using SylaTec;
using PriviZo.Statistic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Expects a RestoreButton child and a ScrollView/Viewport/Content tree holding
    /// QualitySetupBlock, BrightnessSetupBlock and FrameRateDynamicSetupBlock; Awake dereferences
    /// most lookups at once, so those nodes must exist in the prefab.
    /// </summary>
    public class UIDlgQualitySetting : MonoBehaviour
    {
        //画面质量窗口
        Toggle _toggleTotalQualityLow;
        /// <summary>
        /// Low, Mid and High are wired twice: SetTotalQuality in Awake for the panel visibility and
        /// statistic, and TotalQualityLow/Mid/High in RefreshToggle for the modified event and the
        /// hardware alerts; Custom only shows the custom panel and raises the modified event.
        /// </summary>
        Toggle _toggleTotalQualityMid;
        Toggle _toggleTotalQualityHigh;
        Toggle _toggleTotalQualityCustom;
        Button _totalQualityInfo;

        /// <summary>
        /// Labels of the three preset toggles; SetTotalQualityToggleText appends the recommended
        /// suffix to the one matching the hardware level.
        /// </summary>
        Text _textTotalQualityLow;
        Text _textTotalQualityMid;
        Text _textTotalQualityHigh;

        /// <summary>
        /// Each group of custom toggles is read by ConfirmSettings as one choice, checked in Low,
        /// Mid, High order, so the first toggle found on wins and a group with none on leaves that
        /// setting unchanged.
        /// </summary>
        Toggle _toggleTextureLow;
        Toggle _toggleTextureMid;
        Toggle _toggleTextureHigh;
        Button _textureInfo;
        Toggle _toggleAALow;
        Toggle _toggleAAMid;
        Toggle _toggleAAHigh;
        Button _aaInfo;
        Toggle _toggleShadowLow;
        Toggle _toggleShadowMid;
        Toggle _toggleShadowHigh;
        Button _shadowInfo;
        Toggle _toggleAOOn;
        Toggle _toggleAOOff;
        Button _aoInfo;

        /// <summary>
        /// Parent of the texture, AA, shadow and AO toggles; shown only while the Custom preset is
        /// selected.
        /// </summary>
        Transform _customSettingsPanel;

        /// <summary>
        /// Slider value 50 stands for brightness 1.0; every conversion in this class divides or
        /// multiplies by 50.
        /// </summary>
        Slider _sliderBrightness;
        Button _btnAddBrightness;
        Button _btnMinusBrightness;
        Text _textBrightness;

        //刷新率设置
        Toggle _normalToggle;
        /// <summary>
        /// Frame rate choices that ConfirmSettings turns into limits of 30, 60 and 120.
        /// </summary>
        Toggle _fluenceToggle;
        Toggle _incredibleToggle;

        /// <summary>
        /// Choices stored by ConfirmSettings as dynamicAA 0, 1 and 2.
        /// </summary>
        Toggle _toggleDynamicOff;
        Toggle _toggleDynamicSmooth;
        Toggle _toggleDynamicPerfomance;

        Button _btnRestore;

        /// <summary>
        /// Optional preview swatch; every use is guarded by a null check because its lookup may
        /// find nothing.
        /// </summary>
        Image _imageBrightness;

        /// <summary>
        /// Invoked with true on each detected edit, whatever the toggle state that caused it, and
        /// only when a subscriber is attached.
        /// </summary>
        public UnityEngine.Events.UnityAction<bool> OnQualityValueChangedEvent;

        /// <summary>
        /// Hold the lambdas that RefreshToggle adds, so its next call can remove exactly those
        /// delegate instances before creating new ones; without the stored references the old
        /// lambdas could not be removed and would pile up.
        /// </summary>
        UnityEngine.Events.UnityAction<bool> _dynamicOffListener;
        UnityEngine.Events.UnityAction<bool> _dynamicSmoothListener;
        UnityEngine.Events.UnityAction<bool> _dynamicPerfomanceListener;
        UnityEngine.Events.UnityAction<bool> _normalListener;
        UnityEngine.Events.UnityAction<bool> _fluenceListener;
        UnityEngine.Events.UnityAction<bool> _incredibleListener;

        float _brightness;
        /// <summary>
        /// Both managers are resolved once in Awake and used by every handler below.
        /// </summary>
        QualityManager _qualityManager;
        HardwareListManager _hardwareList;

        //品质等级
        const int _lowQualityLevel = 0;
        /// <summary>
        /// Unity quality level indices passed to SetQualityLevel and compared with HardwareLevel;
        /// index 4 is the base level for Custom, and indices 1 and 2 have no toggle of their own.
        /// </summary>
        const int _midQualityLevel = 3;
        const int _highQualityLevel = 5;
        const int _customQualityLevel = 4;

        /// <summary>
        /// Last frame rate applied by ConfirmSettings; SetFrameRate compares against it before
        /// raising the modified event.
        /// </summary>
        public int FrameRate = 30;

        /// <summary>
        /// True only while SetToggleTotalQuality assigns toggles, so SetTotalQuality can tell
        /// code-driven selections from user clicks and skip the statistic for the former.
        /// </summary>
        private bool _codeSetTotalQuality = false;

        /// <summary>
        /// Builds the control references and the permanent listeners; RefreshToggle adds the
        /// change-tracking listeners later, once the controls hold their real values.
        /// </summary>
        void Awake()
        {
            // Resolved from the application's Autofac container rather than found in the scene.
            _qualityManager = DependencyInjection.Container.Resolve<QualityManager>();
            _hardwareList = DependencyInjection.Container.Resolve<HardwareListManager>();

            Transform content = transform.Find(@"ScrollView/Viewport/Content");

            //具体设置相关
            Transform tfTotalLow = content.Find(@"QualitySetupBlock/Total/ToggleLow");
            _toggleTotalQualityLow = tfTotalLow?.GetComponent<Toggle>();
            // SetTotalQuality is never removed, so it also runs during RefreshToggle and Restore;
            // the _codeSetTotalQuality flag keeps those runs from logging a statistic.
            _toggleTotalQualityLow.onValueChanged.AddListener(SetTotalQuality);
            Transform tfTotalMid = content.Find(@"QualitySetupBlock/Total/ToggleMid");
            _toggleTotalQualityMid = tfTotalMid?.GetComponent<Toggle>();
            _toggleTotalQualityMid.onValueChanged.AddListener(SetTotalQuality);
            Transform tfTotalHigh = content.Find(@"QualitySetupBlock/Total/ToggleHigh");
            _toggleTotalQualityHigh = tfTotalHigh?.GetComponent<Toggle>();
            _toggleTotalQualityHigh.onValueChanged.AddListener(SetTotalQuality);
            Transform tfCustom = content.Find(@"QualitySetupBlock/Total/ToggleCustom");
            _toggleTotalQualityCustom = tfCustom?.GetComponent<Toggle>();
            _toggleTotalQualityCustom.onValueChanged.AddListener(OnToggleTotalQualityCustom);

            // Each label is the child named Label of its toggle; only these three are kept,
            // because only presets can be marked recommended.
            _textTotalQualityLow = _toggleTotalQualityLow.transform.Find("Label").GetComponent<Text>();
            _textTotalQualityMid = _toggleTotalQualityMid.transform.Find("Label").GetComponent<Text>();
            _textTotalQualityHigh = _toggleTotalQualityHigh.transform.Find("Label").GetComponent<Text>();

            Text labelTotalQuality = content.FindComponent<Text>(@"QualitySetupBlock/Total/Title");
            Text labelTotalQualityText = content.FindComponent<Text>(@"QualitySetupBlock/Total/Title/Text");
            // Fits the title's text to 512 units minus the title's preferred width, keeping its
            // current height; for example a title 180 wide leaves 332 for the text.
            labelTotalQualityText.rectTransform.sizeDelta = new Vector2(512f - labelTotalQuality.preferredWidth, labelTotalQualityText.rectTransform.rect.height);

            Transform totalInfoTf = content.Find(@"QualitySetupBlock/Total/Title/Text/AboutHover");
            _totalQualityInfo = totalInfoTf?.GetComponent<Button>();
            // The info dialog borrows the Background sprites of the Low and High toggles as its
            // low and high comparison pictures; the lookup happens on each click, so the sprites
            // current at click time are used.
            _totalQualityInfo.onClick.AddListener(() =>
            {
                Sprite low = _toggleTotalQualityLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleTotalQualityHigh.transform.Find("Background").GetComponent<Image>().sprite;
                DlgQualityInfo.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_HelpInfo, 
                    SylaTec.MultiLanguageDef.UIDlgQualitySetting_Description,
                    low,
                    high);
            });

            _customSettingsPanel = content.Find(@"QualitySetupBlock/Content");
            Transform tfTextureLow = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleTextureLow");
            _toggleTextureLow = tfTextureLow?.GetComponent<Toggle>();
            Transform tfTextureMid = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleTextureMid");
            _toggleTextureMid = tfTextureMid?.GetComponent<Toggle>();
            Transform tfTextureHigh = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleTextureHigh");
            _toggleTextureHigh = tfTextureHigh?.GetComponent<Toggle>();
            // Hidden until the Custom toggle turns on; RefreshToggle may select Custom and reveal
            // it.
            _customSettingsPanel.gameObject.SetActive(false);

            Transform tfTexInfo = content.Find(@"QualitySetupBlock/Content/CustomSetupBlock/TextTexture/AboutHover");
            _textureInfo = tfTexInfo?.gameObject.GetComponent<Button>();
            _textureInfo.onClick.AddListener(() =>
            {
                Sprite low = _toggleTextureLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleTextureHigh.transform.Find("Background").GetComponent<Image>().sprite;

                DlgQualityInfo.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_HelpInfo,
                    SylaTec.MultiLanguageDef.UIDlgQualitySetting_Material_Description,
                    low, high);
            });

            Transform tfAALow = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleAALow");
            _toggleAALow = tfAALow?.GetComponent<Toggle>();
            Transform tfAAMid = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleAAMid");
            _toggleAAMid = tfAAMid?.GetComponent<Toggle>();
            Transform tfAAHigh = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleAAHigh");
            _toggleAAHigh = tfAAHigh?.GetComponent<Toggle>();

            Transform tfAAInfo = content.Find(@"QualitySetupBlock/Content/CustomSetupBlock/TextAA/AboutHover");
            _aaInfo = tfAAInfo?.gameObject.GetComponent<Button>();
            // Same help-dialog pattern as the other info buttons, pairing the AA description with
            // the AALow and AAHigh sprites.
            _aaInfo.onClick.AddListener(() =>
            {
                Sprite low = _toggleAALow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleAAHigh.transform.Find("Background").GetComponent<Image>().sprite;

                DlgQualityInfo.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_HelpInfo,
                    SylaTec.MultiLanguageDef.UIDlgQualitySetting_AA_Description,
                    low, high);
            });

            Transform tfShadowLow = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleShadowLow");
            _toggleShadowLow = tfShadowLow?.GetComponent<Toggle>();
            Transform tfShadowMid = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleShadowMid");
            _toggleShadowMid = tfShadowMid?.GetComponent<Toggle>();
            Transform tfShadowHigh = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleShadowHigh");
            _toggleShadowHigh = tfShadowHigh?.GetComponent<Toggle>();

            Transform tfShadowInfo = content.Find(@"QualitySetupBlock/Content/CustomSetupBlock/TextShadow/AboutHover");
            _shadowInfo = tfShadowInfo?.gameObject.GetComponent<Button>();
            _shadowInfo.onClick.AddListener(() =>
            {
                Sprite low = _toggleShadowLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleShadowHigh.transform.Find("Background").GetComponent<Image>().sprite;

                DlgQualityInfo.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_HelpInfo,
                    SylaTec.MultiLanguageDef.UIDlgQualitySetting_Shadow_Description,
                    low, high);
            });

            Transform tfAOOn = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleAOOn");
            _toggleAOOn = tfAOOn?.GetComponent<Toggle>();
            Transform tfAOOff = _customSettingsPanel.Find(@"CustomSetupBlock/ToggleAOOff");
            _toggleAOOff = tfAOOff?.GetComponent<Toggle>();

            Transform tfAOInfo = content.Find(@"QualitySetupBlock/Content/CustomSetupBlock/TextAO/AboutHover");
            _aoInfo = tfAOInfo?.gameObject.GetComponent<Button>();
            _aoInfo.onClick.AddListener(() =>
            {
                // For AO the Off toggle supplies the low picture and the On toggle the high one.
                Sprite low = _toggleAOOff.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleAOOn.transform.Find("Background").GetComponent<Image>().sprite;

                DlgQualityInfo.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_HelpInfo,
                    SylaTec.MultiLanguageDef.UIDlgQualitySetting_AO_Description,
                    low, high);
            });

            Transform tfBrightness = content.Find(@"BrightnessSetupBlock/Slider");
            _sliderBrightness = tfBrightness?.GetComponent<Slider>();
            // ChangeBrightness stays registered for good, so every slider value change previews
            // brightness at once, including changes made by code.
            _sliderBrightness.onValueChanged.AddListener(ChangeBrightness);
            // The brightness statistic is logged once when the pointer is released, not on each
            // value step of a drag.
            _sliderBrightness.AddEventTrigger(
                EventTriggerType.PointerUp,
                data => {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002009));
                }
            );

            Transform tfBrightnessAdd = content.Find(@"BrightnessSetupBlock/AddButton");
            _btnAddBrightness = tfBrightnessAdd?.GetComponent<Button>();
            _btnAddBrightness.onClick.AddListener(() =>
            {
                // Slider clamps the new value to its range, and the assignment fires
                // onValueChanged, so the preview and the percentage label update as for a drag.
                _sliderBrightness.value += 1;
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002009));
            });
            Transform tfBrightnessMinus = content.Find(@"BrightnessSetupBlock/MinusButton");
            _btnMinusBrightness = tfBrightnessMinus?.GetComponent<Button>();
            _btnMinusBrightness.onClick.AddListener(() =>
            {
                // Mirror of the add button, stepping the slider down by one with the same
                // statistic event.
                _sliderBrightness.value -= 1;
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002009));
            });

            Transform tfBrightnessText = content.Find(@"BrightnessSetupBlock/Text");
            _textBrightness = tfBrightnessText?.GetComponent<Text>();

            //刷新率设置
            Transform tfBasicRateToggle = content.Find(@"FrameRateDynamicSetupBlock/BasicRateOption");
            _normalToggle = tfBasicRateToggle?.GetComponent<Toggle>();
            // Frame rate and dynamic toggles get a ToggleSelectedExtend so their selected state
            // shows in white.
            AddToggleSelectedExtend(_normalToggle);

            Transform tfFluentRateToggle = content.Find(@"FrameRateDynamicSetupBlock/FluentRateOption");
            _fluenceToggle = tfFluentRateToggle?.GetComponent<Toggle>();
            AddToggleSelectedExtend(_fluenceToggle);

            Transform tfIncredibleRateToggle = content.Find(@"FrameRateDynamicSetupBlock/IncredibleRateOption");
            _incredibleToggle = tfIncredibleRateToggle?.GetComponent<Toggle>();
            AddToggleSelectedExtend(_incredibleToggle);

            Transform tfDynamicOffToggle = content.Find(@"FrameRateDynamicSetupBlock/ToggleDynamicOff");
            _toggleDynamicOff = tfDynamicOffToggle?.GetComponent<Toggle>();
            AddToggleSelectedExtend(_toggleDynamicOff);

            Transform tfDynamicSmoothToggle = content.Find(@"FrameRateDynamicSetupBlock/ToggleDynamicSmooth");
            _toggleDynamicSmooth = tfDynamicSmoothToggle?.GetComponent<Toggle>();
            AddToggleSelectedExtend(_toggleDynamicSmooth);

            Transform tfDynamicPerfomanceToggle = content.Find(@"FrameRateDynamicSetupBlock/ToggleDynamicPerfomance");
            _toggleDynamicPerfomance = tfDynamicPerfomanceToggle?.GetComponent<Toggle>();
            AddToggleSelectedExtend(_toggleDynamicPerfomance);

            // The restore button sits outside the scroll content and is looked up from the root.
            _btnRestore = transform.Find(@"RestoreButton").GetComponent<Button>();
            _btnRestore.onClick.AddListener(Restore);

            _imageBrightness = content.Find(@"BrightnessSetupBlock/BrightnessImage")?.GetComponent<Image>();
            if (_imageBrightness != null)
            {
                // Initial swatch colour: white times the gamma value of 0.5 (about 0.735) times
                // the saved brightness; Color times float scales alpha as well, so brightness 1.0
                // gives about 0.735 on all four channels.
                _imageBrightness.color = new Color(1.0f, 1.0f, 1.0f) * LinearToGammaSpaceExact(0.5f) * _qualityManager.CustomQualitySettings.brightness;
            }
        }

        /// <summary>
        /// Adds the colour helper at most once per toggle and ignores a null toggle; OffColor
        /// captures the toggle's normal colour at the time of the call.
        /// </summary>
        private void AddToggleSelectedExtend(Toggle toggle)
        {
            if (toggle != null)
            {
                if (toggle.GetComponent<ToggleSelectedExtend>() == null)
                {
                    ToggleSelectedExtend toggleExtend = toggle.gameObject.AddComponent<ToggleSelectedExtend>();
                    toggleExtend.SetColorBlocks(new ToggleSelectedExtend.ToggleColorBlock[] { new ToggleSelectedExtend.ToggleColorBlock {
                            OnColor = Color.white,
                            OffColor = toggle.colors.normalColor
                        } });
                }
            }
        }

        /// <summary>
        /// Converts a linear value to sRGB gamma: linear segment below 0.0031308, the 1/2.4 power
        /// curve up to 1, and a plain 1/2.2 power above; 0.5 gives 1.055 × 0.7492 − 0.055 ≈ 0.735.
        /// </summary>
        float LinearToGammaSpaceExact(float value)
        {
            if (value <= 0.0F)
                return 0.0F;
            else if (value <= 0.0031308F)
                return 12.92F * value;
            else if (value < 1.0F)
                return 1.055F * Mathf.Pow(value, 0.4166667F) - 0.055F;
            else
                return Mathf.Pow(value, 0.45454544F);
        }

        /// <summary>
        /// Resets the controls to defaults only; in this class QualitySettings changes only through
        /// ConfirmSettings, though the slider assignment previews brightness right away.
        /// </summary>
        void Restore()
        {
            // Selects the preset matching the hardware level; a hardware level outside 0, 3, 4 and
            // 5 leaves the preset toggles unchanged.
            SetToggleTotalQuality(_hardwareList.HardwareLevel);
            // Setting 50 fires ChangeBrightness(50), which previews brightness 50 / 50 = 1.0.
            _sliderBrightness.value = 50;
            _toggleDynamicOff.isOn = true;
            _normalToggle.isOn = true;
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002010));
        }

        /// <summary>
        /// Marks the preset recommended for this hardware by appending the recommended suffix to
        /// its label, and adds a hover tip holding the full text.
        /// </summary>
        void SetTotalQualityToggleText()
        {
            Text text = null;
            // Only levels 0, 3 and 5 have a label; any other level, Custom's 4 included, leaves
            // text null and the method does nothing.
            switch (_hardwareList.HardwareLevel)
            {
                case _lowQualityLevel:
                    text = _textTotalQualityLow;
                    break;
                case _midQualityLevel:
                    text = _textTotalQualityMid;
                    break;
                case _highQualityLevel:
                    text = _textTotalQualityHigh;
                    break;
            }
            if (text != null)
            {
                // Re-localizes the label first so the suffix is appended to fresh text; the
                // EndsWith check keeps repeated RefreshToggle calls from appending it twice.
                text.GetComponent<MultiLanguageHelper>()?.RefreshContent();
                string recommendText = SylaTec.MultiLanguageDef.UIDlgQualitySetting_Recommended;
                if (!text.text.EndsWith(recommendText))
                {
                    text.text += SylaTec.MultiLanguageDef.UIDlgQualitySetting_Recommended;
                }
                //添加鼠标提示
                string oldStr = text.text;
                TextAddEllipsis textAddEllipsis = text.GetComponent<TextAddEllipsis>();
                if (textAddEllipsis == null)
                {
                    text.gameObject.AddComponent<TextAddEllipsis>();
                }
                else
                {
                    textAddEllipsis.SetDeafultWidth(text.rectTransform.rect.width);
                }

                // The hover tip is added only when the label no longer equals the captured full
                // string, and the tip shows that full string.
                if (oldStr != text.text)
                {
                    MouseHoverTip.AddMouseHoverTip(text.gameObject, oldStr, TextAnchor.MiddleLeft, true);
                }
            }
        }

        /// <summary>
        /// Previews brightness without saving it; slider 75 gives 1.5 and slider 0 gives 0, and the
        /// swatch colour scales the same way.
        /// </summary>
        void ChangeBrightness(float brightness)
        {
            float b = brightness / 50;
            _qualityManager.ChangeBrightness(b);
            if (_imageBrightness != null)
            {
                _imageBrightness.color = new Color(1.0f, 1.0f, 1.0f) * LinearToGammaSpaceExact(0.5f) * b;
            }
        }

        /// <summary>
        /// Runs for Low, Mid and High alike; turning a preset on hides the custom panel, and a user
        /// click also logs the total quality statistic.
        /// </summary>
        void SetTotalQuality(bool isOn)
        {
            if (isOn)
            {
                _customSettingsPanel.gameObject.SetActive(false);
                if (!_codeSetTotalQuality)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002002));
                }
            }
        }

        /// <summary>
        /// Only shows the panel; it is hidden again by SetTotalQuality when a preset turns on.
        /// </summary>
        void OnToggleTotalQualityCustom(bool isOn)
        {
            if (isOn)
            {
                _customSettingsPanel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The isOn argument is ignored: any caller that decides an edit happened raises the event
        /// with true.
        /// </summary>
        void ToggleModifyQuality(bool isOn)
        {
            if (OnQualityValueChangedEvent != null)
            {
                OnQualityValueChangedEvent(true);
            }
        }

        /// <summary>
        /// Registered only by RefreshToggle, so the label stays stale until the first refresh; the
        /// cast truncates, so 62.7 shows as "62%".
        /// </summary>
        void SliderModify(float v)
        {
            if (OnQualityValueChangedEvent != null)
            {
                OnQualityValueChangedEvent(true);
            }
            _textBrightness.text = (int)v + "%";
        }

        /// <summary>
        /// Applies the controls to Unity's QualitySettings and the QualityManager, then saves once
        /// at the end.
        /// </summary>
        public void ConfirmSettings()
        {
            // The custom toggle is null when Awake has not run or did not find it; nothing is
            // applied then.
            if (_toggleTotalQualityCustom == null)
                return;

            if (_toggleTotalQualityCustom.isOn)
            {
                // The base level is set first because SetQualityLevel loads that level's stored
                // texture, AA and shadow values; the overrides below must follow it or they would
                // be overwritten.
                QualitySettings.SetQualityLevel(_customQualityLevel);
                if (_toggleTextureLow.isOn)
                {
                    // masterTextureLimit skips that many top mip levels: 2 renders textures at a
                    // quarter of their size per side, 1 at half, 0 at full.
                    QualitySettings.masterTextureLimit = 2;
                }
                else if (_toggleTextureMid.isOn)
                {
                    QualitySettings.masterTextureLimit = 1;
                }
                else if (_toggleTextureHigh.isOn)
                {
                    QualitySettings.masterTextureLimit = 0;
                }
                if (_toggleAALow.isOn)
                {
                    // antiAliasing is the MSAA sample count; 0 disables it, so Low means no MSAA,
                    // Mid 4 samples and High 8.
                    QualitySettings.antiAliasing = 0;
                }
                else if (_toggleAAMid.isOn)
                {
                    QualitySettings.antiAliasing = 4;
                }
                else if (_toggleAAHigh.isOn)
                {
                    QualitySettings.antiAliasing = 8;
                }
                if (_toggleShadowLow.isOn)
                {
                    // Low shadows are disabled outright; the resolution is still set so
                    // SetToggleShadow can map it back to the Low toggle on the next refresh.
                    QualitySettings.shadows = ShadowQuality.Disable;
                    QualitySettings.shadowResolution = ShadowResolution.Low;
                }
                else if (_toggleShadowMid.isOn)
                {
                    QualitySettings.shadows = ShadowQuality.HardOnly;
                    QualitySettings.shadowResolution = ShadowResolution.Medium;
                }
                else if (_toggleShadowHigh.isOn)
                {
                    QualitySettings.shadows = ShadowQuality.All;
                    // High writes VeryHigh, which SetToggleShadow maps back to the High toggle
                    // just as it does High.
                    QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                }
                // Custom takes AO from its own toggle; the presets below fix it to off for Low and
                // Mid and on for High.
                _qualityManager.SetAmbientOcclusion(_toggleAOOn.isOn);
            }
            else if (_toggleTotalQualityLow.isOn)
            {
                // Presets rely on the texture, AA and shadow values stored in Unity's quality
                // levels; only AO is set here.
                QualitySettings.SetQualityLevel(_lowQualityLevel);
                _qualityManager.SetAmbientOcclusion(false);
            }
            else if (_toggleTotalQualityMid.isOn)
            {
                QualitySettings.SetQualityLevel(_midQualityLevel);
                _qualityManager.SetAmbientOcclusion(false);
            }
            else if (_toggleTotalQualityHigh.isOn)
            {
                QualitySettings.SetQualityLevel(_highQualityLevel);
                _qualityManager.SetAmbientOcclusion(true);
            }

            // With no frame rate toggle on, both the saved limit and FrameRate keep their old
            // values.
            if (_normalToggle.isOn)
            {
                _qualityManager.CustomQualitySettings.frameRateLimit = 30;
                // SetFrameRate raises the modified event only when the limit differs from the
                // current FrameRate.
                SetFrameRate(30);
            }
            else if (_fluenceToggle.isOn)
            {
                _qualityManager.CustomQualitySettings.frameRateLimit = 60;
                SetFrameRate(60);
            }
            else if (_incredibleToggle.isOn)
            {
                _qualityManager.CustomQualitySettings.frameRateLimit = 120;
                SetFrameRate(120);
            }

            // With no dynamic toggle on, the saved dynamicAA keeps its old value.
            if (_toggleDynamicOff.isOn)
            {
                _qualityManager.CustomQualitySettings.dynamicAA = 0;
            }
            else if (_toggleDynamicSmooth.isOn)
            {
                _qualityManager.CustomQualitySettings.dynamicAA = 1;
            }
            else if (_toggleDynamicPerfomance.isOn)
            {
                _qualityManager.CustomQualitySettings.dynamicAA = 2;
            }

            // Converts the slider back to a factor, so 50 becomes 1.0; the same value goes to the
            // live setting and to the saved settings that Cancel and RefreshToggle read.
            float brightnessf = _sliderBrightness.value / 50;
            _qualityManager.ChangeBrightness(brightnessf);
            _qualityManager.CustomQualitySettings.brightness = brightnessf;

            // Persists every field assigned above in a single save, after all of them are written.
            _qualityManager.SaveLocal();
        }

        /// <summary>
        /// Restores the saved brightness to the swatch and the live setting, then re-syncs every
        /// control; since QualitySettings changes only in ConfirmSettings, re-reading it undoes
        /// unconfirmed toggle edits.
        /// </summary>
        public void Cancel()
        {
            if (_imageBrightness != null)
            {
                _imageBrightness.color = new Color(1.0f, 1.0f, 1.0f) * LinearToGammaSpaceExact(0.5f) * _qualityManager.CustomQualitySettings.brightness;
            }
            _qualityManager.ChangeBrightness(_qualityManager.CustomQualitySettings.brightness);
            RefreshToggle();
        }

        /// <summary>
        /// Raises the modified event only on a real change; calling again with 60 after 60 does
        /// nothing but store it.
        /// </summary>
        public void SetFrameRate(int frameRate)
        {
            if (FrameRate != frameRate)
            {
                if (OnQualityValueChangedEvent != null)
                {
                    OnQualityValueChangedEvent(true);
                }
            }
            FrameRate = frameRate;
        }

        /// <summary>
        /// Copies the live settings into the controls without triggering their change handlers,
        /// then re-attaches those handlers; call it after Awake and whenever the panel should show
        /// current values.
        /// </summary>
        public void RefreshToggle()
        {
            // A null preset toggle means Awake has not set up the controls, so there is nothing to
            // refresh.
            if (_toggleTotalQualityLow == null)
                return;

            SetTotalQualityToggleText();

            // Change handlers are detached before the isOn and value assignments below, so
            // code-driven changes raise no alerts, statistics or modified events; on the first
            // call nothing is attached yet and the removals have no effect.
            _toggleTotalQualityLow.onValueChanged.RemoveListener(TotalQualityLow);
            _toggleTotalQualityMid.onValueChanged.RemoveListener(TotalQualityMid);
            _toggleTotalQualityHigh.onValueChanged.RemoveListener(TotalQualityHigh);
            _toggleTotalQualityCustom.onValueChanged.RemoveListener(ToggleModifyQuality);

            _toggleTextureLow.onValueChanged.RemoveListener(ToggleTextureLow);
            _toggleTextureMid.onValueChanged.RemoveListener(ToggleTextureMid);
            _toggleTextureHigh.onValueChanged.RemoveListener(ToggleTextureHigh);

            _toggleAALow.onValueChanged.RemoveListener(ToggleAALow);
            _toggleAAMid.onValueChanged.RemoveListener(ToggleAAMid);
            _toggleAAHigh.onValueChanged.RemoveListener(ToggleAAHigh);

            _toggleShadowLow.onValueChanged.RemoveListener(ToggleShadowLow);
            _toggleShadowMid.onValueChanged.RemoveListener(ToggleShadowMid);
            _toggleShadowHigh.onValueChanged.RemoveListener(ToggleShadowHigh);

            _toggleAOOn.onValueChanged.RemoveListener(ToggleAOOn);
            _toggleAOOff.onValueChanged.RemoveListener(ToggleAOOff);

            // These fields are null until the first refresh has created the lambdas, so they are
            // checked before removal.
            if (_dynamicOffListener != null) _toggleDynamicOff.onValueChanged.RemoveListener(_dynamicOffListener);
            if (_dynamicSmoothListener != null) _toggleDynamicSmooth.onValueChanged.RemoveListener(_dynamicSmoothListener);
            if (_dynamicPerfomanceListener != null) _toggleDynamicPerfomance.onValueChanged.RemoveListener(_dynamicPerfomanceListener);

            if (_normalListener != null) _normalToggle.onValueChanged.RemoveListener(_normalListener);
            if (_fluenceListener != null) _fluenceToggle.onValueChanged.RemoveListener(_fluenceListener);
            if (_incredibleListener != null) _incredibleToggle.onValueChanged.RemoveListener(_incredibleListener);

            // Only SliderModify is detached; ChangeBrightness from Awake stays, so the slider
            // assignment below still re-applies the saved brightness.
            _sliderBrightness.onValueChanged.RemoveListener(SliderModify);

            int level = QualitySettings.GetQualityLevel();
            // Selects the matching preset toggle, and Custom for level 4, which shows the custom
            // panel through OnToggleTotalQualityCustom.
            SetToggleTotalQuality(level);

            int texLevel = QualitySettings.masterTextureLimit;
            SetToggleTexture(texLevel);

            int aaLevel = QualitySettings.antiAliasing;
            SetToggleAA(aaLevel);

            // Shadow toggles follow the resolution only; the shadows on/off property is not read
            // back.
            ShadowResolution shadowLevel = QualitySettings.shadowResolution;
            SetToggleShadow(shadowLevel);

            // AO comes from the saved settings rather than QualitySettings, and both toggles are
            // set explicitly so exactly one is on.
            bool aoOn = _qualityManager.CustomQualitySettings.aoOn;
            _toggleAOOn.isOn = aoOn;
            _toggleAOOff.isOn = !aoOn;

            // Brightness 1.2 gives slider 60 and "60%"; 0.99 gives 49.5, truncated to 49, so the
            // still-attached ChangeBrightness then previews 0.98.
            int brightness = (int)(_qualityManager.CustomQualitySettings.brightness * 50);
            _sliderBrightness.value = brightness;
            _textBrightness.text = brightness + "%";

            // A saved limit other than 30, 60 or 120 leaves the frame rate toggles as they were.
            switch (_qualityManager.CustomQualitySettings.frameRateLimit)
            {
                case 30:
                    _normalToggle.isOn = true;
                    break;
                case 60:
                    _fluenceToggle.isOn = true;
                    break;
                case 120:
                    _incredibleToggle.isOn = true;
                    break;
            }

            // A saved dynamicAA other than 0, 1 or 2 leaves the dynamic toggles as they were.
            switch (_qualityManager.CustomQualitySettings.dynamicAA)
            {
                case 0:
                    _toggleDynamicOff.isOn = true;
                    break;
                case 1:
                    _toggleDynamicSmooth.isOn = true;
                    break;
                case 2:
                    _toggleDynamicPerfomance.isOn = true;
                    break;
            }

            // Re-attaches the same handlers removed at the top, now that the controls hold the
            // live values.
            _toggleTotalQualityLow.onValueChanged.AddListener(TotalQualityLow);
            _toggleTotalQualityMid.onValueChanged.AddListener(TotalQualityMid);
            _toggleTotalQualityHigh.onValueChanged.AddListener(TotalQualityHigh);
            _toggleTotalQualityCustom.onValueChanged.AddListener(ToggleModifyQuality);

            _toggleTextureLow.onValueChanged.AddListener(ToggleTextureLow);
            _toggleTextureMid.onValueChanged.AddListener(ToggleTextureMid);
            _toggleTextureHigh.onValueChanged.AddListener(ToggleTextureHigh);

            _toggleAALow.onValueChanged.AddListener(ToggleAALow);
            _toggleAAMid.onValueChanged.AddListener(ToggleAAMid);
            _toggleAAHigh.onValueChanged.AddListener(ToggleAAHigh);

            _toggleShadowLow.onValueChanged.AddListener(ToggleShadowLow);
            _toggleShadowMid.onValueChanged.AddListener(ToggleShadowMid);
            _toggleShadowHigh.onValueChanged.AddListener(ToggleShadowHigh);

            _toggleAOOn.onValueChanged.AddListener(ToggleAOOn);
            _toggleAOOff.onValueChanged.AddListener(ToggleAOOff);

            // Each lambda is stored while it is added so the next refresh can remove it; it logs
            // the dynamic statistic when its option turns on and raises the modified event only
            // when that option turns off.
            _toggleDynamicOff.onValueChanged.AddListener(_dynamicOffListener = (bool isOn) => {
                if (isOn)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002008));
                  }
                if (!_toggleDynamicOff.isOn)
                {
                    ToggleModifyQuality(isOn);
                }
            });
            _toggleDynamicSmooth.onValueChanged.AddListener(_dynamicSmoothListener = (bool isOn) => {
                if (isOn)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002008));
                }
                if (!_toggleDynamicSmooth.isOn)
                {
                    ToggleModifyQuality(isOn);
                }
            });
            _toggleDynamicPerfomance.onValueChanged.AddListener(_dynamicPerfomanceListener = (bool isOn) => {
                if (isOn)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002008));
                }
                if (!_toggleDynamicPerfomance.isOn)
                {
                    ToggleModifyQuality(isOn);
                }
            });

            // Same pattern for the frame rate options, logging the frame rate statistic when one
            // turns on.
            _normalToggle.onValueChanged.AddListener(_normalListener = (bool isOn) => {
                if (isOn)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002007));
                }
                if (!_normalToggle.isOn)
                {
                    ToggleModifyQuality(isOn);
                }
            });
            _fluenceToggle.onValueChanged.AddListener(_fluenceListener = (bool isOn) => {
                if (isOn)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002007));
                }
                if (!_fluenceToggle.isOn)
                {
                    ToggleModifyQuality(isOn);
                }
            });
            _incredibleToggle.onValueChanged.AddListener(_incredibleListener = (bool isOn) => {
                if (isOn)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002007));
                }
                if (!_incredibleToggle.isOn)
                {
                    ToggleModifyQuality(isOn);
                }
            });

            // Attached last, so the slider assignment above did not run SliderModify.
            _sliderBrightness.onValueChanged.AddListener(SliderModify);
        }

        /// <summary>
        /// Maps a resolution back to a toggle: High and VeryHigh both select the High toggle, and
        /// any other value selects none.
        /// </summary>
        void SetToggleShadow(ShadowResolution shadowLevel)
        {
            switch (shadowLevel)
            {
                case ShadowResolution.Low:
                    _toggleShadowLow.isOn = true;
                    break;
                case ShadowResolution.Medium:
                    _toggleShadowMid.isOn = true;
                    break;
                case ShadowResolution.High:
                case ShadowResolution.VeryHigh:
                    _toggleShadowHigh.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Sample counts other than 0, 4 and 8, for example 2, select no AA toggle.
        /// </summary>
        void SetToggleAA(int aaLevel)
        {
            switch (aaLevel)
            {
                case 0:
                    _toggleAALow.isOn = true;
                    break;
                case 4:
                    _toggleAAMid.isOn = true;
                    break;
                case 8:
                    _toggleAAHigh.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Inverse of ConfirmSettings' mapping: a larger limit means smaller textures, so 2 selects
        /// Low and 0 selects High; other values select none.
        /// </summary>
        void SetToggleTexture(int texLevel)
        {
            switch (texLevel)
            {
                case 2:
                    _toggleTextureLow.isOn = true;
                    break;
                case 1:
                    _toggleTextureMid.isOn = true;
                    break;
                case 0:
                    _toggleTextureHigh.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Selects the preset toggle for a Unity quality level, with the code-set flag raised so
        /// SetTotalQuality skips its statistic for this change.
        /// </summary>
        void SetToggleTotalQuality(int level)
        {
            _codeSetTotalQuality = true;

            switch (level)
            {
                case _lowQualityLevel:
                    _toggleTotalQualityLow.isOn = true;
                    break;
                case _midQualityLevel:
                    _toggleTotalQualityMid.isOn = true;
                    break;
                case _highQualityLevel:
                    _toggleTotalQualityHigh.isOn = true;
                    break;
                case _customQualityLevel:
                    _toggleTotalQualityCustom.isOn = true;
                    break;
            }

            // Cleared only after the assignment, because SetTotalQuality runs synchronously inside
            // the isOn setter.
            _codeSetTotalQuality = false;
        }

        /// <summary>
        /// Raises the modified event on both the on and the off transition whenever the live level
        /// is not Low; for example, with level 5 live, clicking Low raises it for Low turning on
        /// and for High turning off.
        /// </summary>
        void TotalQualityLow(bool isOn)
        {
            if (QualitySettings.GetQualityLevel() != _lowQualityLevel)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeTotalQuality(_lowQualityLevel);
            }
        }

        /// <summary>
        /// Same pattern for the Mid preset, compared against quality level 3.
        /// </summary>
        void TotalQualityMid(bool isOn)
        {
            if (QualitySettings.GetQualityLevel() != _midQualityLevel)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeTotalQuality(_midQualityLevel);
            }
        }

        /// <summary>
        /// Same pattern for the High preset, compared against quality level 5.
        /// </summary>
        void TotalQualityHigh(bool isOn)
        {
            if (QualitySettings.GetQualityLevel() != _highQualityLevel)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeTotalQuality(_highQualityLevel);
            }
        }

        /// <summary>
        /// Warns once when a preset below or above the hardware recommendation is chosen; since a
        /// level cannot be both, a call shows at most one alert.
        /// </summary>
        void ChangeTotalQuality(int level)
        {
            // Lower case: with HardwareLevel 5 and Mid (3) picked, 5 > 3 shows the lower-quality
            // tips.
            if (!_qualityManager.CustomQualitySettings.firstTotalQualityLow)
            {
                Sprite low = _toggleTotalQualityLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleTotalQualityHigh.transform.Find("Background").GetComponent<Image>().sprite;
                if (_hardwareList.HardwareLevel > level)
                {
                    // The callback passed last re-selects the hardware level's preset through
                    // SetToggleTotalQuality, so that selection logs no statistic.
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Lower_Tips_Content,
                        low, high, null, () =>
                        {
                            SetToggleTotalQuality(_hardwareList.HardwareLevel);
                        });
                    // The flag is set and saved right after Show, whatever the user answers, so
                    // this warning appears at most once for these saved settings.
                    _qualityManager.CustomQualitySettings.firstTotalQualityLow = true;
                    _qualityManager.SaveLocal();
                }
            }

            // Higher case: with HardwareLevel 0 and High (5) picked, 0 < 5 shows the
            // higher-quality tips, flagged separately from the lower case.
            if (!_qualityManager.CustomQualitySettings.firstTotalQualityHigh)
            {
                Sprite low = _toggleTotalQualityLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleTotalQualityHigh.transform.Find("Background").GetComponent<Image>().sprite;
                if (_hardwareList.HardwareLevel < level)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Important_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Heigher_Tips_Content,
                        low, high, null, () =>
                        {
                            SetToggleTotalQuality(_hardwareList.HardwareLevel);
                        });
                    _qualityManager.CustomQualitySettings.firstTotalQualityHigh = true;
                    _qualityManager.SaveLocal();
                }
            }
        }

        /// <summary>
        /// Same pattern as the preset handlers: modified event when the live limit is not 2, alert
        /// check when turned on.
        /// </summary>
        void ToggleTextureLow(bool isOn)
        {
            if (QualitySettings.masterTextureLimit != 2)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeTexture(2);
            }
        }

        /// <summary>
        /// Mid texture handler, compared against live limit 1 and passing 1 to ChangeTexture.
        /// </summary>
        void ToggleTextureMid(bool isOn)
        {
            if (QualitySettings.masterTextureLimit != 1)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeTexture(1);
            }
        }

        /// <summary>
        /// High texture handler, compared against live limit 0 and passing 0 to ChangeTexture.
        /// </summary>
        void ToggleTextureHigh(bool isOn)
        {
            if (QualitySettings.masterTextureLimit != 0)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeTexture(0);
            }
        }

        /// <summary>
        /// Same one-time alert scheme for texture quality, using the masterTextureLimit recommended
        /// for the hardware level; any unmapped level, such as 4, keeps the recommendation at 0.
        /// </summary>
        void ChangeTexture(int level)
        {
            if (!_qualityManager.CustomQualitySettings.firstTextureLow)
            {
                Sprite low = _toggleTextureLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleTextureHigh.transform.Find("Background").GetComponent<Image>().sprite;

                int texLevel = 0;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        texLevel = 2;
                        break;
                    case _midQualityLevel:
                        texLevel = 1;
                        break;
                    case _highQualityLevel:
                        texLevel = 0;
                        break;
                }

                // Bigger limits are lower quality: with mid hardware (recommended 1) and Low (2)
                // picked, 1 < 2 shows the lower-quality tips.
                if (texLevel < level)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_Material_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Lower_Tips_Content,
                        low, high, null, () =>
                        {
                            SetToggleTexture(texLevel);
                        });
                    _qualityManager.CustomQualitySettings.firstTextureLow = true;
                    _qualityManager.SaveLocal();
                }
            }
            if (!_qualityManager.CustomQualitySettings.firstTextureHigh)
            {
                Sprite low = _toggleTextureLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleTextureHigh.transform.Find("Background").GetComponent<Image>().sprite;

                int texLevel = 0;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        texLevel = 2;
                        break;
                    case _midQualityLevel:
                        texLevel = 1;
                        break;
                    case _highQualityLevel:
                        texLevel = 0;
                        break;
                }

                // With mid hardware and High (0) picked, 1 > 0 shows the higher-quality tips; the
                // callback re-selects the recommended texture toggle.
                if (texLevel > level)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Important_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_Material_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Heigher_Tips_Content,
                        low, high, null, () =>
                        {
                            SetToggleTexture(texLevel);
                        });
                    _qualityManager.CustomQualitySettings.firstTextureHigh = true;
                    _qualityManager.SaveLocal();
                }
            }

            // The texture statistic is logged on every call, whether or not an alert appeared.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002005));
        }

        /// <summary>
        /// Same pattern for AA: modified event when live MSAA is not 0, alert check when turned on.
        /// </summary>
        void ToggleAALow(bool isOn)
        {
            if (QualitySettings.antiAliasing != 0)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeAA(0);
            }
        }

        /// <summary>
        /// Mid AA handler, compared against 4 live samples.
        /// </summary>
        void ToggleAAMid(bool isOn)
        {
            if (QualitySettings.antiAliasing != 4)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeAA(4);
            }
        }

        /// <summary>
        /// High AA handler, compared against 8 live samples.
        /// </summary>
        void ToggleAAHigh(bool isOn)
        {
            if (QualitySettings.antiAliasing != 8)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeAA(8);
            }
        }

        /// <summary>
        /// One-time AA alerts against the sample count recommended for the hardware; unmapped
        /// levels default to 8, and the comparisons run opposite to texture because more samples
        /// mean higher quality.
        /// </summary>
        void ChangeAA(int level)
        {
            if (!_qualityManager.CustomQualitySettings.firstAALow)
            {
                Sprite low = _toggleAALow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleAAHigh.transform.Find("Background").GetComponent<Image>().sprite;

                int aaLevel = 8;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        aaLevel = 0;
                        break;
                    case _midQualityLevel:
                        aaLevel = 4;
                        break;
                    case _highQualityLevel:
                        aaLevel = 8;
                        break;
                }

                // With mid hardware (recommended 4) and Low (0) picked, 4 > 0 shows the
                // lower-quality tips.
                if (aaLevel > level)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_AA_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Lower_Tips_Content,
                        low, high, null, () =>
                        {
                            SetToggleAA(aaLevel);
                        });
                    _qualityManager.CustomQualitySettings.firstAALow = true;
                    _qualityManager.SaveLocal();
                }
            }
            if (!_qualityManager.CustomQualitySettings.firstAAHigh)
            {
                Sprite low = _toggleAALow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleAAHigh.transform.Find("Background").GetComponent<Image>().sprite;

                int aaLevel = 8;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        aaLevel = 0;
                        break;
                    case _midQualityLevel:
                        aaLevel = 4;
                        break;
                    case _highQualityLevel:
                        aaLevel = 8;
                        break;
                }

                // With mid hardware and High (8) picked, 4 < 8 shows the higher-quality tips; the
                // callback re-selects the recommended AA toggle.
                if (aaLevel < level)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Important_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_AA_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Heigher_Tips_Content,
                        low, high, null, () =>
                        {
                            SetToggleAA(aaLevel);
                        });
                    _qualityManager.CustomQualitySettings.firstAAHigh = true;
                    _qualityManager.SaveLocal();
                }
            }
            // The AA statistic is logged on every call, whether or not an alert appeared.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002004));
        }

        /// <summary>
        /// Shadow options are passed on as 0, 1 and 2 for Low, Mid and High.
        /// </summary>
        void ToggleShadowLow(bool isOn)
        {
            if (QualitySettings.shadowResolution != ShadowResolution.Low)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeShadow(0);
            }
        }

        void ToggleShadowMid(bool isOn)
        {
            if (QualitySettings.shadowResolution != ShadowResolution.Medium)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeShadow(1);
            }
        }

        void ToggleShadowHigh(bool isOn)
        {
            if (QualitySettings.shadowResolution != ShadowResolution.High)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeShadow(2);
            }
        }

        /// <summary>
        /// One-time shadow alerts against a recommended index of 0, 1 or 2, with unmapped hardware
        /// levels defaulting to 2.
        /// </summary>
        void ChangeShadow(int level)
        {
            if (!_qualityManager.CustomQualitySettings.firstShadowLow)
            {
                Sprite low = _toggleShadowLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleShadowHigh.transform.Find("Background").GetComponent<Image>().sprite;

                int shadowLevel = 2;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        shadowLevel = 0;
                        break;
                    case _midQualityLevel:
                        shadowLevel = 1;
                        break;
                    case _highQualityLevel:
                        shadowLevel = 2;
                        break;
                }

                // With mid hardware (recommended 1) and Low (0) picked, 1 > 0 shows the
                // lower-quality tips.
                if (shadowLevel > level)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_Shadow_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Lower_Tips_Content,
                        low, high, null, () =>
                        {
                            // The cast relies on ShadowResolution numbering Low, Medium and High
                            // as 0, 1 and 2, so index 2 selects the High toggle.
                            SetToggleShadow((ShadowResolution)shadowLevel);
                        });
                    _qualityManager.CustomQualitySettings.firstShadowLow = true;
                    _qualityManager.SaveLocal();
                }
            }
            if (!_qualityManager.CustomQualitySettings.firstShadowHigh)
            {
                Sprite low = _toggleShadowLow.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleShadowHigh.transform.Find("Background").GetComponent<Image>().sprite;

                int shadowLevel = 2;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        shadowLevel = 0;
                        break;
                    case _midQualityLevel:
                        shadowLevel = 1;
                        break;
                    case _highQualityLevel:
                        shadowLevel = 2;
                        break;
                }

                // With low hardware (recommended 0) and High (2) picked, 0 < 2 shows the
                // higher-quality tips.
                if (shadowLevel < level)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Important_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_Shadow_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Heigher_Tips_Content,
                        low, high, null, () =>
                        {
                            SetToggleShadow((ShadowResolution)shadowLevel);
                        });
                    _qualityManager.CustomQualitySettings.firstShadowHigh = true;
                    _qualityManager.SaveLocal();
                }
            }
            // The shadow statistic is logged on every call, whether or not an alert appeared.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002003));
        }

        /// <summary>
        /// Compares with the saved AO flag, not a live renderer state, to decide whether turning
        /// Off is an edit.
        /// </summary>
        void ToggleAOOff(bool isOn)
        {
            if (_qualityManager.CustomQualitySettings.aoOn)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeAO(false);
            }
        }

        /// <summary>
        /// Mirror of ToggleAOOff: an edit when the saved flag is off.
        /// </summary>
        void ToggleAOOn(bool isOn)
        {
            if (!_qualityManager.CustomQualitySettings.aoOn)
            {
                ToggleModifyQuality(isOn);
            }
            if (isOn)
            {
                ChangeAO(true);
            }
        }

        /// <summary>
        /// aoOn ends up true only when AO is requested on high hardware, so it acts as "AO allowed
        /// and wanted".
        /// </summary>
        void ChangeAO(bool on)
        {
            if (!_qualityManager.CustomQualitySettings.firstAOLow)
            {
                Sprite low = _toggleAOOff.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleAOOn.transform.Find("Background").GetComponent<Image>().sprite;

                bool aoOn = false;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        break;
                    case _midQualityLevel:
                        break;
                    case _highQualityLevel:
                        aoOn = on;
                        break;
                }

                // Requesting AO on hardware below the high level, for example level 3, shows the
                // higher-quality tips once; the callback turns On off and Off on.
                if (!aoOn && on)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Important_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_AO_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Heigher_Tips_Content,
                        low, high, null, () =>
                        {
                            _toggleAOOn.isOn = false;
                            _toggleAOOff.isOn = true;
                        });
                    _qualityManager.CustomQualitySettings.firstAOLow = true;
                    _qualityManager.SaveLocal();
                }
            }
            if (!_qualityManager.CustomQualitySettings.firstAOHigh)
            {
                Sprite low = _toggleAOOff.transform.Find("Background").GetComponent<Image>().sprite;
                Sprite high = _toggleAOOn.transform.Find("Background").GetComponent<Image>().sprite;

                bool aoOn = false;
                switch (_hardwareList.HardwareLevel)
                {
                    case _lowQualityLevel:
                        break;
                    case _midQualityLevel:
                        break;
                    case _highQualityLevel:
                        aoOn = on;
                        break;
                }

                if (aoOn && !on)
                {
                    DlgQualityAlert.Show(SylaTec.MultiLanguageDef.UIDlgQualitySetting_Tips, SylaTec.MultiLanguageDef.UIDlgQualitySetting_AO_Description,
                        SylaTec.MultiLanguageDef.UIDlgQualitySetting_Lower_Tips_Content,
                        low, high, null, () =>
                        {
                            _toggleAOOn.isOn = false;
                            _toggleAOOff.isOn = true;
                        });
                    _qualityManager.CustomQualitySettings.firstAOHigh = true;
                    _qualityManager.SaveLocal();
                }
            }
            // The AO statistic is logged on every call, whether or not an alert appeared.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.option_effect002006));
        }
    }
}
