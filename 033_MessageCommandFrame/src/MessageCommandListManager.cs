/*
 * Runs a list of MessageCommands one after another. Only the head is enqueued, and the next one is
 * enqueued when the head ends or is cancelled. BuildAndRunCommandList parses the message through
 * CommandManager, converts it with the list hook and starts the chain. _messageCommand holds the
 * commands still waiting, and _curMsgCmd holds the one last handed to the invoker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
namespace MessageCommandFrame
{
    public class MessageCommandListManager
    {

        private static MessageCommandListManager _instance;
        private static object locker = new object();
        public List<MessageCommand> _messageCommand;



        public MessageCommand _curMsgCmd;

        public static MessageCommandListManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new MessageCommandListManager();
                        }
                    }
                }
                return _instance;
            }
        }
        public delegate void ParseMessageCommandList(ref List<MessageCommand> commandList, Command message);
        public ParseMessageCommandList ParseMessageCommandListExternal;

        private MessageCommandListManager()
        {
        }


        public void BuildAndRunCommandList(string message,string tag ="", UnityAction<MessageCommand> onCommandStart = null, UnityAction<MessageCommand> OnCommandComplete = null)
        {
            // The CommandManager constructor attaches the listener to OnRecieveCommand, so
            // CurrentCommand holds the parse of this message once Invoke returns.
            CommandManager.Instance.OnRecieveCommand.Invoke(message);
            Command command = CommandManager.Instance.CurrentCommand;

            // A new call replaces the pending list, so commands from an earlier call that were not
            // yet enqueued are dropped. A command still in flight advances through the new list
            // when it ends.
            _messageCommand = MessageCommandConverter.GetMessageCommandList(command, tag);

            // Caller callbacks are attached to every command in the list before the first one
            // starts.
            if (OnCommandComplete != null)
            {
                foreach (MessageCommand cmd in _messageCommand)
                    cmd.OnCommandComplete += OnCommandComplete;
            }
            if (onCommandStart != null)
            {
                foreach (MessageCommand cmd in _messageCommand)
                    cmd.OnCommandStart += onCommandStart;
            }
            RunMessageCommand();
        }
        private void OnCommandStart(MessageCommand msgCmd)
        {

        }


        private void OnCommandEnd(MessageCommand msgCmd)
        {
            // Each completion advances the list by one.
            RunMessageCommand();
        }
        private void OnCommandCancel(MessageCommand curMsgCmd)
        {
            // Unlike completion, a cancel advances the list only when it comes from the command
            // last enqueued here.
            if (_curMsgCmd == curMsgCmd)
                RunMessageCommand();
                
        }

        public void RunMessageCommand()
        {
            // An empty list does nothing, and _curMsgCmd keeps the last command.
            if (_messageCommand.Count() > 0)
            {
                _curMsgCmd = _messageCommand[0];
                _curMsgCmd.OnCommandStart += OnCommandStart;
                _curMsgCmd.OnCommandComplete += OnCommandEnd;
                _curMsgCmd.OnCommandCancel += OnCommandCancel;
                // The command goes to its QueueName queue with no lock key, so that queue drops it
                // while locked. It is removed from the pending list either way.
                MessageCommandInvoker.Instance.CommandEnqueue(_curMsgCmd);
                _messageCommand.RemoveAt(0);
            }
        }
    }
}
