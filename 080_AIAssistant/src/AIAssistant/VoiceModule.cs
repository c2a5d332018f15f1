/*
 * Routes recognized speech and messages from an external voice tool. Voice processors are named in
 * an ini file under StreamingAssets, created by reflection from the AIAssistant namespace and kept
 * in _voiceProcessorDic by name. From there they can be started, stopped or released, and their
 * default state can be rewritten in the file. OnGetQuestion offers a question to those processors
 * first and sends it to the AI web service only when none accepts it; the answer is then run as
 * one command or a command list, depending on MultiCommand. OnRecieveMsg decodes JSON messages by
 * their Header and forwards the handle, question, volume and device count to the matching
 * receivers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AIWebComponent;
using Common;
using CharacterComponent;
using MessageCommandFrame;
using UnityEngine;
using VoiceComponent;
using Newtonsoft.Json.Linq;

namespace AIAssistant
{
    public class VoiceModule
    {
        private static VoiceModule _instance;

        public static VoiceModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new VoiceModule();
                        }
                    }
                }
                return _instance;
            }
        }

        private bool _isWakeUpOpen = true;
        /// <summary>
        /// Dictionary key of the processor that SetVoiceWakeUp starts and stops; it only acts if a
        /// processor was loaded under this name.
        /// </summary>
        private string wakeUpKey = "AwakeAIVoice";
        private bool _initDone = false;
        //存储VoiceProcessor配置信息的路径
        private string _voiceModuleConfigPath =
            Path.Combine(Application.streamingAssetsPath, "VoiceModuleConfig/VoiceModuleConfig.ini");
        /// <summary>
        /// Keyed by the class name from the ini file, which is also the name LoadVoiceProcessor
        /// resolves; every method here skips null entries.
        /// </summary>
        private Dictionary<string, IVoiceProcessor> _voiceProcessorDic = new Dictionary<string, IVoiceProcessor>();

        public System.Action<string> OnGetQuestionAction;
        public System.Action<string> OnGetAnswerAction;
        public System.Action<float> OnGetVolume;
        public System.Action<int> OnGetDeviceNum;
        private System.Action onInitComplete;

        bool _isMicroPhoneOpen;
        public bool IsMicroPhoneOpen { get { return _isMicroPhoneOpen; } }

        private VoiceModule()
        {
        }


        public void Initialize()
        {

        }

        private void CheckIFShowMicroUI()
        {
        }

        private void OnOpenMicroPhone()
        {
            // Keeps the flag and the voice component's enabled state together; OnCloseMicroPhone
            // undoes both.
            _isMicroPhoneOpen = true;
            VoiceComponent.VoiceCompModule.Instance.SetVoiceModuleEnable(true);
        }

        private void OnCloseMicroPhone()
        {
            _isMicroPhoneOpen = false;
            VoiceComponent.VoiceCompModule.Instance.SetVoiceModuleEnable(false);
        }

        public bool IsVoiceExeExist()
        {
            return false;
        }

        /// <summary>
        /// 设置语音唤醒
        /// </summary>
        /// <param name="bOpen"></param>
        public void SetVoiceWakeUp(bool bOpen)
        {
            // The flag is stored even when no processor exists under wakeUpKey, in which case the
            // start or stop does nothing.
            _isWakeUpOpen = bOpen;
            if (_isWakeUpOpen)
            {
                //打开麦克风
                StartVoiceProcessor(wakeUpKey);
            }
            else
            {
                //关闭麦克风
                StopVoiceProcessor(wakeUpKey);
            }
        }

        /// <summary>
        /// 打开麦克风
        /// </summary>
        public void StartVoiceProcessor(string key)
        {
            // Unknown keys and null entries are ignored.
            if (_voiceProcessorDic.ContainsKey(key) && _voiceProcessorDic[key] != null)
            {
                _voiceProcessorDic[key].Start();
            }
        }

        public bool ProcessVoice(string voice)
        {
            bool ret = false;
            foreach (var item in _voiceProcessorDic.Keys)
            {
                if (_voiceProcessorDic[item] != null)
                {
                    // || short-circuits: once one processor returns true, later ones are not
                    // called for this voice and the result is true. With no processors the result
                    // is false.
                    ret = ret || _voiceProcessorDic[item].ProcessVoice(voice);
                }
            }
            return ret;
        }

        /// <summary>
        /// 关闭麦克风
        /// </summary>
        public void StopVoiceProcessor(string key)
        {
            if (_voiceProcessorDic.ContainsKey(key) && _voiceProcessorDic[key] != null)
            {
                _voiceProcessorDic[key].Stop();
            }
        }

        public void DoRelease()
        {
            foreach (var item in _voiceProcessorDic.Keys)
            {
                if (_voiceProcessorDic[item] != null)
                {
                    // Each processor is stopped before it is unloaded. The dictionary is then
                    // emptied, so StartVoiceProcessor, StopVoiceProcessor and ProcessVoice find
                    // nothing until processors are loaded again.
                    _voiceProcessorDic[item].Stop();
                    _voiceProcessorDic[item].UnLoad();
                }
            }

            _voiceProcessorDic.Clear();
            _initDone = false;
        }

        /// <summary>
        /// 根据VoiceProcessor名称修改ini文件，
        /// 从而更新下次加载时的VoiceProcessor的默认运行状态
        /// </summary>
        /// <param name="processor">语音处理器VoiceProcessor的类名（貌似不需要加命名空间）</param>
        /// <param name="defaultRunning">是否需要默认运行</param>
        /// <param name="onCompletedCallback">文件写入完成后的回调</param>
        public void SetVoiceProcessorConfig(string processor, bool defaultRunning, Action onCompletedCallback = null)
        {
            try
            {
                // A missing file does nothing, and onCompletedCallback is not called.
                if (File.Exists(_voiceModuleConfigPath))
                {

                    FileHelper.ReadAllText(_voiceModuleConfigPath, content =>
                    {
                        // Only \r\n separates lines, so a file using bare \n is treated as one
                        // line; empty lines are dropped and do not come back when the file is
                        // rewritten.
                        string[] data = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < data.Length; i++)
                        {
                            string realData = data[i].Trim();
                            // A prefix test on the trimmed line, so processor "A" also rewrites a
                            // line "AB=0". Example: "A=0" with defaultRunning true becomes "A=1".
                            if (realData.StartsWith(processor))
                            {
                                string auto = defaultRunning ? "1" : "0";
                                data[i] = string.Format("{0}={1}", processor, auto);
                            }
                        }

                        StringBuilder _builder = new StringBuilder();
                        for (int i = 0; i < data.Length; i++)
                        {
                            // Every line is written trimmed and followed by \r\n, the last line
                            // included.
                            _builder.Append(data[i].Trim());
                            _builder.Append("\r\n");
                        }
                        // The callback is passed to the write rather than called here.
                        FileHelper.WriteAllText(_voiceModuleConfigPath, _builder.ToString(), onCompletedCallback);
                    });
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("## Uni Error ## cls:VoiceModule func:SetVoiceProcessorConfig info:{0}", ex);
            }
        }

        public void QueryMicroPhoneDeviceNum()
        {
        }

        public bool OnRecieveMsg(string msg)
        {
            bool ProcessSuccess = false;
            Newtonsoft.Json.Linq.JObject recieveData;
            // Returns false when msg is not a JSON object or has no non-empty Header.
            if (Common.JsonHelperUtility.LoadJsonFromString<Newtonsoft.Json.Linq.JObject>(msg, out recieveData))
            {
                string Header = Common.JsonHelperUtility.GetJObjStrValByKey(recieveData, "Header");
                if (!string.IsNullOrEmpty(Header))
                {
                    // Any non-empty Header counts as processed, including unknown headers,
                    // "Message" and values that fail to parse.
                    ProcessSuccess = true;
                    string value = string.Empty;
                    if (Header.Equals("Hwnd"))
                    {
                        value = Common.JsonHelperUtility.GetJObjStrValByKey(recieveData, "Value");
                        if (!string.IsNullOrEmpty(value))
                        {
                            uint hwnd = 0;
                            // The value must fit in an unsigned 32-bit integer; it is then wrapped
                            // as an IntPtr and handed to ExternalExeModule.SetSpeechToolHWND.
                            if (uint.TryParse(value, out hwnd))
                            {
                                //缓存语音工具的hwnd
                                VoiceComponent.ExternalExeModule.Instance.SetSpeechToolHWND(new IntPtr(hwnd));
                            }
                        }
                    }
                    else if (Header.Equals("Message"))
                    {

                    }
                    else if (Header.Equals("Voice"))
                    {
                        // The question text replaces msg and goes to the voice component's
                        // question receiver, not straight to OnGetQuestion.
                        msg = Common.JsonHelperUtility.GetJObjStrValByKey(recieveData, "Value");
                        DebugLog.Info("question:" + msg);
                        if (VoiceCompModule.Instance.onRecieveQuestionAction != null)
                        {
                            VoiceCompModule.Instance.onRecieveQuestionAction(msg);
                        }
                    }
                    else if (Header.Equals("Volume"))
                    {
                        value = Common.JsonHelperUtility.GetJObjStrValByKey(recieveData, "Value");
                        float volume = 0;
                        // Parsed with the current culture. For example,
                        // {"Header":"Volume","Value":"0.5"} calls OnGetVolume(0.5) and returns
                        // true, while an unparsable value returns true with no call.
                        if (float.TryParse(value, out volume))
                        {
                            if (OnGetVolume != null)
                            {
                                OnGetVolume(volume);
                            }
                        }
                    }
                    else if (Header.Equals("DeviceNum"))
                    {
                        value = Common.JsonHelperUtility.GetJObjStrValByKey(recieveData, "Value");
                        int num = 0;
                        // Same pattern as Volume: only a valid int reaches OnGetDeviceNum.
                        if (int.TryParse(value, out num))
                        {
                            if (OnGetDeviceNum != null)
                            {
                                OnGetDeviceNum(num);
                            }
                        }
                    }
                }
            }

            return ProcessSuccess;
        }

        /// <summary>
        /// 加载VoiceProcessorConfig信息
        /// </summary>
        /// <param name="onCompletedCallback"></param>
        private void LoadConfig(Action onCompletedCallback = null)
        {
            try
            {
                if (File.Exists(_voiceModuleConfigPath))
                {
                    FileHelper.ReadAllText(_voiceModuleConfigPath, (content) =>
                    {
                        string[] data = content.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < data.Length; i++)
                        {
                            string realData = data[i].Trim();
                            if (!string.IsNullOrEmpty(realData))
                            {
                                // Split on '=': "A = 1" gives key "A" and value "1". Text after a
                                // second '=' is dropped, and a line without '=' makes the [1]
                                // index throw.
                                string key = realData.Split('=')[0].Trim();
                                string value = realData.Split('=')[1].Trim();
                                LoadVoiceProcessor(key, value);
                            }
                        }
                        // Called after every line has been handled, whether or not each processor
                        // loaded, since LoadVoiceProcessor logs its own failures.
                        if (onCompletedCallback != null)
                            onCompletedCallback();
                    });
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("## Uni Error ## cls:VoiceModule func:LoadConfig info:{0}", ex);
            }
        }

        /// <summary>
        /// 加载VoiceProcessor实例
        /// </summary>
        /// <param name="key">VoiceProcessor类型名</param>
        /// <param name="value">"0"或"1",0,表示该VoiceProcessor不需要启动,1表示需要启动</param>
        private void LoadVoiceProcessor(string key, string value)
        {
            try
            {
                string nameSpace = "AIAssistant";
                // Type.GetType with a namespace-qualified name searches only the calling assembly
                // and the core library, so the class must live in this assembly under AIAssistant.
                // An unknown name yields null and the next line throws, which the catch logs.
                Type type = Type.GetType(string.Format("{0}.{1}", nameSpace, key));
                // Needs a public parameterless constructor; a type that is not an IVoiceProcessor
                // becomes null and is skipped.
                var processorObj = Activator.CreateInstance(type) as IVoiceProcessor;
                if (processorObj != null)
                {
                    processorObj.Load();
                    // Only the exact string "1" starts the processor; any other value leaves it
                    // loaded but not started.
                    if (value == "1")
                    {
                        processorObj.Start();
                    }
                    // Indexer assignment, so loading the same key again replaces the stored
                    // instance.
                    _voiceProcessorDic[key] = processorObj;
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("## Uni Error ## cls:VoiceModule func:LoadVoiceProcessor info:{0}", ex);
            }
        }

        public void OnGetQuestion(string question)
        {
            DebugLog.Info(string.Format("{0} 问题: {1}", DateTime.Now.ToString(), question));

            // The exact phrase "回去" calls CommandInternal.Hide, and processing still continues
            // below.
            if (question == "回去")
            {
                CommandInternal.Hide("");
            }
            // The web request is sent only when no processor accepted the question; its reply
            // comes back through OnGetAnswer.
            if (!this.ProcessVoice(question))
                AIWebComponent.AIWebModule.Instance.RequestAIWebServer(question, OnGetAnswer);

            // Listeners hear about every question, whether it was handled locally or sent to the
            // web.
            if(OnGetQuestionAction != null)
            {
                OnGetQuestionAction(question);
            }
        }

        void OnGetAnswer(string question, string answer)
        {
            DebugLog.Info(string.Format("{0} 回答: {1}", DateTime.Now.ToString(), answer));
            // MultiCommand is read for each answer to pick the list or single manager; the second
            // argument is "question:" followed by the question text.
            if (ConfigManager.Instance.SettingData.MultiCommand)
            {
                MessageCommandFrame.MessageCommandListManager.Instance.BuildAndRunCommandList(answer, "question:" + question);
            }
            else
            {
                MessageCommandFrame.MessageCommandManager.Instance.BuildAndRunCommand(answer, "question:" + question);
            }

            if (OnGetAnswerAction != null)
            {
                OnGetAnswerAction(answer);
            }
        }

        private static object _locker = new object();
    }
}
