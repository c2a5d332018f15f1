/*
 * Connects an external speech-recognition process to listeners inside the app. The singleton keeps
 * a multicast delegate of listeners. The first registration launches the recognizer executable
 * from StreamingAssets, but only outside the editor and only when the file exists; removing the
 * last listener quits it. Each raw message is parsed as a JSON object whose "Header" picks the
 * handling: "Voice" passes its "Value" string to the listeners, "Volume" and "DeviceNum" are only
 * logged, and all others are dropped. The runing flag keeps start and quit from repeating.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VoiceComponent;

namespace EltaTix.AI
{
    /// <summary>
    /// 语音信息管理类
    /// </summary>
    public class VoiceMessageManager
    {
        /// <summary>
        /// 单例对象
        /// </summary>
        static VoiceMessageManager instance = null;

        /// <summary>
        /// 锁对象
        /// </summary>
        static readonly object locker = new object();

        /// <summary>
        /// 消息响应委托
        /// </summary>
        private Action<string> onRecieveMessageAction;

        /// <summary>
        /// 得到实例
        /// </summary>
        /// <returns></returns>
        public static VoiceMessageManager Instance()
        {
            // Double-checked locking: the lock is taken only while no instance exists, and the
            // inner test stops two threads from each creating one.
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new VoiceMessageManager();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// 成功启动标识
        /// </summary>
        bool runing = false;

        /// <summary>
        /// 私有构造
        /// </summary>
        private VoiceMessageManager()
        {

        }

        /// <summary>
        /// 监听消息
        /// </summary>
        /// <param name="onGetMessage"></param>
        public void RegisterMessageListener(Action<string> onGetMessage)
        {
            // Each call adds one more subscription, so registering the same handler twice delivers
            // every message to it twice.
            onRecieveMessageAction += onGetMessage;
            // Start is called on every registration but does nothing once runing is set.
            Start();
        }

        /// <summary>
        /// 取消监听消息
        /// </summary>
        /// <param name="onGetMessage"></param>
        public void UnRegisterMessageListener(Action<string> onGetMessage)
        {
            onRecieveMessageAction -= onGetMessage;
            // The delegate becomes null only after the last handler is removed, which is the
            // signal to stop the module.
            if (onRecieveMessageAction == null)
            {
                Quit();
            }
        }

        /// <summary>
        /// 启动语音模块
        /// </summary>
        private void Start()
        {
            if (!runing)
            {
                // In the editor the module is never launched, so listeners receive no voice
                // messages there.
                if (!Application.isEditor)
                {
                    string exePath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/NatureLanProcess/NatureLanProcess.exe");

                    // If the executable is missing, runing stays false and the next registration
                    // tries again.
                    if (File.Exists(exePath))
                    {
                        VoiceSetting settings = new VoiceSetting();
                        // The module is initialized with a default VoiceSetting before any
                        // listener is attached to it.
                        VoiceCompModule.Instance.Initialize(exePath, settings , null , true , IntPtr.Zero);
                        // Received messages are routed through the static instance, which is this
                        // object because the constructor is private.
                        VoiceCompModule.Instance.RegisterMessageListener(instance.OnRecieveMsg);
                        VoiceCompModule.Instance.SetVoiceModuleEnable(true);
                        // Set only after a successful launch, so Quit is skipped when nothing was
                        // started.
                        runing = true;
                    }
                }
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void Quit()
        {
            if (runing)
            {
                // Stops the external module; runing is then cleared so a later registration can
                // start it again.
                VoiceCompModule.Instance.Quit();
                runing = false;
            }
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        private void OnRecieveMsg(string msg)
        {
            JObject jsonObj = null;
            // Text that is not valid JSON is logged as a warning and the message is dropped.
            if (LoadJsonFromString(msg , out jsonObj))
            {
                // A missing Header gives an empty string, and the message is ignored.
                string messageType = GetJObjStrValByKey(jsonObj , "Header");
                if (!string.IsNullOrEmpty(messageType))
                {
                    string value = string.Empty;
                    switch (messageType)
                    {
                        case "Message":
                            break;
                        case "Voice":
                            value = GetJObjStrValByKey(jsonObj , "Value");
                            // With no listeners registered, voice text is discarded.
                            if (this.onRecieveMessageAction != null)
                            {
                                onRecieveMessageAction(value);
                            }
                            break;
                        case "Volume":
                            value = GetJObjStrValByKey(jsonObj , "Value");
                            // Volume reports are only logged; nothing else consumes them.
                            Debug.LogError("Volume :" + value);
                            break;
                        case "DeviceNum":
                            value = GetJObjStrValByKey(jsonObj , "Value");
                            int tmpInt = 0;
                            // A DeviceNum that is not an integer is ignored without logging.
                            if (int.TryParse(value, out tmpInt))
                            {
                                Debug.LogError("DeviceNum :" + tmpInt);
                            }
                            break;
                        default:
                            break;
                    }
                } 
            }
        }



        /// <summary>
        /// 从Json字符串中读取到Json对象
        /// </summary>
        /// <param name="jsonValue"></param>
        /// <param name="jsonObj"></param>
        /// <returns></returns>
        private static bool LoadJsonFromString<T>(string jsonValue, out T jsonObj)
        {
            // The out value is set to default first, so every false return leaves jsonObj at
            // default.
            jsonObj = default(T);
            if (!string.IsNullOrEmpty(jsonValue))
            {
                try
                {
                    // Any exception from deserializing, including JSON whose shape does not fit T,
                    // is caught below and reported as false.
                    jsonObj = JsonConvert.DeserializeObject<T>(jsonValue);
                    return true;
                }
                catch (System.Exception ex)
                {
                    Debug.LogWarning(ex);
                }
            }
            return false;
        }


        /// <summary>
        /// 从Json对象中根据键获取值
        /// </summary>
        /// <param name="jObj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string GetJObjStrValByKey(JObject jObj, string key)
        {
            string value = string.Empty;
            JToken jToken = null;
            // An absent key gives an empty string. A present key gives the token's ToString, which
            // for a JSON string is its text without quotes.
            if(jObj.TryGetValue(key , out jToken))
                value = jObj[key].ToString();
            return value;
        }
    }
}
