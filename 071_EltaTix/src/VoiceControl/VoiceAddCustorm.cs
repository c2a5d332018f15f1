/*
 * Drives a dialog where the user sets a custom voice command and an optional wake-up command for
 * one keyword. OnEnter binds the UI fields and must run before Init, which caps both inputs at 20
 * characters, loads the current texts and wires the buttons and end-edit handlers. The end-edit
 * handlers give early feedback for each field. The confirm handler re-reads both inputs, repeats
 * every check against the shared VoiceSettingProxy, and then builds a VoiceControlOperation. Only
 * an entry that passes every check reaches the caller's completeClick, together with the stored
 * keyword, while close and cancel both just call closeClick.
 */
using System;
using ND3DPPTCommon.Extension;
using EltaTix.VoiceControl.DataModel;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix.VoiceControl
{
    public class VoiceAddCustorm : DlgModelBase
    {
        //关闭按钮
        [TransformBind("bg/title/close", typeof(Button))]
        private Button _closeBtn;

        //标题文本
        [TransformBind("bg/center/title", typeof(Text))]
        private Text _titleTxt;

        //语音指令输入框
        [TransformBind("bg/center/VoiceCommondInputField", typeof(InputField))]
        private InputField _voiceInput;

        // 语音指令不能超过20个字
        [TransformBind("bg/center/Text", typeof(Transform))]
        private Transform _voiceNoteText;

        //语音指令输入框内占位符显示
        [TransformBind("bg/center/VoiceCommondInputField/Placeholder", typeof(Text))]
        private Text _voiceInputPlaceholderText;

        //语音指令输入框提示信息
        [TransformBind("bg/center/errortips", typeof(Text))]
        private Text _voiceErrorTips;

        //唤醒指令输入框
        [TransformBind("bg/center/WakeupCommondInputField", typeof(InputField))]
        private InputField _wakeupInput;

        //唤醒指令输入框提示信息
        [TransformBind("bg/center/commonderrortips", typeof(Text))]
        private Text _wakeupErrorTips;

        //取消按钮
        [TransformBind("bg/bottom/cancel", typeof(Button))]
        private Button _cancelBtn;

        //确定按钮
        [TransformBind("bg/bottom/complete", typeof(Button))]
        private Button _completeBtn;

        /// <summary>
        /// _keyword is handed back unchanged with the result, and _guid is passed to every proxy
        /// lookup for this entry.
        /// </summary>
        private string _keyword;
        private string _guid;
        private VoiceSettingProxy _proxy;
        /// <summary>
        /// These hold the last known texts: Init seeds them from the caller, and the confirm
        /// handler overwrites them from the input fields.
        /// </summary>
        private string _voiceInputMes;
        private string _wakeupInputMes;

        protected override void OnEnter()
        {
            base.OnEnter();
            // The dialog body is the "bg" child, so the adapter is added to it rather than to the
            // root.
            UnityEngine.Transform dlg = transform.Find("bg")?.GetComponent<Transform>();
            dlg.AddComponent<UIMiddleCenterAdapter>();

            // Fills every TransformBind field from the hierarchy; Init and all handlers use those
            // fields, so Init has to come after OnEnter.
            this.AutoSetField(transform);
            _voiceErrorTips.color = Color.red;
            _wakeupErrorTips.color = Color.red;
        }

        public void Init(VoiceSettingProxy proxy, string keyword, string guid, string wakeupCommond, string voiceCommd,
            Action closeClick, Action<string, VoiceControlOperation> completeClick)
        {
            // The InputField enforces the 20-character cap itself, so none of the validation below
            // checks length.
            _voiceInput.characterLimit = 20;
            _wakeupInput.characterLimit = 20;

            _guid = guid;
            _proxy = proxy;
            _keyword = keyword;
            _voiceInputMes = voiceCommd;
            _wakeupInputMes = wakeupCommond;

            // A red asterisk marks the field as required, and the keyword being configured is
            // quoted in the prompt.
            _titleTxt.text = $"<color=#FF0000>*</color>　你想用什么指令来实现“{keyword}”:";
            _wakeupInput.text = _wakeupInputMes;
            _voiceInput.text = _voiceInputMes;
            _voiceInputPlaceholderText.text = "请输入语音指令，如“请翻页”";
            _voiceErrorTips.text = string.Empty;
            _wakeupErrorTips.text = string.Empty;

            // Both callbacks are captured by the listeners and invoked with ?., so either may be
            // null.
            InitEvent(closeClick, completeClick);
        }

        private void InitEvent(Action closeClick, Action<string, VoiceControlOperation> completeClick)
        {
            _closeBtn.onClick.AddListener(() => { closeClick?.Invoke(); });
            _cancelBtn.onClick.AddListener(() => { closeClick?.Invoke(); });
            _completeBtn.onClick.AddListener(() => { OnCompleteBtnClick(completeClick); });
            _voiceInput.onEndEdit.AddListener(OnVoiceInputEndEdit);
            _wakeupInput.onEndEdit.AddListener(OnWakeUpInputEndEdit);
        }

        //点击确定逻辑处理
        private void OnCompleteBtnClick(Action<string, VoiceControlOperation> completeClick)
        {
            // Reading the fields directly means the result never depends on whether the end-edit
            // handlers ran or what their tips still show.
            _wakeupInputMes = _wakeupInput.text;
            _voiceInputMes = _voiceInput.text;
            // Only the voice command must be non-empty; an empty wake-up command passes this step.
            if (string.IsNullOrEmpty(_voiceInputMes))
            {
                _voiceErrorTips.text = "语音指令不能为空，请重新输入";
                return;
            }

            // Both inputs are tested before reporting, and any failure, including a wake-up one,
            // is shown in the voice tip.
            bool wakeupHasWhiteSpaceAndPunctuation =
                VoiceInputRuleTool.IsWhiteSpaceAndPunctuation(_wakeupInputMes);
            bool voiceHasWhiteSpaceAndPunctuation =
                VoiceInputRuleTool.IsWhiteSpaceAndPunctuation(_voiceInputMes);
            if (wakeupHasWhiteSpaceAndPunctuation || voiceHasWhiteSpaceAndPunctuation)
            {
                _voiceErrorTips.text = "存在空格或标点符号，请重新输入";
                return;
            }

            // Rejects, in order: identical wake-up and voice commands, a wake-up command already
            // used as another voice command, a voice command already used as a voice command, and
            // a voice command already used as a wake-up command. For example, wake-up "翻页" with
            // voice "翻页" fails on the first test before the proxy is asked.
            if (_wakeupInputMes == _voiceInputMes || _proxy.FindOperationByVoice(_wakeupInputMes, _guid) ||
                _proxy.FindOperationByVoice(_voiceInputMes, _guid) ||
                _proxy.FindOperationByWakeupCommond(_voiceInputMes, _guid))
            {
                _voiceErrorTips.text = "所输入指令和其他语音指令或唤醒指令相同";
                return;
            }

            // Clears any earlier error; JumpPageIndex -1 is the same value the jump dialog reads
            // as having no stored page.
            _voiceErrorTips.text = string.Empty;
            var operation = new VoiceControlOperation();
            operation.Guid = _guid;
            operation.WakeupCommond = _wakeupInputMes;
            operation.VoiceCommond = _voiceInputMes;
            operation.JumpPageIndex = -1;
            completeClick?.Invoke(_keyword, operation);
        }

        //语音指令输入框结束输入
        private void OnVoiceInputEndEdit(string mes)
        {
            // The empty check comes first, so the format and duplicate rules never see an empty
            // voice command.
            if (string.IsNullOrEmpty(mes))
            {
                _voiceErrorTips.text = "语音指令不能为空，请重新输入";
                return;
            }

            //检查自定义语音指令格式 
            bool hasWhiteSpaceAndPunctuation = VoiceInputRuleTool.IsWhiteSpaceAndPunctuation(mes);
            if (hasWhiteSpaceAndPunctuation)
            {
                _voiceErrorTips.text = "存在空格或标点符号，请重新输入";
                return;
            }

            //自定义语音指令在所有全局唤醒指令和语音指令中不能有任意一个重复
            if (_proxy.FindOperationByVoice(mes, _guid) ||
                _proxy.FindOperationByWakeupCommond(mes, _guid) ||
                _voiceInput.text == _wakeupInput.text)
            {
                _voiceErrorTips.text = "所输入指令和其他语音指令或唤醒指令相同";
                return;
            }

            _voiceErrorTips.text = string.Empty;
        }

        //自定义唤醒指令输入框结束输入
        private void OnWakeUpInputEndEdit(string mes)
        {
            //检测自定义唤醒指令格式 
            bool hasWhiteSpaceAndPunctuation = VoiceInputRuleTool.IsWhiteSpaceAndPunctuation(mes);
            if (hasWhiteSpaceAndPunctuation)
            {
                _wakeupErrorTips.text = "存在标点符号，请重新输入";
                return;
            }

            //自定义语音指令在所有全局唤醒指令和语音指令中不能有任意一个重复
            if (_proxy.FindOperationByVoice(mes, _guid) || _voiceInput.text == _wakeupInput.text)
            {
                _wakeupErrorTips.text = "所输和其他语音指令相同";
                return;
            }

            // A tip is cleared only when both checks pass, so it stays until the field is
            // corrected and edited again.
            _wakeupErrorTips.text = string.Empty;
        }
    }
}
