/*
 * Lazily created singleton that starts and stops the assistant's subsystems. PreInitialize
 * optionally replaces the default launch parameters, initializes ConfigManager, then calls
 * Initialize, which starts CommunicationManager, CharacterAnimationData and CharacterModuleManager
 * in that order. Release shuts down character modules, animation data and config.
 */
using UnityEngine;

namespace AIAssistant
{
    public enum LaunchType
    {
        WinStandalone = 0,
        WinModule = 1,
        Android = 2
    }

    public class AIAssistantManager
    {
        private static AIAssistantManager _instance;

        private static object locker = new object();

        public static AIAssistantManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two threads that both passed the outer check from each creating an
                // instance.
                if (_instance == null)
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new AIAssistantManager();
                        }
                    }

                return _instance;
            }
        }

        /// <summary>
        /// The private constructor makes Instance the only way to obtain the object.
        /// </summary>
        private AIAssistantManager()
        {
        }

        private Transform _parentRoot;

        /// <summary>
        /// PreInitialize replaces this default only with a non-null argument, so LaunchType always
        /// has an object to read.
        /// </summary>
        private LaunchParams launchParams = new LaunchParams();
        public LaunchParams LaunchParams => launchParams;
        public LaunchType LaunchType => launchParams.launchType;

        public void PreInitialize(LaunchParams launchParams = null)
        {
            if (launchParams != null)
            {
                this.launchParams = launchParams;
            }

            // Config loads first, so the templates it registers in LocalProxy are in place before
            // Initialize starts the other subsystems.
            ConfigManager.Instance.Initialize();
            Initialize();
        }


        public void Initialize()
        {
            CommunicationManager.Instance.Initialize();
            CharacterAnimationData.Instance.Initialize();
            CharacterModuleManager.Instance.Initialize();
            
        }

        public void Release()
        {
            CharacterModuleManager.Instance.Release();
            CharacterAnimationData.Instance.Release();
            ConfigManager.Instance.Release();
        }

     
    }
}
