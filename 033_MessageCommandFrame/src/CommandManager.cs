/*
 * Singleton that turns an incoming JSON string into the current Command. The constructor
 * subscribes the private listener to OnRecieveCommand. Invoking that delegate therefore replaces
 * CurrentCommand with a new Command parsed from the string. Both message managers read
 * CurrentCommand right after invoking it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Audio;
using UnityEngine.Events;




namespace MessageCommandFrame
{
    public class CommandManager
    {
        public static CommandManager _instance;
        public static CommandManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CommandManager();
                }
                return _instance;
            }
        }
        public delegate void OnRecieveCommandDelegate(string data);
        public OnRecieveCommandDelegate OnRecieveCommand;
        private Command _currentCommand;
        public Command CurrentCommand
        {
            get
            {
                return _currentCommand;
            }
        }

        public CommandManager()
        {
            Init();
        }

        public void Init()
        {
            // Uses +=, so calling Init again would subscribe the listener a second time and each
            // message would be parsed twice.
            OnRecieveCommand += OnRecieveCommandListener;
        }

        /// <summary>
        /// Create New Message command
        /// </summary>
        public void CreateCommmand()
        {
            _currentCommand = new Command();
        }

        /// <summary>
        /// Create Command With Command Content
        /// </summary>
        /// <param name="data">Json string</param>
        private void OnRecieveCommandListener(string data)
        {
            // A fresh Command replaces the old one before parsing, so readers of CurrentCommand
            // only ever see the latest message.
            CreateCommmand();
            if(_currentCommand != null)
            {
                _currentCommand.CreateFromMemory(data);
            }
            
        }

    }
}
