/*
 * Drives the video property menu bar. On initialisation it loads a reset sub-bar from an asset
 * bundle, finds its dropdowns, toggles and style-paging buttons by hierarchy path, resolves the
 * media controllers from the dependency container, fills the dropdowns and builds six style slots.
 * RefreshPanel runs at initialisation, on enable and after a style is chosen from the list dialog;
 * it takes the current video from the selection, writes its settings into the controls and
 * rebuilds the order of style pages. Outside code registers value-changed callbacks through the
 * Add...Listener methods; each last callback is kept so RefreshUIByItem can detach them while it
 * sets control values and reattach them afterwards. Style preview, cancel and choose events from
 * the slots or the list dialog are forwarded to the handlers set with
 * SetVideoStyleChangedListener.
 */
using PriviZo.DataProvider;
using PriviZo.MediaComponent;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Autofac;
using ND3DPPTCommon;
using SylaTec;
using PriviZo;
using UnityEngine.Events;

namespace EltaTix
{
    public sealed class VideoMenuBar : MenuBarBase
    {
        /// <summary>
        /// Appended directly to Application.streamingAssetsPath by LoadAsset with no separator
        /// added, so the leading slash supplies the separator.
        /// </summary>
        private static string _videoMenuPrefabPath = @"/ThirdPlugins/3DPPTEditor/videoitemstyle.ab";

        private CustomDropdownComponent _dropdownPlayMode;
        private CustomDropdownComponent _dropdownShowType;
        private LabelChangedToggle _tglWindowPlay;
        private LabelChangedToggle _tglLoop;
        private LabelChangedToggle _tglSwitchEffect;
        private LabelChangedToggle _tglHidePlayer;
        private Text _textChangeShapeBtn;
        private Text _textEditBottom;

        /// <summary>
        /// Each of these six fields holds the last callback passed to the matching Add...Listener
        /// method; RemoveAllUIListener and ReAddUIListener detach and reattach exactly these.
        /// </summary>
        private UnityEngine.Events.UnityAction<int> _playerShowTypeEvt;
        private UnityEngine.Events.UnityAction<bool> _playInWindowEvt;
        private UnityEngine.Events.UnityAction<bool> _playEffectEvt;
        private UnityEngine.Events.UnityAction<int> _playerModeEvt;
        private UnityEngine.Events.UnityAction<bool> _playerLoopEvt;
        private UnityEngine.Events.UnityAction<bool> _hidePlayerEvt;

        /// <summary>
        /// 媒体编辑控制器
        /// </summary>
        private MediaEditControl _mediaEditCtrl;
        private MediaPlayControl _mediaPlayCtrl;

        /// <summary>
        /// In SetPlayerPlayModeDropdown these numbers are compared with the play-mode dropdown
        /// index: 0 selects the on-click caption and 1 the auto-play caption, while 2 matches
        /// neither case there.
        /// </summary>
        public enum PlayerModeType
        {
            Firstframe = 0,
            Mute = 1,
            Hideview = 2
        }

        public enum PlayerStartEventType
        {
            Click = 0,
            Enter = 1
        }

        /// <summary>
        /// 应用程式初始化并启动
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            // The reset sub-bar is optional: it is attached, with its local layout kept, only when
            // the bundle yields an object.
            GameObject resetObj = LoadABGameObject(Path.Combine(Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/resetitemmenubar.ab"));
            if (resetObj!=null)
            {
                resetObj.transform.SetParent(this.transform, false);
                resetObj.AddComponent<ResetItemMenuBar>();
            }

            // Every lookup below depends on these child names and paths existing; Transform.Find
            // returns null for a missing path, and reading .gameObject from that null throws.
            _dropdownPlayMode = transform.FindDeepChildComponent<CustomDropdownComponent>("PlayModeDropdown");
            _dropdownShowType = transform.FindDeepChildComponent<CustomDropdownComponent>("ShowTypeDropdown");
            _objPlayModePanel = transform.Find("VideoMainPanel/PlayModePanel").gameObject;
            _objShowTypePanel = transform.Find("VideoMainPanel/ShowTypePanel").gameObject;
            _objWindowPlayToggle = transform.Find("VideoMainPanel/WindowPlayToggle").gameObject;

            _btnUp = BindButton("VideoStylePanel/StylePart/TurnPage/BtnUp", OnUpPage);
            _btnDown = BindButton("VideoStylePanel/StylePart/TurnPage/BtnDown", OnDownPage);
            _btnMore = BindButton("VideoStylePanel/StylePart/TurnPage/BtnMore", OnMorePage);
            _defaultStyleGroup = transform.FindDeepChildComponent<RectTransform>("VideoStylePanel/StylePart/DefaultStyleGroup");
            // The first StyleItem under the group acts as the template that InitDefaultVideoStyle
            // clones; it is hidden so that only the clones are visible.
            _styleItemPrefab = _defaultStyleGroup.FindDeepChild("StyleItem").gameObject;
            _styleItemPrefab.gameObject.SetActive(false);
            _styleVideoStylePanel = transform.FindDeepChildComponent<RectTransform>("VideoStylePanel");
            if (_styleVideoStylePanel != null)
                _styleVideoStylePanel.gameObject.SetActive(false);
            // BindToggle's result is cast to LabelChangedToggle, so each of these toggles must
            // carry that component or the cast throws; the null-conditional leaves a null label
            // entry when the named label child is missing.
            _tglWindowPlay = (LabelChangedToggle)BindToggle("WindowPlayToggle", OnWindowPlayToggleChanged);
            _tglWindowPlay.Label = new Text[]{_tglWindowPlay.transform.Find("WindowPlayLabel")?.GetComponent<Text>()};
            _tglWindowPlay.SetLabelColor(new Color32(0x8f,0x8f, 0x8f, 0xff),new Color32(0xff, 0xff, 0xff, 0xff),new Color32(0xff, 0xff, 0xff, 0xff),new Color32(0x8f, 0x8f, 0x8f, 0xff));
            _tglLoop = (LabelChangedToggle)BindToggle("LoopToggle", OnLoopToggleChanged);
            _tglLoop.Label = new Text[]{_tglLoop.transform.Find("LoopLabel")?.GetComponent<Text>()};
            _tglLoop.SetLabelColor(new Color32(0x8f, 0x8f, 0x8f, 0xff), new Color32(0xff, 0xff, 0xff, 0xff), new Color32(0xff, 0xff, 0xff, 0xff), new Color32(0x8f, 0x8f, 0x8f, 0xff));
            _tglSwitchEffect = (LabelChangedToggle)BindToggle("SwitchEffectToggle", OnSwitchEffectToggleChanged);
            _tglSwitchEffect.Label = new Text[]{_tglSwitchEffect.transform.Find("SwitchEffectLabel")?.GetComponent<Text>()};
            _tglSwitchEffect.SetLabelColor(new Color32(0x8f, 0x8f, 0x8f, 0xff), new Color32(0xff, 0xff, 0xff, 0xff), new Color32(0xff, 0xff, 0xff, 0xff), new Color32(0x8f, 0x8f, 0x8f, 0xff));
            _tglHidePlayer = (LabelChangedToggle)BindToggle("HidePlayerToggle", OnHidePlayerToggleChanged);
            _tglHidePlayer.Label = new Text[] { _tglHidePlayer.transform.Find("HidePlayerLabel")?.GetComponent<Text>() };
            _tglHidePlayer.SetLabelColor(new Color32(0x8f, 0x8f, 0x8f, 0xff), new Color32(0xff, 0xff, 0xff, 0xff), new Color32(0xff, 0xff, 0xff, 0xff), new Color32(0x8f, 0x8f, 0x8f, 0xff));

            // Init hands this menu bar to the edit controller, so the controller has to be
            // resolved before anything it drives runs.
            _mediaEditCtrl = DependencyInjection.Container.Resolve<MediaEditControl>();
            _mediaEditCtrl.Init(this);
            _mediaPlayCtrl = DependencyInjection.Container.Resolve<MediaPlayControl>();

            // 初始化下拉列表内容
            InitPlayModeDropdown();
            // The dropdowns must be filled and the style slots created before RefreshPanel, since
            // RefreshPanel sets dropdown indexes and ShowPage writes into slots 0 to 5 of
            // _listDefaultStyleItem.
            InitShowTypeDropdown();
            InitDefaultVideoStyle();

            RefreshPanel();

            // Runs after the dropdowns are filled because it rewrites option texts only when the
            // expected number of options is already present.
            SetLanguage();
        }
        /// <summary>
        /// Attaches hover tips to each control, then re-labels the dropdown options in the same
        /// index order the Init...Dropdown methods use, and finally re-fits both captions and
        /// templates to the new text widths.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            MouseHoverTip.AddMouseHoverTip(_objPlayModePanel.gameObject, MultiLanguageDef.TIP_PlayModePanel_V, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_tglWindowPlay.gameObject, MultiLanguageDef.TIP_WindowPlayLabel,TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_tglSwitchEffect.gameObject, MultiLanguageDef.TIP_SwitchEffectToggle, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_objShowTypePanel.gameObject, MultiLanguageDef.TIP_ShowTypePanel, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_tglLoop.gameObject, MultiLanguageDef.TIP_LoopToggle_V, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_tglHidePlayer.gameObject, MultiLanguageDef.TIP_HidePlayerToggle, TextAnchor.MiddleLeft, true);
            // The count guards skip re-labelling when a dropdown holds fewer options than
            // expected, so a missing option never causes an index error here.
            if (_dropdownPlayMode.options != null && _dropdownPlayMode.options.Count >= 2)
            {
                _dropdownPlayMode.options[0].text = MultiLanguageDef.Common_Action_When_Click;
                _dropdownPlayMode.options[1].text = MultiLanguageDef.Common_AutoPlay;
            }

            if (_dropdownShowType.options != null && _dropdownShowType.options.Count >= 3)
            {
                _dropdownShowType.options[0].text = MultiLanguageDef.Common_FirstFram_Display;
                _dropdownShowType.options[1].text = MultiLanguageDef.Common_Sound_Off_Display;
                _dropdownShowType.options[2].text = MultiLanguageDef.Common_HideType_Display;
            }
            DropdownAdaption(_dropdownPlayMode);
            DropdownAdaption(_dropdownShowType);
        }

        /// <summary>
        /// Fits the caption to the currently selected option, then widens the option list template
        /// so that its widest option fits. Worked example: widest option 150, dropdown width 120,
        /// giving 150 + 22 - 120 = 52 as the template's sizeDelta.x; a widest option of 90 gives
        /// -8, which is clamped to 0.
        /// </summary>
        void DropdownAdaption(Dropdown dropdown)
        {
            if (dropdown != null && dropdown.options != null && dropdown.options.Count > 0)
            {
                DropdownTitleAdaption(dropdown.captionText, dropdown.options[dropdown.value].text);

                var template = dropdown.template;
                var optionText = template.GetComponentInChildren<Text>();
                if (optionText != null)
                {
                    // Measuring with Vector2.zero as the extent gives each option's unconstrained
                    // single-line width in the template text's font and size.
                    TextGenerationSettings settings = optionText.GetGenerationSettings(Vector2.zero);
                    var generator = new TextGenerator();
                    float maxWidth = 0;
                    foreach (var Option in dropdown.options)
                    {
                        float width = generator.GetPreferredWidth(Option.text, settings);
                        if (maxWidth < width)
                        {
                            maxWidth = width;
                        }
                    }
                    float width1 = maxWidth + 22 - dropdown.GetComponent<RectTransform>().rect.width;
                    template.sizeDelta = new Vector2(width1 > 0 ? width1 : 0, template.rect.height);
                }
            }

        }


        /// <summary>
        /// Shortens the caption until it fits, leaving room for "...", then appends the ellipsis
        /// only when something was cut. Each pass keeps a share of characters in proportion to the
        /// available width. Worked example: rect 100, text width 150, ellipsis 10, length 32,
        /// giving 100 / 160 * 32 - 1 = 19, so the text is cut to 19 characters and measured again.
        /// </summary>
        void DropdownTitleAdaption(Text captionText, string value)
        {
            if (captionText != null)
            {
                try
                {
                    bool isSubOnce = true;
                    captionText.text = value;
                    TextGenerationSettings settings = captionText.GetGenerationSettings(Vector2.zero);
                    var generator = new TextGenerator();
                    float width = generator.GetPreferredWidth("...", settings);
                    while (captionText.preferredWidth + width > captionText.rectTransform.rect.width)
                    {
                        // On a very narrow rect the computed index can drop below zero and make
                        // Remove throw; the catch below logs that error and leaves the caption at
                        // whatever length it had reached.
                        captionText.text = captionText.text.Remove((int) (captionText.rectTransform.rect.width / (captionText.preferredWidth + width) * (float)captionText.text.Length - 1));
                        isSubOnce = false;
                    }
                    // isSubOnce stays true only when the first measurement already fit, so
                    // untruncated text gets no ellipsis.
                    if (!isSubOnce)
                    {
                        captionText.text += "...";
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogError(exception);
                }
            } 
        }


        /// <summary>
        ///初始化播放方式下拉菜单
        /// </summary>
        void InitPlayModeDropdown()
        {
            if (_dropdownPlayMode != null)
            {
                // The option order is fixed: index 0 is on-click and index 1 is auto-play.
                // SetLanguage and SetPlayerPlayModeDropdown rely on these positions.
                _dropdownPlayMode.ClearOptions();
                _dropdownPlayMode.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_Action_When_Click));
                _dropdownPlayMode.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_AutoPlay));
                DropdownAdaption(_dropdownPlayMode);
            }
        }

        /// <summary>
        /// 初始化显示方式下拉菜单
        /// </summary>
        void InitShowTypeDropdown()
        {
            if (_dropdownShowType != null)
            {
                // The option order is fixed: index 0 is first frame, 1 is sound off and 2 is
                // hidden. SetLanguage and SetShowTypeDropdown rely on these positions.
                _dropdownShowType.ClearOptions();
                _dropdownShowType.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_FirstFram_Display));
                _dropdownShowType.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_Sound_Off_Display));
                _dropdownShowType.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_HideType_Display));
                DropdownAdaption(_dropdownShowType);
            }
        }

        /// <summary>
        /// 刷新下拉菜单
        /// </summary>
        public void RefreshUIByItem(ItemVideo item)
        {
            RemoveAllUIListener();//先移除所有组件事件再赋值，防止粘贴时诸如VideoURL等牵连组件值因响应了事件而多余操作

            // These defaults are what the controls show when item is null: index 0 on both
            // dropdowns and every toggle off.
            int playMode = 0;
            int showType = 0; 
            bool playInWindow = false;
            bool switchEffect = false;
            bool loop = false;
            bool hidePlayer = false;
            bool isMixStart=false;
            bool isMixMediaMode = false;
            bool isMixFullScreenMode = false;
            bool isMixSwitchEffect = false;
            bool isMixLoop = false;
            bool isMixCtrlsHide = false;
            // videoCount stays 0 in this method, so each videoCount > 0 comparison below is false
            // and every setting is copied straight from the item's data.
            int videoCount = 0;

            ItemVideo itemVideo = item;
            if (itemVideo != null)
            {
                if (!isMixStart)
                {
                    if (videoCount>0 && playMode != (int)itemVideo.ItemVideoData.StartSetting)
                    {
                        playMode = 0;
                        isMixStart=true;
                    }
                    else
                    {
                        // StartSetting, cast to int, is used directly as the play-mode dropdown
                        // index.
                        playMode = (int) itemVideo.ItemVideoData.StartSetting;
                    }
                }

                if (!isMixMediaMode)
                {
                    if (videoCount>0 && showType != (int)itemVideo.ItemVideoData.MediaMode)
                    {
                        showType = 0;
                        isMixMediaMode=true;
                    }
                    else
                    {
                        // MediaMode, cast to int, is used directly as the show-type dropdown
                        // index.
                        showType = (int) itemVideo.ItemVideoData.MediaMode;
                    }
                }

                if (!isMixFullScreenMode)
                {
                    // Only FullScreenMode == 1 turns the window-play toggle on; any other value
                    // shows it off.
                    if (videoCount>0 && playInWindow != (itemVideo.ItemVideoData.FullScreenMode == 1))
                    {
                        playInWindow = false;
                        isMixFullScreenMode=true;
                    }
                    else
                    {
                        playInWindow = (itemVideo.ItemVideoData.FullScreenMode == 1);
                    }
                }

                if (!isMixSwitchEffect)
                {
                    if (videoCount>0 && switchEffect != itemVideo.ItemVideoData.IsSwitchEffect)
                    {
                        switchEffect = false;
                        isMixSwitchEffect=true;
                    }
                    else
                    {
                        switchEffect = itemVideo.ItemVideoData.IsSwitchEffect;
                    }
                }

                if (!isMixLoop)
                {
                    if (videoCount>0 && loop != itemVideo.ItemVideoData.bLoop)
                    {
                        loop = false;
                        isMixLoop=true;
                    }
                    else
                    {
                        loop = itemVideo.ItemVideoData.bLoop;
                    }
                }

                if (!isMixCtrlsHide)
                {
                    if (videoCount>0 && hidePlayer != itemVideo.ItemVideoData.bCtrlsHide)
                    {
                        hidePlayer = false;
                        isMixCtrlsHide=true;
                    }
                    else
                    {
                        hidePlayer = itemVideo.ItemVideoData.bCtrlsHide;
                    }
                }
            }

            // Toggle.isOn and the dropdown value setters can raise their value-changed events;
            // because the callbacks were detached above, these writes do not reach outside code.
            SetPlayerPlayModeDropdown(playMode);
            SetShowTypeDropdown(showType);
            SetPlayInWindowToggle(playInWindow);
            SetSwitchEffectToggle(switchEffect);
            SetLoopToggle(loop);
            SetHidePlayerToggle(hidePlayer);

            // Reattaches the stored callbacks so that later user edits are reported again.
            ReAddUIListener();
        }

        /// <summary>
        /// 循环toggle点击事件
        /// </summary>
        private void OnLoopToggleChanged(bool isOn)
        {
           
        }

        /// <summary>
        /// Bound in OnInitialise with an empty body, as are the loop, switch-effect and hide-player
        /// handlers; changes reach outside code only through the callbacks added with the
        /// Add...Listener methods.
        /// </summary>
        private void OnWindowPlayToggleChanged(bool isOn)
        {

        }

        private void OnSwitchEffectToggleChanged(bool isOn)
        {
            
        }

        private void OnHidePlayerToggleChanged(bool isOn)
        {
           
        }

        /// <summary>
        /// Refreshing on every enable makes the panel show the current selection each time it
        /// appears.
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
        /// GetCurrentItemVideoList returns at most one item, so the two branches agree: one video
        /// enables and fills the controls, and none disables them. The style paging is rebuilt only
        /// when the media style option is on; otherwise the slot highlights stay cleared by
        /// InteractableStyle.
        /// </summary>
        protected override void RefreshPanel()
        {
            var items = this.GetCurrentItemVideoList();
            if (items.Count == 1)
            {
                this.InteractableAll(true);
                this.RefreshUIByItem(items[0]);
            }
            else
            {
                this.InteractableAll(false);
            }
            if (items.Count>0)
            {
                InteractableAll(true);
                InteractableStyle(true);
                if (EnvironmentConfig.IsUseMediaStyle)
                {
                    RefreshVideoStyleByItems(items);
                }
            }
            else
            {
                InteractableStyle(false);
            }
        }

        /// <summary>
        /// Applies the same state to the base controls, the two dropdowns, the four toggles and the
        /// style paging controls.
        /// </summary>
        protected override void InteractableAll(bool interactable)
        {
            base.InteractableAll(interactable);
            Interactable(_dropdownPlayMode, interactable);
            Interactable(_dropdownShowType, interactable);
            Interactable(_tglWindowPlay, interactable);
            Interactable(_tglLoop, interactable);
            Interactable(_tglSwitchEffect, interactable);
            Interactable(_tglHidePlayer, interactable);
            InteractableStyle(interactable);
        }

        /// <summary>
        /// Besides switching interactivity, this clears every slot's chosen mark; ShowPage or
        /// ChooseVideoStyle sets the mark again.
        /// </summary>
        private void InteractableStyle(bool interactable)
        {
            Interactable(_btnUp, interactable);
            Interactable(_btnDown, interactable);
            Interactable(_btnMore, interactable);
            foreach (var item in _listDefaultStyleItem)
            {
                item.Interactable(interactable);
                item.IsChoosedItem = false;
            }
        }

        /// <summary>
        /// Linear search of the dashed-line table; returns the first entry whose id matches, or
        /// null when none does.
        /// </summary>
        private float[] GetDashArray(int id)
        {
            foreach (var item in PriviZo.ShapeComponent.ShapeInfo.Instance.ListDashedLineData)
            {
                if (item.id == id)
                    return item.DashedArray;
            }
            return null;
        }

        /// <summary>
        /// Returns an empty list or a single video. With exactly one selected item that item is
        /// used, and with several the last one is used; if the item used is not an ItemVideo the
        /// list is empty. Example: a selection of a video followed by a non-video item returns
        /// nothing, so the controls are disabled.
        /// </summary>
        List<ItemVideo> GetCurrentItemVideoList()
        {
            var temp = new List<ItemVideo>();
            var itemStack = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (itemStack != null && itemStack.Count == 1)
            {
                var itemVideo = itemStack[0] as ItemVideo;
                if (itemVideo != null)
                {

                    temp.Add(itemVideo);
                }
            }
            //多选情况下只能编辑最后一项
            else if (itemStack != null && itemStack.Count > 0)
            {
                var itemVideo = itemStack[itemStack.Count-1] as ItemVideo;
                if (itemVideo != null)
                {
                    temp.Add(itemVideo);
                }
            }
            return temp;
        }

        /// <summary>
        /// 设置播放器播放模式下拉菜单当前值
        /// </summary>
        /// <param name="value"></param>
        public void SetPlayerPlayModeDropdown(int value)
        {
            // The caption is fitted before the index is set; a value other than 0 or 1 sets the
            // index without changing the caption.
            if (value == (int) PlayerModeType.Mute)
            {
                DropdownTitleAdaption(_dropdownPlayMode.captionText, MultiLanguageDef.Common_AutoPlay);
            }
            else if (value == (int) PlayerModeType.Firstframe)
            {
                DropdownTitleAdaption(_dropdownPlayMode.captionText, MultiLanguageDef.Common_Action_When_Click);
            }
            _dropdownPlayMode.value = value;
        }

        /// <summary>
        /// 显示方式下拉菜单当前值
        /// </summary>
        /// <param name="value"></param>
        public void SetShowTypeDropdown(int value)
        {
            // The value is checked against each of the three show-type indexes to pick its
            // caption; any other value sets the index without changing the caption.
            if (value == 0)
            {
                DropdownTitleAdaption(_dropdownShowType.captionText, MultiLanguageDef.Common_FirstFram_Display);
            }
            else if (value == 2)
            {
                DropdownTitleAdaption(_dropdownShowType.captionText, MultiLanguageDef.Common_HideType_Display);
            }
            else if (value == 1)
            {
                DropdownTitleAdaption(_dropdownShowType.captionText, MultiLanguageDef.Common_Sound_Off_Display);
            }
            _dropdownShowType.value = value;
        }

        /// <summary>
        /// 设置窗口内播放/全屏播放toggle的选中状态
        /// </summary>
        /// <param name="value"></param>
        public void SetPlayInWindowToggle(bool value)
        {
            // Setting isOn can fire onValueChanged, so callers that must not notify outside code
            // should detach the callbacks first, as RefreshUIByItem does.
            _tglWindowPlay.isOn = value;
        }

        /// <summary>
        /// 设置是否循环toggle的选中状态
        /// </summary>
        /// <param name="value"></param>
        public void SetLoopToggle(bool value)
        {
            _tglLoop.isOn = value;
        }

        /// <summary>
        /// 设置是否开启切换效果toggle的选中状态
        /// </summary>
        /// <param name="value"></param>
        public void SetSwitchEffectToggle(bool value)
        {
            _tglSwitchEffect.isOn = value;
        }

        /// <summary>
        /// 设置是否隐藏播放器toggle的选中状态
        /// </summary>
        /// <param name="value"></param>
        public void SetHidePlayerToggle(bool value)
        {
            _tglHidePlayer.isOn = value;
        }

        /// <summary>
        /// 添加播放器播放模式下拉菜单值改变事件监听
        /// </summary>
        /// <param name="evt"></param>
        public void AddPlrModeDropdownValChangedListener(UnityEngine.Events.UnityAction<int> evt)
        {
            // Without the dropdown the callback is neither registered nor stored.
            if (_dropdownPlayMode == null)
            {
                return;
            }

            // Only the latest callback is stored, and RemoveAllUIListener and ReAddUIListener act
            // on that one; it is registered on both of the custom dropdown's listener lists.
            _playerModeEvt = evt;
            _dropdownPlayMode.AddChooseValueListener(evt);
            _dropdownPlayMode.AddNonValueChangedListener(evt);
        }

        /// <summary>
        /// 添加显示方式下拉菜单值改变事件监听
        /// </summary>
        /// <param name="evt"></param>
        public void AddShowTypeDropdownValChangedListener(UnityEngine.Events.UnityAction<int> evt)
        {
            if (_dropdownShowType == null)
            {
                return;
            }

            // Stored for RemoveAllUIListener and ReAddUIListener, and registered on both of the
            // dropdown's listener lists.
            _playerShowTypeEvt = evt;
            _dropdownShowType.AddChooseValueListener(evt);
            _dropdownShowType.AddNonValueChangedListener(evt);
        }

        /// <summary>
        /// 添加是否开启切换效果toggle值改变事件监听
        /// </summary>
        /// <param name="evt"></param>
        public void AddPlrEfctModeToggleValChangedListener(UnityEngine.Events.UnityAction<bool> evt)
        {
            if (_tglSwitchEffect == null)
            {
                return;
            }

            // Stored so that RefreshUIByItem can detach it while it sets the toggle from item
            // data.
            _playEffectEvt = evt;
            _tglSwitchEffect.onValueChanged.AddListener(evt);
        }

        /// <summary>
        /// 添加是否循环toggle值改变事件监听
        /// </summary>
        /// <param name="evt"></param>
        public void AddPlrLoopToggleValChangedListener(UnityEngine.Events.UnityAction<bool> evt)
        {
            if (_tglLoop == null)
            {
                return;
            }

            // Stored so that RefreshUIByItem can detach it while it sets the toggle from item
            // data.
            _playerLoopEvt = evt;
            _tglLoop.onValueChanged.AddListener(evt);
        }

        /// <summary>
        /// 添加播放/全屏播放toggle值改变事件监听
        /// </summary>
        /// <param name="evt"></param>
        public void AddPlrInWindowToggleValChangedListener(UnityEngine.Events.UnityAction<bool> evt)
        {
            if (_tglWindowPlay == null)
            {
                return;
            }

            // Stored so that RefreshUIByItem can detach it while it sets the toggle from item
            // data.
            _playInWindowEvt = evt;
            _tglWindowPlay.onValueChanged.AddListener(evt);
        }

        /// <summary>
        /// 添加隐藏播放器toggle值改变事件监听
        /// </summary>
        /// <param name="evt"></param>
        public void AddHidePlayerToggleValChangedListener(UnityEngine.Events.UnityAction<bool> evt)
        {
            if (_tglHidePlayer == null)
            {
                return;
            }

            // Stored so that RefreshUIByItem can detach it while it sets the toggle from item
            // data.
            _hidePlayerEvt = evt;
            _tglHidePlayer.onValueChanged.AddListener(evt);
        }

        /// <summary>
        /// 移除开播方式，显示方式，窗口播放toggle，循环toggle值改变事件监听
        /// </summary>
        /// <param name="evt"></param>
        public void RemoveMediaPlayerMenuListners(UnityEngine.Events.UnityAction<int> modeEvt,
                                                  UnityEngine.Events.UnityAction<int> startEvt,
                                                  UnityEngine.Events.UnityAction<int> endEvt,
                                                  UnityEngine.Events.UnityAction<int> wndEvt)
        {
            // modeEvt is removed only from the play-mode dropdown and startEvt only from the
            // show-type dropdown, in both cases from the choose-value list; the non-value-changed
            // lists are left as they are.
            if (modeEvt != null) _dropdownPlayMode.RemoveChooseValueListener(modeEvt);
            if (startEvt != null) _dropdownShowType.RemoveChooseValueListener(startEvt);
           
            // Clears every runtime listener on the four toggles, not only those passed in; the
            // stored callback fields stay set, so the next RefreshUIByItem adds them back through
            // ReAddUIListener.
            _tglWindowPlay.onValueChanged.RemoveAllListeners();
            _tglLoop.onValueChanged.RemoveAllListeners();
            _tglSwitchEffect.onValueChanged.RemoveAllListeners();
            _tglHidePlayer.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Each removal is guarded by a null check, so a callback that was never registered is
        /// skipped.
        /// </summary>
        private void RemoveAllUIListener()
        {
            if (_playerModeEvt != null)
            {
                _dropdownPlayMode.RemoveChooseValueListener(_playerModeEvt);
                _dropdownPlayMode.RemoveNonValueChangedListener(_playerModeEvt);
            }
            if (_playerShowTypeEvt != null)
            {
                _dropdownShowType.RemoveChooseValueListener(_playerShowTypeEvt);
                _dropdownShowType.RemoveNonValueChangedListener(_playerShowTypeEvt);
            }
            if (_playInWindowEvt != null) _tglWindowPlay.onValueChanged.RemoveListener(_playInWindowEvt);
            if (_playEffectEvt != null) _tglSwitchEffect.onValueChanged.RemoveListener(_playEffectEvt);
            if (_playerLoopEvt != null) _tglLoop.onValueChanged.RemoveListener(_playerLoopEvt);
            if (_hidePlayerEvt != null) _tglHidePlayer.onValueChanged.RemoveListener(_hidePlayerEvt);
        }

        /// <summary>
        /// Re-adds all eight registrations without null checks, using whatever callbacks are
        /// currently stored.
        /// </summary>
        private void ReAddUIListener()
        {
            _dropdownPlayMode.AddChooseValueListener(_playerModeEvt);
            _dropdownPlayMode.AddNonValueChangedListener(_playerModeEvt);
            _dropdownShowType.AddChooseValueListener(_playerShowTypeEvt);
            _dropdownShowType.AddNonValueChangedListener(_playerShowTypeEvt);
            _tglWindowPlay.onValueChanged.AddListener(_playInWindowEvt);
            _tglSwitchEffect.onValueChanged.AddListener(_playEffectEvt);
            _tglLoop.onValueChanged.AddListener(_playerLoopEvt);
            _tglHidePlayer.onValueChanged.AddListener(_hidePlayerEvt);
        }

        #region VideoStyle
        private Button _btnUp;
        private Button _btnDown;
        private Button _btnMore;
        
        private RectTransform _defaultStyleGroup;
        private GameObject _styleItemPrefab;

        private RectTransform _styleVideoStylePanel;

        private GameObject _objPlayModePanel;
        private GameObject _objShowTypePanel;
        private GameObject _objWindowPlayToggle;

        /// <summary>
        /// Holds the six slot components created by InitDefaultVideoStyle; ShowPage addresses them
        /// by position on the page.
        /// </summary>
        private List<UIVideoStyleItem> _listDefaultStyleItem = new List<UIVideoStyleItem>();

        /// <summary>
        /// -1 means no single chosen style, for example before any refresh or when the selected
        /// items' styles differ.
        /// </summary>
        private int ChoosedVideoStyleID=-1;
        /// <summary>
        /// The full ordered list of style IDs that is paged through, rebuilt by
        /// RefreshVideoStyleByItems.
        /// </summary>
        private List<int> sortedPageVideoStyleID = new List<int>();
        /// <summary>
        /// The default common styles in a random order, shuffled once at initialisation so that the
        /// first page's picks stay stable between refreshes.
        /// </summary>
        private List<int> randomPageVideoStyleID = new List<int>();
        private int _showingPageIndex = 0;

        private UnityEngine.Events.UnityAction<int> _onPreviewVideoStyle;
        private UnityEngine.Events.UnityAction<int> _onCancelPreviewVideoStyle;
        private UnityEngine.Events.UnityAction<int> _onChooseVideoStyle;

        /// <summary>
        /// Serves both as the number of IDs per page and as the number of slot objects created.
        /// </summary>
        private const int PAGE_ITEM_COUNT = 6;

        

        void OnUpPage()
        {
            // An out-of-range page index is ignored by ShowPage, but the button states are still
            // recomputed.
            ShowPage(_showingPageIndex - 1);
        }

        void OnDownPage()
        {
            ShowPage(_showingPageIndex + 1);
        }

        /// <summary>
        /// Opens the full style list. GetWorldCorners fills the corners in the order bottom-left,
        /// top-left, top-right, bottom-right, so index 1 anchors the dialog at the group's top-left
        /// screen point.
        /// </summary>
        public void OnMorePage()
        {
            var dlg = UIManager.Instance.Open<DlgVideoStyleList>();
            Vector3[] rectCorners = new Vector3[4];
            _defaultStyleGroup.GetWorldCorners(rectCorners);
            Vector3 leftUpScreenPosition =
                (Vector3)
                    RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera,rectCorners[1]);
            dlg.InitList(leftUpScreenPosition,ChoosedVideoStyleID);
            // Choosing in the dialog also refreshes the panel, whereas choosing a slot only
            // updates the highlights.
            dlg.OnChoose = OnChooseVideoStyleFromList;
            dlg.onPreview = PreviewVideoStyle;
            dlg.onCancelPreview = CancelPreviewVideoStyle;
        }

        /// <summary>
        /// Shows one page of sortedPageVideoStyleID in the six slots. The page count rounds up: 14
        /// IDs give 14 / 6 = 2, plus 1 for the remainder, so 3 pages; page 2 covers indices 12 to
        /// 17, slots 0 and 1 get IDs 12 and 13, and slots 2 to 5 get StyleID -1.
        /// </summary>
        void ShowPage(int pageIndex)
        {
            int pageCount = 0;
            pageCount = sortedPageVideoStyleID.Count / PAGE_ITEM_COUNT;
            if (sortedPageVideoStyleID.Count%PAGE_ITEM_COUNT>0)
            {
                pageCount++;
            }
            if (pageIndex >= 0 && pageIndex < pageCount)
            {
                _showingPageIndex = pageIndex;
                var endIndex = pageIndex * PAGE_ITEM_COUNT + PAGE_ITEM_COUNT;
                for (int i = pageIndex * PAGE_ITEM_COUNT, j = 0; i < endIndex; i++, j++)
                {
                    if (i >= sortedPageVideoStyleID.Count)
                    {
                        _listDefaultStyleItem[j].StyleID = -1;
                        continue;
                    }
                    else
                    {
                        _listDefaultStyleItem[j].StyleID = sortedPageVideoStyleID[i];
                        if (ChoosedVideoStyleID == sortedPageVideoStyleID[i])
                        {
                            _listDefaultStyleItem[j].IsChoosedItem = true;
                        }
                        else
                        {
                            _listDefaultStyleItem[j].IsChoosedItem = false;
                        }
                    }
                }
            }
            // The buttons follow the requested index: with one page or fewer both are off, on the
            // first page only Down is on, on the last page only Up is on, and otherwise both are
            // on.
            if (pageCount <= 1)
            {
                Interactable(_btnUp, false);
                Interactable(_btnDown, false);
            }
            else if(pageIndex<=0)
            {
                Interactable(_btnUp, false);
                Interactable(_btnDown, true);
            }
            else if (pageIndex + 1 >= pageCount)
            {
                Interactable(_btnUp, true);
                Interactable(_btnDown, false);
            }
            else
            {
                Interactable(_btnUp, true);
                Interactable(_btnDown, true);
            }
        }

        /// <summary>
        /// 初始化默认的6个视频样式按钮
        /// </summary>
        void InitDefaultVideoStyle()
        {
            // Creates the six slots, each forwarding preview, cancel and choose events to this
            // menu bar.
            _showingPageIndex = 0;
            for (int i = 0; i < PAGE_ITEM_COUNT; i++)
            {
                var cpy = UnityEngine.Object.Instantiate(_styleItemPrefab);
                cpy.SetActive(true);
                cpy.transform.SetParent(_defaultStyleGroup, false);
                UIVideoStyleItem child = cpy.AddComponent<UIVideoStyleItem>();
                child.Init();
                child.onPreview = PreviewVideoStyle;
                child.onCancelPreview = CancelPreviewVideoStyle;
                child.OnChoose = ChooseVideoStyle;
                _listDefaultStyleItem.Add(child);
            }

            var pageStyle= VideoStyleData.Instance.getStyleByType(VideoStyleType.defaultCommonStyle);
            List<int> listAllID = new List<int>();
            randomPageVideoStyleID.Clear();
            foreach (var item in pageStyle)
            {
                listAllID.Add(item.id);
            }
            // Takes a random remaining ID on each pass, with Random.Range's upper bound exclusive,
            // until all are moved; every ordering of the IDs is equally likely.
            while (listAllID.Count>0)
            {
                var index = UnityEngine.Random.Range(0, listAllID.Count);
                randomPageVideoStyleID.Add(listAllID[index]);
                listAllID.RemoveAt(index);
            }

        }

        /// <summary>
        /// Builds the page order: the current style, or 0 when the items differ, then shuffled
        /// default styles until five entries exist, then the first with-text style, then every
        /// remaining style. Example: current ID 3 and shuffled [7, 3, 9, 4, 8] give 3, 7, 9, 4, 8,
        /// after which the with-text style fills the sixth place on the first page.
        /// </summary>
        void RefreshVideoStyleByItems(List<ItemVideo> items)
        {
            var styleChangeCount = 0;
            ChoosedVideoStyleID = -1;
            foreach (var item in items)
            {
                // Counts how often the ID changes while walking the items: IDs 3, 3, 5 count 2,
                // which marks the selection as mixed.
                if (ChoosedVideoStyleID != item.ItemVideoData.videoStyleID)
                {
                    ChoosedVideoStyleID = item.ItemVideoData.videoStyleID;
                    styleChangeCount++;
                }
            }

            sortedPageVideoStyleID.Clear();
            if (styleChangeCount > 1)
            {
                ChoosedVideoStyleID = -1;
                sortedPageVideoStyleID.Add(0);
            }
            else
            {
                sortedPageVideoStyleID.Add(ChoosedVideoStyleID);
            }

            for (int i = 0; i < randomPageVideoStyleID.Count; i++)
            {
                if (!sortedPageVideoStyleID.Contains(randomPageVideoStyleID[i]))
                {
                    sortedPageVideoStyleID.Add(randomPageVideoStyleID[i]);
                }
                // The size check follows the add, so the loop stops as soon as five IDs are
                // listed, leaving the sixth place on the first page for the with-text style.
                if (sortedPageVideoStyleID.Count >= 5)
                {
                    break;
                }
            }
            var videoStyleWithText= VideoStyleData.Instance.getStyleByType(VideoStyleType.defaultWithTextStyle);
            if (videoStyleWithText.Count>0)
            {
                if (!sortedPageVideoStyleID.Contains(videoStyleWithText[0].id))
                {
                    sortedPageVideoStyleID.Add(videoStyleWithText[0].id);
                }
            }

            // Appending only the IDs not yet listed keeps each style on exactly one page.
            foreach (var item in VideoStyleData.Instance.getAllStyleAsList())
            {
                if (!sortedPageVideoStyleID.Contains(item.id))
                {
                    sortedPageVideoStyleID.Add(item.id);
                }
            }
            // Every rebuild returns to the first page.
            _showingPageIndex = 0;
            ShowPage(_showingPageIndex);
        }

        /// <summary>
        /// Replaces all three handlers; null is allowed because each forwarder checks for it.
        /// </summary>
        public void SetVideoStyleChangedListener(UnityAction<int> onPreview, UnityAction<int> onCancelPreview, UnityAction<int> onChoose)
        {
            _onPreviewVideoStyle = onPreview;
            _onCancelPreviewVideoStyle = onCancelPreview;
            _onChooseVideoStyle = onChoose;
        }

        void PreviewVideoStyle(int ID)
        {
            if (_onPreviewVideoStyle != null)
            {
                _onPreviewVideoStyle(ID);
            }
        }

        void CancelPreviewVideoStyle(int ID)
        {
            if (_onCancelPreviewVideoStyle != null)
            {
                _onCancelPreviewVideoStyle(ID);
            }
        }

        /// <summary>
        /// After notifying the handler, RefreshPanel rebuilds the pages from the items' stored
        /// style IDs, so the list reflects whatever ID the item holds after the handler has run.
        /// </summary>
        void OnChooseVideoStyleFromList(int ID)
        {
            ChooseVideoStyle(ID);
            RefreshPanel();
        }


        /// <summary>
        /// The handler runs before the highlights change. Only slots currently showing the ID are
        /// marked, so a style chosen from another page leaves no slot highlighted until ShowPage
        /// displays it.
        /// </summary>
        void ChooseVideoStyle(int ID)
        {
            if (_onChooseVideoStyle != null)
            {
                _onChooseVideoStyle(ID);
            }
            ChoosedVideoStyleID = ID;
            foreach (var item in _listDefaultStyleItem)
            {
                if (item.StyleID == ID)
                {
                    item.IsChoosedItem = true;
                }
                else
                {
                    item.IsChoosedItem = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the named asset of type T from the video style bundle and returns whatever the
        /// loader yields; it is static and needs no menu bar instance.
        /// </summary>
        public static T LoadAsset<T>(string assetName) where T : UnityEngine.Object
        {
            string k = string.Format("{0}{1}", Application.streamingAssetsPath, _videoMenuPrefabPath);
            var t = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<T>(k, assetName);
            return t;
        }
    }
}
