/*
 * Drives the audio settings bar of the editor: toggles and a play-mode dropdown edit the start
 * type, loop, cross-slide and hide-on-play flags of the audio item picked from the current
 * selection. Every control handler follows one path: find the audio item, snapshot it for undo,
 * change its properties, record the undo step, re-derive the style toggles with RefreshUIState,
 * then log a statistics event. RefreshUIByItem goes the other way, pushing item values into the
 * controls while listeners are detached so the write does not echo back. OnInitialise must run
 * first, because every other method uses the fields it fills.
 */
using PriviZo.MediaComponent;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SylaTec;
using Autofac;
using EltaTix.UndoRedoOperations;
using PriviZo.UndoRedo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Statistic;

namespace EltaTix
{
    /// <summary>
    /// 音频菜单条类。
    /// 功能说明：继承菜单条基类，用于音频子菜单条逻辑处理。
    /// </summary>
    internal sealed class AudioMenuBar : MenuBarBase
    {

        #region ----成员变量----
        /// <summary>
        /// 播放模式下拉菜单
        /// </summary>
        private CustomDropdownComponent m_DropdownPlayMode;
        /// <summary>
        /// 循环模式按钮
        /// </summary>
        private LabelChangedToggle m_TglLoop;
        /// <summary>
        /// 跨PPT播放按钮
        /// </summary>
        private LabelChangedToggle m_TglAcrossSlider;
        /// <summary>
        /// 样式-无按钮
        /// </summary>
        private LabelChangedToggle m_TglNoneStyle;
        /// <summary>
        /// 样式-播放后隐藏按钮
        /// </summary>
        private LabelChangedToggle m_TglHideOnPlay;
        /// <summary>
        /// 样式-背景音乐按钮
        /// </summary>
        private LabelChangedToggle m_TglBackground;
        /// <summary>
        /// 播放模式-自动播放-自动播放样式toggleGroup
        /// </summary>
        private ToggleGroup m_TglGroupAutoStyle;

        /// <summary>
        /// Root of the play-mode area; only used as the hover-tip target in SetLanguage.
        /// </summary>
        private GameObject m_objPlayModePanel;

        private MediaPlayControl m_AudioPlayCtrl;
        #endregion

        #region ----成员方法----

        /// <summary>
        /// 重写父类OnInitialise方法,菜单条初始化方法。
        /// </summary>
        protected override void OnInitialise()
        {
            // The base setup runs before this bar looks up its own child objects.
            base.OnInitialise();

            // Loads a prefab from an asset bundle under StreamingAssets; if the load returns null,
            // the reset sub-bar is simply not created and the rest of the setup still runs.
            GameObject obj = LoadABGameObject(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab"));
            if (obj != null)
            {
                // Passing false keeps the loaded object's local layout instead of its world
                // position when it is parented under this bar.
                obj.transform.SetParent(this.transform, false);

                //菜单脚本
                ResetItemMenuBar resetItemMenubar = obj.AddComponent<ResetItemMenuBar>();
            }

            // Every lookup below searches under this bar's transform, so the named children must
            // exist in the prefab or the later member access fails.
            Transform root = this.transform;

            //播放模式Panel
            m_objPlayModePanel = root.Find("AudioMainPanel/PlayModePanel").gameObject;

            //找到组件节点
            m_DropdownPlayMode = root.FindDeepChildComponent<CustomDropdownComponent>("PlayModeDropdown");
            // Each style toggle gets the same setup: a single label Text found by name under the
            // toggle, then four label colours, two grey and two white, which RefreshUIState later
            // chooses between by index.
            m_TglLoop = root.FindDeepChildComponent<LabelChangedToggle>("LoopToggle");
            m_TglLoop.Label = new Text[] { m_TglLoop.transform.Find("LoopLabel").GetComponent<Text>() };
            m_TglLoop.SetLabelColor(new Color32(143, 143, 143, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(143, 143, 143, 255));

            m_TglAcrossSlider = root.FindDeepChildComponent<LabelChangedToggle>("AcrossSliderToggle");
            m_TglAcrossSlider.Label = new Text[] { m_TglAcrossSlider.transform.Find("AlwaysPlayLabel").GetComponent<Text>() };
            m_TglAcrossSlider.SetLabelColor(new Color32(143, 143, 143, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(143, 143, 143, 255));

            m_TglNoneStyle = root.FindDeepChildComponent<LabelChangedToggle>("NoneStyleToggle");
            m_TglNoneStyle.Label = new Text[] { m_TglNoneStyle.transform.Find("NoTypeLabel").GetComponent<Text>() };
            m_TglNoneStyle.SetLabelColor(new Color32(143, 143, 143, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(143, 143, 143, 255));

            m_TglHideOnPlay = root.FindDeepChildComponent<LabelChangedToggle>("HideOnPlayToggle");
            m_TglHideOnPlay.Label = new Text[] { m_TglHideOnPlay.transform.Find("HideOnPlayLabel").GetComponent<Text>() };
            m_TglHideOnPlay.SetLabelColor(new Color32(143, 143, 143, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(143, 143, 143, 255));

            m_TglBackground = root.FindDeepChildComponent<LabelChangedToggle>("BackgroundToggle");
            m_TglBackground.Label = new Text[] { m_TglBackground.transform.Find("BackgroundLabel").GetComponent<Text>() };
            m_TglBackground.SetLabelColor(new Color32(143, 143, 143, 255), new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(143, 143, 143, 255));


            //添加监听
            AddListeners();

            // The toggle group is looked up after the listeners are attached; none of the handlers
            // can fire before this assignment unless a control's value changes in between.
            m_TglGroupAutoStyle = root.FindDeepChildComponent<ToggleGroup>("AudioMainPanel");
            //初始化播放模式下拉
            InitPlayModeDropdown();

            // Resolved from the dependency container once, at initialisation.
            m_AudioPlayCtrl = DependencyInjection.Container.Resolve<MediaPlayControl>();

        }

        /// <summary>
        /// Runs on language change: it refreshes the hover tips and the two dropdown captions, then
        /// re-fits the dropdown to the new text lengths.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();

            MouseHoverTip.AddMouseHoverTip(m_objPlayModePanel.gameObject, MultiLanguageDef.TIP_PlayModePanel);
            MouseHoverTip.AddMouseHoverTip(m_TglLoop.gameObject, MultiLanguageDef.TIP_LoopToggle);
            MouseHoverTip.AddMouseHoverTip(m_TglAcrossSlider.gameObject, MultiLanguageDef.TIP_AcrossSliderToggle);
            MouseHoverTip.AddMouseHoverTip(m_TglNoneStyle.gameObject, MultiLanguageDef.TIP_NoneStyleToggle);
            MouseHoverTip.AddMouseHoverTip(m_TglHideOnPlay.gameObject, MultiLanguageDef.TIP_HideOnPlayToggle);
            MouseHoverTip.AddMouseHoverTip(m_TglBackground.gameObject, MultiLanguageDef.TIP_BackgroundToggle);

            // Only rewrites option text when both options exist, so an uninitialised dropdown is
            // left untouched instead of throwing on index 1.
            if (m_DropdownPlayMode.options != null && m_DropdownPlayMode.options.Count >= 2)
            {
                m_DropdownPlayMode.options[0].text = MultiLanguageDef.Common_Action_When_Click;
                m_DropdownPlayMode.options[1].text = MultiLanguageDef.Common_AutoPlay;
            }
            // Re-fitting is needed because translated captions can be wider or narrower than the
            // previous language's text.
            DropdownAdaption(m_DropdownPlayMode);
        }



        /// <summary>
        /// 添加监听。
        /// </summary>
        private void AddListeners()
        {
            // These listeners are detached by RemoveAllListeners while RefreshUIByItem writes
            // values, so the two methods must always cover the same six controls.
            m_DropdownPlayMode.onValueChanged.AddListener(new UnityAction<int>(OnPlayModeDropdownChanged));
            m_TglLoop.onValueChanged.AddListener(new UnityAction<bool>(OnLoopToggleChanged));
            m_TglAcrossSlider.onValueChanged.AddListener(new UnityAction<bool>(OnAcrossSliderToggleChanged));
            m_TglHideOnPlay.onValueChanged.AddListener(new UnityAction<bool>(OnHideOnPlayToggleChanged));
            m_TglNoneStyle.onValueChanged.AddListener(new UnityAction<bool>(OnNoneStyleToggleChanged));
            m_TglBackground.onValueChanged.AddListener(new UnityAction<bool>(OnBackgroundToggleChanged));
        }

        /// <summary>
        /// 删除所有监听。
        /// </summary>
        private void RemoveAllListeners()
        {
            // RemoveAllListeners clears every listener on these events, not only the ones
            // AddListeners attached.
            m_DropdownPlayMode.onValueChanged.RemoveAllListeners();
            m_TglLoop.onValueChanged.RemoveAllListeners();
            m_TglAcrossSlider.onValueChanged.RemoveAllListeners();
            m_TglHideOnPlay.onValueChanged.RemoveAllListeners();
            m_TglNoneStyle.onValueChanged.RemoveAllListeners();
            m_TglBackground.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// 初始化播放模式下拉。
        /// </summary>
        private void InitPlayModeDropdown()
        {
            // Rebuilds the options in a fixed order: index 0 is the click-start entry and index 1
            // the auto-play entry. The handler casts the index straight to AudioStartType, so this
            // order must match the enum values.
            if (m_DropdownPlayMode != null)
            {
                m_DropdownPlayMode.ClearOptions();
                m_DropdownPlayMode.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_Action_When_Click));
                m_DropdownPlayMode.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_AutoPlay));

                DropdownAdaption(m_DropdownPlayMode);
            }
        }

        /// <summary>
        /// Sizes both the caption and the drop-down list to fit the option texts.
        /// </summary>
        private void DropdownAdaption(Dropdown dropdown)
        {
            if (dropdown != null && dropdown.options != null && dropdown.options.Count > 0)
            {
                // The caption shows the currently chosen option, shortened with an ellipsis if it
                // is too wide.
                DropdownTitleAdaption(dropdown.captionText, dropdown.options[dropdown.value].text);

                //更换组件宽度以适应文本长度
                RectTransform rectTemplate = dropdown.template;
                // The widths are measured with the template's first child Text settings, so the
                // measurement matches the font actually shown in the list.
                Text content = rectTemplate.GetComponentInChildren<Text>();
                if (content != null)
                {
                    TextGenerationSettings settings = content.GetGenerationSettings(Vector2.zero);
                    TextGenerator generator = new TextGenerator();

                    //计算文本长度
                    float maxWidth = 0;
                    // Finds the widest option text; with no Text in the template, the template
                    // keeps its size.
                    foreach (Dropdown.OptionData option in dropdown.options)
                    {
                        float width = generator.GetPreferredWidth(option.text, settings);
                        if (maxWidth < width)
                        {
                            maxWidth = width;
                        }
                    }
                    // Extra width needed, with 22 units of padding added. Example: widest text 120
                    // and dropdown width 100 gives 120 + 10 + 12 - 100 = 42, so sizeDelta.x
                    // becomes 42. A text that fits gives a negative value, which is clamped to 0.
                    float emphasizeCount = maxWidth + 10f + 12f - dropdown.GetComponent<RectTransform>().rect.width;
                    // The second component is the template's current rect height, kept as it is.
                    rectTemplate.sizeDelta = new Vector2(emphasizeCount > 0 ? emphasizeCount : 0, rectTemplate.rect.height);
                }
            }
        }
        /// <summary>
        /// 下拉框标题栏适应文字长度
        /// </summary>
        private void DropdownTitleAdaption(Text captionText, string value)
        {
            // Writes the text into the caption and trims it until it plus an ellipsis fits the
            // caption's rect width.
            if (captionText != null)
            {
                try
                {
                    //flag变量表示对齐到最左侧
                    bool flag = true;
                    // The full text is assigned first, so preferredWidth in the loop measures the
                    // real string.
                    captionText.text = value;

                    TextGenerationSettings settings = captionText.GetGenerationSettings(Vector2.zero);
                    TextGenerator generator = new TextGenerator();
                    // Width of the ellipsis in the caption's font, reserved in the fit test so the
                    // appended dots also fit.
                    float maxWidth = generator.GetPreferredWidth("...", settings);
                    // Each pass cuts the string to the share of characters that fits. Example:
                    // rect width 100, preferred width 150, length 30 gives (100 / 150 * 30) - 1 =
                    // 19, so 19 characters stay and the width is tested again.
                    while (captionText.preferredWidth + maxWidth > captionText.rectTransform.rect.width)
                    {
                        int removeIndex = (int)(((captionText.rectTransform.rect.width / captionText.preferredWidth) * captionText.text.Length) - 1);
                        // Caps the index so each pass removes at least the last character, which
                        // keeps the loop moving when the ratio rounds to the full length.
                        removeIndex = Math.Min(removeIndex, captionText.text.Length - 1);
                        captionText.text = captionText.text.Remove(removeIndex);
                        flag = false;
                    }
                    // The ellipsis is added only when at least one cut was made; text that already
                    // fits is shown unchanged.
                    if (!flag)
                    {
                        captionText.text += "...";
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, for example Remove called with a negative index when the
                    // caption is very narrow, is logged and the caption keeps whatever text it had
                    // at that point.
                    Debug.LogError(ex);
                }
            }
        }
        /// <summary>
        /// 播放模式下拉菜单的值改变事件。
        /// </summary>
        private void OnPlayModeDropdownChanged(int value)
        {
            // The undo record wraps only the property change. The UI refresh, caption fit and
            // statistics run even when no audio item is selected.
            ItemAudio itemAudio = GetCurrentItemAudio();
            if (itemAudio != null)
            {
                UndoRedoItemAudio undoRedo = OnStartChangeAudio(itemAudio);
                // The dropdown index is cast directly to the enum, so index 0 and 1 must line up
                // with the AudioStartType values.
                itemAudio.StartType = (AudioStartType)value;
                OnEndChangeAudio(itemAudio, undoRedo);
            }
            RefreshUIState();

            // Re-fits the caption because the newly chosen option may have a different length.
            DropdownTitleAdaption(m_DropdownPlayMode.captionText, m_DropdownPlayMode.options[m_DropdownPlayMode.value].text);

            //统计
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            // The chosen index is sent as a string under the PlayMode key of the play-mode
            // statistics event.
            keyValues.Add("PlayMode", value.ToString());
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.AudioSetMenu_PlaymodeSet], keyValues);
        }

        /// <summary>
        /// 循环模式按钮值改变事件。
        /// </summary>
        private void OnLoopToggleChanged(bool isOn)
        {
            // Same change pattern as the play-mode handler: snapshot, set IsLoop, record, then
            // re-derive the style toggles from the new control state.
            ItemAudio itemAudio = GetCurrentItemAudio();
            if (itemAudio != null)
            {
                UndoRedoItemAudio undoRedo = OnStartChangeAudio(itemAudio);
                itemAudio.IsLoop = isOn;
                OnEndChangeAudio(itemAudio, undoRedo);
            }
            RefreshUIState();

            // Statistics are logged only when the toggle is switched on, whether or not an item
            // was changed.
            if (isOn)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.AudioSetMenu_LoopPlay]);
            }
        }
        /// <summary>
        /// 跨幻灯片播放按钮值改变事件。
        /// </summary>
        private void OnAcrossSliderToggleChanged(bool isOn)
        {
            // Sets IsCrossPPTPlay through the same undo snapshot pattern.
            ItemAudio itemAudio = GetCurrentItemAudio();
            if (itemAudio != null)
            {
                UndoRedoItemAudio undoRedo = OnStartChangeAudio(itemAudio);
                itemAudio.IsCrossPPTPlay = isOn;
                OnEndChangeAudio(itemAudio, undoRedo);
            }
            RefreshUIState();

            if (isOn)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.AudioSetMenu_AcrossSliderPlay]);
            }
        }
        /// <summary>
        /// 无样式按钮值改变事件。
        /// </summary>
        private void OnNoneStyleToggleChanged(bool isOn)
        {
            //只有开才走逻辑处理
            ItemAudio itemAudio = GetCurrentItemAudio();
            // Switching to no style resets all four settings in one undo step: loop, cross-slide
            // and hide-on-play off, start type set to click. Switching it off does nothing, since
            // another style state takes over.
            if (isOn)
            {
                if (itemAudio != null)
                {
                    UndoRedoItemAudio undoRedo = OnStartChangeAudio(itemAudio);
                    itemAudio.IsLoop = false;
                    itemAudio.IsCrossPPTPlay = false;
                    itemAudio.IsHideWhenPlay = false;
                    itemAudio.StartType = AudioStartType.click;
                    OnEndChangeAudio(itemAudio, undoRedo);

                    // The item is pushed back into the controls first, so RefreshUIState then sees
                    // the reset values.
                    RefreshUIByItem(itemAudio);
                    RefreshUIState();
                }
            }

            if (isOn)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.AudioSetMenu_NoneStyle]);
            }
        }
        /// <summary>
        /// 播放后隐藏按钮值改变事件。
        /// </summary>
        private void OnHideOnPlayToggleChanged(bool isOn)
        {
            // Sets IsHideWhenPlay through the same undo snapshot pattern.
            ItemAudio itemAudio = GetCurrentItemAudio();
            if (itemAudio != null)
            {
                UndoRedoItemAudio undoRedo = OnStartChangeAudio(itemAudio);
                itemAudio.IsHideWhenPlay = isOn;
                OnEndChangeAudio(itemAudio, undoRedo);
            }
            RefreshUIState();

            if (isOn)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.AudioSetMenu_HideOnPlay]);
            }
        }
        /// <summary>
        /// 背景音乐按钮值改变事件。
        /// </summary>
        private void OnBackgroundToggleChanged(bool isOn)
        {
            //只有开才走逻辑处理
            ItemAudio itemAudio = GetCurrentItemAudio();
            // Background style is the opposite preset: loop, cross-slide and hide-on-play on, with
            // auto start, all recorded as one undo step.
            if (isOn)
            {
                if (itemAudio != null)
                {
                    UndoRedoItemAudio undoRedo = OnStartChangeAudio(itemAudio);
                    itemAudio.IsLoop = true;
                    itemAudio.IsCrossPPTPlay = true;
                    itemAudio.IsHideWhenPlay = true;
                    itemAudio.StartType = AudioStartType.auto;
                    OnEndChangeAudio(itemAudio, undoRedo);

                    // Syncing the controls from the item makes RefreshUIState find every flag on
                    // with auto mode, so the background toggle stays selected.
                    RefreshUIByItem(itemAudio);
                    RefreshUIState();
                }
            }

            if (isOn)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.AudioSetMenu_BackGroundPlay]);
            }
        }

        /// <summary>
        /// 刷新UI。
        /// </summary>
        private void RefreshUIState()
        {
            //允许关闭全部Toggle状态
            m_TglGroupAutoStyle.allowSwitchOff = true;
            //自动播放样式可能与下方任何一个组合
            bool autoAllOn = m_TglAcrossSlider.isOn && m_TglLoop.isOn && m_TglHideOnPlay.isOn && m_DropdownPlayMode.value == 1;
            //无样式可能与下方任何一个组合
            bool noneAllOff = !m_TglAcrossSlider.isOn && !m_TglLoop.isOn && !m_TglHideOnPlay.isOn && m_DropdownPlayMode.value == 0;
            //设置uitoggle开关
            if (autoAllOn)
            {
                // Setting isOn here raises OnBackgroundToggleChanged when the value actually
                // changes, because its listener is still attached.
                m_TglBackground.isOn = true;
            }
            else if (noneAllOff)
            {
                // The none-style listener is detached around the assignment so its reset preset
                // does not run again and record another undo step.
                m_TglNoneStyle.onValueChanged.RemoveAllListeners();
                m_TglNoneStyle.isOn = true;
                m_TglNoneStyle.onValueChanged.AddListener(OnNoneStyleToggleChanged);
            }
            else
            {
                // Any mixed combination matches neither preset, so both style toggles in the group
                // are cleared; this needs allowSwitchOff, which was set to true above.
                m_TglGroupAutoStyle.SetAllTogglesOff();
            }
            //还原原始状态,一定要加这一行，否则当界面断开连接被隐藏时，toggle中设置ison无效
            m_TglGroupAutoStyle.allowSwitchOff = false;

            // Label colour index 2 is used for on and 3 for off; the same rule is applied to all
            // five toggles after their states settle.
            m_TglLoop.SetCurrentColor(m_TglLoop.isOn ? 2 : 3);
            m_TglAcrossSlider.SetCurrentColor(m_TglAcrossSlider.isOn ? 2 : 3);
            m_TglNoneStyle.SetCurrentColor(m_TglNoneStyle.isOn ? 2 : 3);
            m_TglHideOnPlay.SetCurrentColor(m_TglHideOnPlay.isOn ? 2 : 3);
            m_TglBackground.SetCurrentColor(m_TglBackground.isOn ? 2 : 3);
        }

        /// <summary>
        /// Re-syncs the bar with the current selection each time it is shown.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            RefreshPanel();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// With an audio item selected, the controls are enabled and filled from it; otherwise all
        /// of them are disabled and keep their previous values.
        /// </summary>
        protected override void RefreshPanel()
        {
            ItemAudio itemAudio = GetCurrentItemAudio();
            if (itemAudio != null)
            {
                InteractableAll(true);
                RefreshUIByItem(itemAudio);
            }
            else
            {
                InteractableAll(false);
            }
        }

        /// <summary>
        /// Extends the base enable/disable to the dropdown and all five toggles of this bar.
        /// </summary>
        protected override void InteractableAll(bool interactable)
        {
            base.InteractableAll(interactable);

            Interactable(m_DropdownPlayMode, interactable);
            Interactable(m_TglLoop, interactable);
            Interactable(m_TglAcrossSlider, interactable);
            Interactable(m_TglNoneStyle, interactable);
            Interactable(m_TglHideOnPlay, interactable);
            Interactable(m_TglBackground, interactable);
        }

        /// <summary>
        /// 根据ItemAudio刷新UI状态。
        /// </summary>
        /// <param name="itemAudio"></param>
        public void RefreshUIByItem(ItemAudio itemAudio)
        {
            // Listeners are removed before the values are written, so setting controls from the
            // item does not run the handlers that would write back into it and record undo steps.
            RemoveAllListeners();

            // With a null item these defaults apply: click index 0 and all flags off, which
            // RefreshUIState treats as the none style.
            int startType = 0;
            bool isCrossPPT = false;
            bool isHideWhenPlay = false;
            bool isLoop = false;
            bool startTypeSame = false;
            bool isCrossPPTSame = false;
            bool isHideWhenPlaySame = false;
            bool isLoopSame = false;
            int itemCount = 0; ;

            // The flags are copied from the item; itemCount stays 0 here, so each branch takes the
            // item's own value.
            if (itemAudio != null)
            {
                if (!startTypeSame)
                {
                    if (itemCount > 0 && (startType != (int)itemAudio.StartType))
                    {
                        startType = 0;
                        startTypeSame = true;
                    }
                    else
                    {
                        startType = (int)itemAudio.StartType;
                    }
                }
                if (!isCrossPPTSame)
                {
                    if (itemCount > 0 && (isCrossPPT != itemAudio.IsCrossPPTPlay))
                    {
                        isCrossPPT = false;
                        isCrossPPTSame = true;
                    }
                    else
                    {
                        isCrossPPT = itemAudio.IsCrossPPTPlay;
                    }
                }
                if (!isHideWhenPlaySame)
                {
                    if (itemCount > 0 && (isHideWhenPlay != itemAudio.IsHideWhenPlay))
                    {
                        isHideWhenPlay = false;
                        isHideWhenPlaySame = true;
                    }
                    else
                    {
                        isHideWhenPlay = itemAudio.IsHideWhenPlay;
                    }
                }
                if (!isLoopSame)
                {
                    if (itemCount > 0 && (isLoop != itemAudio.IsLoop))
                    {
                        isLoop = false;
                        isLoopSame = true;
                    }
                    else
                    {
                        isLoop = itemAudio.IsLoop;
                    }
                }
            }

            // These writes are silent because the listeners are still detached.
            m_DropdownPlayMode.value = startType;
            m_TglAcrossSlider.isOn = isCrossPPT;
            m_TglHideOnPlay.isOn = isHideWhenPlay;
            m_TglLoop.isOn = isLoop;

            // The listeners are reattached before RefreshUIState, so a preset toggle switched on
            // there does run its handler.
            AddListeners();
            RefreshUIState();
        }

        /// <summary>
        /// 获取当前在选中列表中的第一个音频组件，也可用作判断当前选中物体是否是音频组件。
        /// </summary>
        /// <returns></returns>
        private ItemAudio GetCurrentItemAudio()
        {
            // Rules: with exactly one selected item, it is returned if it is audio and otherwise
            // null. With several, only the last selected item is checked. An empty or null list
            // gives null.
            List<BaseInstance> list = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (list != null && list.Count == 1)
            {
                return list[0] as ItemAudio;
            }
            else if (list != null && list.Count > 0)
            {
                if (list[list.Count - 1] is ItemAudio)
                {
                    return list[list.Count - 1] as ItemAudio;
                }
            }

            return null;
        }
        /// <summary>
        /// Takes the "before" snapshot; it must be called before the item is changed. A null item
        /// gives a null recorder, which OnEndChangeAudio skips.
        /// </summary>
        private UndoRedoItemAudio OnStartChangeAudio(ItemAudio itemAudio)
        {
            UndoRedoItemAudio undoRedo = null;
            if (itemAudio != null)
            {
                undoRedo = new UndoRedoItemAudio();
                undoRedo.StartRecord(itemAudio);
            }
            return undoRedo;
        }
        /// <summary>
        /// Takes the "after" snapshot and pushes the operation to the undo manager only if IsVaild
        /// accepts it, so a change rejected there leaves no undo entry.
        /// </summary>
        private void OnEndChangeAudio(ItemAudio itemAudio, UndoRedoItemAudio undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord(itemAudio);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }

        }
        #endregion
    }
}
