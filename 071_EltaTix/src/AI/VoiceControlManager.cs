/*
 * Runs voice-driven control of a presentation. StartControl creates the manager under the scene's
 * Canvas, and its Start hooks OnMessage to VoiceMessageManager and also subscribes to
 * state-transition events. Each recognized phrase is joined to the previous unmatched phrase
 * before command lookup, so a command split across two messages can still match. OnCommand
 * dispatches a matched command by the current presentation state. In Play it turns or jumps pages,
 * ends the show, plays sounds or effects, and pauses or resumes page media; in Edit it can only
 * start the show. StopControl destroys the object, and OnDestroy removes both subscriptions and
 * clears the static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using EltaTix.VoiceControl;
using EltaTix.VoiceControl.DataModel;
using SylaTec;
using Newtonsoft.Json.Linq;

/// <summary>
/// 语音控制管理器
/// </summary>
namespace EltaTix.AI
{
    /// <summary>
    /// 语音控制管理器
    /// </summary>
    public class VoiceControlManager : MonoBehaviour
    {
        /// <summary>
        /// 管理器实例
        /// </summary>
        private static VoiceControlManager _managerInstance;

        /// <summary>
        /// 语音特效播放器
        /// </summary>
        private VoiceEffectPlayer effectPlayer;

        /// <summary>
        /// 语音调试节点
        /// </summary>
        private Transform _voiceNode;

        /// <summary>
        /// 调试上条语音的TextText
        /// </summary>
        private Text preText;

        /// <summary>
        /// 调试当前条语音的TextText
        /// </summary>
        private Text curText;

        /// <summary>
        /// 播放音频的组件
        /// </summary>
        private AudioSource audio;

        /// <summary>
        /// 开始语音控制
        /// </summary>
        public static void StartControl()
        {
            // Only one manager lives at a time; calling this while one exists does nothing.
            if (_managerInstance == null)
            {
                // The prefab must carry an AudioSource and an "Image" child holding "Pre" and
                // "Curent" Text children, because Start looks these up by path.
                UnityEngine.Object VoiceControlObj = Resources.Load("Prefabs/VoiceControlPrefabs/VoiceControlObjet", typeof(GameObject));
                GameObject VoiceControlObjInstantiate = GameObject.Instantiate(VoiceControlObj) as GameObject;
                VoiceControlObjInstantiate.name = "VoiceControlManager";
                // Requires a scene object named "Canvas"; GameObject.Find returns null without one
                // and reading its transform then throws.
                VoiceControlObjInstantiate.transform.parent = GameObject.Find("Canvas").transform;
                // Local position, rotation and scale are reset after reparenting so the panel sits
                // at the Canvas origin, unrotated and at unit scale.
                VoiceControlObjInstantiate.transform.localPosition = Vector3.zero;
                VoiceControlObjInstantiate.transform.localEulerAngles = Vector3.zero;
                VoiceControlObjInstantiate.transform.localScale = Vector3.one;
                // The manager component is added at runtime rather than taken from the prefab;
                // Unity calls its Start before its first frame update.
                _managerInstance = VoiceControlObjInstantiate.AddComponent<VoiceControlManager>();
            }
        }

        /// <summary>
        /// 结束语音控制
        /// </summary>
        public static void StopControl()
        {
            if (_managerInstance != null)
            {
                // Destroy takes effect at the end of the frame, but the static is cleared now so
                // StartControl can create a new manager at once; OnDestroy compares against this
                // and leaves a newer instance alone.
                Destroy(_managerInstance.gameObject);
                _managerInstance = null;
            }
        }

        void Start()
        {
            // The effect player is created here, so the opening and closing effect commands need
            // Start to have run.
            effectPlayer = gameObject.AddComponent<VoiceEffectPlayer>();
            audio = gameObject.GetComponent<AudioSource>();
            preText = transform.Find("Image/Pre").GetComponent<Text>();
            curText = transform.Find("Image/Curent").GetComponent<Text>();
            preText.text = "无";
            curText.text = "无";
            _voiceNode = transform.Find("Image");
            // The debug panel starts hidden; the Pre and Curent texts are still updated while it
            // is hidden.
            _voiceNode.gameObject.SetActive(false);

            //RegisterMessage
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            // Registering also launches the speech module if it is not already running.
            VoiceMessageManager.Instance().RegisterMessageListener(OnMessage);
        }


        void OnDestroy()
        {
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            // When this is the last listener, removing it shuts the speech module down.
            VoiceMessageManager.Instance().UnRegisterMessageListener(OnMessage);
            // Guards against clearing a replacement manager that StartControl created after
            // StopControl.
            if (_managerInstance == this)
            {
                _managerInstance = null;
            }
        }

        /// <summary>
        /// 当前播放的PageIndex
        /// </summary>
        private int currentPlayPageIndex = -1;

        /// <summary>
        /// 上一条语音信息
        /// </summary>
        string PreMsg = string.Empty;

        /// <summary>
        /// NatureSpeechDemo接受语音信息的回调方法
        /// </summary>
        /// <param name="msg"></param>
        void OnMessage(String msg)
        {
            Debug.LogWarningFormat("语音控制接收：{0}----{1}", DateTime.Now, msg);
            /// 根据当前播放状态的接受到的语音信息，对语音信息进行解析处理，
            /// 调用现有的播放控制方法
            /// 初始状态为"播放"
            /// 初始状态的命令如下：
            /// 下一页、上一页、跳转到XX页、结束放映。
            VoiceControlCommand vc = VoiceControlDataManager.Instance.MatchingCommond(PreMsg + msg);
            // Lookup uses the previous unmatched message plus this one; e.g. "A" misses, then "B"
            // arrives and "AB" is tried. Only one message is carried over: on a second miss the
            // new message replaces the prefix rather than extending it.
            if (vc == null)
            {
                PreMsg = msg;
            }
            else
            {
                OnCommand(vc);
                // After a hit the prefix is cleared so the next message is matched on its own.
                PreMsg = string.Empty;
            }
            // Debug texts shift by one: the old current text becomes the previous one, and the raw
            // message (without prefix) becomes current.
            preText.text = curText.text;
            curText.text = msg;
        }

        /// <summary>
        /// 执行语音控制指令
        /// </summary>
        /// <param name="command"></param>
        public void OnCommand(VoiceControlCommand command)
        {
            // Commands act only in the Play or Edit state; in any other state they are ignored.
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
            {
                // Keywords are compared as exact strings; any keyword not listed falls to default
                // and does nothing.
                switch (command.KeyWord)
                {
                    case "结束放映":
                        // Ending the show is a state change back to Edit, not a direct call on the
                        // player.
                        PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                        break;
                    case "下翻一页":
                        PlayControl.Instance.SwitchNextPage();
                        break;
                    case "上翻一页":
                        PlayControl.Instance.SwitchLastPage();
                        break;
                    case "跳转到指定页":
                        // Only the first item's JumpPageIndex is used, so a jump command must
                        // carry at least one item.
                        PlayControl.Instance.SwitchPage(command.Items[0].JumpPageIndex);
                        break;
                    case "罐头笑声":
                    case "欢呼鼓掌":
                        // Both sound commands share this path; the clip is looked up by the
                        // command's AssetName.
                        AudioClip ac = VoiceSettingProxy.LoadAsset<AudioClip>(command.AssetName);
                        // PlayOneShot layers the clip over anything already playing on this source
                        // instead of replacing it.
                        audio.loop = false; audio.PlayOneShot(ac);
                        break;
                    case "播放开场特效":
                        effectPlayer.PlayFireWorkEffect();
                        break;
                    case "播放谢幕特效":
                        effectPlayer.PlayEncourageEffect();
                        break;
                    case "暂停":
                        PauseMedia();
                        break;
                    case "继续播放":
                        PlayMedia();
                        break;
                    default:
                        break;
                }
            }
            else if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                // In Edit, only the start-show keyword is honored.
                if (command.KeyWord == "开始放映")
                {
                    // Starting requires an open file with at least one page; otherwise the command
                    // is dropped.
                    if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.PageCount > 0)
                    {
                        PlaySwitch.Instance.PlayFromCurrentPage();
                    }
                }
            }
        }

        /// <summary>
        /// 状态改变时的回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
        }

        /// <summary>
        /// 播放媒体控件
        /// </summary>
        private void PlayMedia()
        {
            // Resumes every video and audio item on the current page and skips all other item
            // types; it needs an open file with a current page.
            List<PriviZo.DataProvider.BaseData.BaseInstance> pageView = GalroRo.FileManager.Instance.CurrentFile.CurrentPage.ListItems;
            foreach (PriviZo.DataProvider.BaseData.BaseInstance pageComp in pageView)
            {
                // Each item is checked against the video type first, then the audio type; an item
                // matching neither is left alone.
                if (pageComp is PriviZo.MediaComponent.ItemVideo)
                {
                    PriviZo.MediaComponent.ItemVideo instance = pageComp as PriviZo.MediaComponent.ItemVideo;
                    instance.Play();
                }
                else if (pageComp is PriviZo.MediaComponent.ItemAudio)
                {
                    PriviZo.MediaComponent.ItemAudio instance = pageComp as PriviZo.MediaComponent.ItemAudio;
                    instance.Play();
                }
            }
        }

        /// <summary>
        /// 暂停媒体空间
        /// </summary>
        private void PauseMedia()
        {
            // Same walk as PlayMedia, but pauses each video and audio item.
            List<PriviZo.DataProvider.BaseData.BaseInstance> pageView = GalroRo.FileManager.Instance.CurrentFile.CurrentPage.ListItems;
            foreach (PriviZo.DataProvider.BaseData.BaseInstance pageComp in pageView)
            {
                if (pageComp is PriviZo.MediaComponent.ItemVideo)
                {
                    PriviZo.MediaComponent.ItemVideo instance = pageComp as PriviZo.MediaComponent.ItemVideo;
                    instance.Pause();
                }
                else if (pageComp is PriviZo.MediaComponent.ItemAudio)
                {
                    PriviZo.MediaComponent.ItemAudio instance = pageComp as PriviZo.MediaComponent.ItemAudio;
                    instance.Pause();
                }
            }
        }
    }
}
