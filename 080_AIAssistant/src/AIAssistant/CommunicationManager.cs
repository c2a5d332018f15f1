/*
 * Connects the message command framework to this assistant and sends fixed replies outward.
 * Initialize registers order and pre-build handlers on MessageCommandManager. It also adds either
 * a single-command parser there or a list parser on MessageCommandListManager, chosen from the
 * MultiCommand setting as it reads at that moment. The handlers hand the work to CommandUtility or
 * CmdParseUtil, and only the single-command path raises OnMessageParsedEvent.
 * SendTimerCompleteMessage pushes a fixed timer-complete JSON message to both the main process and
 * the web server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UniRx;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using MessageCommandFrame;
using CharacterComponent;
using Common;

namespace AIAssistant
{
    public class CommunicationManager
    {
        private static CommunicationManager _instance;
        public static CommunicationManager Instance
        {
            get
            {
                if(_instance  == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CommunicationManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public event Action<MessageCommand> OnMessageParsedEvent;
        private bool _initDone = false;
        private List<string> cachedMessage = new List<string>();

        private CommunicationManager()
        {
        }

        /// <summary>
        /// Call once: each call adds the handlers again with +=, so they would run twice.
        /// </summary>
        public void Initialize()
        {
            var mgr = MessageCommandManager.Instance;
            mgr.GetActionOrderExternal += GetActionOrderExternal;
            mgr.PreBuildExternal += PreBuildExternal;
            if (ConfigManager.Instance.SettingData.MultiCommand)
            {
                var listMgr = MessageCommandListManager.Instance;
                listMgr.ParseMessageCommandListExternal += ParseExternalMessageCommandList;
            }
            else
            {
                mgr.ParseMessageCommandExternal += ParseExternalMessageCommand;
            }
        }

        private void GetActionOrderExternal(ref Dictionary<string, List<string>> orderList)
        {
            var btOrder = CommandUtility.GetBTOrder();
            // Merges GetBTOrder's entries into the framework's list without replacing keys it
            // already has, so for a shared key the caller's entry wins.
            foreach (var item in btOrder)
            {
                if (!orderList.ContainsKey(item.Key))
                {
                    orderList.Add(item.Key, item.Value);
                }
            }
        }

        private void PreBuildExternal(MessageCommand command)
        {
            CommandUtility.PreBuildMessageCommand(command);
        }

        private void ParseExternalMessageCommand(ref MessageCommand command, Command message)
        {
            CommandUtility.ParseExternalAction(ref command, message);
            // Raised after CommandUtility has filled the command, so listeners see the parsed
            // result.
            if (OnMessageParsedEvent != null)
            {
                OnMessageParsedEvent(command);
            }
        }

        private void ParseExternalMessageCommandList(ref List<MessageCommand> commandList, Command message)
        {
            CmdParseUtil.ParseExternalActionList(ref commandList, message);
        }

        public void SendMessageToMainProcess(string message)
        {
        }

        /// <summary>
        /// do message send
        /// </summary>
        /// <param name="msg"></param>
        void SendToWebServer(string msg)
        {
            DebugLog.Info("SendToWebServer::" + msg);

            AIWebComponent.AIMessageWebConnecter.SendMessageToWebServer(msg, (s) => {

                // Replies of 200 or more characters are not logged.
                if (s.Length < 200)
                    DebugLog.Info("Result :: " + s);
            });
        }      

        public void SendTimerCompleteMessage()
        {
            //固定格式发送
            string str = "{\"intent\":\"3D_Timer_Response\",\"slots\":[{\"input\":\"text\",\"key\":\"type\",\"normValue\":\"status=complete\"}]}";
            // The same JSON string goes to the main process first and then to the web server.
            SendMessageToMainProcess(str);
            SendToWebServer(str);
        }

        private static object _locker = new object();
    }
}
